using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NorvaLia;
using NorvaLiaTests;
using PelviVan;
using Xunit;
using Action = System.Action;
using App = ConfiguratorTests.App;

namespace PelviVanTests
{
    /// <summary>
    /// A document with two play controls, 1.5 s and (by default) 4 s into a recording, whose recording
    /// is chosen (its document variable), open in Word's stand-in with the add-in; the COM stand-ins
    /// registered as the registration step does, restored on Dispose.
    /// </summary>
    sealed class HtmlExportJob : IDisposable
    {
        const string PlayCtrl = "{A0418111-CD85-4969-8385-297EC9EBB3A8}";
        static readonly long Start = new DateTime(2026, 1, 5, 9, 0, 0, DateTimeKind.Utc).ToFileTimeUtc();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "html" + Guid.NewGuid().ToString("N"));
        public string Out { get { return Path.Combine(Dir, "out.HTML"); } }
        public readonly Host Host;
        readonly RegRestore[] _servers;
        /// <summary>
        /// Held open so that Mono keeps one copy of the settings for the job, flushed at its end: a copy
        /// dropped with unsaved values is written to the file later, over what came after.
        /// </summary>
        readonly RegistryKey _settings = Registry.CurrentUser.CreateSubKey(Options.RegistryKeySetting);

        public HtmlExportJob(double second = 4, int seconds = 6, bool chooseRecording = true)
        {
            string servers = Path.Combine(Path.GetDirectoryName(typeof(Addin).Assembly.Location), "ComServers.dll");
            _servers = new[]
            {
                new RegRestore(Registry.ClassesRoot, @"CLSID\{FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C}\InprocServer32", "Class", "CodeBase").Set("ComServers.Player", servers),
                new RegRestore(Registry.ClassesRoot, @"CLSID\{EA27FDED-EB68-48FE-9E5E-931F3C561DA9}\InprocServer32", "Class", "CodeBase").Set("ComServers.AsfWriter", servers),
                new RegRestore(Registry.ClassesRoot, @"CLSID\" + PlayCtrl + @"\InprocServer32", "Class", "CodeBase").Set("ComServers.PlayCtrl", servers),
                new RegRestore(Registry.ClassesRoot, @"CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1\CLSID", "").Set(PlayCtrl),
            };
            // The add-in checks the player once per process; other tests may have asked before.
            typeof(Player).GetField("IsInstalled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            Directory.CreateDirectory(Dir);
            string rec = Path.Combine(Dir, "rec.wav"), doc = Path.Combine(Dir, "minutes.txt");
            Run("ffmpeg", "-nostdin -y -v error -f lavfi -i sine=duration=" + seconds + ":sample_rate=8000 -c:a pcm_u8 -metadata comment=" + Start + "/" + seconds * 10000000L + " " + rec);
            File.WriteAllText(doc, (chooseRecording ? "#var LMRS_MediaFile=" + Uri.EscapeDataString(rec) + "\n" : "")
                + "Minutes [>Opening|" + (Start + 15000000) + "|" + Globals.InlineButtonGUID + "1]\nThe vote [>Vote|" + (Start + (long)(second * 1e7)) + "|" + Globals.InlineButtonGUID + "2]");
            Host = new Host();
            object f = doc, m = Type.Missing;
            Host.Word.Documents.Open(ref f, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m);
        }

        public static string Run(string exe, string args)
        {
            var p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return output;
        }

        /// <summary>Clicks a ribbon button on a UI thread of its own, for dialogs driven from the calling thread.</summary>
        public Thread Click(string id)
        {
            var t = new Thread(() => Host.Connect.OnButtonClick(new Ctl(id)));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return t;
        }

        /// <summary>
        /// Clicks a ribbon button on this thread, the one of all windows of the job (see InDomain), while
        /// drive answers the windows from another thread.
        /// </summary>
        public void Click(string id, Action drive) { App.ClickDriven(() => Host.Connect.OnButtonClick(new Ctl(id)), drive); }

        /// <summary>Exports to Out through the ribbon; whileConverting gets the progress form. Returns the final message.</summary>
        public string Export(Action<Form> whileConverting = null)
        {
            string text = null;
            Click(ToolbarBase.BUTTON_EXPORT_ID, () =>
            {
                var dlg = (SaveFileDialogWithLocation)App.OpenForm(f => f is SaveFileDialogWithLocation);
                App.Do(dlg, () =>
                {
                    dlg.FileName = Out;
                    dlg.WmvLocation = "";
                    ((Button)dlg.AcceptButton).PerformClick();
                });
                if (whileConverting != null) whileConverting(App.OpenForm(f => f is ProgressHtmlForm));
                text = App.Answer(DialogResult.OK);
            });
            return text;
        }

        public string Read(string suffix) { return File.ReadAllText(Path.Combine(Dir, "out" + suffix)); }

        public string[] OutFiles() { return Directory.GetFileSystemEntries(Dir, "out*").Select(Path.GetFileName).OrderBy(n => n).ToArray(); }

        /// <summary>Seconds each play button of the page seeks to: through the WMV's markers, or directly in HTML5.</summary>
        public double[] ButtonSeeks(int layout)
        {
            if (layout >= 2)
                return Regex.Matches(Read(".HTML"), @"ChgPlayPos\(([-\d.]+)\)").Cast<Match>().Select(m => double.Parse(m.Groups[1].Value)).ToArray();
            double[] markers = Markers().Select(m => m.Item1).ToArray();
            return Regex.Matches(Read("_content.HTML"), @"StartMeUp\((\d+)\)'>").Cast<Match>()
                .Select(m => int.Parse(m.Groups[1].Value)).Select(i => i > markers.Length ? -i : markers[i - 1]).ToArray();
        }

        /// <summary>The WMV's markers as ffprobe reads them: start and title.</summary>
        public Tuple<double, string>[] Markers()
        {
            return Run("ffprobe", "-v error -show_chapters -of csv=p=0 -show_entries chapter=start_time:chapter_tags=title " + Path.Combine(Dir, "out.WMV"))
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(','))
                .Select(a => Tuple.Create(Math.Round(double.Parse(a[0]), 1), a[1])).ToArray();
        }

        public void Dispose()
        {
            Host.Dispose();
            foreach (var s in _servers) s.Dispose();
            _settings.Flush();
            _settings.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    [Collection("NorvaLia registry")]
    public class PelviVanHtmlTests
    {
        /// <summary>
        /// Runs job in an AppDomain of its own, the layout option set, and
        /// returns what it stored with Out. Mono's WinForms posts the end of all background work (the
        /// progress form's) to the first thread that used windows in a domain, so each job keeps its
        /// windows on one thread, in a domain of its own. Mono caches the registry per domain and writes
        /// it back late, so the registry is set here, flushed, before the domain starts, and put back after.
        /// </summary>
        static object[] InDomain(CrossAppDomainDelegate job, int layout = 0)
        {
            using (RegRestore.Settings(Options.GetSettingsRootRegKey(), OptionsValue.HtmlSlidePos).Set(layout))
            using (RegRestore.Settings(Registry.CurrentUser, OptionsValue.HtmlOutputTempWebLocation, OptionsValue.HtmlOutputTempWebLocationSet).Set(null, null))
            {
                AppDomain domain = AppDomain.CreateDomain("html", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.SetData("layout", layout);
                    domain.DoCallBack(job);
                    return (object[])domain.GetData("out");
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }


        static void Out(params object[] values) { AppDomain.CurrentDomain.SetData("out", values); }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void ExportHtml_EachLayoutButtonsSeekToTheControls(int layout)
        {
            object[] r = InDomain(ExportInLayout, layout);
            Assert.Equal("The document was exported to HTML.", r[0]);
            Assert.Equal(new[] { 1.5, 4.0 }, r[1]);
            if (layout < 2)
                Assert.Equal(new[] { Tuple.Create(0.1, "Start position"), Tuple.Create(1.5, "Opening"), Tuple.Create(4.0, "Vote") }, r[2]);
            Assert.Equal(new[] { "out.HTML", "out.WMV" }.Concat(layout < 2 ? new[] { "out_content.HTML" } : new[] { "out.mp4" })
                .Concat(layout == 0 ? new[] { "out_wmp.HTML" } : new string[0]).OrderBy(n => n).ToArray(), r[3]);
        }

        static void ExportInLayout()
        {
            int layout = (int)AppDomain.CurrentDomain.GetData("layout");
            using (var job = new HtmlExportJob())
                Out(job.Export(), job.ButtonSeeks(layout), layout < 2 ? job.Markers() : null, job.OutFiles());
        }

        [Fact]
        public void ExportHtml_VerticalScriptLayoutUnderCommaCulture_WritesPositionsWithAPoint()
        {
            object[] r;
            using (RegRestore.Settings(Options.GetSettingsRootRegKey(), OptionsValue.HtmlExportOldActiveX).Set(1))
                r = InDomain(ExportUnderCommaCulture, 1);
            Assert.Equal("The document was exported to HTML.", r[0]);
            Assert.Equal(new[] { "Start position: 0.100", "Opening: 1.500", "Vote: 4.000" }, r[1]);
        }

        static void ExportUnderCommaCulture()
        {
            // The export runs on the progress form's worker thread, which takes the domain's default culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            using (var job = new HtmlExportJob())
                Out(job.Export(), Regex.Matches(job.Read(".HTML"), @"\[""(.*?)"", \d+, (.*?)\]").Cast<Match>().Select(m => m.Groups[1].Value + ": " + m.Groups[2].Value).ToArray());
        }

        [Fact]
        public void ExportHtml_NoRecordingChosen_IsRefused()
        {
            object[] r = InDomain(ExportWithoutRecording);
            Assert.Equal("This operation is not available now.", r[0]);
            Assert.Empty((string[])r[1]);
        }

        static void ExportWithoutRecording()
        {
            using (var job = new HtmlExportJob(chooseRecording: false))
            {
                string text = null;
                job.Click(ToolbarBase.BUTTON_EXPORT_ID, () => text = App.Answer(DialogResult.OK));
                Out(text, job.OutFiles());
            }
        }

        [Fact]
        public void ExportHtml_ControlAfterTheRecording_WarnsInsteadOfSeeking()
        {
            object[] r = InDomain(ExportControlAfter);
            Assert.Equal("The document was exported to HTML.", r[0]);
            Assert.Equal(new[] { 1.5, -100002 }, r[1]);
            Assert.Equal(2, ((Array)r[2]).Length);
        }

        static void ExportControlAfter()
        {
            using (var job = new HtmlExportJob(second: 8))
                Out(job.Export(), job.ButtonSeeks(0), job.Markers());
        }

        [Fact]
        public void ExportHtml_CancelDuringConversion_RemovesTheOutput()
        {
            object[] r = InDomain(ExportCancelled);
            Assert.Equal("Are you sure you want to cancel?", r[0]);
            Assert.Equal("Export to HTML was cancelled.", r[1]);
            Assert.Empty((string[])r[2]);
        }

        static void ExportCancelled()
        {
            using (var job = new HtmlExportJob(seconds: 7200))
            {
                string question = null;
                string text = job.Export(progress =>
                {
                    App.Click((Button)progress.Controls.Find("buttonCancel", true).Single());
                    question = App.Answer(DialogResult.Yes);
                    App.Wait(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm" && !f.Visible), hidden => !hidden);
                });
                Out(question, text, job.OutFiles());
            }
        }
    }
}
