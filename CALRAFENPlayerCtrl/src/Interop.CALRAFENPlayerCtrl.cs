/*
 * Connects a native player control to .NET through COM. The control class forwards each call by
 * DispId to the native object, which can open, play, seek and convert files and show or hide its
 * UI. The control's event source is named as ICGRPlayerEvents. The sink helper implements that
 * interface and passes each incoming event to the delegate stored in a matching field, or drops it
 * when that field is null. The enum gives each of the nine events a number, from 1 through 9.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALRAFENPlayerCtrl
{
  /// <summary>
  /// FHidden hides the helper from type library browsers. ClassInterfaceType.None means COM sees
  /// only ICGRPlayerEvents on it, not a generated class interface.
  /// </summary>
  [TypeLibType(TypeLibTypeFlags.FHidden)]
  [ClassInterface(ClassInterfaceType.None)]
  public sealed class ICGRPlayerEvents_SinkHelper : ICGRPlayerEvents
  {
    /// <summary>
    /// MyEvent is the only callback that returns a value, so this delegate's result goes back to
    /// the native caller.
    /// </summary>
    public ICGRPlayerEvents_MyEventEventHandler m_MyEventDelegate;

    public ICGRPlayerEvents_OnShowEventHandler m_OnShowDelegate;

    public ICGRPlayerEvents_OnHideEventHandler m_OnHideDelegate;

    public ICGRPlayerEvents_OnFileOpenEventHandler m_OnFileOpenDelegate;

    public ICGRPlayerEvents_OnFileCloseEventHandler m_OnFileCloseDelegate;

    public ICGRPlayerEvents_OnPlStatusChangedEventHandler m_OnPlStatusChangedDelegate;

    public ICGRPlayerEvents_OnPlPosChangedEventHandler m_OnPlPosChangedDelegate;

    public ICGRPlayerEvents_OnErrorEventHandler m_OnErrorDelegate;

    public ICGRPlayerEvents_OnConvertPositionChangedEventHandler m_OnConvertPositionChangedDelegate;

    /// <summary>
    /// Set to zero in the constructor and not otherwise read or written in this class.
    /// </summary>
    public int m_dwCookie;

    public sbyte MyEvent()
    {
      sbyte result;
      // With no handler attached, the native caller gets 0 rather than an exception.
      if (m_MyEventDelegate != null)
      {
        result = m_MyEventDelegate();
      }
      else
      {
        result = 0;
      }
      return result;
    }

    public void OnShow()
    {
      // The null check lets the event arrive with nobody subscribed without throwing a
      // NullReferenceException. Each other void callback below follows the same pattern.
      if (m_OnShowDelegate != null)
      {
        m_OnShowDelegate();
      }
    }

    public void OnHide()
    {
      if (m_OnHideDelegate != null)
      {
        m_OnHideDelegate();
      }
    }

    /// <summary>
    /// The string argument is handed on unchanged.
    /// </summary>
    public void OnFileOpen(string a)
    {
      if (m_OnFileOpenDelegate != null)
      {
        m_OnFileOpenDelegate(a);
      }
    }

    public void OnFileClose(string a)
    {
      if (m_OnFileCloseDelegate != null)
      {
        m_OnFileCloseDelegate(a);
      }
    }

    public void OnPlStatusChanged(int a)
    {
      if (m_OnPlStatusChangedDelegate != null)
      {
        m_OnPlStatusChangedDelegate(a);
      }
    }

    /// <summary>
    /// The position arrives as a double, matching the double used by GetPlPos and SetPlPos.
    /// </summary>
    public void OnPlPosChanged(double a)
    {
      if (m_OnPlPosChangedDelegate != null)
      {
        m_OnPlPosChangedDelegate(a);
      }
    }

    public void OnError(string a)
    {
      if (m_OnErrorDelegate != null)
      {
        m_OnErrorDelegate(a);
      }
    }

    public void OnConvertPositionChanged(int a)
    {
      if (m_OnConvertPositionChangedDelegate != null)
      {
        m_OnConvertPositionChangedDelegate(a);
      }
    }

    /// <summary>
    /// Internal, so only code in this assembly can create a helper. It starts with every delegate
    /// null, so every event is ignored and MyEvent returns 0 until handlers are assigned.
    /// </summary>
    internal ICGRPlayerEvents_SinkHelper()
    {
      m_dwCookie = 0;
      m_MyEventDelegate = null;
      m_OnShowDelegate = null;
      m_OnHideDelegate = null;
      m_OnFileOpenDelegate = null;
      m_OnFileCloseDelegate = null;
      m_OnPlStatusChangedDelegate = null;
      m_OnPlPosChangedDelegate = null;
      m_OnErrorDelegate = null;
      m_OnConvertPositionChangedDelegate = null;
    }
  }

  [ComImport]
  [TypeLibType(TypeLibTypeFlags.FCanCreate)]
  [ClassInterface(ClassInterfaceType.None)]
  [Guid("FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C")]
  [ComSourceInterfaces("CALRAFENPlayerCtrl.ICGRPlayerEvents\0\0")]
  public partial class CALRAFENPlayerCtrlClass : ICGRPlayer, CALRAFENPlayerCtrl, ICGRPlayerEvents_Event
  {
    /// <summary>
    /// Each DispId, 1 through 19, names the member the native object runs. PreserveSig returns the
    /// native value as it stands, so sbyte results must be checked by the caller instead of relying
    /// on exceptions.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(1)]
    public virtual extern void ShowUI();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(2)]
    public virtual extern void HideUI();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(3)]
    public virtual extern sbyte IsVisible();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(4)]
    public virtual extern sbyte OpenFile([In][MarshalAs(UnmanagedType.BStr)] string FileName);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(5)]
    [return: MarshalAs(UnmanagedType.BStr)]
    public virtual extern string GetFileName();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(6)]
    public virtual extern void CloseFile();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(7)]
    public virtual extern void PlStart();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(8)]
    public virtual extern void PlStop();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(9)]
    public virtual extern void PlPause();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(10)]
    public virtual extern int GetPlStatus();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(11)]
    public virtual extern double GetPlPos();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(12)]
    public virtual extern void SetPlPos([In] double dPos);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(13)]
    public virtual extern sbyte ConvertToWav([In][MarshalAs(UnmanagedType.BStr)] string FileName);
    /// <summary>
    /// The input time comes in as two 32-bit halves, vtTimeHigh and vtTimeLow. The position and
    /// offset come back through the out parameters, and the sbyte is the raw native result.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(14)]
    public virtual extern sbyte GetPosFromTime([In] int vtTimeHigh, [In] int vtTimeLow, out double pdPos, out int plOffset);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(15)]
    public virtual extern sbyte IsVideoData();
    /// <summary>
    /// Returns the play time split into the same high and low halves that GetPosFromTime takes.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(16)]
    public virtual extern sbyte GetPlayTime(out int vtTimeHigh, out int vtTimeLow);
    /// <summary>
    /// Unlike OpenFile, the destination path here is passed as a null-terminated wide string
    /// (LPWStr) rather than a BSTR. The codec, format, bit-rate and size arguments are plain ints
    /// passed straight through.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(17)]
    public virtual extern int ConvertDcrToWMV([MarshalAs(UnmanagedType.LPWStr)] string tszDestFile, int iAudioCodecIdx, int iAudioFormatIdx, int iVideoCodecIdx, int iVideoBitRateType, int iVideo_bps_or_mbpp, int iVideoKeepOrigParms, int iVideoNewWidth, int iVideoNewHeight, int iVideoNewFPS);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(18)]
    public virtual extern int ConvertDcrToMP4([MarshalAs(UnmanagedType.LPWStr)] string tszDestFile, int iH264Profile, int iVideoBitRateType, int iVideo_bps_or_mbpp, int iVideoKeepOrigParms, int iVideoNewWidth, int iVideoNewHeight, int iVideoNewFPS);
    /// <summary>
    /// StopConversion takes no arguments and returns nothing, so the call itself gives no sign of
    /// whether a conversion was running.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [DispId(19)]
    public virtual extern void StopConversion();
  }

  [Guid("0F591B5E-E0DF-4F21-825E-90C77E0731F4")]
  public enum CALRAFENPlayerEventsDisp
  {
    /// <summary>
    /// Values run up from 1 in the same order as the sink helper's callbacks. For example,
    /// dsOnError is 8 and dsOnConvertPositionChanged is 9.
    /// </summary>
    dsMyEvent = 1,
    dsOnShow,
    dsOnHide,
    dsOnFileOpen,
    dsOnFileClose,
    dsOnPlStatusChanged,
    dsOnPlPosChanged,
    dsOnError,
    dsOnConvertPositionChanged
  }
}
