// Stands in for Adobe Acrobat's automation server (AcroExch.App, AcroExch.AVDoc and the PDDoc they give):
// Acrobat opens a Word document by converting it through Word; here it opens a document file of the Word
// stand-in in a Word of its own and saves it as the tagged PDF that Word's PDF export writes.
using System;
using Acrobat;
using Word = Microsoft.Office.Interop.Word;

namespace AcrobatServer
{
    public class AcroApp : CAcroApp
    {
        public bool CloseAllDocs()
        {
            foreach (Word.Document doc in AcroAVDoc.WordApp.Documents)
            {
                object no = false, m = Type.Missing;
                doc.Close(ref no, ref m, ref m);
            }
            return true;
        }

        public bool Hide()
        {
            return true;
        }

        public bool Exit()
        {
            return CloseAllDocs();
        }
    }

    public class AcroAVDoc : CAcroAVDoc
    {
        internal static readonly Word.Application WordApp = new Word.Application();
        Word.Document m_doc;

        /// <summary>False, as Acrobat, for a file it cannot open.</summary>
        public bool Open(string szFullPath, string szTempTitle)
        {
            object name = szFullPath, hidden = false, m = Type.Missing;
            try
            {
                m_doc = WordApp.Documents.Open(ref name, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref hidden);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool Close(int bNoSave)
        {
            object no = false, m = Type.Missing;
            m_doc.Close(ref no, ref m, ref m);
            return true;
        }

        public object GetPDDoc()
        {
            return new AcroPDDoc(m_doc);
        }
    }

    public class AcroPDDoc : CAcroPDDoc
    {
        readonly Word.Document m_doc;

        internal AcroPDDoc(Word.Document doc)
        {
            m_doc = doc;
        }

        /// <summary>Saves the whole document as PDF; false when the file cannot be written.</summary>
        public bool Save(short nType, string szFullPath)
        {
            object m = Type.Missing;
            try
            {
                m_doc.ExportAsFixedFormat(szFullPath, Word.WdExportFormat.wdExportFormatPDF, false, Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                    Word.WdExportRange.wdExportAllDocument, 1, 1, Word.WdExportItem.wdExportDocumentContent, true, true,
                    Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, false, ref m);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
