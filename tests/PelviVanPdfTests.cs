/*
 * Drives the add-in's PDF export from the ribbon click through to the finished file, then reads
 * that file back to check it. PdfExportJob wraps an HtmlExportJob and saves the export settings
 * and both Acrobat class registrations before replacing them. Export clicks the ribbon button on
 * its own STA thread while the test thread fills in the save dialog and reads the final message.
 * The readers below it open out.PDF through pdftotext or iTextSharp. Dispose puts back the font
 * variable, then the job, then each queued registry value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using iTextSharp.text.pdf;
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
    /// The HTML job's document (controls 1.5 s and 4 s into the recording) exported to PDF through the
    /// ribbon, with Acrobat's stand-in registered unless told otherwise.
    /// </summary>
    sealed class PdfExportJob : IDisposable
    {
        public readonly HtmlExportJob Job;
        public string Pdf { get { return Path.Combine(Job.Dir, "out.PDF"); } }
        /// <summary>
        /// Undo actions queued by the constructor; Dispose runs them in the order they were added.
        /// </summary>
        readonly List<Action> _restore = new List<Action>();
        /// <summary>
        /// Captured before the constructor overrides the variable, so Dispose can write back the
        /// value as found, including its absence.
        /// </summary>
        readonly string _fonts = Environment.GetEnvironmentVariable("NORVALIA_FONTS");

        /// <summary>Not installed, Acrobat's classes have no key at all; what was there is put back on Dispose.</summary>
        public PdfExportJob(int seconds = 6, bool acrobat = true)
        {
            Job = new HtmlExportJob(seconds: seconds);
            // Each RegRestore is queued only by its Dispose, so the settings as found are written
            // back when the job ends.
            _restore.Add(RegRestore.Settings(Options.GetSettingsRootRegKey(), OptionsValue.ovPDFExportType).Dispose);
            _restore.Add(RegRestore.Settings(Registry.CurrentUser, OptionsValue.PDF_WMV_Location, OptionsValue.PDF_WMV_Locations).Dispose);
            string server = Path.Combine(Path.GetDirectoryName(typeof(Addin).Assembly.Location), "AcrobatServer.dll");
            // Each entry is "CLSID|class suffix"; splitting on '|' gives the key in c[0] and the
            // name appended to "AcrobatServer." in c[1].
            foreach (var c in new[] { "{85DE1C45-2C66-101B-B02E-04021C009402}|AcroApp", "{72498821-3203-101B-B02E-04021C009402}|AcroAVDoc" }.Select(c => c.Split('|')))
            {
                string key = @"CLSID\" + c[0], inproc = @"HKEY_CLASSES_ROOT\" + key + @"\InprocServer32";
                // Registry.GetValue returns null when the key or value is missing; these are the
                // values to put back later.
                object cls = Registry.GetValue(inproc, "Class", null), codeBase = Registry.GetValue(inproc, "CodeBase", null);
                // The closure holds the values read above; when Class was absent, Register only
                // deletes the key, leaving it as it was found.
                _restore.Add(() => Register(key, cls, codeBase));
                // With acrobat false the class is null, so Register removes the key and writes
                // nothing, and the CLSID is left unregistered.
                Register(key, acrobat ? "AcrobatServer." + c[1] : null, server);
            }
            Environment.SetEnvironmentVariable("NORVALIA_FONTS", "/usr/share/fonts/truetype/dejavu");
        }

        static void Register(string key, object cls, object codeBase)
        {
            // Passing false means a missing key is no error, and clearing first drops any values
            // left from before.
            Registry.ClassesRoot.DeleteSubKeyTree(key, false);
            if (cls == null) return;
            Registry.SetValue(@"HKEY_CLASSES_ROOT\" + key + @"\InprocServer32", "Class", cls);
            Registry.SetValue(@"HKEY_CLASSES_ROOT\" + key + @"\InprocServer32", "CodeBase", codeBase);
        }

        /// <summary>Exports by the method (0 internal, 1 Acrobat, 2 Word), the video embedded or linked at location; returns the last message.</summary>
        public string Export(int method, string location = null, Action<Form> whileRunning = null)
        {
            // The export reads its method from this option when the button is clicked.
            Options.m_intOpts[OptionsValue.ovPDFExportType] = method;
            // The click runs the modal save dialog and the progress form, so it goes on its own
            // STA thread while this thread drives those windows.
            var t = new Thread(() =>
            {
                // Mono posts the progress form's BackgroundWorker events to the thread of one control
                // made once per process: make it this click's thread, which runs the form.
                var c = new Control();
                c.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, c);
                Job.Host.Connect.OnButtonClick(new Ctl(ToolbarBase.BUTTON_EXPORTPDF_ID));
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            try
            {
                // Waits for the save dialog that the click thread opens.
                var dlg = (SaveFileDialogForPDF)App.OpenForm(f => f is SaveFileDialogForPDF);
                App.Do(dlg, () =>
                {
                    dlg.FileName = Pdf;
                    // The first radio button is chosen for an embedded video (no location) and the
                    // second for a linked one.
                    dlg.Controls.OfType<RadioButton>().ElementAt(location == null ? 0 : 1).Checked = true;
                    dlg.WmvLocation = location ?? "";
                    ((Button)dlg.AcceptButton).PerformClick();
                });
                // The callback gets the progress form while the conversion is still running.
                if (whileRunning != null) whileRunning(App.OpenForm(f => f is ProgressPdfForm));
                // Answers the closing message box with OK and returns its text as the export's
                // result.
                return App.Answer(DialogResult.OK);
            }
            finally
            {
                // A failed test leaves no window open to block the next ones.
                for (int i = 0; i < 40 && !t.Join(500); i++)
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.BeginInvoke((Action)f.Close);
            }
        }

        /// <summary>Opens a document of the lines with the job's recording in Word, where it becomes the active one.</summary>
        public void Open(params string[] lines)
        {
            string doc = Path.Combine(Job.Dir, "other.txt");
            // The first line names the job's rec.wav, URI-escaped, as the document's recording;
            // the given lines follow it.
            File.WriteAllLines(doc, new[] { "#var LMRS_MediaFile=" + Uri.EscapeDataString(Path.Combine(Job.Dir, "rec.wav")) }.Concat(lines));
            object f = doc, m = Type.Missing;
            // Type.Missing fills each optional argument of Documents.Open, which Word's interop
            // takes by reference.
            Job.Host.Word.Documents.Open(ref f, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m);
        }

        /// <summary>
        /// The trailing "-" makes pdftotext write the text to standard output, which Run returns.
        /// </summary>
        public string Text { get { return HtmlExportJob.Run("pdftotext", Pdf + " -"); } }

        /// <summary>
        /// Code page 28591 maps each byte to the char of the same value, so literal PDF strings
        /// such as "(movie.wma)" can be searched for as text.
        /// </summary>
        public string Raw { get { return Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(Pdf)); } }

        /// <summary>Play buttons (widgets) with their page and the start time their script plays from, in page order.</summary>
        public List<Tuple<int, iTextSharp.text.Rectangle, string>> Buttons()
        {
            var reader = new PdfReader(Pdf);
            var list = new List<Tuple<int, iTextSharp.text.Rectangle, string>>();
            // Pages are numbered from 1; a page without an Annots array is read as an empty one.
            for (int p = 1; p <= reader.NumberOfPages; p++)
                foreach (var a in (reader.GetPageN(p).GetAsArray(PdfName.Annots) ?? new PdfArray()).ArrayList.Select(o => (PdfDictionary)PdfReader.GetPdfObject(o)))
                    if (PdfName.Widget.Equals(a.GetAsName(PdfName.Subtype)))
                        list.Add(Tuple.Create(p, PdfReader.GetNormalizedRectangle(a.GetAsArray(PdfName.Rect)), Regex.Match(Script(a), @"time: [\d.]+").Value));
            reader.Close();
            return list;
        }

        /// <summary>Right end and middle height (from the page's foot) of the word as pdftotext finds it.</summary>
        public float[] WordEnd(string word)
        {
            // The first height found is the page's own, and the greedy (?s:.*) moves the match to
            // the word's last occurrence. With page height 842, yMin 100 and yMax 110, the result
            // is xMax and 842 - 105 = 737, turning pdftotext's top-down y into PDF's bottom-up y.
            Match m = Regex.Match(HtmlExportJob.Run("pdftotext", "-bbox " + Pdf + " -"), "height=\"([\\d.]+)\"(?s:.*)yMin=\"([\\d.]+)\" xMax=\"([\\d.]+)\" yMax=\"([\\d.]+)\">" + word + "<");
            Func<int, float> g = i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
            return new[] { g(3), g(1) - (g(2) + g(4)) / 2 };
        }

        /// <summary>Outline titles, each with the start time and page its script plays from.</summary>
        public string[] Outline()
        {
            var reader = new PdfReader(Pdf);
            var list = new List<string>();
            // Walks only the top level of the outline, from First along each Next link.
            for (var o = reader.Catalog.GetAsDict(PdfName.Outlines).GetAsDict(PdfName.First); o != null; o = o.GetAsDict(PdfName.Next))
            {
                string js = Script(o);
                // The page part matches only when the script begins with it; Trim removes the
                // space left over when it is empty.
                list.Add(string.Join(" ", o.GetAsString(PdfName.Title).ToUnicodeString(), Regex.Match(js, @"time: [\d.]+").Value, Regex.Match(js, @"^this.pageNum=\d+").Value).Trim());
            }
            reader.Close();
            return list.ToArray();
        }

        static string Script(PdfDictionary item)
        {
            // The script sits under the item's A action as either a stream, decoded as UTF-8, or a
            // PDF string.
            var script = PdfReader.GetPdfObject(item.GetAsDict(PdfName.A).Get(PdfName.Js));
            return script is PrStream ? Encoding.UTF8.GetString(PdfReader.GetStreamBytes((PrStream)script)) : ((PdfString)script).ToUnicodeString();
        }

        public void Dispose()
        {
            // Environment variables come back first, then the job is disposed, and the registry is
            // restored last.
            Environment.SetEnvironmentVariable("NORVALIA_FONTS", _fonts);
            Job.Dispose();
            _restore.ForEach(r => r());
        }
    }

    /// <summary>
    /// Tests that share this collection name run one at a time, so they never change the same
    /// registry keys at once.
    /// </summary>
    [Collection("NorvaLia registry")]
    public class PelviVanPdfTests
    {
        /// <summary>
        /// The three export methods: 0 internal, 1 Acrobat, 2 Word.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void ExportPdf_EachMethodGivesTextPlayButtonsOutlineAndEmbeddedMedia(int method)
        {
            using (var job = new PdfExportJob())
            {
                Assert.Equal("Export to PDF is complete.", job.Export(method));
                Assert.Contains("The vote", job.Text);
                var buttons = job.Buttons();
                // One widget for each control, in page order, playing from 1.5 s and 4 s.
                Assert.Equal(new[] { "time: 1.5", "time: 4" }, buttons.Select(b => b.Item3));
                // Each button stands where its control stood: on the line of the word before it, just after it.
                foreach (var b in buttons.Zip(new[] { "Minutes", "vote" }, (b, w) => new { b.Item2, End = job.WordEnd(w) }))
                {
                    // Each button's left edge lies 0 to 8 points right of the word's end, and the
                    // word's middle height lies within the button's height.
                    Assert.InRange(b.Item2.Left - b.End[0], 0, 8);
                    Assert.InRange(b.End[1], b.Item2.Bottom, b.Item2.Top);
                }
                // Only the internal method puts a page jump on the start-of-recording entry.
                string page = method == 0 ? " this.pageNum=0" : "";
                Assert.Equal(new[] { "Start of recording time: 0" + page, "Opening time: 1.5 this.pageNum=0", "Vote time: 4 this.pageNum=0" }, job.Outline());
                Assert.Contains("(movie.wma)", job.Raw);
                // No media file named out* is left beside the embedded PDF.
                Assert.Equal(new[] { "out.PDF" }, Directory.GetFiles(job.Job.Dir, "out*").Select(Path.GetFileName));
            }
        }

        [Fact]
        public void ExportPdf_NotEmbedded_LinksTheMediaAndKeepsItBesideThePdf()
        {
            using (var job = new PdfExportJob())
            {
                // A location selects the linked radio button, so method 2 links the video rather
                // than embedding it.
                Assert.Equal("Export to PDF is complete.", job.Export(2, "http://media.example/out.WMV"));
                Assert.Contains("(http://media.example/out.WMV)", job.Raw);
                Assert.DoesNotContain("/EmbeddedFile", job.Raw);
                // The linked media is written beside the PDF under the same base name: out.PDF
                // gives out.WMV.
                Assert.True(File.Exists(Path.ChangeExtension(job.Pdf, "WMV")));
                // The location used becomes the first entry in the saved list of locations.
                Assert.Equal("http://media.example/out.WMV", Options.m_stringsOpts[OptionsValue.PDF_WMV_Locations][0]);
            }
        }

        [Fact]
        public void ExportPdf_AcrobatNotInstalled_SaysSoAndLeavesNoFiles()
        {
            using (var job = new PdfExportJob(acrobat: false))
            {
                Assert.Equal("Error exporting to PDF: " + PelviVan.Properties.Resources.PdfErrAcrobatNoInst, job.Export(1));
                // The failed export leaves no out* file in the job's folder.
                Assert.Empty(Directory.GetFiles(job.Job.Dir, "out*"));
            }
        }

        [Fact]
        public void ExportPdf_ControlsOnTwoPages_GetTheirButtonsAndOutlineOnTheirPages()
        {
            using (var job = new PdfExportJob())
            {
                long start = new DateTime(2026, 1, 5, 9, 0, 0, DateTimeKind.Utc).ToFileTimeUtc();
                // File-time units are 100 ns, so the offsets 15000000 and 40000000 are 1.5 s and 4
                // s. The 50 "Text" lines between the controls push the second one onto page two.
                job.Open(new[] { "Page one [>A|" + (start + 15000000) + "|" + Globals.InlineButtonGUID + "1]" }.Concat(Enumerable.Repeat("Text", 50))
                    .Concat(new[] { "Page two [>B|" + (start + 40000000) + "|" + Globals.InlineButtonGUID + "2]" }).ToArray());
                Assert.Equal("Export to PDF is complete.", job.Export(2));
                Assert.Equal(new[] { 1, 2 }, job.Buttons().Select(b => b.Item1));
                // Buttons gives 1-based page numbers, while the outline scripts set this.pageNum
                // from 0.
                Assert.Equal(new[] { "Start of recording time: 0", "A time: 1.5 this.pageNum=0", "B time: 4 this.pageNum=1" }, job.Outline());
            }
        }

        [Fact]
        public void ExportPdf_DocumentWithoutControls_HasOnlyTheStartOfRecording()
        {
            using (var job = new PdfExportJob())
            {
                // The document has one line of text and no play controls.
                job.Open("No controls here.");
                Assert.Equal("Export to PDF is complete.", job.Export(2));
                Assert.Contains("No controls here.", job.Text);
                Assert.Empty(job.Buttons());
                Assert.Equal(new[] { "Start of recording time: 0" }, job.Outline());
            }
        }

        /// <summary>
        /// The PDF job's last step on a PDF as Acrobat may write it: one play control's picture (a form
        /// painted at 100, 700) flipped with the page, or inside an optional-content layer.
        /// Each play button must cover its picture (left, bottom).
        /// </summary>
        [Theory]
        [InlineData("flipped", 100, 126)]
        [InlineData("layer", 100, 700)]
        public void PostProcessPdf_OtherPageForms_PutEachButtonOverItsControl(string kind, float left, float bottom)
        {
            // A fresh folder for each run; it is deleted in finally, even when the test fails.
            string dir = Path.Combine(Path.GetTempPath(), "pdf" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string input = Path.Combine(dir, "in.PDF"), output = Path.Combine(dir, "out.PDF"), media = Path.Combine(dir, "out.WMV");
                // The media file holds only 100 zero bytes.
                File.WriteAllBytes(media, new byte[100]);
                var document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
                using (var stream = new FileStream(input, FileMode.Create))
                {
                    PdfWriter writer = PdfWriter.GetInstance(document, stream);
                    // Tagging gives the document a structure tree for the Figure element below.
                    writer.SetTagged();
                    document.Open();
                    PdfContentByte cb = writer.DirectContent;
                    PdfTemplate picture = cb.CreateTemplate(16, 16);
                    picture.Rectangle(0, 0, 16, 16);
                    picture.Fill();
                    // The flip maps y to 842 - y on the A4 page, so the picture drawn from 700 to
                    // 716 ends up between 126 and 142.
                    if (kind == "flipped") cb.ConcatCtm(1, 0, 0, -1, 0, 842);
                    if (kind == "layer") cb.BeginLayer(new PdfLayer("Notes", writer));
                    var figure = new PdfStructureElement(new PdfStructureElement(writer.StructureTreeRoot, PdfName.Document), new PdfName("Figure"));
                    // The Alt text ends in 0, the key of the single entry in shapes, which pairs
                    // the figure with its button data.
                    figure.Put(PdfName.Alt, new PdfString(Globals.InlineButtonGUID + "0"));
                    cb.BeginMarkedContentSequence(figure);
                    cb.AddTemplate(picture, 100, 700);
                    cb.EndMarkedContentSequence();
                    if (kind == "layer") cb.EndLayer();
                    document.Close();
                }
                var shapes = new Dictionary<int, PdfButtonInfo> { { 0, new PdfButtonInfo { seconds = 1.5, name = "Opening" } } };
                new PdfContentUpdater().Process(input, output, media, true, false, shapes, null, new StringBuilder());

                var reader = new PdfReader(output);
                var rects = (reader.GetPageN(1).GetAsArray(PdfName.Annots) ?? new PdfArray()).ArrayList.Select(o => (PdfDictionary)PdfReader.GetPdfObject(o))
                    .Where(a => PdfName.Widget.Equals(a.GetAsName(PdfName.Subtype))).Select(a => PdfReader.GetNormalizedRectangle(a.GetAsArray(PdfName.Rect)))
                    .Select(r => r.Left + " " + r.Bottom + " " + r.Right + " " + r.Top).ToArray();
                reader.Close();
                // For the flipped case this expects the single string "100 126 116 142".
                Assert.Equal(new[] { left + " " + bottom + " " + (left + 16) + " " + (bottom + 16) }, rects);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ExportPdf_CancelDuringConversion_RemovesTheOutput()
        {
            // The job's recording runs 7200 s, so the export is still converting when Cancel is
            // pressed.
            using (var job = new PdfExportJob(seconds: 7200))
            {
                string text = job.Export(2, null, progress =>
                {
                    // The cancel button is searched for by name through all of the form's nested
                    // controls.
                    App.Click((Button)progress.Controls.Find("buttonCancel", true).Single());
                    Assert.Equal("Are you sure you want to cancel?", App.Answer(DialogResult.Yes));
                    // The answered box may linger, hidden, beside the next one.
                    App.Wait(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm" && !f.Visible), hidden => !hidden);
                });
                // The cancelled export reports this message and leaves no out* file.
                Assert.Equal("Export to PDF was cancelled.", text);
                Assert.Empty(Directory.GetFiles(job.Job.Dir, "out*"));
            }
        }
    }
}
