/*
 * Converts an RTF file into a PDF whose entries carry play buttons, and exposes the conversion to
 * COM with progress and button-time events. CreatePDF checks that the input files exist, switches
 * the thread culture to en-US and calls ConvertRtfToPdf, which passes this object to
 * RtfParserTree.Parse. On failure the partial PDF is deleted, the error text is kept for
 * FullErrorInfo, and the exception is rethrown. The layout helpers share the fonts, the button
 * counter and the root outline held in fields. The media size and volume settings feed the
 * JavaScript attached to each button.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;
using Net.Sgoliver.NRtfTree.Util;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NorvaLia.Properties;
using System.Text;

namespace NorvaLia
{   
    /// <summary>
    /// COM clients get no generated class interface and bind through implemented interfaces; events
    /// are sourced through IRtf2PdfEvents.
    /// </summary>
    [Guid("07221711-244E-4225-B16D-C92CC3EC2141")]    
    [ComSourceInterfaces(typeof(IRtf2PdfEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Rtf2Pdf : IDisposable
    {   
        
        /// <summary>
        /// Holds ex.ToString() of the last failed conversion; CreatePDF clears it at the start of
        /// each call, so a successful run leaves it empty.
        /// </summary>
        private string _errorFull = String.Empty;
        public event Rtf2PdfProgressEvent Progress;
        public event Rtf2PdfButtonTimeEvent ButtonTime;

        /// <summary>
        /// The default player size is 400 by 300; in audio mode the height passed to the script
        /// becomes 1.
        /// </summary>
        private int _mediaWidth = 400;
        private int _mediaHeight = 300;
        private int _fontSize = 11;
        private int _volume = 50;

        public StringBuilder _convertLog;

        public Rtf2Pdf()
        {
            _convertLog = new StringBuilder();
        }
        /// <summary>
        /// The builder is stored as given, so a null one makes CreatePDF throw
        /// NullReferenceException at its first log write, after the file checks.
        /// </summary>
        public Rtf2Pdf(StringBuilder convertLog)
        {
            _convertLog = convertLog;
        }
        ~Rtf2Pdf() 
        {
            Dispose(false); 
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool _isAudio = false;
        private DateTime _startTime = new DateTime();
        private bool disposed = false;

        /// <summary>
        /// Only marks the object disposed; a second call does nothing, since the class releases no
        /// resources here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }

        public void CreatePDF(string txtFile, string wmFile, bool bHasVideo, string pdfFile,  bool IsEmbedded)
        {
            // Audio mode is derived from bHasVideo on every call, overriding any earlier IsAudio
            // value.
            _isAudio = !bHasVideo;

            _errorFull = String.Empty;
           
            if (!File.Exists(txtFile))
            {
                // These are custom HRESULTs, the values of PdfError.
                throw new COMException("Input file is not exists.", (int)PdfError.pdfErrorSourceNotExists);
            }
            // Embedded mode requires wmFile itself. Otherwise a WMV beside the output is required,
            // e.g. C:\out\a.pdf needs C:\out\a.WMV, and wmFile is not checked.
            if (IsEmbedded && !File.Exists(wmFile))
            {
                throw new COMException("Input WM file is not exists.", (int)PdfError.pdfErrorWmNotExists);
            }
            else if (!IsEmbedded && !File.Exists(Path.ChangeExtension(pdfFile, "WMV")))
            {
                throw new COMException("Input WM file is not exists.", (int)PdfError.pdfErrorWmNotExists);
            }

            // The culture is logged before it is replaced, so the log shows the caller's settings.
            _convertLog.AppendFormat("--- CultureInfo before changing: [{0}], UseUserOverride = {1}\r\n", CultureInfo.CurrentCulture.EnglishName, CultureInfo.CurrentCulture.UseUserOverride);
            _convertLog.AppendFormat("--- NumberFormatInfo before changing:\r\n{0}\r\n", EZ_Std.GetAllObjProps(NumberFormatInfo.CurrentInfo));

            // Forces the en-US culture before conversion so values formatted into the player
            // script, such as TotalSeconds, use '.' as the decimal separator whatever the user's
            // regional settings. The culture is logged first so the original settings can be
            // compared. The caller's culture is restored afterwards, also when the conversion fails.
            CultureInfo callerCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);

            try
            {
                ConvertRtfToPdf(txtFile, wmFile, pdfFile, IsEmbedded);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = callerCulture;
            }
        }
        
        [ComVisible(false)]
        private void ConvertRtfToPdf(string rtfFile, string wmFile, string pdfFile, bool IsEmbedded)
        {           
            try
            {
                // Progress state 0 marks the start and state 2 marks completion; the handlers'
                // return values are not read here.
                ProgressHandle(0, 0);
                _convertLog.AppendFormat("ConvertRtfToPdf:\r\n rtfFile={0}\r\n wmFile ={1}\r\n pdfFile={2}\r\n", rtfFile, wmFile, pdfFile);
            
                RtfParserTree parser = new RtfParserTree(rtfFile, pdfFile, wmFile, !IsAudio, IsEmbedded);
                // A nonzero result from Parse is turned into an RtfException, so it goes through
                // the same cleanup as a thrown error.
                if (parser.Parse(this) != 0)
                {
                    throw new RtfException("An error is occurred during loading rtf");
                }
            
                ProgressHandle(2, 0);
                
            }
            catch (Exception ex)
            {
                _errorFull = ex.ToString();
                // Deletion errors are ignored so that the conversion error, not the cleanup error,
                // reaches the caller.
                try
                {
                    File.Delete(pdfFile);
                }
                catch (Exception)
                {                  
                }
                // iText DocumentException is wrapped in DocumentExceptionEx; other exceptions are
                // rethrown as they are.
                if(ex is DocumentException ) 
                {
                    throw new DocumentExceptionEx(ex as DocumentException);
                }
                throw ex;
            }
        }

        [ComVisible(false)]
        private void ConvertRtfToPdfTextOnly(string rtfFile, string wmFile, string pdfFile)
        {
            try
            {
                ProgressHandle(0, 0);

                // Loads the file and then parses it through an RtfParser given the output path.
                // Each step returns nonzero on failure and gets its own message; cleanup and
                // rethrow match ConvertRtfToPdf.
                Net.Sgoliver.NRtfTree.Core.RtfReader reader = new Net.Sgoliver.NRtfTree.Core.RtfReader(new RtfParser(pdfFile));
                if (reader.LoadRtfFile(rtfFile) != 0)
                {
                    throw new RtfException("An error is occurred during loading rtf");
               
                }
                if (reader.Parse() != 0)
                {
                    throw new RtfException("An error is occurred during parsing rtf");
                }
            }
            catch (Exception ex)
            {
                _errorFull = ex.ToString();
                try
                {
                    File.Delete(pdfFile);
                }
                catch (Exception)
                {
                }
                if (ex is DocumentException)
                {
                    throw new DocumentExceptionEx(ex as DocumentException);
                }
                throw ex;
            }
        }

        public bool IsAudio
        {
            get { return _isAudio; }
            set { _isAudio =  value; }
        }

        public int MediaWidth
        {
            get { return _mediaWidth; }
            set { _mediaWidth = value; }
        }

        public int MediaHeight
        {
            get { return _mediaHeight; }
            set { _mediaHeight = value; }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public int Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public string FullErrorInfo
        {
            get { return _errorFull; }
        }

        [ComVisible(false)]
        private string CreateJavaScript(TimeSpan time, int width, int height)
        {
            // Script arguments are {0} width, {1} height, {2} seconds, {3} volume. For example,
            // 90.5 s at 400x300, volume 50, gives 400, 300, 90.5, 50; the en-US culture keeps
            // "90.5" rather than "90,5".
            return String.Format(Resources.Script, width, height, time.TotalSeconds, _volume);
        }

        [ComVisible(false)]
        private bool ProgressHandle(int state, double percent)
        {
            // With no subscriber the result is true; otherwise the handler's result is returned.
            return Progress != null ? Progress(state, percent) : true;
        }

        public bool OnProgress(int state, double percent)
        {
            return ProgressHandle(state, percent);
        }

        [ComVisible(false)]
        private double ButtonTimeHandle(String name, ulong fileTime, out int offset)
        {
            // The out parameter is set first because it must be assigned even when no handler is
            // attached; then the result is 0 and the offset stays 0.
            offset = 0;
            return ButtonTime != null ? ButtonTime(name, fileTime, out offset) : 0;
        }
 
        public double OnButtonTime(String name, ulong fileTime, out int offset)
        {
            return ButtonTimeHandle(name, fileTime, out offset);
        }

        private Font _font, _fontBold;
        /// <summary>
        /// Each button takes the next number, giving field names button0, button1 and so on,
        /// because form fields in one PDF need distinct names.
        /// </summary>
        private int _buttonNumber = 0;
        /// <summary>
        /// Fetched from the writer on the first AddBookmark call and reused for every later
        /// bookmark.
        /// </summary>
        private PdfOutline _rootOutline = null;

        [ComVisible(false)]
        private void AddDocket(Document doc, PdfWriter writer, Docket docket)
        {
            // A docket without a Number adds nothing to the document.
            if (docket.Number != null)
            {
                PdfPTable table = new PdfPTable(2);
                table.DefaultCell.BorderWidth = 0;
                table.HorizontalAlignment = Element.ALIGN_LEFT;
                table.SpacingBefore = 10;
                // Relative widths: the narrow first column holds the play button and the wide one
                // holds the time.
                table.SetWidths(new int[] { 10, 260 });

                PdfPCell cell = new PdfPCell();
                // The button square tracks the font size, e.g. font 11 gives a 14-point button and
                // a row at least 14 high.
                int buttonWidth = _fontSize + 3;
                PushbuttonField button = new PushbuttonField(writer,
                    new Rectangle(0, 0, buttonWidth, buttonWidth), "button" + _buttonNumber);

                // A font size of 0 lets iText size the text automatically; the icon-only layout
                // shows just the play image.
                button.FontSize = 0;
                button.Layout = PushbuttonField.LAYOUT_ICON_ONLY;
                button.Image = PdfUtils.GetImage(Resources.PlayButton, System.Drawing.Color.White);

                _buttonNumber++;

                PdfFormField field = button.Field;
                field.Action = PdfAction.JavaScript(CreateJavaScript(docket.Time, _mediaWidth, (_isAudio ? 1 : _mediaHeight)), writer);
                cell.CellEvent = new FieldCell(field, buttonWidth, writer, false);

                cell.MinimumHeight = buttonWidth;
                cell.VerticalAlignment = Element.ALIGN_MIDDLE;
                table.AddCell(cell);

                // This name is used both as the local destination on the time chunk and as the
                // bookmark target, so the two must stay equal, e.g. "Docket No.5".
                String destination = "Docket No." + docket.Number.ToString();

                Chunk destinationMarker = new Chunk(docket.Date.ToLongTimeString(), _font);
                destinationMarker.SetLocalDestination(destination);

                table.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;
                table.AddCell(new Phrase(destinationMarker));

                doc.Add(table);

                Paragraph p = new Paragraph();

                Phrase numberLabel = new Phrase("Docket No.: ", _fontBold);
                Phrase numberText = new Phrase(docket.Number.ToString() + "\n", _font);

                p.Add(numberLabel);
                p.Add(numberText);

                foreach (Person person in docket.Persons)
                {
                    Phrase typeLabel = new Phrase(person.Type + ": ", _fontBold);
                    Phrase nameText = new Phrase(person.Name + "\n", _font);
                    p.Add(typeLabel);
                    p.Add(nameText);
                }

                doc.Add(p);

                // The bookmark is added last, after the destination it points to has been added to
                // the document.
                AddBookmark(doc, writer, destination);
            }
        }

        [ComVisible(false)]
        private void AddDate(Document doc, ManualBookmark bookmark)
        {            
            doc.Add(new Paragraph(bookmark.Date.ToLongDateString(), _fontBold));
        }

        [ComVisible(false)]
        private void AddLine(PdfPTable table, PdfWriter writer, ManualBookmark bookmark)
        {   
            PdfPCell cell = new PdfPCell();
            int buttonWidth = _fontSize + 3;
            PushbuttonField button = new PushbuttonField(writer,
                    new Rectangle(0, 0, buttonWidth, buttonWidth), "button" + _buttonNumber);
            button.FontSize = 0;
            button.Layout = PushbuttonField.LAYOUT_ICON_ONLY;
            button.Image = PdfUtils.GetImage(Resources.PlayButton, System.Drawing.Color.White);

            _buttonNumber++;

            PdfFormField field = button.Field;
            field.Action = PdfAction.JavaScript(this.CreateJavaScript(bookmark.Time, _mediaWidth, (_isAudio ? 1 : _mediaHeight)), writer);
            cell.CellEvent = new FieldCell(field, buttonWidth, writer, false);

            cell.MinimumHeight = buttonWidth;
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;
        
            // Adds four cells: an empty one, the button, the time and the note. In a four-column
            // table each call forms one row.
            table.AddCell("");
            table.AddCell(cell);
            
            Phrase t = new Phrase(bookmark.Date.ToLongTimeString(), _font);
            // DefaultCell alignment applies to the cells added after it is set, so it is reset
            // before each column to keep the time centered and the note left-aligned.
            table.DefaultCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(t);
            
            Phrase n = new Phrase();
            // An empty Person omits the bold "name: " prefix and shows the note alone.
            if (bookmark.Person.Length != 0)
            {
                n.Add(new Chunk(bookmark.Person + ": ", _fontBold));
            }  
            n.Add(new Chunk(bookmark.Note, _font));
                              
            table.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;
            table.AddCell(n);
        }

        [ComVisible(false)]        
        private void AddBookmark(Document doc, PdfWriter writer, String name)
        {
            // The first bookmark also sets the viewer to open with the outline panel shown.
            if (_rootOutline == null)
            {
                _rootOutline = writer.DirectContent.RootOutline;
                writer.ViewerPreferences = PdfWriter.PageModeUseOutlines;
            }
            // The PdfOutline constructor attaches the entry to the root outline, so the local
            // variable is not used afterward.
            PdfOutline outline = new PdfOutline(_rootOutline, PdfAction.GotoLocalPage(name, false), name);
        }
       
    }
}
