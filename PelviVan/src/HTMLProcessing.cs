/*
 * Turns a temporary HTML page into a web page linked to a media file, with buttons and marker
 * lists that seek within that media. Each `<object>` whose classid equals INPLACE_BT_CLSID has a
 * 64-bit time read from its TimeLo/TimeHi params. That time is looked up in the DCRTimes list, and
 * the object is replaced by a button that passes the marker's index or position to page script.
 * ProcessFileH and ProcessFileV write a content page with an injected script plus player/index
 * pages filled from resource templates. ProcessFile34 instead merges blocks cut from
 * BaseExportPage.html, found beside the assembly, into one page. Each process method first fills
 * the shared video size fields, which the writer methods then read for player and frame
 * dimensions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PelviVan.Properties;
using NorvaLia;

namespace PelviVan {
    /// <summary>
    /// Holds the output paths, marker list and options for one conversion; the public writer
    /// methods depend on m_iVideoWidth/m_iVideoHeight, so they give sized players only after a
    /// process method has run CalcPageVideoSize.
    /// </summary>
    class HTMLProcessing {
        /// <summary>
        /// Final page: ProcessFile34 and the WMP/index writers write here, never the temp input.
        /// </summary>
        private readonly string m_sMainHtmlFileName;
        /// <summary>
        /// Input page read by all three process methods; it is only read, never overwritten.
        /// </summary>
        private readonly string m_sTempHtmlFileName;
        private readonly string m_sMediaFileName;
        private readonly string m_sWebLocation;
        /// <summary>
        /// Derived in the constructor from the main file name with a "_wmp.HTML" suffix; only the
        /// horizontal layout writes it.
        /// </summary>
        private readonly string m_sWmpFrameFileName;
        /// <summary>
        /// Derived like m_sWmpFrameFileName with a "_content.HTML" suffix; ProcessFileH and
        /// ProcessFileV write the button-converted page here.
        /// </summary>
        private readonly string m_sContentFrameFileName;

        /// <summary>
        /// Markers matched by exact Time against the value decoded from each object's params; the
        /// first match wins.
        /// </summary>
        private readonly List<DCRTimes> m_TimeList;
        private readonly DcrConvParams m_ConvParams;

        /// <summary>
        /// Read once from the options at construction; FormatCaption appends a clock time only when
        /// this is set and the time is nonzero.
        /// </summary>
        private readonly bool m_includeTime;
        /// <summary>
        /// Adds the date after the time; it has no effect unless m_includeTime is also set.
        /// </summary>
        private readonly bool m_includeDate;

        /// <summary>
        /// Added to the video height for the player object so its control bar fits, e.g. video
        /// height 480 gives a player height of 544.
        /// </summary>
        private const int c_iWmpCntrlsHeight = 64;
        /// <summary>
        /// Extra height added on top of the player height for the index frame layout.
        /// </summary>
        private const int c_iFrameHeight     = 24;

        /// <summary>
        /// Filled by CalcPageVideoSize; 0 means no video, and the writers then keep the template's
        /// default sizes.
        /// </summary>
        private int m_iVideoWidth;
        private int m_iVideoHeight;

        /// <summary>
        /// Groups: 1 is "&lt;object", 2 is the optional quoted classid value (quotes included), 3
        /// is the id word and 4 is "&lt;/object&gt;". Singleline lets an object span lines, and the
        /// lazy .*? keeps each match inside one object.
        /// </summary>
        private const string OBJECT_EXPR = @"(<object).*?classid=(""[^""]*"")?.*?id=(\w+).*?(</object>)";
        private const string INPLACE_BT_CLSID = "CLSID:A0418111-CD85-4969-8385-297EC9EBB3A8";
        // Indexes:   0         1       1   2   2  3            43            3            34
        // idx        01234567890123456789012345678901234567890123456789012345678901234567890123456789

        private const string BODY_EXPR = "<body(.*?)</body>";
        /// <summary>
        /// {0} and {1} both receive the HTML-encoded caption, and {2} is the index handed to
        /// StartMeUp: a marker's real index, 100001 or 100002 for before/after markers, or -1 when
        /// no time matched.
        /// </summary>
        private const string INPLACE_BT_CHUNK = "<INPUT TYPE=\"BUTTON\" NAME=\"{0}\" VALUE=\"{1}\" OnClick='StartMeUp({2})'>";

        /// <summary>
        /// Used by the horizontal WMP frame; the select gets its options from the script built in
        /// WriteWMPResourceToFileH.
        /// </summary>
        private const string WMP_MARKERS = "Markers: <select ID=\"IDMarkers\" name=\"NameMarkers\" onChange=\"OnSelChange();\"/>";
        private const string WMP_MARKERS_HEADER = "<ul class=\"wmpmarkers\">";
        private const string WMP_MARKERS_FOOTER = "</ul>";
        /// <summary>
        /// Replaces the marker header when the time list is empty, and the marker list/array
        /// placeholders are then left empty.
        /// </summary>
        private const string WMP_NOMARKERS = "<div id=divNoMarker size=150>The markers do not exist.</div>";

        // ================================================================================

        public HTMLProcessing(string sOutHtmlMain, string sOutHtmlTmp, string sOutWmv, string sWebLocation, List<DCRTimes> TimeList, DcrConvParams ConvParms) {
            // Strips only the extension, so "C:\out\page.htm" yields "C:\out\page", giving
            // "C:\out\page_wmp.HTML" and "C:\out\page_content.HTML".
            string sFnWoutExt = Path.Combine(Path.GetDirectoryName(sOutHtmlMain), Path.GetFileNameWithoutExtension(sOutHtmlMain));
            m_sMainHtmlFileName = sOutHtmlMain; m_sTempHtmlFileName = sOutHtmlTmp; m_sMediaFileName = sOutWmv; m_sWebLocation = sWebLocation;
            m_sWmpFrameFileName = sFnWoutExt + "_wmp.HTML"; m_sContentFrameFileName = sFnWoutExt + "_content.HTML";
            m_TimeList = TimeList; m_ConvParams = ConvParms;
            // The option values are ints; any nonzero value turns the flag on.
            m_includeTime = Convert.ToBoolean(Options.m_intOpts[OptionsValue.EmbBrowserCaptIncTime]);
            m_includeDate = Convert.ToBoolean(Options.m_intOpts[OptionsValue.EmbBrowserCaptIncDate]);
        }

        /// <summary>
        /// Reads the whole file in the system default code page and turns each right single quote
        /// (’) into a space.
        /// </summary>
        public static string ReadBufferFromFile(string filename) {
            using (StreamReader sr = new StreamReader(filename, Encoding.Default)) {
                return (sr.ReadToEnd().Replace('’', ' '));
            }
        }

        /// <summary>
        /// A size of 0 writes the whole buffer; any other size writes only the first size
        /// characters and needs size &lt;= buffer.Length. The file is overwritten, not appended.
        /// </summary>
        public static void WriteBufferToFile(string buffer, string filename, int size) {
            using (StreamWriter sw = new StreamWriter(filename, false, Encoding.Default)) {
                sw.Write(buffer.ToCharArray(), 0, (0 == size) ? buffer.Length : size);
            }
        }

        public static string AddSlashIfNeed(string sUrl) {
            if (0 == sUrl.Length) return (sUrl);

            char chLastChar = sUrl[sUrl.Length - 1];
            if (!(('\\' == chLastChar) || ('/' == chLastChar)))
                sUrl = sUrl + "/";

            return (sUrl);
        }

        /// <summary>
        /// Without video the size is 0x0. Otherwise a percentage in the iframe option scales the
        /// real size, e.g. "width: 60%" with a 640x480 video gives 384x288. Failing that, an "N *
        /// M" pair sets an absolute size, e.g. "60*  80" gives 60x80. With neither, the native
        /// video size is used. The percentage test runs first, so it wins when both forms appear.
        /// </summary>
        private void CalcPageVideoSize(DcrConvParams FmtParms, out int iWidth, out int iHeight) {
            string pars = Options.m_stringOpts[OptionsValue.HtmlExportEmbBrIfrmParams];
            if (!FmtParms.bConvVideo) {
                iWidth = 0; iHeight = 0;
            } else {
                EZ_Std.RegExpInfo();

                // "width:  60%"
                Match regExp = Regex.Match(pars, @"([0-9]+)%");
                if (regExp.Success) {
                    int iScale = EZ_Std.ConvStrToInt32(regExp.Groups[1].Captures[0].Value, 10, "5M4B0UFVYE4KHH5C");
                    // Integer math multiplies before dividing, so 60% of 641 gives 384, not a
                    // value lost to early truncation.
                    iWidth = (FmtParms.iVideoWidth * iScale) / 100;
                    iHeight = (FmtParms.iVideoHeight * iScale) / 100;
                } else {
                    // "width:  60*  80"
                    regExp = Regex.Match(pars, @"([0-9]+)\s*\*\s*([0-9]+)");
                    if (regExp.Success) {
                        iWidth = EZ_Std.ConvStrToInt32(regExp.Groups[1].Captures[0].Value, 10, "ADIJ2C6G8KMO9TXJ");
                        iHeight = EZ_Std.ConvStrToInt32(regExp.Groups[2].Captures[0].Value, 10, "4TG01S2U8ZNPNINX");
                    } else {
                        iWidth = FmtParms.iVideoWidth;
                        iHeight = FmtParms.iVideoHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal layout: converts the buttons and injects the script into the content frame
        /// page, then writes the WMP frame page and the index page that holds both frames.
        /// </summary>
        public bool ProcessFileH() {
            Logger.OutputString("HTML process (horizontal)");
            string sAll = ReadBufferFromFile(m_sTempHtmlFileName);
            CalcPageVideoSize(m_ConvParams, out m_iVideoWidth, out m_iVideoHeight);

            Logger.OutputString("HTML process: parse MS Word html");
            // Replace inplace button(s)
            MatchCollection matches = Regex.Matches(sAll, OBJECT_EXPR, RegexOptions.Singleline);
            // Walks matches from last to first so that replacing a match, which changes the text
            // length, never shifts the Index of matches still to be processed.
            for (int i = matches.Count - 1; i >= 0; i--) {
                Match m = matches[i];
                // With OBJECT_EXPR the group count is always 5; the real filter is that group 2
                // captured a classid.
                if ((m.Groups.Count == 5) &&
                    m.Success &&
                    m.Groups[2].Success) {
                    string sClass = m.Groups[2].Captures[0].Value;
                    string sID = m.Groups[3].Captures[0].Value;
                    // The classid capture keeps its quotes, so they are trimmed before comparing
                    // against the constant.
                    if (sClass.Trim(new char[] { '"' }) == INPLACE_BT_CLSID) {
                        ulong time = ExtractBookmarkTimeFromParams(m.Captures[0].Value);
                        Logger.OutputString("HTML process: find marker time in dcr");
                        int idx = -1;
                        string sCaption = string.Empty;
                        // The loop stops at the first item with an equal Time whatever its kind.
                        // Before/after markers map to fixed indexes 100001/100002 that the page
                        // script must recognise; other items use their real index.
                        foreach (var item in m_TimeList) {
                            if (item.Time == time) {
                                sCaption = item.Name;

                                if (item.IsBefore) {
                                    idx = 100001;
                                    break;
                                } else if (item.IsAfter) {
                                    idx = 100002;
                                    break;
                                } else {
                                    idx = item._iRealIndex;
                                }

                                break;
                            }
                        }
                        // A missing time is only logged; the button is still emitted with index -1
                        // and an empty base caption.
                        if (idx < 0) Logger.OutputString("Time for {0} ({1}) not found", sCaption, sID);
                        sCaption = FormatCaption(sCaption, time);
                        Logger.OutputString("Found {0} ({1}) at: {2}, len: {3}", sCaption, sID, m.Index, m.Length);
                        // Removing the whole object and inserting at the same Index keeps the
                        // surrounding HTML intact.
                        sAll = sAll.Remove(m.Index, m.Length);
                        // The same encoded caption fills both the NAME and VALUE attributes of the
                        // button.
                        string sHtmlCaption = WebUtility.HtmlEncode(sCaption);
                        sAll = sAll.Insert(m.Index, string.Format(INPLACE_BT_CHUNK, sHtmlCaption, sHtmlCaption, idx));
                    }
                }
            }
            Logger.OutputString("HTML process: add events script");
            // Insert J-code
            Match m2 = Regex.Match(sAll, BODY_EXPR, RegexOptions.Singleline);
            // Group 1 runs from just after "<body" to just before "</body>", so inserting at its
            // end places the script immediately before the closing body tag. Nothing is inserted
            // if the page has no body pair.
            if (m2.Success && (m2.Groups[1].Success)) {
                string script;
                // A positive HtmlExportOldActiveX option selects the alternate script resource;
                // the same test picks the matching player templates in the writers.
                if (0 < Options.m_intOpts[OptionsValue.HtmlExportOldActiveX]) {
                    // Old old ActiveX (MCTableOfContent)
                    script = Resources.TextRtContentH_PlusMac;
                } else {
                    // old ActiveX (WindowsMediaPlayer)
                    script = Resources.TextRtContentH;
                }
                sAll = sAll.Insert(m2.Groups[1].Captures[0].Index + m2.Groups[1].Captures[0].Length, script);
            }
            Logger.OutputString("HTML process: write files");
            // The converted page always goes to the content frame file, never back to the temp
            // input.
            WriteBufferToFile(sAll, m_sContentFrameFileName, 0);

            WriteWMPResourceToFileH();
            WriteIndexResourceToFileH();
            Logger.OutputString("HTML process: done");
            return true;
        }

        /// <summary>
        /// Vertical layout: identical button conversion and script injection, but the main page
        /// comes from WriteWMPResourceToFileV and there is no separate WMP frame or index page.
        /// </summary>
        public bool ProcessFileV() {
            Logger.OutputString("HTML process (vertical)");
            string sAll = ReadBufferFromFile(m_sTempHtmlFileName);
            CalcPageVideoSize(m_ConvParams, out m_iVideoWidth, out m_iVideoHeight);

            Logger.OutputString("HTML process: parse MS Word html");
            // Replace inplace button(s)
            MatchCollection matches = Regex.Matches(sAll, OBJECT_EXPR, RegexOptions.Singleline);
            for (int i = matches.Count - 1; i >= 0; i--) {
                Match m = matches[i];
                if ((m.Groups.Count == 5) &&
                    m.Success &&
                    m.Groups[2].Success) {
                    string sClass = m.Groups[2].Captures[0].Value;
                    string sID = m.Groups[3].Captures[0].Value;
                    if (sClass.Trim(new char[] { '"' }) == INPLACE_BT_CLSID) {
                        ulong time = ExtractBookmarkTimeFromParams(m.Captures[0].Value);
                        Logger.OutputString("HTML process: find marker time in dcr");
                        int idx = -1;
                        string sCaption = string.Empty;
                        foreach (var item in m_TimeList) {
                            if (item.Time == time) {
                                sCaption = item.Name;

                                if (item.IsBefore) {
                                    idx = 100001;
                                    break;
                                } else if (item.IsAfter) {
                                    idx = 100002;
                                    break;
                                } else {
                                    idx = item._iRealIndex;
                                }
                                
                                break;
                            }
                        }
                        if (idx < 0) Logger.OutputString("Time for {0} ({1}) not found", sCaption, sID);
                        sCaption = FormatCaption(sCaption, time);
                        Logger.OutputString("Found {0} ({1}) at: {2}, len: {3}", sCaption, sID, m.Index, m.Length);
                        sAll = sAll.Remove(m.Index, m.Length);
                        string sHtmlCaption = WebUtility.HtmlEncode(sCaption);
                        sAll = sAll.Insert(m.Index, string.Format(INPLACE_BT_CHUNK, sHtmlCaption, sHtmlCaption, idx));
                    }
                }
            }
            Logger.OutputString("HTML process: add events script");
            // Insert J-code
            Match m2 = Regex.Match(sAll, BODY_EXPR, RegexOptions.Singleline);
            if (m2.Success && (m2.Groups[1].Success)) {
                string script;
                if (0 < Options.m_intOpts[OptionsValue.HtmlExportOldActiveX]) {
                    // Old old ActiveX (MCTableOfContent)
                    script = Resources.TextRtContentV_PlusMac;
                } else {
                    // old ActiveX (WindowsMediaPlayer)
                    script = Resources.TextRtContentV;
                }
                sAll = sAll.Insert(m2.Groups[1].Captures[0].Index + m2.Groups[1].Captures[0].Length, script);
            }
            Logger.OutputString("HTML process: write files");
            WriteBufferToFile(sAll, m_sContentFrameFileName, 0);

            WriteWMPResourceToFileV();
            Logger.OutputString("HTML process: done");
            return true;
        }

        /// <summary>
        /// Single-page output: converts buttons to ChgPlayPos calls, then grafts three template
        /// blocks into the page (one before &lt;/head&gt;, attributes into &lt;body&gt;, one before
        /// &lt;/body&gt;) and writes the result to the main file. Structural surprises throw
        /// instead of being skipped.
        /// </summary>
        public void ProcessFile34() {
            Logger.OutputString("HTML5 process");
            CalcPageVideoSize(m_ConvParams, out m_iVideoWidth, out m_iVideoHeight);

            // Read main file, make all replacements in the buffer and finally write in place
            string sAll = ReadBufferFromFile(m_sTempHtmlFileName);
            // The template must sit in the same directory as the assembly that defines this class.
            string sHTML_export_template_fn = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(this.GetType()).Location), @"BaseExportPage.html");
            string sHTML_export_template = ReadBufferFromFile(sHTML_export_template_fn);
            // Each block is cut out and adjusted for the media type and size by
            // ExtractBlockBetweenStrings, which throws unless each marker line appears exactly
            // once.
            string sBlockInsertBeforeHEAD = ExtractBlockBetweenStrings(sHTML_export_template,
                "<!-- block inserted before </head> - bgn -->", "<!-- block inserted before </head> - end -->");
            string sBlockCopiedBODY = ExtractBlockBetweenStrings(sHTML_export_template,
                "<!-- block replaced <body> - bgn -->", "<!-- block replaced <body> - end -->");
            string sBlockInsertBeforeTagBODY = ExtractBlockBetweenStrings(sHTML_export_template,
                "<!-- block inserted before </body> - bgn -->", "<!-- block inserted before </body> - end -->");

            EZ_Std.RegExpInfo();
            // Unlike OBJECT_EXPR, the classid here must be present and quoted, and the group holds
            // it without quotes.
            MatchCollection aMatchCollection = Regex.Matches(sAll, @"<object.+?classid=""([^""]+)"".+?</object>", RegexOptions.Singleline);
            // Reverse order again keeps the indexes of earlier matches valid while the text is
            // edited.
            for (int i = aMatchCollection.Count - 1; i >= 0; i--) {
                Match m = aMatchCollection[i];
                if (m.Groups[1].Captures[0].Value != INPLACE_BT_CLSID) continue;

                ulong time = ExtractBookmarkTimeFromParams(m.Captures[0].Value);

                string sCaption = null;
                double dPos = 0;
                foreach (var item in m_TimeList) {
                    if (item.Time == time) {
                        sCaption = item.Name;
                        // Before/after markers map to -1 and -2; any other marker passes its Pos.
                        dPos =
                            item.IsBefore ? -1d :
                            item.IsAfter ? -2d :
                            item.Pos;
                        break;
                    }
                }
                // Here an unknown time is fatal, unlike the H/V paths, which emit a -1 button.
                if (null == sCaption) {
                    Logger.OutputString("Time for bookmark not found: [{0}]", m.Captures[0].Value);
                    throw new Exception("Internal error 1S859LERHFD688N7");
                }
                // Double quotes become two single quotes before HTML-encoding so the caption
                // cannot end the value attribute.
                sCaption = WebUtility.HtmlEncode(FormatCaption(sCaption, time).Replace("\"", "''"));
                // One decimal in invariant culture, e.g. Pos 12.345 gives "12.3", so a comma never
                // appears inside the JS call.
                string sPos = dPos.ToString("F1", NumberFormatInfo.InvariantInfo);

                sAll = sAll.Remove(m.Index, m.Length).Insert(m.Index, string.Format(@"<input type=""button"" value=""{0}"" OnClick=""ChgPlayPos({1})"">", sCaption, sPos));
            }

            // Add doctype in a case of MS Word html removed it
            Match mDocType = Regex.Match(sHTML_export_template, @"^\s*(.+?)\s*$", RegexOptions.Multiline);
            string sDocType = mDocType.Groups[1].Captures[0].Value;
            // Only whitespace may come before the doctype here; any other prefix makes the doctype
            // be added again.
            mDocType = Regex.Match(sAll, @"^\s*" + StringAsSearchTemplate(sDocType));
            if (!mDocType.Success) {
                // The doctype goes at the very start, followed by CRLF.
                sAll = sAll.Insert(0, sDocType + "\r\n");
            }

            aMatchCollection = Regex.Matches(sAll, @"</head>");
            // Exactly one </head> is required; zero or several throw, so the head block is never
            // inserted twice.
            if (1 != aMatchCollection.Count) {
                throw new Exception("Internal error UGCXL74KGM5V0ZIF");
            }
            // Inserting at the match Index places the block just before </head>.
            sAll = sAll.Insert(aMatchCollection[0].Index, sBlockInsertBeforeHEAD);

            // Only the attributes of the template's body tag are used; the rest of that block is
            // discarded.
            MatchCollection mcBGN = Regex.Matches(sBlockCopiedBODY, @"<body(.*?)>", RegexOptions.Singleline);
            if (1 != mcBGN.Count) {
                throw new Exception("Internal error J22ARR6DVVYHOFM2");
            }
            aMatchCollection = Regex.Matches(sAll, @"<body.*?>", RegexOptions.Singleline);
            if (1 != aMatchCollection.Count) {
                throw new Exception("Internal error 190PYCEXJ7IRKMY1");
            }
            // Inserts just before the '>' of the page's own body tag, appending the template
            // attributes. For example, "<body lang=EN>" plus the template's " onload=\"x()\""
            // gives "<body lang=EN onload=\"x()\">".
            sAll = sAll.Insert(aMatchCollection[0].Index + aMatchCollection[0].Length - 1, mcBGN[0].Groups[1].Captures[0].Value);

            // The search runs again because the two earlier inserts moved every later position.
            aMatchCollection = Regex.Matches(sAll, @"</body>");
            if (1 != aMatchCollection.Count) {
                throw new Exception("Internal error HY5DBI2SESCYR3RL");
            }
            sAll = sAll.Insert(aMatchCollection[0].Index, sBlockInsertBeforeTagBODY);

            WriteBufferToFile(sAll, m_sMainHtmlFileName, 0);
            Logger.OutputString("HTML5 process done");
        }
        /// <summary>
        /// Backslash-escapes the listed regex metacharacters so the text matches literally, e.g.
        /// "a.b(1)" becomes "a\.b\(1\)". Backslash is replaced first so the escapes added
        /// afterwards are not doubled.
        /// </summary>
        public static string StringAsSearchTemplate(string str) {
            return (str
                .Replace("\\", "\\\\")
                .Replace(".", "\\.")
                .Replace("$", "\\$")
                .Replace("^", "\\^")
                .Replace("{", "\\{")
                .Replace("[", "\\[")
                .Replace("(", "\\(")
                .Replace("|", "\\|")
                .Replace(")", "\\)")
                .Replace("*", "\\*")
                .Replace("+", "\\+")
                .Replace("?", "\\?")
            );
        }
        /// <summary>
        /// Meant for Multiline mode: matches a line holding only this text, with optional leading
        /// and trailing whitespace.
        /// </summary>
        public static string FullStringSearchTemplate(string str) {
            return (@"^\s*" + StringAsSearchTemplate(str) + @"\s*$");
        }
        /// <summary>
        /// Returns the text between a begin marker line and an end marker line of the template,
        /// with generation-only sections handled and placeholders filled. Both marker lines must
        /// occur exactly once and the end must follow the begin, or an exception is thrown.
        /// </summary>
        private string ExtractBlockBetweenStrings(string sAll, string sBgn, string sEnd) {
            string sReMediaBgn = FullStringSearchTemplate(@"if (g_iAudio1Video2 == 1) { // --- block only for audio - bgn ---");
            string sReMediaEnd = FullStringSearchTemplate(@"} // --- block only for audio - end ---");

            string sReVideoBgn = FullStringSearchTemplate(@"if (g_iAudio1Video2 == 2) { // --- block only for video - bgn ---");
            string sReVideoEnd = FullStringSearchTemplate(@"} // --- block only for video - end ---");

            MatchCollection mcBGN = Regex.Matches(sAll, FullStringSearchTemplate(sBgn), RegexOptions.Multiline);
            if (mcBGN.Count != 1) {
                throw new Exception("Internal error ECI735UFWBVRHP8K");
            }
            MatchCollection mcEND = Regex.Matches(sAll, FullStringSearchTemplate(sEnd), RegexOptions.Multiline);
            if (mcEND.Count != 1) {
                throw new Exception("Internal error Q3K6WAAYTYJPO8PL");
            }
            // The block starts right after the begin-marker match and ends at the start of the
            // end-marker match.
            int iActBlkBgn = mcBGN[0].Index + mcBGN[0].Length;
            int iActBlkLen = mcEND[0].Index - iActBlkBgn;
            if (0 >= iActBlkLen) { throw new Exception("Internal error IBNG1FG4C8AZCHAE"); }
            // Applied innermost first: drop every "excluded from generation" section. Then drop
            // the audio-only sections whole when video is converted, otherwise the video-only
            // sections. Then delete the remaining marker lines of both kinds, so the kept
            // sections' contents stay without their wrappers. The lazy .+? removes each section
            // only up to its nearest end marker.
            string sActBlk = Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(sAll.Substring(iActBlkBgn, iActBlkLen),
                FullStringSearchTemplate(@"// Block excluded from generation - bgn") + ".+?" + FullStringSearchTemplate(@"// Block excluded from generation - end"), "", RegexOptions.Multiline | RegexOptions.Singleline),
                m_ConvParams.bConvVideo ? sReMediaBgn + ".+?" + sReMediaEnd : sReVideoBgn + ".+?" + sReVideoEnd, "", RegexOptions.Multiline | RegexOptions.Singleline),
                sReMediaBgn, "", RegexOptions.Multiline),
                sReMediaEnd, "", RegexOptions.Multiline),
                sReVideoBgn, "", RegexOptions.Multiline),
                sReVideoEnd, "", RegexOptions.Multiline);

            // Only the media file name is used; the WMV reference gets the web location prefix,
            // while the MP4 reference is the bare name with its extension changed.
            string sWmvName = System.IO.Path.GetFileName(m_sMediaFileName);
            string mp4Name = System.IO.Path.ChangeExtension(sWmvName, "mp4");
            string sBorderStyle = Options.IsCurrHtmlExpHoriz() ? "B" : "L";
            // Each placeholder string includes the template's default number (200, 150, 320, 240),
            // so the comment and the default are replaced together by the computed size. The
            // border style is "B" for horizontal export and "L" otherwise.
            string sActBlkRep = sActBlk
                .Replace(@"SampleFile_490E5D9D-6309-4c9b-A149-B58763FF5DAF.wmv", m_sWebLocation + sWmvName)
                .Replace(@"SampleFile_490E5D9D-6309-4c9b-A149-B58763FF5DAF.mp4", mp4Name)
                .Replace(@"/* --- Replace to WMV  real video width  --- */ 200", m_iVideoWidth.ToString())
                .Replace(@"/* --- Replace to WMV  real video height --- */ 150", m_iVideoHeight.ToString())
                .Replace(@"/* --- Replace to H264 real video width  --- */ 320", m_iVideoWidth.ToString())
                .Replace(@"/* --- Replace to H264 real video height --- */ 240", m_iVideoHeight.ToString())
                .Replace(@"/* --- Replace to L or B --- */", sBorderStyle);
            return (sActBlkRep);
        }

        /// <summary>
        /// With time captions enabled and a nonzero time, "Play" followed only by digits collapses
        /// to "Play". The time is read as a Windows file time in UTC and appended in invariant
        /// 12-hour form, e.g. "Play 7" becomes "Play 03:15:07PM", plus " 06/01/2020"-style
        /// MM/dd/yyyy when the date option is on. Otherwise the name is returned unchanged.
        /// </summary>
        private string FormatCaption(string name, ulong time) {
            if (m_includeTime && (0 != time)) {
                // "Play " with nothing after it also counts as all digits, since the check loop
                // runs zero times.
                if (name.StartsWith("Play ")) {
                    string sRest = name.Substring(5);
                    bool bAllDigits = true;
                    foreach (char ch in sRest) {
                        if (!char.IsDigit(ch)) {
                            bAllDigits = false;
                            break;
                        }
                    }
                    if (bAllDigits) name = "Play";
                }
                // Trim removes stray spaces so exactly one space separates the name from the time.
                name = name.Trim() + " ";
                DateTime dt = DateTime.FromFileTimeUtc((long)time);
                if (m_includeDate) {
                    name += dt.ToString("hh:mm:sstt MM/dd/yyyy", CultureInfo.InvariantCulture.DateTimeFormat);
                } else {
                    name += dt.ToString("hh:mm:sstt", CultureInfo.InvariantCulture.DateTimeFormat);
                }
            }
            return (name);
        }

        /// <summary>
        /// Gathers every param element, requires both TimeLo and TimeHi, and combines them as the
        /// high and low 32-bit halves. For example, TimeHi 1 and TimeLo -1 give (1 &lt;&lt; 32) +
        /// 0xFFFFFFFF = 0x1FFFFFFFF. Any failure is logged with the object text and then rethrown.
        /// </summary>
        private static ulong ExtractBookmarkTimeFromParams(string objectData) {
            try {
                // Name and value may be quoted or bare; the value may hold digits, letters,
                // whitespace and hyphens, so negative numbers pass.
                MatchCollection matches = Regex.Matches(objectData, @"<param\s+name=""?(\w+)""?\s+value=""?([\d\s\w\-]+)""?[^>]*>", RegexOptions.Singleline);
                bool bFoundLo = false;
                bool bFoundHi = false;
                long lTimeLo = 0;
                long lTimeHi = 0;
                foreach (Match m in matches) {
                    if (m.Success && m.Groups[1].Success && m.Groups[2].Success) {
                        string sValue = m.Groups[2].Value.Trim(new char[] { '"' });
                        switch (m.Groups[1].Value) {
                            case "TimeLo":
                                lTimeLo = EZ_Std.ConvStrToInt32(sValue, 10, "JAFFMTEYVTLMHS3E");
                                bFoundLo = true;
                                break;
                            case "TimeHi":
                                lTimeHi = EZ_Std.ConvStrToInt32(sValue, 10, "957GUHIZAY2Y55AW");
                                bFoundHi = true;
                                break;
                        }
                    }
                }
                if (!bFoundLo || !bFoundHi) {
                    throw new Exception("Internal error NEOFIOMAS7F2WEE7");
                }
                // Masking the low half to 32 bits stops a negative TimeLo from sign-extending into
                // the high half.
                return ((ulong)(lTimeHi << 32) + (ulong)(lTimeLo & 0xFFFFFFFFL));
            } catch (Exception ex) {
                Logger.OutputExceptionPnt(ex, "E3TW2ZFGWLVBYIRY");
                Logger.OutputString("Input string to parse: [{0}]", objectData);
                throw;
            }
        }

        /// <summary>
        /// Builds the main page of the vertical layout: an HTML list of links and a JS array of
        /// [caption, index, position] for every marker that is neither before nor after, then fills
        /// the chosen template.
        /// </summary>
        public void WriteWMPResourceToFileV() {
            string sMarkersHeader;
            string sMarkersList = string.Empty;
            string sMarkersArray = string.Empty;
            bool bHasMarkers = false;
            // A non-empty list counts as having markers even when every item is a before/after
            // marker and the list and array stay empty.
            if (m_TimeList.Count > 0) {
                sMarkersHeader = WMP_MARKERS_HEADER;
                foreach (var item in m_TimeList) {
                    if (!item.IsBefore && !item.IsAfter) {
                        // The caption is HTML-encoded for the link text, while the array entry
                        // below uses JS escaping of the same caption.
                        sMarkersList = sMarkersList + "<li><a href=\"javascript:StartMeUp(" + item._iRealIndex.ToString() + ");\">" + WebUtility.HtmlEncode(FormatCaption(item.Name, item.Time)) + "</a></li>\r\n";
                        if (!string.IsNullOrEmpty(sMarkersArray)) sMarkersArray += ",\r\n";
                        // Invariant culture keeps Pos with a '.' decimal and three places, e.g.
                        // 1.5 gives "1.500".
                        sMarkersArray += string.Format(CultureInfo.InvariantCulture, "[\"{0}\", {1}, {2:F3}]", JsStringEncode(FormatCaption(item.Name, item.Time)), item._iRealIndex, item.Pos);
                    }
                }
                sMarkersList += WMP_MARKERS_FOOTER;
                sMarkersList += "\r\n";
                bHasMarkers = true;
            } else {
                sMarkersHeader = WMP_NOMARKERS;
            }

            string sMediaFile = Path.GetFileName(m_sMediaFileName);
            string sTemplate;
            if (0 < Options.m_intOpts[OptionsValue.HtmlExportOldActiveX]) {
                sTemplate = Resources.TextRtMain_PlusMac;
                // Only with a known video size is the template's default 320x240 text replaced;
                // the height gets the control bar added, e.g. 640x480 becomes 640x544.
                if (m_iVideoWidth > 0) {
                    sTemplate = sTemplate
                        .Replace("var width = 320;", string.Format("var width = {0};", m_iVideoWidth))
                        .Replace("var height = 240;", string.Format("var height = {0};", m_iVideoHeight + c_iWmpCntrlsHeight));
                }
            } else {
                sTemplate = Resources.TextRtMain;
                if (m_iVideoWidth > 0) {
                    sTemplate = sTemplate.Replace("width=\"320\" height=\"240\"",
                        string.Format("width=\"{0}\" height=\"{1}\"", m_iVideoWidth, m_iVideoHeight + c_iWmpCntrlsHeight));
                }
            }
            // The template's placeholders {0}–{6} take, in order: header, link list, media URL,
            // content frame file name, media name without extension, hint text and marker array.
            WriteBufferToFile(string.Format(sTemplate,
                sMarkersHeader,
                sMarkersList,
                m_sWebLocation + sMediaFile,
                Path.GetFileName(m_sContentFrameFileName),
                Path.GetFileNameWithoutExtension(m_sMediaFileName),
                bHasMarkers ? "Click on an item to jump to that point in the media." : " ",
                sMarkersArray), m_sMainHtmlFileName, 0);
        }

        /// <summary>
        /// Builds the WMP frame of the horizontal layout. Markers with a real index above 0 become
        /// either a script that adds select options or a JS array, depending on which template the
        /// old-ActiveX option picks.
        /// </summary>
        public void WriteWMPResourceToFileH() {
            // Switches the calling thread's culture for the rest of that thread's life; the F3
            // format below relies on it for a '.' decimal.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");
            string sMarkersHeader;
            string sMarkersScript = string.Empty;
            string sMarkersArray = string.Empty;
            if (m_TimeList.Count > 0) {
                sMarkersHeader = WMP_MARKERS;
                sMarkersScript = "var Sel = document.getElementById(\"IDMarkers\");\r\n";
                foreach (var item in m_TimeList) {
                    // Before/after markers and any item with real index 0 or less are left out of
                    // both the options and the array.
                    if (item._iRealIndex > 0) {
                        string sCaption = JsStringEncode(FormatCaption(item.Name, item.Time));
                        sMarkersScript = sMarkersScript + "Sel.options.add(new Option(\"" + sCaption + "\", " + item._iRealIndex.ToString() + "));\r\n";
                        if (!string.IsNullOrEmpty(sMarkersArray)) sMarkersArray += ",\r\n";
                        sMarkersArray += string.Format("[\"{0}\", {1}, {2:F3}]", sCaption, item._iRealIndex, item.Pos);
                    }
                }
            } else {
                sMarkersHeader = WMP_NOMARKERS;
            }

            string sMediaFile = Path.GetFileName(m_sMediaFileName);
            string sTemplate;
            string sMarkers;
            if (0 < Options.m_intOpts[OptionsValue.HtmlExportOldActiveX]) {
                sTemplate = Resources.TextRtWMP9_PlusMac;
                // Same resizing as the vertical writer, but the template's default is 201x158.
                if (m_iVideoWidth > 0) {
                    sTemplate = sTemplate
                        .Replace("var width = 201;", string.Format("var width = {0};", m_iVideoWidth))
                        .Replace("var height = 158;", string.Format("var height = {0};", m_iVideoHeight + c_iWmpCntrlsHeight));
                }
                sMarkers = sMarkersArray;
            } else {
                sTemplate = Resources.TextRtWMP9;
                if (m_iVideoWidth > 0) {
                    sTemplate = sTemplate.Replace("width=\"201\" height=\"158\"",
                        string.Format("width=\"{0}\" height=\"{1}\"", m_iVideoWidth, m_iVideoHeight + c_iWmpCntrlsHeight));
                }
                sMarkers = sMarkersScript;
            }
            // Placeholders: {0} header, {1} markers script or array, {2} media URL.
            WriteBufferToFile(string.Format(sTemplate, sMarkersHeader, sMarkers, m_sWebLocation + sMediaFile), m_sWmpFrameFileName, 0);
        }

        private static string JsStringEncode(string s) {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char ch in s) {
                switch (ch) {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    default:
                        if (ch < 0x20 || ch == '<' || ch == '>' || ch == '&' || ch == '\u2028' || ch == '\u2029')
                            sb.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int)ch);
                        else
                            sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the horizontal index page naming both frame files; the frame height is video
        /// height + controls + frame bar, e.g. 480 + 64 + 24 = 568.
        /// </summary>
        public void WriteIndexResourceToFileH() {
            string sContentFile = Path.GetFileName(m_sContentFrameFileName);
            string sWmpFile = Path.GetFileName(m_sWmpFrameFileName);
            WriteBufferToFile(string.Format(Resources.TextRtIndex, sContentFile, sWmpFile, m_iVideoHeight + c_iWmpCntrlsHeight + c_iFrameHeight), m_sMainHtmlFileName, 0);
        }
    }
}
