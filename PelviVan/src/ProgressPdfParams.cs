/*
 * Carries inputs and results between ExportPdfProcess.Do and the progress form: paths, the Word,
 * player and writer objects, the time list and the export type go in; error, cancel and retry
 * flags come out.
 */
using System;
using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;

namespace PelviVan
{
  class ProgressPdfParams
  {
    public string InpDoc       = string.Empty;
    public string InpDcr       = string.Empty;
    public string OutPdf       = string.Empty;
    public string TmpRtfOrPdf  = string.Empty;
    public string TmpDoc       = string.Empty;
    public string OutWmv       = string.Empty;
    /// <summary>
    /// IsError starts true, so the form must clear it for Do to treat the export as successful.
    /// </summary>
    public bool   IsError      = true;
    public string Error        = string.Empty;
    public bool   IsEmbedded   = true;

    public Word.Application Word                          = null;
    public Player                                  player = null;
    public ASFWriter                            AsfWriter = null;
    public bool TryOtherAlgorithm                             = false;
    public bool Cancelled                                     = false;
    public Dictionary<UInt64, DCRTimes>            TimeList   = null;
    public NorvaLia.Options.PdfExpType              ExpType;
    public bool                                    NoMessages = false;
  }
}
