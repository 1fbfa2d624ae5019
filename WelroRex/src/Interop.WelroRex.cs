/*
 * Declares the COM interop surface for a connector object and the controls it manages.
 * HCPlayConnectorClass is a creatable wrapper, and its ConnectControl and DisconnectControl calls
 * go straight to the COM object. Two IDispatch event interfaces describe the callbacks that come
 * back. Each sink helper implements one of those interfaces and forwards every callback to a
 * delegate stored in its public fields, ignoring the callback when no delegate is stored.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace WelroRex
{
    /// <summary>
    /// The source interface name ends in two null characters because ComSourceInterfaces takes a
    /// null-separated list of interface names.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("WelroRex._IHCPlayConnectorEvents\0\0")]
    [Guid("AD9270F2-D646-4290-A7AE-09077CDBE140")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    public class HCPlayConnectorClass : IHCPlayConnector, HCPlayConnector, _IHCPlayConnectorEvents_Event
    {
        /// <summary>
        /// InternalCall with extern means the runtime supplies the body and sends the call to the
        /// underlying COM object, with DispId 1 matching ConnectControl on IHCPlayConnector.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void ConnectControl([In][MarshalAs(UnmanagedType.IUnknown)] object pControl);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void DisconnectControl([In][MarshalAs(UnmanagedType.IUnknown)] object pControl);
    }

    /// <summary>
    /// ComVisible(false) keeps this managed-only handler type out of anything exported to COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IHCPlayConnectorEvents_OnControlCreatedEventHandler([In][MarshalAs(UnmanagedType.IUnknown)] object pControl);

    [ComVisible(false)]
    public delegate void _IHCPlayConnectorEvents_OnControlDeletedEventHandler([In][MarshalAs(UnmanagedType.IUnknown)] object pControl);

    /// <summary>
    /// Callers reach this dispatch-only interface through IDispatch.Invoke, so DispId 1 or 2
    /// decides which method runs, not the order of declaration.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("2CC8D6FB-036A-4998-81B9-3C1E2A258153")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _IHCPlayConnectorEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnControlCreated([MarshalAs(UnmanagedType.IUnknown)][In] object pControl);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void OnControlDeleted([In][MarshalAs(UnmanagedType.IUnknown)] object pControl);
    }

    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IHCPlayConnectorEvents_SinkHelper : _IHCPlayConnectorEvents
    {
        /// <summary>
        /// Starts at zero, and nothing in this file assigns it.
        /// </summary>
        public int m_dwCookie;

        public _IHCPlayConnectorEvents_OnControlCreatedEventHandler m_OnControlCreatedDelegate;

        public _IHCPlayConnectorEvents_OnControlDeletedEventHandler m_OnControlDeletedDelegate;

        /// <summary>
        /// Internal, so only code in this assembly can create a sink.
        /// </summary>
        internal _IHCPlayConnectorEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnControlCreatedDelegate = null;
            this.m_OnControlDeletedDelegate = null;
        }

        /// <summary>
        /// The null-conditional call drops the event when no handler has been stored.
        /// </summary>
        public void OnControlCreated([In][MarshalAs(UnmanagedType.IUnknown)] object pControl)
        {
            this.m_OnControlCreatedDelegate?.Invoke(pControl);
        }

        public void OnControlDeleted([In][MarshalAs(UnmanagedType.IUnknown)] object pControl)
        {
            this.m_OnControlDeletedDelegate?.Invoke(pControl);
        }
    }

    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IHCPlayControlEvents_SinkHelper : _IHCPlayControlEvents
    {
        /// <summary>
        /// Starts at zero, and nothing in this file assigns it.
        /// </summary>
        public int m_dwCookie;

        public _IHCPlayControlEvents_OnNotifyEventHandler m_OnNotifyDelegate;

        internal _IHCPlayControlEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnNotifyDelegate = null;
        }

        /// <summary>
        /// pParam travels in both directions, so a handler can write a value back to the COM
        /// caller, and it defaults to 0 when the caller omits it.
        /// </summary>
        public void OnNotify([MarshalAs(UnmanagedType.IUnknown)][In] object pControl, [ComAliasName("WelroRex.HCPlayControlNotifyCode")] HCPlayControlNotifyCode Code, [In][Out][DefaultParameterValue(0)][Optional] ref int pParam)
        {
            this.m_OnNotifyDelegate?.Invoke(pControl, Code, ref pParam);
        }
    }

    /// <summary>
    /// Members after ncClick count up from 1, so ncDelete is 2 and ncIsProtected is 8.
    /// </summary>
    [Guid("A2FE55D3-D8BD-4155-B16C-78CF3ADC3FFD")]
    public enum HCPlayControlNotifyCode
    {
        ncClick = 1,
        ncDelete,
        ncCut,
        ncCopy,
        ncImportTime,
        ncLeave,
        ncIsPlayTimePresent,
        ncIsProtected
    }

    /// <summary>
    /// Uses the same numbers as HCPlayControlNotifyCode, so a cast between the two keeps each
    /// value.
    /// </summary>
    public enum tagHCPlayControlNotifyCode
    {
        ncClick = 1,
        ncDelete,
        ncCut,
        ncCopy,
        ncImportTime,
        ncLeave,
        ncIsPlayTimePresent,
        ncIsProtected
    }

    /// <summary>
    /// FDual allows calls both through the vtable and through IDispatch, and FNonExtensible means
    /// no members are added at run time.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [Guid("C9877C2E-0EE8-47D6-B85B-94187B4E89AE")]
    [ComImport]
    public interface IHCPlayConnector
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ConnectControl([MarshalAs(UnmanagedType.IUnknown)][In] object pControl);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DisconnectControl([MarshalAs(UnmanagedType.IUnknown)][In] object pControl);
    }

    /// <summary>
    /// Mirrors OnNotify exactly, so the sink helper can pass every argument through unchanged,
    /// including pParam by reference.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IHCPlayControlEvents_OnNotifyEventHandler([MarshalAs(UnmanagedType.IUnknown)][In] object pControl, [ComAliasName("WelroRex.HCPlayControlNotifyCode")] HCPlayControlNotifyCode Code, [In][Out][DefaultParameterValue(0)][Optional] ref int pParam);

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("F55BC299-49AC-47AD-BE9D-F455E17A2445")]
    [ComImport]
    public interface _IHCPlayControlEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnNotify([In][MarshalAs(UnmanagedType.IUnknown)] object pControl, [ComAliasName("WelroRex.HCPlayControlNotifyCode")] HCPlayControlNotifyCode Code, [Optional][In][Out][DefaultParameterValue(0)] ref int pParam);
    }
}
