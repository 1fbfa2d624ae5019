using System;

namespace NorvaLia
{
	/// <summary>
	/// Исключение - ошибка при парсинге Txt.
	/// </summary>
	internal class TxtParseException : Exception
	{
		/// <summary>
		/// The HResult gives callers a fixed code for text parse errors.
		/// </summary>
		public TxtParseException()
		{
			HResult = (int)PdfError.pdfErrorParse;
		}

		public TxtParseException(string message) : base(message)
		{
            HResult = (int)PdfError.pdfErrorParse;
		}
	}
}
