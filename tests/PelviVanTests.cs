/*
 * Drives the PelviVan add-in's Connect class the way Word does, through IDTExtensibility2 calls
 * and ribbon callbacks, and checks what the ribbon and its buttons report. Host builds a Word
 * application with one new document, connects the add-in, loads the ribbon only when GetCustomUI
 * returns markup, and shuts down in Dispose. Tests then query buttons through Ctl objects and read
 * the counter kept by Ribbon. Globals.ThisAddIn and the static Options tables are shared by every
 * Host in the process, so tests that change options put the old value back in finally blocks.
 * Cases that need a registry without the installed keys run in a separate AppDomain through
 * InEmptyInstall, and their steps report back through the domain's "ok" data slot.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office2007.Core;
using Microsoft.Win32;
using NorvaLia;
using PelviVan;
using Xunit;
using App = ConfiguratorTests.App;
using Word = Microsoft.Office.Interop.Word;

namespace PelviVanTests
{
    /// <summary>
    /// The add-in is handed this ribbon in OnLoad. It only counts calls, so tests can see whether
    /// the add-in asked for a redraw; a full invalidation and a single-control invalidation both
    /// add one to the same counter.
    /// </summary>
    class Ribbon : IRibbonUI
    {
        public int Invalidated;
        public void Invalidate() { Invalidated++; }
        public void InvalidateControl(string ControlID) { Invalidated++; }
    }

    /// <summary>
    /// Control passed to the add-in's callbacks. Only Id carries information: Context and Tag are
    /// always null, so callbacks that read them get nothing.
    /// </summary>
    class Ctl : IRibbonControl
    {
        public Ctl(string id) { Id = id; }
        public string Id { get; private set; }
        public object Context { get { return null; } }
        public string Tag { get { return null; } }
    }

    /// <summary>
    /// Word's part, as WordHost plays it: a Word stand-in with a new document loads the add-in
    /// through IDTExtensibility2 and the ribbon; Dispose unloads it. The recorder is installed.
    /// </summary>
    sealed class Host : IDisposable
    {
        /// <summary>
        /// Each Host makes its own application object, so a second Host gives the add-in a second
        /// application to join.
        /// </summary>
        public readonly Word.Application Word = new Word.Application();
        public readonly Connect Connect = new Connect();
        public readonly Ribbon Ui = new Ribbon();
        public Word.Document Doc;
        /// <summary>
        /// Custom-argument array passed by reference to every IDTExtensibility2 call; it stays
        /// empty.
        /// </summary>
        Array _custom = new object[0];

        /// <summary>
        /// Runs once per AppDomain, before the first Host is built, so the registry key and the
        /// flag are in place before any add-in connects.
        /// </summary>
        static Host()
        {
            // What the installer registers; the add-in checks it once per process.
            Registry.ClassesRoot.CreateSubKey(@"TypeLib\{3C3A3746-9246-49EE-BA4C-112AB5349CD2}").Close();
            // Options.m_iIsRecorderInstalled is private and static, so it is written through
            // reflection, with null as the target as a static field requires.
            typeof(Options).GetField("m_iIsRecorderInstalled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        }

        public Host()
        {
            // Type.Missing fills the optional by-reference parameters of Documents.Add and gives a
            // default new document, which later tests can protect.
            object m = Type.Missing;
            Doc = Word.Documents.Add(ref m, ref m, ref m, ref m);
            IDTExtensibility2 ext = Connect;
            // Word's order: connect, ask the ribbon and load it, then complete the start-up.
            ext.OnConnection(Word, ext_ConnectMode.ext_cm_Startup, null, ref _custom);
            // An empty ribbon string means the add-in declined to load, as a second Host does in
            // Unload_ReleasesTheAddin. OnLoad is then skipped, so no ribbon is handed over.
            if (Connect.GetCustomUI("Microsoft.Word.Document").Length > 0)
                Connect.OnLoad(Ui);
            ext.OnStartupComplete(ref _custom);
        }

        /// <summary>
        /// Asks the add-in's enabled callback about a fresh control with the given id, the same way
        /// the ribbon would.
        /// </summary>
        public bool Enabled(string id) { return Connect.OnGetEnabledButton(new Ctl(id)); }

        /// <summary>Clicks on this thread while another answers the message box it shows; returns the box's text.</summary>
        public string ClickAnswered(string id)
        {
            string text = null;
            // The answering thread is started before the click because OnButtonClick does not
            // return until its message box is closed. The lambda writes the box's text into the
            // captured local.
            var t = new Thread(() => text = App.Answer(DialogResult.OK));
            t.Start();
            Connect.OnButtonClick(new Ctl(id));
            // Join makes sure the other thread has set text before it is read.
            t.Join();
            return text;
        }
        /// <summary>
        /// Screentip callback for a control id; the hot-key test expects the key text appended
        /// here.
        /// </summary>
        public string Tip(string id) { return Connect.OnGetScreentip(new Ctl(id)); }

        public void Dispose()
        {
            IDTExtensibility2 ext = Connect;
            // Shutdown runs in Word's order, begin and then disconnect. Unload_ReleasesTheAddin
            // relies on this clearing Globals.ThisAddIn for the first Host. The Word application
            // and document are not closed here.
            ext.OnBeginShutdown(ref _custom);
            ext.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref _custom);
        }
    }

    /// <summary>
    /// The tests in this xUnit collection run one at a time, which they need because they share the
    /// registry, Globals.ThisAddIn and the static Options tables.
    /// </summary>
    [Collection("NorvaLia registry")]
    public class PelviVanTests
    {
        /// <summary>
        /// Runs the steps in a new AppDomain whose machine registry is an empty folder, so the
        /// add-in's installed checks are made again there; the last step stores "ok".
        /// </summary>
        static bool InEmptyInstall(params CrossAppDomainDelegate[] steps)
        {
            // A fresh name per call keeps runs apart. The folder may never be created if no step
            // writes to the registry, hence the Exists check in finally.
            string store = Path.Combine(Path.GetTempPath(), "reg" + Guid.NewGuid().ToString("N"));
            // The variable is process-wide, so it is cleared again in finally and later tests see
            // the normal registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
            // Reusing the current setup information lets the new domain load the same test and
            // add-in assemblies. Its static fields start fresh, so the add-in's once-per-process
            // checks run again.
            AppDomain domain = AppDomain.CreateDomain("install", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The steps run in order in the same domain, so registry state left by one step,
                // such as the key RegisterPlayer creates, is seen by the next.
                foreach (CrossAppDomainDelegate step in steps)
                    domain.DoCallBack(step);
                // If no step stored "ok", GetData returns null and unboxing it to bool throws, so
                // the test fails instead of passing.
                return (bool)domain.GetData("ok");
            }
            finally
            {
                // The domain is unloaded before the registry folder is deleted.
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
                if (Directory.Exists(store)) Directory.Delete(store, true);
            }
        }

        /// <summary>Word loading the add-in after its start-up; start-up completes in OnConnection.</summary>
        static Connect LoadAfterStartup()
        {
            // Each call makes its own application and document, then connects with
            // ext_cm_AfterStartup. It returns without calling OnStartupComplete or OnLoad, and
            // callers disconnect if they need to.
            var word = new Word.Application();
            object m = Type.Missing;
            word.Documents.Add(ref m, ref m, ref m, ref m);
            var connect = new Connect();
            Array custom = new object[0];
            ((IDTExtensibility2)connect).OnConnection(word, ext_ConnectMode.ext_cm_AfterStartup, null, ref custom);
            return connect;
        }

        [Fact]
        public void Load_JoinsTheAddinToWord()
        {
            using (var host = new Host())
            {
                // The loaded add-in is reached through Globals.ThisAddIn and must hold the same
                // application object the host connected with.
                Assert.Same(host.Word, Globals.ThisAddIn.WordAppl);
                Assert.True(host.Enabled(ToolbarBase.BUTTON_ADDCONTROL_ID));
                // Loading must have asked the ribbon to redraw at least once, through either
                // invalidation method.
                Assert.True(host.Ui.Invalidated > 0);
            }
        }

        [Fact]
        public void GetCustomUI_GivesTheRibbonWhoseCallbacksAndImagesExist()
        {
            using (var host = new Host())
            {
                XElement ui = XElement.Parse(host.Connect.GetCustomUI("Microsoft.Word.Document"));
                Assert.Equal("DCR2 Recording System", ui.Descendants().First(e => e.Name.LocalName == "tab").Attribute("label").Value);
                // Every callback attribute must name a public method of Connect; this covers any
                // attribute name starting with on or get, plus loadImage. GetMethod without
                // binding flags finds only public members.
                foreach (XAttribute a in ui.DescendantsAndSelf().Attributes().Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get") || a.Name.LocalName == "loadImage"))
                    Assert.NotNull(typeof(Connect).GetMethod(a.Value));
                // Every image name must be one that LoadImage can return.
                foreach (XAttribute a in ui.Descendants().Attributes("image"))
                    Assert.NotNull(host.Connect.LoadImage(a.Value));
                // Each of these ids must appear exactly once among the ribbon's elements.
                foreach (string id in new[] { ToolbarBase.BUTTON_RECSTART_ID, ToolbarBase.BUTTON_PLAYBACKTIME_ID, ToolbarBase.COMBO_PRINT_TIME_ID, ToolbarBase.BUTTON_ABOUT_ID })
                    Assert.Single(ui.Descendants(), e => (string)e.Attribute("id") == id);
            }
            // Repeats the load with nothing installed, in a fresh domain.
            Assert.True(InEmptyInstall(NothingInstalled));
        }

        static void NothingInstalled()
        {
            Connect connect = LoadAfterStartup();
            // With an empty registry the add-in gives no ribbon markup and leaves
            // Globals.ThisAddIn null. The add-in is not disconnected here; InEmptyInstall unloads
            // the whole domain.
            AppDomain.CurrentDomain.SetData("ok", connect.GetCustomUI("Microsoft.Word.Document") == "" && Globals.ThisAddIn == null);
        }

        [Fact]
        public void Buttons_FollowTheDocumentAndShowHotKeysInScreentips()
        {
            // The hot-key table is static and shared with the other tests, so the old entry is
            // saved here and put back in finally.
            int saved = Options.m_intOpts[OptionsValue.ovHotKeyAddRollCall];
            // Shift with F9 is expected to appear as "(Shift+F9)" at the end of the roll-call
            // screentip.
            Options.m_intOpts[OptionsValue.ovHotKeyAddRollCall] = (int)(Keys.F9 | Keys.Shift);
            try
            {
                using (var host = new Host())
                {
                    Assert.Equal("Start recording", host.Tip(ToolbarBase.BUTTON_RECSTART_ID));
                    Assert.EndsWith("(Shift+F9)", host.Tip(ToolbarBase.BUTTON_ROLLCALL_ID));
                    // No recording yet.
                    Assert.False(host.Enabled(ToolbarBase.BUTTON_EXPORT_ID));
                    Assert.True(host.Enabled(ToolbarBase.BUTTON_ROLLCALL_ID));
                    object m = Type.Missing;
                    // Read-only protection, with the remaining optional arguments left missing.
                    host.Doc.Protect(Word.WdProtectionType.wdAllowOnlyReading, ref m, ref m);
                    // The add-in is told to re-read the active document, after which roll call
                    // must be disabled.
                    Globals.ThisAddIn.RefreshActiveDocument();
                    Assert.False(host.Enabled(ToolbarBase.BUTTON_ROLLCALL_ID));
                    // A command on the protected document is refused.
                    Assert.Equal(PelviVan.Properties.Resources.ErrorOperationNotSupported, host.ClickAnswered(ToolbarBase.BUTTON_ADDCONTROL_ID));
                }
            }
            finally
            {
                Options.m_intOpts[OptionsValue.ovHotKeyAddRollCall] = saved;
            }
        }

        [Fact]
        public void PlaybackTimeToggle_SetsTheTimeSource()
        {
            using (var host = new Host())
            {
                var toggle = new Ctl(ToolbarBase.BUTTON_PLAYBACKTIME_ID);
                // The toggle starts unpressed under Host's setup. After the click, both the
                // pressed state and IsTimeFromPlayback follow it.
                Assert.False(host.Connect.OnGetPressed(toggle));
                host.Connect.OnToggleButtonClick(toggle, true);
                Assert.True(host.Connect.OnGetPressed(toggle));
                Assert.True(host.Connect.IsTimeFromPlayback);
            }
            // RegisterPlayer and PlayerOnly run in order in one domain, so the add-in connects
            // with only the player's class key present.
            Assert.True(InEmptyInstall(RegisterPlayer, PlayerOnly));
        }

        static void RegisterPlayer()
        {
            // Creates only the class key, with no values under it.
            Registry.ClassesRoot.CreateSubKey(@"CLSID\{FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C}").Close();
        }

        /// <summary>Without a recorder stamps can come only from playback: pressed, and not to be changed.</summary>
        static void PlayerOnly()
        {
            Connect connect = LoadAfterStartup();
            var toggle = new Ctl(ToolbarBase.BUTTON_PLAYBACKTIME_ID);
            // GetCustomUI is called here with an empty ribbon id and must still return markup. The
            // toggle must read as pressed and also as disabled.
            AppDomain.CurrentDomain.SetData("ok", connect.GetCustomUI("") != "" && connect.OnGetPressed(toggle) && !connect.OnGetEnabledButton(toggle));
            Array custom = new object[0];
            ((IDTExtensibility2)connect).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        [Fact]
        public void PrintTimeMode_IsStoredAndShownInTheScreentip()
        {
            // The print-time mode lives in the static Options string table, so it is saved and
            // restored around the test.
            string saved = Options.m_stringOpts[OptionsValue.PrintTimeType];
            try
            {
                using (var host = new Host())
                {
                    var combo = new Ctl(ToolbarBase.COMBO_PRINT_TIME_ID);
                    // Choosing "O" at index 1 stores the id string in Options. GetPrintComboxID
                    // and the print-time button's screentip then both follow it.
                    host.Connect.OnChangePrintCombox(combo, "O", 1);
                    Assert.Equal("O", Options.m_stringOpts[OptionsValue.PrintTimeType]);
                    Assert.Equal("O", host.Connect.GetPrintComboxID(combo));
                    Assert.Equal(PelviVan.Properties.Resources.PrintTimeTooltipO, host.Tip(ToolbarBase.BUTTON_PRINT_TIME_ID));
                    // Switching back to "A" at index 0 changes the combo's own screentip too, so
                    // both controls read the stored mode.
                    host.Connect.OnChangePrintCombox(combo, "A", 0);
                    Assert.Equal(PelviVan.Properties.Resources.PrintTimeTooltipA, host.Tip(ToolbarBase.COMBO_PRINT_TIME_ID));
                }
            }
            finally
            {
                Options.m_stringOpts[OptionsValue.PrintTimeType] = saved;
            }
        }

        [Fact]
        public void RecordWithoutRecorder_IsRefusedWithItsMessage()
        {
            // The recorder counts as installed, but its server is not registered: no recorder object can be made.
            const string server = @"CLSID\{75B7127D-D31D-4B3D-9098-DA0826A4730C}\InprocServer32";
            using (new NorvaLiaTests.RegRestore(Registry.ClassesRoot, server, "Class"))
            {
                // CreateSubKey opens the key, creating it if absent. DeleteValue with false does
                // not throw when Class is already gone.
                Registry.ClassesRoot.CreateSubKey(server).DeleteValue("Class", false);
                using (var host = new Host())
                    Assert.Equal(PelviVan.Properties.Resources.ErrorOperationNotSupported, host.ClickAnswered(ToolbarBase.BUTTON_RECSTART_ID));
            }
        }

        [Fact]
        public void Unload_ReleasesTheAddin()
        {
            using (var host = new Host())
            {
                // One add-in per session: a second one stays off.
                using (var second = new Host())
                    Assert.Equal("", second.Connect.GetCustomUI("Microsoft.Word.Document"));
                // Disposing the second add-in leaves the first one in Globals.ThisAddIn.
                Assert.NotNull(Globals.ThisAddIn);
            }
            // Only the first add-in's shutdown clears it. After that, a new Host loads with a
            // ribbon again.
            Assert.Null(Globals.ThisAddIn);
            using (var again = new Host())
                Assert.NotEqual("", again.Connect.GetCustomUI("Microsoft.Word.Document"));
        }
    }
}
