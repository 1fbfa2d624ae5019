/*
 * Exports the active Word document to an HTML page with a WMV file beside it, placing markers from
 * the media-control shapes embedded in the document. Do asks for an output name and an optional
 * web location through a save dialog. It then collects the control positions with LoadButtonsBM
 * into a sorted, numbered list and hands everything to a progress form in a ProgressHtmlParams
 * object. After the form closes, RestoreStateAfterExportHtml removes temporary and, on failure,
 * partial outputs through Options helpers, then restores Word's state. That cleanup reads the
 * output path field, so it must run only after Do has set it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using NorvaLia;
using PelviVan.Properties;
using Path = System.IO.Path;
using Word = Microsoft.Office.Interop.Word;


namespace PelviVan
{
    //--------------------------------------------------------
    // ExportHtmlProcess.cs
    //--------------------------------------------------------

    // Code for exporting MS Word docs with DCR controls to HTML.
    internal class ExportHtmlProcess
    {
        /// <summary>
        /// Turns each control's time into a position through GetPosFromTime, and is also passed on
        /// to the progress form.
        /// </summary>
        private readonly Player m_HtmlExpPlayer;
        private readonly ASFWriter m_HtmlExpAsfWriter;
        private readonly string m_HtmlExpMediaFile;

        /// <summary>
        /// Set by Do and read by RestoreStateAfterExportHtml, which derives every file name it
        /// removes from this path.
        /// </summary>
        private string m_HtmlExpOutHtmlFile = String.Empty;

        internal ExportHtmlProcess(Player player, ASFWriter asfWriter, string activeMediaFile)
        {
            m_HtmlExpPlayer = player;
            m_HtmlExpAsfWriter = asfWriter;
            m_HtmlExpMediaFile = activeMediaFile;
        }
        
        internal void Do(Word.Application word)
        {
            Logger.OutputString("ExportHtmlProcess.Do");

            var doc = word.ActiveDocument;

            // Proposed name: for Report.docx in C:\Docs this is C:\Docs\Report_exphtml.html; it
            // also supplies the dialog's initial directory.
            m_HtmlExpOutHtmlFile = Path.Combine(doc.Path, Path.GetFileNameWithoutExtension(doc.Name) + "_exphtml.html");

            var webTempLocation = String.Empty;

            Logger.OutputString("GetFileName");
            try
            {
                // Both ref values may be overwritten. False means the user cancelled, and nothing
                // in Word or on disk has changed yet.
                if (!GetSaveFileName(Utils.FindWordWindow(), "HTML file|*.HTML||", "Export to HTML", 
                            "HTML", ref m_HtmlExpOutHtmlFile, ref webTempLocation))
                {
                    Logger.OutputString("GetFileName cancelled");
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "S5HJIJ2A3NGPPZMK");
                Utils.ShowMessageBox(MessageBoxIcon.Error, ex.Message);
                return;
            }

            Logger.OutputString("Entered file name: [{0}]", m_HtmlExpOutHtmlFile);

            // A name typed without extension gets one, e.g. C:\Out\Page becomes C:\Out\Page.HTML.
            if (Path.GetExtension(m_HtmlExpOutHtmlFile).Length == 0)
            {
                m_HtmlExpOutHtmlFile = Path.ChangeExtension(m_HtmlExpOutHtmlFile, "HTML");
            }

            Logger.OutputString("Export to:         [{0}]", m_HtmlExpOutHtmlFile);

            // Screen updating stays off while the export runs; both outcome branches below call
            // RestoreStateAfterExportHtml, which ends with Globals.RestoreWordState.
            word.ScreenRefresh();
            word.ScreenUpdating = false;

            var form = new ProgressHtmlForm();

            form._params.player = m_HtmlExpPlayer;
            form._params.AsfWriter = m_HtmlExpAsfWriter;

            form._params.Word = word;
            // Same base name as the HTML, e.g. Page.HTML gives Page.WMV, which is the name the
            // error cleanup removes.
            form._params.OutWmv = Path.ChangeExtension(m_HtmlExpOutHtmlFile, "WMV");
            form._params.OutHtmlMain = m_HtmlExpOutHtmlFile;
            // Intermediate HTML, deleted after every outcome, success included.
            form._params.OutHtmlTmp = EZ_Std.AddSuffixToFileName(m_HtmlExpOutHtmlFile, "_temp");
            form._params.InpDoc = doc.FullName;
            form._params.InpDcr = m_HtmlExpMediaFile;
            form._params.TimeList = new List<DCRTimes>();
            // webTempLocation is empty when the user left the dialog field blank.
            form._params.WebLocation = HTMLProcessing.AddSlashIfNeed(webTempLocation);

            try
            {
                Logger.OutputString("Get Times");

                // Throwing here sends a failed control scan into the same catch as form errors, so
                // the progress form is never shown.
                if (!LoadButtonsBM(doc, form._params.TimeList))
                    throw new Exception(Resources.ExpErrorControl);

                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, "U3LT3GH3NFWW4JMD");

                // Recording the failure in the params lets the single check below handle scan
                // errors and export errors alike.
                form._params.IsError = true;
                form._params.Error = ex.Message;
            }
            // The closed dialog is released; its params stay readable below.
            form.Dispose();

            // IsError starts as true in ProgressHtmlParams, so the success branch is reached only
            // if the progress form sets it to false.
            if (form._params.Cancelled || form._params.IsError)
            {
                RestoreStateAfterExportHtml(word, true);

                // Cancellation wins over an error; NoMessages suppresses the error box but not the
                // cleanup.
                if (form._params.Cancelled)
                    Utils.ShowMessageBox(MessageBoxIcon.Warning, Resources.HTMLErrorAborted);
                else if (!form._params.NoMessages)
                    Utils.ShowMessageBox(MessageBoxIcon.Error, Resources.HTMLErrorExporting, form._params.Error);
                return;
            }
            else
            {
                // On success only the _temp HTML is deleted; the other outputs stay.
                RestoreStateAfterExportHtml(word, false);

                Utils.ShowMessageBox(MessageBoxIcon.Information, Resources.HTMLSuccess);
            }

            Logger.OutputString("ClickExportHTML.Done.");
        }

        /// <summary>
        /// Walks the document's inline shapes and, for each control accepted by Globals.IsHCControl
        /// whose OLE object is a CALRAFENPlayCtrl, turns its Time into a player position and adds a
        /// labelled DCRTimes entry. It returns false when the shapes collection is missing, when
        /// the player throws, or on an error outside the per-shape handler; other per-shape errors
        /// are logged and skipped.
        /// </summary>
        private bool LoadButtonsBM(Word.Document doc, List<DCRTimes> times)
        {
            int i;
            try
            {
                var bFirstSingularity = true;

                Word.InlineShapes shapes = doc.InlineShapes;

                if (shapes == null)
                {
                    Logger.OutputString("Error on get shapes from document. Interface not available.");

                    return false;
                }

                // 1-based shape counter used only in log messages; the variable is reused later
                // for numbering.
                i = 0;
                foreach (Word.InlineShape shape in shapes)
                {
                    i++;
                    try
                    {
                        if (Globals.IsHCControl(shape)) // Found Media control
                        {
                            if (shape.OLEFormat == null)
                            {
                                Logger.OutputString("Shape {0}. OLE interface is phantom.", i);
                                continue;
                            }
                            var player = shape.OLEFormat.Object as WelroRex.CALRAFENPlayCtrl;
                            if (player == null)
                            {
                                Logger.OutputString("Shape {0}. OLE interface is null.", i);
                                continue;
                            }
                            
                            ulong nTime = player.Time;
                            var textButton = player.Name;

                            // The synthetic start entry at position 0.1 is added once, and only
                            // when a control is found; a document without controls yields an empty
                            // list and still returns true.
                            if (bFirstSingularity) // Start position must be first
                            {
                                times.Add(new DCRTimes("Start position", 0.1, 0, 0));
                                bFirstSingularity = false;
                            }

                            try
                            {
                                double dPos;
                                int iCnt;

                                // A control whose time has no position (false result) is dropped
                                // without a log entry.
                                if (m_HtmlExpPlayer.GetPosFromTime(nTime, out dPos, out iCnt))
                                {
                                    // A 60-character name becomes its first 47 characters plus
                                    // "...", 50 in all. Then each &, ', ", < and > is replaced by
                                    // '.', leaving no character with markup meaning in HTML.
                                    if (textButton.Length > 50)
                                        textButton = textButton.Substring(0, 47) + "...";
                                    textButton = textButton.Replace('&', '.').Replace('\'', '.').Replace('\"', '.').Replace('<', '.').Replace('>', '.');

                                    times.Add(new DCRTimes(textButton, dPos, nTime, iCnt));
                                }
                            }
                            catch (Exception ex) // DCR Error
                            {
                                Logger.OutputExceptionPnt(ex, "DUT4CYEK6JGUV2BM");
                                return false; // fatal error
                            }
                        }
                    }
                    catch (Exception ex) //NON-DCR Field
                    {
                        Logger.OutputExceptionPnt(ex, "KHVTBHJUZ22CXWDF");
                    }
                } // foreach
            }
            catch (Exception ex) // Error on GetTime/i
            {
                Logger.OutputExceptionPnt(ex, "ELXMX7N2WZ2DMGEY");
                return false;
            }

            // List.Sort with no comparer uses the default comparer of DCRTimes.
            times.Sort(); // By position

            // Numbering
            i = 0;
            // Entries flagged IsBefore or IsAfter get no number; the rest are numbered from 1 in
            // sorted order, e.g. three unflagged entries get 1, 2, 3.
            foreach (DCRTimes t in times)
            {
                if (!t.IsBefore && !t.IsAfter)
                    t._iRealIndex = ++i;
            }

            return true;
        }

        
        /// <summary>
        /// For C:\Out\Page.HTML the base s is C:\Out\Page. On error, Page.WMV, Page.mp4,
        /// Page_content.HTML, Page_wmp.HTML and the Page_files folder are removed along with the
        /// temporary HTML.
        /// </summary>
        private void RestoreStateAfterExportHtml(Word.Application word, bool bWasErr)
        {
            var strPath = Path.GetDirectoryName(m_HtmlExpOutHtmlFile);
            var strBaseName = Path.GetFileNameWithoutExtension(m_HtmlExpOutHtmlFile);
            var s = Path.Combine(strPath, strBaseName);

            Options.DeleteFileIfNoSaveTmpMode(EZ_Std.AddSuffixToFileName(m_HtmlExpOutHtmlFile, "_temp"));
            if (bWasErr)
            {
                Options.DeleteFileIfNoSaveTmpMode(m_HtmlExpOutHtmlFile);
                Options.DeleteFileIfNoSaveTmpMode(s + ".WMV");
                Options.DeleteFileIfNoSaveTmpMode(s + ".mp4");
                Options.DeleteFileIfNoSaveTmpMode(s + "_content.HTML");
                Options.DeleteFileIfNoSaveTmpMode(s + "_wmp.HTML");
                Options.DeleteDirectoryTreeIfNoSaveTmpMode(s + "_files");
            }

            // Word's state is restored last, on both paths.
            Globals.RestoreWordState(word);
        }

        /// <summary>
        /// Shows a save dialog with an extra web-location field prefilled from Options, and returns
        /// false for any result but OK. On OK it sets outFN, stores the trimmed location as the
        /// current option, and records it in the recent-locations list.
        /// </summary>
        internal static bool GetSaveFileName(IWin32Window wndParent, string filters, string title, string ext, ref string outFN, ref string outLocation)
        {
            var dlg = new SaveFileDialogWithLocation();

            dlg.DefaultExt = ext;
            dlg.Filter = filters;
            dlg.Title = title;
            dlg.FileName = outFN;
            dlg.WmvLocation = Options.m_stringOpts[OptionsValue.HtmlOutputTempWebLocation];
            dlg.WmvLocationSet = Options.m_stringsOpts[OptionsValue.HtmlOutputTempWebLocationSet];
            dlg.InitialDirectory = Path.GetDirectoryName(outFN);

            if (dlg.ShowDialog(wndParent) != DialogResult.OK)
                return false;

            outFN = dlg.FileName;

            outLocation = dlg.WmvLocation.Trim();
            Options.m_stringOpts[OptionsValue.HtmlOutputTempWebLocation] = outLocation;

            // An empty location is saved as the current option but never added to the list.
            if (outLocation.Length == 0)
                return true;

            // A location already present, compared without case, leaves the list untouched. A new
            // one goes to the front and the list is cut to 8, so with 8 entries the oldest is
            // dropped.
            var Locs = new List<string>(dlg.WmvLocationSet);
            foreach (var s in Locs)
            {
                if (0 == String.Compare(s, outLocation, true))
                    return true;
            }
            Locs.Insert(0, outLocation);

            while (Locs.Count > 8)
                Locs.RemoveAt(8);

            Options.m_stringsOpts[OptionsValue.HtmlOutputTempWebLocationSet] = Locs.ToArray();
            return true;

        }
    }

    /// <summary>
    /// Carries the export inputs to ProgressHtmlForm and its outcome (IsError, Error, NoMessages,
    /// Cancelled) back to Do.
    /// </summary>
    internal class ProgressHtmlParams
    {
        public Word.Application Word;
        public string InpDoc = String.Empty;
        public string InpDcr = String.Empty;
        public string OutHtmlMain = String.Empty;
        public string OutHtmlTmp = String.Empty;
        public string OutWmv = String.Empty;
        public string WebLocation = String.Empty;
        public Player player;
        public ASFWriter AsfWriter;
        /// <summary>
        /// Starts as true, so an export counts as failed unless something sets this to false.
        /// </summary>
        public bool IsError = true;
        public string Error = String.Empty;
        public bool NoMessages;
        public bool Cancelled;
        public List<DCRTimes> TimeList;
    }
}
