using System.Collections.Generic;
using iTextSharp.text.pdf;

namespace PelviVan
{
	/// <summary>
	/// Handles one content-stream operator; ops holds its operands and, last, the operator.
	/// </summary>
	delegate void CommandDelegate(IList<PdfObject> ops);

	/// <summary>
	/// Progress while the PDF is written: percent done; false asks to stop.
	/// </summary>
	delegate bool PdfWriterProgressEvent(int state, double percent);
}
