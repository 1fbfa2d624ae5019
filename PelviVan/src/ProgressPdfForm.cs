/*
 * Runs a PDF export in three stages on a BackgroundWorker while this dialog shows progress. Stage
 * 0 turns the Word document into an intermediate RTF or PDF, chosen by _params.ExpType. Stage 1
 * converts the recording to WMV. Stage 2 builds the final PDF, with Rtf2Pdf for RTF and
 * PdfContentUpdater otherwise. The worker reports a percentage for the main bar and, as UserState,
 * a stage index for the stage bar. The stages share _params, _UseVideoInMedia (set in stage 1) and
 * _shapes (built in stage 0 for the Adobe and Word paths), and cancellation is checked between
 * stages.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using Word = Microsoft.Office.Interop.Word;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NorvaLia;
using PelviVan.Properties;

namespace PelviVan
{
    public partial class ProgressPdfForm : Form
    {
        /// <summary>
        /// Exchange object with the caller: it supplies the Word instance, paths and export type,
        /// and gets back Error, IsError, Cancelled and TryOtherAlgorithm.
        /// </summary>
        internal ProgressPdfParams _params = new ProgressPdfParams();
        /// <summary>
        /// Set when the form is constructed, so the elapsed time shown by timer_Tick counts from
        /// construction, not from the start of the work.
        /// </summary>
        private readonly DateTime _currentTime = DateTime.Now;
        private bool _UseVideoInMedia;
        /// <summary>
        /// Keys are sequential from 0 in the order controls are found; it stays null on the RTF
        /// path, which never calls PdfExpAdobe_ReplaceControls.
        /// </summary>
        private Dictionary<int, PdfButtonInfo> _shapes = null;

        public ProgressPdfForm()
        {
            InitializeComponent();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only a Yes answer cancels; any other answer leaves the export running.
            if(MessageBox.Show( "Are you sure you want to cancel?", 
                                "DCR2 Recording System", 
                                MessageBoxButtons.YesNo, 
                                MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            // CancelAsync only sets CancellationPending, which DoWork and the progress callbacks
            // check; the player's conversion is stopped as well.
            backgroundWorker.CancelAsync();
            _params.player.StopConversion();
        }

        private void backgroundWorker_ProgressChanged(object sender,
            ProgressChangedEventArgs e)
        {
            try
            {
                // A percentage outside the bar's 0–100 range makes this setter throw; the catch
                // only writes it to debug output, so the label refresh is skipped but the stage
                // update below still runs.
                progressBar.Value = e.ProgressPercentage;
                timer_Tick(null, null);
            }
            catch (Exception exc)
            {
                Debug.WriteLine(exc);
            }

            // A null UserState, as in the final 99% report, leaves the stage bar and label
            // unchanged.
            if (e.UserState == null)
                return;

            progressBarStage.Value = Convert.ToInt32(e.UserState);
            // Stage indexes are 0-based: UserState 1 shows "Stage 2 of 3".
            labelStage.Text = String.Format("Stage {0} of 3", progressBarStage.Value + 1);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // Cancelled is true only when DoWork set e.Cancel; failures are reported through
            // _params.Error instead.
            _params.Cancelled = e.Cancelled;
            Close();
        }

        void ReportPercent(int iPercent) { backgroundWorker.ReportProgress(iPercent); }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool bOk;

            try
            {
                // Shows stage 0 at 50% before the intermediate file is produced, since that step
                // reports no progress of its own.
                backgroundWorker.ReportProgress(50, 0);

                // An ExpType not listed here produces no intermediate file and goes straight to
                // the media conversion.
                switch (_params.ExpType)
                {
                    case Options.PdfExpType.RTF: SaveDocAsRtf(); break;
                    case Options.PdfExpType.Adobe: PdfExpAdobe_PrepareAndConv(); break;
                    case Options.PdfExpType.Word: PdfExpWord_PrepareAndConv(); break;
                }

                e.Cancel = backgroundWorker.CancellationPending;
                if (e.Cancel) return;

                backgroundWorker.ReportProgress(0, 1);
                bOk = ConvertMediaFile();

                e.Cancel = backgroundWorker.CancellationPending;
                if (!bOk || e.Cancel) return;

                backgroundWorker.ReportProgress(0, 2);

                // RTF uses Rtf2Pdf on the saved RTF; the Adobe and Word paths both post-process
                // the PDF in TmpRtfOrPdf together with _shapes.
                if (_params.ExpType == Options.PdfExpType.RTF)
                {
                    bOk = ProcessFile();
                }
                else
                {
                    bOk = PdfExpAdobe_PostProcessing();
                }

                e.Cancel = backgroundWorker.CancellationPending;
                if (!bOk || e.Cancel) return;

                backgroundWorker.ReportProgress(99, null);
                // IsError is cleared only here, after all three stages succeed without
                // cancellation.
                _params.IsError = false;
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "ISC5VVI64BZE6KNT");
                _params.Error = ex.Message;
            }
        }

        private void ProgressPdfForm_Load(object sender, EventArgs e)
        {
            // Rescales the designed 153-pixel height from the 13-pixel design font: a current font
            // height of 16 gives 153 × 16 / 13 ≈ 188.
            ClientSize = new Size(
                ClientSize.Width,
                Convert.ToInt32(153f * CurrentAutoScaleDimensions.Height / 13f));

            timer.Enabled = true;

            // DoWork reads the _params field directly rather than the argument passed here.
            backgroundWorker.RunWorkerAsync(_params);
        }

        private void SaveDocAsRtf()
        {
            Logger.OutputString("SaveDocAsRtf");

            using (var wdDoc = new WordDocCopy())
            {
                object outputFileName = _params.TmpRtfOrPdf;
                object fileFormat = Word.WdSaveFormat.wdFormatRTF;

                wdDoc.CreaDoc(_params.Word, _params.InpDoc, true);
                // In Word's SaveAs, the fifth argument is AddToRecentFiles, passed as false here;
                // the wdDoc copy is disposed when the using block ends.
                wdDoc.Doc.SaveAs(ref outputFileName,
                    ref fileFormat, ref Globals.oMissing,
                    ref Globals.oMissing, ref Globals.oFalse,
                    ref Globals.oMissing, ref Globals.oMissing,
                    ref Globals.oMissing,
                    ref Globals.oMissing, ref Globals.oMissing,
                    ref Globals.oMissing);
            }
        }

        private bool ProcessFile()
        {
            var sb = new StringBuilder();

            Logger.OutputString("PDF process");
            try
            {
                // sb collects the converter's log, which is written out only when conversion
                // fails.
                var rtfToPdfProcessor = new Rtf2Pdf(sb);

                // The progress handler drives the main bar and returns false once cancellation is
                // pending.
                rtfToPdfProcessor.Progress += rtf2pdf_Progress;
                rtfToPdfProcessor.ButtonTime += rtf2pdf_ButtonTime;

                rtfToPdfProcessor.CreatePDF(_params.TmpRtfOrPdf,
                                            _params.OutWmv, _UseVideoInMedia,
                                            _params.OutPdf,
                                            _params.IsEmbedded);
                return true;
            }
            catch (Exception ex)
            {
                _params.Error = ex.Message;
                Logger.OutputExceptionPnt(ex, "86VL3BFVI6X8Z9AE");
                Logger.OutputString("--- Conversion log bgn\r\n{0}\r\n--- Conversion log end", sb);
            }

            return false;
        }

        /// <summary>
        /// Converts the recording to the WMV beside the PDF (where Rtf2Pdf and the cleanup look for
        /// it, also when the PDF links the video elsewhere) and notes whether it holds video.
        /// </summary>
        private bool ConvertMediaFile()
        {
            // The WMV path is the PDF path with its extension changed: "rep.pdf" gives "rep.WMV".
            string wmv = System.IO.Path.ChangeExtension(_params.OutPdf, "WMV");
            var conv = new DcrConvParams(_params.player);
            // The video flag is read before conversion and later decides, in stage 2, how the
            // media is placed in the PDF.
            _UseVideoInMedia = conv.bConvVideo;
            // ReportProgress is the player's progress callback, so the media conversion drives the
            // main bar during stage 1.
            if (_params.player.Convert(Player.ConvType.ConvToWM, wmv, conv, backgroundWorker.ReportProgress))
                return true;
            _params.Error = String.Format(Resources.PDFErrorConvert, wmv);
            return false;
        }

        private double rtf2pdf_ButtonTime(string name, ulong fileTime, out int offset)
        {
            // The lookup uses fileTime alone, and the name found is discarded here.
            return GetButtonTime(fileTime, out offset, out name);
        }

        private bool rtf2pdf_Progress(int state, double percent)
        {
            backgroundWorker.ReportProgress((int)percent);
            return !backgroundWorker.CancellationPending;
        }

        double GetButtonTime(ulong fileTime, out int offset, out string name)
        {
            DCRTimes dtData;
            name = string.Empty;
            offset = 0;

            // A time missing from TimeList yields 0 seconds, offset 0 and an empty name.
            if (!_params.TimeList.ContainsKey(fileTime))
                return 0;

            dtData = _params.TimeList[fileTime];

            // IsBefore wins when both flags are set: offset is -1 for before, 1 for after, 0
            // otherwise.
            if(dtData.IsBefore)
                offset = -1;
            else if(dtData.IsAfter)
                offset = 1;

            name = dtData.Name;

            return dtData.Pos;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            TimeSpan timeSpan = DateTime.Now - _currentTime;

            labelProgress.Text = string.Format("{0}% processed by {1}.",
                                 progressBar.Value, Utils.TimeSpanToString(timeSpan));

            // Refresh repaints at once, because this also runs from ProgressChanged and not only
            // from the 500 ms timer.
            labelProgress.Refresh();
        }

        #region CALRAFEN42833: Converting to PDF process is too long

        public bool OnMovieProgress(int state, double percent)
        {
            // Passed to PdfContentUpdater; the cast truncates, so 42.9 reports 42, and a false
            // return tells it cancellation is pending.
            backgroundWorker.ReportProgress((int)percent);
            return !backgroundWorker.CancellationPending;
        }

        #endregion

        #region Adobe Acrobat
        void PdfExpAdobe_PrepareAndConv()
        {
            UseAdobeAcrobat _UAA;
            UseAdobeAcrobat.UaaResult eRes;
            Exception uaaExc;

            //
            // Copy file, because Word may open document in Read-Only mode.
            //
            PdfExpAdobe_ReplaceControls();
            WordDocCopy.FileCopy(_params.InpDoc, _params.TmpDoc, true);

            using (_UAA = new UseAdobeAcrobat((sMess) =>
            {
                Logger.OutputString(sMess);
            }))
            {
                eRes = _UAA.UaaConvertFileToPdf(_params.TmpDoc, _params.TmpRtfOrPdf);
                // Read inside the using block, before the converter is disposed, because the
                // failure cases below need it.
                uaaExc = _UAA.m_Exc;
            }
            switch (eRes)
            {
                // Every failure result throws, and DoWork stores the message as _params.Error;
                // UaaUnexpErr rethrows the converter's own exception.
                default: EZ_Std.Assert(eRes == UseAdobeAcrobat.UaaResult.UaaNormal); break;

                case UseAdobeAcrobat.UaaResult.UaaAcrobatNoInst:
                    throw new Exception(Resources.PdfErrAcrobatNoInst);

                case UseAdobeAcrobat.UaaResult.UaaUnableRunAcrobat:
                    throw new Exception(string.Format(Resources.PdfErrCantRunAcrobat, uaaExc.Message));

                case UseAdobeAcrobat.UaaResult.UaaUnableOpen:
                    throw new Exception(Resources.PdfErrAcrobatCantOpen);

                case UseAdobeAcrobat.UaaResult.UaaUnableSave:
                    throw new Exception(Resources.PdfErrAcrobatCantSave);
                    
                case UseAdobeAcrobat.UaaResult.UaaUnexpErr:
                    throw uaaExc;

            }
        }

        void PdfExpWord_PrepareAndConv()
        {
            // Make word export as pdf
            PdfExpAdobe_ReplaceControls();
            try
            {
                // Arguments in Word's order: no opening after export, print optimization, whole
                // document (so the 1, 1 page range is not used), content only, document properties
                // and IRM kept, no bookmarks, structure tags and bitmaps for missing fonts on, no
                // PDF/A.
                _params.Word.ActiveDocument.ExportAsFixedFormat(
                                _params.TmpRtfOrPdf,
                                Word.WdExportFormat.wdExportFormatPDF,
                                false,
                                Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                                Word.WdExportRange.wdExportAllDocument,
                                1, 1,
                                Word.WdExportItem.wdExportDocumentContent,
                                true, true,
                                Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                                true, true, false,
                                ref Globals.oMissing);
            }
            catch(Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "3HQE1CL3SUZF9KFV");
                // Sets TryOtherAlgorithm in _params before throwing, so the caller can retry with
                // another export method.
                _params.TryOtherAlgorithm = true;
                throw new Exception(Resources.PdfErrIncompatiMethod);
            }
        }

        bool PdfExpAdobe_PostProcessing()
        {
            var sb = new StringBuilder();

            Logger.OutputString("PdfExpAdobe_PostProcessing");
            try
            {
                var updater = new PdfContentUpdater();

                updater.Process(_params.TmpRtfOrPdf,
                                _params.OutPdf,
                                _params.OutWmv,
                                _params.IsEmbedded,
                                _UseVideoInMedia,
                                _shapes,
                                OnMovieProgress,
                                sb);

                // The updater's internal log is written when it flagged an unexpected condition or
                // PDF export logging is on; on failure it is always written, below.
                if(updater._bWasUnexpCond || Options.m_intOpts[OptionsValue.Log_PdfExp] != 0)
                {
                    Logger.OutputString("{0}--- End of PdfContentUpdater internal log. ---", sb);
                }

                return true;
            }
            catch (Exception e)
            {
                // The user sees the generic PDFError resource; the exception's details go only to
                // the log.
                _params.Error = Resources.PDFError;
                Logger.OutputExceptionPnt(e, "7VAZLW426GW5DCX2");
            }

            Logger.OutputString("{0}--- End of PdfContentUpdater internal log. ---", sb);
            return false;
        }

        void PdfExpAdobe_ReplaceControl(Word.InlineShape shape)
        {
            if (Globals.IsHCControl(shape))
            {
                var player = shape.OLEFormat.Object as WelroRex.CALRAFENPlayCtrl;
                if (player != null)
                {
                    // The key is the current count, so keys run 0, 1, 2 in discovery order; shapes
                    // that are not this player take no key.
                    int iUUID = _shapes.Count;
                    // The marker is a fixed prefix followed by the key (key 3 ends in "…4FF73")
                    // and is stored as the shape's alternative text, where the PDF post-processing
                    // can find it.
                    var strUUID = @"12FC3F62-1AF8-4c04-84DB-4D37D5474FF7" + iUUID.ToString();
                    var info = new PdfButtonInfo();

                    info.time = player.Time;
                    // Fills seconds and offset from TimeList (0 seconds when the time is absent);
                    // the name found there is then replaced by the control's own Name.
                    info.seconds = GetButtonTime(player.Time, out info.offset, out info.name);
                    info.name = player.Name;
                    _shapes.Add(iUUID, info);

                    shape.AlternativeText = strUUID;
                }
            }
        }

        void PdfExpAdobe_ReplaceControls()
        {
            Word._Document oDoc = _params.Word.ActiveDocument;
            // Rebuilt on every call, so keys always restart at 0.
            _shapes = new Dictionary<int, PdfButtonInfo>();

            foreach (Word.InlineShape shape in oDoc.InlineShapes)
                PdfExpAdobe_ReplaceControl(shape);

            // Controls inside text boxes are not in the body's InlineShapes, so each text box's
            // range is searched as well.
            foreach (Word.Shape mShape in oDoc.Shapes)
                if (mShape.Type == Microsoft.Office.Core.MsoShapeType.msoTextBox)
                    foreach (Word.InlineShape iShape in mShape.TextFrame.ContainingRange.InlineShapes)
                        PdfExpAdobe_ReplaceControl(iShape);

            // Marking the document unsaved makes Save write the new alternative text to disk.
            oDoc.Saved = false;
            oDoc.Save();
        }
        #endregion
    }
}
