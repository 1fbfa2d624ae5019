using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Configurator
{
    partial class MainForm
    {

        // ReSharper disable StyleCop.SA1306
        private IContainer components;

        private TabControl tabControl;
        private TabPage tabPageGroups;
        private TabPage tabPageMotion;
        private TabPage tabPageHotkeys;
        private TabPage tabPageSettings;
        private TabPage tabPageDebug;
        private TabPage tabPageAbout;
        private Button buttonApply;
        private Button buttonCancel;
        private Button buttonOK;
        private PageAbout pageAbout;
        private PageDebug pageDebug;
        private PageGroups pageGroups;
        private PageMotion pageMotion;
        private PageHotkeys pageHotkeys;
        private PageSettings pageSettings;
        private TabPage tabPageVote;
        private PageVote pageVote;
        private TabPage tabPageView;
        private PageView pageView;
        private TabPage tabPageBookmarks;
        private PageBookmarks pageBookmarks;
        private TabPage tabPageMedia;
        private PageMedia pageMedia;
        private Button buttonHelp;
        private Button buttonExport;
        private Button buttonImport;

        // ReSharper restore StyleCop.SA1306

        // ReSharper disable StyleCop.SA1126
// ReSharper disable InconsistentNaming

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            tabControl = new TabControl();
            tabPageGroups = new TabPage();
            pageGroups = new PageGroups();
            tabPageMotion = new TabPage();
            pageMotion = new PageMotion();
            tabPageVote = new TabPage();
            pageVote = new PageVote();
            tabPageView = new TabPage();
            pageView = new PageView();
            tabPageBookmarks = new TabPage();
            pageBookmarks = new PageBookmarks();
            tabPageMedia = new TabPage();
            pageMedia = new PageMedia();
            tabPageHotkeys = new TabPage();
            pageHotkeys = new PageHotkeys();
            tabPageSettings = new TabPage();
            pageSettings = new PageSettings();
            tabPageDebug = new TabPage();
            pageDebug = new PageDebug();
            tabPageAbout = new TabPage();
            pageAbout = new PageAbout();
            buttonApply = new Button();
            buttonCancel = new Button();
            buttonOK = new Button();
            buttonHelp = new Button();
            buttonExport = new Button();
            buttonImport = new Button();
            tabControl.SuspendLayout();
            tabPageGroups.SuspendLayout();
            tabPageMotion.SuspendLayout();
            tabPageVote.SuspendLayout();
            tabPageView.SuspendLayout();
            tabPageBookmarks.SuspendLayout();
            tabPageMedia.SuspendLayout();
            tabPageHotkeys.SuspendLayout();
            tabPageSettings.SuspendLayout();
            tabPageDebug.SuspendLayout();
            tabPageAbout.SuspendLayout();
            SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.Controls.Add(tabPageGroups);
            tabControl.Controls.Add(tabPageMotion);
            tabControl.Controls.Add(tabPageVote);
            tabControl.Controls.Add(tabPageView);
            tabControl.Controls.Add(tabPageBookmarks);
            tabControl.Controls.Add(tabPageMedia);
            tabControl.Controls.Add(tabPageHotkeys);
            tabControl.Controls.Add(tabPageSettings);
            tabControl.Controls.Add(tabPageDebug);
            tabControl.Controls.Add(tabPageAbout);
            tabControl.Location = new Point(16, 15);
            tabControl.Margin = new Padding(3, 4, 3, 4);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(628, 566);
            tabControl.TabIndex = 0;
            tabControl.Selecting += tabControl_Selecting;
            tabControl.Selected += tabControl_Selected;
            tabControl.Deselecting += tabControl_Deselecting;
            // 
            // tabPageGroups
            // 
            tabPageGroups.Controls.Add(pageGroups);
            tabPageGroups.Location = new Point(4, 25);
            tabPageGroups.Margin = new Padding(3, 4, 3, 4);
            tabPageGroups.Name = "tabPageGroups";
            tabPageGroups.Padding = new Padding(3, 4, 3, 4);
            tabPageGroups.Size = new Size(620, 537);
            tabPageGroups.TabIndex = 0;
            tabPageGroups.Text = "Groups";
            tabPageGroups.UseVisualStyleBackColor = true;
            // 
            // pageGroups
            // 
            pageGroups.Dock = DockStyle.Fill;
            pageGroups.IsDirty = false;
            pageGroups.Location = new Point(3, 4);
            pageGroups.Margin = new Padding(3, 4, 3, 4);
            pageGroups.Name = "pageGroups";
            pageGroups.Size = new Size(614, 529);
            pageGroups.TabIndex = 0;
            // 
            // tabPageMotion
            // 
            tabPageMotion.Controls.Add(pageMotion);
            tabPageMotion.Location = new Point(4, 25);
            tabPageMotion.Margin = new Padding(3, 4, 3, 4);
            tabPageMotion.Name = "tabPageMotion";
            tabPageMotion.Padding = new Padding(3, 4, 3, 4);
            tabPageMotion.Size = new Size(620, 537);
            tabPageMotion.TabIndex = 1;
            tabPageMotion.Text = "Motion";
            tabPageMotion.UseVisualStyleBackColor = true;
            // 
            // pageMotion
            // 
            pageMotion.Dock = DockStyle.Fill;
            pageMotion.IsDirty = false;
            pageMotion.Location = new Point(3, 4);
            pageMotion.Margin = new Padding(3, 4, 3, 4);
            pageMotion.Name = "pageMotion";
            pageMotion.Size = new Size(614, 529);
            pageMotion.TabIndex = 0;
            // 
            // tabPageVote
            // 
            tabPageVote.Controls.Add(pageVote);
            tabPageVote.Location = new Point(4, 25);
            tabPageVote.Margin = new Padding(3, 4, 3, 4);
            tabPageVote.Name = "tabPageVote";
            tabPageVote.Padding = new Padding(3, 20, 3, 4);
            tabPageVote.Size = new Size(620, 537);
            tabPageVote.TabIndex = 5;
            tabPageVote.Text = "Vote";
            tabPageVote.UseVisualStyleBackColor = true;
            // 
            // pageVote
            // 
            pageVote.Dock = DockStyle.Fill;
            pageVote.IsDirty = false;
            pageVote.Location = new Point(3, 20);
            pageVote.Margin = new Padding(3, 4, 3, 4);
            pageVote.Name = "pageVote";
            pageVote.Size = new Size(614, 513);
            pageVote.TabIndex = 0;
            // 
            // tabPageView
            // 
            tabPageView.Controls.Add(pageView);
            tabPageView.Location = new Point(4, 25);
            tabPageView.Margin = new Padding(3, 4, 3, 4);
            tabPageView.Name = "tabPageView";
            tabPageView.Padding = new Padding(3, 20, 3, 4);
            tabPageView.Size = new Size(620, 537);
            tabPageView.TabIndex = 6;
            tabPageView.Text = "View";
            tabPageView.UseVisualStyleBackColor = true;
            // 
            // pageView
            // 
            pageView.Dock = DockStyle.Fill;
            pageView.IsDirty = false;
            pageView.Location = new Point(3, 20);
            pageView.Margin = new Padding(3, 4, 3, 4);
            pageView.Name = "pageView";
            pageView.Size = new Size(614, 513);
            pageView.TabIndex = 0;
            // 
            // tabPageBookmarks
            // 
            tabPageBookmarks.Controls.Add(pageBookmarks);
            tabPageBookmarks.Location = new Point(4, 25);
            tabPageBookmarks.Margin = new Padding(3, 4, 3, 4);
            tabPageBookmarks.Name = "tabPageBookmarks";
            tabPageBookmarks.Padding = new Padding(3, 20, 3, 4);
            tabPageBookmarks.Size = new Size(620, 537);
            tabPageBookmarks.TabIndex = 8;
            tabPageBookmarks.Text = "Bookmarks";
            tabPageBookmarks.UseVisualStyleBackColor = true;
            // 
            // pageBookmarks
            // 
            pageBookmarks.Dock = DockStyle.Fill;
            pageBookmarks.IsDirty = false;
            pageBookmarks.Location = new Point(3, 20);
            pageBookmarks.Margin = new Padding(3, 4, 3, 4);
            pageBookmarks.Name = "pageBookmarks";
            pageBookmarks.Size = new Size(614, 513);
            pageBookmarks.TabIndex = 0;
            // 
            // tabPageMedia
            // 
            tabPageMedia.Controls.Add(pageMedia);
            tabPageMedia.Location = new Point(4, 25);
            tabPageMedia.Margin = new Padding(3, 4, 3, 4);
            tabPageMedia.Name = "tabPageMedia";
            tabPageMedia.Padding = new Padding(3, 20, 3, 4);
            tabPageMedia.Size = new Size(620, 537);
            tabPageMedia.TabIndex = 7;
            tabPageMedia.Text = "Export";
            tabPageMedia.UseVisualStyleBackColor = true;
            // 
            // pageMedia
            // 
            pageMedia.Dock = DockStyle.Fill;
            pageMedia.IsDirty = false;
            pageMedia.Location = new Point(3, 20);
            pageMedia.Margin = new Padding(3, 4, 3, 4);
            pageMedia.Name = "pageMedia";
            pageMedia.Size = new Size(614, 513);
            pageMedia.TabIndex = 0;
            // 
            // tabPageHotkeys
            // 
            tabPageHotkeys.Controls.Add(pageHotkeys);
            tabPageHotkeys.Location = new Point(4, 25);
            tabPageHotkeys.Margin = new Padding(3, 4, 3, 4);
            tabPageHotkeys.Name = "tabPageHotkeys";
            tabPageHotkeys.Padding = new Padding(3, 3, 3, 3);
            tabPageHotkeys.Size = new Size(620, 537);
            tabPageHotkeys.TabIndex = 9;
            tabPageHotkeys.Text = "Hot Keys";
            tabPageHotkeys.UseVisualStyleBackColor = true;
            // 
            // pageHotkeys
            // 
            pageHotkeys.BackColor = SystemColors.Control;
            pageHotkeys.Dock = DockStyle.Fill;
            pageHotkeys.IsDirty = false;
            pageHotkeys.Location = new Point(3, 3);
            pageHotkeys.Margin = new Padding(3, 4, 3, 4);
            pageHotkeys.Name = "pageHotkeys";
            pageHotkeys.Size = new Size(614, 531);
            pageHotkeys.TabIndex = 0;
            // 
            // tabPageSettings
            // 
            tabPageSettings.Controls.Add(pageSettings);
            tabPageSettings.Location = new Point(4, 25);
            tabPageSettings.Margin = new Padding(3, 4, 3, 4);
            tabPageSettings.Name = "tabPageSettings";
            tabPageSettings.Padding = new Padding(3, 20, 3, 4);
            tabPageSettings.Size = new Size(620, 537);
            tabPageSettings.TabIndex = 2;
            tabPageSettings.Text = "Other";
            tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // pageSettings
            // 
            pageSettings.Dock = DockStyle.Fill;
            pageSettings.IsDirty = false;
            pageSettings.Location = new Point(3, 20);
            pageSettings.Margin = new Padding(3, 4, 3, 4);
            pageSettings.Name = "pageSettings";
            pageSettings.Size = new Size(614, 513);
            pageSettings.TabIndex = 0;
            // 
            // tabPageDebug
            // 
            tabPageDebug.Controls.Add(pageDebug);
            tabPageDebug.Location = new Point(4, 25);
            tabPageDebug.Margin = new Padding(3, 4, 3, 4);
            tabPageDebug.Name = "tabPageDebug";
            tabPageDebug.Padding = new Padding(3, 20, 3, 4);
            tabPageDebug.Size = new Size(620, 537);
            tabPageDebug.TabIndex = 3;
            tabPageDebug.Text = "Debug";
            tabPageDebug.UseVisualStyleBackColor = true;
            // 
            // pageDebug
            // 
            pageDebug.Dock = DockStyle.Fill;
            pageDebug.IsDirty = false;
            pageDebug.Location = new Point(3, 20);
            pageDebug.Margin = new Padding(3, 4, 3, 4);
            pageDebug.Name = "pageDebug";
            pageDebug.Size = new Size(614, 513);
            pageDebug.TabIndex = 0;
            // 
            // tabPageAbout
            // 
            tabPageAbout.Controls.Add(pageAbout);
            tabPageAbout.Location = new Point(4, 25);
            tabPageAbout.Margin = new Padding(3, 4, 3, 4);
            tabPageAbout.Name = "tabPageAbout";
            tabPageAbout.Padding = new Padding(3, 20, 3, 4);
            tabPageAbout.Size = new Size(620, 537);
            tabPageAbout.TabIndex = 4;
            tabPageAbout.Text = "About";
            tabPageAbout.UseVisualStyleBackColor = true;
            // 
            // pageAbout
            // 
            pageAbout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pageAbout.BackColor = Color.Transparent;
            pageAbout.Dock = DockStyle.Fill;
            pageAbout.IsDirty = false;
            pageAbout.Location = new Point(3, 20);
            pageAbout.Margin = new Padding(3, 4, 3, 4);
            pageAbout.Name = "pageAbout";
            pageAbout.Size = new Size(614, 513);
            pageAbout.TabIndex = 0;
            // 
            // buttonApply
            // 
            buttonApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonApply.Enabled = false;
            buttonApply.Location = new Point(196, 591);
            buttonApply.Margin = new Padding(3, 4, 3, 4);
            buttonApply.Name = "buttonApply";
            buttonApply.Size = new Size(82, 28);
            buttonApply.TabIndex = 3;
            buttonApply.Text = "Apply";
            buttonApply.UseVisualStyleBackColor = true;
            buttonApply.Click += buttonApply_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonCancel.Location = new Point(106, 591);
            buttonCancel.Margin = new Padding(3, 4, 3, 4);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(82, 28);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // buttonOK
            // 
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonOK.Location = new Point(16, 591);
            buttonOK.Margin = new Padding(3, 4, 3, 4);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(82, 28);
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // buttonHelp
            // 
            buttonHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonHelp.Location = new Point(562, 591);
            buttonHelp.Margin = new Padding(3, 2, 3, 2);
            buttonHelp.Name = "buttonHelp";
            buttonHelp.Size = new Size(82, 28);
            buttonHelp.TabIndex = 6;
            buttonHelp.Text = "Help";
            buttonHelp.UseVisualStyleBackColor = true;
            buttonHelp.Click += buttonHelp_Click;
            // 
            // buttonExport
            // 
            buttonExport.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonExport.Location = new Point(298, 591);
            buttonExport.Margin = new Padding(3, 4, 3, 4);
            buttonExport.Name = "buttonExport";
            buttonExport.Size = new Size(82, 28);
            buttonExport.TabIndex = 4;
            buttonExport.Text = "Export";
            buttonExport.UseVisualStyleBackColor = true;
            buttonExport.Click += buttonExport_Click;
            // 
            // buttonImport
            // 
            buttonImport.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonImport.Location = new Point(388, 591);
            buttonImport.Margin = new Padding(3, 4, 3, 4);
            buttonImport.Name = "buttonImport";
            buttonImport.Size = new Size(82, 28);
            buttonImport.TabIndex = 5;
            buttonImport.Text = "Import";
            buttonImport.UseVisualStyleBackColor = true;
            buttonImport.Click += buttonImport_Click;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(660, 631);
            Controls.Add(buttonImport);
            Controls.Add(buttonExport);
            Controls.Add(buttonHelp);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            Controls.Add(buttonApply);
            Controls.Add(tabControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "<LMRS_or_DCR2> Configurator";
            Load += MainForm_Load;
            FormClosing += MainForm_FormClosing;
            tabControl.ResumeLayout(false);
            tabPageGroups.ResumeLayout(false);
            tabPageMotion.ResumeLayout(false);
            tabPageVote.ResumeLayout(false);
            tabPageView.ResumeLayout(false);
            tabPageBookmarks.ResumeLayout(false);
            tabPageMedia.ResumeLayout(false);
            tabPageHotkeys.ResumeLayout(false);
            tabPageSettings.ResumeLayout(false);
            tabPageDebug.ResumeLayout(false);
            tabPageAbout.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
