/*
 * Writes small RTF documents to a per-test temporary folder, converts them with Rtf2Pdf.CreatePDF
 * and reads the result back with iTextSharp's PdfReader. The tests check text, fonts, tables,
 * pictures, play buttons, media annotations, outlines and scripts. Convert wires the converter's
 * Progress and ButtonTime events to log progress and hand out button offsets in order, and the
 * static helpers pull page content, annotations of one subtype, top-level outline items and
 * JavaScript out of the file. xUnit makes a new instance for each test, so the constructor's
 * folder, media files and font variable are set up per test and undone by Dispose. The last tests
 * reach the internal Docket parser through reflection.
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
using iTextSharp.text.pdf;
using NorvaLia;
using Xunit;

namespace NorvaLiaTests
{
    public class Rtf2PdfTests : IDisposable
    {
        /// <summary>
        /// Shared RTF header: two fonts, one red colour selected as cf1, and page and margin sizes
        /// in twips. The tests below expect f1 to be found in the fonts folder and f0 to fall back
        /// to Helvetica.
        /// </summary>
        const string Head = @"{\rtf1\ansi\ansicpg1252{\fonttbl{\f0 Times New Roman;}{\f1 DejaVu Sans;}}{\colortbl ;\red255\green0\blue0;}"
            + @"\paperw11906\paperh16838\margl1134\margr1134\margt1134\margb1134 ";
        /// <summary>
        /// Embedded control object whose objclass names the play control. Each one in the RTF
        /// becomes a button widget and raises ButtonTime once.
        /// </summary>
        const string PlayCtrl = @"{\object\objocx\objw400\objh400{\*\objclass CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1}{\*\objdata 0105000002000000d0cf11e0a1b11ae1}}";
        /// <summary>
        /// A small PNG picture given as pngblip hex, 4 by 2 in picw and pich.
        /// </summary>
        const string Png = @"{\pict\pngblip\picw4\pich2 89504e470d0a1a0a0000000d4948445200000004000000020802000000f0caea340000000f4944415478da636060f88f849038005fba07f9f0ab52a50000000049454e44ae426082}";

        /// <summary>
        /// Unique per test instance, so tests never share output files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "rtf2pdf-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The value the process had before the test, restored in Dispose even when it was null.
        /// </summary>
        readonly string _fonts = Environment.GetEnvironmentVariable("NORVALIA_FONTS");
        readonly List<string> _progress = new List<string>();

        public Rtf2PdfTests()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllBytes(Path.Combine(_dir, "movie.wmv"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(_dir, "doc.WMV"), new byte[] { 1, 2, 3 });
            // When the variable is unset, a DejaVu folder is used so the font tests can find
            // DejaVu Sans.
            if (_fonts == null)
                Environment.SetEnvironmentVariable("NORVALIA_FONTS", "/usr/share/fonts/truetype/dejavu");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("NORVALIA_FONTS", _fonts);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Always writes doc.rtf and reads doc.pdf in the test folder, with movie.wmv as the media
        /// file. The video and embedded arguments go to CreatePDF unchanged.
        /// </summary>
        PdfReader Convert(string rtf, bool embedded = true, bool video = false, params int[] offsets)
        {
            string rtfFile = Path.Combine(_dir, "doc.rtf"), pdfFile = Path.Combine(_dir, "doc.pdf");
            File.WriteAllText(rtfFile, rtf);
            var converter = new Rtf2Pdf(new StringBuilder());
            // Index into offsets, advanced on each ButtonTime call. Offsets -1, 0 and 1 go to the
            // first three buttons in turn. A button beyond the list throws
            // IndexOutOfRangeException, so calls with play controls must pass enough offsets.
            int n = 0;
            // Each Progress event is logged as state:percent and answers true.
            converter.Progress += (state, percent) => { _progress.Add(state + ":" + percent); return true; };
            // Every button gets the time 12.5, whatever its name or file time.
            converter.ButtonTime += (string name, ulong fileTime, out int offset) => { offset = offsets[n++]; return 12.5; };
            converter.CreatePDF(rtfFile, Path.Combine(_dir, "movie.wmv"), video, pdfFile, embedded);
            return new PdfReader(pdfFile);
        }

        /// <summary>
        /// Code page 28591 maps each byte to one char, so operators and literal strings come back
        /// byte for byte.
        /// </summary>
        static string Content(PdfReader r, int page) => Encoding.GetEncoding(28591).GetString(r.GetPageContent(page));

        /// <summary>
        /// Resolves each indirect annotation reference and keeps those of the given subtype. A page
        /// with no Annots array makes this throw.
        /// </summary>
        static List<PdfDictionary> Annots(PdfReader r, int page, PdfName subtype) =>
            r.GetPageN(page).GetAsArray(PdfName.Annots).ArrayList.Select(o => (PdfDictionary)PdfReader.GetPdfObject(o))
                .Where(a => subtype.Equals(a.GetAsName(PdfName.Subtype))).ToList();

        static List<PdfDictionary> Outline(PdfReader r)
        {
            var list = new List<PdfDictionary>();
            // Follows First and then the Next links, so only the top-level outline items are
            // listed, in order.
            for (var o = r.Catalog.GetAsDict(PdfName.Outlines).GetAsDict(PdfName.First); o != null; o = o.GetAsDict(PdfName.Next))
                list.Add(o);
            return list;
        }

        static string Js(PdfDictionary withAction)
        {
            // The action's JS entry may be a stream or a string; both are turned into text.
            var js = PdfReader.GetPdfObject(withAction.GetAsDict(PdfName.A).Get(PdfName.Js));
            return js is PrStream s ? Encoding.UTF8.GetString(PdfReader.GetStreamBytes(s)) : ((PdfString)js).ToUnicodeString();
        }

        // x of the last Td before the line that starts with text
        static float LineX(string content, string text) => float.Parse(Regex.Match(content,
            @"(-?[\d.]+) -?[\d.]+ Td\n(?:(?![^\n]*Td)[^(\n]*\n)*\(" + Regex.Escape(text) + @"\)Tj").Groups[1].Value, CultureInfo.InvariantCulture);

        [Fact]
        public void ConvertsStyledTextTablePictureAndPlayControl()
        {
            // \page forces the second page, and the trailing 0 is the offset for the single play
            // control.
            var r = Convert(Head + @"\pard\qc\b Minutes\b0\par\pard Opening {\i remarks}\par"
                + @"\trowd\cellx3000\cellx6000\pard\intbl Name\cell Value\cell\row\pard " + Png + @"\par Vote " + PlayCtrl + @"\par\page\pard Closing\par}", true, false, 0);

            Assert.Equal(2, r.NumberOfPages);
            string page1 = Content(r, 1);
            foreach (string text in new[] { "(Minutes)Tj", "(Opening )Tj", "(remarks)Tj", "(Name)Tj", "(Value)Tj", "(Vote )Tj" })
                Assert.Contains(text, page1);
            Assert.Contains("(Closing)Tj", Content(r, 2));
            Assert.Equal(2, r.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject).Size); // picture, play button

            // Exactly one widget, the play button. Its script carries the 12.5 returned by
            // ButtonTime.
            var button = Annots(r, 1, PdfName.Widget).Single();
            Assert.Contains("time: 12.5", Js(button));
            var outline = Outline(r);
            // One fixed first item, then one item with an empty title per play button. That item's
            // script first jumps to page index 0.
            Assert.Equal(new[] { "Start of recording", "" }, outline.Select(o => o.GetAsString(PdfName.Title).ToUnicodeString()));
            Assert.StartsWith("this.pageNum=0;\n", Js(outline[1]));
            var screen = Annots(r, 2, PdfName.Screen).Single();
            Assert.Equal("myScreen", screen.GetAsString(PdfName.T).ToUnicodeString());
            Assert.Equal(6, screen.GetAsNumber(PdfName.F).IntValue); // hidden, printed

            // Progress starts at state 0, reaches 100 in state 1 and ends on state 2 at 0.
            Assert.Equal("0:0", _progress.First());
            Assert.Contains("1:100", _progress);
            Assert.Equal("2:0", _progress.Last());
        }

        [Fact]
        public void CallersCultureIsKeptWhileTheScriptUsesEnUs()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under fr-FR, 12.5 would format as "12,5", so the script text shows whether the
            // converter formats with en-US.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var r = Convert(Head + @"\pard Vote " + PlayCtrl + @"\par}", true, false, 0);

                Assert.Contains("time: 12.5", Js(Annots(r, 1, PdfName.Widget).Single()));
                // The converter must hand back the caller's culture once it has finished.
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PictureKeepsItsPlaceAfterTheTableAndTextBeforeIt()
        {
            string picture = Png.Replace(@"\picw4", @"\picscalex2500\picscaley5000\picw4"); // 100 x 100 pt
            Convert(Head + @"\trowd\cellx3000\pard\intbl A\cell\row\pard " + picture + " Before " + picture + @" After\par}");
            // Word boxes are keyed by their text, each mapped to its top yMin. ToDictionary throws
            // if a word appears twice, so the words in this document are distinct.
            var top = Regex.Matches(PelviVanTests.HtmlExportJob.Run("pdftotext", "-bbox " + Path.Combine(_dir, "doc.pdf") + " -"),
                    @"yMin=""([\d.]+)"".*>(\w+)</word>").Cast<Match>()
                .ToDictionary(m => m.Groups[2].Value, m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));

            // 1134 / 20.5714 is about 55.1, so the table's first word must start within about 105
            // of the top.
            Assert.True(top["A"] < 1134 / 20.5714f + 50, "the table comes first");
            // Each gap over 100 leaves room for one of the pictures between the two words.
            Assert.True(top["Before"] - top["A"] > 100, "a picture between the table and the text after it");
            Assert.True(top["After"] - top["Before"] > 100, "a picture between the text before and after it");
        }

        [Fact]
        public void ParagraphAlignment()
        {
            // Forty repeats make the justified paragraph wrap, so at least one line gets word
            // spacing.
            string words = string.Concat(Enumerable.Repeat("justified words ", 40));
            string c = Content(Convert(Head + @"\pard\ql Left\par\pard\qc Centre\par\pard\qr Right\par\pard\qj " + words + @"\par}"), 1);
            var helvetica = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false);
            // (11906 - 2 * 1134) / 20.5714 is about 468.5, the text width between the margins.
            float width = (11906 - 2 * 1134) / 20.5714f;

            Assert.Equal(0, LineX(c, "Left"));
            // Helvetica at 12 is the expected default. Centre must sit at (468.5 minus its width)
            // / 2 and Right at 468.5 minus its width, each within 0.1.
            Assert.Equal((width - helvetica.GetWidthPoint("Centre", 12)) / 2, LineX(c, "Centre"), 0.1);
            Assert.Equal(width - helvetica.GetWidthPoint("Right", 12), LineX(c, "Right"), 0.1);
            // Some Tw operator must set a non-zero word spacing, such as 0.5 or 2.3; a spacing of
            // 0 alone does not match.
            Assert.Matches(@"\n0\.\d*[1-9]\d* Tw|\n[1-9][\d.]* Tw", c);
        }

        [Fact]
        public void FontsFromTheFontsFolderElseHelvetica()
        {
            // fs36 is in half-points, hence the 18 Tf checked below. f0 with italic has no file in
            // the fonts folder.
            var r = Convert(Head + @"\pard\f1\fs36\b Title\b0\par\pard\f0\fs24\i\cf1 Body\par}");
            var fonts = r.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Font);
            var names = fonts.Keys.Select(k => fonts.GetAsDict(k).GetAsName(PdfName.Basefont).ToString()).ToList();

            // An embedded subset name is six capital letters and a plus sign before the font name.
            Assert.Contains(names, n => Regex.IsMatch(n, @"^/[A-Z]{6}\+DejaVuSans-Bold$")); // embedded subset
            Assert.Contains("/Helvetica-Oblique", names);
            string c = Content(r, 1);
            Assert.Contains(" 18 Tf", c);
            // cf1 selects the red colour-table entry, which is set as fill 1 0 0 just before Body
            // is shown.
            Assert.Matches(@"1 0 0 rg\n\(Body\)Tj", c);
        }

        [Fact]
        public void FontCharsetGivesItsCodePage()
        {
            // fcharset204 on f0 selects the code page used to read the escaped bytes, and
            // pdftotext must then return the expected Unicode text.
            Convert(@"{\rtf1\ansi\ansicpg1252{\fonttbl{\f0\fcharset204 DejaVu Sans;}}\pard\f0 \'cf\'f0\'e8\'e2\'e5\'f2\par}");
            Assert.Contains("\u041f\u0440\u0438\u0432\u0435\u0442", PelviVanTests.HtmlExportJob.Run("pdftotext", Path.Combine(_dir, "doc.pdf") + " -"));
        }

        [Fact]
        public void TableRowsKeepCellWidthsAndAnEmptyRowPasses()
        {
            // The first row has cells ending at 2000 and 6000 twips, so they are 2000 and 4000
            // wide. The second row has one cell boundary and no cell text.
            string c = Content(Convert(Head + @"\trowd\cellx2000\cellx6000\pard\intbl A\cell B\cell\row\trowd\cellx2000\lastrow\row\pard After\par}"), 1);
            // Captures the width operand of each re rectangle.
            var widths = Regex.Matches(c, @"[\d.]+ [\d.]+ ([\d.]+) [\d.]+ re").Cast<Match>()
                .Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToList();

            // Three rectangles: the second is twice the first, as 4000 is to 2000, and the third
            // is as wide as both together.
            Assert.Equal(3, widths.Count);
            Assert.Equal(2 * widths[0], widths[1], 1);
            Assert.Equal(widths[0] + widths[1], widths[2], 1);
            Assert.True(c.IndexOf("(A)Tj") < c.IndexOf("(B)Tj") && c.Contains("(After)Tj"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MediaEmbeddedOrLinked(bool embedded)
        {
            // The embedded case runs with video false and the linked case with video true, so each
            // case also covers one media kind.
            var screen = Annots(Convert(Head + @"\pard Text\par}", embedded, !embedded), 1, PdfName.Screen).Single();
            var clip = screen.GetAsDict(PdfName.A).GetAsDict(PdfName.R).GetAsDict(PdfName.C);
            var spec = clip.GetAsDict(PdfName.D);

            // CT, the content type, ends with the audio type when embedded and with the video type
            // when linked.
            Assert.EndsWith(embedded ? "audio/x-ms-wma" : "video/x-ms-wmv", clip.GetAsString(new PdfName("CT")).ToUnicodeString());
            if (embedded)
            {
                // Embedded: the file spec is named movie.wma and carries the three bytes written
                // in the constructor.
                Assert.Equal("movie.wma", spec.GetAsString(PdfName.F).ToUnicodeString());
                Assert.Equal(new byte[] { 1, 2, 3 }, PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(spec.GetAsDict(PdfName.EF).Get(PdfName.F))));
            }
            else
            {
                // Linked: a URL file spec holding the full movie.wmv path.
                Assert.Equal(PdfName.Url, spec.GetAsName(PdfName.Fs));
                Assert.Equal(Path.Combine(_dir, "movie.wmv"), spec.GetAsString(PdfName.F).ToUnicodeString());
            }
        }

        [Fact]
        public void ButtonTimeOffsetBeforeInsideAfterTheRecording()
        {
            // Offsets -1, 0 and 1 go to the three controls in order.
            var r = Convert(Head + @"\pard " + PlayCtrl + PlayCtrl + PlayCtrl + @"\par}", true, false, -1, 0, 1);
            var scripts = Annots(r, 1, PdfName.Widget).Select(Js).ToList();

            Assert.Contains("before the start", scripts[0]);
            Assert.Contains("time: 12.5", scripts[1]);
            Assert.Contains("after the end", scripts[2]);
            // The outline items after the first carry the same scripts once the page jump is
            // removed.
            Assert.Equal(scripts, Outline(r).Skip(1).Select(o => Js(o).Replace("this.pageNum=0;\n", "")));
        }

        /// <summary>
        /// The first line is passed as its own argument and the rest become a newline-joined
        /// stream, with 0 as the third argument. Docket is looked up by name and Parse is invoked
        /// by reflection. The invocation wrapper is unwrapped so tests see the parser's own
        /// exception.
        /// </summary>
        static object ParseDocket(params string[] lines)
        {
            var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", lines.Skip(1)))));
            try
            {
                return typeof(Rtf2Pdf).Assembly.GetType("NorvaLia.Docket").GetMethod("Parse").Invoke(null, new object[] { reader, lines[0], 0 });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Reads a property by name through reflection, so tests can inspect Docket results without
        /// referring to its types.
        /// </summary>
        static object Prop(object o, string name) => o.GetType().GetProperty(name).GetValue(o);

        [Fact]
        public void DocketHeaderEndsAtADateOnlyBookmarkOfAnyYear()
        {
            // The last line holds only a date; it ends the header and becomes the bookmark.
            var docket = ParseDocket("10:00 ~ 2009-03-05", "Docket No.: 12", "Judge: Smith", "2009-03-05");
            var bookmark = ((System.Collections.IList)Prop(docket, "ManualBookmarks")).Cast<object>().Single();

            // The number keeps the space after the colon.
            Assert.Equal(" 12", Prop(docket, "Number"));
            Assert.Equal(1, ((System.Collections.IList)Prop(docket, "Persons")).Count);
            Assert.True((bool)Prop(bookmark, "IsDateOnly"));
            Assert.Equal(new DateTime(2009, 3, 5), Prop(bookmark, "Date"));
        }

        [Fact]
        public void EmptyDocketHeaderLineIsAParseError()
        {
            // An empty line inside the header, before the judge line, must make parsing fail.
            var ex = Assert.ThrowsAny<Exception>(() => ParseDocket("10:00 ~ 2009-03-05", "Docket No.: 12", "", "Judge: Smith"));

            // The error is recognised by its HResult, not by its exception type.
            Assert.Equal(unchecked((int)0xE0000004), ex.HResult);
        }

        [Fact]
        public void BrokenRtfFailsWithRtfError()
        {
            // The brace opened at the start is never closed.
            var ex = Assert.ThrowsAny<Exception>(() => Convert(@"{\rtf1\pard no closing brace\par"));

            Assert.Equal(unchecked((int)0xE0000006), ex.HResult);
            // No PDF file is left behind after the failure.
            Assert.False(File.Exists(Path.Combine(_dir, "doc.pdf")));
        }
    }
}
