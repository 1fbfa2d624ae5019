/*
 * Holds add-in state for the whole process and small Word helpers: the single Addin reference, hot
 * key options, and boxed values for COM by-reference arguments. It also has a test for the
 * add-in's inline shapes and helpers to close a document and restore Word's state.
 */
using System;

using Microsoft.Office.Interop.Word;
using NorvaLia;
namespace PelviVan
{
	// holds a global references
	sealed class Globals
	{
		private static Addin m_thisAddIn;

		internal static readonly HotKeysOptions m_HotKeys = new HotKeysOptions();

        /// <summary>
        /// Boxed once so Word interop calls can take them as ref arguments.
        /// </summary>
        public static object oMissing = System.Type.Missing;
        public static object oTrue = true;
        public static object oFalse = false;

        internal static Addin ThisAddIn
        {
            get
            {
                return m_thisAddIn;
            }
            set
            {
                // Setting is allowed when empty or when clearing; replacing one Addin with another
                // throws NotSupportedException.
                if (m_thisAddIn == null || value == null)
                {
                    m_thisAddIn = value;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

		/// <summary>
		/// A shape counts when its alternative text starts with InlineButtonGUID, or when it has no
		/// alternative text and its OLE ProgID equals InlineButtonClass. Null shapes and exceptions
		/// give false.
		/// </summary>
		internal static bool IsHCControl(InlineShape shape)
		{
            try
            {
                if (null == shape)
                {
                    return false;
                }
                else
                {
                    // When alternative text is present but lacks the prefix, the answer is false
                    // without looking at OLEFormat.
                    if (null != shape.AlternativeText)
                    {
                        return shape.AlternativeText.StartsWith(Globals.InlineButtonGUID);
                    }
                    else if (null != shape.OLEFormat)
                    {
                        return shape.OLEFormat.ProgID == InlineButtonClass;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "2RDK5JP8BTEW9543");
            }
            return false;
		}

		public static void CloseWordDocNoSave(_Document doc)
		{
			if (null != doc)
			{
				// Closes with SaveChanges false, discarding edits; a null document is skipped.
				doc.Close(ref oFalse, ref  oMissing, ref oMissing);
			}
		}

		public static void RestoreWordState(_Application wordAppl)
		{
            try
            {
                if ((wordAppl.ActiveDocument != null) &&
                    (((_Document)wordAppl.ActiveDocument).FormsDesign))
                {
                    ((_Document)wordAppl.ActiveDocument).ToggleFormsDesign();
                }
            }
            catch (Exception e)
            {
                Logger.OutputExceptionPnt(e, "5TS95CN4ZCPXRDMX");
            }
			// Outside the try, so screen updating comes back even if leaving forms design mode
			// failed.
			wordAppl.ScreenUpdating = true;
		}

		internal const string InlineButtonGUID = "12FC3F62-1AF8-4c04-84DB-4D37D5474FF7";
		internal const string InlineButtonClass = "CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1";

	}
}
