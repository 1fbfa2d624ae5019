/*
 * Shared base of the toolbar front ends: it keeps the time-source flag and the temporary-hidden
 * state and declares every operation a front end must supply. IsBarMustBeHidden hands the last
 * stored answer to CheckBarMustBeHidden and stores the new one, so a front end can decide from the
 * previous state. CreateToolbar and RefreshControls default to doing nothing, so a front end
 * overrides only what it needs.
 */
using System;
using Office = Microsoft.Office.Core;

namespace PelviVan
{
    /// <summary>
    /// Common base of the ribbon (Connect) and the command bar (AddinToolbar). The ids are both
    /// the ribbon XML control ids and the bar's button tags. The Addin drives the buttons only
    /// through these members.
    /// </summary>
    public abstract class ToolbarBase
    {
        internal const string BUTTON_RECSTART_ID = "buttonRecStart";
        internal const string BUTTON_RECPAUSE_ID = "buttonRecPause";
        internal const string BUTTON_RECSTOP_ID = "buttonRecStop";
        internal const string BUTTON_PLAYSTART_ID = "buttonPlayStart";
        internal const string BUTTON_PLAYSTOP_ID = "buttonPlayStop";
        internal const string BUTTON_ROLLCALL_ID = "buttonRollCall";
        internal const string BUTTON_MOTION_ID = "buttonMotion";
        internal const string BUTTON_VOTE_ID = "buttonVote";
        internal const string BUTTON_ADDCONTROL_ID = "buttonAddControl";
        internal const string BUTTON_FILENAME_ID = "buttonFileName";
        internal const string BUTTON_EXPORT_ID = "buttonExport";
        internal const string BUTTON_EXPORTPDF_ID = "buttonExportPdf";
        internal const string BUTTON_PLAYBACKTIME_ID = "buttonPlaybackTime";
        internal const string BUTTON_SAVECLEARDOC_ID = "buttonSaveClearDoc";
        internal const string BUTTON_JUMPNEXT_ID = "buttonJumpNext";
        internal const string BUTTON_PRINT_TIME_ID = "buttonPrintTime";
        internal const string BUTTON_ABOUT_ID = "buttonAbout";
        internal const string COMBO_PRINT_TIME_ID = "comboPrintTime";

        /// <summary>
        /// True when new time stamps come from the playback position instead of the clock.
        /// </summary>
        internal bool m_timeFromPlayback;
        /// <summary>
        /// Written by IsBarMustBeHidden; it is internal, so other code may also set it directly.
        /// </summary>
        internal bool m_isBarTemporaryHidden;

        internal bool IsTimeFromPlayback
        {
            get { return m_timeFromPlayback; }
        }

        internal bool IsBarMustBeHidden()
        {
            // The stored value is both the input and the result, so each call sees what the
            // previous call decided; the first call gets false.
            m_isBarTemporaryHidden = CheckBarMustBeHidden(m_isBarTemporaryHidden);
            return m_isBarTemporaryHidden;
        }

        /// <summary>
        /// Empty virtual rather than abstract: a front end with nothing to build or refresh need
        /// not override these two.
        /// </summary>
        internal virtual void CreateToolbar()
        {
        }

        internal virtual void RefreshControls()
        {
        }

        /// <summary>
        /// bPreviousValue is the value stored by the last IsBarMustBeHidden call; the returned
        /// value replaces it.
        /// </summary>
        internal abstract bool CheckBarMustBeHidden(bool bPreviousValue);
        internal abstract void SetBarVisibility();
        internal abstract void DisableItems();
        /// <summary>
        /// The id arguments of these button members are the constants above.
        /// </summary>
        internal abstract bool IsButtonEnabled(string id);
        internal abstract void EnableButton(string id, bool enable);
        internal abstract void SetButtonState(string id, Office.MsoButtonState state);
        internal abstract void SetButtonTooltip(string id, string tooltip);
        internal abstract void SetStatus(string text, string tooltip);
        internal abstract void OnWindowActivate();
        internal abstract void BeforeClose();
        internal abstract void SaveBarPosition();
        internal abstract void Destroy();
    }
}
