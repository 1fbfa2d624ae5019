/*
 * Property page that maps two check boxes onto two integer options in Options.m_intOpts. Any
 * non-zero value reads as checked, and values are written back as 1 or 0. Load and
 * ReLoadAfterImport copy the options into the boxes, each check change recomputes IsDirty against
 * the options, and Apply writes only when the page is dirty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorvaLia;

namespace Configurator
{
    /// <summary>
    /// Recording options of the add-in that no other page sets: naming a new recording after the
    /// document (AccordingFileName) and keeping it in the document's folder (AccordingFolderName).
    /// </summary>
    public class PageSettings : PropertyPage
    {
        private CheckBox checkBoxAccordingFile;
        private CheckBox checkBoxAccordingFolder;

        public PageSettings()
        {
            InitializeComponent();
        }

        public override bool Apply()
        {
            // Apply has no way to refuse, so it returns true on both paths, and it clears IsDirty
            // after writing.
            if (!IsDirty)
                return true;
            Options.m_intOpts[OptionsValue.ovAccording] = checkBoxAccordingFile.Checked ? 1 : 0;
            Options.m_intOpts[OptionsValue.ovAccordingFolder] = checkBoxAccordingFolder.Checked ? 1 : 0;
            IsDirty = false;
            return true;
        }

        public override void ReLoadAfterImport()
        {
            PageSettings_Load(null, null);
        }

        public override void UpdateDirty()
        {
            // The comparison is on booleans, so a stored 2 with a checked box counts as unchanged.
            IsDirty = checkBoxAccordingFile.Checked != (Options.m_intOpts[OptionsValue.ovAccording] != 0)
                || checkBoxAccordingFolder.Checked != (Options.m_intOpts[OptionsValue.ovAccordingFolder] != 0);
        }

        private void PageSettings_Load(object sender, EventArgs e)
        {
            checkBoxAccordingFile.Checked = Options.m_intOpts[OptionsValue.ovAccording] != 0;
            checkBoxAccordingFolder.Checked = Options.m_intOpts[OptionsValue.ovAccordingFolder] != 0;
            UpdateDirty();
        }

        private void UpdateDirtyAsHandler(object sender, EventArgs e)
        {
            UpdateDirty();
        }

        private void InitializeComponent()
        {
            GroupBox groupBoxRecording = new GroupBox();
            this.checkBoxAccordingFile = new CheckBox();
            this.checkBoxAccordingFolder = new CheckBox();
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
            // PageSettings
            // 
            this.Controls.Add(groupBoxRecording);
            this.Name = "PageSettings";
            this.Size = new Size(530, 90);
            this.Load += new EventHandler(this.PageSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
