using System;
using System.Runtime.InteropServices;

namespace WelroRex
{
    /// <summary>
    /// Coclass interface: carries IHCPlayConnector's IID; `new HCPlayConnector()` creates an
    /// HCPlayConnectorClass.
    /// </summary>
    [ComImport]
    [Guid("C9877C2E-0EE8-47D6-B85B-94187B4E89AE")]
    [CoClass(typeof(HCPlayConnectorClass))]
    public interface HCPlayConnector : IHCPlayConnector, _IHCPlayConnectorEvents_Event
    {
    }

    /// <summary>
    /// No event members: the provider is written with add_/remove_ methods, which cannot implement
    /// a C# event, and nothing subscribes to the connector's events.
    /// </summary>
    [ComEventInterface(typeof(_IHCPlayConnectorEvents), typeof(_IHCPlayConnectorEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IHCPlayConnectorEvents_Event
    {
    }

    internal sealed partial class _IHCPlayConnectorEvents_EventProvider
    {
        /// <summary>
        /// The Finalize that Dispose invokes: unadvises every sink and releases the connection point.
        /// </summary>
        ~_IHCPlayConnectorEvents_EventProvider()
        {
            lock (this)
            {
                try
                {
                    if (this.m_ConnectionPoint != null)
                    {
                        foreach (_IHCPlayConnectorEvents_SinkHelper helper in this.m_aEventSinkHelpers)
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
