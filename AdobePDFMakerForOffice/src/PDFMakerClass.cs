/*
 * Declares managed views of a COM component that converts documents, so C# code can drive it.
 * ISettings is a dual settings object whose properties and methods the runtime routes to COM.
 * PDFMakerClass is the creatable coclass whose extern methods forward to the COM instance made
 * from its GUID. Settings objects come back from the class as IDispatch, are changed through
 * ISettings, and can be passed to CreatePDFEx or ConvertAccessReportsEx, with each call reporting
 * a status in an out int. No logic runs in managed code: every member is an InternalCall stub, so
 * behavior lives entirely in the registered COM server.
 */
namespace AdobePDFMakerForOffice
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport without an InterfaceType attribute makes the runtime treat this as a dual
    /// interface. Calls bind to vtable slots in declaration order, after the seven IUnknown and
    /// IDispatch slots, and each property takes one slot for get and one for set. Inserting,
    /// removing or reordering members shifts every later slot so calls land on the wrong native
    /// method, and the GUID must match what the COM object answers to in QueryInterface.
    /// </summary>
    [Guid("D9D939E5-5C08-4BB6-8F8B-E4FFD2773D7E"), ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ISettings
    {
        /// <summary>
        /// DispIds run from 1 through 50 without gaps in declaration order, mixing decimal and hex
        /// spellings (0x10 is 16, 0x2a is 42). Late-bound callers use these numbers, so they must
        /// stay equal to the server's own ids.
        /// </summary>
        [DispId(1)]
        bool ViewPDFFile { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] set; }
        [DispId(2)]
        bool PromptForPDFFilename { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] set; }
        /// <summary>
        /// Strings cross as BSTRs in both directions, and a null string is marshaled as a null
        /// BSTR.
        /// </summary>
        [DispId(3)]
        string OutputPDFFileName { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; [param: MarshalAs(UnmanagedType.BStr), In] [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] set; }
        [DispId(4)]
        bool SendViaEmail { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] set; }
        [DispId(5)]
        bool SendForReview { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] set; }
        [DispId(6)]
        string JobOptions { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; [param: MarshalAs(UnmanagedType.BStr), In] [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] set; }
        [DispId(7)]
        bool AttachSourceFile { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] set; }
        [DispId(8)]
        bool AddTags { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] set; }
        [DispId(9)]
        bool AddBookmarks { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] set; }
        [DispId(10)]
        bool AddLinks { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] set; }
        [DispId(11)]
        bool ConvertComments { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] set; }
        [DispId(12)]
        bool PrintActivesheetOnly { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] set; }
        [DispId(13)]
        int Reserved { [MethodImpl(MethodImplOptions.InternalCall), DispId(13)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(13)] set; }
        /// <summary>
        /// Crosses as an IDispatch pointer, so a value set here must be a COM-visible object
        /// exposing IDispatch. The getter hands back a runtime callable wrapper typed as object,
        /// which needs a cast or late binding to use.
        /// </summary>
        [DispId(14)]
        object SecuritySettings { [return: MarshalAs(UnmanagedType.IDispatch)] [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] get; [param: MarshalAs(UnmanagedType.IDispatch), In] [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] set; }
        [DispId(15)]
        bool CreateDocInfo { [MethodImpl(MethodImplOptions.InternalCall), DispId(15)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(15)] set; }
        [DispId(0x10)]
        bool CreateLayers { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)] set; }
        [DispId(0x11)]
        bool CreateMetadata { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)] set; }
        [DispId(0x12)]
        bool FitToOnePage { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)] set; }
        [DispId(0x13)]
        bool PreserveSpotColor { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)] set; }
        [DispId(20)]
        bool PrintCropMarks { [MethodImpl(MethodImplOptions.InternalCall), DispId(20)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(20)] set; }
        [DispId(0x15)]
        bool AllowBleeds { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)] set; }
        [DispId(0x16)]
        bool PrintBleedMarks { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)] set; }
        [DispId(0x17)]
        bool ConvertMultimedia { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] set; }
        [DispId(0x18)]
        bool ConvertHiddenSlides { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)] set; }
        [DispId(0x19)]
        bool SaveSlideTransitions { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] set; }
        [DispId(0x1a)]
        bool SaveAnimations { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1a)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1a)] set; }
        [DispId(0x1b)]
        bool LayoutBasedOnPrinterSettings { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b)] set; }
        [DispId(0x1c)]
        bool AlwaysFlattenLayers { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1c)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1c)] set; }
        [DispId(0x1d)]
        bool CreateTextNotes { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1d)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1d)] set; }
        [DispId(30)]
        bool OpenLayerPane { [MethodImpl(MethodImplOptions.InternalCall), DispId(30)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(30)] set; }
        [DispId(0x1f)]
        bool ConvertAllPages { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1f)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1f)] set; }
        [DispId(0x20)]
        bool CreateXrefLinks { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)] set; }
        [DispId(0x21)]
        bool CreateThreads { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)] set; }
        [DispId(0x22)]
        bool CreateFootnoteLinks { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x22)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x22)] set; }
        [DispId(0x23)]
        bool IsAutomation { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x23)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x23)] set; }
        [DispId(0x24)]
        bool IsConversionSilent { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x24)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x24)] set; }
        [DispId(0x25)]
        bool ShouldShowProgressDialog { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x25)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x25)] set; }
        [DispId(0x26)]
        bool PreserveTransparency { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x26)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x26)] set; }
        [DispId(0x27)]
        bool PromptForSheetSelection { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x27)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x27)] set; }
        [DispId(40)]
        bool AdvancedTagging { [MethodImpl(MethodImplOptions.InternalCall), DispId(40)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(40)] set; }
        [DispId(0x29)]
        bool PDFACompliance { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x29)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x29)] set; }

        /// <summary>
        /// UnmanagedType.Struct on an object means VARIANT, and In limits copying to the
        /// caller-to-server direction, so the caller's object is not replaced by anything the
        /// server writes. For example, an int boxed in object arrives as a VARIANT of type VT_I4.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2a)]
        void SetConversionRange([MarshalAs(UnmanagedType.Struct), In] ref object pvRange);
        /// <summary>
        /// Paired with SetConversionRange at the next DispId. The range comes back as a VARIANT
        /// converted to a managed object, so its runtime type depends on the VARIANT type the
        /// server fills in, and an empty VARIANT arrives as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2b)]
        void GetConversionRange([MarshalAs(UnmanagedType.Struct)] out object pvRange);
        [DispId(0x2c)]
        bool ConvertSpeakerNotes { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2c)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2c)] set; }
        [DispId(0x2d)]
        bool InvokedFromFeat { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2d)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2d)] set; }
        [DispId(0x2e)]
        bool ConversionRoute { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2e)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2e)] set; }
        [DispId(0x2f)]
        string SourceFileName { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2f)] get; [param: MarshalAs(UnmanagedType.BStr), In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2f)] set; }
        /// <summary>
        /// Same VARIANT-in pattern as SetConversionRange, paired with GetLogParameters below; the
        /// structure of the value inside is up to the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x30)]
        void SetLogParameters([MarshalAs(UnmanagedType.Struct), In] ref object pvLogParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x31)]
        void GetLogParameters([MarshalAs(UnmanagedType.Struct)] out object pvLogParams);
        /// <summary>
        /// Last member, holding DispId 50 and the final vtable slots of the interface; new members
        /// keep existing slots intact only when appended after it.
        /// </summary>
        [DispId(50)]
        bool FitWidth { [MethodImpl(MethodImplOptions.InternalCall), DispId(50)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(50)] set; }
    }

    /// <summary>
    /// Creating this class with new asks COM to instantiate the object whose CLSID is this GUID, so
    /// the server must be registered on the machine. ClassInterfaceType.None means no class
    /// interface is generated, and callers reach the object through the implemented interfaces. The
    /// ComSourceInterfaces string is a null-separated list ending in a double null and names one
    /// event interface, which the runtime connects when handlers are attached through
    /// IPDFCreationStatusEvents_Event.
    /// </summary>
    [Guid("89DC5470-1F90-4723-AAD2-1A3F0B177F04"), ComSourceInterfaces("AdobePDFMakerForOffice.IPDFCreationStatusEvents\0\0"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class PDFMakerClass : IPDFMaker, PDFMaker, IPDFCreationStatusEvents_Event
    {
        /// <summary>
        /// extern with InternalCall means the runtime supplies the body and forwards the call to
        /// the COM object. Since PreserveSig is not set, a failing HRESULT surfaces as a thrown
        /// exception, and retVal holds only the result value the server writes on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern void CreatePDF(out int retVal);

        /// <summary>
        /// DispIds 1 to 8 on this class follow declaration order, as they do on the settings
        /// interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern void CreatePDFAndEmail(out int retVal);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern void CreatePDFAndSendForReview(out int retVal);

        /// <summary>
        /// pDispSettings must be a COM object exposing IDispatch. The objects returned by
        /// GetCurrentConversionSettings and GetDefaultConversionSettings are marshaled the same
        /// way. Such an object is usable through ISettings only if it answers QueryInterface for
        /// that GUID; otherwise the cast throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern void CreatePDFEx([MarshalAs(UnmanagedType.IDispatch)] object pDispSettings, out int retVal);

        /// <summary>
        /// Returns through an out parameter rather than the return value, and the object arrives as
        /// a runtime callable wrapper. Releasing it with Marshal.ReleaseComObject drops the server
        /// reference sooner than waiting for finalization.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        public virtual extern void GetCurrentConversionSettings([MarshalAs(UnmanagedType.IDispatch)] out object retVal);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern void GetDefaultConversionSettings([MarshalAs(UnmanagedType.IDispatch)] out object retVal);

        /// <summary>
        /// The file name goes to the server as a BSTR. Any check on whether the file exists happens
        /// in the server, and the outcome arrives in retVal.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        public virtual extern void ImportCommentsFrom([MarshalAs(UnmanagedType.BStr)] string pdfFileName, out int retVal);

        /// <summary>
        /// vtReportNamesArray is a ref VARIANT without an In attribute, so it is marshaled both
        /// ways and the caller's object can be replaced by what the server writes back. A managed
        /// string array placed in it crosses as a SAFEARRAY of BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        public virtual extern void ConvertAccessReportsEx([MarshalAs(UnmanagedType.IDispatch)] object pDispSettings, [MarshalAs(UnmanagedType.Struct)] ref object vtReportNamesArray, out int retVal);
    }
}
