using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WelroRex
{
    /// <summary>
    /// The in-document play control's default interface: its label and its time stamp, a Windows
    /// FILETIME (100 ns ticks since 1601 UTC), both given by the add-in to a new control. The
    /// control's real IID and DispIds are not in this repository: the Guid below is a placeholder,
    /// and no DispIds are given.
    /// </summary>
    [ComImport]
    [Guid("4A74238C-D8C8-459B-A483-11EBC6A63C72")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IHCPlayControl
    {
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        ulong Time { get; set; }
    }

    /// <summary>
    /// Coclass interface of the control Word holds as an inline shape. It carries IHCPlayControl's
    /// IID, which RtfObjData asks OleLoad for. It declares IHCPlayControl's members itself rather
    /// than inheriting them: Mono's COM interop does not reach the members that a ComImport
    /// interface inherits (a call to one crashes the runtime), while a cast to IHCPlayControl asks
    /// the object for that interface.
    /// </summary>
    [ComImport]
    [Guid("4A74238C-D8C8-459B-A483-11EBC6A63C72")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(CALRAFENPlayCtrlClass))]
    public interface CALRAFENPlayCtrl : _IHCPlayControlEvents_Event
    {
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        ulong Time { get; set; }
    }

    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("WelroRex._IHCPlayControlEvents\0\0")]
    [Guid("A0418111-CD85-4969-8385-297EC9EBB3A8")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ComImport]
    public class CALRAFENPlayCtrlClass : IHCPlayControl, CALRAFENPlayCtrl, _IHCPlayControlEvents_Event
    {
        public virtual extern string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: MarshalAs(UnmanagedType.BStr)] set; }

        public virtual extern ulong Time { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern event _IHCPlayControlEvents_OnNotifyEventHandler OnNotify;
    }

    /// <summary>
    /// The control's notifications: the add-in learns of a click (ncClick) through OnNotify.
    /// </summary>
    [ComEventInterface(typeof(_IHCPlayControlEvents), typeof(_IHCPlayControlEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IHCPlayControlEvents_Event
    {
        event _IHCPlayControlEvents_OnNotifyEventHandler OnNotify;
    }

    /// <summary>
    /// Where a marker's time lies against the recording, as the player's GetPosFromTime reports it
    /// in plOffset; 0 means inside the recording. The player's own numbers are not in this
    /// repository; a player stand-in returns these.
    /// </summary>
    public enum CalrafenMarkerOverlay
    {
        MarkerBefore = 1,
        MarkerAfter = 2
    }

    internal sealed partial class _IHCPlayControlEvents_EventProvider
    {
        /// <summary>
        /// The event of _IHCPlayControlEvents_Event, on the provider's add_/remove_ methods.
        /// </summary>
        event _IHCPlayControlEvents_OnNotifyEventHandler _IHCPlayControlEvents_Event.OnNotify
        {
            add { add_OnNotify(value); }
            remove { remove_OnNotify(value); }
        }

        /// <summary>
        /// The Finalize that Dispose invokes: unadvises every sink and releases the connection point.
        /// </summary>
        ~_IHCPlayControlEvents_EventProvider()
        {
            lock (this)
            {
                try
                {
                    if (this.m_ConnectionPoint != null)
                    {
                        foreach (_IHCPlayControlEvents_SinkHelper helper in this.m_aEventSinkHelpers)
                        {
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
