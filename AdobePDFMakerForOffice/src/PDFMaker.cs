namespace AdobePDFMakerForOffice
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface: carries the default interface's IID, and `new PDFMaker()` creates a
    /// PDFMakerClass.
    /// </summary>
    [ComImport, Guid("1FE6F30F-4AA0-4EB5-A61C-00C14761EC3E"), CoClass(typeof(PDFMakerClass))]
    public interface PDFMaker : IPDFMaker, IPDFCreationStatusEvents_Event
    {
    }

    /// <summary>
    /// No event members: the provider is written with add_/remove_ methods, which cannot implement
    /// a C# event, and nothing subscribes to StatusChanged.
    /// </summary>
    [ComEventInterface(typeof(IPDFCreationStatusEvents), typeof(IPDFCreationStatusEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface IPDFCreationStatusEvents_Event
    {
    }
}
