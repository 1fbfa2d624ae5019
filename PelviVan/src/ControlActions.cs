namespace PelviVan
{
    /// <summary>
    /// Actions with a hot key, numbered as NorvaLia.HotKeysOptions.Actions (ActionTooltip takes
    /// the number).
    /// </summary>
    internal static class ControlActions
    {
        internal const int RollCallForm = 1;
        internal const int MotionForm = 2;
        internal const int VoteQueryForm = 3;
        internal const int AddControl = 4;
        internal const int ExportToHTML = 5;
        internal const int ExportToPdf = 6;
        internal const int SaveClear = 7;
    }
}
