/*
 * Fills a read-only About page with product, environment and settings details, and lets the user
 * copy that text or open a license dialog. Select gathers the pieces: version fields of the
 * running executable, registry values, option flags and a text block from the native GetInfo
 * export. It merges them into one resource format string. Helper properties turn the registry's
 * Word CurVer value into a release name and a stored install date into a long date string. Each
 * helper falls back to a text or an empty string instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using static NorvaLia.EZ_Std;
using NorvaLia;
using CALRAFEN = NorvaLia.CALRAFEN;
using System.Text;

namespace Configurator
{
    public class PageAbout : PropertyPage
    {
        public PageAbout()
        {
            InitializeComponent();
        }

        //======================================================================
        // DLL EXPORTS
        //======================================================================

        [DllImport("ConfiguratorDLL.dll", EntryPoint = "GetInfo", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, SetLastError = true)]
        public extern static int GetInfo(byte[] Buffer);

        //======================================================================
        // EVENTS
        //======================================================================

        private void buttonCopyToClipboard_Click(object sender, EventArgs e)
        {
            // Copies whatever is shown at the moment, which is "Error" if Select failed.
            Clipboard.SetText(textBoxAbout.Text);
        }

        private void buttonLicense_Click(object sender, EventArgs e)
        {
            LicenseForm license = new LicenseForm();
            // Passing this as owner makes the license dialog modal over the window hosting the
            // page.
            license.ShowDialog(this);
        }

        private void PageAbout_Load(object sender, EventArgs e)
        {

        }

        //======================================================================
        // PROPERTIES
        //======================================================================

        public override bool Select()
        {
            // Any exception from the registry, the options, the native call or the formatting
            // replaces the whole text with "Error". The method still returns true.
            try
            {
                string strInstallationPath = (string)RegKey.GetVal(Microsoft.Win32.Registry.LocalMachine, @"Software\NorvaLia\CALRAFEN", "path", null);
                // The log file name is inserted into the resource text only when debug logging is
                // on; otherwise the fixed "off" text is used.
                string strDebug = Options.m_intOpts[OptionsValue.UseDebug] != 0 ?
                    String.Format(Properties.Resources.AboutDebugOn, Options.m_stringOpts[OptionsValue.DcrDebugFileName]) : Properties.Resources.AboutDebugOff;

                System.Diagnostics.FileVersionInfo v = System.Diagnostics.FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
                string strProfile = string.Empty;
                string strApplSet = string.Empty;

                string strInstDate = InstalledDate;
                string strVer = WordVersionDisplay;
                // Produces the profile and option-set descriptions; FillOptionsSet has three
                // possible combinations.
                FillOptionsSet(out strProfile, out strApplSet);

                byte[] Buffer = new byte[4096];
                // The native export writes ASCII bytes into the 4096-byte buffer and returns a
                // count, and only that many bytes are decoded. A count above 4096 or below zero
                // makes GetString throw, which lands in the catch.
                int cchNeeded = GetInfo(Buffer);
                string strTable = Encoding.ASCII.GetString(Buffer, 0, cchNeeded);
                textBoxAbout.Text = String.Format(Properties.Resources.AboutFormat.Replace("\\r\\n", "\r\n"),
                    v.ProductName, v.FileMajorPart, v.FileMinorPart, v.FileBuildPart, v.FilePrivatePart, strTable,
                    strProfile, strApplSet, strVer, v.LegalCopyright, strInstDate, strInstallationPath, strDebug);
            }
            catch (Exception)
            {
                textBoxAbout.Text = "Error";
            }

            return true;
        }

        /// <summary>
        /// Gives one of three results: common application with shared options (read-only or full
        /// access), common application with per-user options, or single-user application with one
        /// option set.
        /// </summary>
        private void FillOptionsSet(out string profile, out string optionsSet)
        {
            // fill User Profile
            if (NorvaLia.Options.IsCommonApplication())
            {
                profile = "Common Application";
                if (NorvaLia.Options.IsCommonSettings())
                {
                    optionsSet = "One set of Options for all users" + (NorvaLia.Options.IsSettingsReadOnly() ? " (read-only access)" : " (full access)");
                }
                else
                {
                    optionsSet = "One set of Options for each user";
                }
            }
            else
            {
                profile = "Single User Application";
                optionsSet = "One set of Options for one user";
            }
        }

        /// <summary>
        /// Indexes the table at version minus 9: 9 gives "2000", 12 gives "2007", 14 gives "2010",
        /// 16 gives "2016". Version 13 has its own "Unknown (13)" entry.
        /// </summary>
        private string WordVersionDisplay
        {
            get
            {
                string[] strVer = { "2000", "XP", "2003", "2007", "Unknown (13)", "2010", "2013", "2016" };

                int ver = WordVersion;
                // WordVersion returns -1 for a missing, unparsable or pre-9 value. In that case
                // the raw CurVer text, or the fallback message if it cannot be read, is shown
                // instead.
                if (ver < 0)
                {
                    string strCurVer = NoExceptions.GetRegistryString(Microsoft.Win32.Registry.ClassesRoot,
                        @"Word.Application\CurVer", null, "unable to read registry value");
                    return String.Format("Unknown - {0}", strCurVer);
                }
                // Versions past the last table index are shown as a number, for example 17 gives
                // "Unknown (17)".
                if (ver - 9 > strVer.GetUpperBound(0))
                {
                    return String.Format("Unknown ({0})", ver);
                }
                return strVer[ver - 9];
            }
        }

        /// <summary>
        /// Reads the default value of Word.Application\CurVer and parses the part after the last
        /// dot, for example "Word.Application.16" gives 16. A value with no dot is parsed whole,
        /// because LastIndexOf returns -1 and the substring then starts at 0. An empty or
        /// non-numeric value throws inside the try; that and any number below 9 both yield -1.
        /// </summary>
        public static int WordVersion
        {
            get
            {
                string strCurVer = NoExceptions.GetRegistryString(Microsoft.Win32.Registry.ClassesRoot,
                    @"Word.Application\CurVer", null, String.Empty);
                try
                {
                    strCurVer = strCurVer.Substring(strCurVer.LastIndexOf('.') + 1);
                    int ver = Int32.Parse(strCurVer);
                    if (ver >= 9)
                    {
                        return ver;
                    }
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }


        /// <summary>
        /// Tries the player key first and the recorder key only when the first value is absent. If
        /// neither exists, or converting the stored value through SYSTEMTIME throws, the result is
        /// an empty string. The date uses the current culture's long date pattern.
        /// </summary>
        public static string InstalledDate
        {
            get
            {
                try
                {
                    object oVal = NoExceptions.GetRegistryVal(
                         Microsoft.Win32.Registry.LocalMachine,
                         @"SOFTWARE\NorvaLia\LibertyMeetingPlayer",
                        "InstDateLastVer", null);
                    if (oVal == null)
                    {
                        oVal = NoExceptions.GetRegistryVal(
                             Microsoft.Win32.Registry.LocalMachine,
                             @"SOFTWARE\NorvaLia\LibertyMeetingRecorder",
                            "InstDateLastVer", null);
                        if (oVal == null)
                        {
                            return string.Empty;
                        }
                    }

                    SYSTEMTIME st = new SYSTEMTIME();
                    st.FromObject(oVal);
                    return st.ToDateTime().ToLongDateString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        //======================================================================
        // DESIGNER GENERATED CODE
        //======================================================================

        #region DESIGNER GENERATED CODE

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBoxAbout;
        private System.Windows.Forms.Button buttonLicense;
        private System.Windows.Forms.Button buttonCopyToClipboard;
        private System.Windows.Forms.TextBox textBoxAbout;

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


        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageAbout));
            this.pictureBoxAbout = new System.Windows.Forms.PictureBox();
            this.buttonCopyToClipboard = new System.Windows.Forms.Button();
            this.buttonLicense = new System.Windows.Forms.Button();
            this.textBoxAbout = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAbout)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxAbout
            // 
            this.pictureBoxAbout.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxAbout.Image")));
            this.pictureBoxAbout.InitialImage = null;
            this.pictureBoxAbout.Location = new System.Drawing.Point(3, 9);
            this.pictureBoxAbout.Name = "pictureBoxAbout";
            this.pictureBoxAbout.Size = new System.Drawing.Size(80, 45);
            this.pictureBoxAbout.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxAbout.TabIndex = 6;
            this.pictureBoxAbout.TabStop = false;
            // 
            // buttonCopyToClipboard
            // 
            this.buttonCopyToClipboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCopyToClipboard.Location = new System.Drawing.Point(366, 123);
            this.buttonCopyToClipboard.Name = "buttonCopyToClipboard";
            this.buttonCopyToClipboard.Size = new System.Drawing.Size(132, 28);
            this.buttonCopyToClipboard.TabIndex = 0;
            this.buttonCopyToClipboard.Text = "Copy to Clipboard";
            this.buttonCopyToClipboard.UseVisualStyleBackColor = true;
            this.buttonCopyToClipboard.Click += new System.EventHandler(this.buttonCopyToClipboard_Click);
            // 
            // buttonLicense
            // 
            this.buttonLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonLicense.Location = new System.Drawing.Point(8, 219);
            this.buttonLicense.Name = "buttonLicense";
            this.buttonLicense.Size = new System.Drawing.Size(75, 28);
            this.buttonLicense.TabIndex = 1;
            this.buttonLicense.Text = "License...";
            this.buttonLicense.UseVisualStyleBackColor = true;
            this.buttonLicense.Click += new System.EventHandler(this.buttonLicense_Click);
            // 
            // textBoxAbout
            // 
            this.textBoxAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAbout.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxAbout.Location = new System.Drawing.Point(89, 9);
            this.textBoxAbout.Multiline = true;
            this.textBoxAbout.Name = "textBoxAbout";
            this.textBoxAbout.ReadOnly = true;
            this.textBoxAbout.Size = new System.Drawing.Size(409, 108);
            this.textBoxAbout.TabIndex = 2;
            this.textBoxAbout.WordWrap = false;
            // 
            // PageAbout
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.textBoxAbout);
            this.Controls.Add(this.pictureBoxAbout);
            this.Controls.Add(this.buttonCopyToClipboard);
            this.Controls.Add(this.buttonLicense);
            this.Name = "PageAbout";
            this.Size = new System.Drawing.Size(501, 250);
            this.Load += new System.EventHandler(this.PageAbout_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAbout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
