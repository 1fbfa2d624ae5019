/*
 * Runs the configurator's program inside the test process and drives it from tests. App builds a
 * temporary install folder holding a groups file, points the registry values at it and clears the
 * per-user settings. It then runs Main on its own STA thread and reaches Program's private statics
 * by reflection. The test thread touches the windows only through Do, which marshals work onto the
 * UI thread with a ten-second limit, and Wait, which polls for about ten seconds. Buttons that
 * open modal windows are clicked with Click, so the test thread stays free to answer them through
 * Answer, ChooseFile or OpenForm. Tests assert on controls, on the saved groups file and on
 * Options' static arrays, and Dispose closes what is left, waits for Main, frees the mutex and
 * restores the saved registry values.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Configurator;
using Microsoft.Win32;
using NorvaLia;
using Action = System.Action;
using NorvaLiaTests;
using Xunit;

namespace ConfiguratorTests
{
    /// <summary>
    /// Starts Configurator's Program.Main on its own UI thread, as a user starts the program, against a
    /// temporary install folder, and drives its windows from the test thread. Dispose closes the
    /// program and puts the registry back.
    /// </summary>
    sealed class App : IDisposable
    {
        /// <summary>
        /// Program is not public, so it is found by name in the assembly of a public type; every
        /// Field, RunMain and Ended call goes through this Type.
        /// </summary>
        static readonly Type Program = typeof(MainForm).Assembly.GetType("Configurator.Program");
        /// <summary>
        /// A fresh folder for each App, named cfg plus a GUID without dashes, so no two tests share
        /// a groups file.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));
        public string GroupsFile { get { return Path.Combine(Dir, "Groups.xml"); } }
        public MainForm Form;
        /// <summary>
        /// The thread running Main; it stays null until Start is called, which Ended and Dispose
        /// both allow for.
        /// </summary>
        Thread _ui;
        /// <summary>
        /// Field initializers run before the constructor body, so these are created before any test
        /// value is written; Dispose handles them in reverse order. The third entry takes every
        /// registry value name in the option table, with nulls and duplicates dropped.
        /// </summary>
        readonly IDisposable[] _saved =
        {
            new RegRestore(Registry.LocalMachine, Options.RegistryKeySoft, Options.RegistryPathVal),
            new RegRestore(Registry.LocalMachine, Options.RegistryKeyPV, "SetAccess"),
            new RegRestore(Registry.CurrentUser, Options.RegistryKeySetting, Options.m_ItemsDescr.Select(d => d.sOidRegValName).Where(n => n != null).Distinct().ToArray()),
        };

        /// <summary>
        /// setAccess goes into the SetAccess value; ReadOnly_WhenSetAccessIsZero passes 0 to get a
        /// read-only window.
        /// </summary>
        public App(int setAccess = 1)
        {
            Directory.CreateDirectory(Dir);
            // Default group with Ann voting and Bob not, plus one action, Adjourn; the tests trace
            // their edits from this content, e.g. the motion test ends with Opening, Adjourn,
            // Vote.
            File.WriteAllText(GroupsFile, "<Root><GroupDep><Name><![CDATA[Default]]></Name><Member Vote=\"True\"><Name><![CDATA[Ann]]></Name></Member><Member Vote=\"False\">"
                + "<Name><![CDATA[Bob]]></Name></Member></GroupDep><ActionsDep><Item><Name><![CDATA[Adjourn]]></Name></Item></ActionsDep></Root>");
            // The install path value points at Dir, so the program finds Groups.xml there.
            Registry.LocalMachine.CreateSubKey(Options.RegistryKeySoft).SetValue(Options.RegistryPathVal, Dir);
            Registry.LocalMachine.CreateSubKey(Options.RegistryKeyPV).SetValue("SetAccess", setAccess);
            // Only the key's presence matters, so it is created empty and its handle closed at
            // once.
            Registry.ClassesRoot.CreateSubKey(@"TypeLib\{3C3A3746-9246-49EE-BA4C-112AB5349CD2}").Close();
            // Every per-user setting is deleted so options start from their defaults;
            // GetValueNames returns an array, so deleting inside the loop does not disturb it.
            using (var k = Registry.CurrentUser.CreateSubKey(Options.RegistryKeySetting))
                foreach (string name in k.GetValueNames())
                    k.DeleteValue(name);
            // Options caches SetAccess and the recorder check; a new start reads them again.
            typeof(Options).GetField("m_iReadOnly", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
            // -1 marks each cached value as not read yet, so the next Main reads the registry
            // again.
            typeof(Options).GetField("m_iIsRecorderInstalled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        }

        /// <summary>The single-instance mutex Main keeps in a static field.</summary>
        public static Mutex Mutex { get { return (Mutex)Field("_mutex"); } set { Field("_mutex", value, true); } }

        /// <summary>
        /// Reads a private static field of Program, or with set true writes value first and reads
        /// it back; a misspelt name leaves f null and throws NullReferenceException.
        /// </summary>
        static object Field(string name, object value = null, bool set = false)
        {
            var f = Program.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            if (set) f.SetValue(null, value);
            return f.GetValue(null);
        }

        /// <summary>Runs Main on a new thread; returns the thread.</summary>
        public static Thread RunMain(params string[] args)
        {
            // Main takes a string array, so args is wrapped in an object array to arrive as one
            // argument.
            var t = new Thread(() => Program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args }));
            // Windows Forms dialogs and the clipboard need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the test process alive when Main never returns.
            t.IsBackground = true;
            t.Start();
            return t;
        }

        /// <summary>Starts the program as a fresh process would and waits for its window.</summary>
        public App Start(params string[] args)
        {
            // These statics survive from an earlier Main in the same process; resetting them makes
            // this start behave like a new process, and clearing _mainForm lets the wait below see
            // only the new window.
            Field("_ShowAbout", false, true);
            Field("_ShowMedia", false, true);
            Field("_mainForm", null, true);
            _ui = RunMain(args);
            // Polls until Main has stored its form and the form has a handle, because Do needs a
            // handle for BeginInvoke.
            Form = Wait(() => (MainForm)Field("_mainForm"), f => f != null && f.IsHandleCreated);
            // Mono's Form sets is_loaded once its Load handlers ran.
            Wait(() => Do(Form, () => (bool)typeof(Form).GetField("is_loaded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form)), v => v);
            return this;
        }

        /// <summary>
        /// Calls get up to 200 times with 50 ms pauses, about ten seconds in all, and returns the
        /// first value ok accepts; on timeout the message lists each open form's type and text to
        /// show what was on screen.
        /// </summary>
        public static T Wait<T>(Func<T> get, Func<T, bool> ok)
        {
            for (int i = 0; i < 200; i++)
            {
                T v;
                // A window opened or closed on a UI thread while the open forms are read here: read again.
                try { v = get(); } catch (InvalidOperationException) { Thread.Sleep(50); continue; }
                if (ok(v)) return v;
                Thread.Sleep(50);
            }
            throw new TimeoutException("Open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " " + Text(f))));
        }

        /// <summary>Runs f on the UI thread; a window left modal by mistake fails the test instead of hanging it.</summary>
        public static T Do<T>(Control c, Func<T> f)
        {
            // BeginInvoke queues f on the control's UI thread and returns at once, so the wait can
            // give up after 10000 ms rather than block for good as Invoke would.
            IAsyncResult r = c.BeginInvoke(f);
            if (!r.AsyncWaitHandle.WaitOne(10000)) throw new TimeoutException("UI thread busy");
            // EndInvoke hands back f's result, or rethrows on this thread an exception that f
            // raised.
            return (T)c.EndInvoke(r);
        }
        /// <summary>
        /// Wraps the action as a function returning 0, so both overloads share the same timeout.
        /// </summary>
        public static void Do(Control c, Action a) { Do(c, () => { a(); return 0; }); }

        /// <summary>
        /// Clicks without waiting, for buttons that open a modal window; an exception goes to
        /// Application.ThreadException as from a real click.
        /// </summary>
        public static void Click(Button b)
        {
            // The outer Do runs only an inner BeginInvoke, which queues the click and returns, so
            // Do ends before the click runs; a modal window the click opens then blocks the UI
            // thread but not this one.
            Do(b, () => b.BeginInvoke((Action)(() => { try { b.PerformClick(); } catch (Exception e) { Application.OnThreadException(e); } })));
        }
        public void Click(string name) { Click(Find<Button>(name)); }
        /// <summary>
        /// Clicks on this thread, the one of the windows the click opens, while drive answers them from another
        /// thread; an exception in drive closes the windows and fails the test.
        /// </summary>
        public static void ClickDriven(Action click, Action drive)
        {
            // Written on the driver thread and read after Join, which orders the write before the
            // read.
            Exception error = null;
            var driver = new Thread(() =>
            {
                try { drive(); }
                catch (Exception e)
                {
                    error = e;
                    // Closing every open form ends their modal loops, so click returns and the
                    // Join below cannot hang.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.BeginInvoke((Action)f.Close);
                }
            });
            driver.Start();
            // Blocks until the windows the click opened have closed.
            click();
            driver.Join();
            // The driver's exception is wrapped with its full text, so the failure keeps the
            // driver thread's stack.
            if (error != null) throw new Exception(error.ToString());
        }

        /// <summary>Clicks and waits until the click is handled.</summary>
        public void Press(string name) { Do(Form, () => Find<Button>(name).PerformClick()); }

        /// <summary>Finds a control by its designer name; "pageGroups/buttonUp" looks inside pageGroups.</summary>
        public T Find<T>(string path) where T : Control
        {
            // Each path segment searches below the control found for the one before. Single throws
            // when a name is missing or occurs twice, which is why buttonUp, on both the groups
            // and the motion page, is given with its page.
            Control c = Form;
            foreach (string name in path.Split('/'))
                c = c.Controls.Find(name, true).Single();
            return (T)c;
        }

        /// <summary>
        /// ToArray copies OpenForms before filtering; only visible forms match, so a window just
        /// closed is not found again.
        /// </summary>
        public static Form OpenForm(Func<Form, bool> match)
        {
            return Wait(() => Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Visible && match(f)), f => f != null);
        }

        static string Text(Form f)
        {
            // Message boxes keep their text in a private field rather than in Text; other forms
            // have no such field and fall back to Text.
            var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? f.Text : (string)text.GetValue(f);
        }

        /// <summary>Answers the message box shown next, waits until the code that showed it goes on, and returns its text.</summary>
        public static string Answer(DialogResult result)
        {
            // Matched by type name, since the message box class is not public.
            Form box = OpenForm(f => f.GetType().Name == "MessageBoxForm");
            // Setting DialogResult on a modal form ends its modal loop and hides it.
            Do(box, () => box.DialogResult = result);
            // Waiting until it is hidden lets the code that showed the box return and go on before
            // the caller checks anything.
            Wait(() => box.Visible, v => !v);
            return Text(box);
        }

        /// <summary>Types a full path into the open file dialog and confirms it.</summary>
        public static void ChooseFile(string path)
        {
            // Matched by window title, so one method serves both save and open dialogs.
            Form dlg = OpenForm(f => f.Text == "Save As" || f.Text == "Open");
            Do(dlg, () =>
            {
                Control[] all = Descendants(dlg).ToArray();
                // The exact-type test leaves out ComboBox subclasses; among the plain ones the
                // topmost is the file-name box.
                all.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = path;   // file name, above the type
                all.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
        }

        /// <summary>
        /// Depth-first, each control listed before its children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));
        }

        public void Select(string tabPage)
        {
            var page = Find<TabPage>(tabPage);
            // The selection is changed on the UI thread; the tab control is looked up among the
            // form's direct children.
            Do(Form, () => ((TabControl)Form.Controls["tabControl"]).SelectedTab = page);
            // The page loads when it is first created.
            Wait(() => Do(Form, () => page.Controls[0].Created), v => v);
        }

        /// <summary>Waits for Main to end, as after the window was closed, and frees the single-instance mutex.</summary>
        public void Ended()
        {
            // Gives Main 10 s to return; passes at once when Start was never called.
            Assert.True(_ui == null || _ui.Join(10000), "Main did not end");
            // Mono keeps Application.ThreadException handlers process-wide; each Main adds one.
            var handler = (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler),
                Program.GetMethod("Application_ThreadException", BindingFlags.NonPublic | BindingFlags.Static));
            // Removes the handler up to three times, once for each Main a test may have started;
            // removing a handler that is not attached does nothing.
            for (int i = 0; i < 3; i++)
                Application.ThreadException -= handler;
            // Mutex is null when no Main stored one.
            Mutex?.Dispose();
            // Cleared so the next Main stores its own.
            Mutex = null;
        }

        public void Dispose()
        {
            // A failed test may leave dialogs open: they are cancelled and the window closed unasked.
            for (int i = 0; i < 10 && _ui != null && _ui.IsAlive; i++)
            {
                // Every open form is told to close on its own thread, the main window with OK and
                // any other with Cancel; there are up to ten rounds, each followed by a one-second
                // wait for Main.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    f.BeginInvoke((Action)(() => { f.DialogResult = f == Form ? DialogResult.OK : DialogResult.Cancel; f.Close(); }));
                _ui.Join(1000);
            }
            // Runs even when the loop gave up, so the mutex and handlers are freed in every case.
            Ended();
            foreach (var s in Enumerable.Reverse(_saved)) s.Dispose();
            // Removes the install folder with whatever files the test wrote into it.
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Tests in one collection run one after another, which these need because they share the
    /// registry and Program's statics.
    /// </summary>
    [Collection("NorvaLia registry")]
    public class ConfiguratorTests
    {
        [Fact]
        public void Start_ShowsAllTabs_RepairsAddinKey_AboutAndMediaOpenTheirTabs()
        {
            const string addin = @"SOFTWARE\Microsoft\Office\Word\Addins\PelviVan.Connect";
            using (new RegRestore(Registry.CurrentUser, addin, "LoadBehavior"))
            using (var app = new App())
            {
                // 2 before start; the assertion after Start expects 3.
                Registry.CurrentUser.CreateSubKey(addin).SetValue("LoadBehavior", 2);
                app.Start();
                Assert.Equal(3, Registry.CurrentUser.OpenSubKey(addin).GetValue("LoadBehavior"));
                var tabs = app.Find<TabControl>("tabControl");
                Assert.Equal(new[] { "Groups", "Motion", "Vote", "View", "Bookmarks", "Export", "Hot Keys", "Other", "Debug", "About" },
                             App.Do(app.Form, () => tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray()));
                Assert.Equal("DCR2 Configurator", app.Form.Text);
                Assert.Equal("tabPageGroups", tabs.SelectedTab.Name);
                // With no changes, Cancel closes without a question, so Ended finds Main gone.
                app.Click("buttonCancel");
                app.Ended();
                // The argument picks the starting tab; the tests pass it in lower and in mixed
                // case.
                app.Start("/about");
                Assert.Equal("tabPageAbout", app.Find<TabControl>("tabControl").SelectedTab.Name);
                app.Click("buttonOK");
                app.Ended();
                app.Start("/Media");
                Assert.Equal("tabPageMedia", app.Find<TabControl>("tabControl").SelectedTab.Name);
            }
        }

        [Fact]
        public void SecondStart_RefusedWithMultipleInstance()
        {
            using (var app = new App().Start())
            {
                Mutex first = App.Mutex;
                // Runs a second Main while the first holds the mutex; it shows the message and
                // returns.
                Thread second = App.RunMain();
                Assert.Equal("The Configurator is already running.", App.Answer(DialogResult.OK));
                Assert.True(second.Join(10000));
                App.Mutex.Dispose();   // the second Main kept its handle in the same field
                // Put back so that Dispose frees the first Main's mutex.
                App.Mutex = first;
                Assert.True(app.Form.Visible);
            }
        }

        [Fact]
        public void ReadOnly_WhenSetAccessIsZero()
        {
            // SetAccess 0 makes the whole program read-only.
            using (var app = new App(setAccess: 0).Start())
            {
                Assert.Equal("Groups (read only)", app.Find<TabPage>("tabPageGroups").Text);
                Assert.Equal("Motion (read only)", app.Find<TabPage>("tabPageMotion").Text);
                Assert.False(app.Find<Button>("buttonAddMember").Enabled);
                // Import shows a message box, so it is clicked without waiting.
                app.Click("buttonImport");
                Assert.Equal("You do not have permission to change the settings.", App.Answer(DialogResult.OK));
                // Bookmarks stay editable, but Apply is refused.
                app.Select("tabPageBookmarks");
                App.Do(app.Form, () => app.Find<CheckBox>("checkBoxWordDate").Checked = true);
                app.Click("buttonApply");
                Assert.Equal("You do not have permission to change the settings.", App.Answer(DialogResult.OK));
                // The refused Apply left the option at 0.
                Assert.Equal(0, Options.m_intOpts[OptionsValue.optWordDate]);
                // OK closes without writing.
                app.Click("buttonOK");
                app.Ended();
                // OK after a refused Apply writes nothing either.
                Assert.Equal(0, Options.m_intOpts[OptionsValue.optWordDate]);
            }
        }
    
        /// <summary>Types into the grid's current cell as a user does after Add or Edit name.</summary>
        static void Type(DataGridView grid, string text)
        {
            // EditingControl exists only while the current cell is in edit mode; EndEdit commits
            // the typed text to the cell.
            App.Do(grid, () => { grid.EditingControl.Text = text; grid.EndEdit(); });
        }

        static void SelectRow(DataGridView grid, int row)
        {
            // Other selected rows are cleared first so the buttons act on exactly this row; column
            // 0 holds the name.
            App.Do(grid, () => { grid.ClearSelection(); grid.CurrentCell = grid[0, row]; grid.Rows[row].Selected = true; });
        }

        [Fact]
        public void Groups_AddGroupAndEditMembers_ApplyWritesGroupsXml()
        {
            using (var app = new App().Start())
            {
                var grid = app.Find<DataGridView>("dataGridMembers");
                app.Click("buttonNewGroup");
                var dlg = App.OpenForm(f => f is DeputiesGroupEditForm);
                App.Do(dlg, () => dlg.Controls["textBoxName"].Text = "Board");
                App.Do(dlg, () => ((Button)dlg.Controls["buttonOK"]).PerformClick());
                // The new group becomes the combo's text once the dialog has closed.
                App.Wait(() => App.Do(app.Form, () => app.Find<ComboBox>("comboBoxGroups").Text), t => t == "Board");
                // Members become Carl, Dora, Eve in rows 0 to 2.
                foreach (string name in new[] { "Carl", "Dora", "Eve" })
                {
                    app.Press("buttonAddMember");
                    Type(grid, name);
                }
                // Column 1 is the vote check box.
                App.Do(grid, () => grid[1, 1].Value = false);              // Dora does not vote
                SelectRow(grid, 1);
                // Row 1 is Dora; Up moves her above Carl, giving Dora, Carl, Eve.
                app.Press("pageGroups/buttonUp");
                SelectRow(grid, 1);
                // Row 1 is now Carl, renamed Carlo.
                app.Press("buttonEditName");
                Type(grid, "Carlo");
                SelectRow(grid, 2);
                // Row 2 is Eve; clicked without waiting because of the confirmation box.
                app.Click("buttonDeleteMember");
                Assert.Equal("Delete member \"Eve\" from group \"Board\"?", App.Answer(DialogResult.Yes));
                Assert.True(app.Find<Button>("buttonApply").Enabled);
                app.Press("buttonApply");
                // Apply disables itself once everything is written.
                Assert.False(app.Find<Button>("buttonApply").Enabled);

                var saved = new DeputiesList();
                saved.LoadFromFile(app.GroupsFile);
                Assert.Equal(new[] { "Ann True", "Bob False" }, saved["Default"].Select(d => d._name + " " + d._vote));
                // End of the trace: Dora not voting, then Carlo voting, while Default keeps its
                // two members.
                Assert.Equal(new[] { "Dora False", "Carlo True" }, saved["Board"].Select(d => d._name + " " + d._vote));
                // The last selected group is saved as an option too.
                Assert.Equal("Board", Options.m_stringOpts[OptionsValue.extGroupLastName]);
            }
        }

        [Fact]
        public void Motion_EditActions_ApplyWritesThemBesideTheGroups()
        {
            using (var app = new App().Start())
            {
                app.Select("tabPageMotion");
                var grid = app.Find<DataGridView>("dataGridActions");
                // Manual order, which is stored as DeputiesSortType 1.
                App.Do(app.Form, () => app.Find<RadioButton>("radioButtActiOrdManual").Checked = true);
                // Actions become Adjourn, Open, Vote, Break.
                foreach (string name in new[] { "Open", "Vote", "Break" })
                {
                    app.Press("buttonAddAction");
                    Type(grid, name);
                }
                // Row 1 is Open: renamed Opening, then moved up, giving Opening, Adjourn, Vote,
                // Break.
                SelectRow(grid, 1);
                app.Press("buttonEditAction");
                Type(grid, "Opening");
                app.Press("pageMotion/buttonUp");
                SelectRow(grid, 3);
                // Row 3 is Break.
                app.Click("buttonDeleteAction");
                Assert.Equal("Delete action \"Break\"?", App.Answer(DialogResult.Yes));
                app.Press("buttonApply");

                var actions = new ActionList();
                actions.LoadFromFile(app.GroupsFile);
                Assert.Equal(new[] { "Opening", "Adjourn", "Vote" }, actions.Select(a => a.Name));
                var groups = new DeputiesList();
                groups.LoadFromFile(app.GroupsFile);
                // Writing the actions into Groups.xml left the Default group's two members in
                // place.
                Assert.Equal(2, groups["Default"].Count);
                Assert.Equal(1, Options.m_intOpts[OptionsValue.DeputiesSortType]);
            }
        }
    
        [Fact]
        public void Bookmarks_ApplyWritesOptions()
        {
            using (var app = new App().Start())
            {
                app.Select("tabPageBookmarks");
                App.Do(app.Form, () =>
                {
                    app.Find<CheckBox>("checkBoxInsTimeWithBM").Checked = true;
                    app.Find<CheckBox>("checkBoxInsDateTimeWithBM").Checked = true;   // clears the time-only box
                    app.Find<CheckBox>("checkBoxHtmlTime").Checked = true;
                    app.Find<CheckBox>("checkBoxHtmlDate").Checked = true;
                    app.Find<TextBox>("textBoxBmOffsSec").Text = "15";
                    app.Find<Button>("buttonApply").PerformClick();
                });
                // The time-only option reads 0 because checking the date-and-time box cleared it;
                // the offset text 15 is stored as 15.
                Assert.Equal(new[] { 0, 1, 1, 1, 15 }, new[] { OptionsValue.optInsTimeWithBM, OptionsValue.optInsDateTimeWithBM,
                    OptionsValue.optHtmlTime, OptionsValue.optHtmlDate, OptionsValue.optBmOffsSec }.Select(o => Options.m_intOpts[o]));
            }
        }

        [Fact]
        public void HotKeys_ChangeRemoveRestoreDefaults_ApplyWritesOptions()
        {
            using (var app = new App().Start())
            {
                app.Select("tabPageHotkeys");
                var grid = app.Find<DataGridView>("dataGridViewHotKeys");
                // Its caption depends on the selected row: Change when the row has a key, Add when
                // it has none.
                var change = app.Find<Button>("buttonAddKey");
                Assert.Equal("Change Hot Key...", change.Text);
                App.Click(change);
                var dlg = App.OpenForm(f => f is SetHotKey);
                App.Do(dlg, () =>
                {
                    var box = dlg.Controls["textBoxKey"];
                    // OnKeyDown is protected, so it is called by reflection to feed Ctrl+Shift+K
                    // as one key press.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(box, new object[] { new KeyEventArgs(Keys.K | Keys.Control | Keys.Shift) });
                    Assert.Equal("Shift+Control+K", box.Text);
                    ((Button)dlg.Controls["buttonOK"]).PerformClick();
                });
                // Once the dialog closes, row 0 shows the new key in column 1.
                App.Wait(() => App.Do(grid, () => grid[1, 0].Value), v => (string)v == "Shift+Control+K");
                App.Do(app.Form, () =>
                {
                    // Row 1 loses its key, so the change button's caption turns to Add.
                    grid.CurrentCell = grid[0, 1];
                    app.Find<Button>("buttonRemoveKey").PerformClick();
                    Assert.Equal("Add Hot Key...", change.Text);
                    app.Find<Button>("buttonApply").PerformClick();
                });
                // Keys are stored as the int of their flag bits, and a removed key is stored as 0.
                Assert.Equal((int)(Keys.K | Keys.Control | Keys.Shift), Options.m_intOpts[(OptionsValue)76]);
                Assert.Equal(0, Options.m_intOpts[(OptionsValue)77]);
                App.Do(app.Form, () =>
                {
                    // Restore Defaults puts back the default combinations, and the Apply after it
                    // writes them.
                    app.Find<Button>("buttHotkeysRestDef").PerformClick();
                    app.Find<Button>("buttonApply").PerformClick();
                });
                Assert.Equal((int)(Keys.R | Keys.Control | Keys.Alt), Options.m_intOpts[(OptionsValue)76]);
                Assert.Equal((int)(Keys.M | Keys.Control | Keys.Alt), Options.m_intOpts[(OptionsValue)77]);
            }
        }

        [Fact]
        public void Debug_LogSwitchAndFile_StoreSystemInfo()
        {
            using (var app = new App().Start())
            {
                // Both files lie under Dir, so Dispose deletes them.
                string log = Path.Combine(app.Dir, "debug.txt"), info = Path.Combine(app.Dir, "sys.txt");
                app.Select("tabPageDebug");
                App.Do(app.Form, () =>
                {
                    app.Find<CheckBox>("checkBoxStoreDebugInLog").Checked = true;
                    app.Find<TextBox>("textBoxLogFile").Text = log;
                    app.Find<Button>("buttonApply").PerformClick();
                });
                Assert.Equal(1, Options.m_intOpts[OptionsValue.UseDebug]);
                Assert.Equal(log, Options.m_stringOpts[OptionsValue.DcrDebugFileName]);
                // Switching the log on writes a switch line into the new log file.
                Assert.Contains("--- Log was switched from [", File.ReadAllText(log));

                // Opens a save dialog, so it is clicked without waiting and ChooseFile answers it.
                app.Click("buttonStoreSysInfo");
                App.ChooseFile(info);
                // The file is written after the dialog closes, so this polls until it has content.
                App.Wait(() => File.Exists(info) ? new FileInfo(info).Length : 0, n => n > 0);
            }
        }
    
        [Fact]
        public void About_CopyToClipboard_License()
        {
            using (var app = new App().Start("/about"))
            {
                var box = app.Find<TextBox>("textBoxAbout");
                // Read on the UI thread once the page has filled it.
                string text = App.Wait(() => App.Do(app.Form, () => box.Text), t => t.Length > 0);
                Assert.Matches(@"\r\nNorvaLia\.dll +\d{4}-\d\d-\d\d \d\d:\d\d +\d+ bytes\r\n", text);   // the component table
                // With no log file set, the about text reports the debug log as Off.
                Assert.Contains("Installation folder: " + app.Dir + "\r\nDebug log: Off", text);
                app.Press("buttonCopyToClipboard");
                // The clipboard is read on the UI thread, which is STA.
                Assert.Equal(text, App.Do(app.Form, () => Clipboard.GetText()));
                app.Click("buttonLicense");
                var license = App.OpenForm(f => f is LicenseForm);
                var licenseBox = (TextBox)license.Controls["textBoxLicense"];
                Assert.True(licenseBox.ReadOnly);
                Assert.StartsWith("This software is licensed", App.Do(license, () => licenseBox.Text));
                App.Do(license, () => ((Button)license.Controls["buttonOK"]).PerformClick());
                // Waits until the license window is hidden.
                App.Wait(() => license.Visible, v => !v);
            }
        }

        [Fact]
        public void ReadOnly_WhenGroupsFileInUse()
        {
            // FileShare.Read lets the program read the file but not write it, so the groups page
            // falls back to read-only.
            using (var app = new App())
            using (new FileStream(app.GroupsFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                app.Start();
                Assert.Equal("Groups (read only)", app.Find<TabPage>("tabPageGroups").Text);
                Assert.True(app.Find<LinkLabel>("pageGroups/linkLabelReadOnly").Visible);
            }
        }

        [Fact]
        public void OkApplyCancel_CancelAsksWhenUnapplied()
        {
            using (var app = new App().Start())
            {
                app.Select("tabPageBookmarks");
                var box = app.Find<CheckBox>("checkBoxWordDate");
                var apply = app.Find<Button>("buttonApply");
                App.Do(app.Form, () => box.Checked = true);
                Assert.True(apply.Enabled);
                // Apply is enabled, so Cancel asks first.
                app.Click("buttonCancel");
                // No keeps the window open with the change still pending.
                Assert.Equal("Discard your changes?", App.Answer(DialogResult.No));
                App.Do(app.Form, () => apply.PerformClick());
                Assert.False(apply.Enabled);
                Assert.Equal(1, Options.m_intOpts[OptionsValue.optWordDate]);
                App.Do(app.Form, () => box.Checked = false);
                // OK applies a pending change, so unchecking writes 0 with no question.
                app.Click("buttonOK");
                app.Ended();
                Assert.Equal(0, Options.m_intOpts[OptionsValue.optWordDate]);
            }
        }

        [Fact]
        public void ExportImport_ChangedGroupComesBack_CommandLineOptionsKept()
        {
            using (var app = new App().Start())
            {
                string file = Path.Combine(app.Dir, "export.xml");
                var grid = app.Find<DataGridView>("dataGridMembers");
                // Set in memory only; the import below brings back this 5, so the export wrote the
                // in-memory value.
                Options.m_intOpts[OptionsValue.optBmOffsSec] = 5;
                app.Click("buttonExport");
                App.ChooseFile(file);
                Assert.Equal("Settings were exported to " + file + ".", App.Answer(DialogResult.OK));
                var doc = new System.Xml.XmlDocument();
                doc.Load(file);
                Assert.NotNull(doc.SelectSingleNode("Root/RegistrySettings/Val[@Name='" + Options.GetItemRegValName(OptionsValue.optBmOffsSec) + "']"));

                // An unapplied edit makes the next export refuse.
                App.Do(grid, () => grid[0, 0].Value = "Anne");
                app.Click("buttonExport");
                Assert.Equal("Apply or cancel your changes before exporting or importing settings.", App.Answer(DialogResult.OK));
                app.Press("buttonApply");
                // Changes made after the export: the import must undo the offset but keep the two
                // configurator start options.
                Options.m_intOpts[OptionsValue.optBmOffsSec] = 9;
                Options.m_intOpts[OptionsValue.ShowConfiguratorFile] = 1;
                Options.m_stringOpts[OptionsValue.ShowConfiguratorTab] = "Media";

                app.Click("buttonImport");
                App.ChooseFile(file);
                Assert.Equal("Settings were imported from " + file + ".", App.Answer(DialogResult.OK));
                // The imported groups bring back Ann in place of Anne, in the grid and in the
                // file.
                Assert.Equal("Ann", App.Do(grid, () => grid[0, 0].Value));
                var groups = new DeputiesList();
                groups.LoadFromFile(app.GroupsFile);
                Assert.Equal(new[] { "Ann", "Bob" }, groups["Default"].Select(d => d._name));
                Assert.Equal(5, Options.m_intOpts[OptionsValue.optBmOffsSec]);
                Assert.Equal(1, Options.m_intOpts[OptionsValue.ShowConfiguratorFile]);
                Assert.Equal("Media", Options.m_stringOpts[OptionsValue.ShowConfiguratorTab]);

                // A file without the expected Root content makes the import fail with an error
                // message.
                File.WriteAllText(file, "<Settings/>");
                app.Click("buttonImport");
                App.ChooseFile(file);
                Assert.StartsWith("Error importing settings from " + file + ":", App.Answer(DialogResult.OK));
            }
        }
    
        [Fact]
        public void Apply_SelectedPageFirst_FailureStopsTheRest()
        {
            using (var app = new App().Start())
            {
                app.Select("tabPageBookmarks");
                App.Do(app.Form, () => app.Find<CheckBox>("checkBoxWordDate").Checked = true);
                // The Bookmarks change is pending while Debug becomes the selected page.
                app.Select("tabPageDebug");
                App.Do(app.Form, () =>
                {
                    app.Find<CheckBox>("checkBoxStoreDebugInLog").Checked = true;
                    // A relative path is refused by the Debug page.
                    app.Find<TextBox>("textBoxLogFile").Text = "relative.txt";
                });
                app.Click("buttonApply");
                // The selected Debug page is applied first and fails, so Bookmarks is never
                // reached.
                Assert.Equal("The log file must be on a local fixed drive.", App.Answer(DialogResult.OK));
                Assert.Equal(0, Options.m_intOpts[OptionsValue.optWordDate]);   // the failing selected page stopped Apply
                Assert.True(app.Find<Button>("buttonApply").Enabled);

                app.Select("tabPageBookmarks");
                // With Bookmarks selected it is applied first; the Debug page then fails again and
                // shows its message.
                app.Click("buttonApply");
                App.Answer(DialogResult.OK);
                Assert.Equal(1, Options.m_intOpts[OptionsValue.optWordDate]);   // applied before the Debug page failed
                Assert.Equal(0, Options.m_intOpts[OptionsValue.UseDebug]);
            }
        }

        [Fact]
        public void Dirty_ChangeAndChangeBack_DisablesApply()
        {
            using (var app = new App().Start())
            {
                var apply = app.Find<Button>("buttonApply");
                var grid = app.Find<DataGridView>("dataGridMembers");
                // Row 0 is Ann, whose vote starts as true.
                App.Do(grid, () => grid[1, 0].Value = false);
                Assert.True(apply.Enabled);
                App.Do(grid, () => grid[1, 0].Value = true);
                // Setting the vote back matches the loaded state, so Apply turns off: whether
                // anything changed is judged by content, not by a flag.
                Assert.False(apply.Enabled);
                app.Select("tabPageHotkeys");
                app.Press("buttonRemoveKey");
                Assert.True(apply.Enabled);
                // Restoring the defaults brings the hot keys back to their loaded state, so Apply
                // turns off again.
                app.Press("buttHotkeysRestDef");
                Assert.False(apply.Enabled);
            }
        }

        [Fact]
        public void GroupEdit_RefusesEmptyOrTakenName_CopiesAndRenames()
        {
            using (var app = new App().Start())
            {
                var combo = app.Find<ComboBox>("comboBoxGroups");
                // Types a name into the group dialog and clicks OK without waiting, then waits
                // until the dialog closes or a message box opens; it returns the message text
                // after answering it, or null when the dialog took the name.
                Func<string, string> enter = name =>
                {
                    var dlg = App.OpenForm(f => f is DeputiesGroupEditForm);
                    App.Do(dlg, () => dlg.Controls["textBoxName"].Text = name);
                    App.Click((Button)dlg.Controls["buttonOK"]);
                    App.Wait(() => !dlg.Visible || Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"), v => v);
                    return dlg.Visible ? App.Answer(DialogResult.OK) : null;
                };
                app.Click("buttonCopyGroup");
                // A name of only whitespace counts as empty.
                Assert.Equal("The group name must not be empty.", enter(" "));
                // The taken-name check ignores case, so default matches Default.
                Assert.Equal("A group named \"default\" already exists.", enter("default"));
                // Copy duplicates the current group, Ann and Bob, under the new name.
                Assert.Null(enter("Copy"));
                App.Wait(() => App.Do(combo, () => combo.Text), t => t == "Copy");
                app.Click("buttonEditGroup");
                // Edit renames the copy to Board.
                Assert.Null(enter("Board"));
                App.Wait(() => App.Do(combo, () => combo.Text), t => t == "Board");
                app.Press("buttonApply");

                var saved = new DeputiesList();
                saved.LoadFromFile(app.GroupsFile);
                Assert.Equal(new[] { "Default", "Board" }, saved.Select(g => g.Name));
                Assert.Equal(new[] { "Ann", "Bob" }, saved["Board"].Select(d => d._name));
            }
        }

        [Fact]
        public void Start_WithoutGroupsFile_ShowsConfigErrorFileAndEnds()
        {
            using (var app = new App())
            {
                // Without Groups.xml, Main shows the error and ends.
                File.Delete(app.GroupsFile);
                Thread main = App.RunMain();
                Assert.StartsWith("Cannot open the groups file.\n\n", App.Answer(DialogResult.OK));
                Assert.True(main.Join(10000));
            }
        }
    
        /// <summary>Closes with OK, starts again and shows the tab, as a user checks what was applied.</summary>
        static void Restart(App app, string tabPage)
        {
            // OK applies pending changes before the window closes.
            app.Click("buttonOK");
            app.Ended();
            app.Start();
            app.Select(tabPage);
        }

        [Fact]
        public void Vote_EmptyTextRefused_AppliedValuesReadBack()
        {
            using (var app = new App().Start())
            {
                app.Select("tabPageVote");
                App.Do(app.Form, () =>
                {
                    app.Find<TextBox>("textBoxVoteYes").Text = "Aye";
                    // Only whitespace, which the vote page refuses.
                    app.Find<TextBox>("textBoxVoteNo").Text = " ";
                    app.Find<CheckBox>("checkBoxVoteRandom").Checked = true;
                    app.Find<CheckBox>("checkBoxVotingForAll").Checked = false;
                });
                app.Click("buttonApply");
                Assert.Equal("The vote text must not be empty.", App.Answer(DialogResult.OK));
                // The refused Apply wrote nothing, so the default Yes is unchanged.
                Assert.Equal("Yes", Options.m_stringOpts[OptionsValue.ovVoteYes]);
                App.Do(app.Form, () => app.Find<TextBox>("textBoxVoteNo").Text = "Nay");
                // The OK inside Restart applies Aye, Nay and both check boxes.
                Restart(app, "tabPageVote");
                Assert.Equal(new[] { "Aye", "Nay" }, App.Do(app.Form, () => new[] { "textBoxVoteYes", "textBoxVoteNo" }.Select(n => app.Find<TextBox>(n).Text).ToArray()));
                Assert.True(app.Find<CheckBox>("checkBoxVoteRandom").Checked);
                Assert.False(app.Find<CheckBox>("checkBoxVotingForAll").Checked);
                // The unchecked box is stored as 0.
                Assert.Equal(0, Options.m_intOpts[OptionsValue.ovVotingForAll]);
            }
        }

        [Fact]
        public void ExportTab_OpensClean_CodecsBitRateFrameAndExportTypes_ApplyWritesOptions()
        {
            using (var app = new App().Start("/media"))
            {
                var apply = app.Find<Button>("buttonApply");
                var audio = app.Find<ComboBox>("comboBoxAudioCodec");
                var format = app.Find<ComboBox>("comboBoxAudioFormat");
                var video = app.Find<ComboBox>("comboBoxVideoCodec");
                // Starting on this tab leaves Apply disabled until something changes.
                Assert.False(apply.Enabled);
                Assert.Equal(new[] { "Windows Media Audio 9.2", "Windows Media Audio Voice 9" }, App.Do(audio, () => audio.Items.Cast<object>().Select(i => i.ToString()).ToArray()));
                Assert.Equal(new[] { "Windows Media Video 9", "Windows Media Video 9 Advanced Profile" }, App.Do(video, () => video.Items.Cast<object>().Select(i => i.ToString()).ToArray()));
                Assert.Equal("Windows Media Audio 9.2", audio.Text);
                Assert.Equal("Windows Media Video 9", video.Text);
                Assert.Equal(new[] { "Windows Media, player above the text", "Windows Media, player beside the text", "MP4, player below the text", "MP4, player beside the text" },
                    Enumerable.Range(0, 4).Select(i => app.Find<RadioButton>("radioButtonHtml" + i).Text));
                App.Do(app.Form, () =>
                {
                    audio.SelectedIndex = 1;
                    format.SelectedItem = format.Items.Cast<object>().Single(i => i.ToString() == "8 kbps, 8 kHz, mono CBR");
                    video.SelectedIndex = 1;
                    app.Find<TextBox>("textBoxBitrate").Text = "250";
                    app.Find<RadioButton>("radioTransferTo").Checked = true;
                    app.Find<TextBox>("textBoxWidth").Text = "640";
                    app.Find<TextBox>("textBoxHeight").Text = "480";
                    // 99 is above the 1 to 64 range, so the first Apply is refused.
                    app.Find<TextBox>("textBoxFPS").Text = "99";
                    app.Find<RadioButton>("radioButtonHtml3").Checked = true;
                    app.Find<RadioButton>("radioButtonPdf0").Checked = true;
                    app.Find<CheckBox>("checkBoxPdfStartButton").Checked = true;
                });
                app.Click("buttonApply");
                Assert.Equal("The frame rate must be between 1 and 64.", App.Answer(DialogResult.OK));
                App.Do(app.Form, () => app.Find<TextBox>("textBoxFPS").Text = "15");
                app.Press("buttonApply");
                Assert.False(apply.Enabled);
                // The bitrate text 250 is stored as 250000, the transfer radio as 0 in
                // ovKeepVideoFormat, and the fourth HTML and first PDF radio buttons as 3 and 0.
                Assert.Equal(new[] { 3, 3, 2, 250000, 0, 640, 480, 15, 3, 0, 1 }, new[] { OptionsValue.ovAudioCodec, OptionsValue.ovAudioFormat,
                    OptionsValue.ovVideoCodec, OptionsValue.ovVideoBitrate, OptionsValue.ovKeepVideoFormat, OptionsValue.ovVideoWidth, OptionsValue.ovVideoHeight,
                    OptionsValue.ovVideoFPS, OptionsValue.ovHTMLExportType, OptionsValue.ovPDFExportType, OptionsValue.ovUsePDFStartBM }.Select(o => Options.m_intOpts[o]));
            }
        }
    }
}
