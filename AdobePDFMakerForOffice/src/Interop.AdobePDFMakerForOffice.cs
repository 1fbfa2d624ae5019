/*
 * Declares the COM interop surface of a PDF creation component and turns its status callbacks into
 * .NET delegate calls. IPDFMaker exposes conversion operations by dispatch ID, each returning an
 * int result through an out parameter. The event provider wraps an object cast to
 * IConnectionPointContainer and finds the connection point lazily when the first handler is added.
 * Each added handler gets its own sink helper, advised with its own cookie, which forwards
 * StatusChanged calls to that handler. Removing the last handler or disposing unadvises the sinks
 * and releases the connection point, so a later add runs Init again.
 */
namespace AdobePDFMakerForOffice
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Collections;

    /// <summary>
    /// bContinue is passed by ref, so a value the handler writes goes back through the sink to the
    /// COM caller.
    /// </summary>
    [ComVisible(false)]
    public delegate void IPDFCreationStatusEvents_StatusChangedEventHandler(int nStatus, float fProgress, [MarshalAs(UnmanagedType.BStr)] string sStatusMsg, ref bool bContinue);

    /// <summary>
    /// Without an InterfaceType attribute a ComImport interface is treated as dual, so calls go
    /// through the vtable in declaration order; reordering or inserting members would call the
    /// wrong slots.
    /// </summary>
    [ComImport]
    [Guid("1FE6F30F-4AA0-4EB5-A61C-00C14761EC3E"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IPDFMaker
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreatePDF(out int retVal);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreatePDFAndEmail(out int retVal);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreatePDFAndSendForReview(out int retVal);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreatePDFEx([MarshalAs(UnmanagedType.IDispatch)] object pDispSettings, out int retVal);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCurrentConversionSettings([MarshalAs(UnmanagedType.IDispatch)] out object retVal);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDefaultConversionSettings([MarshalAs(UnmanagedType.IDispatch)] out object retVal);

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ImportCommentsFrom([MarshalAs(UnmanagedType.BStr)] string pdfFileName, out int retVal);

        /// <summary>
        /// The report names travel as a VARIANT by reference, so the callee can replace the
        /// caller's object.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ConvertAccessReportsEx([MarshalAs(UnmanagedType.IDispatch)] object pDispSettings, [MarshalAs(UnmanagedType.Struct)] ref object vtReportNamesArray, out int retVal);
    }

    /// <summary>
    /// Declared dispatch-only, so the source reaches the sink's StatusChanged through IDispatch
    /// with DispId 1 rather than by vtable slot.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("DF204A33-B71F-401D-A3E1-1C316D2DB246"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IPDFCreationStatusEvents
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void StatusChanged(int nStatus, float fProgress, [MarshalAs(UnmanagedType.BStr)] string sStatusMsg, ref bool bContinue);
    }

    /// <summary>
    /// ClassInterfaceType.None means COM sees only the implemented events interface on this sink.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class IPDFCreationStatusEvents_SinkHelper : IPDFCreationStatusEvents
    {
        public IPDFCreationStatusEvents_StatusChangedEventHandler m_StatusChangedDelegate;
        /// <summary>
        /// Cookie returned by Advise; Unadvise needs it to detach this exact sink.
        /// </summary>
        public int m_dwCookie;

        internal IPDFCreationStatusEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_StatusChangedDelegate = null;
        }

        /// <summary>
        /// With no delegate set, the call is ignored and bContinue keeps the value the caller
        /// passed in.
        /// </summary>
        public void StatusChanged(int nStatus, float fProgress, string sStatusMsg, ref bool bContinue)
        {
            if (this.m_StatusChangedDelegate != null)
            {
                this.m_StatusChangedDelegate(nStatus, fProgress, sStatusMsg, ref bContinue);
            }
        }
    }

    internal sealed class IPDFCreationStatusEvents_EventProvider : IPDFCreationStatusEvents_Event, IDisposable
    {
        private ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// If FindConnectionPoint fails, the HRESULT surfaces as an exception before
        /// m_ConnectionPoint is assigned, so it stays null and the next add retries Init.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP = null;
            Guid eventsInterfaceId = new Guid(new byte[] { 
                0x33, 0x4a, 0x20, 0xdf, 0x1f,0xb7, 0x1d, 0x40, 0xa3, 0xe1, 0x1c, 0x31, 0x6d, 0x2d, 0xb2, 70
             });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref eventsInterfaceId, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public void add_StatusChanged(IPDFCreationStatusEvents_StatusChangedEventHandler value)
        {
            // Every provider method locks on the instance, so adds, removes and Dispose never
            // interleave their list and connection point changes.
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                IPDFCreationStatusEvents_SinkHelper sink = new IPDFCreationStatusEvents_SinkHelper();
                int pdwCookie = 0;
                // The delegate is stored only after Advise returns, so a callback arriving during
                // Advise finds it null and is dropped.
                this.m_ConnectionPoint.Advise(sink, out pdwCookie);
                sink.m_dwCookie = pdwCookie;
                sink.m_StatusChangedDelegate = value;
                this.m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void Dispose()
        {
            // Sinks still advised are unadvised and the connection point is released.
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint != null)
                {
                    foreach (IPDFCreationStatusEvents_SinkHelper sink in this.m_aEventSinkHelpers)
                    {
                        this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                    }
                    // Clearing both fields here makes a later add call Init and start a fresh sink
                    // list.
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes only the first sink whose delegate equals the given one; a handler added twice
        /// needs two removes, and an unknown handler leaves everything unchanged.
        /// </summary>
        public void remove_StatusChanged(IPDFCreationStatusEvents_StatusChangedEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    IPDFCreationStatusEvents_SinkHelper sink;
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        sink = (IPDFCreationStatusEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((sink.m_StatusChangedDelegate != null) && sink.m_StatusChangedDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                            // count was read before RemoveAt, so a count of 1 means the list is
                            // now empty; for example, count 1 becomes 0 items and the connection
                            // point is released.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cast throws if the object is not a connection point container; no connection point
        /// is looked up until a handler is added.
        /// </summary>
        public IPDFCreationStatusEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) container;
        }
    }
}
