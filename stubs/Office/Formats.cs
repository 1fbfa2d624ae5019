// Stands in for Word's file converters: reads and writes the stand-in's own document file, and saves a
// document as Word HTML, as RTF and as a tagged PDF, with each play control as the readers of those files
// expect it.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using WelroRex;

namespace Microsoft.Office.Interop.Word
{
    internal static class Formats
    {
        /// <summary>The only OLE controls a document file holds.</summary>
        internal const string PlayCtrlProgID = "CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1";

        /// <summary>
        /// The document file is plain text, one paragraph per line, so any .txt opens. A line "#var NAME=VALUE"
        /// holds a document variable; "[&gt;NAME|TIME|ALTTEXT]" in a line is a play control (TIME its FILETIME).
        /// Values are %-escaped where they hold '%', '|', ']' or line breaks.
        /// </summary>
        internal static void Load(_Document doc, string fileName)
        {
            string all = File.ReadAllText(fileName).Replace("\r\n", "\n");
            if (all.EndsWith("\n"))
            {
                all = all.Substring(0, all.Length - 1);
            }
            bool first = true;
            foreach (string line in all.Split('\n'))
            {
                if (line.StartsWith("#var "))
                {
                    int eq = line.IndexOf('=');
                    doc.Variables.m_list.Add(new Variable(doc.Variables, line.Substring(5, eq - 5)) { Value = Uri.UnescapeDataString(line.Substring(eq + 1)) });
                    continue;
                }
                if (!first)
                {
                    doc.m_text.Append('\r');
                }
                first = false;
                int pos = 0;
                foreach (Match m in Regex.Matches(line, @"\[>([^|\]]*)\|(\d+)\|([^\]]*)\]"))
                {
                    doc.m_text.Append(line, pos, m.Index - pos).Append('\u0001');
                    var shape = new InlineShape(doc, new OLEFormat(PlayCtrlProgID)) { AlternativeText = Uri.UnescapeDataString(m.Groups[3].Value) };
                    // The control's saved properties are handed back to it by name, as a property bag is.
                    object ctrl = shape.OLEFormat.Object;
                    ctrl.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, ctrl, new object[] { Uri.UnescapeDataString(m.Groups[1].Value) });
                    ctrl.GetType().InvokeMember("Time", BindingFlags.SetProperty, null, ctrl, new object[] { ulong.Parse(m.Groups[2].Value) });
                    doc.m_shapes.Add(shape);
                    pos = m.Index + m.Length;
                }
                doc.m_text.Append(line, pos, line.Length - pos);
            }
            doc.Saved = true;
        }

        internal static void Write(_Document doc, string fileName, WdSaveFormat format)
        {
            switch (format)
            {
                case WdSaveFormat.wdFormatHTML:
                case WdSaveFormat.wdFormatFilteredHTML:
                    File.WriteAllText(fileName, Html(doc));
                    break;
                case WdSaveFormat.wdFormatRTF:
                    File.WriteAllText(fileName, Rtf(doc), Encoding.ASCII);
                    break;
                case WdSaveFormat.wdFormatPDF:
                    TaggedPdf.Write(doc, fileName);
                    break;
                default:
                    File.WriteAllText(fileName, Text(doc));
                    break;
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("%", "%25").Replace("|", "%7C").Replace("]", "%5D").Replace("\r", "%0D").Replace("\n", "%0A");
        }

        private static string Text(_Document doc)
        {
            var sb = new StringBuilder();
            foreach (Variable v in doc.Variables.m_list)
            {
                sb.Append("#var ").Append(v.Name).Append('=').Append(Escape(v.Value)).Append('\n');
            }
            int k = 0;
            foreach (char c in doc.m_text.ToString())
            {
                if (c == '\u0001')
                {
                    InlineShape shape = doc.m_shapes[k++];
                    var ctrl = (IHCPlayControl)shape.OLEFormat.Object;
                    sb.AppendFormat("[>{0}|{1}|{2}]", Escape(ctrl.Name), ctrl.Time, Escape(shape.AlternativeText));
                }
                else
                {
                    sb.Append(c == '\r' ? '\n' : c);
                }
            }
            return sb.Append('\n').ToString();
        }

        /// <summary>
        /// Word HTML: one paragraph per &lt;p&gt;, each control as its &lt;object&gt; with the persisted
        /// properties of the play control as &lt;param&gt;s: TimeLo and TimeHi, the signed 32-bit halves of its Time.
        /// </summary>
        private static string Html(_Document doc)
        {
            var sb = new StringBuilder("<html>\r\n<head>\r\n<meta http-equiv=Content-Type content=\"text/html; charset=utf-8\">\r\n<title>")
                .Append(WebUtility.HtmlEncode(doc.Name)).Append("</title>\r\n</head>\r\n<body lang=EN-US>\r\n<p>");
            int k = 0;
            foreach (char c in doc.m_text.ToString())
            {
                if (c == '\r')
                {
                    sb.Append("</p>\r\n<p>");
                }
                else if (c == '\u0001')
                {
                    OLEFormat ole = doc.m_shapes[k++].OLEFormat;
                    sb.AppendFormat("<object classid=\"CLSID:{0}\" id=PlayCtrl{1} width=20 height=20>", ole.m_clsid.Trim('{', '}').ToUpperInvariant(), k);
                    var ctrl = ole.Object as IHCPlayControl;
                    if (ctrl != null)
                    {
                        sb.AppendFormat("<param name=TimeLo value={0}><param name=TimeHi value={1}>", (int)(ctrl.Time & 0xFFFFFFFF), (int)(ctrl.Time >> 32));
                    }
                    sb.Append("</object>");
                }
                else
                {
                    sb.Append(WebUtility.HtmlEncode(c.ToString()));
                }
            }
            return sb.Append("</p>\r\n</body>\r\n</html>\r\n").ToString();
        }

        /// <summary>
        /// RTF: one \pard…\par per paragraph; each play control an \object\objocx group whose \objclass is the
        /// control's OLE class name and whose \objdata is its OLE object: an OLE1 header and then the
        /// compound file of its storage (see ObjectStorage).
        /// </summary>
        private static string Rtf(_Document doc)
        {
            var sb = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\froman Times New Roman;}}\f0\fs24" + "\r\n\\pard ");
            Encoding cp1252 = Encoding.GetEncoding(1252);
            int k = 0;
            foreach (char c in doc.m_text.ToString())
            {
                if (c == '\r')
                {
                    sb.Append("\\par\r\n\\pard ");
                }
                else if (c == '\u0001')
                {
                    OLEFormat ole = doc.m_shapes[k++].OLEFormat;
                    sb.Append(@"{\object\objocx{\*\objclass ").Append(ObjectStorage.RtfClassName).Append(@"}\objw400\objh400{\*\objdata ");
                    foreach (byte b in ObjectStorage.Ole1Object(ole))
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    sb.Append("}}");
                }
                else if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < 128)
                {
                    sb.Append(c);
                }
                else
                {
                    byte[] ansi = cp1252.GetBytes(c.ToString());
                    sb.Append(cp1252.GetString(ansi) == c.ToString() ? "\\'" + ansi[0].ToString("x2") : "\\u" + (short)c + "?");
                }
            }
            return sb.Append("\\par\r\n}\r\n").ToString();
        }
    }
}
