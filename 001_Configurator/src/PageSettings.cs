using System;
using System.Drawing;
using System.Windows.Forms;
using NorvaLia;

namespace Configurator
{
    /// <summary>
    /// Recording options of the add-in that no other page sets: naming a new recording after the
    /// document (AccordingFileName) and keeping it in the document's folder (AccordingFolderName),
    /// and the delay before a bookmark is created (DelayCreateBookmark, in milliseconds).
    /// </summary>
    public class PageSettings : PropertyPage
    {
        private CheckBox checkBoxAccordingFile;
        private CheckBox checkBoxAccordingFolder;
        private TextBox textBoxDelayBookmark;

        public PageSettings()
        {
            InitializeComponent();
        }

        public override bool Apply()
        {
            if (!IsDirty)
                return true;
            Options.m_intOpts[OptionsValue.ovAccording] = checkBoxAccordingFile.Checked ? 1 : 0;
            Options.m_intOpts[OptionsValue.ovAccordingFolder] = checkBoxAccordingFolder.Checked ? 1 : 0;
            Options.m_intOpts[OptionsValue.ovDelayCreateBookmark] = Delay;
            IsDirty = false;
            return true;
        }

        public override void ReLoadAfterImport()
        {
            PageSettings_Load(null, null);
        }

        public override void UpdateDirty()
        {
            IsDirty = checkBoxAccordingFile.Checked != (Options.m_intOpts[OptionsValue.ovAccording] != 0)
                || checkBoxAccordingFolder.Checked != (Options.m_intOpts[OptionsValue.ovAccordingFolder] != 0)
                || Delay != Options.m_intOpts[OptionsValue.ovDelayCreateBookmark];
        }

        /// <summary>
        /// An empty box counts as 0, as the bookmark offset does.
        /// </summary>
        private int Delay
        {
            get { return textBoxDelayBookmark.Text == "" ? 0 : EZ_Std.ConvStrToInt32(textBoxDelayBookmark.Text, 10, "Q7RM2KD4WZ8PX1TC"); }
        }

        private void PageSettings_Load(object sender, EventArgs e)
        {
            checkBoxAccordingFile.Checked = Options.m_intOpts[OptionsValue.ovAccording] != 0;
            checkBoxAccordingFolder.Checked = Options.m_intOpts[OptionsValue.ovAccordingFolder] != 0;
            textBoxDelayBookmark.Text = Options.m_intOpts[OptionsValue.ovDelayCreateBookmark].ToString();
            UpdateDirty();
        }

        private void UpdateDirtyAsHandler(object sender, EventArgs e)
        {
            UpdateDirty();
        }

        private void textBoxDelayBookmark_KeyPress(object sender, KeyPressEventArgs e)
        {
            EZ_Std.KeyPressDigitOnly(sender, e);
        }

        private void InitializeComponent()
        {
            GroupBox groupBoxRecording = new GroupBox();
            Label labelDelay = new Label();
            Label labelMs = new Label();
            this.checkBoxAccordingFile = new CheckBox();
            this.checkBoxAccordingFolder = new CheckBox();
            this.textBoxDelayBookmark = new TextBox();
            this.SuspendLayout();
            // 
            // groupBoxRecording
            // 
            groupBoxRecording.Controls.Add(this.checkBoxAccordingFile);
            groupBoxRecording.Controls.Add(this.checkBoxAccordingFolder);
            groupBoxRecording.Location = new Point(3, 3);
            groupBoxRecording.Size = new Size(520, 80);
            groupBoxRecording.Text = "New recording";
            // 
            // checkBoxAccordingFile
            // 
            this.checkBoxAccordingFile.AutoSize = true;
            this.checkBoxAccordingFile.Location = new Point(10, 22);
            this.checkBoxAccordingFile.Name = "checkBoxAccordingFile";
            this.checkBoxAccordingFile.TabIndex = 0;
            this.checkBoxAccordingFile.Text = "Name the recording after the document";
            this.checkBoxAccordingFile.CheckedChanged += new EventHandler(this.UpdateDirtyAsHandler);
            // 
            // checkBoxAccordingFolder
            // 
            this.checkBoxAccordingFolder.AutoSize = true;
            this.checkBoxAccordingFolder.Location = new Point(10, 48);
            this.checkBoxAccordingFolder.Name = "checkBoxAccordingFolder";
            this.checkBoxAccordingFolder.TabIndex = 1;
            this.checkBoxAccordingFolder.Text = "Save the recording in the document's folder";
            this.checkBoxAccordingFolder.CheckedChanged += new EventHandler(this.UpdateDirtyAsHandler);
            // 
            // labelDelay
            // 
            labelDelay.AutoSize = true;
            labelDelay.Location = new Point(13, 98);
            labelDelay.Text = "Delay before a bookmark is created:";
            // 
            // textBoxDelayBookmark
            // 
            this.textBoxDelayBookmark.Location = new Point(260, 95);
            this.textBoxDelayBookmark.MaxLength = 5;
            this.textBoxDelayBookmark.Name = "textBoxDelayBookmark";
            this.textBoxDelayBookmark.Size = new Size(60, 22);
            this.textBoxDelayBookmark.TabIndex = 2;
            this.textBoxDelayBookmark.TextChanged += new EventHandler(this.UpdateDirtyAsHandler);
            this.textBoxDelayBookmark.KeyPress += new KeyPressEventHandler(this.textBoxDelayBookmark_KeyPress);
            // 
            // labelMs
            // 
            labelMs.AutoSize = true;
            labelMs.Location = new Point(326, 98);
            labelMs.Text = "ms";
            // 
            // PageSettings
            // 
            this.Controls.Add(groupBoxRecording);
            this.Controls.Add(labelDelay);
            this.Controls.Add(this.textBoxDelayBookmark);
            this.Controls.Add(labelMs);
            this.Name = "PageSettings";
            this.Size = new Size(530, 130);
            this.Load += new EventHandler(this.PageSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
