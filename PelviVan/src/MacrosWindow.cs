/*
 * Creates a message-only native window with a fixed title and turns each of twelve custom message
 * numbers into one command call on the Addin instance. The constructor stores the Addin in a
 * static field, creates the window, and attaches its handle, so WndProc receives the window's
 * messages. Handled messages are logged after their command runs. Any other message goes to
 * default processing and is not logged.
 */
using System;
using System.Windows.Forms;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace PelviVan
{
    class MacrosWindow : System.Windows.Forms.NativeWindow
    {
        /// <summary>
        /// Window title passed to CreateWindowEx; anything locating this window by title needs this
        /// exact string.
        /// </summary>
        public const string MessageWindowName = "CALRAFENRecorderAddinClass";

        /// <summary>
        /// Message numbers 1280 to 1291, one per command. Any number outside this set falls through
        /// to default processing.
        /// </summary>
        public const int WMLMRS_MediaFile = 1280;
        public const int WMLMRS_EXPORT = 1281;
        public const int WMLMRS_SaveClearDoc = 1282;
        public const int WMLMRS_PutCtrl = 1283;
        public const int WMLMRS_RollCall = 1284;
        public const int WMLMRS_Motion = 1285;
        public const int WMLMRS_VotePanel = 1286;
        public const int WMLMRS_RefreshToolbar = 1287;
        public const int WMLMRS_RecStart = 1288;
        public const int WMLMRS_RecStop = 1289;
        public const int WMLMRS_RecPause = 1290;
        public const int WMLMRS_ExpPDF = 1291;

        /// <summary>
        /// Static, so constructing another MacrosWindow replaces the Addin that every instance
        /// dispatches to.
        /// </summary>
        private static Addin m_addIn;

        public MacrosWindow(Addin addin)
        {
            m_addIn = addin;
            // Parent handle -3 is HWND_MESSAGE, which makes this a message-only window; the
            // instance handle comes from this assembly's module.
            IntPtr hWnd = NorvaLia.NativeMethods.CreateWindowEx(0u, "STATIC", MessageWindowName, 3u, 0, 0, 0, 0, new IntPtr(-3), IntPtr.Zero, Marshal.GetHINSTANCE(
     this.GetType().Module), IntPtr.Zero);

            if (IntPtr.Zero == hWnd)
            {
                // The error code is read right after the failed call, then logged and rethrown, so
                // no handle is assigned.
                Win32Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                NorvaLia.Logger.OutputString("Error on CreateWindowEx: " + ex.Message);
                throw ex;
            }
            // Attaching the handle is what routes this window's messages into WndProc below.
            this.AssignHandle(hWnd);
        }

        protected override void WndProc(ref Message m)
        {
            // The log text is built before the switch; for example, message 1283 gives "End of
            // MacrosWindow.WndProc 0x503".
            string outStr = String.Format("End of MacrosWindow.WndProc 0x{0:X}", m.Msg);
            switch (m.Msg)
            {
                case WMLMRS_MediaFile:
                    m_addIn.ClickFileName();
                    break;
                case WMLMRS_EXPORT:
                    m_addIn.ClickExportHTML();
                    break;
                case WMLMRS_ExpPDF:
                    m_addIn.ClickExportPdf();
                    break;                  
                case WMLMRS_SaveClearDoc:
                    m_addIn.ClickSaveClearDoc();
                    break;
                case WMLMRS_PutCtrl:
                    m_addIn.ClickAddControl();
                    break;
                case WMLMRS_RollCall:
                    m_addIn.ClickRollCall();
                    break;
                case WMLMRS_Motion:
                    m_addIn.ClickMotion();
                    break;
                case WMLMRS_VotePanel:
                    m_addIn.ClickVotePanel();
                    break;
                case WMLMRS_RefreshToolbar:
                    m_addIn.ActivateWord();
                    m_addIn.RefreshActiveDocument();
                    break;
                case WMLMRS_RecStart:
                    m_addIn.ClickRecStart();
                    break;
                case WMLMRS_RecStop:
                    m_addIn.ClickRecStop();
                    break;
                case WMLMRS_RecPause:
                    m_addIn.ClickRecPause();
                    break;
                default:
                    base.WndProc(ref m);
                    // The empty string marks the message as unhandled, so the check below skips
                    // logging.
                    outStr = string.Empty;
                    break;
            }
            if (outStr != string.Empty)
            {
                NorvaLia.Logger.OutputString(outStr);
            }
        }
    }
}
