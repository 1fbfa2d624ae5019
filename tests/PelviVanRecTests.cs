/*
 * Drives the add-in's recording, playback and document commands through Word with the add-in
 * loaded. RecJob registers the recorder and play-control COM classes and writes a 6 s WAV with
 * ffmpeg. It also writes a text document whose two play controls fall 1.5 s and 4 s after Start,
 * then opens that document. Tests click ribbon buttons through Click; when a file dialog appears,
 * another thread answers it. They check the enabled buttons, the controls' names and times, the
 * document's text or the files written. Dispose closes the host first, then restores the registry
 * and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NorvaLia;
using NorvaLiaTests;
using PelviVan;
using WelroRex;
using Xunit;
using Action = System.Action;
using App = ConfiguratorTests.App;
using Word = Microsoft.Office.Interop.Word;

namespace PelviVanTests
{
    /// <summary>
    /// A saved document with two play controls, 1.5 s and 4 s into a 6 s recording, open in Word's
    /// stand-in with the add-in, which has the recorder; the recorder's and the play control's
    /// stand-ins are registered as the registration step does, and put back on Dispose.
    /// </summary>
    sealed class RecJob : IDisposable
    {
        /// <summary>
        /// Start is a UTC file time in 100 ns units; the two controls sit at Start + 15000000 (1.5
        /// s) and Start + 40000000 (4 s).
        /// </summary>
        public static readonly long Start = new DateTime(2026, 1, 5, 9, 0, 0, DateTimeKind.Utc).ToFileTimeUtc();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "rec" + Guid.NewGuid().ToString("N"));
        public readonly Host Host;
        /// <summary>
        /// One RegRestore for each registration, in the order written; Dispose undoes them in that
        /// order.
        /// </summary>
        readonly RegRestore[] _saved;
        /// <summary>
        /// Type.Missing for Word's optional by-reference arguments.
        /// </summary>
        object _m = Type.Missing;

        /// <summary>With recording, the document names its recording, as one saved after choosing it.</summary>
        public RecJob(bool recording = true)
        {
            string servers = Path.Combine(Path.GetDirectoryName(typeof(Addin).Assembly.Location), "ComServers.dll");
            // Two classes get a Class and a CodeBase value; the third entry is a ProgID whose
            // CLSID default names the play control's class.
            _saved = new[]
            {
                Register(@"CLSID\{75B7127D-D31D-4B3D-9098-DA0826A4730C}\InprocServer32", "ComServers.Recorder", servers),
                Register(@"CLSID\{A0418111-CD85-4969-8385-297EC9EBB3A8}\InprocServer32", "ComServers.PlayCtrl", servers),
                Register(@"CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1\CLSID", "{A0418111-CD85-4969-8385-297EC9EBB3A8}", null),
            };
            Directory.CreateDirectory(Dir);
            string rec = Path.Combine(Dir, "rec.wav"), doc = Path.Combine(Dir, "minutes.txt");
            // Writes 6 s of an 8000 Hz sine as unsigned 8-bit PCM, with Start in its comment
            // metadata. WaitForExit ensures the file is complete before the document names it.
            Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -y -v error -f lavfi -i sine=duration=6:sample_rate=8000 -c:a pcm_u8 -metadata comment="
                + Start + "/60000000 " + rec) { UseShellExecute = false }).WaitForExit();
            // Without recording the #var line is left out, so the document names no recording.
            // Each control is written as [>name|file time|GUID+n].
            File.WriteAllText(doc, (recording ? "#var LMRS_MediaFile=" + rec + "\n" : "") + "Minutes [>Opening|" + (Start + 15000000) + "|"
                + Globals.InlineButtonGUID + "1]\nThe vote [>Vote|" + (Start + 40000000) + "|" + Globals.InlineButtonGUID + "2]");
            Host = new Host();
            object f = doc;
            Host.Word.Documents.Open(ref f, ref _m, ref _m, ref _m, ref _m, ref _m, ref _m, ref _m, ref _m, ref _m, ref _m, ref _m);
        }

        /// <summary>Writes the value (the key's default without a code base).</summary>
        static RegRestore Register(string key, string value, string codeBase)
        {
            // Without a code base the value goes into the key's default, whose name is the empty
            // string.
            string name = codeBase == null ? "" : "Class";
            // The RegRestore is made before anything is written, so it holds the values as they
            // were.
            var saved = new RegRestore(Registry.ClassesRoot, key, name, "CodeBase");
            using (var k = Registry.ClassesRoot.CreateSubKey(key))
            {
                k.SetValue(name, value);
                if (codeBase != null) k.SetValue("CodeBase", codeBase);
            }
            return saved;
        }

        public void Click(string id) { Host.Connect.OnButtonClick(new Ctl(id)); }

        /// <summary>Clicks on this thread, the one of the add-in's windows, while another thread answers the window it opens.</summary>
        public void Click(string id, Action answer) { App.ClickDriven(() => Click(id), answer); }

        /// <summary>
        /// One enabled state for each id, in the order given.
        /// </summary>
        public bool[] Enabled(params string[] ids) { return ids.Select(Host.Enabled).ToArray(); }
        public Word.InlineShape Shape(int i) { return Host.Word.ActiveDocument.InlineShapes.Item(i); }
        public CALRAFENPlayCtrl Control(int i) { return (CALRAFENPlayCtrl)Shape(i).OLEFormat.Object; }
        public string Text { get { return Host.Word.ActiveDocument.Content.Text; } }

        public void Dispose()
        {
            // The host is closed before the registry is put back and the folder is deleted.
            Host.Dispose();
            foreach (var s in _saved) s.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    [Collection("NorvaLia registry")]
    public class PelviVanRecTests
    {
        /// <summary>
        /// Type.Missing for DoVerb's by-reference argument.
        /// </summary>
        object _m = Type.Missing;

        [Fact]
        public void Record_StartPauseStop_ButtonsFollow()
        {
            using (var job = new RecJob(recording: false))
            {
                string rec = Path.Combine(job.Dir, "meeting.dcr");
                // Each Enabled array below follows this order: start, pause, stop, play.
                string[] ids = { ToolbarBase.BUTTON_RECSTART_ID, ToolbarBase.BUTTON_RECPAUSE_ID, ToolbarBase.BUTTON_RECSTOP_ID, ToolbarBase.BUTTON_PLAYSTART_ID };
                // A document without a recording asks for its file first.
                job.Click(ToolbarBase.BUTTON_RECSTART_ID, () => App.ChooseFile(rec));
                // While recording, start and play are off, and pause and stop are on.
                Assert.Equal(new[] { false, true, true, false }, job.Enabled(ids));
                job.Click(ToolbarBase.BUTTON_RECPAUSE_ID);
                Assert.Equal(new[] { true, false, true, false }, job.Enabled(ids));
                job.Click(ToolbarBase.BUTTON_RECSTART_ID);
                // Lets some audio reach the file before Stop, so its length is above zero.
                Thread.Sleep(300);
                job.Click(ToolbarBase.BUTTON_RECSTOP_ID);
                Assert.Equal(new[] { true, false, false, true }, job.Enabled(ids));
                Assert.True(new FileInfo(rec).Length > 0);
            }
        }

        [Fact]
        public void RecStart_WithTheNamingOptions_RecordsBesideTheDocument()
        {
            using (var job = new RecJob(recording: false))
            using (RegRestore.Settings(Options.GetSettingsRootRegKey(), OptionsValue.ovAccording, OptionsValue.ovAccordingFolder))
            {
                // With both naming options on, the recording is named after the document, so
                // minutes.txt gives minutes.dcr and no file dialog opens.
                Options.m_intOpts[OptionsValue.ovAccording] = Options.m_intOpts[OptionsValue.ovAccordingFolder] = 1;
                job.Click(ToolbarBase.BUTTON_RECSTART_ID);
                Assert.Equal("minutes.dcr", job.Host.Connect.GetSoundEditText(null));
                Assert.True(job.Host.Enabled(ToolbarBase.BUTTON_RECSTOP_ID));
            }
        }

        [Fact]
        public void ChooseRecording_ShowsItInTheEditBox()
        {
            using (var job = new RecJob(recording: false))
            {
                job.Click(ToolbarBase.BUTTON_FILENAME_ID, () => App.ChooseFile(Path.Combine(job.Dir, "rec.wav")));
                Assert.Equal("rec.wav", job.Host.Connect.GetSoundEditText(null));
                Assert.True(job.Host.Enabled(ToolbarBase.BUTTON_PLAYSTART_ID));
            }
        }

        [Fact]
        public void AddControl_InsertsTwoControlsSecondsApart()
        {
            using (var job = new RecJob())
            using (RegRestore.Settings(Options.GetSettingsRootRegKey(), OptionsValue.optInsTimeWithBM))
            {
                long before = DateTime.Now.ToFileTime();
                job.Click(ToolbarBase.BUTTON_ADDCONTROL_ID);
                // The two controls are taken 2 s apart; the option is switched on only for the
                // second one.
                Thread.Sleep(2000);
                Options.m_intOpts[OptionsValue.optInsTimeWithBM] = 1;
                job.Click(ToolbarBase.BUTTON_ADDCONTROL_ID);
                // Both went in at the cursor, at the document's start, before its two controls.
                CALRAFENPlayCtrl first = job.Control(1), second = job.Control(2);
                // The document already holds two controls, so the new ones are numbered 3 and 4.
                Assert.Equal(new[] { "Play 3", "Play 4" }, new[] { first.Name, second.Name });
                // 5000000 file-time units are 0.5 s after the click started.
                Assert.InRange((long)first.Time, before, before + 5000000);
                // 20000000 to 25000000 units is a gap of 2 to 2.5 s.
                Assert.InRange((long)(second.Time - first.Time), 20000000, 25000000);
                Assert.True(Globals.IsHCControl(job.Shape(2)));
                Assert.StartsWith("\u0001\u0001 " + DateTime.FromFileTime((long)second.Time).ToLongTimeString() + "Minutes", job.Text);
            }
        }

        [Fact]
        public void JumpNext_SelectsTheNextControl()
        {
            using (var job = new RecJob())
            {
                foreach (int i in new[] { 1, 2 })
                {
                    // Starting at the document's beginning, each click selects the next control,
                    // so the i-th click selects shape i.
                    job.Click(ToolbarBase.BUTTON_JUMPNEXT_ID);
                    Word.Range r = job.Shape(i).Range;
                    Assert.Equal(new[] { r.Start, r.End }, new[] { job.Host.Word.Selection.Start, job.Host.Word.Selection.End });
                }
            }
        }

        [Fact]
        public void ClickOnControl_PlaysFromItsTime()
        {
            using (var job = new RecJob())
            {
                // The second shape is the control at 4 s; its verb starts playback from there.
                job.Shape(2).OLEFormat.DoVerb(ref _m);
                Assert.True(job.Host.Enabled(ToolbarBase.BUTTON_PLAYSTOP_ID));
                // A stamp taken from the playback position is 4 s into the recording.
                job.Host.Connect.OnToggleButtonClick(new Ctl(ToolbarBase.BUTTON_PLAYBACKTIME_ID), true);
                job.Click(ToolbarBase.BUTTON_ADDCONTROL_ID);
                // 40000000 to 50000000 units is 4 to 5 s into the recording.
                Assert.InRange((long)job.Control(1).Time - RecJob.Start, 40000000, 50000000);
            }
        }

        [Fact]
        public void Play_ToTheEndOfTheRecording_ButtonsFollowWithoutAClick()
        {
            using (var job = new RecJob())
            {
                string[] ids = { ToolbarBase.BUTTON_PLAYSTART_ID, ToolbarBase.BUTTON_PLAYSTOP_ID };
                job.Click(ToolbarBase.BUTTON_PLAYSTART_ID);
                Assert.Equal(new[] { false, true }, job.Enabled(ids));
                // Messages are pumped until stop turns off when the 6 s recording ends; the last
                // states read are returned.
                Assert.Equal(new[] { true, false }, App.Wait(() => { Application.DoEvents(); return job.Enabled(ids); }, e => !e[1]));
            }
        }

        [Fact]
        public void PrintTime_ClockTimeInModeA_OffsetInTheRecordingInModeO()
        {
            using (var job = new RecJob())
            using (RegRestore.Settings(Options.GetSettingsRootRegKey(), OptionsValue.optBmOffsSec))
            using (RegRestore.Settings(Registry.CurrentUser, OptionsValue.PrintTimeType))
            {
                var combo = new Ctl(ToolbarBase.COMBO_PRINT_TIME_ID);
                // The bookmark offset takes the clock back to 4 s into the recording, early in a second.
                App.Wait(() => DateTime.UtcNow.Millisecond, ms => ms < 200);
                // If now is Start + 100.1 s, the division gives 100 and the offset is 96, so the
                // clock minus the offset lands 4 s into the recording.
                Options.m_intOpts[OptionsValue.optBmOffsSec] = (int)((DateTime.UtcNow.ToFileTimeUtc() - RecJob.Start) / 10000000) - 4;
                job.Host.Connect.OnChangePrintCombox(combo, "O", 1);
                job.Click(ToolbarBase.BUTTON_PRINT_TIME_ID);
                job.Host.Word.Selection.TypeText(" ");
                job.Host.Connect.OnChangePrintCombox(combo, "A", 0);
                job.Click(ToolbarBase.BUTTON_PRINT_TIME_ID);
                // Mode O printed the offset "00:00:04" first, the space followed, and mode A then
                // printed the clock time 4 s after Start.
                Assert.StartsWith("00:00:04 " + DateTime.FromFileTime(RecJob.Start + 40000000).ToLongTimeString() + "Minutes", job.Text);
            }
        }

        [Fact]
        public void SaveClearDoc_SavesACopyWithoutControls()
        {
            using (var job = new RecJob())
            {
                string copy = Path.Combine(job.Dir, "clear.txt");
                job.Click(ToolbarBase.BUTTON_SAVECLEARDOC_ID, () => App.ChooseFile(copy));
                // Each control is dropped from the copy and its line keeps the space before it.
                Assert.EndsWith("\nMinutes \nThe vote \n", File.ReadAllText(copy));
                // The open document keeps both controls and its own name.
                Assert.Equal(2, job.Host.Word.ActiveDocument.InlineShapes.Count);
                Assert.Equal("minutes.txt", job.Host.Word.ActiveDocument.Name);
            }
        }

        [Fact]
        public void About_StartsTheConfiguratorWithAbout()
        {
            string dir = Path.Combine(Path.GetTempPath(), "inst" + Guid.NewGuid().ToString("N")), exe = Path.Combine(dir, "Configurator.exe"), args = Path.Combine(dir, "args");
            Directory.CreateDirectory(dir);
            // The Configurator in the install folder: here a script noting how it was started.
            File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" > " + args + ".tmp && mv " + args + ".tmp " + args + "\n");
            Process.Start("chmod", "+x " + exe).WaitForExit();
            using (new RegRestore(Registry.LocalMachine, Options.RegistryKeySoft, Options.RegistryPathVal))
            using (var host = new Host())
            {
                // The install path value points the add-in at this folder; the RegRestore above
                // puts the old value back.
                Registry.LocalMachine.CreateSubKey(Options.RegistryKeySoft).SetValue(Options.RegistryPathVal, dir);
                host.Connect.OnButtonClick(new Ctl(ToolbarBase.BUTTON_ABOUT_ID));
                // Waits until the script has run and returns the arguments it was given.
                Assert.Equal("/about\n", App.Wait(() => File.Exists(args) ? File.ReadAllText(args) : null, s => s != null));
            }
            Directory.Delete(dir, true);
        }
    }
}
