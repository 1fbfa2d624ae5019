// Stands in for Word's PDF export (ExportAsFixedFormat with DocStructureTags): a tagged PDF made with
// iTextSharp. Each paragraph is a P element of Span elements (its text runs); each inline control a Figure element whose /Alt is the shape's
// alternative text and whose picture, a form XObject, is painted inside its marked content (BDC /MCID … EMC).
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Microsoft.Office.Interop.Word
{
    internal static class TaggedPdf
    {
        private const float Size = 12, Leading = 18, Picture = 16;

        internal static void Write(_Document doc, string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                // Every page is A4 with one-inch margins, and all text is Helvetica 12 pt on 18-pt
                // lines, whatever page setup and fonts the document has; Word's export keeps the
                // document's own.
                var document = new iTextSharp.text.Document(PageSize.A4, 72, 72, 72, 72);
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                writer.SetTagged();
                document.Open();
                writer.PageEmpty = false;
                BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
                PdfContentByte cb = writer.DirectContent;
                // Every control is drawn as this same framed triangle rather than as its own
                // appearance, as Word's export would show it.
                PdfTemplate picture = cb.CreateTemplate(Picture, Picture);
                picture.Rectangle(0.5f, 0.5f, Picture - 1, Picture - 1);
                picture.Stroke();
                picture.MoveTo(5, 4);
                picture.LineTo(12, 8);
                picture.LineTo(5, 12);
                picture.Fill();
                var root = new PdfStructureElement(writer.StructureTreeRoot, PdfName.Document);
                PdfStructureElement p = null;
                var line = new StringBuilder();
                float x = document.Left, lineX = x, y = document.Top - Size;
                void Flush()
                {
                    if (line.Length > 0)
                    {
                        cb.BeginMarkedContentSequence(new PdfStructureElement(p, new PdfName("Span")));
                        cb.BeginText();
                        cb.SetFontAndSize(font, Size);
                        cb.SetTextMatrix(lineX, y);
                        cb.ShowText(line.ToString());
                        cb.EndText();
                        cb.EndMarkedContentSequence();
                        line.Clear();
                    }
                }
                void NewLine()
                {
                    Flush();
                    x = document.Left;
                    y -= Leading;
                    if (y < document.Bottom)
                    {
                        document.NewPage();
                        writer.PageEmpty = false;
                        y = document.Top - Size;
                    }
                }
                int k = 0;
                foreach (string paragraph in doc.m_text.ToString().Split('\r'))
                {
                    p = new PdfStructureElement(root, PdfName.P);
                    foreach (string token in Regex.Split(paragraph, @"(?<= )|(?=\u0001)|(?<=\u0001)"))
                    {
                        float width = token == "\u0001" ? Picture : font.GetWidthPoint(token, Size);
                        if (x + width > document.Right && x > document.Left)
                        {
                            NewLine();
                        }
                        if (token == "\u0001")
                        {
                            Flush();
                            var figure = new PdfStructureElement(p, new PdfName("Figure"));
                            figure.Put(PdfName.Alt, new PdfString(doc.m_shapes[k++].AlternativeText));
                            cb.BeginMarkedContentSequence(figure);
                            cb.AddTemplate(picture, x, y - 4);
                            cb.EndMarkedContentSequence();
                        }
                        else
                        {
                            if (line.Length == 0)
                            {
                                lineX = x;
                            }
                            line.Append(token);
                        }
                        x += width;
                    }
                    NewLine();
                }
                document.Close();
            }
        }
    }
}
