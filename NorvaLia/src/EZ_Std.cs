/*
 * Groups static helpers and small disposable wrappers in one class that has no public constructor.
 * The registry code serves two paths: text dumps built from ValForPrint and KeyTreeForPrint,
 * optionally once for each of the 32-bit and 64-bit views, and an XML round trip. In that round
 * trip AddRegKeyToXmlNode writes Val and Key elements that RestoreRegKeyFromXmlNode reads back,
 * using the same element names, attribute names and Kind spellings. WaitAndReleaseMutex and
 * OnEnterAndLeave pair an action with its undo through using blocks. The other methods format
 * objects for logs, convert text, and retry work or report failures through Logger.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace NorvaLia
{
    /// <summary>
    /// Standard helpers: registry wrapper and dumps, registry to XML and back, small string and
    /// diagnostic utilities.
    /// </summary>
    public class EZ_Std
    {
        /// <summary>
        /// The class is only a holder for static members and nested types; the protected
        /// constructor stops direct instances but still allows derived classes.
        /// </summary>
        protected EZ_Std() { }

        /// <summary>
        /// Parameterless callback used by OnEnterAndLeave for both steps and by TryRepeat for the
        /// retried action.
        /// </summary>
        public delegate void FuncWithoutParms();

        /// <summary>
        /// Wraps one open registry key; closed on Close or Dispose.
        /// </summary>
        public sealed class RegKey : IDisposable
        {
            /// <summary>
            /// Null until an Open or Create call succeeds, and null again after Close. GetVal and
            /// SetVal need a successful open first.
            /// </summary>
            RegistryKey m_key;

            /// <summary>
            /// False when the key does not exist.
            /// </summary>
            public bool OpenSubKey(RegistryKey root, string subKey, RegistryKeyPermissionCheck check, RegistryRights rights)
            {
                // Closing first releases any handle left from an earlier open when one wrapper is
                // reused for another key.
                Close();
                m_key = root.OpenSubKey(subKey, check, rights);
                return m_key != null;
            }

            /// <summary>
            /// Opens the key if it exists or creates it, then keeps it open in m_key for the
            /// instance GetVal and SetVal.
            /// </summary>
            public void CreateSubKey(RegistryKey root, string subKey)
            {
                Close();
                m_key = root.CreateSubKey(subKey);
            }

            public object GetVal(string name, object defVal)
            {
                return m_key.GetValue(name, defVal);
            }

            public void SetVal(string name, object value, RegistryValueKind kind)
            {
                m_key.SetValue(name, value, kind);
            }

            public void Close()
            {
                // Close can be called any number of times; the null check and the reset below make
                // each later call a no-op.
                if (m_key != null)
                    m_key.Close();
                m_key = null;
            }

            public void Dispose()
            {
                Close();
            }

            /// <summary>
            /// defVal when the key or the value is missing; access errors are thrown.
            /// </summary>
            public static object GetVal(RegistryKey root, string keyName, string valueName, object defVal)
            {
                // The temporary key is disposed as soon as the value is read, so no handle stays
                // open between calls.
                using (RegistryKey key = root.OpenSubKey(keyName))
                    return key == null ? defVal : key.GetValue(valueName, defVal);
            }

            /// <summary>
            /// Creates the key when missing.
            /// </summary>
            public static void SetVal(RegistryKey root, string keyName, string valueName, object value, RegistryValueKind kind)
            {
                // CreateSubKey opens an existing key or makes the whole missing path, so the write
                // works on a fresh registry.
                using (RegistryKey key = root.CreateSubKey(keyName))
                    key.SetValue(valueName, value, kind);
            }

            public static void DeleteSubKeyTree(RegistryKey root, string keyName, bool throwOnMissing)
            {
                // The key is opened only to test that it exists. The using ends with the if
                // statement, so this handle is already closed when the tree is deleted below.
                using (RegistryKey key = root.OpenSubKey(keyName))
                    if (key == null)
                    {
                        if (throwOnMissing)
                            throw new ArgumentException("Registry key not found: " + keyName);
                        return;
                    }
                root.DeleteSubKeyTree(keyName);
            }
        }

        /// <summary>
        /// Takes the mutex for the life of the object; a null mutex (logger not started) is
        /// accepted and nothing is locked.
        /// </summary>
        public sealed class WaitAndReleaseMutex : IDisposable
        {
            /// <summary>
            /// Null when no mutex was passed or after Dispose, which makes a second Dispose do
            /// nothing.
            /// </summary>
            Mutex m_mutex;

            public WaitAndReleaseMutex(Mutex mutex)
            {
                try
                {
                    // WaitOne has no timeout, so the constructor blocks until the mutex is free.
                    if (mutex != null)
                        mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // The mutex is owned now all the same.
                }
                // It is stored even after AbandonedMutexException, because that wait still grants
                // ownership and Dispose must release it. ReleaseMutex must run on the thread that
                // waited.
                m_mutex = mutex;
            }

            public void Dispose()
            {
                if (m_mutex != null)
                    m_mutex.ReleaseMutex();
                m_mutex = null;
            }
        }

        /// <summary>
        /// Runs enter now and leave on Dispose.
        /// </summary>
        public sealed class OnEnterAndLeave : IDisposable
        {
            FuncWithoutParms m_leave;

            public OnEnterAndLeave(FuncWithoutParms enter, FuncWithoutParms leave)
            {
                // Enter runs before leave is stored. If enter throws, no object exists and leave
                // is never called.
                enter();
                m_leave = leave;
            }

            public void Dispose()
            {
                // Leave is cleared after its first call, so a repeated Dispose does not run it
                // twice.
                if (m_leave != null)
                    m_leave();
                m_leave = null;
            }
        }

        /// <summary>
        /// Win32 SYSTEMTIME, as kept in a 16-byte REG_BINARY value.
        /// </summary>
        public struct SYSTEMTIME
        {
            /// <summary>
            /// The field order matches the Win32 SYSTEMTIME layout: eight two-byte fields at
            /// offsets 0 to 14.
            /// </summary>
            public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;

            public void FromObject(object regValue)
            {
                // A value that is not byte[] fails the cast, and an array shorter than 16 bytes
                // makes BitConverter throw. Each field is read in machine byte order.
                byte[] b = (byte[])regValue;
                wYear = BitConverter.ToUInt16(b, 0);
                wMonth = BitConverter.ToUInt16(b, 2);
                wDayOfWeek = BitConverter.ToUInt16(b, 4);
                wDay = BitConverter.ToUInt16(b, 6);
                wHour = BitConverter.ToUInt16(b, 8);
                wMinute = BitConverter.ToUInt16(b, 10);
                wSecond = BitConverter.ToUInt16(b, 12);
                wMilliseconds = BitConverter.ToUInt16(b, 14);
            }

            public DateTime ToDateTime()
            {
                // wDayOfWeek is not used. Out-of-range fields, such as month 0, make the DateTime
                // constructor throw.
                return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
            }
        }

        public static void Assert(bool bCond)
        {
            Debug.Assert(bCond);
        }

        public static bool Is64BitWindows()
        {
            return Environment.Is64BitOperatingSystem;
        }

        public static string FullExceptionDescr(Exception e)
        {
            return e == null ? "null" : e.ToString();
        }

        public static string ObjForPrint(object o)
        {
            // For example, 5 gives "[5]" while null gives a bare "null", so a null value can be
            // told apart from the string "null", which prints as "[null]".
            return o == null ? "null" : "[" + o + "]";
        }

        public static string GetTypeName(object o)
        {
            return o == null ? "null" : o.GetType().FullName;
        }

        /// <summary>
        /// One "Name=[value]" line per public instance property.
        /// </summary>
        public static string GetAllObjProps(object o)
        {
            if (o == null)
                return "null";
            StringBuilder sb = new StringBuilder();
            foreach (var prop in o.GetType().GetProperties())
            {
                // Indexers need arguments to read, so they are left out of the dump.
                if (prop.GetIndexParameters().Length != 0)
                    continue;
                object val;
                // A getter that throws puts its message in place of the value, so one failing
                // property does not stop the rest of the dump.
                try { val = prop.GetValue(o, null); }
                catch (Exception e) { val = e.Message; }
                sb.AppendFormat("{0}={1}", prop.Name, ObjForPrint(val));
                sb.AppendLine();
            }
            return sb.ToString();
        }

        public static int CompareNoCase(string s1, string s2)
        {
            // The comparison is ordinal, so it does not depend on the current culture's casing
            // rules.
            return String.Compare(s1, s2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Doubles apostrophes for a quoted literal in a DataTable filter.
        /// </summary>
        public static string DoubleApost(string s)
        {
            // For example, O'Neil becomes O''Neil, which can sit inside a filter literal such as
            // Name = 'O''Neil'.
            return s.Replace("'", "''");
        }

        /// <summary>
        /// Bad text is logged with its point id and gives 0.
        /// </summary>
        public static int ConvStrToInt32(string s, int fromBase, string pointId)
        {
            try
            {
                // Convert.ToInt32 takes only bases 2, 8, 10 and 16. Any other base throws and is
                // caught like bad text: "ff" in base 16 gives 255, while "zz" is logged and gives
                // 0.
                return Convert.ToInt32(s, fromBase);
            }
            catch (Exception ex)
            {
                Logger.OutputExceptionPnt(ex, pointId);
                return 0;
            }
        }

        /// <summary>
        /// "c:\a\x.htm" with "_temp" gives "c:\a\x_temp.htm".
        /// </summary>
        public static string AddSuffixToFileName(string fileName, string suffix)
        {
            // For a bare name, GetDirectoryName gives an empty string, so "x.htm" becomes
            // "x_temp.htm".
            return Path.Combine(Path.GetDirectoryName(fileName),
                Path.GetFileNameWithoutExtension(fileName) + suffix + Path.GetExtension(fileName));
        }

        public static void KeyPressDigitOnly(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace pass through. Setting Handled drops every other
            // non-digit key.
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
        }

        /// <summary>
        /// Opens the help file beside this assembly at topic.htm.
        /// </summary>
        public static void RunHelp(string chmFile, string topic)
        {
            try
            {
                // The help file path is resolved next to the loaded assembly, not the working
                // directory.
                string sFile = Path.Combine(Path.GetDirectoryName(typeof(EZ_Std).Assembly.Location), chmFile);
                Help.ShowHelp(null, sFile, HelpNavigator.Topic, topic + ".htm");
            }
            catch (Exception ex)
            {
                // Failures are logged under RUNHELP and are not rethrown, so a missing help file
                // does not interrupt the caller.
                Logger.OutputExceptionPnt(ex, "RUNHELP");
            }
        }

        /// <summary>
        /// Logs the state of the regular expression engine before a batch of matches.
        /// </summary>
        public static void RegExpInfo()
        {
            Logger.OutputString("Regex: CacheSize={0}, culture [{1}]", Regex.CacheSize, CultureInfo.CurrentCulture.Name);
        }

        /// <summary>
        /// Calls action up to times times, sleepMs apart; onError gets each failure. True on the
        /// first success.
        /// </summary>
        public static bool TryRepeat(int times, int sleepMs, FuncWithoutParms action, System.Action<Exception> onError)
        {
            // If times is zero or less, action never runs and the result is false.
            for (int i = 0; i < times; i++)
            {
                // The sleep comes only between attempts. For example, times 3 with sleepMs 100
                // waits at most 200 ms in total and never sleeps after the last failure.
                if (i != 0)
                    Thread.Sleep(sleepMs);
                try
                {
                    action();
                    return true;
                }
                catch (Exception ex)
                {
                    // onError may be null; failures are then swallowed silently until the attempts
                    // run out.
                    if (onError != null)
                        onError(ex);
                }
            }
            return false;
        }

        public static RegistryHive RootKeyToHive(RegistryKey root)
        {
            // Matches the root key's name without regard to case. Any name not listed here,
            // including HKEY_CURRENT_USER, maps to CurrentUser.
            switch (root.Name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": return RegistryHive.LocalMachine;
                case "HKEY_CLASSES_ROOT": return RegistryHive.ClassesRoot;
                case "HKEY_USERS": return RegistryHive.Users;
                case "HKEY_CURRENT_CONFIG": return RegistryHive.CurrentConfig;
                case "HKEY_PERFORMANCE_DATA": return RegistryHive.PerformanceData;
                default: return RegistryHive.CurrentUser;
            }
        }

        static string ValForPrint(RegistryKey key, string name, int maxLen)
        {
            // DoNotExpandEnvironmentNames shows expandable strings as they are stored, with %VAR%
            // left in place.
            object val = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            // Multi-strings are joined with "|" and binary data is shown as hex, such as 01-0A. A
            // missing value gives null, which Convert.ToString turns into an empty string.
            string s = val is string[] ? String.Join("|", (string[])val)
                     : val is byte[] ? BitConverter.ToString((byte[])val)
                     : Convert.ToString(val, CultureInfo.InvariantCulture);
            // The cut applies to the text form. With maxLen 3, "abcdef" becomes "abc...".
            if (s != null && s.Length > maxLen)
                s = s.Substring(0, maxLen) + "...";
            // The default value has an empty name, so it is printed as "@".
            return string.Format("{0}={1}", name.Length == 0 ? "@" : name, ObjForPrint(s));
        }

        static void KeyTreeForPrint(StringBuilder sb, RegistryKey key, string indent, int maxLen)
        {
            // Values are listed before subkeys. Each level adds two spaces to the indent inherited
            // from its parent.
            foreach (string name in key.GetValueNames())
                sb.AppendLine(indent + "  " + ValForPrint(key, name, maxLen));
            foreach (string sub in key.GetSubKeyNames())
                using (RegistryKey subKey = key.OpenSubKey(sub))
                {
                    sb.AppendLine(indent + "  " + sub + @"\");
                    // A subkey that is gone by the time it is opened still prints its name, but
                    // nothing below it.
                    if (subKey != null)
                        KeyTreeForPrint(sb, subKey, indent + "  ", maxLen);
                }
        }

        /// <summary>
        /// Text dump of a key with its values and subkeys; values are cut to maxLen characters.
        /// </summary>
        public static string RegTreeForPrint(RegistryKey root, string subKey, string indent, int maxLen)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(@"{0}{1}\{2}:", indent, root.Name, subKey));
            try
            {
                // An exception at any depth stops the dump. Whatever was already appended is kept,
                // followed by one "Exc:" line.
                using (RegistryKey key = root.OpenSubKey(subKey))
                    if (key == null)
                        sb.AppendLine(indent + "  (none)");
                    else
                        KeyTreeForPrint(sb, key, indent, maxLen);
            }
            catch (Exception e)
            {
                sb.AppendLine(indent + "  Exc: " + e.Message);
            }
            return sb.ToString();
        }

        public static void RegTreeForPrint32and64(StringBuilder sb, RegistryKey root, string subKey, int maxLen)
        {
            // Each view's output starts with its enum name as the indent, for example "Registry32
            // ", so the two dumps can be told apart.
            foreach (RegistryView view in new[] { RegistryView.Registry32, RegistryView.Registry64 })
                using (RegistryKey viewRoot = RegistryKey.OpenBaseKey(RootKeyToHive(root), view))
                    sb.Append(RegTreeForPrint(viewRoot, subKey, view + " ", maxLen));
        }

        /// <summary>
        /// Appends the named values of one key (all values when no names are given; "" is the
        /// default value).
        /// </summary>
        public static void RegValForPrint(StringBuilder sb, RegistryKey root, string subKey, string indent, int maxLen, params string[] valueNames)
        {
            sb.AppendLine(string.Format(@"{0}{1}\{2}:", indent, root.Name, subKey));
            try
            {
                using (RegistryKey key = root.OpenSubKey(subKey))
                {
                    if (key == null)
                    {
                        sb.AppendLine(indent + "  (none)");
                        return;
                    }
                    // An empty valueNames list means every value of the key. Named values that are
                    // absent print as "[]".
                    foreach (string name in valueNames.Length == 0 ? key.GetValueNames() : valueNames)
                        sb.AppendLine(indent + "  " + ValForPrint(key, name, maxLen));
                }
            }
            catch (Exception e)
            {
                sb.AppendLine(indent + "  Exc: " + e.Message);
            }
        }

        public static void RegValForPrint32and64(StringBuilder sb, RegistryKey root, string subKey, int maxLen, params string[] valueNames)
        {
            foreach (RegistryView view in new[] { RegistryView.Registry32, RegistryView.Registry64 })
                using (RegistryKey viewRoot = RegistryKey.OpenBaseKey(RootKeyToHive(root), view))
                    RegValForPrint(sb, viewRoot, subKey, view + " ", maxLen, valueNames);
        }

        /// <summary>
        /// Adds the values of root\subKey as Val children of parent and each subkey as a Key child
        /// holding its own tree. A missing key adds nothing.
        /// </summary>
        public static void AddRegKeyToXmlNode(XmlNode parent, RegistryKey root, string subKey)
        {
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                if (key == null)
                    return;
                // Values come before Key children, in the order GetValueNames returns them.
                // RestoreRegKeyFromXmlNode relies on the element names, not on this order.
                foreach (string name in key.GetValueNames())
                    AddOneRegValToXmlNode(parent, name, key.GetValueKind(name),
                        key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                foreach (string sub in key.GetSubKeyNames())
                {
                    // Each subkey recurses relative to the current key, so nesting in the XML
                    // mirrors nesting in the registry.
                    XmlElement el = parent.OwnerDocument.CreateElement("Key");
                    el.SetAttribute("Name", sub);
                    parent.AppendChild(el);
                    AddRegKeyToXmlNode(el, key, sub);
                }
            }
        }

        /// <summary>
        /// &lt;Val Name="n" Kind="DWord"&gt;5&lt;/Val&gt;; a MultiString keeps each string in an
        /// Str child, Binary is Base64.
        /// </summary>
        public static void AddOneRegValToXmlNode(XmlNode parent, string name, RegistryValueKind kind, object value)
        {
            XmlElement el = parent.OwnerDocument.CreateElement("Val");
            el.SetAttribute("Name", name);
            el.SetAttribute("Kind", kind.ToString());
            // The text form must be one that the restore switch can parse back. DWord and QWord
            // values are written with the invariant culture, and expandable strings keep their
            // unexpanded text because the caller reads them with DoNotExpandEnvironmentNames.
            if (value is string[])
                foreach (string s in (string[])value)
                    el.AppendChild(parent.OwnerDocument.CreateElement("Str")).InnerText = s;
            else if (value is byte[])
                el.InnerText = Convert.ToBase64String((byte[])value);
            else
                el.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
            parent.AppendChild(el);
        }

        /// <summary>
        /// Writes back what AddRegKeyToXmlNode produced, creating keys as needed. Bad data throws.
        /// </summary>
        public static void RestoreRegKeyFromXmlNode(XmlNode node, RegistryKey root, string subKey)
        {
            // Values already in the key that are not in the XML are left untouched; the restore
            // only adds or overwrites.
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                foreach (XmlNode val in node.SelectNodes("Val"))
                {
                    // The Kind attribute is parsed by enum name, matching the kind.ToString() the
                    // writer stored. A missing attribute or an unknown name throws.
                    var kind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), val.Attributes["Kind"].Value);
                    string text = val.InnerText;
                    object value;
                    switch (kind)
                    {
                        // DWord values are stored as signed int text, so a value read back as -1
                        // parses to the same bit pattern.
                        case RegistryValueKind.DWord: value = int.Parse(text, CultureInfo.InvariantCulture); break;
                        case RegistryValueKind.QWord: value = long.Parse(text, CultureInfo.InvariantCulture); break;
                        case RegistryValueKind.Binary: value = Convert.FromBase64String(text); break;
                        // The Str children are read in document order, which keeps the original
                        // order of the strings.
                        case RegistryValueKind.MultiString:
                            XmlNodeList strs = val.SelectNodes("Str");
                            string[] a = new string[strs.Count];
                            for (int i = 0; i < a.Length; i++)
                                a[i] = strs[i].InnerText;
                            value = a;
                            break;
                        // String, ExpandString and any other kind are written back from the
                        // element's text.
                        default: value = text; break;
                    }
                    key.SetValue(val.Attributes["Name"].Value, value, kind);
                }
            }
            // Subkeys are restored after this key's handle is closed, each by a full path; for
            // example, "Software\A" with a child Key named B becomes "Software\A\B".
            foreach (XmlNode sub in node.SelectNodes("Key"))
                RestoreRegKeyFromXmlNode(sub, root, subKey + @"\" + sub.Attributes["Name"].Value);
        }
    }
}
