/*
 * Builds the export settings page, fills it from Options when it loads and writes it back on
 * Apply. InitializeComponent creates the media control and two radio groups through AddRadioGroup,
 * whose button positions equal the stored option values. Every radio or checkbox change calls
 * UpdateDirty, which compares the controls with Options and with the media control's own IsDirty.
 * Apply saves the media control to the registry first; only if that succeeds are the three options
 * stored and IsDirty cleared.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorvaLia;

namespace Configurator
{
    /// <summary>
    /// Export settings: the Windows Media conversion (ControlMediaSimple, which loads itself and
    /// finds this page through its group box), the media and layout of the HTML export
    /// (HTMLExportType: 0 Windows Media with the player in a frame above the text, 1 Windows Media
    /// with the player beside the text, 2 MP4 with the player below the text, 3 MP4 with the
    /// player beside the text) and how the PDF export works
    /// (PDFExportType: 0 internal, 1 Acrobat, 2 Word; PDFExportStartBM adds a button that plays
    /// the recording from the start).
    /// </summary>
    public class PageMedia : PropertyPage
    {
        private ControlMediaSimple media;
        private RadioButton[] _htmlTypes;
        private RadioButton[] _pdfTypes;
        private CheckBox checkBoxPdfStartButton;

        public PageMedia()
        {
            InitializeComponent();
        }

        public override bool Apply()
        {
            if (!IsDirty)
                return true;
            try
            {
                // If saving throws, the error is shown and false is returned, so the options below
                // are not stored and the page stays dirty.
                media.SaveToRegistry();
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(this, e.Message, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // FindIndex gives the position of the checked button, so checking the third HTML
            // button stores 2.
            Options.m_intOpts[OptionsValue.ovHTMLExportType] = Array.FindIndex(_htmlTypes, r => r.Checked);
            Options.m_intOpts[OptionsValue.ovPDFExportType] = Array.FindIndex(_pdfTypes, r => r.Checked);
            Options.m_intOpts[OptionsValue.ovUsePDFStartBM] = checkBoxPdfStartButton.Checked ? 1 : 0;
            IsDirty = false;
            return true;
        }

        public override void ReLoadAfterImport()
        {
            media.Restore();
            // The load handler reads neither argument, so it is rerun with nulls to refill the
            // controls from the imported options.
            PageMedia_Load(null, null);
        }

        public override void UpdateDirty()
        {
            // The stored values index the button arrays directly, so they must lie within 0 to 3
            // for HTML and 0 to 2 for PDF.
            IsDirty = media.IsDirty
                || !_htmlTypes[Options.m_intOpts[OptionsValue.ovHTMLExportType]].Checked
                || !_pdfTypes[(int)Options.GetPdfExpType()].Checked
                || checkBoxPdfStartButton.Checked != (Options.m_intOpts[OptionsValue.ovUsePDFStartBM] != 0);
        }

        private void PageMedia_Load(object sender, EventArgs e)
        {
            _htmlTypes[Options.m_intOpts[OptionsValue.ovHTMLExportType]].Checked = true;
            _pdfTypes[(int)Options.GetPdfExpType()].Checked = true;
            checkBoxPdfStartButton.Checked = Options.m_intOpts[OptionsValue.ovUsePDFStartBM] != 0;
            UpdateDirty();
        }

        private void UpdateDirtyAsHandler(object sender, EventArgs e)
        {
            UpdateDirty();
        }

        /// <summary>
        /// A group box of radio buttons, the first one at the top, each named after the group.
        /// </summary>
        private RadioButton[] AddRadioGroup(GroupBox group, string name, string[] texts)
        {
            RadioButton[] radios = new RadioButton[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                // Buttons sit 25 pixels apart, at y 22, 47, 72 and 97 for four texts.
                radios[i] = new RadioButton { AutoSize = true, Location = new Point(10, 22 + i * 25), Name = name + i, Text = texts[i], TabIndex = i };
                radios[i].CheckedChanged += new EventHandler(this.UpdateDirtyAsHandler);
                group.Controls.Add(radios[i]);
            }
            return radios;
        }

        private void InitializeComponent()
        {
            GroupBox groupBoxMedia = new GroupBox();
            GroupBox groupBoxHtml = new GroupBox();
            GroupBox groupBoxPdf = new GroupBox();
            this.media = new ControlMediaSimple();
            this.checkBoxPdfStartButton = new CheckBox();
            this.SuspendLayout();
            // 
            // groupBoxMedia
            // 
            groupBoxMedia.Controls.Add(this.media);
            groupBoxMedia.Location = new Point(3, 3);
            groupBoxMedia.Size = new Size(600, 330);
            groupBoxMedia.Text = "Windows Media conversion";
            // 
            // media
            // 
            this.media.Dock = DockStyle.Fill;
            this.media.Name = "media";
            this.media.TabIndex = 0;
            // 
            // groupBoxHtml
            // 
            groupBoxHtml.Location = new Point(3, 340);
            groupBoxHtml.Size = new Size(295, 135);
            groupBoxHtml.Text = "HTML export";
            this._htmlTypes = AddRadioGroup(groupBoxHtml, "radioButtonHtml", new[] { "Windows Media, player above the text", "Windows Media, player beside the text", "MP4, player below the text", "MP4, player beside the text" });
            // 
            // groupBoxPdf
            // 
            groupBoxPdf.Controls.Add(this.checkBoxPdfStartButton);
            groupBoxPdf.Location = new Point(308, 340);
            groupBoxPdf.Size = new Size(295, 135);
            groupBoxPdf.Text = "PDF export";
            this._pdfTypes = AddRadioGroup(groupBoxPdf, "radioButtonPdf", new[] { "Internal converter", "Adobe Acrobat", "Microsoft Word" });
            // 
            // checkBoxPdfStartButton
            // 
            this.checkBoxPdfStartButton.AutoSize = true;
            this.checkBoxPdfStartButton.Location = new Point(10, 103);
            this.checkBoxPdfStartButton.Name = "checkBoxPdfStartButton";
            this.checkBoxPdfStartButton.TabIndex = 3;
            this.checkBoxPdfStartButton.Text = "Button to play from the start";
            this.checkBoxPdfStartButton.CheckedChanged += new EventHandler(this.UpdateDirtyAsHandler);
            // 
            // PageMedia
            // 
            this.Controls.Add(groupBoxMedia);
            this.Controls.Add(groupBoxHtml);
            this.Controls.Add(groupBoxPdf);
            this.Name = "PageMedia";
            this.Size = new Size(610, 480);
            this.Load += new EventHandler(this.PageMedia_Load);
            this.ResumeLayout(false);
        }
    }
}
