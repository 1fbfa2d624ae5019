using System;

namespace NorvaLia
{
	/// <summary>
	/// Исключение - ошибка при парсинге iText.
	/// </summary>
	internal class DocumentExceptionEx : Exception
	{
        /// <summary>
        /// Wraps the iText exception, keeping its message and inner exception, with its own error
        /// code.
        /// </summary>
        public DocumentExceptionEx(iTextSharp.text.DocumentException ex) : base(ex.Message, ex)
		{
            HResult = (int)PdfError.pdfErrorCreatePDF;
		}
	}

	/// <summary>
	/// Исключение - ошибка при парсинге Rtf.
	/// </summary>
	internal class RtfException : Exception
	{
		/// <summary>
		/// The HResult gives callers a fixed code for RTF parse errors.
		/// </summary>
		public RtfException(string message) : base(message)
		{
            HResult = (int)PdfError.pdfErrorParseRTF;
		}
	}
}
