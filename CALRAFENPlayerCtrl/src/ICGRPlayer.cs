#pragma warning disable 1591

namespace CALRAFENPlayerCtrl {
    
    
    /// <summary>
    /// ComImport means no implementation lives here: the runtime binds to the registered object
    /// through this GUID, so changing it or any DispId breaks the binding without a compile error.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.GuidAttribute("40FD725B-7965-49FB-AF36-A9CC8CA7C086")]
    public interface ICGRPlayer {
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void ShowUI();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void HideUI();
        
        /// <summary>
        /// The one-byte sbyte result is handed back as the component returns it, with no conversion
        /// to bool, so callers compare the raw value themselves.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        sbyte IsVisible();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        sbyte OpenFile([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// The returned BSTR is copied into a managed string by the marshaller, so the caller holds
        /// no native memory afterwards.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetFileName();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void CloseFile();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void PlStart();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void PlStop();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void PlPause();
        
        /// <summary>
        /// A plain int is returned; casting it to tagCALRAFENPlayerStates gives a named member only
        /// for 0, 1 or 2, and any other value casts to an unnamed enum value rather than throwing.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        int GetPlStatus();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        double GetPlPos();
        
        /// <summary>
        /// Takes the same double type that GetPlPos returns and OnPlPosChanged delivers, so a
        /// position read from either can be passed back here unchanged.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        void SetPlPos([System.Runtime.InteropServices.In()] double dPos);
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        sbyte ConvertToWav([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// The time arrives as two 32-bit ints in the same shape GetPlayTime hands out, so that
        /// pair can be passed straight through; pdPos and plOffset are written by the component and
        /// should be read only after checking the sbyte result.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        sbyte GetPosFromTime([System.Runtime.InteropServices.In()] int vtTimeHigh, [System.Runtime.InteropServices.In()] int vtTimeLow, out double pdPos, out int plOffset);
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        sbyte IsVideoData();
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        sbyte GetPlayTime(out int vtTimeHigh, out int vtTimeLow);
        
        /// <summary>
        /// Unlike the other string parameters, the destination path is marshalled as LPWStr, a
        /// null-terminated UTF-16 pointer, and every codec, format and size setting is a bare int
        /// with no enum, so valid values come only from the component.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        int ConvertDcrToWMV([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string tszDestFile, int iAudioCodecIdx, int iAudioFormatIdx, int iVideoCodecIdx, int iVideoBitRateType, int iVideo_bps_or_mbpp, int iVideoKeepOrigParms, int iVideoNewWidth, int iVideoNewHeight, int iVideoNewFPS);
        
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        int ConvertDcrToMP4([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string tszDestFile, int iH264Profile, int iVideoBitRateType, int iVideo_bps_or_mbpp, int iVideoKeepOrigParms, int iVideoNewWidth, int iVideoNewHeight, int iVideoNewFPS);
        
        /// <summary>
        /// Takes no arguments, so it is aimed at whichever ConvertDcrToWMV or ConvertDcrToMP4 run
        /// the component currently has in progress.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        void StopConversion();
    }
    
    
    /// <summary>
    /// Values 0 to 2 name the integers GetPlStatus returns and OnPlStatusChanged passes; nothing in
    /// these declarations ties the int parameters to this type, so the cast is the caller's job.
    /// </summary>
    public enum tagCALRAFENPlayerStates {
        
        stStopped = 0,
        
        stPlayed = 1,
        
        stPaused = 2,
    }
    
    /// <summary>
    /// Each value equals the DispId of the ICGRPlayerEvents member with the matching name, MyEvent
    /// 1 through OnConvertPositionChanged 9, so a change to either side must be mirrored in the
    /// other.
    /// </summary>
    public enum tagCALRAFENPlayerEventsDisp {
        
        dsMyEvent = 1,
        
        dsOnShow = 2,
        
        dsOnHide = 3,
        
        dsOnFileOpen = 4,
        
        dsOnFileClose = 5,
        
        dsOnPlStatusChanged = 6,
        
        dsOnPlPosChanged = 7,
        
        dsOnError = 8,
        
        dsOnConvertPositionChanged = 9,
    }
    
    /// <summary>
    /// These delegates are marked ComVisible(false), so they stay managed-only; each one copies the
    /// signature and marshalling of one ICGRPlayerEvents member, for instance the BStr string on
    /// OnFileOpen.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnShowEventHandler();
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnHideEventHandler();
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnFileOpenEventHandler([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnFileCloseEventHandler([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnPlStatusChangedEventHandler([System.Runtime.InteropServices.In()] int Status);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnPlPosChangedEventHandler([System.Runtime.InteropServices.In()] double dPos);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnErrorEventHandler([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ErrorText);
    
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void ICGRPlayerEvents_OnConvertPositionChangedEventHandler([System.Runtime.InteropServices.In()] int llPercent);
    
    /// <summary>
    /// The only delegate with a return value, matching MyEvent, whose sbyte result goes back to the
    /// component that raised it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate sbyte ICGRPlayerEvents_MyEventEventHandler();
    
    /// <summary>
    /// A sink implements this dispinterface and the component calls it through IDispatch using the
    /// DispIds below, so a sink method whose DispId is wrong is simply never reached.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.GuidAttribute("35D10362-41A4-4658-8B72-E94FF53E38E2")]
    public interface ICGRPlayerEvents {
        
        /// <summary>
        /// MyEvent alone keeps PreserveSig and returns sbyte, so its result travels back as the
        /// call's return value; the other members return void.
        /// </summary>
        [System.Runtime.InteropServices.PreserveSigAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        sbyte MyEvent();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void OnShow();
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void OnHide();
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void OnFileOpen([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void OnFileClose([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void OnPlStatusChanged([System.Runtime.InteropServices.In()] int Status);
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void OnPlPosChanged([System.Runtime.InteropServices.In()] double dPos);
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void OnError([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ErrorText);
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void OnConvertPositionChanged([System.Runtime.InteropServices.In()] int llPercent);
    }
}
#pragma warning restore 1591
