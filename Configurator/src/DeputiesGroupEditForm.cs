/*
 * Dialog that asks for a group name and, on OK, applies it to the DeputiesList passed in: it adds
 * a group built from the name, adds a deep clone of the named group under the new name, or renames
 * that group. The constructor puts the given name in the box and picks the title by kind.
 * buttonOK_Click changes the list only after the empty-name and duplicate checks pass, and only
 * then sets DialogResult, which closes the modal form.
 */
using System;
using System.Windows.Forms;
using NorvaLia;
using Configurator.Properties;

namespace Configurator
{
    /// <summary>
    /// Asks a group name and adds a new group, adds a copy of a group or renames a group in the
    /// DeputiesList it is given. An empty name or the name of another group is refused.
    /// </summary>
    public class DeputiesGroupEditForm : Form
    {
        /// <summary>
        /// For ekAdd the group name passed in is only the starting text; ekClone and ekEdit also
        /// look it up as the source group.
        /// </summary>
        public enum EditKind { ekAdd, ekClone, ekEdit }

        private readonly DeputiesList _deputies;
        private readonly EditKind _kind;
        private readonly string _sourceName;

        private Label labelName;
        private TextBox textBoxName;
        private Button buttonOK;
        private Button buttonCancel;

        public DeputiesGroupEditForm(DeputiesList deputies, EditKind kind, string groupName)
        {
            _deputies = deputies;
            _kind = kind;
            _sourceName = groupName;
            InitializeComponent();
            Text = kind == EditKind.ekAdd ? Resources.TooltipGroupsAdd
                 : kind == EditKind.ekClone ? Resources.TooltipGroupsCopy
                 : Resources.TooltipGroupsEdit;
            textBoxName.Text = groupName;
        }

        public string GroupName
        {
            // Trimmed, so "  A " is checked and stored as "A", and a name made only of spaces
            // counts as empty.
            get { return textBoxName.Text.Trim(); }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string name = GroupName;
            if (name.Length == 0)
            {
                MessageBoxEx.Show(this, Resources.GroupNameEmpty, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DeputiesGroup source = _deputies[_sourceName];
            DeputiesGroup same = _deputies[name];
            // The lookup ignores case, so renaming a group to another case of its own name is allowed.
            if (same != null && !(_kind == EditKind.ekEdit && same == source))
            {
                MessageBoxEx.Show(this, String.Format(Resources.GroupNameExists, name), Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (_kind == EditKind.ekAdd)
            {
                _deputies.Add(new DeputiesGroup(name));
            }
            else if (_kind == EditKind.ekClone)
            {
                DeputiesGroup copy = source.DeepClone();
                // The name is set on the clone after copying, so the source keeps its own name.
                copy.Name = name;
                _deputies.Add(copy);
            }
            else
            {
                source.Name = name;
            }
            // On the refusals above DialogResult stays unset, so the dialog stays open for another
            // try.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(12, 12);
            this.labelName.Name = "labelName";
            this.labelName.Text = "Group name:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(12, 32);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(300, 22);
            this.textBoxName.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(156, 66);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 28);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(237, 66);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 28);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            // 
            // DeputiesGroupEditForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(324, 106);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeputiesGroupEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
