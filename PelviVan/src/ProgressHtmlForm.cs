/*
 * Runs an HTML export on a background worker while this dialog shows progress and elapsed time.
 * The worker saves a copy of the Word document as HTML and moves it to the temp path. It then
 * converts the player's recording to WMV and builds the HTML pages in the layout chosen by the
 * options; layouts 2 and 3 also convert to MP4. When the export option is WM, it writes time-list
 * markers into the WMV. Loading the form starts the worker, and completion closes it. The outcome
 * is left in _params through Error, IsError and Cancelled for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using NorvaLia;
using PelviVan.Properties;

namespace PelviVan
{
    public partial class ProgressHtmlForm : Form
    {
        /// <summary>
        /// Holds inputs and results shared between the UI thread and the worker; Cancelled is
        /// written by the cancel button and polled by the worker between steps.
        /// </summary>
        internal readonly ProgressHtmlParams _params = new ProgressHtmlParams();
        private readonly DateTime _currentTime = DateTime.Now;
        private readonly bool m_bCreateMP4 = !Options.IsCurrHtmlExpWM();

        public ProgressHtmlForm()
        {
            InitializeComponent();
        }

        #region Events

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                SaveDocAsHtml(_params.Word, _params.InpDoc);

                // A cancel during the Word save cannot interrupt it, so the flag is checked only
                // once the save returns.
                if (_params.Cancelled) return;

                if (!ConvertMediaFile(Player.ConvType.ConvToWM)) return;

                DcrConvParams parameters = new DcrConvParams(_params.player);

                Logger.OutputString("Parse HTML");

                // The HTML saved earlier now sits at OutHtmlTmp, and both that path and
                // OutHtmlMain are handed to the processor.
                var ph = new HTMLProcessing(_params.OutHtmlMain, _params.OutHtmlTmp, _params.OutWmv, _params.WebLocation, _params.TimeList, parameters);
                switch (Options.m_intOpts[OptionsValue.HtmlSlidePos])
                {
                    case 0:
                        // A false result ends the work here without touching Error or IsError.
                        if (!ph.ProcessFileH()) return;
                        break;

                    case 1:
                        if (!ph.ProcessFileV()) return;
                        break;

                    // Only layouts 2 and 3 need the second conversion to MP4; any other option
                    // value skips HTML processing.
                    case 2:
                    case 3:
                        // This call's result is not checked; only the cancel flag decides whether
                        // the MP4 conversion runs.
                        ph.ProcessFile34();
                        if (_params.Cancelled) return;

                        if (!ConvertMediaFile(Player.ConvType.ConvToMP4)) return;
                        break;
                }

                if (_params.Cancelled) return;

                // Markers go into the WMV written by the first conversion.
                if (Options.IsCurrHtmlExpWM())
                {
                    SetMarkers(_params.TimeList);
                }
            }
            catch (Exception ex)
            {
                // The message becomes the error shown to the caller, and IsError stays unchanged.
                Logger.OutputExceptionPnt(ex, "FII7VFBJJPDGHVWU");
                _params.Error = ex.Message;
                return;
            }

            // Reached only when every step finished; a cancel, a failed conversion or an exception
            // returns earlier and leaves IsError as it was.
            _params.IsError = false;
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Value outside 0..100 throws; such a report is dropped rather than crashing the
                // UI thread.
                progressBar.Value = e.ProgressPercentage;
            }
            catch (Exception)
            {
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Elapsed time counts from form construction, not from the worker start.
            TimeSpan elapsed = DateTime.Now - _currentTime;
            // With the 500 ms timer interval, this text refreshes twice a second, e.g. "42%
            // processed by " followed by the elapsed time.
            labelProgress.Text = String.Format("{0}% processed by {1}.", progressBar.Value, Utils.TimeSpanToString(elapsed));
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Any answer other than Yes leaves the worker running untouched.
            if (MessageBox.Show("Are you sure you want to cancel?", "DCR2 Recording System", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // The flag is set before stopping the conversion so the worker sees it as soon as the
            // conversion call returns.
            _params.Cancelled = true;
            _params.player.StopConversion();
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closes on success, cancel or error alike; the outcome stays in _params.
            Close();
        }

        private void ProgressHtmlForm_Load(object sender, EventArgs e)
        {
            // Rescales the 106-pixel design height from a 13-pixel font; at a 16-pixel font height
            // it gives 106 * 16 / 13 ≈ 130.
            ClientSize = new Size(ClientSize.Width, Convert.ToInt32(106f * CurrentAutoScaleDimensions.Height / 13f));
            timer.Enabled = true;
            // DoWork reads the _params field directly; the argument passed here is not used by it.
            backgroundWorker.RunWorkerAsync(_params);
        }
        #endregion
        /// <summary>
        /// Saves a copy of the document at savePath as HTML under OutHtmlMain, then moves the
        /// result to OutHtmlTmp.
        /// </summary>
        internal void SaveDocAsHtml(Word.Application word, string savePath)
        {
            Logger.OutputString("SaveDocAsHtml");
            using (WordDocCopy wordDocCopy = new WordDocCopy())
            {
                object outputFileName = _params.OutHtmlMain;
                object fileFormat;
                // Filtered HTML is used only when the format option is 0 and the Word version is
                // at least 11.
                if (Options.m_intOpts[OptionsValue.HtmlOutputFormat] != 0 || Globals.ThisAddIn.GetWordVer(false) < 11)
                {
                    fileFormat = Word.WdSaveFormat.wdFormatHTML;
                }
                else
                {
                    fileFormat = Word.WdSaveFormat.wdFormatFilteredHTML;
                }

                wordDocCopy.CreaDoc(word, savePath, false);
                // The fifth positional argument is Word's AddToRecentFiles, set false; the rest
                // keep Word's defaults.
                wordDocCopy.Doc.SaveAs(ref outputFileName, ref fileFormat, ref Globals.oMissing, ref Globals.oMissing, ref Globals.oFalse,
                                           ref Globals.oMissing, ref Globals.oMissing, ref Globals.oMissing, ref Globals.oMissing, ref Globals.oMissing, ref Globals.oMissing);
            }

            // File.Move throws if the destination exists, so the old temp copy is removed first;
            // Delete does nothing when no file is there.
            File.Delete(_params.OutHtmlTmp);
            File.Move(_params.OutHtmlMain, _params.OutHtmlTmp);
        }
        /// <summary>
        /// Converts the recording open in the player to the WMV, or to the MP4 beside it; the
        /// progress bar follows. False when it failed or was cancelled.
        /// </summary>
        private bool ConvertMediaFile(Player.ConvType type)
        {
            // For OutWmv "rec.wmv", the MP4 target is "rec.mp4".
            string dest = type == Player.ConvType.ConvToWM ? _params.OutWmv : Path.ChangeExtension(_params.OutWmv, "mp4");
            Logger.OutputString("Convert media to [{0}]", dest);
            // ReportProgress raises ProgressChanged on the UI thread. A conversion that succeeds
            // after a cancel still counts as a failure, so a cancel also leaves the conversion
            // error message in Error.
            if (_params.player.Convert(type, dest, new DcrConvParams(_params.player), backgroundWorker.ReportProgress) && !_params.Cancelled)
                return true;
            _params.Error = String.Format(Resources.HTMLErrorConvert, dest);
            return false;
        }
        /// <summary>
        /// Opens the WMV for editing, adds one marker per time-list entry with a positive index,
        /// and closes it again.
        /// </summary>
        private void SetMarkers(IEnumerable<DCRTimes> timeList)
        {
            Logger.OutputString("Set markers");
            // The exception is caught in DoWork, so this message becomes _params.Error.
            if (!_params.AsfWriter.OpenAsfFileForEdit(_params.OutWmv))
                throw new Exception(Resources.HTMLErrorOpenWMV);

            foreach (DCRTimes t in timeList)
            {
                // Entries with an index of zero or below get no marker.
                if (t._iRealIndex <= 0) continue;
                // Each marker takes the entry's position and name as stored.
                _params.AsfWriter.AddMarkerToAsf(t.Pos, t.Name);
            }

            _params.AsfWriter.CloseAsfFile();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the timer, so disposing it also stops and frees the
            // timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the dialog at a 384 by 106 client size with no control box, so the cancel
        /// button is the only way to stop the worker from the window. It also wires the worker's
        /// progress, work and completion events and the Load handler that starts everything.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            label1 = new System.Windows.Forms.Label();
            progressBar = new System.Windows.Forms.ProgressBar();
            labelProgress = new System.Windows.Forms.Label();
            buttonCancel = new System.Windows.Forms.Button();
            backgroundWorker = new System.ComponentModel.BackgroundWorker();
            timer = new System.Windows.Forms.Timer(components);
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(138, 13);
            label1.TabIndex = 0;
            this.label1.Text = "Exporting to HTML...";
            // 
            // progressBar
            // 
            progressBar.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            progressBar.Location = new System.Drawing.Point(15, 42);
            progressBar.Maximum = 100;
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(357, 23);
            progressBar.Step = 1;
            progressBar.TabIndex = 1;
            // 
            // labelProgress
            // 
            labelProgress.AutoSize = true;
            labelProgress.Location = new System.Drawing.Point(12, 22);
            labelProgress.Name = "labelProgress";
            labelProgress.Size = new System.Drawing.Size(82, 13);
            labelProgress.TabIndex = 2;
            labelProgress.Text = "0.0% processed";
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            buttonCancel.Location = new System.Drawing.Point(297, 71);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            // 
            // backgroundWorker
            // 
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            // 
            // timer
            // 
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
            // 
            // ProgressHtmlForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(384, 106);
            ControlBox = false;
            Controls.Add(buttonCancel);
            Controls.Add(labelProgress);
            Controls.Add(progressBar);
            Controls.Add(label1);
            FormBorderStyle = ((FormBorderStyle)(FormBorderStyle.FixedDialog));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProgressHtmlForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DCR2 Recording System";
            Load += new System.EventHandler(ProgressHtmlForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }

#region private vars
        private System.ComponentModel.IContainer components;

        private Label label1;
        private ProgressBar progressBar;
        private Label labelProgress;
        private Button buttonCancel;
        private BackgroundWorker backgroundWorker;
        private Timer timer;
#endregion
    }
}
