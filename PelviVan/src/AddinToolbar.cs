/*
 * Drives a Word command bar for recording and playback. It finds or creates buttons and other
 * controls on the bar, sends their clicks to the add-in, and applies the add-in's requests for
 * enabled state, pressed state and tooltips. Buttons are kept in a dictionary keyed by tag, and
 * the enable, state, tooltip and enabled-query members look them up there, so a button has no
 * effect through those calls until it is registered. Each click handler refreshes the active
 * document, refuses the action if its button is disabled, and then calls the matching add-in
 * method. Whether the bar is hidden depends on the current process's main window and Word's active
 * window, and the bar's dock position is saved to and restored from the current user's registry
 * hive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using System.Runtime.InteropServices;
using System.Drawing;
using PelviVan.Properties;
using NorvaLia;
using stdole;

namespace PelviVan
{
    /// <summary>
    /// Overrides the ToolbarBase members with an implementation backed by an Office CommandBar,
    /// whose controls are found by their Tag strings.
    /// </summary>
    internal class AddinToolbar : ToolbarBase
    {
        /// <summary>
        /// Set to true whenever CreateButton puts an image on the clipboard to paste a button face.
        /// </summary>
        private bool m_isClipboardWasUsed;
        /// <summary>
        /// The bar every control lives on. Most members check it for null and then do nothing, but
        /// SetBarVisibility and LoadBarPosition use it without a check.
        /// </summary>
        private Office.CommandBar m_commandBar;
        /// <summary>
        /// References to individual controls on the bar. UpdateButton reloads a field from the bar
        /// by tag, and Destroy sets these fields to null.
        /// </summary>
        private Office.CommandBarButton m_buttonRecStart;
        private Office.CommandBarButton m_buttonRecStop;
        private Office.CommandBarButton m_buttonRecPause;
        private Office.CommandBarButton m_buttonPlayStart;
        private Office.CommandBarButton m_buttonPlayStop;
        private Office.CommandBarButton m_buttonVote;
        private Office.CommandBarButton m_buttonMotion;
        private Office.CommandBarButton m_buttonRollCall;
        private Office.CommandBarButton m_buttonPlaybackTime;
        private Office.CommandBarButton m_buttonFilename;
        private Office.CommandBarButton m_buttonExport;
        private Office.CommandBarButton m_buttonExportPdf;
        private Office.CommandBarButton m_buttonSaveClearDoc;
        private Office.CommandBarButton m_buttonAddControl;
        private Office.CommandBarButton m_buttonJumpNext;
        private Office.CommandBarButton m_buttonPrintTime;
        private Office.CommandBarComboBox m_comboPrintTime;
        private Office.CommandBarButton m_buttonAbout;

        /// <summary>
        /// Single-character shortcut letters; CreateButton takes a char of this kind as its
        /// shortcut argument.
        /// </summary>
        private const char BUTTON_FILENAME_SHORTCUT = 'S';
        private const char BUTTON_EXPORT_SHORTCUT = 'E';
        private const char BUTTON_SAVECLEARDOC_SHORTCUT = 'U';
        private const char BUTTON_ADDCONTROL_SHORTCUT = 'P';
        private const char BUTTON_ROLLCALL_SHORTCUT = 'R';
        private const char BUTTON_MOTION_SHORTCUT = 'M';
        private const char BUTTON_VOTE_SHORTCUT = 'V';

        /// <summary>
        /// Registry paths used under HKEY_CURRENT_USER. Bar positions are stored beneath
        /// c_RegistryKeyAddin, in a subkey named after the bar's local name.
        /// </summary>
        public const string c_RegistryKeySoft = "Software\\NorvaLia\\CALRAFEN";
        public const string c_RegistryKeyPositions = "Software\\NorvaLia\\CALRAFEN\\Positions";
        public const string c_RegistryKeySetting = "Software\\NorvaLia\\CALRAFEN\\Settings";
        public const string c_RegistryKeyAddin = "Software\\NorvaLia\\CALRAFEN\\RecorderAddin";
        /// <summary>
        /// Value names for the bar geometry written by SaveBarPosition and read by LoadBarPosition.
        /// </summary>
        public const string c_RegistryLeftVal = "Left";
        public const string c_RegistryTopVal = "Top";
        public const string c_RegistryRightVal = "Right";
        public const string c_RegistryRowVal = "row";
        public const string c_RegistryPosVal = "position";

        /// <summary>
        /// Returns true when the bar should be hidden. When the check cannot decide, for example
        /// because reading the active window throws, it returns bPreviousValue unchanged.
        /// </summary>
        internal override bool CheckBarMustBeHidden(bool bPreviousValue)
        {
            // The leave delegate captures sbInfo and bRes, so the exit log line shows the handles
            // collected and the final result, whichever return path was taken.
            System.Text.StringBuilder sbInfo = new System.Text.StringBuilder();
            bool bRes = bPreviousValue;
            using (new Logger.OutputEnterLeave("CheckBarMustBeHidden", String.Format(" old={0}", bPreviousValue), delegate() { return String.Format("{0} res={1}", sbInfo.ToString(), bRes); }))
            {
                try
                {
                    IntPtr hMainWnd = IntPtr.Zero;
                    // Reads the main window handle through TryRepeat. If that call reports
                    // failure, both handle checks are skipped and the decision falls to the active
                    // window below.
                    if (EZ_Std.TryRepeat(3, 100, delegate () { hMainWnd = Process.GetCurrentProcess().MainWindowHandle; }, delegate(Exception ex) { Logger.OutputExceptionPnt(ex, "HHTFEGUHTEDRABY6"); }))
                    {
                        sbInfo.AppendFormat(" MnW=0x{0}", hMainWnd.ToString("X"));
                        // A zero main-window handle is treated as a reason to hide the bar.
                        if ( hMainWnd == IntPtr.Zero )
                            return bRes = true;
                        IntPtr hPareWnd = NativeMethods.GetParent(hMainWnd);
                        sbInfo.AppendFormat(" PrW=0x{0}", hPareWnd.ToString("X"));
                        // A main window that has a parent window also hides the bar.
                        if (hPareWnd != IntPtr.Zero)
                            return bRes = true;
                    }
                    Word.Window window = null;
                    try
                    {
                        window = Globals.ThisAddIn.WordAppl.ActiveWindow;
                    }
                    catch (Exception ex)
                    {
                        // Only this one COM error code is logged as expected rather than as an
                        // exception. In both cases the previous value is kept.
                        if (ex is COMException && ((COMException) ex).ErrorCode == -2146824040)
                            Logger.OutputString("Expected exc [3ELRJ6R9HZGLW7AT]");
                        else
                            Logger.OutputExceptionPnt(ex, "CSRLDICE4ZYB295B");
                        return bRes;
                    }
                    Logger.OutputString("Curr wnd: Vis={0}, EnvVis={1}, [{2}]", window.Visible, window.EnvelopeVisible, window.Caption);
                    if (!window.Visible) // typically when another Office process opens and closes document
                        return bRes = true;
                    if (window.EnvelopeVisible) // being used something like 'Send To Mail Recipient'
                        return bRes = true;
                    // The bar is shown only when the active window is visible and has no mail
                    // envelope open.
                    return bRes = false;
                }
                catch (Exception ex)
                {
                    Logger.OutputExceptionPnt(ex, "YJ7NJAFGFXLK868W");
                }
                return bRes;
            }
        }

        /// <summary>
        /// Applies the base class's hide decision directly to the bar. Nothing here guards against
        /// m_commandBar being null.
        /// </summary>
        internal override void SetBarVisibility()
        {
            m_commandBar.Visible = !IsBarMustBeHidden();
        }

        /// <summary>
        /// Turns off each listed control. EnableButton skips ids that are not yet registered in
        /// m_buttons, so calling this before the buttons exist has no effect on them.
        /// </summary>
        internal override void DisableItems()
        {
            EnableButton(BUTTON_FILENAME_ID, false);
            EnableButton(BUTTON_EXPORT_ID, false);
            EnableButton(BUTTON_EXPORTPDF_ID, false);
            EnableButton(BUTTON_SAVECLEARDOC_ID, false);
            EnableButton(BUTTON_ADDCONTROL_ID, false);
            EnableButton(BUTTON_ROLLCALL_ID, false);
            EnableButton(BUTTON_MOTION_ID, false);
            EnableButton(BUTTON_VOTE_ID, false);
            EnableButton(BUTTON_RECSTART_ID, false);
            EnableButton(BUTTON_RECPAUSE_ID, false);
            EnableButton(BUTTON_RECSTOP_ID, false);
            EnableButton(BUTTON_PLAYSTART_ID, false);
            EnableButton(BUTTON_PLAYSTOP_ID, false);
            EnableButton(BUTTON_PLAYBACKTIME_ID, false);
            EnableButton(BUTTON_JUMPNEXT_ID, false);
            EnableButton(BUTTON_PRINT_TIME_ID, false);
        }

        /// <summary>
        /// Builds a new DataObject holding the data of every clipboard format except
        /// EnhancedMetafile. An empty clipboard gives an empty DataObject rather than null.
        /// </summary>
        internal static DataObject StoreClipboard()
        {
            IDataObject iData = Clipboard.GetDataObject();
            DataObject dataObj = new DataObject();
            if (iData != null)
            {
                foreach (string s in iData.GetFormats())           // Store current clipboard contents
                {
                    if (s != "EnhancedMetafile")
                        dataObj.SetData(s, iData.GetData(s));
                }
            }
            return dataObj;
        }

        /// <summary>
        /// Empties the tag map and sets the control and bar references to null. The controls are
        /// not removed from the bar and their click handlers are not detached here.
        /// </summary>
        internal override void Destroy()
        {
            try
            {
                m_buttons.Clear();
                m_buttonRecStart = null;
                m_buttonRecStop = null;
                m_buttonRecPause = null;
                m_buttonPlayStart = null;
                m_buttonPlayStop = null;
                m_buttonVote = null;
                m_buttonMotion = null;
                m_buttonRollCall = null;
                m_buttonPlaybackTime = null;
                m_buttonJumpNext = null;
                m_buttonFilename = null;
                m_buttonExport = null;
                m_buttonExportPdf = null;
                m_buttonSaveClearDoc = null;
                m_buttonAddControl = null;
                m_buttonPrintTime = null;
                m_comboPrintTime = null;

                m_commandBar = null;
            }
            catch (Exception err)
            {
                Logger.OutputExceptionPnt(err, "KCR4PEAGZI2UWVZU");
            }
        }

        /// <summary>
        /// Looks the bar up by name, in the active document's CommandBars when there is a document,
        /// otherwise in the application's. An exception from either lookup is logged and the method
        /// returns.
        /// </summary>
        internal override void OnWindowActivate()
        {
            try
            {
                var commandBar = Globals.ThisAddIn.WordAppl.ActiveDocument != null ?
                    Globals.ThisAddIn.WordAppl.ActiveDocument.CommandBars["DCR2 Recording System"] :
                    Globals.ThisAddIn.WordAppl.CommandBars["DCR2 Recording System"];
                if (commandBar == null)
                    return;

                // Hiding takes priority. Otherwise the bar is made visible only when the add-in
                // reports that the current document's toolbar is not initialised; in every other
                // case its visibility is left unchanged.
                if (IsBarMustBeHidden())
                {
                    commandBar.Visible = false;
                    return;
                }

                if (!Globals.ThisAddIn.IsCurrDocToolbarInited())
                    commandBar.Visible = true;
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "9IURZSHTTH4UC24W");
            }
        }

        internal override void BeforeClose()
        {
        }

        /// <summary>
        /// Builds the short state text used in the enter and leave log lines: whether the bar
        /// exists, whether it is visible, and the temporary-hidden flag. Reading Visible is a COM
        /// call, so if it fails the exception message is returned instead.
        /// </summary>
        private String ToolBarStateAsString()
        {
            try
            {
                return String.Format(" Bar={0} Vis={1} Hidd={2}", null != m_commandBar ? "Y" : "n", null != m_commandBar && m_commandBar.Visible ? "Y" : "n", m_isBarTemporaryHidden ? "Y" : "n");
            }
            catch (Exception err)
            {
                return String.Format(" Exc: {0}", err.Message);
            }
        }

        /// <summary>
        /// Re-binds a button that already exists on the bar. The ref field is set to whatever
        /// FindControl returns for the tag, so it becomes null when no control has that tag, and
        /// m_buttons is then left untouched.
        /// </summary>
        private void UpdateButton(string id, ref Office.CommandBarButton button,
                                  Office._CommandBarButtonEvents_ClickEventHandler eventHandler)
        {
            try
            {
                button = (Office.CommandBarButton)m_commandBar.FindControl(
                    Office.MsoControlType.msoControlButton, Globals.oMissing, id, 
                    Globals.oMissing, Globals.oMissing);
                if (null == button)
                    return;

                Office.CommandBarButton oldButton;
                // Removes the handler from the previously stored button before attaching it to the
                // new one, so repeated calls for the same id do not leave it on the earlier button
                // object.
                if ( m_buttons.TryGetValue(id, out oldButton) )
                {
                    oldButton.Click -= eventHandler;
                }
                m_buttons[id] = button;
                button.Click += eventHandler;
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "WH2ZWCZLCWNEJMA9");
            }
        }

        /// <summary>
        /// Tag-to-button map filled by CreateButton and UpdateButton and read by IsButtonEnabled,
        /// EnableButton, SetButtonState and SetButtonTooltip. A control missing from it cannot be
        /// changed through those members.
        /// </summary>
        private readonly Dictionary<string, Office.CommandBarButton> m_buttons = new Dictionary<string, Office.CommandBarButton>();

        /// <summary>
        /// Refreshes the active document, then reads the clicked control's Enabled value. If it is
        /// false, shows the unsupported-operation error and returns false; otherwise returns true.
        /// </summary>
        private static bool IsSupportedOperation(Office.CommandBarButton Ctrl)
        {
            Globals.ThisAddIn.RefreshActiveDocument();
            if (!Ctrl.Enabled)
                Utils.ShowMessageBox(MessageBoxIcon.Error, Resources.ErrorOperationNotSupported);
            return Ctrl.Enabled;
        }

        /// <summary>
        /// Every click handler follows this pattern: log entry and exit with the bar state, let
        /// IsSupportedOperation refuse the action, then call the matching add-in method.
        /// </summary>
        private void _buttonPrintTime_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonPrintTime_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickPrintTime();
            }
        }

        /// <summary>
        /// ListIndex 1 selects "A". Any other value, such as 0 or 2, selects "O". Exceptions,
        /// including those from reading ListIndex for the log, are caught and logged.
        /// </summary>
        private void _comboPrintTime_Change(Office.CommandBarComboBox Ctrl)
        {
            try
            {
                using (new Logger.OutputEnterLeave("_comboPrintTime_Change", " " + Ctrl.ListIndex + ToolBarStateAsString(), ToolBarStateAsString))
                {
                    if (Ctrl.ListIndex == 1)
                        Globals.ThisAddIn.ChangePrintCombox("A");
                    else
                        Globals.ThisAddIn.ChangePrintCombox("O");
                }
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "29URI6WD7HUJTFU8");
            }
        }

        /// <summary>
        /// The recording and playback handlers refresh the active document again after their
        /// action; the other handlers refresh it only inside IsSupportedOperation.
        /// </summary>
        private void _buttonRecStop_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonRecStop_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickRecStop();
                Globals.ThisAddIn.RefreshActiveDocument();
            }
        }

        private void _buttonPlayStart_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonPlayStart_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickPlayStart();
                Globals.ThisAddIn.RefreshActiveDocument();
            }
        }

        private void _buttonFilename_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonFilename_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickFileName();
                Globals.ThisAddIn.RefreshActiveDocument();
            }
        }

        private void _buttonAbout_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonAbout_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickAbout();
            }
        }

        private void _buttonSaveClearDoc_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonSaveClearDoc_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickSaveClearDoc();
            }
        }

        private void _buttonExport_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonExport_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickExportHTML();
            }
        }

        private void _buttonExportPdf_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonExportPdf_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickExportPdf();
            }
        }

        private void _buttonJumpNext_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonJumpNext_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickJumpNextBookmark();
            }
        }

        /// <summary>
        /// Toggles m_timeFromPlayback and shows it as the button's pressed state. True sets the
        /// button down and false sets it up.
        /// </summary>
        private void _buttonPlaybackTime_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonPlaybackTime_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                try
                {
                    // The flag flips before the COM call. If setting State throws, the error is
                    // logged and the flag keeps its new value.
                    m_timeFromPlayback = !m_timeFromPlayback;
                    m_buttonPlaybackTime.State =
                        m_timeFromPlayback
                            ? Office.MsoButtonState.msoButtonDown
                            : Office.MsoButtonState.msoButtonUp;
                }
                catch (Exception err)
                {
                    Logger.OutputExceptionPnt(err, "9WWHHN4M3ZD3VBWZ");
                }
            }
        }

        private void _buttonAddControl_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonAddControl_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickAddControl();
            }
        }

        private void _buttonVote_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonVote_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickVotePanel();
            }
        }

        private void _buttonMotion_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonMotion_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickMotion();
            }
        }

        private void _buttonRollCall_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonRollCall_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickRollCall();
            }
        }

        private void _buttonRecPause_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonRecPause_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickRecPause();
                Globals.ThisAddIn.RefreshActiveDocument();
            }
        }

        private void _buttonRecStart_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonRecStart_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickRecStart();
                Globals.ThisAddIn.RefreshActiveDocument();
            }
        }

        private void _buttonPlayStop_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            using (new Logger.OutputEnterLeave("_buttonPlayStop_Click", ToolBarStateAsString(), ToolBarStateAsString))
            {
                if (!IsSupportedOperation(Ctrl))
                    return;

                Globals.ThisAddIn.ClickPlayStop();
                Globals.ThisAddIn.RefreshActiveDocument();
            }
        }

        /// <summary>
        /// If a control with this tag is already on the bar, returns it without touching m_buttons.
        /// Otherwise adds a button, sets its style, caption, tag, tooltip and group break, gives it
        /// a face and registers it by tag. Returns null if anything outside the face steps fails.
        /// </summary>
        internal Office.CommandBarButton CreateButton(string caption, string tooltip, char shortcut, string tag,
                                                      Image image, Office.MsoButtonStyle style, bool beginGroup)
        {
            try
            {
                Office.CommandBarButton button = (Office.CommandBarButton) m_commandBar.FindControl(
                    Office.MsoControlType.msoControlButton, Globals.oMissing, tag, Globals.oMissing, Globals.oMissing);
                if (button != null)
                    return button; //button already created and added

                button =
                    (Office.CommandBarButton)
                    m_commandBar.Controls.Add(Office.MsoControlType.msoControlButton, Globals.oMissing,
                                              Globals.oMissing, Globals.oMissing, Globals.oMissing);
                button.Style = style;
                button.Caption = caption;
                button.Tag = tag;
                button.TooltipText = tooltip;
                button.BeginGroup = beginGroup;
                try
                {
                    // Sets the face late-bound, through reflection on the Picture and Mask
                    // properties. The mask is derived from the same image by
                    // Utils.CreateMaskBitmap.
                    IPictureDisp picDispImg = GetIPictureDispFromImage(image);
                    typeof(Office.CommandBarButton).InvokeMember(
                        "Picture", BindingFlags.SetProperty, null, button, new object[] { picDispImg });
                    IPictureDisp picDispMask = GetIPictureDispFromImage(Utils.CreateMaskBitmap(image));
                    typeof(Office.CommandBarButton).InvokeMember(
                        "Mask", BindingFlags.SetProperty, null, button, new object[] { picDispMask });
                }
                catch (Exception)
                {
                    // First fallback: puts a bitmap from Utils.CreateMappedBitmap on the clipboard
                    // and pastes it as the face. This replaces whatever the clipboard held before.
                    Logger.OutputString("Failed to invoke Picture/Mask");
                    try
                    {
                        Clipboard.SetImage(Utils.CreateMappedBitmap(image));
                        m_isClipboardWasUsed = true;
                        button.PasteFace();
                    }
                    catch (Exception err)
                    {
                        // When the clipboard step fails, finds the window that has the clipboard
                        // open, gets its process id and logs that process's first module path. Any
                        // error while reading the module is ignored.
                        IntPtr hWnd = NativeMethods.GetOpenClipboardWindow();
                        if (hWnd != IntPtr.Zero)
                        {
                            int pid;
                            NativeMethods.GetWindowThreadProcessId(hWnd, out pid);
                            try
                            {
                                Logger.OutputString(Process.GetProcessById(pid).Modules[0].FileName);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        Logger.OutputExceptionPnt(err, "S9MGBHEULFX2J2YI");
                        // Last attempt pastes the unmodified image. If this also fails, the error
                        // is logged and the button is still registered, just without a custom
                        // face.
                        try
                        {
                            Clipboard.SetImage(image);
                            m_isClipboardWasUsed = true;
                            button.PasteFace();
                        }
                        catch (Exception err2)
                        {
                            Logger.OutputExceptionPnt(err2, "5SZ8LRULGTUXGYI5");
                        }
                    }
                }
                // Dictionary.Add throws if the tag is already present. The outer catch turns that
                // into a null return, even though the button has already been added to the bar.
                m_buttons.Add(tag, button);
                return button;
            }
            catch (Exception err)
            {
                Logger.OutputExceptionPnt(err, "SR7FHBCFZ8GGPKPG");
                return null;
            }
        }

        /// <summary>
        /// Converts a System.Drawing image into the OLE IPictureDisp form that the COM Picture and
        /// Mask properties take. It does this by invoking AxHost's non-public static
        /// GetIPictureDispFromPicture through reflection.
        /// </summary>
        private static IPictureDisp GetIPictureDispFromImage(Image img)
        {
            return (IPictureDisp)typeof(AxHost).InvokeMember("GetIPictureDispFromPicture",
                                   BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Static, null,
                                   null, new object[] { img });
        }

        /// <summary>
        /// Finds or adds a text edit control by tag; a new one starts disabled and 100 wide. Edit
        /// controls are not stored in m_buttons, so EnableButton and the other tag-based setters
        /// cannot reach them.
        /// </summary>
        internal Office.CommandBarComboBox CreateEdit(string tag)
        {
            try
            {
                Office.CommandBarComboBox edit =
                    (Office.CommandBarComboBox)m_commandBar.FindControl(Office.MsoControlType.msoControlEdit,
                                                                        Globals.oMissing, tag, Globals.oMissing,
                                                                        Globals.oMissing);
                if (edit != null)
                    return edit; //edit already created and added

                edit =
                    (Office.CommandBarComboBox)
                    m_commandBar.Controls.Add(Office.MsoControlType.msoControlEdit, Globals.oMissing, Globals.oMissing,
                                              Globals.oMissing, Globals.oMissing);
                edit.Tag = tag;
                edit.Enabled = false;
                edit.Width = 100;
                return edit;
            }
            catch (Exception err)
            {
                Logger.OutputExceptionPnt(err, "V9EJPPWCG5JIBHX4");
                return null;
            }
        }

        /// <summary>
        /// Uses the same find-or-add scheme for a combo box, which starts enabled and 120 wide. It
        /// is also kept out of m_buttons.
        /// </summary>
        internal Office.CommandBarComboBox CreateCombo(string tag)
        {
            try
            {
                Office.CommandBarComboBox comboBox =
                    (Office.CommandBarComboBox)m_commandBar.FindControl(Office.MsoControlType.msoControlComboBox,
                                                                        Globals.oMissing, tag, Globals.oMissing,
                                                                        Globals.oMissing);
                if (comboBox != null)
                    return comboBox; //combo already created and added

                comboBox =
                    (Office.CommandBarComboBox)m_commandBar.Controls.Add(Office.MsoControlType.msoControlComboBox,
                                                                         Globals.oMissing, Globals.oMissing,
                                                                         Globals.oMissing, Globals.oMissing);
                comboBox.Tag = tag;
                comboBox.Enabled = true;
                comboBox.Width = 120;
                return comboBox;
            }
            catch (Exception err)
            {
                Logger.OutputExceptionPnt(err, "T596Z8WA9PRN9VIJ");
                return null;
            }
        }

        /// <summary>
        /// Returns false when there is no bar or the id was never registered; otherwise returns the
        /// control's live Enabled value.
        /// </summary>
        internal override bool IsButtonEnabled(string id)
        {
            if (null == m_commandBar)
                return false;
            return m_buttons.ContainsKey(id) && m_buttons[id].Enabled;
        }

        /// <summary>
        /// This method and the two setters below share one rule: with no bar, or for an unknown id,
        /// they do nothing, and COM errors are logged rather than thrown.
        /// </summary>
        internal override void EnableButton(string id, bool enable)
        {
            if (null == m_commandBar)
                return;
            try
            {
                if (m_buttons.ContainsKey(id))
                    m_buttons[id].Enabled = enable;
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "CF3UYVV52TFCVY4T");
            }
        }

        internal override void SetButtonState(string id, Office.MsoButtonState state)
        {
            if (null == m_commandBar)
                return;
            try
            {
                if (m_buttons.ContainsKey(id))
                    m_buttons[id].State = state;
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "SVMIKTJFV2PLLZ78");
            }
        }

        internal override void SetButtonTooltip(string id, string tooltip)
        {
            if (null == m_commandBar)
                return;
            try
            {
                if (m_buttons.ContainsKey(id))
                    m_buttons[id].TooltipText = tooltip;
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "4EYAV3Z9NDLHIXRT");
            }
        }

        internal override void SetStatus(string text, string tooltip)
        {
        }

        /// <summary>
        /// Saves Top, Left, RowIndex and Position under a subkey named after the bar's local name;
        /// for a bar named X the values go under c_RegistryKeyAddin\X. A missing or hidden bar
        /// saves nothing, so the last stored position remains.
        /// </summary>
        internal override void SaveBarPosition()
        {
            using (new Logger.OutputEnterLeave("AddinToolbar.SaveBarPosition", ToolBarStateAsString(), ToolBarStateAsString))
            {
                try
                {
                    if (m_commandBar == null || !m_commandBar.Visible)
                        return;
                    string key = c_RegistryKeyAddin + "\\" + m_commandBar.NameLocal;
                    SaveValue(key, c_RegistryTopVal, m_commandBar.Top);
                    SaveValue(key, c_RegistryLeftVal, m_commandBar.Left);
                    SaveValue(key, c_RegistryRowVal, m_commandBar.RowIndex);
                    // Position is an enum and is stored as its int value so SaveValue can write
                    // it.
                    SaveValue(key, c_RegistryPosVal, Convert.ToInt32(m_commandBar.Position));
                }
                catch (Exception e)
                {
                    Logger.OutputExceptionPnt(e, "EXAZ7AF2IPIEGVBE");
                }
            }
        }
        
        /// <summary>
        /// Depending on the DCRToolBarPositionMode option, either docks the bar at the top on a new
        /// row or restores stored values. It needs m_commandBar set, and because this method has no
        /// try block, exceptions reach the caller.
        /// </summary>
        internal void LoadBarPosition()
        {
            using (new Logger.OutputEnterLeave("AddinToolbar.LoadBarPosition", ToolBarStateAsString(), ToolBarStateAsString))
            {
                string key = c_RegistryKeyAddin + "\\" + m_commandBar.NameLocal;
                if (Options.m_intOpts[OptionsValue.DCRToolBarPositionMode] != 0)
                {
                    // show it as the last
                    int maxRow = 0;
                    // Finds the highest RowIndex among all command bars; for bars on rows 0, 1 and
                    // 2 the new RowIndex is 3.
                    foreach (Office.CommandBar item in Globals.ThisAddIn.WordAppl.CommandBars)
                        maxRow = Math.Max(maxRow, item.RowIndex);
                    m_commandBar.RowIndex = maxRow + 1;
                    m_commandBar.Position = Office.MsoBarPosition.msoBarTop;
                }
                else
                {
                    // restore from registry
                    // Position is stored as an int and cast back to MsoBarPosition when read. It
                    // is applied first, since setting it relocates the bar; Top, Left and RowIndex follow.
                    m_commandBar.Position = (Office.MsoBarPosition)ReadValue(key, c_RegistryPosVal, Convert.ToInt32(m_commandBar.Position));
                    // Each read passes the bar's current value as the default, so the stored value
                    // only replaces it when the registry supplies one.
                    m_commandBar.Top = ReadValue(key, c_RegistryTopVal, m_commandBar.Top);
                    m_commandBar.Left = ReadValue(key, c_RegistryLeftVal, m_commandBar.Left);
                    m_commandBar.RowIndex = ReadValue(key, c_RegistryRowVal, m_commandBar.RowIndex);
                }
            }
        }

        /// <summary>
        /// Reads an int from the given key and value name under HKEY_CURRENT_USER through
        /// NoExceptions, passing defaultValue as the fallback.
        /// </summary>
        private static int ReadValue(string key, string value, int defaultValue)
        {
            return NoExceptions.GetRegistryInt(Registry.CurrentUser, key, value, defaultValue);
        }

        /// <summary>
        /// Writes an int to the given key and value name under HKEY_CURRENT_USER through
        /// NoExceptions.
        /// </summary>
        private static void SaveValue(string key, string value, int result)
        {
            NoExceptions.SetRegistryInt(Registry.CurrentUser, key, value, result);
        }
    }
}
