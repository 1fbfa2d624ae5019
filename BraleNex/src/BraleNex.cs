#pragma warning disable 1591

namespace BraleNex
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Coclass interface: carries IBraleNex's IID; `new BraleNex.BraleNex()` creates a BraleNexClass.
    /// </summary>
    [ComImport()]
    [Guid("1364F077-F046-4C18-AB9C-CEC09A24523A")]
    [CoClass(typeof(BraleNexClass))]
    public interface BraleNex : IBraleNex, IBraleNexEvents_Event
    {
    }

    /// <summary>
    /// No event members: the provider is written with add_/remove_ methods, which cannot implement
    /// a C# event, and nothing subscribes to the converter's events.
    /// </summary>
    [ComEventInterface(typeof(IBraleNexEvents), typeof(IBraleNexEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface IBraleNexEvents_Event
    {
    }

    public partial interface IBraleNex
    {
        /// <summary>
        /// Read by ASFWriter.IsExportEnabled. Its DispId is one of the gaps 6, 12 and 13; which one
        /// is not known here, 6 is assumed.
        /// </summary>
        [DispId(6)]
        bool IsExportEnabled { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(6)] get; }
    }

    public partial class BraleNexClass
    {
        [DispId(6)]
        public virtual extern bool IsExportEnabled { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(6)] get; }
    }

#pragma warning disable 0465 // Dispose calls this by name; it is not the GC finalizer.
    internal sealed partial class IBraleNexEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                try
                {
                    if (m_ConnectionPoint != null)
                    {
                        foreach (IBraleNexEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                        {
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(m_ConnectionPoint);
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
#pragma warning restore 1591
