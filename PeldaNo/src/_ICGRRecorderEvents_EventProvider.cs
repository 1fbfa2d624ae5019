/*
 * Exposes seven .NET events backed by a COM object's connection point. The constructor only keeps
 * the container in a weak reference, and Init looks up the connection point on the first
 * subscribe. Each handler added to any event gets its own sink helper, which is advised on that
 * connection point and keeps the returned cookie next to the delegate. Every accessor locks on the
 * instance and works on one shared helper list and one connection point, so the list count covers
 * all events together. When the last helper is removed, the connection point is released and both
 * fields are reset, so a later add looks it up again.
 */
namespace PeldaNo {
    using System = global::System;
    
    
    /// <summary>
    /// _ICGRRecorderEvents_EventProvider
    /// </summary>
    internal sealed partial class _ICGRRecorderEvents_EventProvider : global::PeldaNo._ICGRRecorderEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Read only by Init to reach the container's FindConnectionPoint. Being weak, it lets the
        /// container be collected while this provider still exists.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per successful add across all seven events, each with its cookie
        /// and the delegate field of the event it was added for. It is null before the first add
        /// and again after the last remove, which is why remove checks it first.
        /// </summary>
        private global::System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Every sink is advised on this connection point. A null value tells an add accessor to
        /// call Init first, and remove sets it back to null once the last sink is gone.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Called only from the add accessors while they hold the instance lock and find no
        /// connection point, so the lookup and the new list are never set up by two threads at
        /// once.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
            // These 16 bytes build the identifier of the events interface whose connection point
            // the container is asked for. Every event here is served through that single
            // connection point.
            System.Guid eventsInterfaceId = new System.Guid(new byte[] {
                        249,
                        205,
                        182,
                        120,
                        242,
                        33,
                        18,
                        74,
                        160,
                        115,
                        181,
                        249,
                        200,
                        31,
                        181,
                        160});
            // The weak reference does not keep the container alive. Once the container is
            // collected, Target is null, the cast yields null and the call below throws a
            // NullReferenceException. Init is reached only while m_ConnectionPoint is null, that
            // is on the first subscribe or after every handler has been removed.
            // If the container has no connection point for the identifier, this throws and
            // m_ConnectionPoint stays null, so the subscribe fails without tracking a sink.
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref eventsInterfaceId, out pConnectionPoint);
            // Both fields are assigned only after the lookup returns, so a failed lookup leaves
            // them null and the next add attempts the whole lookup again.
            m_ConnectionPoint = pConnectionPoint;
            // A fresh list is created on each Init, which runs only after the previous list was
            // dropped together with the connection point.
            m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }
        
        /// <summary>
        /// The add accessor subscribes one handler through a new COM advise, and the remove
        /// accessor undoes one such subscription, releasing the connection point when it was the
        /// last one.
        /// </summary>
        public event _ICGRRecorderEvents_OnErrorEventHandler OnError {
            add {
                _ICGRRecorderEvents_SinkHelper sinkHelper;
                int cookie;
                bool fSyncObjTaken = false;
                try {
                    // The ref flag turns true only once the lock is actually held, so the finally
                    // block exits only a lock that was taken. All fourteen accessors lock this
                    // same object.
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_ConnectionPoint == null)) {
                        Init();
                    }
                    // A new helper per handler means adding the same delegate twice yields two
                    // helpers and two cookies, and it takes two removes to drop both.
                    sinkHelper = new _ICGRRecorderEvents_SinkHelper();
                    cookie = 0;
                    // If Advise throws, the helper is never stored in the list, so no remove can
                    // later find or unadvise it, and the exception reaches the caller.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    // The cookie is what remove passes to Unadvise to end exactly this
                    // subscription.
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnErrorDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
            remove {
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    // With no list, nothing is subscribed on any event, so removing any handler
                    // does nothing and makes no COM call.
                    if ((m_aEventSinkHelpers != null)) {
                        // The count is read once, before the loop, and includes the helpers of
                        // every event, not only OnError. Reading it once is sound because the loop
                        // stops right after the single RemoveAt.
                        int nTotalEventSinks = m_aEventSinkHelpers.Count;
                        int nEventSink = 0;
                        while ((nEventSink < nTotalEventSinks)) {
                            _ICGRRecorderEvents_SinkHelper sinkHelper = ((_ICGRRecorderEvents_SinkHelper)(m_aEventSinkHelpers[nEventSink]));
                            // Helpers added for other events have a null OnError delegate and are
                            // skipped. A null value never matches, since Equals(null) is false.
                            // Only the first equal entry is removed.
                            if (((sinkHelper.m_OnErrorDelegate != null) 
                                        && sinkHelper.m_OnErrorDelegate.Equals(value))) {
                                // The entry leaves the list before Unadvise, so if Unadvise
                                // throws, the helper is already forgotten here.
                                m_aEventSinkHelpers.RemoveAt(nEventSink);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // For example, with one OnError and one OnFileOpen helper, the
                                // count is 2, so removing the OnError handler stops here and keeps
                                // the connection point. A later OnFileOpen removal then sees a
                                // count of 1 and releases it.
                                if ((nTotalEventSinks > 1)) {
                                    break;
                                }
                                // When the removed helper was the only one left, the runtime
                                // callable wrapper's reference is released, and both fields are
                                // cleared so the next add runs Init again.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            // No match at this index, so move to the next. If the loop ends
                            // without a match, nothing changes.
                            nEventSink = (nEventSink + 1);
                        }
                    }
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// This works the same way as OnError, but it stores and matches the delegate in the
        /// helper's OnFileOpen field.
        /// </summary>
        public event _ICGRRecorderEvents_OnFileOpenEventHandler OnFileOpen {
            add {
                _ICGRRecorderEvents_SinkHelper sinkHelper;
                int cookie;
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_ConnectionPoint == null)) {
                        // This lookup happens only when no connection point is held, whichever
                        // event is subscribed first.
                        Init();
                    }
                    sinkHelper = new _ICGRRecorderEvents_SinkHelper();
                    cookie = 0;
                    // The advise comes before the delegate is stored and before the list grows, so
                    // a throwing Advise leaves the list unchanged.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnFileOpenDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
            remove {
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_aEventSinkHelpers != null)) {
                        // Helpers of all seven events are counted here, so removing the last
                        // OnFileOpen handler keeps the connection point while any other event
                        // still has a handler.
                        int nTotalEventSinks = m_aEventSinkHelpers.Count;
                        int nEventSink = 0;
                        while ((nEventSink < nTotalEventSinks)) {
                            _ICGRRecorderEvents_SinkHelper sinkHelper = ((_ICGRRecorderEvents_SinkHelper)(m_aEventSinkHelpers[nEventSink]));
                            if (((sinkHelper.m_OnFileOpenDelegate != null) 
                                        && sinkHelper.m_OnFileOpenDelegate.Equals(value))) {
                                m_aEventSinkHelpers.RemoveAt(nEventSink);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Other helpers remain, so the connection point stays held for
                                // them.
                                if ((nTotalEventSinks > 1)) {
                                    break;
                                }
                                // This was the final helper of any event, so the connection point
                                // is given up.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            nEventSink = (nEventSink + 1);
                        }
                    }
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// This works like the other events, but it uses the helper's OnFileNew field to record and
        /// find the handler.
        /// </summary>
        public event _ICGRRecorderEvents_OnFileNewEventHandler OnFileNew {
            add {
                _ICGRRecorderEvents_SinkHelper sinkHelper;
                int cookie;
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_ConnectionPoint == null)) {
                        Init();
                    }
                    sinkHelper = new _ICGRRecorderEvents_SinkHelper();
                    cookie = 0;
                    // Each handler is advised separately, and each one gets its own cookie from
                    // the connection point.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnFileNewDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
            remove {
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_aEventSinkHelpers != null)) {
                        int nTotalEventSinks = m_aEventSinkHelpers.Count;
                        int nEventSink = 0;
                        while ((nEventSink < nTotalEventSinks)) {
                            _ICGRRecorderEvents_SinkHelper sinkHelper = ((_ICGRRecorderEvents_SinkHelper)(m_aEventSinkHelpers[nEventSink]));
                            // Only the first helper whose OnFileNew delegate equals the value is
                            // removed, so a handler added twice needs two removes.
                            if (((sinkHelper.m_OnFileNewDelegate != null) 
                                        && sinkHelper.m_OnFileNewDelegate.Equals(value))) {
                                m_aEventSinkHelpers.RemoveAt(nEventSink);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // If more than one helper was present before the removal, the list
                                // and connection point stay in place.
                                if ((nTotalEventSinks > 1)) {
                                    break;
                                }
                                // When nothing is left subscribed, the connection point is
                                // released and the shared state is cleared.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            nEventSink = (nEventSink + 1);
                        }
                    }
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// This works like the other events, with the handler kept in the helper's OnFileClose
        /// field.
        /// </summary>
        public event _ICGRRecorderEvents_OnFileCloseEventHandler OnFileClose {
            add {
                _ICGRRecorderEvents_SinkHelper sinkHelper;
                int cookie;
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_ConnectionPoint == null)) {
                        Init();
                    }
                    sinkHelper = new _ICGRRecorderEvents_SinkHelper();
                    cookie = 0;
                    // A failure here leaves no tracked helper, because the list is updated only
                    // after Advise succeeds.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnFileCloseDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
            remove {
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_aEventSinkHelpers != null)) {
                        int nTotalEventSinks = m_aEventSinkHelpers.Count;
                        int nEventSink = 0;
                        while ((nEventSink < nTotalEventSinks)) {
                            _ICGRRecorderEvents_SinkHelper sinkHelper = ((_ICGRRecorderEvents_SinkHelper)(m_aEventSinkHelpers[nEventSink]));
                            // Helpers created for the other six events leave this field null and
                            // are skipped.
                            if (((sinkHelper.m_OnFileCloseDelegate != null) 
                                        && sinkHelper.m_OnFileCloseDelegate.Equals(value))) {
                                m_aEventSinkHelpers.RemoveAt(nEventSink);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // A count above one means some helper is still advised, so nothing
                                // else is released.
                                if ((nTotalEventSinks > 1)) {
                                    break;
                                }
                                // This was the only helper, so the release happens and a later add
                                // starts over through Init.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            nEventSink = (nEventSink + 1);
                        }
                    }
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// This works like the other events, with the handler kept in the helper's OnStateChanged
        /// field.
        /// </summary>
        public event _ICGRRecorderEvents_OnStateChangedEventHandler OnStateChanged {
            add {
                _ICGRRecorderEvents_SinkHelper sinkHelper;
                int cookie;
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_ConnectionPoint == null)) {
                        Init();
                    }
                    sinkHelper = new _ICGRRecorderEvents_SinkHelper();
                    cookie = 0;
                    // The cookie returned here is stored before the helper is added to the list.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnStateChangedDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
            remove {
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_aEventSinkHelpers != null)) {
                        int nTotalEventSinks = m_aEventSinkHelpers.Count;
                        int nEventSink = 0;
                        while ((nEventSink < nTotalEventSinks)) {
                            _ICGRRecorderEvents_SinkHelper sinkHelper = ((_ICGRRecorderEvents_SinkHelper)(m_aEventSinkHelpers[nEventSink]));
                            // A remove matches by delegate equality, so a handler other than one
                            // added earlier never matches and the call changes nothing.
                            if (((sinkHelper.m_OnStateChangedDelegate != null) 
                                        && sinkHelper.m_OnStateChangedDelegate.Equals(value))) {
                                m_aEventSinkHelpers.RemoveAt(nEventSink);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // A count above one means other subscriptions, on any event, still
                                // need the connection point.
                                if ((nTotalEventSinks > 1)) {
                                    break;
                                }
                                // Only reached when the removed helper was the last one in the
                                // list.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            nEventSink = (nEventSink + 1);
                        }
                    }
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// This works like the other events, with the handler kept in the helper's
        /// OnPlayStateChanged field.
        /// </summary>
        public event _ICGRRecorderEvents_OnPlayStateChangedEventHandler OnPlayStateChanged {
            add {
                _ICGRRecorderEvents_SinkHelper sinkHelper;
                int cookie;
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_ConnectionPoint == null)) {
                        Init();
                    }
                    sinkHelper = new _ICGRRecorderEvents_SinkHelper();
                    cookie = 0;
                    // Each add makes a separate COM advise, even when the same delegate was added
                    // before.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnPlayStateChangedDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
            remove {
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_aEventSinkHelpers != null)) {
                        int nTotalEventSinks = m_aEventSinkHelpers.Count;
                        int nEventSink = 0;
                        while ((nEventSink < nTotalEventSinks)) {
                            _ICGRRecorderEvents_SinkHelper sinkHelper = ((_ICGRRecorderEvents_SinkHelper)(m_aEventSinkHelpers[nEventSink]));
                            // Only the first equal helper is removed, and the loop then stops.
                            if (((sinkHelper.m_OnPlayStateChangedDelegate != null) 
                                        && sinkHelper.m_OnPlayStateChangedDelegate.Equals(value))) {
                                m_aEventSinkHelpers.RemoveAt(nEventSink);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // A count above one means other helpers remain advised, so the
                                // release is skipped.
                                if ((nTotalEventSinks > 1)) {
                                    break;
                                }
                                // This was the last helper, so the shared connection point and
                                // list are dropped.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            nEventSink = (nEventSink + 1);
                        }
                    }
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// This works like the other events, with the handler kept in the helper's
        /// OnPlayVisibleChanged field.
        /// </summary>
        public event _ICGRRecorderEvents_OnPlayVisibleChangedEventHandler OnPlayVisibleChanged {
            add {
                _ICGRRecorderEvents_SinkHelper sinkHelper;
                int cookie;
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_ConnectionPoint == null)) {
                        Init();
                    }
                    sinkHelper = new _ICGRRecorderEvents_SinkHelper();
                    cookie = 0;
                    // If this throws, the exception reaches the subscriber and no helper is
                    // tracked.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnPlayVisibleChangedDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
            remove {
                bool fSyncObjTaken = false;
                try {
                    System.Threading.Monitor.Enter(this, ref fSyncObjTaken);
                    if ((m_aEventSinkHelpers != null)) {
                        int nTotalEventSinks = m_aEventSinkHelpers.Count;
                        int nEventSink = 0;
                        while ((nEventSink < nTotalEventSinks)) {
                            _ICGRRecorderEvents_SinkHelper sinkHelper = ((_ICGRRecorderEvents_SinkHelper)(m_aEventSinkHelpers[nEventSink]));
                            // Helpers of other events have this field null and are passed over.
                            if (((sinkHelper.m_OnPlayVisibleChangedDelegate != null) 
                                        && sinkHelper.m_OnPlayVisibleChangedDelegate.Equals(value))) {
                                m_aEventSinkHelpers.RemoveAt(nEventSink);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Other helpers are still advised, so only this one subscription
                                // ended.
                                if ((nTotalEventSinks > 1)) {
                                    break;
                                }
                                // This was the final helper, so the connection point is released
                                // and the next add runs Init again.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            nEventSink = (nEventSink + 1);
                        }
                    }
                }
                finally {
                    if (fSyncObjTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException for an object that is not an
        /// IConnectionPointContainer, while null passes and only fails later, when Init
        /// dereferences the target. The false argument makes the weak reference stop tracking the
        /// object once it is finalized. No COM call happens until the first add.
        /// </summary>
        public _ICGRRecorderEvents_EventProvider(object container) {
            m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container)), false);
        }

        /// <summary>
        /// This runs Finalize directly and then asks the runtime not to call the finalizer for this
        /// object later.
        /// </summary>
        public void Dispose() {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
