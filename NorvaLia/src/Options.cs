/*
 * Reads and writes the application's settings in the Windows registry, and holds helpers built
 * around them. Each option is an OptionsValue whose entry in m_ItemsDescr gives its registry value
 * name and defaults. The indexers m_intOpts, m_stringOpts and m_stringsOpts open the chosen hive's
 * 32-bit view on every access and go through NoExceptions, which turns registry failures into a
 * log entry, a one-time message box from OnceErrMess via RegErrMess, and the default value.
 * IsCommonSettings, read once from ProductVersion and cached, decides whether options live under
 * LocalMachine or CurrentUser; five listed options are always per user. Other members save and
 * restore form positions, locate the recorder's active profile settings, derive file paths, and
 * delete temporary files unless an option keeps them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorvaLia
{
    /// <summary>
    /// Static holder of the option tables, the registry key names and the helpers that read
    /// machine-wide flags from ProductVersion.
    /// </summary>
    public static class Options
    {
        /// <summary>
        /// Export type codes: 0 is both horizontal and WM, 1 is WM only, and 2 is horizontal only;
        /// any other value, such as 3, is neither. This method returns true for 0 and 2.
        /// </summary>
        public static bool IsHtmlExpHoriz(int iHTMLExportType)
        {
            return iHTMLExportType == 0 || iHTMLExportType == 2;
        }

        /// <summary>
        /// Pairs with IsHtmlExpHoriz and returns true for 0 and 1, so type 1 gives WM without
        /// horizontal.
        /// </summary>
        public static bool IsHtmlExpWM(int iHTMLExportType)
        {
            return iHTMLExportType == 0 || iHTMLExportType == 1;
        }

        /// <summary>
        /// Reads ovHTMLExportType from the registry on each call through m_intOpts; no value is
        /// cached here.
        /// </summary>
        public static bool IsCurrHtmlExpHoriz()
        {
            return IsHtmlExpHoriz(m_intOpts[OptionsValue.ovHTMLExportType]);
        }

        public static bool IsCurrHtmlExpWM()
        {
            return IsHtmlExpWM(m_intOpts[OptionsValue.ovHTMLExportType]);
        }

        /// <summary>
        /// Maps the stored ovPDFExportType integer to the enum. Its table default is 2, so
        /// PdfExpWord results when nothing is stored.
        /// </summary>
        public static Options.PdfExpType GetPdfExpType()
        {
            switch (m_intOpts[OptionsValue.ovPDFExportType])
            {
                case 0:
                    return PdfExpType.PdfExpInternal;
                case 1:
                    return PdfExpType.PdfExpAdobe;
                case 2:
                    return PdfExpType.PdfExpWord;
                // An out-of-range stored value, such as 5, fails the assertion and then falls back
                // to PdfExpInternal instead of throwing.
                default:
                    EZ_Std.Assert(false);
                    return PdfExpType.PdfExpInternal;
            }
        }


        /// <summary>
        /// Reads 'CommonReg' from ProductVersion in the 32-bit view of LocalMachine on every call,
        /// with no caching. Only the value 1 counts as true; a missing value or a failed read gives
        /// the default 0.
        /// </summary>
        static public bool IsCommonApplication()
        {
            using (Microsoft.Win32.RegistryKey LocalMachine =
            Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
            {
                return (NoExceptions.GetRegistryInt(LocalMachine, RegistryKeyPV, "CommonReg", 0) == 1);
            }
        }


        /// <summary>
        /// After the first call the result is cached in m_iCommonSettings, so a later registry
        /// change is not seen while the process runs. Only 'CommonSet' equal to 1 selects common
        /// settings.
        /// </summary>
        static public bool IsCommonSettings()
        {
            if (m_iCommonSettings < 0)
                using (Microsoft.Win32.RegistryKey LocalMachine64Only =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                {
                    // Software\NorvaLia\CALRAFEN\ProductVersion 'CommonSet'
                    m_iCommonSettings = NoExceptions.GetRegistryInt(LocalMachine64Only, RegistryKeyPV, "CommonSet", 0);
                }
            return m_iCommonSettings == 1;
        }

        /// <summary>
        /// GetItemRegValName and the two default getters below index m_ItemsDescr directly; an
        /// OptionsValue whose integer lies past the array end throws IndexOutOfRangeException.
        /// </summary>
        static public string GetItemRegValName(OptionsValue ovItem)
        {
            return m_ItemsDescr[(int)ovItem].sOidRegValName;
        }

        static public string GetItemDefStrVal(OptionsValue ovItem)
        {
            return m_ItemsDescr[(int)ovItem].sOidDefStr;
        }

        static public int GetItemDefIntVal(OptionsValue ovItem)
        {
            return m_ItemsDescr[(int)ovItem].iOidDefInt;
        }

        /// <summary>
        /// Goes one folder above the executable's folder and then into presets. For
        /// D:\ffmpeg\bin\ffmpeg.exe and preset faster, the result is
        /// D:\ffmpeg\presets\libx264-faster.ffpreset. An executable in a drive root has no parent
        /// folder; GetParent then returns null, and reading FullName throws.
        /// </summary>
        static public string GetFFmpegPresetFileName(string sFFmpegExeFileName, string sPresetShortName)
        {
            return
                System.IO.Path.Combine(
                    System.IO.Path
                        .Combine(System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(sFFmpegExeFileName))
                                     .FullName, "presets"), "libx264-" + sPresetShortName + ".ffpreset");
        }

        /// <summary>
        /// Returns the shared base keys Registry.LocalMachine or Registry.CurrentUser, which the
        /// callers in this file pass to EZ_Std.RootKeyToHive before opening a specific registry
        /// view.
        /// </summary>
        static public Microsoft.Win32.RegistryKey GetSettingsRootRegKey()
        {
            return IsCommonSettings()
                ? Microsoft.Win32.Registry.LocalMachine
                : Microsoft.Win32.Registry.CurrentUser;
        }

        /// <summary>
        /// The five listed options always go to CurrentUser, even when IsCommonSettings is true;
        /// every other option follows GetSettingsRootRegKey.
        /// </summary>
        static public Microsoft.Win32.RegistryKey GetRootRegKeyForParm(OptionsValue index)
        {
            switch (index)
            {
                case OptionsValue.ovHtmlWebLocations:
                case OptionsValue.ovHtmlWebLocation:
                case OptionsValue.ovPrintType:
                case OptionsValue.ovPDFLocations:
                case OptionsValue.ovPDFLocation:
                    return Microsoft.Win32.Registry.CurrentUser;
                default:
                    return GetSettingsRootRegKey();
            }
        }

        /// <summary>
        /// On the first call only, caches 1 in m_iReadOnly when 'SetAccess' is nonzero, and 0
        /// otherwise. The method returns true only when the cached value is 0, that is, when
        /// SetAccess is zero or missing. SetRegistryVal uses this result to decide whether a denied
        /// write on LocalMachine skips the message box.
        /// </summary>
        static public bool IsSettingsReadOnly()
        {
            if (m_iReadOnly < 0)
            {
                using (Microsoft.Win32.RegistryKey LocalMachine64Only =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                            Microsoft.Win32.RegistryView.Registry32))
                {
                    // Software\NorvaLia\CALRAFEN\ProductVersion 'SetAccess'
                    m_iReadOnly = NoExceptions.GetRegistryInt(LocalMachine64Only, RegistryKeyPV, "SetAccess", 0) != 0
                                      ? 1
                                      : 0;
                }
            }

            return m_iReadOnly == 0;
        }

        /// <summary>
        /// -1 means not yet read. IsCommonSettings and IsSettingsReadOnly each fill their field
        /// once and never reset it.
        /// </summary>
        static private int m_iCommonSettings = -1;
        static private int m_iReadOnly = -1;
        public const string RegistryKeySoft = @"Software\NorvaLia\CALRAFEN";
        /// <summary>
        /// ProductVersion holds the flags CommonReg, CommonSet, SetAccess and Present64bit, which
        /// are always read from LocalMachine.
        /// </summary>
        public const string RegistryKeyPV = @"Software\NorvaLia\CALRAFEN\ProductVersion";

        /// <summary>
        /// Parent key of the per-form entries that SaveFormPosition writes and LoadFormPosition
        /// reads, always under CurrentUser.
        /// </summary>
        public const string RegistryKeyPositions = RegistryKeySoft + @"\Positions";
        /// <summary>
        /// Every OptionsInt, OptionsString and OptionsStrings value lives under this subkey, below
        /// whichever root GetRootRegKeyForParm picks.
        /// </summary>
        public const string RegistryKeySetting = RegistryKeySoft + @"\Settings";
        public const string RegistryPathVal = @"path";
        public const string RegistryLeftVal = @"Left";
        public const string RegistryTopVal = @"Top";
        /// <summary>
        /// Right and Bottom store the form's width and height, not its edge coordinates.
        /// </summary>
        public const string RegistryRightVal = @"Right";
        public const string RegistryBottomVal = @"Bottom";
        public const string RegistryStateVal = @"State";
        public const string FileDeputies = @"Groups.xml";
        public const string FileConfigurator = @"Configurator.exe";
        public const string RegistryKeyMBRBranch = @"MBR";
        public const string LOGGER_DEFAULT_LOG_NAME = @"log_gen_dcr2.txt";
        public const string LOGGER_DEFAULT_SYS_NAME = @"log_sys_dcr2.txt";
        public const string LOGGER_DEFAULT_SUBFOLDER_NAME = @"DCR2 Recording System";
        public const string LMR_APPLICATION_TITLE = @"DCR2 Recording System";
        /// <summary>
        /// 1048576 is 1024 * 1024.
        /// </summary>
        public const int LOGGER_MAX_LOG_SIZE = 1048576;
        /// <summary>
        /// The Video and Audio defaults in m_ItemsDescr.
        /// </summary>
        public const int DefVideo = 4;
        public const int DefAudio = 15;


        /// <summary>
        /// Holds -1 until the first IsRecorderInstalled call, then 1 or 0 for the rest of the
        /// process.
        /// </summary>
        static private int m_iIsRecorderInstalled = -1;
        /// <summary>
        /// Checks for a TypeLib registration key under ClassesRoot. Only the key's presence decides
        /// the result; no value is read.
        /// </summary>
        static public bool IsRecorderInstalled()
        {
            if (m_iIsRecorderInstalled < 0)
            {
                // Set to 0 before the check, so an exception leaves a cached 'not installed'
                // result rather than a retry on every call.
                m_iIsRecorderInstalled = 0;
                try
                {
                    using (var rk = new EZ_Std.RegKey())
                    m_iIsRecorderInstalled = rk.OpenSubKey(Microsoft.Win32.Registry.ClassesRoot, @"TypeLib\{3C3A3746-9246-49EE-BA4C-112AB5349CD2}", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree,
                                                      System.Security.AccessControl.RegistryRights.QueryValues)
                                         ? 1
                                         : 0;
                }
                catch (Exception ex)
                {
                    Logger.OutputExceptionPnt(ex, "M3YAV34TP6RXWT4S");
                }
            }
            return m_iIsRecorderInstalled != 0;
        }

        /// <summary>
        /// Opens rk on the Options key of the recorder's active profile. Example: ActiveProf = 2
        /// gives Software\NorvaLia\LibertyMeetingRecorder\Profiles\2\Options. Returns false when the
        /// Profiles key cannot be opened or anything throws. Errors are logged and shown once.
        /// </summary>
        static public bool OpenRcdSettingsRegKey(EZ_Std.RegKey rk)
        {
            // The settings root is chosen by IsCommonSettings, the same choice that applies to
            // this program's own options.
            var rootKey = GetSettingsRootRegKey();
            const string RcdSetSubKey = @"Software\NorvaLia\LibertyMeetingRecorder";
            const string RcdSetSubKeyChildStartProf = RcdSetSubKey + @"\Profiles";

            var bPresent64bit = false;
            try
            {
                // rk is closed before the lookup and is reopened only when both the Profiles key
                // and the active profile's Options key are found.
                rk.Close();
                // Present64bit is always read from the 32-bit view of LocalMachine. When it equals
                // 1, the recorder's keys are opened in the 64-bit view of the chosen root;
                // otherwise they are opened in the 32-bit view.
                using (var hklm32_64 =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                {
                    // Software\NorvaLia\CALRAFEN\ProductVersion
                    if (NoExceptions.GetRegistryInt(hklm32_64, @"SOFTWARE\NorvaLia\CALRAFEN\ProductVersion", @"Present64bit", 0) == 1)
                        bPresent64bit = true;
                }
                using (Microsoft.Win32.RegistryKey hkSet =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(EZ_Std.RootKeyToHive(rootKey), bPresent64bit ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32))
                {
                    using (var rkProfs = new EZ_Std.RegKey())
                        if (rkProfs.OpenSubKey(hkSet, RcdSetSubKeyChildStartProf, Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues))
                        {
                            // ActiveProf defaults to 0, so a missing value opens
                            // Profiles\0\Options.
                            int iStartProfile = (int)rkProfs.GetVal("ActiveProf", 0);
                            string sSubKeyOfStartProfile = String.Format(@"{0}\{1}\Options", RcdSetSubKeyChildStartProf, iStartProfile);
                            // This call's result is the method's result, so a missing Options key
                            // under the active profile gives false.
                            return rk.OpenSubKey(hkSet, sSubKeyOfStartProfile, Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues);
                        }
                }
            }
            catch (Exception ex)
            {
                // The exception is both logged and shown in a one-time message box; false is then
                // returned below.
                Logger.OutputExceptionPnt(ex, "HI5MLISLUH43FX3H");
                OnceErrMess.ErrMessIfNeed(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads the base folder from the 'path' value of the main key in the 32-bit view of
        /// LocalMachine, then appends Groups.xml. For path C:\App, the result is C:\App\Groups.xml.
        /// </summary>
        static public string DeputiesFile
        {
            get
            {
                string sPath;
                using (Microsoft.Win32.RegistryKey LocalMachine64Only =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                {
                    sPath = NoExceptions.GetRegistryString(LocalMachine64Only, RegistryKeySoft, RegistryPathVal, string.Empty);
                }
                return System.IO.Path.Combine(sPath, FileDeputies);
            }
        }

        /// <summary>
        /// These four properties return strings from Properties.Resources, so their text comes from
        /// the resource file and not from the registry.
        /// </summary>
        static public string XmlNodeName
        {
            get
            {
                return Properties.Resources.XmlNdName;
            }
        }

        static public string XmlNodeStatus
        {
            get
            {
                return Properties.Resources.XmlNdStatus;
            }
        }

        static public string XmlNodeVote
        {
            get
            {
                return Properties.Resources.XmlNdVote;
            }
        }

        static public string RollCallCaption
        {
            get
            {
                return Properties.Resources.RollcallCaption;
            }
        }

        /// <summary>
        /// Each form type gets its own key, named by the form's full type name, so two forms of the
        /// same class share one saved position.
        /// </summary>
        public static void SaveFormPosition(Form frm)
        {
            if (frm == null)
                return;
            string branch = RegistryKeyPositions + @"\" + frm.GetType().ToString();

            using (var rk = new EZ_Std.RegKey())
                try
                {
                    // Positions are always written under CurrentUser, whatever IsCommonSettings
                    // returns.
                    rk.CreateSubKey(Microsoft.Win32.Registry.CurrentUser, branch);
                    FormWindowState State = frm.WindowState;
                    System.Drawing.Rectangle Bounds = frm.Bounds;
                    // While the form is minimized or maximized, Bounds holds that window size.
                    // RestoreBounds is saved instead, to keep the normal-size rectangle for the
                    // next load.
                    if (State != FormWindowState.Normal)
                        Bounds = frm.RestoreBounds;
                    rk.SetVal(RegistryLeftVal, Bounds.X, Microsoft.Win32.RegistryValueKind.DWord);
                    rk.SetVal(RegistryTopVal, Bounds.Y, Microsoft.Win32.RegistryValueKind.DWord);
                    rk.SetVal(RegistryRightVal, Bounds.Width, Microsoft.Win32.RegistryValueKind.DWord);
                    rk.SetVal(RegistryBottomVal, Bounds.Height, Microsoft.Win32.RegistryValueKind.DWord);
                    // State is stored as its integer value: Normal 0, Minimized 1, Maximized 2.
                    rk.SetVal(RegistryStateVal, State, Microsoft.Win32.RegistryValueKind.DWord);
                }
                catch (Exception ex)
                {
                    Logger.OutputExceptionPnt(ex, "WYPC9GHXMPDC8Y5W");
                    OnceErrMess.ErrMessIfNeed(ex.Message);
                }
        }

        /// <summary>
        /// Reads back what SaveFormPosition wrote. A form that was never saved has no branch, and
        /// the method returns without changing it.
        /// </summary>
        public static void LoadFormPosition(Form frm)
        {
            if (frm == null)
                return;
            string branch = RegistryKeyPositions + @"\" + frm.GetType().ToString();

            using (var rk = new EZ_Std.RegKey())
                try
                {
                    if (!rk.OpenSubKey(Microsoft.Win32.Registry.CurrentUser, branch, Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues))
                        return;

                    FormWindowState State = FormWindowState.Normal;
                    System.Drawing.Rectangle Bounds = new System.Drawing.Rectangle();
                    // These reads pass null as the default. If GetVal yields null, the int cast
                    // throws and the catch logs it. The form keeps its bounds, because nothing is
                    // assigned until all reads succeed.
                    Bounds.X = (int)rk.GetVal(RegistryLeftVal, null);
                    Bounds.Y = (int)rk.GetVal(RegistryTopVal, null);
                    Bounds.Width = (int)rk.GetVal(RegistryRightVal, null);
                    Bounds.Height = (int)rk.GetVal(RegistryBottomVal, null);

                    // A missing State falls back to 0, which is FormWindowState.Normal.
                    State = (FormWindowState)(int)rk.GetVal(RegistryStateVal, 0);
                    // Bounds are applied before WindowState, so a form saved as Maximized gets its
                    // normal rectangle first and is then maximized.
                    frm.Bounds = Bounds;
                    frm.WindowState = State;
                }
                catch (Exception ex)
                {
                    Logger.OutputExceptionPnt(ex, "CDA3VF79GXNKYY7B");
                }
        }

        /// <summary>
        /// Any nonzero ovUndocSaveTmp keeps the file. The table default 0 deletes it, and delete
        /// failures are ignored.
        /// </summary>
        public static void DeleteFileIfNoSaveTmpMode(string path)
        {
            if (m_intOpts[OptionsValue.ovUndocSaveTmp] == 0)
                NoExceptions.DeleteFile(path);
        }

        public static void DeleteDirectoryTreeIfNoSaveTmpMode(string path)
        {
            if (m_intOpts[OptionsValue.ovUndocSaveTmp] == 0)
                NoExceptions.DeleteDirectoryTree(path);
        }

        /// <summary>
        /// Indexer view of integer options. Each get or set opens the base key afresh, reads or
        /// writes one value under Settings, and disposes the key, so nothing is cached between
        /// calls.
        /// </summary>
        public class OptionsInt
        {
            public int this[OptionsValue index]
            {
                get
                {
                    return GetValue(index);
                }

                set
                {
                    SetValue(index, value);
                }
            }

            /// <summary>
            /// A missing or unreadable value yields the item's iOidDefInt from m_ItemsDescr, for
            /// example 500 for ovDelayCreateBookmark.
            /// </summary>
            private int GetValue(OptionsValue index)
            {
                // Always uses the 32-bit view, whichever hive GetRootRegKeyForParm picked.
                using (Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.RegistryKey.OpenBaseKey(EZ_Std.RootKeyToHive(GetRootRegKeyForParm(index)), Microsoft.Win32.RegistryView.Registry32))
                {
                    return NoExceptions.GetRegistryInt(rootKey, RegistryKeySetting, GetItemRegValName(index), GetItemDefIntVal(index));
                }
            }

            private void SetValue(OptionsValue index, int value)
            {
                using (Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.RegistryKey.OpenBaseKey(EZ_Std.RootKeyToHive(GetRootRegKeyForParm(index)), Microsoft.Win32.RegistryView.Registry32))
                {
                    // Failures are handled inside NoExceptions.SetRegistryInt; nothing is thrown
                    // or returned to the caller.
                    NoExceptions.SetRegistryInt(rootKey, RegistryKeySetting, GetItemRegValName(index), value);
                }
            }
        }

        /// <summary>
        /// Same pattern as OptionsInt for String values. The default comes from the item's
        /// sOidDefStr, such as "Yes" for ovVoteYes.
        /// </summary>
        public class OptionsString
        {
            public string this[OptionsValue index]
            {
                get
                {
                    return GetValue(index);
                }

                set
                {
                    SetValue(index, value);
                }
            }

            private string GetValue(OptionsValue index)
            {
                using (Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.RegistryKey.OpenBaseKey(EZ_Std.RootKeyToHive(GetRootRegKeyForParm(index)), Microsoft.Win32.RegistryView.Registry32))
                {
                    return NoExceptions.GetRegistryString(rootKey, RegistryKeySetting, GetItemRegValName(index), GetItemDefStrVal(index));
                }
            }

            private void SetValue(OptionsValue index, string value)
            {
                using (Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.RegistryKey.OpenBaseKey(EZ_Std.RootKeyToHive(GetRootRegKeyForParm(index)), Microsoft.Win32.RegistryView.Registry32))
                {
                    NoExceptions.SetRegistryString(rootKey, RegistryKeySetting, GetItemRegValName(index), value);
                }
            }
        }

        /// <summary>
        /// Same pattern for MultiString values. There is no per-item default, so a missing value
        /// yields the empty array that GetRegistryStrings falls back to.
        /// </summary>
        public class OptionsStrings
        {
            public string[] this[OptionsValue index]
            {
                get
                {
                    return GetValue(index);
                }

                set
                {
                    SetValue(index, value);
                }
            }

            private string[] GetValue(OptionsValue index)
            {
                using (Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.RegistryKey.OpenBaseKey(EZ_Std.RootKeyToHive(GetRootRegKeyForParm(index)), Microsoft.Win32.RegistryView.Registry32))
                {
                    return NoExceptions.GetRegistryStrings(rootKey, RegistryKeySetting, GetItemRegValName(index));
                }
            }

            private void SetValue(OptionsValue index, string[] values)
            {
                using (Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.RegistryKey.OpenBaseKey(EZ_Std.RootKeyToHive(GetRootRegKeyForParm(index)), Microsoft.Win32.RegistryView.Registry32))
                {
                    NoExceptions.SetRegistryStrings(rootKey, RegistryKeySetting, GetItemRegValName(index), values);
                }
            }
        }

        /// <summary>
        /// The shared instances through which option values are read and written, for example
        /// m_intOpts[OptionsValue.ovHTMLExportType].
        /// </summary>
        public static readonly OptionsInt m_intOpts = new OptionsInt();
        public static readonly OptionsString m_stringOpts = new OptionsString();
        public static readonly OptionsStrings m_stringsOpts = new OptionsStrings();

        /// <summary>
        /// Each entry gives the option, a one-character kind, its registry value name, the integer
        /// default read by GetItemDefIntVal and the string default read by GetItemDefStrVal.
        /// Lookups index this array by (int)OptionsValue, so the entries must keep the enum's
        /// order, and a new option needs an entry at the matching position.
        /// </summary>
        public static readonly OptionsItemDescr[] m_ItemsDescr = new OptionsItemDescr[]
		{
			new OptionsItemDescr(OptionsValue.ovVideo, 'I', "Video", DefVideo, ""),
			new OptionsItemDescr(OptionsValue.ovAudio, 'I', "Audio", DefAudio, ""),
			new OptionsItemDescr(OptionsValue.ovShowDate, 'I', "ShowDateOnBookmark", 0, ""),
			new OptionsItemDescr(OptionsValue.ovUseDebug, 'I', "UseDebugLog", 0, ""),
			new OptionsItemDescr(OptionsValue.ovAccording, 'I', "AccordingFileName", 0, ""),
			new OptionsItemDescr(OptionsValue.ovSort, 'I', "Sort", 1, ""),
			new OptionsItemDescr(OptionsValue.ovActionSorted, 'I', "ActionSorted", 0, ""),
			new OptionsItemDescr(OptionsValue.ovDelayCreateBookmark, 'I', "DelayCreateBookmark", 500, ""),
			new OptionsItemDescr(OptionsValue.ovShowToolbarAlways, '-', "ShowToolbarAlways", 1, ""),
			new OptionsItemDescr(OptionsValue.ovLogFileName, 'S', "LogFile", 0, ""),
			new OptionsItemDescr(OptionsValue.ovAudioCodec, 'I', "AudioCodec", -1, ""),
			new OptionsItemDescr(OptionsValue.ovAudioFormat, 'I', "AudioFormat", 0, ""),
			new OptionsItemDescr(OptionsValue.ovVideoCodec, 'I', "VideoCodec", -1, ""),
			new OptionsItemDescr(OptionsValue.ovVideoWidth, 'I', "VideoWidth", 320, ""),
			new OptionsItemDescr(OptionsValue.ovVideoHeight, 'I', "VideoHeight", 240, ""),
			new OptionsItemDescr(OptionsValue.ovVideoBitrate, 'I', "VideoBitrate", 100000, ""),
			new OptionsItemDescr(OptionsValue.ovVideoFPS, 'I', "VideoFSP", 25, ""),
			new OptionsItemDescr(OptionsValue.ovKeepVideoFormat, 'I', "VideoKeepFormat", -1, ""),
			new OptionsItemDescr(OptionsValue.ovVoteYes, 'S', "VoteYes", 0, "Yes"),
			new OptionsItemDescr(OptionsValue.ovVoteNo, 'S', "VoteNo", 0, "No"),
			new OptionsItemDescr(OptionsValue.ovVoteAbstain, 'S', "VoteAbstrain", 0, "Abstain"),
			new OptionsItemDescr(OptionsValue.ovVoteAbsent, 'S', "VoteAbsent", 0, "Absent"),
			new OptionsItemDescr(OptionsValue.ovVoteExcused, 'S', "VoteExcused", 0, "Excused"),
			new OptionsItemDescr(OptionsValue.ovVoteUnanimously, 'S', "VoteUnanimously", 0, "Motion passed unanimously."),
			new OptionsItemDescr(OptionsValue.ovVotingForAll, 'I', "VotingForAll", 1, ""),
			new OptionsItemDescr(OptionsValue.ovPresentForAll, 'I', "PresentForAll", 1, ""),
			new OptionsItemDescr(OptionsValue.ovVoteYesForAll, 'I', "VoteYesForAll", 1, ""),
			new OptionsItemDescr(OptionsValue.ovVoteSynch, 'I', "VoteSynch", 0, ""),
			new OptionsItemDescr(OptionsValue.ovVoteRandom, 'I', "VoteRandom", 0, ""),
			new OptionsItemDescr(OptionsValue.ovVoteOrder, 'I', "VoteOrder", 0, ""),
			new OptionsItemDescr(OptionsValue.ovViewWord2007, 'I', "ViewWord2007", 1, ""),
			new OptionsItemDescr(OptionsValue.ovBookmarkWordBeforeFormText, 'I', "BookmarkWordBeforeFormText", 0, ""),
			new OptionsItemDescr(OptionsValue.ovBookmarkHtmlIncludeDate, 'I', "BookmarkHtmlIncludeDate", 0, ""),
			new OptionsItemDescr(OptionsValue.ovBookmarkHtmlIncludeTime, 'I', "BookmarkHtmlIncludeTime", 0, ""),
			new OptionsItemDescr(OptionsValue.ovBookmarkOffset, 'I', "BookmarkOffset", 0, ""),
			new OptionsItemDescr(OptionsValue.ovMediaMBR, 'I', "UseMBR", 0, ""), // способ записи: 1 - MBR, 0 - обычный
            new OptionsItemDescr(OptionsValue.ovHtmlWebLocations, 'A', "HtmlWebLocations", 0, ""),
			new OptionsItemDescr(OptionsValue.ovHtmlWebLocation, 'S', "HtmlWebLocation", 0, ""), // Последний каталог сохранения HTML-отчета
            new OptionsItemDescr(OptionsValue.ovViewToolbar, 'I', "ViewToolbar", 0, ""),
			new OptionsItemDescr(OptionsValue.ovMBRAudioCodec, 'I', "MBRAudioCodec", 0, ""),
			new OptionsItemDescr(OptionsValue.ovMBRVideoCodec, 'I', "MBRVideoCodec", 0, ""),
			new OptionsItemDescr(OptionsValue.ovMBRUseAudio, 'I', "MBRUseAudio", 1, ""),
			new OptionsItemDescr(OptionsValue.ovMBRUseVideo, 'I', "MBRUseVideo", 1, ""),
			new OptionsItemDescr(OptionsValue.ovBitrateEnabled, 'I', "Enabled", 1, ""),
			new OptionsItemDescr(OptionsValue.ovPrintType, 'S', "PrintType", 0, "A"),
			new OptionsItemDescr(OptionsValue.ovPDFLocations, 'A', "PDFLocations", 0, ""),
			new OptionsItemDescr(OptionsValue.ovPDFLocation, 'S', "PDFLocation", 0, ""),
			new OptionsItemDescr(OptionsValue.ovHTMLExportType, 'I', "HTMLExportType", 0, ""),
			new OptionsItemDescr(OptionsValue.ovPDFExportType, 'I', "PDFExportType", 2, ""),// Способ экспорта в pdf: 0 - внутренний Advance Reader, 1 - внешний Acrobat, 2 - встроенный в Word
			new OptionsItemDescr(OptionsValue.ovH264UserSettings, 'I', "H264UserSettings", 0, ""),
			new OptionsItemDescr(OptionsValue.ovH264FFmpegFileName, 'S', "H264FFmpegFileName", 0, ""), // Последний путь и имя ffmpeg.exe
			new OptionsItemDescr(OptionsValue.ovH264FFmpegFileNameChecked, 'S', "H264FFmpegFileNameChecked", 0, ""),
			new OptionsItemDescr(OptionsValue.ovH264AudioUserSettings, 'I', "H264AudioUserSettings", 0, ""),
			new OptionsItemDescr(OptionsValue.ovH264AudioSampleRate, 'I', "H264AudioSampleRate", 22050, ""),
			new OptionsItemDescr(OptionsValue.ovH264AudioBitRate, 'I', "H264AudioBitRate", 20, ""), // kb/s
			new OptionsItemDescr(OptionsValue.ovH264AudioCompatiiPhone, 'I', "H264AudioCompatiiPhone", 1, ""),
			new OptionsItemDescr(OptionsValue.ovH264AudioCompatiiPad, 'I', "H264AudioCompatiiPad", 1, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoUserSettings, 'I', "H264VideoUserSettings", 0, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoChangeFrameRate, 'I', "H264VideoChangeFrameRate", 0, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoFrameRate, 'I', "H264VideoFrameRate", 15, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoChangeFrameSize, 'I', "H264VideoChangeFrameSize", 0, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoFrameWidth, 'I', "H264VideoFrameWidth", 320, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoFrameHeight, 'I', "H264VideoFrameHeight", 240, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoBitRateType, 'I', "H264VideoBitRateType", 0, ""), // 0-kbps, 1-MBPP
			new OptionsItemDescr(OptionsValue.ovH264VideoBitRateKbps, 'I', "H264VideoBitRateKbps", 256, ""), //kb/s
			new OptionsItemDescr(OptionsValue.ovH264VideoBitRateMbpp, 'I', "H264VideoBitRateMbpp", 140, ""), // Mega Bit Per Pixel * 100
			new OptionsItemDescr(OptionsValue.ovH264VideoProfile, 'I', "H264VideoProfile", 1, ""),
			new OptionsItemDescr(OptionsValue.ovH264VideoSpeedPreset, 'S', "H264VideoSpeedPreset", 0, "faster"),
			new OptionsItemDescr(OptionsValue.ovAccordingFolder, 'I', "AccordingFolderName", 0, ""),
			new OptionsItemDescr(OptionsValue.ovUsePDFStartBM, 'I', "PDFExportStartBM", 0, ""),
			new OptionsItemDescr(OptionsValue.ovExportHtmlForMac, 'I', "ExportHtmlForMac", -1, ""),
			new OptionsItemDescr(OptionsValue.ovActiveGroup, 'S', "ActiveGroup", 0, "Default"),

            new OptionsItemDescr(OptionsValue.ovUndocSaveTmp, 'I', "UndocSaveTmp", 0, ""),
            new OptionsItemDescr(OptionsValue.ovUndocNoUseHtmlFlt, 'I', "UndocNoUseHtmlFlt", 0, ""),
            new OptionsItemDescr(OptionsValue.ovUndocFFmpegAacEncoder, 'S', "UndocFFmpegAacEncoder", 0, "aac -strict experimental"), // [aac -strict experimental][libvo_aacenc], [libvo_aacenc]
            new OptionsItemDescr(OptionsValue.ovHtmlPlayerSize, 'S', "HtmlPlayerSize", 0, ""),
            new OptionsItemDescr(OptionsValue.ovHotKeyAddRollCall, 'I', "HotKeyAddRollCall", -1, ""),
            new OptionsItemDescr(OptionsValue.ovHotKeyAddMotion, 'I', "HotKeyAddMotion", -1, ""),
            new OptionsItemDescr(OptionsValue.ovHotKeyAddVoteResult, 'I', "HotKeyAddVoteResult", -1, ""),
            new OptionsItemDescr(OptionsValue.ovHotKeyAddBookmark, 'I', "HotKeyAddBookmark", -1, ""),
            new OptionsItemDescr(OptionsValue.ovHotKeyExportToHTML, 'I', "HotKeyExportToHTML", -1, ""),
            new OptionsItemDescr(OptionsValue.ovHotKeyExportToPDF, 'I', "HotKeyExportToPDF", -1, ""),
            new OptionsItemDescr(OptionsValue.ovHotKeySaveWithoutBookmarks, 'I', "HotKeySaveWithoutBookmarks", -1, ""),

            new OptionsItemDescr(OptionsValue.ovInsTimeWithBm, 'I', "InsTimeWithBm", 0, ""),
            new OptionsItemDescr(OptionsValue.ovInsDateTimeWithBm, 'I', "InsDataTimeWithBm", 0, ""),
            new OptionsItemDescr(OptionsValue.ovExpVideoBitRateType, 'I', "ExpVideoBitRateType", 0, ""),
            new OptionsItemDescr(OptionsValue.ovExpVideoBitRatembpp, 'I', "ExpVideoBitRatembpp", 160, ""), // 1.6 
            new OptionsItemDescr(OptionsValue.ShowConfiguratorFile, 'I', "ShowConfiguratorFile", 0, ""),
            new OptionsItemDescr(OptionsValue.ShowConfiguratorTab, 'S', "ShowConfiguratorTab", 0, ""),
            new OptionsItemDescr(OptionsValue.Log_PdfExp, 'I', "LogPdfExp", 0, ""),
            new OptionsItemDescr(OptionsValue.DCRToolBarPositionMode, 'I', "ToolBarPositionMode", 0, "")
		};

        /// <summary>
        /// RTF, Adobe and Word are aliases holding the same values 0, 1 and 2, so either name
        /// compares equal; ToString on such a value may return either name.
        /// </summary>
        public enum PdfExpType
        {
            PdfExpInternal,
            PdfExpAdobe,
            PdfExpWord,
            RTF = PdfExpInternal,
            Adobe = PdfExpAdobe,
            Word = PdfExpWord
        }

        /// <summary>
        /// ovActionSorted: 0 keeps the actions sorted, 1 keeps the user's order.
        /// </summary>
        public enum SortingTypesActions
        {
            Alphabetical = 0,
            Manual = 1
        }
    }

    /// <summary>
    /// Shows each error message box at most once per process, keyed by a type string from the
    /// caller.
    /// </summary>
    public static class OnceErrMess
    {
        public static void ErrMessIfNeed(string sType, string sTitle, string sMess)
        {
            // Only the check and the insert are locked, so two threads with the same key cannot
            // both pass. MessageBox.Show runs outside the lock and does not block other callers.
            lock (m_lockThis)
            {
                if (m_KeyList.ContainsKey(sType))
                    return;
                m_KeyList.Add(sType, true);
            }
            // The caption is the product name followed by sTitle, for example "DCR2 Recording
            // System error".
            MessageBox.Show(sMess, "DCR2 Recording System " + sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Keys by the message text itself, so two different exceptions with identical messages
        /// share one box.
        /// </summary>
        public static void ErrMessIfNeed(string sMess)
        {
            ErrMessIfNeed("MessText: " + sMess, "error", sMess);
        }

        /// <summary>
        /// Keys are never removed, so a suppressed message stays suppressed for the life of the
        /// process.
        /// </summary>
        static private readonly Dictionary<string, bool> m_KeyList = new Dictionary<string, bool>();
        static private readonly object m_lockThis = new object();
    }

    public static class RegErrMess
    {
        public enum RegOp { RegRead, RegWrite };

        /// <summary>
        /// The key joins the operation, the root key and the subkey. A failed read under
        /// CurrentUser gives "RegErrMess
        /// RegReadHKEY_CURRENT_USER\Software\NorvaLia\CALRAFEN\Settings". The value name is not
        /// part of the key, so failures on different values under one key show a single box.
        /// </summary>
        public static void ErrMessIfNeed(Microsoft.Win32.RegistryKey rootKey, string sSubKey, RegOp regOp, Exception ex)
        {
            OnceErrMess.ErrMessIfNeed("RegErrMess " + regOp + rootKey + @"\" + sSubKey, "error", ex.Message);
        }
    }

    public static class NoExceptions
    {
        /// <summary>
        /// While this is nonzero, GetRegistryVal skips its exception log but still reports through
        /// RegErrMess.
        /// </summary>
        public static int m_iInLogging;

        /// <summary>
        /// Wraps EZ_Std.RegKey.GetVal so that any exception becomes defVal, which means the caller
        /// cannot tell a failure from a stored default.
        /// </summary>
        static public object GetRegistryVal(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName, object defVal)
        {
            try
            {
                return EZ_Std.RegKey.GetVal(rootKey, keyName, valueName, defVal);
            }
            catch (Exception ex)
            {
                if (m_iInLogging == 0)
                    Logger.OutputExceptionPnt(ex, "UC2ZC7JA3I32ZSYF");
                RegErrMess.ErrMessIfNeed(rootKey, keyName, RegErrMess.RegOp.RegRead, ex);
            }
            return defVal;
        }

        /// <summary>
        /// Write counterpart of GetRegistryVal: exceptions never reach the caller, and a failed
        /// write simply does not happen.
        /// </summary>
        static public void SetRegistryVal(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName, object value, Microsoft.Win32.RegistryValueKind valType)
        {
			try
			{
				EZ_Std.RegKey.SetVal(rootKey, keyName, valueName, value, valType);
			}
            catch (Exception ex)
            {
                // Access denied on LocalMachine or ClassesRoot is logged as a plain line instead
                // of an exception, and no message box follows when IsSettingsReadOnly returns
                // true. Every other failure is logged with its exception and reported once through
                // RegErrMess.
                if (ex is System.UnauthorizedAccessException
                    && (rootKey == Microsoft.Win32.Registry.LocalMachine || rootKey == Microsoft.Win32.Registry.ClassesRoot))
                {
                    Logger.OutputString("Expected exc [ZRM4PL2S7GSWVGNI]: " + ex.Message);
                    if (Options.IsSettingsReadOnly())
                        return;
                }
                else
                    Logger.OutputExceptionPnt(ex, "FWGBP8VX8BRS9RW2");
                RegErrMess.ErrMessIfNeed(rootKey, keyName, RegErrMess.RegOp.RegWrite, ex);
            }
        }

        /// <summary>
        /// The unboxing cast sits outside GetRegistryVal's try, so a value stored with another
        /// type, such as a string, throws InvalidCastException to the caller.
        /// </summary>
        static public int GetRegistryInt(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName, int defInt)
        {
            return (int)GetRegistryVal(rootKey, keyName, valueName, defInt);
        }

        static public string GetRegistryString(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName, string defString)
        {
            return (string)GetRegistryVal(rootKey, keyName, valueName, defString);
        }

        static public string[] GetRegistryStrings(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName)
        {
            // An empty array, not null, is the fallback for a missing or unreadable value.
            string[] defStrings = new string[0];
            return (string[])GetRegistryVal(rootKey, keyName, valueName, defStrings);
        }

        static public void SetRegistryInt(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName, int value)
        {
            SetRegistryVal(rootKey, keyName, valueName, value, Microsoft.Win32.RegistryValueKind.DWord);
        }

        static public void SetRegistryString(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName, string value)
        {
            SetRegistryVal(rootKey, keyName, valueName, value, Microsoft.Win32.RegistryValueKind.String);
        }

        static public void SetRegistryStrings(Microsoft.Win32.RegistryKey rootKey, string keyName, string valueName, string[] values)
        {
            SetRegistryVal(rootKey, keyName, valueName, values, Microsoft.Win32.RegistryValueKind.MultiString);
        }

        /// <summary>
        /// Swallows every exception, so a locked or protected file stays in place without notice;
        /// File.Delete does not treat a missing file as an error.
        /// </summary>
        static public void DeleteFile(string path)
        {
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Deletes the whole tree recursively. Any failure, including one that leaves the tree
        /// partly deleted, is ignored.
        /// </summary>
        static public void DeleteDirectoryTree(string path)
        {
            try
            {
                System.IO.Directory.Delete(path, true);
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Creates any missing parent folders and does nothing if the folder exists. Failures are
        /// ignored, so the folder may not exist afterwards.
        /// </summary>
        static public void CreateDirectory(string path)
        {
            try
            {
                System.IO.Directory.CreateDirectory(path);
            }
            catch (Exception) {}
        }
    }
}
