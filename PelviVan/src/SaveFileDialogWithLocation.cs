/*
 * A fixed-size modal form that collects an output file name and a web location for the media. The
 * name is typed in a text box or picked through a standard save dialog that Browse opens, seeded
 * from DefaultExt, Filter, Title, InitialDirectory and the current name. Save and Cancel close the
 * form through their DialogResult, so a caller reads FileName and WmvLocation after ShowDialog
 * returns OK. A derived dialog rearranges the layout through the protected label, combo box and
 * buttons.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PelviVan
{
    /// <summary>
    /// Save dialog that also asks where the media will be on the web: the output file name (typed,
    /// or chosen with the standard save dialog) and an editable list of recent web locations.
    /// </summary>
    internal class SaveFileDialogWithLocation : Form
    {
        private readonly TextBox textBoxFile = new TextBox();
        /// <summary>
        /// Protected, like the combo box and the buttons, so a derived dialog can remove or move
        /// it; its position fits the base layout only.
        /// </summary>
        protected readonly Label labelLocation = new Label { Text = "Web location of the media (leave empty for the folder of the page):", Location = new Point(12, 63), AutoSize = true };
        protected readonly ComboBox comboLocation = new ComboBox();
        private readonly Button buttonBrowse = new Button();
        protected readonly Button buttonOK = new Button();
        protected readonly Button buttonCancel = new Button();

        /// <summary>
        /// These three are read only when Browse opens the standard dialog; they have no effect on
        /// a name typed straight into the box.
        /// </summary>
        internal string DefaultExt = String.Empty;
        internal string Filter = String.Empty;
        internal string InitialDirectory = String.Empty;

        internal SaveFileDialogWithLocation()
        {
            var labelFile = new Label { Text = "File name:", Location = new Point(12, 15), AutoSize = true };
            textBoxFile.SetBounds(12, 33, 330, 20);
            buttonBrowse.SetBounds(348, 31, 75, 23);
            buttonBrowse.Text = "Browse...";
            buttonBrowse.Click += buttonBrowse_Click;
            comboLocation.SetBounds(12, 81, 411, 21);
            buttonOK.SetBounds(267, 118, 75, 23);
            buttonOK.Text = "Save";
            // Setting DialogResult makes a click close the form with that result without any Click
            // handler, so nothing here checks the file name before Save closes the dialog.
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.SetBounds(348, 118, 75, 23);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { labelFile, textBoxFile, buttonBrowse, labelLocation, comboLocation, buttonOK, buttonCancel });
            // Enter acts as Save and Esc as Cancel.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(435, 153);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        internal string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        internal string FileName
        {
            get { return textBoxFile.Text; }
            set { textBoxFile.Text = value; }
        }

        internal string WmvLocation
        {
            get { return comboLocation.Text; }
            set { comboLocation.Text = value; }
        }

        internal string[] WmvLocationSet
        {
            // Copies the items into a new array, so changing the returned array does not change
            // the list.
            get
            {
                var items = new string[comboLocation.Items.Count];
                comboLocation.Items.CopyTo(items, 0);
                return items;
            }
            set
            {
                // The edited text is saved before the list is cleared and put back afterwards, so
                // replacing the list keeps the location currently shown.
                string text = comboLocation.Text;
                comboLocation.Items.Clear();
                comboLocation.Items.AddRange(value);
                comboLocation.Text = text;
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new SaveFileDialog())
            {
                dlg.DefaultExt = DefaultExt;
                dlg.Filter = Filter;
                dlg.Title = Title;
                dlg.InitialDirectory = InitialDirectory;
                // Only the name part is passed, so the folder comes from InitialDirectory; for
                // FileName "C:\out\talk.htm" the dialog opens with "talk.htm".
                dlg.FileName = Path.GetFileName(FileName);
                // On Cancel the name already in the box is kept.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    FileName = dlg.FileName;
            }
        }
    }
}
