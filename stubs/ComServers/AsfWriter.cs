// Stands in for the ASF writer COM server "DCR2 Converter" (BraleNex.BraleNex, CLSID
// EA27FDED-EB68-48FE-9E5E-931F3C561DA9): writes markers into a WMV file. CloseAsfFile has Debian's
// ffmpeg copy the streams into a new ASF file with the markers as chapters (the asf muxer writes
// them as ASF markers; ffprobe -show_chapters reads them back). Only the members the add-in calls
// are written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ComServers
{
    public class AsfWriter : BraleNex.BraleNex
    {
        string m_file;
        /// <summary>Position in seconds and name of each marker added.</summary>
        readonly List<Tuple<double, string>> m_markers = new List<Tuple<double, string>>();

        public bool OpenAsfFileForEdit(string sFileName)
        {
            m_markers.Clear();
            m_file = null;
            string error;
            if (!File.Exists(sFileName) || Ffmpeg.Run("ffprobe", null, out error, "-v", "error", sFileName) != 0)
                return false;
            m_file = sFileName;
            return true;
        }

        public bool AddMarkerToAsf(double dMarkerPos, string sMarkerName)
        {
            if (m_file == null)
                return false;
            m_markers.Add(Tuple.Create(dMarkerPos, sMarkerName));
            return true;
        }

        /// <summary>Writes the markers into the file and closes it.</summary>
        public void CloseAsfFile()
        {
            if (m_file == null)
                return;
            string file = m_file, meta = file + ".markers.txt", temp = file + ".markers.wmv", error;
            m_file = null;
            if (m_markers.Count == 0)
                return;
            var text = new StringBuilder(";FFMETADATA1\n");
            foreach (var m in m_markers.OrderBy(m => m.Item1))
                text.AppendFormat("[CHAPTER]\nTIMEBASE=1/1000\nSTART={0}\nEND={0}\ntitle={1}\n", (long)Math.Round(m.Item1 * 1000), Escape(m.Item2));
            File.WriteAllText(meta, text.ToString());
            try
            {
                if (Ffmpeg.Run("ffmpeg", null, out error, "-nostdin", "-y", "-v", "error", "-i", file, "-i", meta,
                        "-map", "0", "-map_metadata", "1", "-map_chapters", "1", "-codec", "copy", "-f", "asf", temp) != 0)
                    throw new IOException("Cannot write the markers into " + file + ": " + error);
                File.Delete(file);
                File.Move(temp, file);
            }
            finally
            {
                File.Delete(meta);
                File.Delete(temp);
            }
        }

        // ffmetadata escapes '=', ';', '#', '\' and line breaks with a backslash.
        static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
                sb.Append("=;#\\\n".IndexOf(c) >= 0 ? "\\" + c : c.ToString());
            return sb.ToString();
        }

        public bool IsExportEnabled
        {
            get { return true; }
        }

        public bool ConvertDcr(string sDestFile, bool bCreateAVI) { throw new NotImplementedException(); }
        public void UnusedMethod5() { throw new NotImplementedException(); }
        public void StopConvertation() { throw new NotImplementedException(); }
        public bool HasVideo(string sFileName) { throw new NotImplementedException(); }
        public bool OpenDCRFile(string sFileName) { throw new NotImplementedException(); }
        public bool GetPosFromTime(int lHigh, int lLow, out double pdPos, out int plOffset) { throw new NotImplementedException(); }
        public void CloseDCRFile() { throw new NotImplementedException(); }
        public bool GetDcrFileParameters(string sFileName, out int piHasVideo, out int piWidth, out int piHeight, out int piFPS, out int piWmaSmPS, out int piWmaBiPS) { throw new NotImplementedException(); }
        public bool PrepareMP4ForInet(string sInFile, string sOutFile) { throw new NotImplementedException(); }
    }
}
