using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PelviVan
{
    /// <summary>
    /// Save dialog of the PDF export: the output file name (typed, or chosen with the standard save
    /// dialog) and whether the video is embedded in the PDF or linked at a location, with an
    /// editable list of recent locations.
    /// </summary>
    internal class SaveFileDialogForPDF : Form
    {
        private readonly TextBox textBoxFile = new TextBox();
        private readonly RadioButton radioEmbed = new RadioButton();
        private readonly RadioButton radioLocation = new RadioButton();
        private readonly ComboBox comboLocation = new ComboBox();
        private readonly Button buttonBrowse = new Button();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        internal string DefaultExt = String.Empty;
        internal string Filter = String.Empty;
        internal string InitialDirectory = String.Empty;

        internal SaveFileDialogForPDF()
        {
            var labelFile = new Label { Text = "File name:", Location = new Point(12, 15), AutoSize = true };
            textBoxFile.SetBounds(12, 33, 330, 20);
            buttonBrowse.SetBounds(348, 31, 75, 23);
            buttonBrowse.Text = "Browse...";
            buttonBrowse.Click += buttonBrowse_Click;
            radioEmbed.SetBounds(12, 63, 411, 20);
            radioEmbed.Text = "Embed the video in the PDF";
            radioEmbed.Checked = true;
            radioLocation.SetBounds(12, 87, 411, 20);
            radioLocation.Text = "Link the video at this location (URL or path of the WMV file):";
            comboLocation.SetBounds(30, 111, 393, 21);
            buttonOK.SetBounds(267, 148, 75, 23);
            buttonOK.Text = "Save";
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.SetBounds(348, 148, 75, 23);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { labelFile, textBoxFile, buttonBrowse, radioEmbed, radioLocation, comboLocation, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(435, 183);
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

        internal bool IsEmbedded
        {
            get { return radioEmbed.Checked; }
        }

        internal string WmvLocation
        {
            get { return comboLocation.Text; }
            set { comboLocation.Text = value; }
        }

        internal string[] WmvLocationSet
        {
            get
            {
                var items = new string[comboLocation.Items.Count];
                comboLocation.Items.CopyTo(items, 0);
                return items;
            }
            set
            {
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
                dlg.FileName = Path.GetFileName(FileName);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    FileName = dlg.FileName;
            }
        }
    }
}
