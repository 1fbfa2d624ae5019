/*
 * Gives every option setting a fixed integer index and describes one row of the settings table.
 * The members from ovVideo to DCRToolBarPositionMode take consecutive values from 0. The alias
 * block after them reuses those values and adds no new indexes. OptionsItemDescr holds one row:
 * its index, a type letter, a registry value name and both an int and a string default.
 */
namespace NorvaLia
{
    /// <summary>
    /// Index into Options.m_ItemsDescr: the ov* members follow the table order from 0. The other
    /// parts name the same settings differently; those names are aliases of the same entries.
    /// </summary>
    public enum OptionsValue
    {
        /// <summary>
        /// Each following member is one more than the previous one; for example, ovAudio is 1 and
        /// ovUseDebug is 3. Inserting or reordering a member shifts every later index, so the table
        /// rows would have to move with it.
        /// </summary>
        ovVideo = 0,
        ovAudio,
        ovShowDate,
        ovUseDebug,
        ovAccording,
        ovSort,
        ovActionSorted,
        ovDelayCreateBookmark,
        ovShowToolbarAlways,
        ovLogFileName,
        ovAudioCodec,
        ovAudioFormat,
        ovVideoCodec,
        ovVideoWidth,
        ovVideoHeight,
        ovVideoBitrate,
        ovVideoFPS,
        ovKeepVideoFormat,
        ovVoteYes,
        ovVoteNo,
        ovVoteAbstain,
        ovVoteAbsent,
        ovVoteExcused,
        ovVoteUnanimously,
        ovVotingForAll,
        ovPresentForAll,
        ovVoteYesForAll,
        ovVoteSynch,
        ovVoteRandom,
        ovVoteOrder,
        ovViewWord2007,
        ovBookmarkWordBeforeFormText,
        ovBookmarkHtmlIncludeDate,
        ovBookmarkHtmlIncludeTime,
        ovBookmarkOffset,
        ovMediaMBR,
        ovHtmlWebLocations,
        ovHtmlWebLocation,
        ovViewToolbar,
        ovMBRAudioCodec,
        ovMBRVideoCodec,
        ovMBRUseAudio,
        ovMBRUseVideo,
        ovBitrateEnabled,
        ovPrintType,
        ovPDFLocations,
        ovPDFLocation,
        ovHTMLExportType,
        ovPDFExportType,
        ovH264UserSettings,
        ovH264FFmpegFileName,
        ovH264FFmpegFileNameChecked,
        ovH264AudioUserSettings,
        ovH264AudioSampleRate,
        ovH264AudioBitRate,
        ovH264AudioCompatiiPhone,
        ovH264AudioCompatiiPad,
        ovH264VideoUserSettings,
        ovH264VideoChangeFrameRate,
        ovH264VideoFrameRate,
        ovH264VideoChangeFrameSize,
        ovH264VideoFrameWidth,
        ovH264VideoFrameHeight,
        ovH264VideoBitRateType,
        ovH264VideoBitRateKbps,
        ovH264VideoBitRateMbpp,
        ovH264VideoProfile,
        ovH264VideoSpeedPreset,
        ovAccordingFolder,
        ovUsePDFStartBM,
        ovExportHtmlForMac,
        ovActiveGroup,
        ovUndocSaveTmp,
        ovUndocNoUseHtmlFlt,
        ovUndocFFmpegAacEncoder,
        ovHtmlPlayerSize,
        ovHotKeyAddRollCall,
        ovHotKeyAddMotion,
        ovHotKeyAddVoteResult,
        ovHotKeyAddBookmark,
        ovHotKeyExportToHTML,
        ovHotKeyExportToPDF,
        ovHotKeySaveWithoutBookmarks,
        ovInsTimeWithBm,
        ovInsDateTimeWithBm,
        ovExpVideoBitRateType,
        ovExpVideoBitRatembpp,
        /// <summary>
        /// These members lack the ov prefix but still continue the sequence: ShowConfiguratorFile
        /// is 87 and DCRToolBarPositionMode is 90.
        /// </summary>
        ShowConfiguratorFile,
        ShowConfiguratorTab,
        Log_PdfExp,
        DCRToolBarPositionMode,

        /// <summary>
        /// Each alias takes the value of the member it names; for example, UseDebug is 3. Some
        /// entries have several aliases: ovBookmarkHtmlIncludeTime is also optHtmlTime and
        /// EmbBrowserCaptIncTime, and ovUsePDFStartBM has two. ToString on a shared value may
        /// return any one of its names, so names should not be compared by their text.
        /// </summary>
        UseDebug = ovUseDebug,
        DcrDebugFileName = ovLogFileName,
        DeputiesSortType = ovActionSorted,
        extGroupOrderKind = ovSort,
        extGroupLastName = ovActiveGroup,
        optWordBeforeText = ovBookmarkWordBeforeFormText,
        optWordDate = ovShowDate,
        optInsTimeWithBM = ovInsTimeWithBm,
        optInsDateTimeWithBM = ovInsDateTimeWithBm,
        optHtmlTime = ovBookmarkHtmlIncludeTime,
        optHtmlDate = ovBookmarkHtmlIncludeDate,
        optBmOffsSec = ovBookmarkOffset,
        EmbBrowserCaptIncTime = ovBookmarkHtmlIncludeTime,
        EmbBrowserCaptIncDate = ovBookmarkHtmlIncludeDate,
        opt_simple_acodec = ovAudioCodec,
        opt_simple_audioformat = ovAudioFormat,
        opt_simple_vcodec = ovVideoCodec,
        opt_simple_width = ovVideoWidth,
        opt_simple_height = ovVideoHeight,
        opt_simple_bitrate = ovVideoBitrate,
        opt_simple_fps = ovVideoFPS,
        opt_simple_keeporiginal = ovKeepVideoFormat,
        opt_default_stream_bitrate_type = ovExpVideoBitRateType,
        opt_default_stream_mbpp = ovExpVideoBitRatembpp,
        VIDEO_TOCVTMODE = ovKeepVideoFormat,
        VIDEO_MAXWIDTH = ovVideoWidth,
        VIDEO_MAXHEIGHT = ovVideoHeight,
        PrintTimeType = ovPrintType,
        PDF_WMV_Location = ovPDFLocation,
        PDF_WMV_Locations = ovPDFLocations,
        HtmlOutputTempWebLocation = ovHtmlWebLocation,
        HtmlOutputTempWebLocationSet = ovHtmlWebLocations,
        HtmlSlidePos = ovHTMLExportType,
        HtmlOutputFormat = ovUndocNoUseHtmlFlt,
        HtmlExportOldActiveX = ovExportHtmlForMac,
        HtmlExportEmbBrIfrmParams = ovHtmlPlayerSize,
        StartRecordingButtonInShowMovie = ovUsePDFStartBM,
        PdfAddPlayPauseButtons = ovUsePDFStartBM,
        InlineShape = ovViewWord2007,
    }

    /// <summary>
    /// One row of Options.m_ItemsDescr. Type: 'I' int, 'S' string, 'A' string list, '-' unused.
    /// </summary>
    public class OptionsItemDescr
    {
        /// <summary>
        /// All five fields are readonly and are set once by the constructor; a row cannot change
        /// after the table is built.
        /// </summary>
        public readonly OptionsValue ovOid;
        public readonly char cOidType;
        public readonly string sOidRegValName;
        public readonly int iOidDefInt;
        public readonly string sOidDefStr;

        /// <summary>
        /// Arguments are stored exactly as given. No check ties the type letter to the defaults or
        /// checks that ov matches the row's position in the table.
        /// </summary>
        public OptionsItemDescr(OptionsValue ov, char type, string regValName, int defInt, string defStr)
        {
            ovOid = ov;
            cOidType = type;
            sOidRegValName = regValName;
            iOidDefInt = defInt;
            sOidDefStr = defStr;
        }
    }
}
