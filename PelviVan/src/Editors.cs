/*
 * Opens the roll call, motion and vote forms and writes their results back into the Word document.
 * Each form type is held in one field; while that form is visible, a new request only updates its
 * time and focuses it. Otherwise a new form is built, its close and save events are wired to
 * static handlers, and it is shown. XML arguments are screened by CheckIsXML first. When the user
 * confirmed and the active document is not protected, the close handlers insert a control for the
 * form's time and paste the result text through Globals.ThisAddIn.
 */
using System;
using Microsoft.Office.Interop.Word;
using NorvaLia.AutomatizationForms;
using System.Windows.Forms;
using NorvaLia;



namespace PelviVan
{
    class Editors
    {

        #region Private members
        private RollCallForm _formRollCall;
        private MotionForm _formMotion;
        private VoteForm _formVote;
        #endregion

        /// <summary>
        /// Null or empty input passes. Otherwise the first five characters or fewer, in upper case,
        /// must start with "&lt;XML" or "&lt;?XML". Example: "&lt;?xml version" gives "&lt;?XML"
        /// and passes, while "abc" gives "ABC", shows the error box and fails.
        /// </summary>
        bool CheckIsXML(string xml)
        {
            if (xml != null && xml.Length > 0)
            {
                string s = xml.Substring(0, Math.Min(5, xml.Length)).ToUpper();
                if (false == s.StartsWith("<XML") && false == s.StartsWith("<?XML"))
                {
                    Utils.ShowMessageBox(MessageBoxButtons.OK, MessageBoxIcon.Error, Properties.Resources.ErrorDocVar);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same reuse rule as the XML variants, but a new form is shown without any XML.
        /// </summary>
        internal void ShowRollCall(ulong timeLocal)
        {
            if ((_formRollCall != null) && (_formRollCall.Visible))
            {
                _formRollCall.Time = timeLocal;
                _formRollCall.Focus();
            }
            else
            {
                _formRollCall = new RollCallForm();
                _formRollCall.Time = timeLocal;
                _formRollCall.CloseEvent += new FormClose(_editors_OnRollCallClose);
                _formRollCall.SaveDataEvent += new RollCallSaveData(_editors_OnRollCallSave);
                _formRollCall.ShowIt();
            }
        }

		/// <summary>
		/// Both XML strings must pass before any form work. A form that is still visible keeps its
		/// content, and xml, group and xmlMaster are then ignored.
		/// </summary>
		internal void ShowRollCallWithXML(string xml, string group, string xmlMaster, ulong timeLocal)
		{
            if (false == CheckIsXML(xml))
            {
                return;
            }
            if (false == CheckIsXML(xmlMaster))
            {
                return;
            }

			if ((_formRollCall != null) && (_formRollCall.Visible))
			{
                _formRollCall.Time = timeLocal;
				_formRollCall.Focus();
			}
			else
			{
				_formRollCall = new RollCallForm();
                _formRollCall.Time = timeLocal;
				_formRollCall.CloseEvent += new FormClose(_editors_OnRollCallClose);
                _formRollCall.SaveDataEvent += new RollCallSaveData(_editors_OnRollCallSave);
                _formRollCall.ShowItWithXML(xml, group, xmlMaster);
			}
		}

		/// <summary>
		/// Same flow as the roll call variant, with log lines marking which branch ran.
		/// </summary>
		internal void ShowMotionWithXML(string xml, string group, string xmlMaster, ulong timeLocal)
		{
            Logger.OutputString("Editors.ShowMotionWithXML started");
            if (false == CheckIsXML(xml))
            {
                return;
            }
            if (false == CheckIsXML(xmlMaster))
            {
                return;
            }

			if ((_formMotion != null) && _formMotion.Visible)
            {
                Logger.OutputString("Editors.ShowMotionWithXML show old MotionForm");
                _formMotion.Time = timeLocal;
				_formMotion.Focus();
			}
			else
            {
                Logger.OutputString("Editors.ShowMotionWithXML create new MotionForm");
                _formMotion = new MotionForm();
                _formMotion.Time = timeLocal;
				_formMotion.CloseEvent += new FormClose(_editors_OnMotionClose);
				_formMotion.SaveDataEvent += new MotionSaveData(_editors_OnMotionSave);
				_formMotion.ShowItWithXML(xml, group, xmlMaster);
			}
            Logger.OutputString("Editors.ShowMotionWithXML ended");
		}


        /// <summary>
        /// Only xml is checked; a visible vote form keeps its content and only receives the new
        /// time.
        /// </summary>
        internal void ShowVotePanelWithXML(string xml, string group, ulong timeLocal)
        {
            if (false == CheckIsXML(xml))
            {
                return;
            }

            if ((_formVote != null) && (_formVote.Visible))
            {
                _formVote.uTime = timeLocal;
                _formVote.Focus();
            }
            else
            {
                string last_mover = null;
                string last_seconder = null;
                // Document variables that are missing give null for mover or seconder.
                if (!Globals.ThisAddIn.GetVariable("LMRS_MotionLastMover", out last_mover))
                {
                    last_mover = null;
                }
                if (!Globals.ThisAddIn.GetVariable("LMRS_MotionLastSeconder", out last_seconder))
                {
                    last_seconder = null;
                }
                _formVote = new VoteForm();
                _formVote.uTime = timeLocal;
                _formVote.CloseEvent += new FormClose(_editors_OnVoteClose);
                _formVote.ShowItWithXML(xml, group, last_mover, last_seconder);
            }
        }
        /// <summary>
        /// Brings Word to the front when its window is found. On a protected document it inserts
        /// nothing, even after OK.
        /// </summary>
        static void _editors_OnVoteClose(string bsResult, bool bIsOk, UInt64 timeLocal)
        {
            // Word's window may not be found (no Word window of this process on Linux).
            IWin32Window word = Utils.FindWordWindow();
            if (word != null) NativeMethods.SetForegroundWindow(word.Handle);
            if (Globals.ThisAddIn.ActiveDocProtected)
            {
                return;
            }
            Logger.OutputString("_editors_OnVoteClose.Start.");
            if (bIsOk)
            {
                // The control for the time goes in first, then the result text is pasted after it.
                Globals.ThisAddIn.AddControlBeforeFormText(timeLocal);
                Globals.ThisAddIn.PasteString(bsResult);
            }
            Logger.OutputString("_editors_OnVoteClose.Done.");
        }
        /// <summary>
        /// Motion saves hand mover and seconder to the Addin.
        /// </summary>
        static void _editors_OnMotionSave(string mover, string seconder)
        {
            Globals.ThisAddIn.MotionSaveData(mover, seconder);
        }
        /// <summary>
        /// Forwards saved roll call data unchanged to the Addin.
        /// </summary>
        static void _editors_OnRollCallSave(string bsXML, string bsGroup, string bsXMLMaster)
        {
            Globals.ThisAddIn.RollCallSaveData(bsXML, bsGroup, bsXMLMaster);
        }
        /// <summary>
        /// Same steps as the vote close handler: foreground Word, stop on protection, then insert
        /// the control and paste on OK.
        /// </summary>
        static void _editors_OnRollCallClose(string bsResult, bool bIsOk, UInt64 timeLocal)
        {
            // Word's window may not be found (no Word window of this process on Linux).
            IWin32Window word = Utils.FindWordWindow();
            if (word != null) NativeMethods.SetForegroundWindow(word.Handle);
            if (Globals.ThisAddIn.ActiveDocProtected)
            {
                return;
            }
            Logger.OutputString("_editors_OnRollCallClose.Start.");
            if (bIsOk)
            {
                
                Globals.ThisAddIn.AddControlBeforeFormText(timeLocal);
                Globals.ThisAddIn.PasteString(bsResult);
            }
            Logger.OutputString("_editors_OnRollCallClose.Done.");
        }
        /// <summary>
        /// Unlike the other close handlers, this one does not bring Word's window to the front
        /// before inserting.
        /// </summary>
        static void _editors_OnMotionClose(string bsResult, bool bIsOk, UInt64 timeLocal)
        {
            if (Globals.ThisAddIn.ActiveDocProtected)
            {
                return;
            }
            Logger.OutputString("_editors_OnMotionClose.Start.");
            if (bIsOk)
            {
                Globals.ThisAddIn.AddControlBeforeFormText(timeLocal);
                Globals.ThisAddIn.PasteString(bsResult);
            }
            Logger.OutputString("_editors_OnMotionClose.Done.");
        }
    }
}
