// Stands in for Office's shared library (office.dll, Microsoft.Office.Core): the enums and the legacy
// command-bar types the add-in names. Word's stand-in has no command bars (its CommandBars are null).
using System.Collections;

namespace Microsoft.Office.Core
{
    public enum MsoButtonState { msoButtonUp = 0, msoButtonDown = -1 }

    /// <summary>
    /// Only the text box value is defined here; Office's MsoShapeType lists every shape kind.
    /// </summary>
    public enum MsoShapeType { msoTextBox = 17 }

    public enum MsoControlType { msoControlButton = 1, msoControlEdit = 2, msoControlComboBox = 4 }

    public enum MsoBarPosition { msoBarTop = 1 }

    /// <summary>
    /// Empty here, while Office's MsoButtonStyle names styles such as icon, caption, or both.
    /// </summary>
    public enum MsoButtonStyle { }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public delegate void _CommandBarComboBoxEvents_ChangeEventHandler(CommandBarComboBox Ctrl);

    public interface CommandBars : IEnumerable
    {
        CommandBar this[object Index] { get; }
    }

    public interface CommandBar
    {
        bool Visible { get; set; }
        CommandBarControls Controls { get; }
        string NameLocal { get; }
        int Top { get; set; }
        int Left { get; set; }
        int RowIndex { get; set; }
        MsoBarPosition Position { get; set; }
        CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive);
    }

    public interface CommandBarControls
    {
        CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary);
    }

    public interface CommandBarControl
    {
    }

    public interface CommandBarButton : CommandBarControl
    {
        MsoButtonStyle Style { get; set; }
        string Caption { get; set; }
        string Tag { get; set; }
        string TooltipText { get; set; }
        bool BeginGroup { get; set; }
        bool Enabled { get; set; }
        MsoButtonState State { get; set; }
        void PasteFace();
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }

    public interface CommandBarComboBox : CommandBarControl
    {
        string Tag { get; set; }
        bool Enabled { get; set; }
        int Width { get; set; }
        int ListIndex { get; }
        event _CommandBarComboBoxEvents_ChangeEventHandler Change;
    }
}
