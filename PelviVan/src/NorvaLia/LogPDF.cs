/*
 * Writes the structure of a PDF read by iTextSharp as text lines, through a log delegate supplied
 * by the caller. LogPdfReader walks the catalog, the Info dictionary, every cross-reference object
 * and then each page's content stream, split into groups of operands and operators. Every item
 * goes to LogPdfObject, which switches on the PDF type. It recurses into arrays, dictionaries and
 * streams with a depth budget that drops by one per level, and follows indirect references one
 * step. Dotted prefixes such as "3.1/Pages" or "Pg1.2.0" show where each line sits in the tree.
 * Two tables filled in the constructor append section hints to known name values and to
 * content-stream operators.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace NorvaLia {
  public class LogPDF {
    public delegate void LogFunc(string sMess);
    private LogFunc m_LogFunc;

    /// <summary>
    /// Keys join a dictionary key and a name value with a comma, e.g. "/Type,/Page"; the NAME case
    /// builds the same form from its sName argument.
    /// </summary>
    private readonly Dictionary<string, string> m_NameDescrs = new Dictionary<string, string>();

    public LogPDF(LogFunc logFunc) {
      EZ_Std.Assert(logFunc != null);
      m_LogFunc = logFunc;

      m_NameDescrs.Add("/Type,/Catalog",          "7.7.2 Document Catalog");
      m_NameDescrs.Add("/Type,/Pages",            "7.7.3.2 Page Tree Nodes");
      m_NameDescrs.Add("/Type,/Page",             "7.7.3.3 Page Objects");
      m_NameDescrs.Add("/Type,/StructTreeRoot",   "14.7.2 Structure Hierarchy");
      m_NameDescrs.Add("/Type,/XObject",          "8.8.2 PostScript XObjects");

      // m_CmndDescrs is declared below, but field initializers run before the constructor body, so
      // it already exists here.
      m_CmndDescrs.Add("q",   "Save the current graphics state (8.4.4)");
      m_CmndDescrs.Add("Q",   "Restore the graphics state (8.4.4)");
      m_CmndDescrs.Add("cm",  "Modify transformation matrix (8.4.4)");
      m_CmndDescrs.Add("gs",  "Set graphics state parameters (8.4.4)");
      m_CmndDescrs.Add("re",  "Append a rectangle (8.5.2)");
      m_CmndDescrs.Add("f",   "Fill the path (8.5.3.1)");
      m_CmndDescrs.Add("n",   "End the path object without filling or stroking (8.5.3.1)");
      m_CmndDescrs.Add("W",   "Modify the current clipping path (8.5.4)");
      m_CmndDescrs.Add("CS",  "Set colour space for stroking operations (8.6.8)");
      m_CmndDescrs.Add("cs",  "Set colour space for nonstroking operations (8.6.8)");
      m_CmndDescrs.Add("SC",  "Set colour for stroking operations in a device (8.6.8)");
      m_CmndDescrs.Add("SCN", "Set colour for stroking operations in a device (8.6.8)");
      m_CmndDescrs.Add("sc",  "Set colour for nonstroking operations in a device (8.6.8)");
      m_CmndDescrs.Add("scn", "Set colour for nonstroking operations in a device (8.6.8)");
      m_CmndDescrs.Add("G",   "Set stroking gray level (8.6.8)");
      m_CmndDescrs.Add("g",   "Set nonstroking gray level (8.6.8)");
      m_CmndDescrs.Add("Do",  "Paint the specified XObject (8.8)");
      m_CmndDescrs.Add("Tf",  "Set the text font (9.3)");
      m_CmndDescrs.Add("BT",  "Begin a text object (9.4)");
      m_CmndDescrs.Add("ET",  "End a text object (9.4)");
      m_CmndDescrs.Add("Tm",  "Set the text matrix (9.4.2)");
      m_CmndDescrs.Add("TJ",  "Show text (9.4.3)");
      m_CmndDescrs.Add("BDC", "Begin a marked-content sequence (14.6)");
      m_CmndDescrs.Add("EMC", "End a marked-content sequence (14.6)");
    }

    private readonly Dictionary<string, string> m_CmndDescrs = new Dictionary<string, string>();

    public static void CommentsAboutPdf()
    {
    }

    /// <summary>
    /// Decodes the PDF string to Unicode first, then formats it with EZ_Std.ObjForPrint.
    /// </summary>
    public static string PdfStrForPrint(PdfString pdfStr)
    {
      return EZ_Std.ObjForPrint(pdfStr.ToUnicodeString());
    }

    /// <summary>
    /// Left 10, Bottom 20, Width 100, Height 50, Rotation 90, Border 0 gives "Rect
    /// 10.0,20.0,100.0*50.0 r 90"; a zero rotation and a border of zero or less add nothing.
    /// </summary>
    public static string RectForPrint(Rectangle rect)
    {
      return string.Format("Rect {0:F1},{1:F1},{2:F1}*{3:F1}"
        + "{4}{5}",
        rect.Left, rect.Bottom, rect.Width, rect.Height,
        rect.Rotation == 0 ? "" : string.Format(" r {0}", rect.Rotation),
        rect.Border <= 0 ? "" : string.Format(" b {0}", rect.Border)
        );
    }

    /// <summary>
    /// Lookup is case-sensitive, so "q" and "Q" get different descriptions; an unknown operator is
    /// returned unchanged, while "re" gives "re  Append a rectangle (8.5.2)".
    /// </summary>
    public string CmndDescr(string sCmnd)
    {
      if (!m_CmndDescrs.ContainsKey(sCmnd))
      return sCmnd;

      return sCmnd + "  " + m_CmndDescrs[sCmnd];
    }

    /// <summary>
    /// Logs each entry of a non-generic dictionary; PdfObject values go to LogPdfObject with one
    /// less depth, and other values are printed directly.
    /// </summary>
    public void LogDictEn(IDictionaryEnumerator dictEn,
      string sParmPrefix,
      int iMaxRecurs,
      bool bPrintUnexpTypes)
    {
      string sParmPrefix2 = string.IsNullOrEmpty(sParmPrefix)
        ? "" : sParmPrefix + ".";

      int iKeyNr = 0;

      // With a budget of 1, as LogPdfReader passes, PdfObject values get 0: they print only their
      // own line, with no array items, dictionary entries or followed references.
      if (iMaxRecurs <= 0) { return; }

      // Reset makes the walk start from the first entry even if the caller has already advanced
      // the enumerator.
      dictEn.Reset();
      while (dictEn.MoveNext())
      {
        object key = dictEn.Key;
        object val = dictEn.Value;
        string sKeyDescr;

        // With bPrintUnexpTypes false, any key type falls to the plain ObjForPrint branch and
        // never gets a type label.
        if (key is PdfNumber)
        { sKeyDescr = string.Format("(PdfNumber) {0}", key); }
        else if (key is PdfString)
        { sKeyDescr = string.Format("(PdfString) {0}",
            PdfStrForPrint((PdfString)key)
            ); }
        else if (key is PdfName)
        { sKeyDescr = key.ToString(); }
        else if (key is int || key is string || !bPrintUnexpTypes )
        { sKeyDescr = EZ_Std.ObjForPrint(key); }
        else  // Type key not expected??
        { sKeyDescr = string.Format("({0}) {1}",
            EZ_Std.GetTypeName(key),
            EZ_Std.ObjForPrint(key)); }

        if (val is PdfObject)
        { LogPdfObject((PdfObject)val, "",
            string.Format("{0}{1} {2}", sParmPrefix2, iKeyNr,  sKeyDescr),
            iMaxRecurs - 1); }
        else if (val is int || val is string || !bPrintUnexpTypes)
        { m_LogFunc(string.Format("{0}{1} {2}: {3}",
            sParmPrefix2, iKeyNr,  sKeyDescr, EZ_Std.ObjForPrint(val))); }
        else // Type val not expected??
        { m_LogFunc(string.Format("{0}{1} {2}: ({3}) {4}",
            sParmPrefix2, iKeyNr,  sKeyDescr,
            EZ_Std.GetTypeName(val), EZ_Std.ObjForPrint(val))); }

        ++iKeyNr;
      }
    }

    /// <summary>
    /// Shared by dictionaries and streams; bTitle is false for streams because the STREAM case
    /// prints its own header first.
    /// </summary>
    private void LogPdfObject_dict(PdfDictionary pdfDict, string sTitle,
      string sParmPrefix, int iMaxRecurs, bool bTitle)
    {
      bool bParmPrefix = !string.IsNullOrEmpty(sParmPrefix);
      string sPrintPrefix = bParmPrefix ? sParmPrefix + " " : "";
      ICollection<PdfName> dictKeys = pdfDict.Keys;

      if (bTitle)
      m_LogFunc(string.Format("{0}{1}PdfDictionary, {2} items", sTitle, sPrintPrefix,
        pdfDict.Size));

      int iKeyNr = 0;
      foreach (PdfName key in dictKeys)
      {
        // Index and key are joined with no dot between them: parent "3", entry 1, key /Pages gives
        // "3.1/Pages".
        string sPrintCurrPrefix = bParmPrefix
          ? string.Format("{0}.{1}{2}", sParmPrefix, iKeyNr, key.ToString())
          : string.Format("{0}{1}", iKeyNr, key.ToString());

        PdfObject pdfObj2 = pdfDict.Get(key);
        // The key is passed as sName so that a name value under it can be looked up in
        // m_NameDescrs; at depth 0 the children get -1 and print nothing.
        LogPdfObject(pdfObj2, "", sPrintCurrPrefix, iMaxRecurs - 1, key.ToString());

        ++iKeyNr;
      }
    }

    public void LogPdfObject(PdfObject pdfObj, string sTitle,
      string sParmPrefix, int iMaxRecurs)
    {
      LogPdfObject(pdfObj, sTitle, sParmPrefix, iMaxRecurs, "");
    }

    public void LogPdfObject(PdfObject pdfObj, string sTitle,
      string sParmPrefix, int iMaxRecurs, string sName)
    {
      bool bParmPrefix = !string.IsNullOrEmpty(sParmPrefix);
      string sPrintPrefix = bParmPrefix ? sParmPrefix + " " : "";

      // A negative budget returns before anything is logged; dictionary children rely on this
      // check, while arrays test the budget themselves.
      if (iMaxRecurs < 0) { return; }

      try
      {

      if (pdfObj == null)
      {
        // A missing object logs "null", which differs from a real PDF null object, logged as
        // "PdfNull".
        m_LogFunc(string.Format("{0}{1}null", sTitle, sPrintPrefix));
        return;
      }

      switch (pdfObj.Type)
      {
        case PdfObject.BOOLEAN:
          PdfBoolean pdfBool = (PdfBoolean)pdfObj;
          m_LogFunc(string.Format("{0}{1}PdfBoolean {2}",
            sTitle, sPrintPrefix, pdfBool.ToString() ));
          break;
        case PdfObject.NUMBER:
          PdfNumber pdfNr = (PdfNumber)pdfObj;
          m_LogFunc(string.Format("{0}{1}PdfNumber {2}",
            sTitle, sPrintPrefix, pdfNr.ToString() ));
          break;
        case PdfObject.STRING:
          PdfString pdfStr = (PdfString)pdfObj;
          m_LogFunc(string.Format("{0}{1}PdfString {2}",
            sTitle, sPrintPrefix,  PdfStrForPrint(pdfStr) ));
          break;
        case PdfObject.NAME:
          String sPdfName = ((PdfName)pdfObj).ToString();
          // With sName "/Type" and value "/Catalog" the key "/Type,/Catalog" adds "  7.7.2
          // Document Catalog"; names with no parent key, such as array items, get no hint.
          string sDescrKey = sName + "," + sPdfName;
          string sDescrStr = sName == "" || !m_NameDescrs.ContainsKey(sDescrKey)
            ? "" : "  " + m_NameDescrs[sDescrKey];
          m_LogFunc(string.Format("{0}{1}PdfName {2}{3}",
            sTitle, sPrintPrefix,  sPdfName, sDescrStr ));
          break;
        case PdfObject.ARRAY:
          PdfArray pdfArr = (PdfArray)pdfObj;
          m_LogFunc(string.Format("{0}{1}PdfArray, {2} items",
            sTitle, sPrintPrefix, pdfArr.Size));
          // Items are listed only while budget remains; their prefix is parent "." index, e.g.
          // "5.2", with no key name.
          if (iMaxRecurs > 0)
          {
            for (int CurrIdx = 0; CurrIdx < pdfArr.Size; CurrIdx++)
            {
              string sPrintCurrPrefix = bParmPrefix
                ? string.Format("{0}.{1}", sParmPrefix, CurrIdx)
                : string.Format("{0}", CurrIdx);
              PdfObject pdfObj2 = pdfArr[CurrIdx];
              LogPdfObject(pdfObj2, "", sPrintCurrPrefix, iMaxRecurs - 1);
            }
          }
          break;
        case PdfObject.DICTIONARY:
          {
          PdfDictionary pdfDict = (PdfDictionary)pdfObj;
          LogPdfObject_dict(pdfDict, sTitle, sParmPrefix, iMaxRecurs, true);
          }
          break;
        case PdfObject.STREAM:
          {
          PdfStream pdfStream = (PdfStream)pdfObj;
          m_LogFunc(string.Format("{0}{1}PdfStream, {2} dict items",
            sTitle, sPrintPrefix, pdfStream.Size));

          // Only the stream's dictionary entries are logged, not its data.
          LogPdfObject_dict(pdfStream, "", sParmPrefix, iMaxRecurs, false);
          }
          break;
        case PdfObject.NULL:
          m_LogFunc(string.Format("{0}{1}PdfNull", sTitle, sPrintPrefix ));
          break;
        case PdfObject.INDIRECT:
          {
          PdfIndirectReference pdfIndRef = (PdfIndirectReference)pdfObj;
          // The reference is resolved before the budget check, so the target is read even when
          // only the reference line is printed.
          PdfObject pdfObj2 = PdfReader.GetPdfObject(pdfIndRef as PrIndirectReference);
          string sIndRefMess = string.Format("{0}{1}{2} {3}",
            sTitle, sPrintPrefix,
            pdfIndRef is PrIndirectReference ? "PRIndirectReference" : "PdfIndirectReference",
            pdfIndRef.ToString()
            );
          if (iMaxRecurs == 0)
          { m_LogFunc(sIndRefMess); }
          else
          { LogPdfObject(pdfObj2, sIndRefMess + " -> ", "", 0); }
          }
          break;
        // Operators returned by PdfContentParser have this type; CmndDescr adds the description.
        case PdfContentParser.COMMAND_TYPE:
          {
          String sPdfOp = pdfObj.ToString();
          m_LogFunc(string.Format("{0}{1}Command {2}",
            sTitle, sPrintPrefix, CmndDescr(sPdfOp) ));
          }
          break;
        default:
          // Any other type prints its numeric type code and its printed form.
          m_LogFunc(string.Format("{0}{1}(Type {2}) {3}",
            sTitle, sPrintPrefix, pdfObj.Type, EZ_Std.ObjForPrint(pdfObj) ));
          break;
      }
      }
      catch(Exception exc)
      {
        // The error is logged under the same title and prefix, so one object that fails does not
        // stop the caller's loop over other objects.
        m_LogFunc(string.Format("{0}{1}Exc: {2}",
          sTitle, sPrintPrefix, exc.Message ));
      }
    }

    /// <summary>
    /// Display PDF objects, contents and  opcodes in a PDF file.
    /// </summary>
    public void LogPdfReader(PdfReader pdfReader) {
      // The whole dump runs in one try, so an exception here ends all remaining output after
      // logging its message.
      try
      {

      // Depth 3 expands the catalog and two more levels of nested objects below it.
      LogPdfObject((PdfObject)pdfReader.Catalog, "PDF Catalog (see 7.7.2): ", "", 3);

      m_LogFunc("");
      m_LogFunc("PDF Info.");
      // Depth 1 logs each Info entry on one line without expanding nested objects.
      LogDictEn(((IDictionary)pdfReader.Info).GetEnumerator(), "", 1, true);

      m_LogFunc("");
      m_LogFunc("PDF objects.");
      // Each cross-reference slot from 0 to XrefSize-1 is logged with its number as the prefix.
      for (int iObjNr = 0; iObjNr < pdfReader.XrefSize; iObjNr++)
      {
        m_LogFunc("");
        LogPdfObject(pdfReader.GetPdfObject(iObjNr),
          "", string.Format("{0}", iObjNr),
          3);
      }

      // Loop over the pages and their contents, printing parsed output
      m_LogFunc("");
      // PageNr starts on 1
      m_LogFunc(string.Format("PDF {0} pages.", pdfReader.NumberOfPages));
      for (int PageNr = 1; PageNr <= pdfReader.NumberOfPages; PageNr++)
      {
        // The page's content bytes are tokenised and parsed one operator group at a time.
        PdfContentParser pdfContParser
          = new PdfContentParser(new PrTokeniser(pdfReader.GetPageContent(PageNr, pdfReader.SafeFile)));

        m_LogFunc("");
        m_LogFunc(string.Format("Page {0}, ({1}).",
          PageNr, pdfReader.GetPageOrigRef(PageNr).ToString() ));

        //*** Loop over the objects (operands and operators)
        // Specifications apply
        //   7.8.2, see 8.5.5.14 8.7.2 8.8
        int ObjGrpNr = 0;
        while (true)
        {
          // Each Parse call returns the next operands followed by their operator; an empty list
          // means the content stream has ended.
          IList<PdfObject> parseContent = pdfContParser.Parse(null);

          int ObjNr = 0;
          if (parseContent.Count == 0) { break; }
          m_LogFunc("");
          foreach (Object itemObj in parseContent)
          {
            // "Pg2.5.1" means page 2, group 5, item 1 in that group.
            string sPrintPrefix = string.Format("Pg{0}.{1}.{2}",
              PageNr, ObjGrpNr, ObjNr++);
            PdfObject pdfObj = itemObj as PdfObject;
            if (itemObj != null)
            { LogPdfObject(pdfObj, "",
              sPrintPrefix, 3); }
            else
            { m_LogFunc(string.Format("{0} {1}",
              sPrintPrefix, EZ_Std.ObjForPrint(itemObj) )); }
          }
          // The group number rises with each Parse call, while ObjNr starts again at 0 for every
          // group.
          ObjGrpNr++;
        }
      }

      }
      catch(Exception exc)
      {
        m_LogFunc(string.Format("LogPdfReader Exc: {0}",
          exc.Message ));
      }
    }

  }
}
