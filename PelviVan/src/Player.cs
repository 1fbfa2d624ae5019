using System;
using NorvaLia;
using CALRAFENPlayerCtrl;

namespace PelviVan {
  /// <summary>
  /// Wraps the player control (plays and converts recordings) as Recorder wraps the recorder. Call
  /// Create before any other member and Done when finished; subscribe to OnPlStatusChanged after Create.
  /// </summary>
  internal class Player {

    /// <summary>
    /// The player control counts as installed when its COM class is registered. Evaluated once,
    /// when the class is first used.
    /// </summary>
    internal static readonly bool IsInstalled = IsClassRegistered();

    private static readonly Guid PlayerClsid = new Guid("FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C");

    internal enum ConvType { ConvToWM, ConvToMP4 }

    CALRAFENPlayerCtrl.CALRAFENPlayerCtrl m_player;

    private static bool IsClassRegistered() {
      try {
        using (var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"CLSID\{FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C}")) {
          return key != null;
        }
      }
      catch (Exception e) {
        NorvaLia.Logger.OutputExceptionPnt(e, "P5LQ2WX8HZ3RTC7M");
      }
      return false;
    }

    internal bool Create() {
      if (m_player != null) return true;
      try {
        m_player = NorvaLia.CALRAFEN.ComServer.Create<CALRAFENPlayerCtrl.CALRAFENPlayerCtrl>(PlayerClsid, () => new CALRAFENPlayerCtrlClass());
      }
      catch (Exception e) {
        Logger.OutputExceptionPnt(e, "M8W2KQ7TZRX4HD9C");
      }
      return m_player != null;
    }

    internal void Done() {
      if (m_player == null) return;
      try {
        m_player.CloseFile();
        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_player);
      }
      catch (Exception e) {
        Logger.OutputExceptionPnt(e, "T3JH6NVQ2PLW8ZXE");
      }
      m_player = null;
    }

    internal bool IsPresent {
      get { return m_player != null; }
    }

    // The control's play state, for the Addin: 0 stopped, 1 played, 2 paused.
    internal event ICGRPlayerEvents_OnPlStatusChangedEventHandler OnPlStatusChanged { add { m_player.OnPlStatusChanged += value; } remove { m_player.OnPlStatusChanged -= value; } }

    internal string FileName {
      get {
        if (m_player == null) return string.Empty;
        return m_player.GetFileName() ?? string.Empty;
      }
    }

    internal bool OpenFile(string fn) {
      return m_player.OpenFile(fn) != 0;
    }

    internal void Play() {
      m_player.PlStart();
    }

    internal void Stop() {
      m_player.PlStop();
    }

    /// <summary>
    /// 0 stopped, 1 played, 2 paused.
    /// </summary>
    internal int State {
      get { return m_player.GetPlStatus(); }
    }

    /// <summary>
    /// Play position in seconds.
    /// </summary>
    internal double Position {
      get { return m_player.GetPlPos(); }
      set { m_player.SetPlPos(value); }
    }

    /// <summary>
    /// The time recorded at the play position, packed high/low as the control gives it.
    /// </summary>
    internal bool GetPlayTime(out ulong time) {
      int high, low;
      bool result = m_player.GetPlayTime(out high, out low) != 0;
      time = (((ulong)(uint)high) << 32) + (uint)low;
      return result;
    }

    /// <summary>
    /// Position in seconds of a time stamp; offset tells a time before or after the recording
    /// (WelroRex.CalrafenMarkerOverlay).
    /// </summary>
    internal bool GetPosFromTime(ulong time, out double position, out int offset) {
      return m_player.GetPosFromTime((int)(time >> 32), (int)(time & 0xffffffffUL), out position, out offset) != 0;
    }

    /// <summary>
    /// Frame size of the exported video, 0 for a recording without video. The control reports no
    /// frame size, so a video is exported at the configured conversion size.
    /// </summary>
    internal int VideoExpFrameWidth {
      get { return m_player.IsVideoData() != 0 ? Options.m_intOpts[OptionsValue.ovVideoWidth] : 0; }
    }

    internal int VideoExpFrameHeight {
      get { return m_player.IsVideoData() != 0 ? Options.m_intOpts[OptionsValue.ovVideoHeight] : 0; }
    }

    /// <summary>
    /// Converts the open recording to dest (WMV or MP4 by the conversion options, the video at
    /// the size of conv); progress gets the percent done. False on failure or StopConversion.
    /// </summary>
    internal bool Convert(ConvType type, string dest, DcrConvParams conv, Action<int> progress) {
      ICGRPlayerEvents_OnConvertPositionChangedEventHandler handler = percent => progress(percent);
      m_player.OnConvertPositionChanged += handler;
      try {
        var o = Options.m_intOpts;
        if (type == ConvType.ConvToWM) {
          return 0 == m_player.ConvertDcrToWMV(dest, o[OptionsValue.ovAudioCodec], o[OptionsValue.ovAudioFormat], o[OptionsValue.ovVideoCodec],
            o[OptionsValue.ovExpVideoBitRateType], o[OptionsValue.ovExpVideoBitRateType] == 2 ? o[OptionsValue.ovExpVideoBitRatembpp] : o[OptionsValue.ovVideoBitrate],
            o[OptionsValue.VIDEO_TOCVTMODE] == 0 ? 0 : 1, conv.iVideoWidth, conv.iVideoHeight, o[OptionsValue.ovVideoFPS]);
        }
        return 0 == m_player.ConvertDcrToMP4(dest, o[OptionsValue.ovH264VideoProfile], o[OptionsValue.ovH264VideoBitRateType],
          o[OptionsValue.ovH264VideoBitRateType] == 0 ? o[OptionsValue.ovH264VideoBitRateKbps] * 1000 : o[OptionsValue.ovH264VideoBitRateMbpp],
          o[OptionsValue.ovH264VideoChangeFrameSize] == 0 ? 1 : 0, o[OptionsValue.ovH264VideoFrameWidth], o[OptionsValue.ovH264VideoFrameHeight], o[OptionsValue.ovH264VideoFrameRate]);
      }
      finally {
        m_player.OnConvertPositionChanged -= handler;
      }
    }

    /// <summary>
    /// Ends a running conversion; may be called from another thread.
    /// </summary>
    internal void StopConversion() {
      m_player.StopConversion();
    }
  }
}
