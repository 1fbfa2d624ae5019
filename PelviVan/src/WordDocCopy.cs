using System;
using System.IO;
using Word = Microsoft.Office.Interop.Word;

namespace PelviVan
{
    /// <summary>
    /// A working copy of a saved document, opened in Word so that the exports can save it in
    /// another format without touching the user's document; Dispose closes it without saving.
    /// </summary>
    internal class WordDocCopy : IDisposable
    {
        private Word.Document m_doc;

        internal Word.Document Doc
        {
            get { return m_doc; }
        }

        /// <summary>
        /// Opens a new document made from the file at path, shown in a window or hidden.
        /// </summary>
        internal void CreaDoc(Word.Application word, string path, bool visible)
        {
            object template = path;
            object newTemplate = false;
            object isVisible = visible;
            m_doc = word.Documents.Add(ref template, ref newTemplate, ref Globals.oMissing, ref isVisible);
        }

        /// <summary>
        /// Copies a file that Word may hold open.
        /// </summary>
        internal static void FileCopy(string src, string dst, bool overwrite)
        {
            using (var input = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var output = new FileStream(dst, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write))
            {
                input.CopyTo(output);
            }
        }

        public void Dispose()
        {
            Globals.CloseWordDocNoSave(m_doc);
            m_doc = null;
        }
    }
}
