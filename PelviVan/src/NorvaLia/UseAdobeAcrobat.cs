using System;
using System.Runtime.InteropServices;

namespace NorvaLia {
  /// <summary>
  /// User AA to convert to PDF, uses AA (Adobe Acrobat).
  ///   See http://www.adobe.com/support/downloads/detail.jsp?ftpID=2300
  ///       http://www.adobe.com/devnet/acrobat/pdfs/API_guide.pdf
  /// </summary>
  public class UseAdobeAcrobat: IDisposable
  {
    /// <summary>
    /// The numeric values are fixed, so callers may store or compare them as integers.
    /// </summary>
    public enum UaaResult
    {
      UaaNormal = 0,
      UaaUnableOpen = 1,
      UaaUnableSave = 2,
      UaaAcrobatNoInst = 3,
      UaaUnableRunAcrobat = 4,
      UaaUnexpErr = 5
    }

    public delegate void UaaLogFunc(string sMess);

    private UaaLogFunc m_LogFunc;
    private Acrobat.CAcroApp m_cAcroApp;
    private Acrobat.CAcroAVDoc m_cAcroAVDoc;
    private Acrobat.CAcroPDDoc m_cAcroPDDoc;
    public Exception m_Exc;

    public UseAdobeAcrobat(UaaLogFunc logFunc)
    {
      m_LogFunc = logFunc;
    }

    /// <summary>
    /// This function will close the connection to Adobe Acrobat.
    /// </summary>
    void IDisposable.Dispose()
    {
      UaaCloseAll();
    }

    private void LogMess(string sMess)
    {
      if (m_LogFunc != null) { m_LogFunc(sMess); }
    }

    private delegate bool UaaBoolFunc();

    /// <summary>
    /// Runs an Acrobat call with log lines before and after it. It returns true only when the call
    /// returns true. An exception is saved in m_Exc and the call counts as failed; a plain false
    /// result leaves m_Exc unchanged.
    /// </summary>
    private bool UaaCallFuncAndLog(UaaBoolFunc func, string sFuncName)
    {
      LogMess("Before " + sFuncName);
      try
      {
        if (func()) { LogMess("After  " + sFuncName + " - normal"); return true; }
        else
        {
          // Exit is logged as expected when it returns false, so that result is not reported as an
          // ordinary error.
          if (sFuncName == "Acrobat.CAcroApp.Exit")
          LogMess("After  " + sFuncName + " - error (this is expected)");
          else
          LogMess("After  " + sFuncName + " - error");
        }
      }
      catch (Exception exc)
      {
        LogMess("After  " + sFuncName + " - exception");
        LogMess(exc.ToString());
        m_Exc = exc;
      }
      return false;
    }

    /// <summary>
    /// Close current file, if any.
    /// </summary>
    public void UaaCloseCurrFile()
    {
      // Close(1) is called only when a document is open. Both document fields are always cleared
      // afterwards, even if Close fails.
      if (m_cAcroAVDoc != null)
      UaaCallFuncAndLog(
        delegate() { return m_cAcroAVDoc.Close(1); },
        "Acrobat.CAcroAVDoc.Close");
      m_cAcroAVDoc = null;
      m_cAcroPDDoc = null;
    }

    /// <summary>
    /// Stops old connection to Adobe Acrobat, if any.
    /// Note: This code doesn't run a second instance of Acrobat if there is
    /// already one instance.
    /// </summary>
    public void UaaCloseAll()
    {
      // The open file is closed before the application, and the application's documents are closed
      // before it is hidden and exited.
      UaaCloseCurrFile();
      if (m_cAcroApp == null) { return; }

      UaaCallFuncAndLog(
        delegate() { return m_cAcroApp.CloseAllDocs(); },
        "Acrobat.CAcroApp.CloseAllDocs");

      {
        UaaCallFuncAndLog(
          delegate() { return m_cAcroApp.Hide(); },
          "Acrobat.CAcroApp.Hide");
      }
      UaaCallFuncAndLog(
        delegate() { return m_cAcroApp.Exit(); },
        "Acrobat.CAcroApp.Exit");

      m_cAcroApp = null;
      // Collecting lets the released COM wrappers be finalised now, rather than holding the
      // Acrobat process until a later collection.
      GC.Collect();
    }
    
    /// <summary>
    /// Open existing file to convert to PDF.
    /// </summary>
    /// <param name="sSrcFile"> File input. May be DOC. </param>
    /// <param name="sDestFile"> File output. Must be PDF. </param>
    /// <returns> Error result if failed. </returns>
    public UaaResult UaaConvertFileToPdf(string sSrcFile, string sDestFile)
    {
      // Any file left open by an earlier call is closed first, and m_Exc is cleared so the checks
      // below see only errors from this call.
      UaaCloseCurrFile();
      m_Exc = null;

      try
      {
        // Open new instance of Acrobat if first time.
        if ( m_cAcroApp == null
          && !UaaCallFuncAndLog(
          delegate()
          { m_cAcroApp = CALRAFEN.ComServer.Create<Acrobat.CAcroApp>(typeof(Acrobat.AcroAppClass).GUID, () => new Acrobat.AcroAppClass()); return true; }
          , "new Acrobat.AcroAppClass"
          ))
        {
          COMException comExc = m_Exc as COMException;
          // Only this COM error code is mapped to "not installed"; any other failure to create the
          // application becomes UaaUnableRunAcrobat.
          if(comExc != null && comExc.ErrorCode == -2147221164)
          return UaaResult.UaaAcrobatNoInst;
          else
          return UaaResult.UaaUnableRunAcrobat;
        }

        m_cAcroAVDoc = CALRAFEN.ComServer.Create<Acrobat.CAcroAVDoc>(typeof(Acrobat.AcroAVDocClass).GUID, () => new Acrobat.AcroAVDocClass());

        if(!UaaCallFuncAndLog(
          delegate()
          { return m_cAcroAVDoc.Open(sSrcFile, null); }
          , "Acrobat.CAcroAVDoc.Open(" + sSrcFile + ")"
          ))
        {
          // A false return with no exception means Acrobat refused the file; an exception means an
          // unexpected error.
          return m_Exc == null
            ? UaaResult.UaaUnableOpen : UaaResult.UaaUnexpErr;
        }

        m_cAcroPDDoc = (Acrobat.CAcroPDDoc)m_cAcroAVDoc.GetPDDoc();
        if(!UaaCallFuncAndLog(
          delegate()
          { return m_cAcroPDDoc.Save((short)1, sDestFile); }
          , "Acrobat.CAcroPDDoc.Save(" + sDestFile + ")"
          ))
        {
          UaaCloseCurrFile();
          return m_Exc == null
            ? UaaResult.UaaUnableSave : UaaResult.UaaUnexpErr;
        }

        // The file is closed on success as well; the Acrobat application stays running for the
        // next conversion until UaaCloseAll.
        UaaCloseCurrFile();
        return UaaResult.UaaNormal;
      }
      catch (Exception exc)
      {
        LogMess("Unexpected exception in UseAdobeAcrobat.UaaConvertFileToPdf");
        LogMess(exc.ToString());
        m_Exc = exc;
      }
      return UaaResult.UaaUnexpErr;
    }
  }      
}
