/*
 * Writes a PDF from RTF parse callbacks. StartRtfDocument creates the document and the file, and
 * it must run before any text arrives. RtfText adds each text run as its own Helvetica 11
 * paragraph, and EndRtfDocument closes the document. The group, control and keyword callbacks do
 * nothing, so no RTF formatting reaches the output.
 */
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Net.Sgoliver.NRtfTree.Core;

namespace NorvaLia
{
	internal class RtfParser : SarParser
	{
        private string _pdfFN;
        private iTextSharp.text.Document pdfDoc;
        private iTextSharp.text.pdf.PdfWriter pdfWriter;

		public RtfParser(string pdfFileName)
		{
			_pdfFN = pdfFileName;
		}

		public override void StartRtfDocument()
		{
			pdfDoc = new iTextSharp.text.Document();
			FileStream fs = new FileStream(_pdfFN, FileMode.Create);
			pdfWriter = PdfWriter.GetInstance(pdfDoc,fs);
			// VERSION_1_5 sets the PDF version written in the header.
			pdfWriter.PdfVersion=PdfWriter.VERSION_1_5;
			// Content can be added only after the document is opened.
			pdfDoc.Open();
		}

		public override void EndRtfDocument()
		{
			pdfDoc.Close();
		}
	    public override void StartRtfGroup() {
	    }

	    public override void EndRtfGroup() {
	    }

	    public override void RtfControl(string key, bool hasParam, int param) {
	    }

	    public override void RtfKeyword(string key, bool hasParam, int param) {
	    }

	    public override void RtfText(string text) {
			iTextSharp.text.Font font = iTextSharp.text.FontFactory.GetFont("Helvetica", 11, iTextSharp.text.Font.NORMAL);
			pdfDoc.Add(new Paragraph(text, font));
		}
	}
}
