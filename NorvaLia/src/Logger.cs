/*
 * Writes timestamped, indented text lines to a shared log file, and collects a dump of machine,
 * registry and installed-software details for the log header. The first output call starts the
 * logger: it creates a named mutex, finds the default log path under the user's application-data
 * folder and writes a header that includes that dump. After that, each line is formatted and then
 * written under the mutex through one StreamWriter that is kept open. In non-debug mode, a file
 * that has grown past the size limit is cut back to its tail. OutputEnterLeave and
 * CheckRecursEnter are disposable scopes: the first logs matching enter and leave lines and
 * indents the lines between them, and the second counts nested entries into a block through an
 * IRecursCnt and logs any re-entry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

using Microsoft.Win32;

namespace NorvaLia
{
    //===============================================================================================================================================
    public static class Logger
    {
        /// <summary>
        /// Set by InitLogger before it writes the header; OutputStringInternal checks it to decide
        /// whether it still has to start the logger itself with the app name "?".
        /// </summary>
        static bool m_bInited = false;
        /// <summary>
        /// Named mutex, created once by InitLogger. Because it is named, any process that opens the
        /// same name serializes its writes to the log with this one.
        /// </summary>
        static Mutex m_LogMutex = null;
        /// <summary>
        /// Writer kept open between calls and reopened only when the target file name changes.
        /// AutoFlush is set on it, so nothing stays buffered after a write.
        /// </summary>
        static StreamWriter m_LogStrmWr = null;
        /// <summary>
        /// Path the open writer points to. Each write compares it with the chosen target to detect
        /// a switch between the debug log and the default log.
        /// </summary>
        static string m_OpenedLogFileName = String.Empty;
        /// <summary>
        /// Cached default log path. It stays empty if resolving the path failed, which turns
        /// non-debug output into a no-op and makes the next GetHiddenLogFileName call try again.
        /// </summary>
        static string m_HiddenLogFileName = String.Empty;
        /// <summary>
        /// Inserted after the time on every timestamped line, and replaced on each InitLogger call.
        /// </summary>
        static string m_appName = String.Empty;
        /// <summary>
        /// Current nesting of OutputEnterLeave scopes, shared by all threads; timestamped lines are
        /// indented by level + 1 spaces, capped at ten.
        /// </summary>
        static int m_iRecursLevel = 0;
        /// <summary>
        /// Running counter that gives each OutputEnterLeave scope its own number, so its enter and
        /// leave lines can be matched in the log.
        /// </summary>
        static int m_iCallNumb = 0;

        //-----------------------------------------------------------------------------------------------------------------------------------------------
        public static EZ_Std.WaitAndReleaseMutex LogSynchronizer ()
        {
            // OutputStringInternal puts all its file work inside a using block over the returned
            // object, so each write is bracketed by this wrapper around m_LogMutex. The mutex must
            // already exist, which InitLogger ensures.
            return new EZ_Std.WaitAndReleaseMutex (m_LogMutex);
        }
        //-----------------------------------------------------------------------------------------------------------------------------------------------
        public delegate string CalcStringFunc ();
        //.............................................................................................................................................
        public static string GetHiddenLogFileName ()
        {
            // Finds the default log path on first use, creates its folder if needed and caches the
            // path. On failure a message box shows the folder and the error, nothing is cached and
            // an empty string is returned, so a later call tries again.
            if (m_HiddenLogFileName == String.Empty)
            {
                // Path like "...\Application Data\DCR2 Recording System\log_gen_dcr2.txt"
                string sLogDirNam = string.Empty;
                try
                {
                    sLogDirNam =
                        Path.Combine (
                            Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData),
                            "DCR2 Recording System");
                    if (!Directory.Exists (sLogDirNam))
                        Directory.CreateDirectory (sLogDirNam);
                    m_HiddenLogFileName = Path.Combine (sLogDirNam, "log_gen_dcr2.txt");
                }
                catch (Exception e)
                {
                    MessageBox.Show (string.Format ("[{0}]\r\n\r\n{1}", sLogDirNam, e.Message),
                        string.Format ("{0} logger initialization error", "DCR2 Recording System"),
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return m_HiddenLogFileName;
        }
        //.............................................................................................................................................
        public static void OutputString (string message)
        {
            OutputStringInternal (message, true);
        }
        //.............................................................................................................................................
        public static void OutputString (string format, params object [] args)
        {
            // A formatting error, such as a bad placeholder index, is logged as an exception and
            // the raw format string is passed on unformatted. The exception line uses a fixed,
            // valid format, so this path does not loop back into itself.
            string sResulting = string.Empty;
            try
            {
                sResulting = string.Format (format, args);
            }
            catch (Exception e)
            {
                OutputExceptionPnt (e, "H27VM8DZGGPRW99K");
                sResulting = format;
            }
            OutputStringInternal (sResulting, true);
        }
        //.............................................................................................................................................
        public static void OutputStringNoTime (string message)
        {
            // Writes the message without the time, app name or indent; InitLogger writes its
            // header lines this way.
            OutputStringInternal (message, false);
        }
        //.............................................................................................................................................
        static void OutputStringInternal (string message, bool outTime)
        {
            // Builds the line before taking the lock. Then, under m_LogMutex, it picks the target
            // file, opens or reuses the writer, trims the file if needed and appends. Any
            // exception, including a failed open, is caught and passed to OnceErrMess together
            // with the file name, so logging does not throw to the caller.
            bool bUseDebug;
            string sFileName = string.Empty;
            try
            {
                // A false result means the mutex could not be created. The message is dropped, and
                // since m_bInited stays false, the next call tries to start the logger again.
                if (!m_bInited && !InitLogger ("?"))
                    return;
                // The indent is m_iRecursLevel + 1 spaces, capped at the ten-space literal: level
                // 0 gives one space, level 2 gives three, and level 12 gives ten. The time is
                // written as hours, minutes, seconds and hundredths, followed by the app name, the
                // indent and the message.
                string sToOutput =
                    outTime ?
                    String.Format ("{0} {1}{2}{3}",
                        DateTime.Now.ToString ("HH:mm:ss.ff"), m_appName,
                        "          ".Substring (0, (m_iRecursLevel < "          ".Length) ? (m_iRecursLevel + 1) : "          ".Length),
                        message)
                        :
                    message;
                using (LogSynchronizer ())
                {
                    // The first lambda raises the shared NoExceptions.m_iInLogging counter and the
                    // second lowers it, around the reads of the option tables below.
                    using (new EZ_Std.OnEnterAndLeave (
                        () => { Interlocked.Increment (ref NoExceptions.m_iInLogging); },
                        () => { Interlocked.Decrement (ref NoExceptions.m_iInLogging); }))
                    {
                        // A nonzero debug option sends output to the configured log file name, and
                        // that file is never trimmed. Otherwise the cached default path is used.
                        bUseDebug = Options.m_intOpts [OptionsValue.ovUseDebug] != 0;
                        if (bUseDebug)
                            sFileName = Options.m_stringOpts [OptionsValue.ovLogFileName];
                        else
                            sFileName = m_HiddenLogFileName;
                    }
                    // An empty name, from an unset option or a failed default path, drops the line
                    // without any message.
                    if (sFileName.Length == 0)
                        return;
                    string sErrMessIfTruncHasFailed = string.Empty;
                    string sFromExFileContent = string.Empty;
                    // The old writer is closed first so the previous file is released before the
                    // new one is opened.
                    if (m_LogStrmWr != null && m_OpenedLogFileName != sFileName)
                    {
                        m_LogStrmWr.Close ();
                        m_LogStrmWr = null;
                    }
                    if (m_LogStrmWr == null)
                    {
                        // OpenOrCreate keeps any existing content. FileShare.ReadWrite lets other
                        // processes, and the read stream used for trimming below, open the same
                        // file at the same time.
                        m_LogStrmWr = new StreamWriter (new FileStream (sFileName,
                            FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite), Encoding.Default);
                        m_LogStrmWr.AutoFlush = true;
                        m_OpenedLogFileName = sFileName;
                    }
                    // Measured on the file itself, so lines appended by other writers are counted
                    // too.
                    long lLength = m_LogStrmWr.BaseStream.Length;
                    // Trimming applies only to the default log. Once it exceeds
                    // Options.LOGGER_MAX_LOG_SIZE, the last 512 KiB are kept and the rest is
                    // discarded. For example, a file of 3,000,000 bytes is read from offset
                    // 3,000,000 - 524,288 = 2,475,712.
                    if (!bUseDebug && lLength > Options.LOGGER_MAX_LOG_SIZE)
                    {
                        try
                        {
                            using (Stream r1 = new FileStream (sFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                r1.Seek (lLength - 512 * 1024, SeekOrigin.Begin);
                                using (TextReader r = new StreamReader (r1, Encoding.Default))
                                {
                                    // The first line read from that offset is usually cut in the
                                    // middle, so it is skipped and the kept tail starts on a whole
                                    // line.
                                    r.ReadLine ();
                                    sFromExFileContent = r.ReadToEnd ();
                                }
                            }
                            // The file is emptied only after the tail is in memory. If reading
                            // throws, the file is left as it is and the error text is written
                            // instead.
                            m_LogStrmWr.BaseStream.SetLength (0);
                        }
                        catch (Exception e)
                        {
                            sErrMessIfTruncHasFailed = string.Format ("Exc at log trunc: {0}", e.Message);
                        }
                    }
                    // The writer is kept open and the file is shared, so the position is moved to
                    // the current end before each write. This also brings it back to zero after
                    // SetLength(0).
                    m_LogStrmWr.BaseStream.Seek (0, SeekOrigin.End);
                    // After a trim, the kept tail is written back first, then any trim error, then
                    // the new line, which keeps the log in time order.
                    if (sFromExFileContent.Length != 0)
                        m_LogStrmWr.WriteLine (sFromExFileContent);
                    if (sErrMessIfTruncHasFailed.Length != 0)
                        m_LogStrmWr.WriteLine (sErrMessIfTruncHasFailed);
                    m_LogStrmWr.WriteLine (sToOutput);
                }
            }
            catch (Exception e)
            {
                OnceErrMess.ErrMessIfNeed ("Logger 1",
                    "logger error", string.Format ("[{0}]\r\n\r\n{1}", sFileName, e.Message));
            }
        }
        //.............................................................................................................................................
        public static void OutputExceptionPnt (Exception e, string PntName)
        {
            // Writes the fixed point name next to EZ_Std.FullExceptionDescr's text for the
            // exception, so each entry can be traced back to its call site through that marker.
            OutputString ("EXCEPTION [{0}]: {1}", PntName, EZ_Std.FullExceptionDescr (e));
        }
        //.............................................................................................................................................
        /// <summary>
        /// Use this to check things in debug.
        /// Outputs a message if condition is failed, then asserts the condition.
        /// </summary>
        /// <param name="sPntName"></param>
        /// <param name="bCond"></param>
        public static void Assert (string sPntName, bool bCond)
        {
            // The failure is logged before EZ_Std.Assert runs, so the point name is on record
            // whatever that call does; a true condition logs nothing.
            if (!bCond)
                OutputString ("!!! Assert !!! [{0}]", sPntName);
            EZ_Std.Assert (bCond);
        }
        //.............................................................................................................................................
        public static bool InitLogger (string appName)
        {
            // May be called more than once. The first successful call writes a separator, the
            // start line and the SystemInfo dump; later calls only replace the app name and write
            // the start line.
            string sInitMess =
                String.Format ("{0} {1} [{2}] log started.", DateTime.Now.ToString ("yyyy.MM.dd HH:mm:ss"), appName, "DCR2 Recording System");
            // The mutex is created once and kept. If creation throws, the error is reported and
            // false is returned before m_bInited is set, so the logger tries to start again later.
            if (m_LogMutex == null)
            {
                try
                {
                    m_LogMutex = new Mutex (false, "{0159DCC0-9D03-4615-8543-A1D8078C480F}");
                }
                catch (Exception e)
                {
                    OnceErrMess.ErrMessIfNeed ("Logger 2 " + e.Message,
                        "logger error", e.Message);
                    return false;
                }
            }
            m_appName = appName;
            if (m_bInited)
                OutputStringNoTime (sInitMess);
            else
            {
                // Must be set before the writes below: each of them goes through
                // OutputStringInternal, which would otherwise call InitLogger again and recurse.
                m_bInited = true;
                // Called only to fill the cached default path that OutputStringInternal reads; its
                // return value is not needed here.
                GetHiddenLogFileName ();
                OutputStringNoTime ("=============================");
                OutputStringNoTime (sInitMess);
                OutputStringNoTime (SystemInfo ());
            }
            return true;
        }
        //.............................................................................................................................................
        public static string SystemInfo ()
        {
            /// MSDN "Driver and Kernel Tool Developers".
            /// Version numbers:
            /// 5.0 Windows 2000
            /// 5.1 Windows XP
            /// 5.2 Windows Server 2003
            /// 6.0 Windows Vista, Server 2008
            StringBuilder sbReturning = new StringBuilder ();
            // Collects the header text: process path and bitness, OS version, registry subtrees,
            // framework details, install folder listing, processor, memory, user name and Word
            // data. Sections that can fail on their own have their own try blocks. Anything else
            // that throws ends the dump with the exception text, so the method returns text
            // instead of throwing.
            try
            {
                // Path like "C:\Program Files\DC Replay\DCRECREPLAY.exe", 32 bit
                // as per http://stackoverflow.com/questions/336633/how-to-detect-on-windows-pc-or-mono-linux
                sbReturning.AppendFormat ("[{0}], {1} bit", Process.GetCurrentProcess ().MainModule.FileName, IntPtr.Size * 8);
                sbReturning.AppendLine ();
                // Such data like "Microsoft Windows NT 5.1.2600.65536"
                sbReturning.AppendFormat ("{0}, {1} bit", Environment.OSVersion.ToString (), EZ_Std.Is64BitWindows () ? 64 : 32);
                sbReturning.AppendLine ();
                RegistryKey[] RootKeys = { Registry.LocalMachine, Registry.CurrentUser };
                String[] DCR_SvcNames = { "Software\\NorvaLia\\CALRAFEN", "Software\\NorvaLia\\LibertyMeetingPlayer", "Software\\NorvaLia\\LibertyMeetingRecorder" };
                // Each of the three product keys is dumped under both roots, six calls in all.
                foreach (RegistryKey RootKey in RootKeys)
                    foreach (String sDCRName in DCR_SvcNames)
                        EZ_Std.RegTreeForPrint32and64 (sbReturning, RootKey, sDCRName, 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "TypeLib\\{08B684B5-FCA9-4E08-A4DA-2414AE720491}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "TypeLib\\{3598BA42-A550-4C93-854C-13FF2B53E99E}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "TypeLib\\{3C3A3746-9246-49EE-BA4C-112AB5349CD2}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "TypeLib\\{67613FD9-E26B-40DF-A99B-2D96D8357F7C}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "CLSID\\{75B7127D-D31D-4B3D-9098-DA0826A4730C}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "CLSID\\{A0418111-CD85-4969-8385-297EC9EBB3A8}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "CLSID\\{AD9270F2-D646-4290-A7AE-09077CDBE140}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "CLSID\\{bbebb624-bb01-4d53-9986-47d09d4ad3d6}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "CLSID\\{FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "PelviVan.Connect", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.LocalMachine, "SOFTWARE\\Microsoft\\Office\\Word\\Addins\\PelviVan.Connect", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.CurrentUser, "SOFTWARE\\Microsoft\\Office\\Word\\Addins\\PelviVan.Connect", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "Interface\\{00020970-0000-0000-C000-000000000046}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "TypeLib\\{00020905-0000-0000-C000-000000000046}", 100);
                EZ_Std.RegTreeForPrint32and64 (sbReturning, Registry.ClassesRoot, "CLSID\\{00020424-0000-0000-C000-000000000046}", 100);
                GetNetFrameworkVer (sbReturning);
                EZ_Std.RegValForPrint (sbReturning, Registry.LocalMachine, "HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0", "", 100, "Identifier", "ProcessorNameString", "~MHz");
                EZ_Std.RegValForPrint (sbReturning, Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", "", 100, "PROCESSOR_ARCHITECTURE", "PROCESSOR_IDENTIFIER");
                try
                {
                    string sDir;
                    // The install path is read through the 32-bit registry view. A missing value
                    // yields an empty string, which DirectoryInfo rejects, so the listing is
                    // replaced by its exception line.
                    using (RegistryKey r = RegistryKey.OpenBaseKey (RegistryHive.LocalMachine, RegistryView.Registry32))
                        sDir = NoExceptions.GetRegistryString (r, "Software\\NorvaLia\\CALRAFEN", "path", string.Empty);
                    DirectoryInfo di = new DirectoryInfo (sDir);
                    sbReturning.AppendFormat ("Inst dir: [{0}]", di.FullName);
                    sbReturning.AppendLine ();
                    FileInfo[] fis = di.GetFiles ();
                    int i = 0;
                    foreach (var fi in fis)
                    {
                        // Each file gets a 1-based index right-aligned in three columns, its last
                        // write time, and its size right-aligned in nine columns. For example,
                        // file 7 with 1234 bytes shows as "  7" and "     1234".
                        sbReturning.AppendFormat ("{0,3}: {1}{2,9}  {3}", ++i,
                            fi.LastWriteTime.ToString ("yyyy.MM.dd HH:mm:ss"), fi.Length, fi.Name);
                        sbReturning.AppendLine ();
                    }
                }
                catch (Exception e)
                {
                    sbReturning.AppendFormat ("List of inst dir - Exc: {0}", e.Message);
                    sbReturning.AppendLine ();
                }
                try
                {
                    // http://stackoverflow.com/a/1679165, ManagementObjectSearcher vs 64 & 32 bit !!
                    ManagementObjectSearcher Processors = new ManagementObjectSearcher ("select * from Win32_Processor");
                    // So let's wrap invalid strings by an exception trap.
                    foreach (ManagementObject Proc in Processors.Get ())
                    {
                        sbReturning.AppendLine (Proc.ToString ());
                        // Only eight processor properties are written, one per line, in the form
                        // name=[value].
                        foreach (PropertyData Prop in Proc.Properties)
                            if (Prop.Name == "AddressWidth"
                                    || Prop.Name == "CurrentClockSpeed"
                                    || Prop.Name == "DataWidth"
                                    || Prop.Name == "Description"
                                    || Prop.Name == "MaxClockSpeed"
                                    || Prop.Name == "Name"
                                    || Prop.Name == "NumberOfCores"
                                    || Prop.Name == "NumberOfLogicalProcessors"
                                    )
                            {
                                sbReturning.AppendFormat ("  {0}=[{1}]", Prop.Name, Prop.Value);
                                sbReturning.AppendLine ();
                            }
                    }
                }
                catch (Exception e)
                {
                    sbReturning.AppendFormat ("Win32_Processor - Exc: {0}", e.Message);
                    sbReturning.AppendLine ();
                }
                // http://stackoverflow.com/questions/105031/how-do-you-get-total-amount-of-ram-the-computer-has
                InternalMemoryStatus Ims = new InternalMemoryStatus ();
                // Bytes are converted to whole megabytes by integer division; for example,
                // 8,589,934,592 bytes give 8192 MB.
                sbReturning.AppendFormat ("RAM: total {0} MB, free {1} MB", Ims.TotalPhysicalMemory / 1024 / 1024, Ims.AvailablePhysicalMemory / 1024 / 1024);
                sbReturning.AppendLine ();
                sbReturning.AppendFormat ("User: {0}", System.Environment.UserName);
                sbReturning.AppendLine ();
                GetOfficeVersions (sbReturning);
            }
            catch (Exception e)
            {
                // Appended as plain text, so braces in the exception message are kept as they are.
                sbReturning.Append (e.ToString ());
                sbReturning.AppendLine ();
            }
            return sbReturning.ToString ();
        }
        //.............................................................................................................................................
        static void GetOfficeVersions (StringBuilder sbAppended)
        {
            // Example: last Word version, it can be "Word.Application.15".
            // Word.Application\\CurVer:
            EZ_Std.RegValForPrint32and64 (sbAppended, Registry.ClassesRoot, @"Word.Application\CurVer", 100, "");
            // The current Word.Application ProgID ends in a version number, and the text after the
            // last dot becomes the Office key version: "Word.Application.15" gives "15" and iVer
            // 15. A missing value defaults to ".0", which gives 0. Text that is not a number ends
            // the method early.
            string sAppProgID = NoExceptions.GetRegistryString (Registry.ClassesRoot, @"Word.Application\CurVer", "", ".0");
            sAppProgID = sAppProgID.Substring (sAppProgID.LastIndexOf ('.') + 1);
            int iVer;
            if (!int.TryParse (sAppProgID, out iVer))
                return;
            string sModKey = string.Format (@"SOFTWARE\Microsoft\Office\{0}.0\Common\InstallRoot", sAppProgID);
            EZ_Std.RegTreeForPrint32and64 (sbAppended, Registry.LocalMachine, sModKey, 100);
            // The InstallRoot Path value is the folder where winword.exe is looked for below; it
            // is empty when absent.
            string sWordDir = NoExceptions.GetRegistryString (Registry.LocalMachine, sModKey, "Path", string.Empty);
            // ******** COMMON DLL 
            sModKey = string.Format (@"SOFTWARE\Microsoft\Office\{0}.0\Common\FilesPaths", sAppProgID);
            EZ_Std.RegValForPrint32and64 (sbAppended, Registry.LocalMachine, sModKey, 100, "mso.dll");
            string sMsoDLLpath = NoExceptions.GetRegistryString (Registry.LocalMachine, sModKey, "mso.dll", string.Empty);
            string sVersionInfo;
            // ******** winword.exe
            if (sWordDir.Length > 0)
            {
                // Version info is read only if an install path was found. A read failure is
                // written as text instead of being thrown.
                sWordDir = Path.Combine (sWordDir, @"winword.exe");
                try
                {
                    sVersionInfo = FileVersionInfo.GetVersionInfo (sWordDir).ToString ();
                }
                catch
                    (Exception e)
                {
                    sVersionInfo = string.Format ("Exc in [{0}] ver info:\r\n{1}\r\n{2}\r\n",
                        sWordDir, e.GetType ().ToString (), e.Message);
                }
                sbAppended.AppendLine ("--");
                sbAppended.Append (sVersionInfo);
                sbAppended.AppendLine ("--");
            }
            // ******** mso.dll, version info is read for Word.Application.10 and above.
            if (iVer > 9 && sMsoDLLpath.Length > 0)
            {
                try
                {
                    sVersionInfo = FileVersionInfo.GetVersionInfo (sMsoDLLpath).ToString ();
                }
                catch (Exception e)
                {
                    sVersionInfo = string.Format ("Exc in [{0}] ver info:\r\n{1}\r\n{2}\r\n",
                        sMsoDLLpath, e.GetType ().ToString (), e.Message);
                }
                sbAppended.Append (sVersionInfo);
                sbAppended.AppendLine ("--");
            }
            // Security settings for the same version are read from the current user's hive.
            sModKey = string.Format (@"SOFTWARE\Microsoft\Office\{0}.0\Word\Security", sAppProgID);
            EZ_Std.RegValForPrint (sbAppended, Registry.CurrentUser, sModKey, "", 100);
            // Guids for MSI packages, http://msdn.microsoft.com/en-us/library/ff731886.aspx
            string sProd = @"Installer\Products";
            sbAppended.AppendFormat (@"HKCR\{0}:", sProd);
            sbAppended.AppendLine ();
            string[] ProdIds;
            // Opened read-only, with only query and enumerate rights; a missing key gives an empty
            // product list.
            using (RegistryKey r = Registry.ClassesRoot.OpenSubKey (sProd, RegistryKeyPermissionCheck.ReadSubTree,
                RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys))
            {
                if (r == null)
                    ProdIds = new string[0];
                else
                    ProdIds = r.GetSubKeyNames ();
            }
            // Order of indexes is obscure, so let's print all and select by name
            foreach (string sProdId in ProdIds)
            {
                using (RegistryKey prod = Registry.ClassesRoot.OpenSubKey (sProd + "\\" + sProdId, RegistryKeyPermissionCheck.ReadSubTree,
                    RegistryRights.QueryValues))
                {
                    string sProdName = prod.GetValue ("ProductName") as string;
                    if (sProdName == null)
                        continue;
                    // A product is printed if its name contains "Office" or its ID matches one of
                    // the fixed IDs. Products without a ProductName value are skipped.
                    if (!sProdName.Contains ("Office")
                            && EZ_Std.CompareNoCase (sProdId, "904000001E872D116BF00006799C897E") != 0
                            && EZ_Std.CompareNoCase (sProdId, "9040110900063D11C8EF10054038389C") != 0
                            && EZ_Std.CompareNoCase (sProdId, "901200000014000000000000000FF1CE") != 0
                            && EZ_Std.CompareNoCase (sProdId, "00002109030000000000000000F01FEC") != 0
                            && EZ_Std.CompareNoCase (sProdId, "00002109410000000000000000F01FEC") != 0
                            && EZ_Std.CompareNoCase (sProdId, "00004119210000000000000000F01FEC") != 0
                            && EZ_Std.CompareNoCase (sProdId, "00004119210000000100000000F01FEC") != 0
                            && EZ_Std.CompareNoCase (sProdId, "00004119110000000000000000F01FEC") != 0
                            )
                        continue;
                    sbAppended.AppendFormat ("{0}: [{1}]", sProdId, sProdName);
                    sbAppended.AppendLine ();
                }
            }
        }
        //.............................................................................................................................................
        static void GetNetFrameworkVer (StringBuilder sbAppended)
        {
            // 2.0.50727
            // http://msdn.microsoft.com/en-us/library/83hdb76t.aspx
            // v4
            // http://blogs.msdn.com/b/heaths/archive/2010/07/29/determining-if-net-clr-4-0-install-was-successful.aspx
            EZ_Std.RegValForPrint (sbAppended, Registry.LocalMachine, "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP", "", 100);
            // Dumps the values of the framework setup key, then the SP value of each of its
            // subkeys. A missing key ends the method without output, and any other error is
            // appended as one line.
            try
            {
                using (RegistryKey r = Registry.LocalMachine.OpenSubKey (@"SOFTWARE\Microsoft\NET Framework Setup\NDP", RegistryKeyPermissionCheck.ReadSubTree,
                    RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys))
                {
                    if (r == null)
                        return;
                    foreach (string sSubKey in r.GetSubKeyNames ())
                        EZ_Std.RegValForPrint (sbAppended, Registry.LocalMachine, "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\" + sSubKey, "", 100, "SP");
                }
            }
            catch (Exception e)
            {
                sbAppended.AppendFormat ("Exc in get .Net ver: {0}", e.Message);
                sbAppended.AppendLine ();
            }
        }
        //.............................................................................................................................................
        public class OutputEnterLeave : IDisposable
        {
            /// <summary>
            /// Name written on both the enter and the leave line.
            /// </summary>
            string m_sEnteringFuncName;
            /// <summary>
            /// Optional callback run at disposal; its text is added to the leave line, for example
            /// a result that is only known by then.
            /// </summary>
            CalcStringFunc m_CalcLeaveInfo;
            /// <summary>
            /// Number taken from m_iCallNumb at construction and written on both the enter and the
            /// leave line.
            /// </summary>
            int m_iEnterNumb;

            /// <summary>
            /// The enter line is logged before m_iRecursLevel is raised, and Dispose lowers the
            /// level before logging the leave line. Both lines therefore share one indent, and
            /// lines written in between are indented one space more: at level 0, the enter and
            /// leave lines get one space and inner lines get two.
            /// </summary>
            public OutputEnterLeave (string sEnteringFuncName, string sEnterInfo, CalcStringFunc CalcLeaveInfo)
            {
                m_sEnteringFuncName = sEnteringFuncName;
                m_CalcLeaveInfo = CalcLeaveInfo;
                m_iEnterNumb = Interlocked.Increment (ref m_iCallNumb);
                OutputString ("/-- {0} {1}{2}", m_iEnterNumb, m_sEnteringFuncName, sEnterInfo == null ? "" : sEnterInfo);
                Interlocked.Increment (ref m_iRecursLevel);
            }
            #region IDisposable Members

            void IDisposable.Dispose ()
            {
                string s = string.Empty;
                if (m_CalcLeaveInfo != null)
                    try
                    {
                        // An exception from the callback becomes its message in brackets, so
                        // disposal still lowers the level and logs the leave line.
                        s = m_CalcLeaveInfo ();
                    }
                    catch (Exception e)
                    {
                        s = string.Format (" [{0}]", e.Message);
                    }
                Interlocked.Decrement (ref m_iRecursLevel);
                OutputString ("\\-- {0} {1}{2}", m_iEnterNumb, m_sEnteringFuncName, s);
            }

            #endregion
        }
    }

    //==================================================================================================
    /// <summary>
    /// Detects recursive entering of a block.
    /// </summary>
    public class CheckRecursEnter : IDisposable
    {
        /// <summary>
        /// Set only in IncrementLevel mode. Dispose decrements through it, so disposing an
        /// OnlyCheckLevel instance leaves the count alone.
        /// </summary>
        IRecursCnt m_RecursCntInterface;
        /// <summary>
        /// Value returned by IncrCnt on entry; 1 means no other holder of the same counter was
        /// inside the block.
        /// </summary>
        int m_iThisRecursLevel;

        /// <summary>
        /// Calls IncrCnt under the single static lock. The first entrant in IncrementLevel mode
        /// records its block name, and any later entrant reads the recorded name for its message.
        /// In OnlyCheckLevel mode DecrCnt is called at once, so the constructor only probes. The
        /// log line is written after the lock is released. Example: if IncrCnt returns 2 for Inner
        /// while Outer's name is recorded, the log reads "Recursive enter: 2, Outer, Inner".
        /// </summary>
        public CheckRecursEnter (IRecursCnt RecursCntInterface, string sBlockName, CRE_ActionType Action)
        {
            string s = string.Empty;
            lock (m_lockThis)
            {
                m_iThisRecursLevel = RecursCntInterface.IncrCnt ();
                if (m_iThisRecursLevel == 1)
                {
                    if (Action == CRE_ActionType.IncrementLevel)
                        RecursCntInterface.SetBlockName (sBlockName);
                }
                else
                    s = RecursCntInterface.GetBlockName ();
                if (Action == CRE_ActionType.IncrementLevel)
                    m_RecursCntInterface = RecursCntInterface;
                else
                    RecursCntInterface.DecrCnt ();
            }
            if(m_iThisRecursLevel != 1)
                Logger.OutputString ("Recursive enter: {0}, {1}, {2}", m_iThisRecursLevel, s, sBlockName);
        }
        /// <summary>
        /// Shorthand for IncrementLevel mode, for use in a using block whose disposal balances the
        /// count.
        /// </summary>
        public CheckRecursEnter(IRecursCnt RecursCntInterface, string sBlockName) : this(RecursCntInterface, sBlockName, CRE_ActionType.IncrementLevel)
        {
        }
        #region IDisposable Members

        void IDisposable.Dispose ()
        {
            // Takes the same static lock as the constructor, so count changes made by all
            // instances are serialized.
            if (m_RecursCntInterface != null)
                lock (m_lockThis)
                {
                    m_RecursCntInterface.DecrCnt ();
                }
        }

        #endregion

        #region Static usage
        /// <summary>
        /// To avoid recurs
        /// </summary>
        /// <returns>True if the block was already entered.</returns>
        public bool IsRecursive ()
        {
            // Reflects the level at construction only; later entries by others do not change it.
            return m_iThisRecursLevel > 1;
        }

        /// <summary>
        /// One lock shared by every instance and every counter, not one per IRecursCnt.
        /// </summary>
        static readonly object m_lockThis = new object();
        public enum CRE_ActionType {IncrementLevel, OnlyCheckLevel}
        public static bool IsRecursive(IRecursCnt RecursCntInterface, string sBlockName)
        {
            // Probes in OnlyCheckLevel mode, so the count is back where it was on return and the
            // instance needs no disposal. A recursive probe still writes a log line.
            CheckRecursEnter cre = new CheckRecursEnter(RecursCntInterface, sBlockName, CRE_ActionType.OnlyCheckLevel);
            return cre.IsRecursive();
        }
        #endregion
    }
}
