/*
 * Tests NorvaLia's settings, logger, Groups.xml lists, hot keys and roll-call form against the
 * real registry. RegRestore takes a snapshot of named values of one key when it is built. Set then
 * lets a test overwrite or delete those values. Dispose writes the snapshot back, deleting values
 * that were absent and the key itself if it was absent. Tests wrap their registry changes in
 * nested using blocks of RegRestore, which dispose inner first. Several asserts check that
 * assigning through an Options indexer reaches the registry at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using NorvaLia;
using NorvaLia.AutomatizationForms;
using Xunit;

namespace NorvaLiaTests
{
    /// <summary>
    /// Saves registry values in the constructor and puts them back (or deletes them), flushed, on Dispose.
    /// </summary>
    sealed class RegRestore : IDisposable
    {
        /// <summary>
        /// Parallel arrays indexed like _names: a null in _vals means the value was absent, and
        /// _kinds is only filled where _vals is not null.
        /// </summary>
        readonly RegistryKey _root; readonly string _key; readonly string[] _names; readonly object[] _vals; readonly RegistryValueKind[] _kinds;
        readonly bool _existed;

        public RegRestore(RegistryKey root, string key, params string[] names)
        {
            _root = root; _key = key; _names = names;
            _vals = new object[names.Length]; _kinds = new RegistryValueKind[names.Length];
            // Checked before CreateSubKey below, because that call makes the key exist. When this
            // is false, Dispose removes the whole key tree.
            _existed = root.OpenSubKey(key) != null;
            // GetValueKind keeps the stored kind so that Dispose writes, for example, a DWord back
            // as a DWord instead of letting SetValue infer the kind.
            using (var k = root.CreateSubKey(key))
                for (int i = 0; i < names.Length; i++)
                    if ((_vals[i] = k.GetValue(names[i])) != null)
                        _kinds[i] = k.GetValueKind(names[i]);
        }

        /// <summary>
        /// Maps each option to its value name with Options.GetItemRegValName, under
        /// Options.RegistryKeySetting of the given root, so one snapshot can cover either HKCU or
        /// HKLM.
        /// </summary>
        public static RegRestore Settings(RegistryKey root, params OptionsValue[] ovs)
        {
            return new RegRestore(root, Options.RegistryKeySetting, Array.ConvertAll(ovs, Options.GetItemRegValName));
        }

        /// <summary>Sets the values (null deletes), each in the order of the names, flushed at once.</summary>
        public RegRestore Set(params object[] values)
        {
            // values is read by the index of _names: a shorter array throws
            // IndexOutOfRangeException, and extra entries are ignored.
            using (var k = _root.CreateSubKey(_key))
            {
                for (int i = 0; i < _names.Length; i++)
                    if (values[i] == null) k.DeleteValue(_names[i], false);
                    else k.SetValue(_names[i], values[i]);
                // Flushed so that code reading the registry right after Set sees the new values.
                k.Flush();
            }
            // Returning this lets a test build, set and dispose in one using expression.
            return this;
        }

        public void Dispose()
        {
            using (var k = _root.CreateSubKey(_key))
            {
                for (int i = 0; i < _names.Length; i++)
                    if (_vals[i] == null) k.DeleteValue(_names[i], false);
                    else k.SetValue(_names[i], _vals[i], _kinds[i]);
                k.Flush();
            }
            // Passing false makes no error if the key is gone; anything tests added under the key
            // is removed with it.
            if (!_existed)
                _root.DeleteSubKeyTree(_key, false);
        }
    }

    /// <summary>
    /// xUnit runs tests of one collection one after another, so classes sharing this name never
    /// touch the registry at the same time.
    /// </summary>
    [Collection("NorvaLia registry")]
    public class NorvaLiaJobTests
    {
        [Fact]
        public void Options_ReadDefaults_WriteReadBack()
        {
            // The snapshot covers the three values deleted below, so the user's own settings come
            // back after the test.
            using (RegRestore.Settings(Registry.CurrentUser, OptionsValue.ovDelayCreateBookmark, OptionsValue.ovH264VideoSpeedPreset, OptionsValue.ovPDFLocations))
            {
                using (var k = Registry.CurrentUser.CreateSubKey(Options.RegistryKeySetting))
                    foreach (var name in new[] { "DelayCreateBookmark", "H264VideoSpeedPreset", "PDFLocations" })
                        k.DeleteValue(name, false);
                // With the values deleted, the reads fall back to the defaults the test expects:
                // 500, "faster" and an empty list.
                Assert.Equal(500, Options.m_intOpts[OptionsValue.ovDelayCreateBookmark]);
                Assert.Equal("faster", Options.m_stringOpts[OptionsValue.ovH264VideoSpeedPreset]);
                // Written through PDF_WMV_Locations but read back through ovPDFLocations on the
                // check below, so the test expects both keys to address the same stored list.
                Assert.Empty(Options.m_stringsOpts[OptionsValue.PDF_WMV_Locations]);

                Options.m_intOpts[OptionsValue.ovDelayCreateBookmark] = 750;
                Options.m_stringOpts[OptionsValue.ovH264VideoSpeedPreset] = "slow";
                Options.m_stringsOpts[OptionsValue.PDF_WMV_Locations] = new[] { "/a", "/b" };
                Assert.Equal(750, Options.m_intOpts[OptionsValue.ovDelayCreateBookmark]);
                Assert.Equal("slow", Options.m_stringOpts[OptionsValue.ovH264VideoSpeedPreset]);
                Assert.Equal(new[] { "/a", "/b" }, Options.m_stringsOpts[OptionsValue.ovPDFLocations]);
                // The indexer setter must have written to HKCU already; the raw registry value
                // read back is the int 750.
                Assert.Equal(750, Registry.CurrentUser.OpenSubKey(Options.RegistryKeySetting).GetValue("DelayCreateBookmark"));
            }
        }

        [Fact]
        public void Options_CommonSetRoot_PerUserOptions()
        {
            // Private static cache of the common-settings flag. The test sets it to -1 after each
            // change to CommonSet and expects the next call to follow the registry.
            var cache = typeof(Options).GetField("m_iCommonSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // Snapshots of the CommonSet flag and of Sort and PrintType under both roots, so every
            // value the test writes is put back.
            using (new RegRestore(Registry.LocalMachine, Options.RegistryKeyPV, "CommonSet"))
            using (RegRestore.Settings(Registry.LocalMachine, OptionsValue.ovSort, OptionsValue.ovPrintType))
            using (RegRestore.Settings(Registry.CurrentUser, OptionsValue.ovSort, OptionsValue.ovPrintType))
                try
                {
                    // CommonSet = 1 under HKLM's RegistryKeyPV switches the settings root to HKLM,
                    // as the next two asserts expect.
                    Registry.LocalMachine.CreateSubKey(Options.RegistryKeyPV).SetValue("CommonSet", 1);
                    cache.SetValue(null, -1);
                    Assert.True(Options.IsCommonSettings());
                    Assert.Same(Registry.LocalMachine, Options.GetSettingsRootRegKey());

                    // In common mode, extGroupOrderKind is stored as "Sort" under HKLM, while
                    // PrintTimeType, stored as "PrintType", stays per user in HKCU (checked on the
                    // next lines).
                    Options.m_intOpts[OptionsValue.extGroupOrderKind] = 0;
                    Options.m_stringOpts[OptionsValue.PrintTimeType] = "B";
                    Assert.Equal(0, Registry.LocalMachine.OpenSubKey(Options.RegistryKeySetting).GetValue("Sort"));
                    Assert.Null(Registry.LocalMachine.OpenSubKey(Options.RegistryKeySetting).GetValue("PrintType"));
                    Assert.Equal("B", Registry.CurrentUser.OpenSubKey(Options.RegistryKeySetting).GetValue("PrintType"));
                    Assert.Equal("B", Options.m_stringOpts[OptionsValue.ovPrintType]);

                    // Deleting CommonSet and clearing the cache must bring the settings root back
                    // to HKCU.
                    Registry.LocalMachine.CreateSubKey(Options.RegistryKeyPV).DeleteValue("CommonSet");
                    cache.SetValue(null, -1);
                    Assert.Same(Registry.CurrentUser, Options.GetSettingsRootRegKey());
                }
                finally
                {
                    // Clearing again even after a failed assert, so later tests do not inherit the
                    // HKLM mode from the cache.
                    cache.SetValue(null, -1);
                }
        }

        [Fact]
        public void Logger_WritesFileWithEnterLeaveLines()
        {
            // GetTempFileName creates the empty file the log is written into.
            string file = Path.GetTempFileName();
            using (RegRestore.Settings(Registry.CurrentUser, OptionsValue.UseDebug, OptionsValue.DcrDebugFileName))
            {
                // The file name is set before UseDebug, so logging starts in the temporary file.
                Options.m_stringOpts[OptionsValue.DcrDebugFileName] = file;
                Options.m_intOpts[OptionsValue.UseDebug] = 1;
                // Construction writes "/-- n Job in", disposal writes "\-- n Job out" using the
                // text the delegate returns, and output between them is indented by two spaces.
                using (new Logger.OutputEnterLeave("Job", " in", () => " out"))
                    Logger.OutputString("inside {0}", 1);
            }
            // The RegRestore block has put UseDebug back, so this line must go to the hidden log;
            // the count of 3 below proves it did not reach the file.
            Logger.OutputString("back to the hidden log");
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(3, lines.Length);
            // Format: time hh:mm:ss.ff, one non-space field, the marker, a number, then the text.
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d \S+ /-- (\d+) Job in$", lines[0]);
            Assert.EndsWith("  inside 1", lines[1]);
            Assert.Matches(@" \\-- (\d+) Job out$", lines[2]);
            Assert.Contains("back to the hidden log", File.ReadAllText(Logger.GetHiddenLogFileName()));
            File.Delete(file);
        }

        [Fact]
        public void GroupsXml_LoadChangeSaveLoadEqual()
        {
            var groups = new DeputiesList();
            var actions = new ActionList();
            // Groups and actions are read from the same Groups.xml, which the test expects to hold
            // the group Default with four members and three actions.
            groups.LoadFromFile(Options.DeputiesFile);
            Assert.True(actions.LoadFromFile(Options.DeputiesFile));
            Assert.Equal(new[] { "Anna Berg", "John Smith", "Maria Lopez", "Peter O'Neill" }, groups["default"].ConvertAll(d => d._name));
            // Group and member lookups ignore case, since "default", "Default" and "maria lopez"
            // all resolve.
            Assert.False(groups["Default"]["maria lopez"]._vote);
            Assert.Equal(3, actions.Count);

            // The <, > and & in the name check that the XML escaping survives a save and reload.
            groups["Default"].Add(new Deputy("Zoe <Quinn> & Co", false));
            groups.Add(new DeputiesGroup("Board"));
            actions.Add(new NorvaLia.Action("Close the session"));
            // Written the way the Configurator writes Groups.xml.
            string file = Path.GetTempFileName();
            // Groups are saved with false, and the actions XML is appended to that string, giving
            // one file that holds both.
            File.WriteAllText(file, actions.AppendToString(groups.SaveToString(false)));

            var groups2 = new DeputiesList();
            var actions2 = new ActionList();
            groups2.LoadFromFile(file);
            actions2.LoadFromFile(file);
            // Compared through SaveToString(true) instead of object by object.
            Assert.Equal(groups.SaveToString(true), groups2.SaveToString(true));
            Assert.Equal(actions.SaveToString(), actions2.SaveToString());

            // Appending to that file replaces the groups and actions it holds; a missing file fails.
            actions.Add(new NorvaLia.Action("Recess"));
            // AppendToFile on an existing file returns true, and the reload below shows the file
            // now holds the current lists instead of the earlier ones.
            Assert.True(groups.AppendToFile(file));
            Assert.True(actions.AppendToFile(file));
            var groups3 = new DeputiesList();
            var actions3 = new ActionList();
            groups3.LoadFromFile(file);
            Assert.True(actions3.LoadFromFile(file));
            Assert.Equal(groups.SaveToString(true), groups3.SaveToString(true));
            Assert.Equal(actions.SaveToString(), actions3.SaveToString());
            // A file that does not exist makes AppendToFile return false.
            Assert.False(groups.AppendToFile(file + ".missing"));
            Assert.True(actions2.SaveToFile(file));
            Assert.True(actions2.LoadFromFile(file));
            // actions2 holds the 3 loaded actions plus "Close the session", but not "Recess",
            // which went only into actions.
            Assert.Equal(4, actions2.Count);
            File.Delete(file);
        }

        [Fact]
        public void HotKeys_KeysAndTooltipsOfTheSevenActions()
        {
            var hk = new HotKeysOptions();
            // Tooltips are numbered 1 to 7; Export to PDF has no default key, so its tooltip has
            // no key text.
            Assert.Equal(new[] { "Roll call (Control+Alt+R)", "Motion (Control+Alt+M)", "Vote result (Control+Alt+V)", "Add bookmark (Control+Alt+P)",
                                 "Export to HTML (Control+Alt+E)", "Export to PDF", "Save without bookmarks (Control+Alt+U)" },
                         new[] { 1, 2, 3, 4, 5, 6, 7 }.Select(hk.ActionTooltip));
            Assert.Equal(HotKeysOptions.Actions.AddBookmark, hk.ActionByKey((int)(Keys.P | Keys.Control | Keys.Alt)));
            // KeyToString puts Shift before Alt and writes D5 as "5".
            Assert.Equal("Shift+Alt+5", HotKeysOptions.KeyToString((int)(Keys.D5 | Keys.Shift | Keys.Alt)));
        }

        [Fact]
        public void RollCallForm_StatusesChanged_OkGivesGroupXmlAndText()
        {
            string xml = null, groupName = null, text = null;
            bool ok = false;
            // The form keeps its position under RegistryKeyPositions plus its full type name; the
            // snapshot removes what the test leaves there.
            using (new RegRestore(Registry.CurrentUser, Options.RegistryKeyPositions + @"\" + typeof(RollCallForm), "Left", "Top", "Right", "Bottom", "State"))
            {
                // Time is handed back as the third argument of CloseEvent, so ok is only true when
                // 42 comes through.
                var form = new RollCallForm { Time = 42 };
                form.SaveDataEvent += (x, g, m) => { xml = x; groupName = g; };
                form.CloseEvent += (t, isOK, time) => { text = t; ok = isOK && time == 42; };
                form.ShowIt();
                // Lets the shown form create and fill its grid before the rows are read.
                Application.DoEvents();
                var grid = (DataGridView)form.Controls["deputiesGridView"];
                Assert.Equal(4, grid.Rows.Count);
                // Columns 2, 3 and 4 are Present, Absent and Excused; checking one cell sets that
                // status for the row.
                int[] status = { 2, 3, 2, 2 }; // Present, Absent, Present, Present
                for (int i = 0; i < 4; i++)
                    grid.Rows[i].Cells[status[i]].Value = true;
                // Peter has both Present and Excused checked, and the expected result is Excused,
                // so the last checked column wins.
                grid.Rows[3].Cells[4].Value = true; // Peter: Present -> Excused
                Application.DoEvents();
                ((Button)form.Controls["buttonOK"]).PerformClick();
                Application.DoEvents();
                // OK must close the form and dispose it.
                Assert.True(form.IsDisposed);
            }
            Assert.Equal("Default", groupName);
            var group = new DeputiesGroup();
            group.LoadFromString(xml);
            // The saved XML holds each member's status in row order.
            Assert.Equal(new[] { "Present", "Absent", "Present", "Excused" }, group.ConvertAll(d => d._status));
            Assert.True(ok);
            // Maria's "(Not voting)" comes from Groups.xml; lines are joined with \r\n and
            // headings use <bold> markup.
            Assert.Equal("<bold>Roll Call.</bold>\r\n<bold>Present:</bold> Anna Berg, Maria Lopez (Not voting).\r\n"
                       + "<bold>Absent:</bold> John Smith.\r\n<bold>Excused:</bold> Peter O'Neill.", text);
        }
    }
}
