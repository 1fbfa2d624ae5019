// Stands in for Word (its object model, Microsoft.Office.Interop.Word): a plain host holding documents of
// paragraph text, inline OLE controls, document variables and a selection. A document's text has '\r' after
// each paragraph but the last and one '\u0001' where each inline shape stands, as Word's ranges count them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatRTF = 6, wdFormatHTML = 8, wdFormatFilteredHTML = 10, wdFormatPDF = 17 }

    public enum WdExportFormat { wdExportFormatPDF = 17 }

    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }

    public enum WdExportRange { wdExportAllDocument = 0 }

    public enum WdExportItem { wdExportDocumentContent = 0 }

    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0 }

    public enum WdProtectionType { wdNoProtection = -1, wdAllowOnlyRevisions = 0, wdAllowOnlyComments = 1, wdAllowOnlyFormFields = 2, wdAllowOnlyReading = 3 }

    public delegate void ApplicationEvents4_DocumentChangeEventHandler();

    public class _Application
    {
        internal Document m_active;

        internal _Application()
        {
            Documents = new Documents(this);
        }

        public Documents Documents { get; }
        public AddIns AddIns { get; } = new AddIns();
        /// <summary>
        /// A fixed value here; Word reports the version actually installed.
        /// </summary>
        public string Version => "12.0";
        public bool ScreenUpdating { get; set; } = true;
        /// <summary>
        /// Null here, where Word returns its command bars collection.
        /// </summary>
        public Core.CommandBars CommandBars => null;

        /// <summary>Word's error 4248 when no document is open.</summary>
        public Document ActiveDocument =>
            m_active ?? throw new COMException("This command is not available because no document is open.", unchecked((int)0x800A1098));

        public Window ActiveWindow => ActiveDocument.m_window;
        public Selection Selection => ActiveDocument.m_selection;

        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;

        /// <summary>
        /// Does nothing here; Word redraws its window.
        /// </summary>
        public void ScreenRefresh()
        {
        }

        /// <summary>
        /// Does nothing here; Word brings its window to the front.
        /// </summary>
        public void Activate()
        {
        }

        internal void Activated(Document doc)
        {
            m_active = doc;
            DocumentChange?.Invoke();
        }
    }

    public class Application : _Application
    {
    }

    public class Documents : IEnumerable
    {
        private readonly _Application m_app;
        internal readonly List<Document> m_list = new List<Document>();
        private int m_untitled;

        internal Documents(_Application app)
        {
            m_app = app;
        }

        public IEnumerator GetEnumerator() => m_list.ToArray().GetEnumerator();

        /// <summary>A new untitled document, holding a copy of the template file's content when one is named.</summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            var doc = new Document(m_app, "Document" + ++m_untitled, !(Visible is bool) || (bool)Visible);
            if (Template is string)
            {
                Formats.Load(doc, (string)Template);
            }
            return Added(doc);
        }

        /// <summary>A document already open is returned as it is, as Word does.</summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible)
        {
            // ReadOnly, the passwords, Format, Encoding and the other options are ignored here,
            // while Word honors them, for instance by opening the file read-only.
            string fullName = System.IO.Path.GetFullPath((string)FileName);
            Document doc = m_list.Find(d => d.FullName == fullName);
            if (doc != null)
            {
                return doc;
            }
            doc = new Document(m_app, fullName, !(Visible is bool) || (bool)Visible);
            Formats.Load(doc, fullName);
            return Added(doc);
        }

        private Document Added(Document doc)
        {
            m_list.Add(doc);
            if (doc.m_window.Visible)
            {
                m_app.Activated(doc);
            }
            return doc;
        }
    }

    public class _Document
    {
        internal readonly _Application m_app;
        internal readonly StringBuilder m_text = new StringBuilder();
        internal readonly List<InlineShape> m_shapes = new List<InlineShape>();
        internal readonly Selection m_selection;
        internal readonly Window m_window;
        private WdSaveFormat m_format;

        internal _Document(_Application app, string fullName, bool visible)
        {
            m_app = app;
            FullName = fullName;
            m_selection = new Selection(this);
            m_window = new Window(this, visible);
            Variables = new Variables(this);
        }

        /// <summary>An untitled document has its name for FullName and an empty Path.</summary>
        public string FullName { get; private set; }
        public string Name => System.IO.Path.GetFileName(FullName);
        public string Path => System.IO.Path.GetDirectoryName(FullName);
        public Variables Variables { get; }
        public bool Saved { get; set; } = true;
        public bool FormsDesign { get; private set; }
        public WdProtectionType ProtectionType { get; private set; } = WdProtectionType.wdNoProtection;
        public InlineShapes InlineShapes => new InlineShapes(this, 0, m_text.Length);
        /// <summary>Floating shapes (text boxes) are not held: always empty.</summary>
        public Shapes Shapes { get; } = new Shapes();
        public Range Content => new Range(this, 0, m_text.Length);
        /// <summary>
        /// Null here, where Word returns the document's command bars.
        /// </summary>
        public Core.CommandBars CommandBars => null;

        public void ToggleFormsDesign()
        {
            FormsDesign = !FormsDesign;
        }

        public void Protect(WdProtectionType Type, ref object NoReset, ref object Password)
        {
            // NoReset and Password are ignored here; Word sets the password that Unprotect then
            // needs.
            ProtectionType = Type;
        }

        public void Save()
        {
            // Word shows its Save As dialog for a document never saved; this stub throws instead.
            if (Path.Length == 0)
            {
                throw new COMException("The document has no file name yet: use SaveAs.");
            }
            Formats.Write(this, FullName, m_format);
            Saved = true;
        }

        /// <summary>As in Word the document takes the new name and format; later Saves write that file.</summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter)
        {
            if (FileName is string)
            {
                FullName = System.IO.Path.GetFullPath((string)FileName);
            }
            // LockComments, the passwords and the other options are ignored here; Word honors
            // them.
            m_format = FileFormat is Missing ? WdSaveFormat.wdFormatDocument : (WdSaveFormat)Convert.ToInt32(FileFormat);
            Save();
        }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps,
            bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts,
            bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            // Every argument but the file name is ignored, so the whole document always goes out
            // as a tagged PDF; Word honors the range, the items, DocStructureTags, OpenAfterExport
            // and the rest.
            Formats.Write(this, OutputFileName, WdSaveFormat.wdFormatPDF);
        }

        /// <summary>Closing releases the document's controls; the next open document becomes the active one.</summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // Only a boolean true saves here; Word also takes WdSaveOptions such as wdSaveChanges
            // (-1), and asks the user when the argument is missing and changes are unsaved.
            if (SaveChanges is bool && (bool)SaveChanges)
            {
                Save();
            }
            m_shapes.ForEach(s => s.OLEFormat.Release());
            m_app.Documents.m_list.Remove((Document)this);
            if (m_app.m_active == this)
            {
                m_app.Activated(m_app.Documents.m_list.FindLast(d => d.m_window.Visible));
            }
        }

        /// <summary>
        /// Every edit comes here: [start, end) becomes text, whose '\u0001' characters stand for the given
        /// shapes in order. Positions at or after the edit move with it (so the cursor stays after what is
        /// inserted at it). Returns the length inserted ("\r\n" and "\n" become one paragraph mark).
        /// </summary>
        internal int Replace(int start, int end, string text, params InlineShape[] shapes)
        {
            // Any protection type blocks every edit here, while Word still allows edits under
            // wdAllowOnlyRevisions and records them as tracked changes.
            if (ProtectionType != WdProtectionType.wdNoProtection)
            {
                throw new COMException("This method or property is not available because the document is protected.", unchecked((int)0x800A17EC));
            }
            text = text.Replace("\r\n", "\r").Replace('\n', '\r');
            int first = ShapeIndex(start), removed = ShapeIndex(end) - first;
            m_shapes.GetRange(first, removed).ForEach(s => s.OLEFormat.Release());
            m_shapes.RemoveRange(first, removed);
            m_shapes.InsertRange(first, shapes);
            m_text.Remove(start, end - start).Insert(start, text);
            int delta = text.Length - (end - start);
            m_selection.Start = m_selection.Start < start ? m_selection.Start : m_selection.Start >= end ? m_selection.Start + delta : start;
            m_selection.End = m_selection.End < start ? m_selection.End : m_selection.End >= end ? m_selection.End + delta : start;
            Saved = false;
            return text.Length;
        }

        /// <summary>Number of inline shapes before the position.</summary>
        internal int ShapeIndex(int pos)
        {
            int n = 0;
            for (int i = 0; i < pos; i++)
            {
                if (m_text[i] == '\u0001')
                {
                    n++;
                }
            }
            return n;
        }
    }

    public class Document : _Document
    {
        internal Document(_Application app, string fullName, bool visible) : base(app, fullName, visible)
        {
        }
    }

    public class Window
    {
        private readonly _Document m_doc;

        internal Window(_Document doc, bool visible)
        {
            m_doc = doc;
            Visible = visible;
        }

        public bool Visible { get; }
        /// <summary>
        /// Always false here; Word reports whether the envelope header is shown.
        /// </summary>
        public bool EnvelopeVisible => false;
        public string Caption => m_doc.Name;
    }

    public class Range
    {
        private readonly _Document m_doc;

        internal Range(_Document doc, int start, int end)
        {
            m_doc = doc;
            Start = start;
            End = end;
        }

        public int Start { get; }
        public int End { get; }
        public InlineShapes InlineShapes => new InlineShapes(m_doc, Start, End);
        public string Text => m_doc.m_text.ToString(Start, End - Start);

        public void Select()
        {
            m_doc.m_selection.SetRange(Start, End);
        }
    }

    public class Selection
    {
        private readonly _Document m_doc;

        internal Selection(_Document doc)
        {
            m_doc = doc;
        }

        public int Start { get; internal set; }
        public int End { get; internal set; }
        public Range Range => new Range(m_doc, Start, End);
        public InlineShapes InlineShapes => new InlineShapes(m_doc, Start, End);
        /// <summary>Keeps the value set; the text typed is not formatted.</summary>
        public Font Font { get; } = new Font();

        /// <summary>Replaces the selection; the cursor ends after the text.</summary>
        public void TypeText(string Text)
        {
            Start = End = Start + m_doc.Replace(Start, End, Text);
        }

        public void TypeParagraph()
        {
            TypeText("\r");
        }

        public void SetRange(int Start, int End)
        {
            this.Start = Math.Max(0, Math.Min(Start, m_doc.m_text.Length));
            this.End = Math.Max(this.Start, Math.Min(End, m_doc.m_text.Length));
        }
    }

    public class Font
    {
        public int Bold { get; set; }
    }

    public class InlineShapes : IEnumerable
    {
        private readonly _Document m_doc;
        private readonly List<InlineShape> m_items;

        internal InlineShapes(_Document doc, int start, int end)
        {
            m_doc = doc;
            int first = doc.ShapeIndex(start);
            m_items = doc.m_shapes.GetRange(first, doc.ShapeIndex(end) - first);
        }

        public int Count => m_items.Count;

        public InlineShape Item(int Index) => m_items[Index - 1];

        public IEnumerator GetEnumerator() => m_items.GetEnumerator();

        /// <summary>The control replaces the range (the selection when none is given).</summary>
        public InlineShape AddOLEControl(ref object ClassType, ref object Range)
        {
            Range range = Range as Range ?? m_doc.m_selection.Range;
            var shape = new InlineShape(m_doc, new OLEFormat((string)ClassType));
            m_doc.Replace(range.Start, range.End, "\u0001", shape);
            return shape;
        }
    }

    public class InlineShape
    {
        private readonly _Document m_doc;

        internal InlineShape(_Document doc, OLEFormat oleFormat)
        {
            m_doc = doc;
            OLEFormat = oleFormat;
        }

        /// <summary>Empty for a new shape, as in Word.</summary>
        public string AlternativeText { get; set; } = string.Empty;
        public OLEFormat OLEFormat { get; }

        /// <summary>Word's error 5825 for a shape no longer in the document.</summary>
        public Range Range
        {
            get
            {
                int index = m_doc.m_shapes.IndexOf(this), pos = -1;
                if (index < 0)
                {
                    throw new COMException("Object has been deleted.", unchecked((int)0x800A16C1));
                }
                for (int n = -1; n < index; n++)
                {
                    pos = m_doc.m_text.ToString().IndexOf('\u0001', pos + 1);
                }
                return new Range(m_doc, pos, pos + 1);
            }
        }

        public void Select()
        {
            Range.Select();
        }

        public void Delete()
        {
            Range range = Range;
            m_doc.Replace(range.Start, range.End, string.Empty);
        }
    }

    public class OLEFormat
    {
        /// <summary>"{...}" of the control's class, read from the registration.</summary>
        internal readonly string m_clsid;

        /// <summary>
        /// Creates the control as COM does for a managed server: ProgID → HKCR\ProgID\CLSID →
        /// HKCR\CLSID\{clsid}\InprocServer32 values Class and CodeBase (what regasm writes).
        /// </summary>
        internal OLEFormat(string progId)
        {
            ProgID = progId;
            // Only a managed server registered with a CodeBase can be created here; COM also
            // creates native servers, and managed ones in the GAC that have no CodeBase.
            m_clsid = (string)Registry.GetValue(@"HKEY_CLASSES_ROOT\" + progId + @"\CLSID", string.Empty, null);
            string server = @"HKEY_CLASSES_ROOT\CLSID\" + m_clsid + @"\InprocServer32";
            string className = m_clsid == null ? null : (string)Registry.GetValue(server, "Class", null);
            string codeBase = m_clsid == null ? null : (string)Registry.GetValue(server, "CodeBase", null);
            if (className == null || codeBase == null)
            {
                throw new COMException("Class not registered: " + progId, unchecked((int)0x80040154));
            }
            Object = Assembly.LoadFrom(codeBase.StartsWith("file:") ? new Uri(codeBase).LocalPath : codeBase).CreateInstance(className, false);
        }

        public string ProgID { get; }
        public object Object { get; }

        /// <summary>Late-bound, as IOleObject::DoVerb reaches the control: calls its DoVerb(int) (0 = primary verb, a click).</summary>
        public void DoVerb(ref object VerbIndex)
        {
            Object.GetType().InvokeMember("DoVerb", BindingFlags.InvokeMethod, null, Object,
                new object[] { VerbIndex is Missing ? 0 : Convert.ToInt32(VerbIndex) });
        }

        /// <summary>A control leaving the document is released.</summary>
        internal void Release()
        {
            (Object as IDisposable)?.Dispose();
        }
    }

    /// <summary>Text boxes and other floating shapes are not held.</summary>
    public class Shapes : IEnumerable
    {
        public IEnumerator GetEnumerator() => new Shape[0].GetEnumerator();
    }

    public interface Shape
    {
        Core.MsoShapeType Type { get; }
        TextFrame TextFrame { get; }
    }

    public interface TextFrame
    {
        Range ContainingRange { get; }
    }

    public class Variables : IEnumerable
    {
        private readonly _Document m_doc;
        internal readonly List<Variable> m_list = new List<Variable>();

        internal Variables(_Document doc)
        {
            m_doc = doc;
        }

        public IEnumerator GetEnumerator() => m_list.GetEnumerator();

        public Variable Add(string Name, ref object Value)
        {
            if (Find(Name) != null)
            {
                throw new COMException("The variable name already exists.", unchecked((int)0x800A170F));
            }
            var variable = new Variable(this, Name) { Value = Value is Missing ? string.Empty : Convert.ToString(Value) };
            m_list.Add(variable);
            return variable;
        }

        /// <summary>Names are case-insensitive.</summary>
        private Variable Find(string name) => m_list.Find(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));

        internal void Changed()
        {
            m_doc.Saved = false;
        }
    }

    public class Variable
    {
        private readonly Variables m_owner;
        private string m_value;

        internal Variable(Variables owner, string name)
        {
            m_owner = owner;
            Name = name;
        }

        public string Name { get; }

        public string Value
        {
            get { return m_value; }
            set { m_value = value; m_owner.Changed(); }
        }
    }

    public class AddIns
    {
        /// <summary>Word fails on a template it can't find; a found one's macros can't run here.</summary>
        public AddIn Add(string FileName, ref object Install)
        {
            // Install is ignored and the add-in is kept in no collection here, while Word adds it
            // to its AddIns.
            if (!System.IO.File.Exists(FileName))
            {
                throw new COMException("Could not find the template " + FileName, unchecked((int)0x800A1436));
            }
            return new AddIn();
        }
    }

    public class AddIn
    {
    }
}
