/*
 * Shows the action's current hot key and replaces it with each key combination pressed in the
 * read-only box, skipping modifiers pressed alone. The new key is written into the options' key
 * array only when OK is clicked, so Cancel leaves it unchanged. Keys are stored as Keys values
 * cast to int, and 0 counts as no key.
 */
using System;
using System.Windows.Forms;
using NorvaLia;

namespace Configurator
{
    /// <summary>
    /// Captures the key combination pressed in the key box; OK writes it into the given
    /// HotKeysOptions for the given action.
    /// </summary>
    public class SetHotKey : Form
    {
        private readonly HotKeysOptions _options;
        private readonly int _action;
        private int _key;

        private Label labelKey;
        private TextBox textBoxKey;
        private Button buttonOK;
        private Button buttonCancel;

        public SetHotKey(HotKeysOptions options, int action)
        {
            _options = options;
            _action = action;
            _key = options.m_aiHotKeys[action];
            InitializeComponent();
            Text = options.m_asActionNames[action];
            textBoxKey.Text = HotKeysOptions.KeyToString(_key);
            // With no key stored (0), OK stays disabled until a key is pressed.
            buttonOK.Enabled = _key != 0;
        }

        private void textBoxKey_KeyDown(object sender, KeyEventArgs e)
        {
            // Suppressing the key press keeps the pressed key from being handled as typing in the
            // box.
            e.SuppressKeyPress = true;
            // A modifier alone is no hot key; the combination is taken with its key.
            if (e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.Menu)
                return;
            // KeyData holds the key code together with its modifier flags, so Ctrl+F5 is stored as
            // Keys.Control | Keys.F5.
            _key = (int)e.KeyData;
            textBoxKey.Text = HotKeysOptions.KeyToString(_key);
            buttonOK.Enabled = true;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // This is the only place the options change.
            _options.m_aiHotKeys[_action] = _key;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelKey = new System.Windows.Forms.Label();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelKey
            // 
            this.labelKey.AutoSize = true;
            this.labelKey.Location = new System.Drawing.Point(12, 12);
            this.labelKey.Name = "labelKey";
            this.labelKey.Text = "Press the new hot key:";
            // 
            // textBoxKey
            // 
            this.textBoxKey.Location = new System.Drawing.Point(12, 32);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.ReadOnly = true;
            this.textBoxKey.Size = new System.Drawing.Size(300, 22);
            this.textBoxKey.TabIndex = 0;
            this.textBoxKey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxKey_KeyDown);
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
            // SetHotKey
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(324, 106);
            this.Controls.Add(this.labelKey);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetHotKey";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
