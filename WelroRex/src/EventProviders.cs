/*
 * Connects .NET event handlers to the events of a COM object through the COM connection-point
 * protocol. Each provider class wraps an object that must implement IConnectionPointContainer and
 * looks up its connection point lazily, on the first handler added. Each added handler gets its
 * own sink helper, which is registered with Advise; the cookie that comes back is stored so that
 * removing the handler can Unadvise it. Every add and remove locks on the provider instance. When
 * the last helper is removed, the connection point is released and the provider goes back to its
 * starting state.
 */
namespace WelroRex
{
  using System;
  using System;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.ComTypes;


  // Source interface _IHCPlayConnectorEvents implementation.

  internal sealed partial class _IHCPlayConnectorEvents_EventProvider : _IHCPlayConnectorEvents_Event, IDisposable
  {
    // Fields

    private IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// Holds one sink helper per added handler, for both events together. It is null before the
    /// first add and again after the last removal.
    /// </summary>
    private System.Collections.ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// A null value means the provider is not initialised, and the add methods use this to decide
    /// whether to call Init.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;

    // Methods

    private void Init()
    {
      IConnectionPoint pCP = null;
      // The GUID names the outgoing event interface whose connection point is requested from the
      // container.
      Guid _uuid = new Guid(new byte[] { 251, 214, 200, 0x2c, 0x6a, 3, 0x98, 0x49, 0x81, 0xb9, 60, 30, 0x2a, 0x25, 0x81, 0x53 });
      this.m_ConnectionPointContainer.FindConnectionPoint(ref _uuid, out pCP);
      this.m_ConnectionPoint = pCP;
      // The list is created together with the connection point, so both fields become non-null at
      // the same time.
      this.m_aEventSinkHelpers = new System.Collections.ArrayList();
    }

    public void add_OnControlCreated(_IHCPlayConnectorEvents_OnControlCreatedEventHandler RHS)
    {
      // Locking on the instance makes the check-then-Init, the Advise and the list update act as
      // one step against a concurrent add or remove.
      System.Threading.Monitor.Enter(this);
      try
      {
        if (this.m_ConnectionPoint == null)
        {
          this.Init();
        }
        _IHCPlayConnectorEvents_SinkHelper item = new _IHCPlayConnectorEvents_SinkHelper();
        int pdwCookie = 0;
        // Advise registers the helper as a sink on the COM source. The cookie it returns is the
        // only handle for detaching the helper later, so it is kept on the helper.
        this.m_ConnectionPoint.Advise(item, out pdwCookie);
        item.m_dwCookie = pdwCookie;
        item.m_OnControlCreatedDelegate = RHS;
        // The helper joins the list only after Advise has returned and the cookie has been stored.
        this.m_aEventSinkHelpers.Add(item);
      }
      finally
      {
        System.Threading.Monitor.Exit(this);
      }
    }

    public void remove_OnControlCreated(_IHCPlayConnectorEvents_OnControlCreatedEventHandler RHS)
    {
      System.Threading.Monitor.Enter(this);
      try
      {
        if (this.m_aEventSinkHelpers != null)
        {
          int count = this.m_aEventSinkHelpers.Count;
          for (int i = 0; i < count; i++)
          {
            _IHCPlayConnectorEvents_SinkHelper helper = (_IHCPlayConnectorEvents_SinkHelper)this.m_aEventSinkHelpers[i];
            // Only the first helper whose delegate equals the argument is removed. If nothing
            // matches, both fields stay unchanged.
            if ((helper.m_OnControlCreatedDelegate != null) && helper.m_OnControlCreatedDelegate.Equals(RHS))
            {
              this.m_aEventSinkHelpers.RemoveAt(i);
              this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
              // count is the list size from before RemoveAt, so count <= 1 means the list is now
              // empty. For example, with one OnControlCreated handler, count is 1, the point is
              // released and both fields are set to null. The next add then calls Init again.
              // Because both events share the list, release only happens once handlers of both
              // kinds are gone.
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
        System.Threading.Monitor.Exit(this);
      }
    }

    public void add_OnControlDeleted(_IHCPlayConnectorEvents_OnControlDeletedEventHandler RHS)
    {
      System.Threading.Monitor.Enter(this);
      try
      {
        if (this.m_ConnectionPoint == null)
        {
          this.Init();
        }
        _IHCPlayConnectorEvents_SinkHelper item = new _IHCPlayConnectorEvents_SinkHelper();
        int pdwCookie = 0;
        this.m_ConnectionPoint.Advise(item, out pdwCookie);
        item.m_dwCookie = pdwCookie;
        item.m_OnControlDeletedDelegate = RHS;
        this.m_aEventSinkHelpers.Add(item);
      }
      finally
      {
        System.Threading.Monitor.Exit(this);
      }
    }

    public void remove_OnControlDeleted(_IHCPlayConnectorEvents_OnControlDeletedEventHandler RHS)
    {
      System.Threading.Monitor.Enter(this);
      try
      {
        if (this.m_aEventSinkHelpers != null)
        {
          int count = this.m_aEventSinkHelpers.Count;
          for (int i = 0; i < count; i++)
          {
            _IHCPlayConnectorEvents_SinkHelper helper = (_IHCPlayConnectorEvents_SinkHelper)this.m_aEventSinkHelpers[i];
            // This matches the same way as remove_OnControlCreated, but compares against the
            // OnControlDeleted delegate of each helper.
            if ((helper.m_OnControlDeletedDelegate != null) && helper.m_OnControlDeletedDelegate.Equals(RHS))
            {
              this.m_aEventSinkHelpers.RemoveAt(i);
              this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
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
        System.Threading.Monitor.Exit(this);
      }
    }

    public _IHCPlayConnectorEvents_EventProvider(object container)
    {
      // The constructor only casts the container; the connection point lookup is put off until the
      // first handler is added.
      this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
    }

    public void Dispose()
    {
      // Calls a method named Finalize, found by reflection, directly. SuppressFinalize then stops
      // the garbage collector from finalising the object a second time.
      this.GetType().GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
      System.GC.SuppressFinalize(this);
    }
  }


  // Source interface _IHCPlayControlEvents implementation.

  internal sealed partial class _IHCPlayControlEvents_EventProvider : _IHCPlayControlEvents_Event, IDisposable
  {
    // Fields

    private IConnectionPointContainer m_ConnectionPointContainer;
    private System.Collections.ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Has the same null-means-uninitialised role as in the connector provider, but this class has
    /// a single event, OnNotify.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;

    // Methods

    private void Init()
    {
      IConnectionPoint pCP = null;
      Guid _uuid = new Guid(new byte[] { 0x99, 0xc2, 0x5b, 0xf5, 0xac, 0x49, 0xad, 0x47, 190, 0x9d, 0xf4, 0x55, 0xe1, 0x7a, 0x24, 0x45 });
      this.m_ConnectionPointContainer.FindConnectionPoint(ref _uuid, out pCP);
      this.m_ConnectionPoint = pCP;
      this.m_aEventSinkHelpers = new System.Collections.ArrayList();
    }

    public void add_OnNotify(_IHCPlayControlEvents_OnNotifyEventHandler RHS)
    {
      System.Threading.Monitor.Enter(this);
      try
      {
        if (this.m_ConnectionPoint == null)
        {
          this.Init();
        }
        _IHCPlayControlEvents_SinkHelper item = new _IHCPlayControlEvents_SinkHelper();
        int pdwCookie = 0;
        this.m_ConnectionPoint.Advise(item, out pdwCookie);
        item.m_dwCookie = pdwCookie;
        item.m_OnNotifyDelegate = RHS;
        this.m_aEventSinkHelpers.Add(item);
      }
      finally
      {
        System.Threading.Monitor.Exit(this);
      }
    }

    public void remove_OnNotify(_IHCPlayControlEvents_OnNotifyEventHandler RHS)
    {
      System.Threading.Monitor.Enter(this);
      try
      {
        if (this.m_aEventSinkHelpers != null)
        {
          int count = this.m_aEventSinkHelpers.Count;
          for (int i = 0; i < count; i++)
          {
            _IHCPlayControlEvents_SinkHelper helper = (_IHCPlayControlEvents_SinkHelper)this.m_aEventSinkHelpers[i];
            if ((helper.m_OnNotifyDelegate != null) && helper.m_OnNotifyDelegate.Equals(RHS))
            {
              this.m_aEventSinkHelpers.RemoveAt(i);
              this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
              // Here the list holds only OnNotify helpers, so removing the last OnNotify handler
              // releases the connection point.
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
        System.Threading.Monitor.Exit(this);
      }
    }

    public _IHCPlayControlEvents_EventProvider(object container)
    {
      this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
    }

    public void Dispose()
    {
      // Works the same way as the connector provider's Dispose: it calls Finalize by reflection,
      // then suppresses finalisation.
      this.GetType().GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
      System.GC.SuppressFinalize(this);
    }
  }
}
