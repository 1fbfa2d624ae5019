/*
 * Wraps one COM recorder object so the add-in can open, create and close recording files, record,
 * play and query state. Create builds the object and subscribes seven static handlers, and Done
 * unsubscribes them and releases it; Create returns true at once while an object exists. Each
 * handler forwards its event to the add-in unless the add-in is absent or finalizing. IsPresent,
 * FileName, RecordState, PlayState and CheckFuncDisable cope with a missing object, while the
 * other members call the object directly and need Create to have succeeded. Play times travel as
 * one 64-bit value with seconds in the high 32 bits and milliseconds in the low 32.
 */
using System;
using System.IO.Compression;
using Office = Microsoft.Office.Core;
using PeldaNo;

namespace PelviVan {
  internal class Recorder {

    /// <summary>
    /// Computed once, when the type is first used, and not re-read afterwards.
    /// </summary>
    internal static readonly bool IsInstalled = NorvaLia.Options.IsRecorderInstalled();
    /// <summary>
    /// Null until Create succeeds and again after Done or a failed Create; the null-tolerant
    /// members test it.
    /// </summary>
    CALRAFENRecorder m_recorder;

    private static readonly Guid RecorderClsid = new Guid("75B7127D-D31D-4B3D-9098-DA0826A4730C");

    /// <summary>
    /// Creates the recorder's COM object and attaches the seven event handlers; false when the
    /// recorder can't be created.
    /// </summary>
    internal bool Create() {
      // A repeated call neither builds a second object nor subscribes the handlers twice.
      if (m_recorder != null) return true;
      try {
        m_recorder = NorvaLia.CALRAFEN.ComServer.Create<CALRAFENRecorder>(RecorderClsid, () => new CALRAFENRecorderClass());
        m_recorder.OnStateChanged += _recorder_OnStateChanged;
        m_recorder.OnPlayVisibleChanged += _recorder_OnPlayVisibleChanged;
        m_recorder.OnPlayStateChanged += _recorder_OnPlayStateChanged;
        m_recorder.OnFileOpen += _recorder_OnFileOpen;
        m_recorder.OnFileNew += _recorder_OnFileNew;
        m_recorder.OnFileClose += _recorder_OnFileClose;
        m_recorder.OnError += _recorder_OnError;
      }
      catch (Exception e) {
        NorvaLia.Logger.OutputExceptionPnt(e, "R4KX8WQ2ZJ6NVT3H");
        // Any failure during construction or subscription leaves the field null, so the method
        // returns false and IsPresent reads false.
        m_recorder = null;
      }
      return m_recorder != null;
    }

    /// <summary>
    /// Detaches the handlers and releases the recorder.
    /// </summary>
    internal void Done() {
      if (m_recorder == null) return;
      try {
        m_recorder.OnStateChanged -= _recorder_OnStateChanged;
        m_recorder.OnPlayVisibleChanged -= _recorder_OnPlayVisibleChanged;
        m_recorder.OnPlayStateChanged -= _recorder_OnPlayStateChanged;
        m_recorder.OnFileOpen -= _recorder_OnFileOpen;
        m_recorder.OnFileNew -= _recorder_OnFileNew;
        m_recorder.OnFileClose -= _recorder_OnFileClose;
        m_recorder.OnError -= _recorder_OnError;
        // Handlers are removed before the release, so the add-in no longer receives this object's
        // events through them.
        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_recorder);
      }
      catch (Exception e) {
        NorvaLia.Logger.OutputExceptionPnt(e, "V7MC3HP9TXK2LQ5D");
      }
      // Cleared even when unsubscribing or releasing threw, so a later Create builds a fresh
      // object.
      m_recorder = null;
    }

    // event handler for recorder's OnStateChanged event
    private static void _recorder_OnStateChanged(int Status) {
      // The same guard in every handler drops events that arrive while the add-in is missing or
      // finalizing.
      if (Globals.ThisAddIn != null && !Globals.ThisAddIn.m_inFinalize) {
        Globals.ThisAddIn.RecStateChanged(Status);
      }
    }

    // This is called when the player(window) is shown or hidden
    //
    // event handler for recorder's OnPlayVisibleChanged event
    private static void _recorder_OnPlayVisibleChanged(int Status) {
      if (Globals.ThisAddIn != null && !Globals.ThisAddIn.m_inFinalize) {
        // Any nonzero status counts as shown, for example 2 gives true and 0 gives false.
        Globals.ThisAddIn.RecorderPlayVisibleChanged(Status == 0 ? false : true);
      }
    }

    // event handler for recorder's OnPlayStateChanged event
    private static void _recorder_OnPlayStateChanged(int Status) {
      if (Globals.ThisAddIn != null && !Globals.ThisAddIn.m_inFinalize) {
        Globals.ThisAddIn.RecorderPlayStateChanged(Status);
      }
    }

    // event handler for recorder's OnFileOpen event
    private static void _recorder_OnFileOpen(string FileName) {
      if (Globals.ThisAddIn != null && !Globals.ThisAddIn.m_inFinalize) {
        Globals.ThisAddIn.RecFileOpen(FileName);
      }
    }

    // event handler for recorder's OnFileNew event
    private static void _recorder_OnFileNew(string FileName) {
      if (Globals.ThisAddIn != null && !Globals.ThisAddIn.m_inFinalize) {
        Globals.ThisAddIn.RecFileNew(FileName);
      }
    }

    // event handler for recorder's OnFileClose event
    private static void _recorder_OnFileClose(string FileName) {
      if (Globals.ThisAddIn != null && !Globals.ThisAddIn.m_inFinalize) {
        Globals.ThisAddIn.RecFileClose(FileName);
      }
    }

    // event handler for recorder's OnError event
    private static void _recorder_OnError(string bsErrorText) {
      if (Globals.ThisAddIn != null && !Globals.ThisAddIn.m_inFinalize) {
        Globals.ThisAddIn.RecError(bsErrorText);
      }
    }

    internal bool IsPresent {
      get { return m_recorder != null; }
    }

    internal string FileName {
      get {
        if (m_recorder == null) return string.Empty;
        return m_recorder.GetFileName();
      }
    }

    internal string LocalMirrFileName {
      get {
        var baseFileName = m_recorder.GetLocalMirrFileName();
        NorvaLia.Logger.OutputString("mirr name [{0}]", baseFileName); 
        return m_recorder.GetLocalMirrFileName(); 
      }
    }

    internal int RecordState {
      get {
        if (m_recorder == null) return 0;
        return m_recorder.GetRecState();
      }
    }

    internal int PlayState {
      get {
        // Without a recorder this reports 0xFF00 (65280) instead of querying; RecordState reports
        // 0 in the same case.
        if (m_recorder == null) return 0xFF00;
        return m_recorder.GetPlayState();
      }
    }

    internal bool CloseFile() {
      return m_recorder.CloseFile();
    }

    internal bool OpenFile(string fn) {
      return m_recorder.OpenFile(fn);
    }

    internal double Position {
      set {
        m_recorder.SetPlPos(value);
      }
    }

    internal bool GetPlayTime(out ulong time) {
      time = 0;
      int sec, msec;
      bool result = m_recorder.GetPlayTime(out sec, out msec);
      // Seconds go into the high 32 bits and milliseconds into the low 32, for example sec 5 and
      // msec 250 give 5 × 4294967296 + 250 = 21474836730.
      time = (((ulong)sec) << 32) + (uint)msec;
      return result;
    }

    internal bool NewFile(string fn) {
      return m_recorder.NewFile(fn);
    }

    internal void Play() {
      m_recorder.PlayStart();
    }

    internal void PlayStop() {
      m_recorder.PlayStop();
    }

    internal void RecordStart() {
      m_recorder.RecStart();
    }

    internal void RecordPause() {
      m_recorder.RecPause();
    }

    internal void RecordStop() {
      m_recorder.RecStop();
    }

    internal bool IsVisible {
      get { 
        return m_recorder.IsVisible(); 
      }
    }

    internal bool IsPlayerVisible {
      get { 
        return m_recorder.IsPlayerVisible(); 
      }
    }

    internal void ShowUI() {
      m_recorder.ShowUI();
    }

    internal bool GetPosFromTimeForPlay(ulong time, out double position, out int offset) {
      position = 0;
      offset = 0;
      // Reverses the GetPlayTime packing, so 21474836730 splits back into seconds 5 and
      // milliseconds 250 before the lookup.
      return m_recorder.GetPosFromTime((int)(time >> 32), (int)(time & 0xffffffffUL), out position, out offset);
    }

    internal int CheckFuncDisable() {
      try {
        return m_recorder.CheckFuncDisable();
      }
      catch (Exception e) {
        NorvaLia.Logger.OutputExceptionPnt(e, "IB6H9973VIKSNZJT");
      }
      // Reached only when the call throws, including when no recorder was created, so callers get
      // 1 rather than an exception.
      return 1;
    }
  }
}
