using System;
using System.Runtime.InteropServices;

namespace NorvaLia
{   
    // Note: the enums MUST be 32 bit
    /// <exclude/>
    internal enum RtfParaAlignment
    {
        /// <summary>
        /// Members take the implicit values 0 to 3 in declaration order, so reordering them changes
        /// the stored numbers.
        /// </summary>
        paraCentered,
        paraLeft,
        paraRight,
        paraJustified
    }

    [System.Runtime.InteropServices.Guid("FE7F7C64-4A4E-4495-A2B4-6318A8731DC1")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IRtf2PdfEvents
    {
        /// <summary>
        /// Late-bound sinks call these members by DispId, so the ids must stay fixed once clients
        /// exist.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        bool Progress(int state, double percent);
        /// <summary>
        /// The time arrives as a DateTime here, while the managed delegate passes the same moment
        /// as a ulong FILETIME.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        double ButtonTime(string name, DateTime time, out int offset);
    }

    /// <summary>
    /// These callbacks fire in document order: a table opens, each row starts, its cells end, the
    /// row ends, then the table ends.
    /// </summary>
    internal interface IRtf2PdfSteps
    {
        void OnNewParagraph();
        void OnNewLine();
        void OnTableStart();
        void OnRowStart();
        void OnCellEnd();
        void OnRowEnd();
        void OnTableEnd();
    }

    /// <summary>
    /// Delegate that notifies the caller about the progress of the conversion.
    /// </summary>
    /// <param name="state">State of document processing.</param>
    /// <param name="percent">Percentage done.</param>
    /// <returns>Result of the callback.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate bool Rtf2PdfProgressEvent(int state, double percent);

    /// <summary>
    /// Delegate used to request the time at the named button press.
    /// </summary>
    /// <param name="name">Place holder name.</param>
    /// <param name="fileTime">The FILETIME of the button press.</param>
    /// <param name="offset">Offset from the button press.</param>
    /// <returns>Result of the callback.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate double Rtf2PdfButtonTimeEvent(String name, ulong fileTime, out int offset);

    /// <exclude/>
    [Guid("5ABB375F-D13C-4f5e-BC07-8926B85F53DE")]
    [ComVisible(true)]
    public enum PdfError
    {
        pdfErrorNo = 0,
        /// <summary>
        /// The values are 0xE0000001, 0xE0000002 and 0xE0000004 to 0xE0000006 read as 32-bit ints.
        /// The high bit makes every error negative, so any value below zero is a failure and 0 is
        /// success.
        /// </summary>
        pdfErrorSourceNotExists = -536870911,
        pdfErrorWmNotExists = -536870910,
        pdfErrorParse = -536870908,
        pdfErrorCreatePDF = -536870907,
        pdfErrorParseRTF = -536870906
    }

}
