/*
 * Exposes the player's COM events to .NET. The coclass interface joins the player interface with
 * an event interface, the class declares events the runtime implements, and
 * ICGRPlayerEvents_EventProvider does the connection-point work behind them. Each handler added
 * gets its own sink helper, advised on the ICGRPlayerEvents connection point, which is looked up
 * on the first add. Removing a handler unadvises its sink, and removing the last one releases the
 * connection point so that the next add looks it up again. Dispose unadvises whatever sinks
 * remain, and all three paths lock the provider around the shared connection point and sink list.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CALRAFENPlayerCtrl
{
  /// <summary>
  /// Coclass interface: carries ICGRPlayer's IID and, through ICGRPlayerEvents_Event, the player
  /// events. Outside this namespace write CALRAFENPlayerCtrl.CALRAFENPlayerCtrl.
  /// </summary>
  [ComImport, Guid("40FD725B-7965-49FB-AF36-A9CC8CA7C086"), CoClass(typeof(CALRAFENPlayerCtrlClass))]
  public interface CALRAFENPlayerCtrl : ICGRPlayer, ICGRPlayerEvents_Event
  {
  }

  /// <summary>
  /// Each event here pairs with a sink-helper delegate field of the same name, which the provider
  /// sets on add and compares on remove.
  /// </summary>
  [ComEventInterface(typeof(ICGRPlayerEvents), typeof(ICGRPlayerEvents_EventProvider))]
  [TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
  public interface ICGRPlayerEvents_Event
  {
    event ICGRPlayerEvents_MyEventEventHandler MyEvent;
    event ICGRPlayerEvents_OnShowEventHandler OnShow;
    event ICGRPlayerEvents_OnHideEventHandler OnHide;
    event ICGRPlayerEvents_OnFileOpenEventHandler OnFileOpen;
    event ICGRPlayerEvents_OnFileCloseEventHandler OnFileClose;
    event ICGRPlayerEvents_OnPlStatusChangedEventHandler OnPlStatusChanged;
    event ICGRPlayerEvents_OnPlPosChangedEventHandler OnPlPosChanged;
    event ICGRPlayerEvents_OnErrorEventHandler OnError;
    event ICGRPlayerEvents_OnConvertPositionChangedEventHandler OnConvertPositionChanged;
  }

  /// <summary>
  /// The events of the COM class; the runtime routes += and -= to ICGRPlayerEvents_EventProvider.
  /// </summary>
  public partial class CALRAFENPlayerCtrlClass
  {
    /// <summary>
    /// These accessors have no C# body; the method-targeted attribute marks them as supplied by the
    /// runtime, and the same holds for every event below.
    /// </summary>
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_MyEventEventHandler MyEvent;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnShowEventHandler OnShow;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnHideEventHandler OnHide;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnFileOpenEventHandler OnFileOpen;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnFileCloseEventHandler OnFileClose;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnPlStatusChangedEventHandler OnPlStatusChanged;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnPlPosChangedEventHandler OnPlPosChanged;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnErrorEventHandler OnError;
    [method: MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern event ICGRPlayerEvents_OnConvertPositionChangedEventHandler OnConvertPositionChanged;
  }

  /// <summary>
  /// Turns += and -= on the COM object into Advise and Unadvise on its ICGRPlayerEvents
  /// connection point, one ICGRPlayerEvents_SinkHelper per handler, as the other interop parts'
  /// providers do.
  /// </summary>
  internal sealed class ICGRPlayerEvents_EventProvider : ICGRPlayerEvents_Event, IDisposable
  {
    /// <summary>
    /// Held weakly so that the provider does not keep the container alive by itself; Add reads
    /// Target only when it needs to find the connection point.
    /// </summary>
    private WeakReference m_wkConnectionPointContainer;
    /// <summary>
    /// Holds one sink helper per added handler, in the order they were added. It is null exactly
    /// when m_ConnectionPoint is null, because both are set together in Add and cleared together in
    /// Remove and Dispose.
    /// </summary>
    private ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Looked up on the first Add, and released when the sink list empties or on Dispose.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// The explicit cast runs at construction, so an object that is not a connection point
    /// container fails here rather than at the first subscription.
    /// </summary>
    public ICGRPlayerEvents_EventProvider(object container)
    {
      m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)container, false);
    }

    /// <summary>
    /// Advise runs before the helper is stored, so if Advise throws, the helper never reaches the
    /// list and the list holds only sinks with valid cookies. setDelegate fills only the field for
    /// this event and leaves the helper's other delegate fields null.
    /// </summary>
    private void Add(Action<ICGRPlayerEvents_SinkHelper> setDelegate)
    {
      lock (this)
      {
        if (m_ConnectionPoint == null)
        {
          // The connection point is found by the IID of the source interface ICGRPlayerEvents.
          Guid iid = typeof(ICGRPlayerEvents).GUID;
          ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref iid, out m_ConnectionPoint);
          m_aEventSinkHelpers = new ArrayList();
        }
        ICGRPlayerEvents_SinkHelper sinkHelper = new ICGRPlayerEvents_SinkHelper();
        // The cookie is written straight into the helper, and Remove and Dispose pass it back to
        // Unadvise.
        m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
        setDelegate(sinkHelper);
        m_aEventSinkHelpers.Add(sinkHelper);
      }
    }

    // Removes the first sink whose delegate equals value; the last one releases the connection point.
    private void Remove(Func<ICGRPlayerEvents_SinkHelper, Delegate> getDelegate, Delegate value)
    {
      lock (this)
      {
        if (m_aEventSinkHelpers == null)
        {
          return;
        }
        // The list is changed inside this foreach, which works only because the method returns
        // right away, before the enumerator moves again.
        foreach (ICGRPlayerEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
        {
          // Helpers made for other events return null here and are skipped. If the same handler
          // was added twice, one remove takes out only the first of its two sinks, so a second -=
          // is needed.
          if (getDelegate(sinkHelper) != null && getDelegate(sinkHelper).Equals(value))
          {
            m_aEventSinkHelpers.Remove(sinkHelper);
            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
            // With two handlers added and one removed, Count is 1 and the point stays. Removing
            // the second drops Count to 0 and releases the point, so the next Add calls
            // FindConnectionPoint again.
            if (m_aEventSinkHelpers.Count == 0)
            {
              Marshal.ReleaseComObject(m_ConnectionPoint);
              m_ConnectionPoint = null;
              m_aEventSinkHelpers = null;
            }
            return;
          }
        }
      }
    }

    /// <summary>
    /// Each accessor passes a lambda over its own helper field, so all nine events share the single
    /// Add and Remove.
    /// </summary>
    public event ICGRPlayerEvents_MyEventEventHandler MyEvent
    {
      add { Add(s => s.m_MyEventDelegate = value); }
      remove { Remove(s => s.m_MyEventDelegate, value); }
    }

    public event ICGRPlayerEvents_OnShowEventHandler OnShow
    {
      add { Add(s => s.m_OnShowDelegate = value); }
      remove { Remove(s => s.m_OnShowDelegate, value); }
    }

    public event ICGRPlayerEvents_OnHideEventHandler OnHide
    {
      add { Add(s => s.m_OnHideDelegate = value); }
      remove { Remove(s => s.m_OnHideDelegate, value); }
    }

    public event ICGRPlayerEvents_OnFileOpenEventHandler OnFileOpen
    {
      add { Add(s => s.m_OnFileOpenDelegate = value); }
      remove { Remove(s => s.m_OnFileOpenDelegate, value); }
    }

    public event ICGRPlayerEvents_OnFileCloseEventHandler OnFileClose
    {
      add { Add(s => s.m_OnFileCloseDelegate = value); }
      remove { Remove(s => s.m_OnFileCloseDelegate, value); }
    }

    public event ICGRPlayerEvents_OnPlStatusChangedEventHandler OnPlStatusChanged
    {
      add { Add(s => s.m_OnPlStatusChangedDelegate = value); }
      remove { Remove(s => s.m_OnPlStatusChangedDelegate, value); }
    }

    public event ICGRPlayerEvents_OnPlPosChangedEventHandler OnPlPosChanged
    {
      add { Add(s => s.m_OnPlPosChangedDelegate = value); }
      remove { Remove(s => s.m_OnPlPosChangedDelegate, value); }
    }

    public event ICGRPlayerEvents_OnErrorEventHandler OnError
    {
      add { Add(s => s.m_OnErrorDelegate = value); }
      remove { Remove(s => s.m_OnErrorDelegate, value); }
    }

    public event ICGRPlayerEvents_OnConvertPositionChangedEventHandler OnConvertPositionChanged
    {
      add { Add(s => s.m_OnConvertPositionChangedDelegate = value); }
      remove { Remove(s => s.m_OnConvertPositionChangedDelegate, value); }
    }

    /// <summary>
    /// A second call, or a call before any Add, finds m_ConnectionPoint null and does nothing.
    /// Handlers can still be added afterwards, because the next Add looks up the connection point
    /// afresh.
    /// </summary>
    public void Dispose()
    {
      lock (this)
      {
        if (m_ConnectionPoint != null)
        {
          foreach (ICGRPlayerEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
          {
            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
          }
          Marshal.ReleaseComObject(m_ConnectionPoint);
          m_ConnectionPoint = null;
          m_aEventSinkHelpers = null;
        }
      }
    }
  }
}
