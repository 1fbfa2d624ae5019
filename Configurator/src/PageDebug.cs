/*
 * Lets the user turn debug logging on or off, choose the log file, open it and save system
 * information. LoadValues copies the stored options into the controls and into two fields that
 * hold the last applied state. Every checkbox or text change compares the controls against those
 * fields to set IsDirty. Apply validates and test-writes the new file, notes the switch in the
 * logs and stores the options under the logger's synchronizer. When logging is newly enabled, it
 * also copies the hidden log's contents into the chosen file. While logging is off, the hidden log
 * file counts as the current target.
 */
using System;
using System.Windows.Forms;
using System.IO;
using static NorvaLia.EZ_Std;
using NorvaLia;
using CALRAFEN = NorvaLia.CALRAFEN;

namespace Configurator
{
    public class PageDebug : PropertyPage
    {
        /// <summary>
        /// Debug flag and log path as last loaded or applied. UpdateDirty and Apply use these as
        /// the baseline, not the live control values.
        /// </summary>
        private bool _useDebug = false;
        private string _logFile = String.Empty;

        /// <summary>
        /// Public format string with a single {0} placeholder and a trailing newline.
        /// </summary>
        public const string STR_DEBUG_AUTO = "-------------- Auto log {0} --------------\n";

        public PageDebug()
        {
            InitializeComponent();
        }

        private void PageDebug_Load(object sender, EventArgs e)
        {
            LoadValues();
        }

        public override void UpdateDirty()
        {
            // Dirty means either control differs from the baseline, so toggling the checkbox back
            // restores a clean state.
            IsDirty = _useDebug != checkBoxStoreDebugInLog.Checked || _logFile != textBoxLogFile.Text;
        }

        private void LoadValues()
        {
            checkBoxStoreDebugInLog.Checked = Options.m_intOpts[OptionsValue.UseDebug] != 0;
            _logFile = Options.m_stringOpts[OptionsValue.DcrDebugFileName];
            // An empty stored name falls back to log_gen_dcr2.txt in the user's Personal folder.
            if (_logFile.Length == 0)
            {
                _logFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                _logFile = Path.Combine(_logFile, "log_gen_dcr2.txt");
            }

            // Only disabling is done here. When Checked becomes true, the CheckedChanged handler
            // enables the controls.
            if (!checkBoxStoreDebugInLog.Checked)
            {
                textBoxLogFile.Enabled = false;
                buttonLogFile.Enabled = false;
            }

            // The baseline is set before the text box. When the next line changes the text, the
            // TextChanged handler recomputes IsDirty against values that already match, leaving
            // the page clean.
            _useDebug = checkBoxStoreDebugInLog.Checked;
            textBoxLogFile.Text = _logFile;
        }

        public override bool Apply()
        {
            if (!IsDirty)
            {
                return true;
            }

            bool oldUseDebug = _useDebug;
            bool newUseDebug = checkBoxStoreDebugInLog.Checked;

            string strHiddenLogFile = Logger.GetHiddenLogFileName();
            // Old and new targets resolve to the hidden file when logging is off. For example,
            // turning logging on with C:\Logs\a.txt gives old = hidden file and new =
            // C:\Logs\a.txt.
            string strOldFile = _useDebug ? _logFile : strHiddenLogFile;
            string strNewFile = newUseDebug ? textBoxLogFile.Text : strHiddenLogFile;

            // Only a user-chosen file is checked: its path needs a root (a relative name is
            // rejected) on a fixed drive. Any exception from parsing the path gives the same
            // message. Returning false leaves the baseline and options untouched.
            if (newUseDebug)
            {
                try
                {
                    string strPathRoot = System.IO.Path.GetPathRoot(strNewFile);
                    if (strPathRoot.Length == 0)
                    {
                        MessageBoxEx.Show(this, Properties.Resources.ErrorLogFileMustLocal, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(strPathRoot);
                    if (driveInfo.DriveType != System.IO.DriveType.Fixed)
                    {
                        MessageBoxEx.Show(this, Properties.Resources.ErrorLogFileMustLocal, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                }
                catch (Exception)
                {
                    MessageBoxEx.Show(this, Properties.Resources.ErrorLogFileMustLocal, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }

            // проверка
            try
            {
                // Opens without truncating and appends one empty line at the end, showing the file
                // can be created and written while others share it. On failure the path and error
                // are shown and Apply stops with nothing changed.
                using (StreamWriter writer = new StreamWriter(new FileStream(strNewFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite), System.Text.Encoding.Default))
                {
                    // проверка на запись
                    writer.BaseStream.Seek(0, SeekOrigin.End);
                    writer.WriteLine();
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, String.Format("[{0}]\r\n\r\n{1}", strNewFile, ex.Message), Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // выводим инфо в старый лог
            Logger.OutputString("--- Log will be switched from [{0}] to [{1}] ---", strOldFile, strNewFile);

            // перемещаем
            _useDebug = newUseDebug;
            _logFile = textBoxLogFile.Text;
            IsDirty = false;

            // с синхронизацией
            using (Logger.LogSynchronizer())
            {
                Options.m_intOpts[OptionsValue.UseDebug] = _useDebug ? 1 : 0;
                Options.m_stringOpts[OptionsValue.DcrDebugFileName] = _logFile;
            }

            // With an unchanged target, such as the same path or staying on the hidden file, no
            // further notes or copying are done.
            if (strNewFile == strOldFile)
            {
                return true;
            }
                
            // выводим инфо в новый лог
            Logger.OutputStringNoTime(String.Empty);

            // переносим инфу из старого лога
            if (newUseDebug && !oldUseDebug)
            {
                string strOldData = String.Empty;
                if (File.Exists(strHiddenLogFile))
                {
                    try
                    {
                        using (Logger.LogSynchronizer())
                        {
                            using (StreamReader reader = new StreamReader(new FileStream(strHiddenLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.Default))
                            {
                                strOldData = reader.ReadToEnd();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On a read failure the exception text is copied in place of the data, so
                        // the framed block still appears.
                        strOldData = ex.ToString();
                    }

                    // The copied text is framed by opening and closing marker lines that name the
                    // hidden file.
                    Logger.OutputString("/--- Log file [{0}]\r\n", strHiddenLogFile);
                    Logger.OutputStringNoTime(strOldData);
                    Logger.OutputStringNoTime(String.Empty);
                    Logger.OutputString("\\--- Log file [{0}]\r\n", strHiddenLogFile);
                }
            }

            Logger.OutputString("--- Log was switched from [{0}] to [{1}] ---", strOldFile, strNewFile);

            return true;
        }


        public override void ReLoadAfterImport()
        {
        }

        private void buttonLogFile_Click(object sender, EventArgs e)
        {
            // The dialog starts from the last applied path, not from text typed but not yet
            // applied.
            saveFileDialog.FileName = _logFile;
            saveFileDialog.InitialDirectory = Path.GetDirectoryName(_logFile);
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            textBoxLogFile.Text = saveFileDialog.FileName;
        }

        private void checkBoxStoreDebugInLog_CheckedChanged(object sender, EventArgs e)
        {
            textBoxLogFile.Enabled = checkBoxStoreDebugInLog.Checked;
            buttonLogFile.Enabled = checkBoxStoreDebugInLog.Checked;
            // The controls follow the checkbox immediately, and IsDirty is recomputed on every
            // toggle.
            UpdateDirty();
        }

        private void buttonViewLog_Click(object sender, EventArgs e)
        {
            // Uses the path in the text box, applied or not. Opening it for read first makes a
            // missing or unreadable file raise an exception, shown as an information message. Only
            // after that check is the file passed to the shell "open" verb.
            try
            {
                // Если файл не существует, то идем в лесок
                FileStream file = File.Open(textBoxLogFile.Text, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                file.Close();

                // нашли запускаем.
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = textBoxLogFile.Text;
                proc.StartInfo.Verb = "open";
                proc.Start();
                proc.Dispose();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void buttonStoreSysInfo_Click(object sender, EventArgs e)
        {
            // Suggests log_sys_dcr2.txt in the same folder as the log file named in the text box.
            saveFileDialog.FileName = Path.Combine(Path.GetDirectoryName(textBoxLogFile.Text), "log_sys_dcr2.txt");
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Written in the system default encoding, the same encoding Apply uses for the log
                // files.
                StreamWriter file = new StreamWriter(saveFileDialog.OpenFile(), System.Text.Encoding.Default);
                file.Write(Logger.SystemInfo());
                file.Close();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, Program.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
        }

        private void textBoxLogFile_TextChanged(object sender, EventArgs e)
        {
            UpdateDirty();
        }

        #region DESIGNER GENERATED CODE

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox checkBoxStoreDebugInLog;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxLogFile;
        private System.Windows.Forms.Button buttonLogFile;
        private System.Windows.Forms.Button buttonViewLog;
        private System.Windows.Forms.Button buttonStoreSysInfo;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;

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
            this.checkBoxStoreDebugInLog = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxLogFile = new System.Windows.Forms.TextBox();
            this.buttonLogFile = new System.Windows.Forms.Button();
            this.buttonViewLog = new System.Windows.Forms.Button();
            this.buttonStoreSysInfo = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // checkBoxStoreDebugInLog
            // 
            this.checkBoxStoreDebugInLog.AutoSize = true;
            this.checkBoxStoreDebugInLog.Location = new System.Drawing.Point(3, 3);
            this.checkBoxStoreDebugInLog.Name = "checkBoxStoreDebugInLog";
            this.checkBoxStoreDebugInLog.Size = new System.Drawing.Size(239, 21);
            this.checkBoxStoreDebugInLog.TabIndex = 0;
            this.checkBoxStoreDebugInLog.Text = "Store debug information in log file";
            this.checkBoxStoreDebugInLog.UseVisualStyleBackColor = true;
            this.checkBoxStoreDebugInLog.CheckedChanged += new System.EventHandler(this.checkBoxStoreDebugInLog_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Log file name:";
            // 
            // textBoxLogFile
            // 
            this.textBoxLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLogFile.Enabled = false;
            this.textBoxLogFile.Location = new System.Drawing.Point(22, 44);
            this.textBoxLogFile.Name = "textBoxLogFile";
            this.textBoxLogFile.Size = new System.Drawing.Size(362, 22);
            this.textBoxLogFile.TabIndex = 2;
            this.textBoxLogFile.TextChanged += new System.EventHandler(this.textBoxLogFile_TextChanged);
            // 
            // buttonLogFile
            // 
            this.buttonLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLogFile.Enabled = false;
            this.buttonLogFile.Location = new System.Drawing.Point(390, 42);
            this.buttonLogFile.Name = "buttonLogFile";
            this.buttonLogFile.Size = new System.Drawing.Size(75, 27);
            this.buttonLogFile.TabIndex = 3;
            this.buttonLogFile.Text = "Browse...";
            this.buttonLogFile.UseVisualStyleBackColor = true;
            this.buttonLogFile.Click += new System.EventHandler(this.buttonLogFile_Click);
            // 
            // buttonViewLog
            // 
            this.buttonViewLog.Location = new System.Drawing.Point(22, 70);
            this.buttonViewLog.Name = "buttonViewLog";
            this.buttonViewLog.Size = new System.Drawing.Size(80, 27);
            this.buttonViewLog.TabIndex = 4;
            this.buttonViewLog.Text = "View log file";
            this.buttonViewLog.UseVisualStyleBackColor = true;
            this.buttonViewLog.Click += new System.EventHandler(this.buttonViewLog_Click);
            // 
            // buttonStoreSysInfo
            // 
            this.buttonStoreSysInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonStoreSysInfo.Location = new System.Drawing.Point(22, 261);
            this.buttonStoreSysInfo.Name = "buttonStoreSysInfo";
            this.buttonStoreSysInfo.Size = new System.Drawing.Size(154, 27);
            this.buttonStoreSysInfo.TabIndex = 5;
            this.buttonStoreSysInfo.Text = "Store system info";
            this.buttonStoreSysInfo.UseVisualStyleBackColor = true;
            this.buttonStoreSysInfo.Click += new System.EventHandler(this.buttonStoreSysInfo_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "txt";
            this.saveFileDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            // 
            // PageDebug
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonStoreSysInfo);
            this.Controls.Add(this.buttonViewLog);
            this.Controls.Add(this.buttonLogFile);
            this.Controls.Add(this.textBoxLogFile);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxStoreDebugInLog);
            this.Name = "PageDebug";
            this.Size = new System.Drawing.Size(468, 291);
            this.Load += new System.EventHandler(this.PageDebug_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
