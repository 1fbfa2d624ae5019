/*
 * Exports the active Word document to PDF together with a WMV taken from the current media, driven
 * from Do. Do asks for an output name through a save dialog and collects the time stamps of the
 * play controls found in the document. It then packs paths, the player, the writer and the time
 * list into a ProgressPdfParams and hands them to a modal progress form that does the export. The
 * chosen output path is kept in a field, because the cleanup step builds every temporary and WMV
 * file name from it. Cleanup runs on every path that reaches the export stage, and also deletes
 * the output when the export failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PelviVan.Properties;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;

namespace PelviVan
{
  class ExportPdfProcess
  {
    private readonly Player                 m_PdfExpPlayer;
    private readonly ASFWriter              m_PdfExpAsfWriter;
    private readonly string                 m_PdfExpMediaFile;
    private          NorvaLia.Options.PdfExpType    m_PdfExpType;
    /// <summary>
    /// Set by Do before any call to RestoreStateAfterExportPdf, which builds the names of the _temp
    /// and .WMV files it removes from this path.
    /// </summary>
    private          string                 m_PdfOutFile              = String.Empty;
    /// <summary>
    /// When embedded, the WMV is written next to the PDF with the same base name; otherwise
    /// m_PdfExpOutWmvLocation names where it goes.
    /// </summary>
    private          bool                   m_PdfExpWmvEmbedded       = false;
    private          string                 m_PdfExpOutWmvLocation    = String.Empty;
    
    #region constructor
    internal ExportPdfProcess(Player player, ASFWriter asfWriter, String activeMediaFile)
    {
      m_PdfExpPlayer = player;
      m_PdfExpAsfWriter = asfWriter;
      m_PdfExpMediaFile = activeMediaFile;
    }
    #endregion //constructor

    #region main
    /// <summary>
    /// Runs the whole export against the document active in the given Word instance; every outcome,
    /// including cancel and failure, is reported to the user here with a message box rather than
    /// thrown.
    /// </summary>
    internal void Do(Word.Application word)
    {
      m_PdfExpType = NorvaLia.Options.GetPdfExpType();
      Word.Document doc = word.ActiveDocument;
      NorvaLia.Logger.OutputString("ExportPdfProcess.Do, algorithm: " + m_PdfExpType.ToString());
      // The default name sits beside the document, e.g. C:\Docs\Report.docx gives
      // C:\Docs\Report_exppdf.pdf.
      m_PdfOutFile = Path.Combine(doc.Path, Path.GetFileNameWithoutExtension(doc.Name)+ "_exppdf.pdf");
      NorvaLia.Logger.OutputString("GetFileName");
      try
      {
        if(!GetSaveFileName("PDF files|*.PDF||", "Export to PDF", "PDF", ref m_PdfOutFile, ref m_PdfExpOutWmvLocation, ref m_PdfExpWmvEmbedded))
        {
          NorvaLia.Logger.OutputString("GetFileName cancelled");
          return; //export cancelled;
        }
        // Without embedding the dialog must supply a WMV location; an empty one is turned into an
        // error message by the catch below.
        if(!m_PdfExpWmvEmbedded && m_PdfExpOutWmvLocation.Length == 0)
          throw new Exception(Resources.ExportPdfEmtyWMVFileName);
      }
      catch(Exception ex)
      {
        NorvaLia.Logger.OutputExceptionPnt(ex, "DB5AGCW3LIG4CTE3");
        Utils.ShowMessageBox(MessageBoxIcon.Error, ex.Message);
        // Returning here needs no Word cleanup, since screen updating has not been turned off yet.
        return;
      }
      NorvaLia.Logger.OutputString("Entered file name: [{0}]", m_PdfOutFile);
      // A name typed without an extension gets one, e.g. C:\Docs\out becomes C:\Docs\out.PDF.
      if(Path.GetExtension(m_PdfOutFile).Length == 0)
        m_PdfOutFile = Path.ChangeExtension(m_PdfOutFile, ".PDF");
      NorvaLia.Logger.OutputString("Export to:         [{0}]", m_PdfOutFile);
      word.ScreenRefresh();
      // Screen updating stays off until RestoreStateAfterExportPdf calls Globals.RestoreWordState,
      // so every exit after this point goes through that method.
      word.ScreenUpdating = false;

      ProgressPdfParams sp = new ProgressPdfParams();

      try
      {
        Dictionary<UInt64, DCRTimes> time_list = new Dictionary<ulong, DCRTimes>();
        NorvaLia.Logger.OutputString("Get Times");
        // An empty time list is not an error; only a failure to reach the shapes aborts.
        if(!LoadButtonsBM(doc, time_list))
          throw new Exception(Resources.ExpErrorControl);

        sp.Word      = word;
        sp.player    = m_PdfExpPlayer;
        sp.AsfWriter = m_PdfExpAsfWriter;
        // An embedded WMV takes the PDF name with a .WMV extension, which is also the name cleanup
        // deletes after a successful embedded export.
        if(m_PdfExpWmvEmbedded)
          sp.OutWmv = Path.ChangeExtension(m_PdfOutFile, ".WMV");
        else
          sp.OutWmv = m_PdfExpOutWmvLocation;
        sp.InpDoc  = doc.FullName;
        sp.InpDcr  = m_PdfExpMediaFile;
        sp.OutPdf  = m_PdfOutFile;
        // Intermediate files share the PDF base name: for C:\Docs\out.PDF and the RTF type this
        // gives C:\Docs\out_temp.RTF and C:\Docs\out_temp.DOC, the same names
        // RestoreStateAfterExportPdf removes.
        sp.TmpRtfOrPdf = Path.Combine(Path.GetDirectoryName(m_PdfOutFile), Path.GetFileNameWithoutExtension(m_PdfOutFile) + ((m_PdfExpType == NorvaLia.Options.PdfExpType.RTF) ? "_temp.RTF" : "_temp.PDF"));
        sp.TmpDoc  = Path.ChangeExtension(sp.TmpRtfOrPdf, ".DOC");

        sp.TimeList = time_list;
        sp.ExpType = m_PdfExpType;
        sp.IsEmbedded = m_PdfExpWmvEmbedded;

        ProgressPdfForm form = new ProgressPdfForm();
        form._params = sp;
        // The form runs the export and reports back through the params object; its Cancelled,
        // IsError, TryOtherAlgorithm and Error fields are read after the dialog closes.
        form.ShowDialog();
        form.Dispose();
        if(form._params.Cancelled || form._params.IsError)
        {
          // Cleanup with the error flag runs before any message, so the partial PDF and WMV are
          // already removed when the user sees it.
          RestoreStateAfterExportPdf(word, true);
          if(form._params.Cancelled)
          {
            Utils.ShowMessageBox(MessageBoxIcon.Exclamation, Resources.PDFErrorAborted);
          }
          else
          if (form._params.TryOtherAlgorithm)
          {
             // Pressing OK starts the configurator with the /Media argument; Cancel just ends the
             // export.
             if (Utils.ShowMessageBox(MessageBoxButtons.OKCancel, MessageBoxIcon.Error, Resources.PDFErrorExporting, form._params.Error) == DialogResult.OK)
             {
                Globals.ThisAddIn.RunConfigurator("/Media");
             }
          }
          else if (!sp.NoMessages)
          {
            Utils.ShowMessageBox(MessageBoxIcon.Error, Resources.PDFErrorExporting, form._params.Error);
          }
          return;
        }
      }
      catch(Exception ex)
      {
        NorvaLia.Logger.OutputExceptionPnt(ex, "V9GAVJI2PRN88VFS");
        RestoreStateAfterExportPdf(word, true);
        Utils.ShowMessageBox(MessageBoxIcon.Error, Resources.PDFErrorExporting, ex.Message);
        return;
      }
      // On success, cleanup keeps the PDF and removes only the temporaries and, for an embedded
      // export, the separate WMV.
      RestoreStateAfterExportPdf(word, false);
      Utils.ShowMessageBox(MessageBoxIcon.Information, Resources.PDFSuccess);
      NorvaLia.Logger.OutputString("ClickExportPDF.Done.");
    }
    #endregion //main

    #region auxulary
    /// <summary>
    /// Adds one play control's time stamp to times if the shape is such a control. Shapes that are
    /// not controls, or whose OLE object is missing or of another type, are skipped with true.
    /// False comes only from an exception while mapping the time. The index only labels log lines.
    /// </summary>
    private bool LoadButtonBM(Word.InlineShape shape, Dictionary<UInt64, DCRTimes> times, int index)
    {
      if(Globals.IsHCControl(shape))
      {
        if(shape.OLEFormat == null)
        {
          NorvaLia.Logger.OutputString("Shape {0}. OLE interface is phantom.", index);
          return true;
        }
        WelroRex.CALRAFENPlayCtrl ctrl = (shape.OLEFormat.Object as WelroRex.CALRAFENPlayCtrl);//no need for Release;
        if(ctrl == null)
        {
          NorvaLia.Logger.OutputString("Shape {0}. OLE interface is null.", index);
          return true;
        }
        UInt64 utime = ctrl.Time;
        try
        {
          double vid_sec;
          int page;
          // The time is recorded only when the player maps it to a video second and page; if two
          // controls carry the same time, the first one seen is kept.
          if(m_PdfExpPlayer.GetPosFromTime(utime, out vid_sec, out page) && !times.ContainsKey(utime))
            times.Add(utime, new DCRTimes(ctrl.Name, vid_sec, utime, page));
        }
        catch(Exception ex)
        {
          NorvaLia.Logger.OutputExceptionPnt(ex, "7SSZ7SYTJ5K56TZE");
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Fills times from inline shapes in the document body, then from inline shapes inside floating
    /// text boxes, numbering them with one running index. Returns false when the shape collection
    /// is unavailable or a call throws; a control whose mapping throws is logged and skipped while
    /// the scan goes on.
    /// </summary>
    private bool LoadButtonsBM(Word.Document doc, Dictionary<UInt64, DCRTimes> times)
    {
      try
      {
        Word.InlineShapes shapes = doc.InlineShapes;
        if(shapes == null)
        {
          NorvaLia.Logger.OutputString("Error on get shapes from document. Interface not available.");
          return false;
        }
        int i = 0;
        foreach(Word.InlineShape shape in shapes)
        {
          LoadButtonBM(shape, times, i++);
        }
        foreach(Word.Shape shape in doc.Shapes)
        {
          // Other floating shape types are not searched.
          if(shape.Type == Office.MsoShapeType.msoTextBox)
          {
            foreach(Word.InlineShape inline in shape.TextFrame.ContainingRange.InlineShapes)
            {
              LoadButtonBM(inline, times, i++);
            }
          }
        }
      }
      catch(Exception ex)
      {
        NorvaLia.Logger.OutputExceptionPnt(ex, "ZGSBW2EDPGH33HBU");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Removes the intermediates named after m_PdfOutFile, then restores Word's screen state. With
    /// bWasErr the PDF and the sibling WMV are removed as well; on success the sibling WMV is
    /// removed only for an embedded export. Each deletion goes through DeleteFileIfNoSaveTmpMode.
    /// </summary>
    private void RestoreStateAfterExportPdf(Word.Application word, bool bWasErr)
    {
      // Full path without extension, e.g. C:\Docs\out.PDF gives C:\Docs\out.
      string partMask = Path.Combine(Path.GetDirectoryName(m_PdfOutFile), Path.GetFileNameWithoutExtension(m_PdfOutFile));
      // Both temp variants are passed for deletion whatever the export type was.
      NorvaLia.Options.DeleteFileIfNoSaveTmpMode(partMask + "_temp.PDF");
      NorvaLia.Options.DeleteFileIfNoSaveTmpMode(partMask + "_temp.RTF");
      NorvaLia.Options.DeleteFileIfNoSaveTmpMode(partMask + "_temp.DOC");
      if (bWasErr)
      {
        NorvaLia.Options.DeleteFileIfNoSaveTmpMode(m_PdfOutFile);
      }
      if (bWasErr || m_PdfExpWmvEmbedded)
      {
         NorvaLia.Options.DeleteFileIfNoSaveTmpMode(partMask + ".WMV");
      }
      Globals.RestoreWordState(word);
    }
    #endregion //auxulary

    #region dialog helpers
    /// <summary>
    /// Shows the PDF save dialog preset from stored options and returns false on Cancel, Abort or
    /// No. On acceptance it writes back the file name, the trimmed WMV location and the embed
    /// choice, and stores the location as the current option. A non-empty location chosen without
    /// embedding is also recorded in a list of recent locations.
    /// </summary>
    internal static bool GetSaveFileName(string filters, string title, string ext, ref string outFN, ref string outLocation, ref bool IsEmbed)
    {
       SaveFileDialogForPDF dlg = new SaveFileDialogForPDF();
       dlg.DefaultExt         = ext;
       dlg.Filter             = filters;
       dlg.Title              = title;
       dlg.FileName           = outFN;
       dlg.WmvLocation        = NorvaLia.Options.m_stringOpts[NorvaLia.OptionsValue.PDF_WMV_Location];
       dlg.WmvLocationSet     = NorvaLia.Options.m_stringsOpts[NorvaLia.OptionsValue.PDF_WMV_Locations];
       dlg.InitialDirectory   = Path.GetDirectoryName(outFN);

       DialogResult result    = dlg.ShowDialog();
       if(result == DialogResult.Cancel || result == DialogResult.Abort || result == DialogResult.No)
        return false;

      outFN             = dlg.FileName;
      outLocation       = dlg.WmvLocation.Trim();
      IsEmbed           = dlg.IsEmbedded;
      // The location is stored even when it is empty or the WMV is embedded.
      NorvaLia.Options.m_stringOpts[NorvaLia.OptionsValue.PDF_WMV_Location]     = outLocation;
      if (IsEmbed)
        return true;

      if (outLocation.Length == 0)
        return true; //No assingment for value, do not touch anything

      //insert current WMV location at front of the preference array unless already present. Delete all wich extra over 8
      List<string> locations = new List<string>(dlg.WmvLocationSet);
      // The comparison ignores case, so an existing entry is left where it is rather than moved to
      // the front.
      foreach (string previous in locations)
      {
        if (string.Compare(previous, outLocation, true) == 0)
           return true; //nothing to do, current location already in the list
      }

      // Newest first, capped at 8: with eight stored entries, inserting a new one pushes the old
      // last entry to index 8, where it is removed.
      locations.Insert(0, outLocation); 
      while (locations.Count > 8)
       locations.RemoveAt(8);

      NorvaLia.Options.m_stringsOpts[NorvaLia.OptionsValue.PDF_WMV_Locations] = locations.ToArray();
      return true;
    }
    #endregion //dialog helpers
  }
}
