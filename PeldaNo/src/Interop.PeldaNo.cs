/*
 * Declares the managed side of a COM recorder component: a state enum, a dual interface whose
 * methods carry fixed dispatch ids, a creatable coclass whose extern methods the runtime forwards
 * to the COM object, and a sink that turns incoming COM event calls into delegate calls. A caller
 * creates CALRAFENRecorderClass, drives recording and playback through the ICGRRecorder methods,
 * and reads back int states that line up with CALRAFENRecorderStates. Events flow the other way:
 * the component calls the sink's On* methods, and each one passes its argument to the matching
 * delegate field only when that field is set.
 */
namespace PeldaNo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The GuidAttribute gives the enum a fixed identity in COM type information. The component's
    /// methods return plain ints, so they compare to these members only after an explicit cast.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("55367771-ADB9-499E-8256-12C9B2280390")]
    public enum CALRAFENRecorderStates
    {
        
        /// <summary>
        /// The members fall into two separate ranges: 0 through 3 here, and a block starting at
        /// 65280 further down.
        /// </summary>
        stStopped = 0,
        
        stRecorded = 1,
        
        stPaused = 2,
        
        stBusy = 3,
        
        /// <summary>
        /// 65280 is 0xFF00, so the last three members are 0xFF00, 0xFF01 and 0xFF02. This keeps
        /// that block far from the 0 to 3 range above, and adding members to either block will not
        /// make the ranges overlap.
        /// </summary>
        stRecPLStopped = 65280,
        
        stRecPLPlayed = 65281,
        
        stRecPLPaused = 65282,
    }

    /// <summary>
    /// ComImport with this Guid binds the interface to the component's existing interface id. FDual
    /// with FDispatchable marks it as callable both through its vtable and through IDispatch. For
    /// vtable calls the runtime lays out slots in declaration order. Inserting, removing or
    /// reordering methods here shifts every later slot and sends calls to the wrong native method,
    /// even when the DispIds stay correct.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute(), System.Runtime.InteropServices.GuidAttribute("E2FF89E2-7742-411F-A044-B2A92DAD955E"), System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface ICGRRecorder
    {
        
        /// <summary>
        /// Each DispId must match the component's dispatch table. CALRAFENRecorderClass repeats the
        /// same ids and must be kept in step with this interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void ShowUI();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void HideUI();
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool IsVisible();
        
        /// <summary>
        /// The BStr marshaling copies FileName into a BSTR for the length of the call. The In
        /// attribute means nothing is copied back, so the caller's string is never changed by the
        /// component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        bool OpenFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        bool NewFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        bool CloseFile();
        
        /// <summary>
        /// Returns a plain int, not CALRAFENRecorderStates; cast it to compare with the enum. A
        /// value outside the enum still casts without error.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        int GetRecState();
        
        /// <summary>
        /// The marshaler turns the returned BSTR into a managed string and releases the native
        /// buffer. Callers get an ordinary string and have nothing to free themselves.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        string GetFileName();
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void RecStart();
        
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void RecStop();
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void RecPause();
        
        /// <summary>
        /// The time comes in as two separate int arguments, vtTimeHigh and vtTimeLow. Two results
        /// come back through out parameters: C# makes the caller supply variables for pdPos and
        /// plOffset, and the call writes to them through pointers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        bool GetPosFromTime([System.Runtime.InteropServices.InAttribute()] int vtTimeHigh, [System.Runtime.InteropServices.InAttribute()] int vtTimeLow, out double pdPos, out int plOffset);
        
        /// <summary>
        /// SetPlPos takes a double, the same type that GetPosFromTime writes to pdPos, so a
        /// position obtained there can be passed straight in.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void SetPlPos([System.Runtime.InteropServices.InAttribute()] double dPos);
        
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        void PlayStart();
        
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        void PlayStop();
        
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        void PlayPause();
        
        /// <summary>
        /// Returns a raw int, like GetRecState, so mapping it to enum members needs the same
        /// explicit cast.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        int GetPlayState();
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        bool IsPlayerVisible();
        
        /// <summary>
        /// Returns through out parameters the same pair of ints, with the same names, that
        /// GetPosFromTime accepts. The two values can be fed into GetPosFromTime unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        bool GetPlayTime(out int vtTimeHigh, out int vtTimeLow);
        
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        bool IsExportEnabled();
        
        /// <summary>
        /// Returns an int rather than a bool, unlike the Is* queries around it. Callers receive
        /// whatever integer the component reports and should not treat it as a two-valued flag.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        int CheckFuncDisable();
        
        /// <summary>
        /// The BSTR return is handled the same way as in GetFileName, with the marshaler copying
        /// and freeing the native string.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        string GetLocalMirrFileName();
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("75B7127D-D31D-4B3D-9098-DA0826A4730C")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("PeldaNo._ICGRRecorderEvents\0\0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class CALRAFENRecorderClass : ICGRRecorder, CALRAFENRecorder, _ICGRRecorderEvents_Event
    {
        
        /// <summary>
        /// None of the extern methods in this class has a managed body: InternalCall with
        /// MethodCodeType.Runtime tells the runtime to supply the implementation, which dispatches
        /// to the COM object behind this instance. Because the class is ComImport and FCanCreate,
        /// calling new on it asks COM to create the component by the class Guid. The
        /// ComSourceInterfaces string is a null-separated list of event interface names, ending in
        /// a double null.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void ShowUI();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void HideUI();
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool IsVisible();
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool OpenFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool NewFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool CloseFile();
        
        /// <summary>
        /// GetRecState is public virtual here and also reachable through ICGRRecorder, so a call
        /// through either reference reaches the same component method.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern int GetRecState();
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetFileName();
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void RecStart();
        
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void RecStop();
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void RecPause();
        
        /// <summary>
        /// Each parameter list must match its ICGRRecorder counterpart exactly, including the In
        /// and MarshalAs attributes. Otherwise, a call through the class reference would marshal
        /// arguments differently from a call through the interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool GetPosFromTime([System.Runtime.InteropServices.InAttribute()] int vtTimeHigh, [System.Runtime.InteropServices.InAttribute()] int vtTimeLow, out double pdPos, out int plOffset);
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void SetPlPos([System.Runtime.InteropServices.InAttribute()] double dPos);
        
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void PlayStart();
        
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void PlayStop();
        
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern void PlayPause();
        
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern int GetPlayState();
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool IsPlayerVisible();
        
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool GetPlayTime(out int vtTimeHigh, out int vtTimeLow);
        
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern bool IsExportEnabled();
        
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        public virtual extern int CheckFuncDisable();
        
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetLocalMirrFileName();
    }
    
    /// <summary>
    /// FHidden keeps the sink out of type library browsing. ClassInterfaceType.None means COM sees
    /// the sink only through _ICGRRecorderEvents, the interface whose methods it implements.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _ICGRRecorderEvents_SinkHelper : _ICGRRecorderEvents
    {
        
        /// <summary>
        /// Each delegate field pairs with one On* method below. The fields are public so that
        /// subscribing code can set or clear them directly; a null field means the matching event
        /// is ignored.
        /// </summary>
        public _ICGRRecorderEvents_OnErrorEventHandler m_OnErrorDelegate;
        
        public _ICGRRecorderEvents_OnFileOpenEventHandler m_OnFileOpenDelegate;
        
        public _ICGRRecorderEvents_OnFileNewEventHandler m_OnFileNewDelegate;
        
        public _ICGRRecorderEvents_OnFileCloseEventHandler m_OnFileCloseDelegate;
        
        public _ICGRRecorderEvents_OnStateChangedEventHandler m_OnStateChangedDelegate;
        
        public _ICGRRecorderEvents_OnPlayStateChangedEventHandler m_OnPlayStateChangedDelegate;

        public _ICGRRecorderEvents_OnPlayVisibleChangedEventHandler m_OnPlayVisibleChangedDelegate;

        /// <summary>
        /// The constructor sets this to 0, and no member of this class reads or changes it
        /// afterward. Any other value it holds is assigned through this public field.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The null check makes an event with no subscriber a no-op. Without it, the component's
        /// call would raise a NullReferenceException inside the sink.
        /// </summary>
        public void OnError(string a)
        {
            if ((this.m_OnErrorDelegate != null))
            {
                this.m_OnErrorDelegate.Invoke(a);
            }
        }
        /// <summary>
        /// OnFileOpen, OnFileNew and OnFileClose follow the same pattern with string arguments,
        /// passing the component's string to the delegate unchanged.
        /// </summary>
        public void OnFileOpen(string a)
        {
            if ((this.m_OnFileOpenDelegate != null))
            {
                this.m_OnFileOpenDelegate.Invoke(a);
            }
        }
        
        public void OnFileNew(string a)
        {
            if ((this.m_OnFileNewDelegate != null))
            {
                this.m_OnFileNewDelegate.Invoke(a);
            }
        }

        public void OnFileClose(string a)
        {
            if ((this.m_OnFileCloseDelegate != null))
            {
                this.m_OnFileCloseDelegate.Invoke(a);
            }
        }
        
        /// <summary>
        /// The int is a recording state and can be cast to CALRAFENRecorderStates.
        /// </summary>
        public void OnStateChanged(int a)
        {
            if ((this.m_OnStateChangedDelegate != null))
            {
                this.m_OnStateChangedDelegate.Invoke(a);
            }
        }
        
        /// <summary>
        /// The int is passed on as received, with no conversion to CALRAFENRecorderStates here, so
        /// handlers get the raw value and must cast it themselves.
        /// </summary>
        public void OnPlayStateChanged(int a)
        {
            if ((this.m_OnPlayStateChangedDelegate != null))
            {
                this.m_OnPlayStateChangedDelegate.Invoke(a);
            }
        }
        
        /// <summary>
        /// Follows the same pattern with an int. A value outside any enum range still reaches the
        /// handler unchanged.
        /// </summary>
        public void OnPlayVisibleChanged(int a)
        {
            if ((this.m_OnPlayVisibleChangedDelegate != null))
            {
                this.m_OnPlayVisibleChangedDelegate.Invoke(a);
            }
        }

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create a sink. Each new
        /// sink starts with no handlers and a cookie of 0.
        /// </summary>
        internal _ICGRRecorderEvents_SinkHelper()
        {
            // These assignments repeat the default values the fields already have, so removing
            // them would not change a new sink's state.
            m_dwCookie = 0;
            m_OnErrorDelegate = null;
            m_OnFileOpenDelegate = null;
            m_OnFileNewDelegate = null;
            m_OnFileCloseDelegate = null;
            m_OnStateChangedDelegate = null;
            m_OnPlayStateChangedDelegate = null;
            m_OnPlayVisibleChangedDelegate = null;
        }
    }
}
