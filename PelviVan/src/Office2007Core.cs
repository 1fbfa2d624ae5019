using System.Runtime.InteropServices;

// The add-in's own declarations of Office's ribbon interfaces (IRibbonExtensibility, IRibbonUI,
// IRibbonControl of office.dll, same IIDs and DispIds), so it builds without the Office PIA.
namespace Microsoft.Office2007.Core
{
    [ComImport, Guid("000C0396-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHCRibbonExtensibility
    {
        [DispId(1)]
        string GetCustomUI(string RibbonID);
    }

    [ComImport, Guid("000C03A7-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRibbonUI
    {
        [DispId(1)]
        void Invalidate();
        [DispId(2)]
        void InvalidateControl(string ControlID);
    }

    [ComImport, Guid("000C0395-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRibbonControl
    {
        [DispId(1)]
        string Id { get; }
        [DispId(2)]
        object Context { get; }
        [DispId(3)]
        string Tag { get; }
    }
}
