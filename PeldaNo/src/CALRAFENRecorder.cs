/*
 * Declares the managed interop types for a COM recorder class and its outgoing events.
 * CALRAFENRecorder combines ICGRRecorder with the event interface _ICGRRecorderEvents_Event, and
 * its CoClass attribute lets new on it create a CALRAFENRecorderClass. The server calls the
 * dispatch interface _ICGRRecorderEvents by DispId; each of its seven methods has a delegate of
 * matching shape. ComEventInterface links the event interface to
 * _ICGRRecorderEvents_EventProvider, which handles += and -= on the class's runtime-implemented
 * events. The provider's Finalize unadvises every sink and drops the connection point.
 */
namespace PeldaNo
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface: carries ICGRRecorder's IID and, through _ICGRRecorderEvents_Event, the
    /// seven recorder events; `new CALRAFENRecorder()` creates a CALRAFENRecorderClass.
    /// </summary>
    [ComImport, Guid("E2FF89E2-7742-411F-A044-B2A92DAD955E"), CoClass(typeof(CALRAFENRecorderClass))]
    public interface CALRAFENRecorder : ICGRRecorder, _ICGRRecorderEvents_Event
    {
    }

    /// <summary>
    /// Outgoing interface named by ComSourceInterfaces; the IID is the one the event provider asks
    /// the connection point for. DispIds follow the sink helper's order.
    /// </summary>
    [ComImport, Guid("78B6CDF9-21F2-4A12-A073-B5F9C81FB5A0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _ICGRRecorderEvents
    {
        /// <summary>
        /// The server calls these methods through IDispatch by number. Each DispId must match the
        /// number the server uses, or a call would reach the wrong handler.
        /// </summary>
        [DispId(1)]
        void OnError([In, MarshalAs(UnmanagedType.BStr)] string bsErrorText);

        [DispId(2)]
        void OnFileOpen([In, MarshalAs(UnmanagedType.BStr)] string FileName);

        [DispId(3)]
        void OnFileNew([In, MarshalAs(UnmanagedType.BStr)] string FileName);

        [DispId(4)]
        void OnFileClose([In, MarshalAs(UnmanagedType.BStr)] string FileName);

        /// <summary>
        /// The three Status methods receive a plain int, which is passed through unchanged to the
        /// matching delegate.
        /// </summary>
        [DispId(5)]
        void OnStateChanged([In] int Status);

        [DispId(6)]
        void OnPlayStateChanged([In] int Status);

        [DispId(7)]
        void OnPlayVisibleChanged([In] int Status);
    }

    /// <summary>
    /// Each delegate has the same parameter list as its dispatch method, so the string or int the
    /// server sends reaches the handler unchanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void _ICGRRecorderEvents_OnErrorEventHandler([In, MarshalAs(UnmanagedType.BStr)] string bsErrorText);

    [ComVisible(false)]
    public delegate void _ICGRRecorderEvents_OnFileOpenEventHandler([In, MarshalAs(UnmanagedType.BStr)] string FileName);

    [ComVisible(false)]
    public delegate void _ICGRRecorderEvents_OnFileNewEventHandler([In, MarshalAs(UnmanagedType.BStr)] string FileName);

    [ComVisible(false)]
    public delegate void _ICGRRecorderEvents_OnFileCloseEventHandler([In, MarshalAs(UnmanagedType.BStr)] string FileName);

    [ComVisible(false)]
    public delegate void _ICGRRecorderEvents_OnStateChangedEventHandler([In] int Status);

    [ComVisible(false)]
    public delegate void _ICGRRecorderEvents_OnPlayStateChangedEventHandler([In] int Status);

    [ComVisible(false)]
    public delegate void _ICGRRecorderEvents_OnPlayVisibleChangedEventHandler([In] int Status);

    /// <summary>
    /// The runtime reads this attribute to pair the event names here with the source interface and
    /// the provider type that implements subscription.
    /// </summary>
    [ComEventInterface(typeof(_ICGRRecorderEvents), typeof(_ICGRRecorderEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _ICGRRecorderEvents_Event
    {
        event _ICGRRecorderEvents_OnErrorEventHandler OnError;
        event _ICGRRecorderEvents_OnFileOpenEventHandler OnFileOpen;
        event _ICGRRecorderEvents_OnFileNewEventHandler OnFileNew;
        event _ICGRRecorderEvents_OnFileCloseEventHandler OnFileClose;
        event _ICGRRecorderEvents_OnStateChangedEventHandler OnStateChanged;
        event _ICGRRecorderEvents_OnPlayStateChangedEventHandler OnPlayStateChanged;
        event _ICGRRecorderEvents_OnPlayVisibleChangedEventHandler OnPlayVisibleChanged;
    }

    /// <summary>
    /// The events of the COM class; the runtime routes += and -= to _ICGRRecorderEvents_EventProvider.
    /// </summary>
    public partial class CALRAFENRecorderClass
    {
        /// <summary>
        /// These events have no managed body; the runtime supplies add and remove, which forward to
        /// the event provider.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _ICGRRecorderEvents_OnErrorEventHandler OnError;

        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _ICGRRecorderEvents_OnFileOpenEventHandler OnFileOpen;

        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _ICGRRecorderEvents_OnFileNewEventHandler OnFileNew;

        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _ICGRRecorderEvents_OnFileCloseEventHandler OnFileClose;

        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _ICGRRecorderEvents_OnStateChangedEventHandler OnStateChanged;

        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _ICGRRecorderEvents_OnPlayStateChangedEventHandler OnPlayStateChanged;

        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _ICGRRecorderEvents_OnPlayVisibleChangedEventHandler OnPlayVisibleChanged;
    }

#pragma warning disable 0465 // Dispose calls this by name; it is not the GC finalizer.
    internal sealed partial class _ICGRRecorderEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            // Taking the lock on the provider makes overlapping calls to this teardown run one at
            // a time.
            lock (this)
            {
                try
                {
                    // A null connection point means teardown already ran, so a second call does
                    // nothing.
                    if (m_ConnectionPoint != null)
                    {
                        foreach (_ICGRRecorderEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                        {
                            // Each sink helper is unadvised with the cookie it keeps, so the
                            // server stops calling that sink.
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        }
                        // Releases the runtime wrapper's reference to the server's connection
                        // point.
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        // Clearing both fields leaves the provider in the state that the null
                        // check above treats as already torn down.
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
#pragma warning restore 0465
}
