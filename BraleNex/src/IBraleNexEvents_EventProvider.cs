/*
 * Bridges .NET event subscriptions to a COM connection point, so COM events reach managed
 * handlers. Each added handler gets its own sink object, registered on the connection point with
 * Advise, and the cookie returned is kept so that removing the handler can Unadvise that sink. The
 * connection point is found by interface ID on the first add, from a container held only through a
 * weak reference. It is released once the last sink is removed, and the next add looks it up
 * again. Every add and remove method shares the sink list and connection point under a lock on the
 * instance.
 */
#pragma warning disable 1591

namespace BraleNex
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    
    internal sealed partial class IBraleNexEvents_EventProvider : IBraleNexEvents_Event, System.IDisposable {

        // WeakReference to the ConnectionPointContainer
        private System.WeakReference m_wkConnectionPointContainer;

        // Store a list of EventSinkHelper
        private System.Collections.ArrayList m_aEventSinkHelpers;

        // The IConnectionPoint Interface this instance connects to
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        // IID based wrapper around FindConnectionPoint
        private void Init() {
            // Looks up the connection point for the event interface with this IID, then starts an
            // empty sink list; the add methods call this whenever the connection point is null.
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            System.Guid IID = new System.Guid("9d306576-475c-4f02-b9a8-b34e84e91107");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref IID, out pCP);
            m_ConnectionPoint = pCP;
            // Prepare the list of EventSinks
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_OnMediaFormatClose(IBraleNexEvents_OnMediaFormatCloseEventHandler handler) {
            IBraleNexEvents_SinkHelper sinkHelper;
            int cookie = 0;

            // Holding the lock keeps lazy setup, Advise and the list append together, so
            // concurrent adds cannot both run Init or interleave list changes.
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    this.Init();
                }
                sinkHelper = new IBraleNexEvents_SinkHelper();
                // Advise hands back a cookie identifying this sink, and the cookie is the only way
                // to unregister it later.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                // Only this event's delegate is set on the sink, so the helper answers to one
                // handler of one event.
                sinkHelper.m_OnMediaFormatCloseDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes only the first sink whose delegate equals the handler, so a handler added twice
        /// needs two removes. An unknown handler, or an empty or released list, leaves everything
        /// unchanged.
        /// </summary>
        public void remove_OnMediaFormatClose(IBraleNexEvents_OnMediaFormatCloseEventHandler handler) {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < count); index = (index + 1))
                    {
                        IBraleNexEvents_SinkHelper sinkHelper = ((IBraleNexEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if ((((sinkHelper.m_OnMediaFormatCloseDelegate != null) && sinkHelper.m_OnMediaFormatCloseDelegate.Equals(handler)) == true))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // count was read before RemoveAt, so 1 here means the list is now
                            // empty. Example: one handler added, count is 1, and after removal the
                            // connection point is released and both fields reset to null.
                            if ((count == 1))
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as add_OnMediaFormatClose, but the sink carries the position-changed delegate.
        /// </summary>
        public void add_OnConvertPositionChanged(IBraleNexEvents_OnConvertPositionChangedEventHandler handler) {
            IBraleNexEvents_SinkHelper sinkHelper;
            int cookie = 0;

            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    this.Init();
                }
                sinkHelper = new IBraleNexEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnConvertPositionChangedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same matching and teardown as remove_OnMediaFormatClose, keyed on the position-changed
        /// delegate.
        /// </summary>
        public void remove_OnConvertPositionChanged(IBraleNexEvents_OnConvertPositionChangedEventHandler handler) {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int count = m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < count); index = (index + 1))
                    {
                        IBraleNexEvents_SinkHelper sinkHelper = ((IBraleNexEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if ((((sinkHelper.m_OnConvertPositionChangedDelegate != null) && sinkHelper.m_OnConvertPositionChangedDelegate.Equals(handler)) == true))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((count == 1))
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        // Constructor - takes an IConnectionPointContainer pointer
        public IBraleNexEvents_EventProvider(object pCPC) {
            // The weak reference does not keep the COM container alive, and the cast fails at once
            // if the argument is not an IConnectionPointContainer.
            this.m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(pCPC)), false);
        }

        public void Dispose() {
            // Runs the finalization logic directly, then stops the garbage collector from running
            // it a second time.
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}

#pragma warning restore 1591
