// Stands in for the CALRAFEN player control COM server (CALRAFENPlayerCtrl.CALRAFENPlayerCtrl,
// CLSID FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C). It opens a recording as Recording.cs reads it, plays
// it with a clock, and converts it with Debian's ffmpeg: WMV as ASF with wmav2 (and wmv2 for video),
// MP4 with aac (and libx264 for video); progress comes from ffmpeg's `-progress pipe:1` output.
// The Windows Media codec and format indexes have no meaning here and are not used; a video bit rate
// is used only when given in bit/s (bit-rate type 0).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace ComServers
{
    using CALRAFENPlayerCtrl;

    public class Player : CALRAFENPlayerCtrl
    {
        readonly Recording m_file = new Recording();
        volatile Process m_conversion;
        volatile bool m_stopped;

        public event ICGRPlayerEvents_MyEventEventHandler MyEvent;
        public event ICGRPlayerEvents_OnShowEventHandler OnShow;
        public event ICGRPlayerEvents_OnHideEventHandler OnHide;
        public event ICGRPlayerEvents_OnFileOpenEventHandler OnFileOpen;
        public event ICGRPlayerEvents_OnFileCloseEventHandler OnFileClose;
        public event ICGRPlayerEvents_OnPlStatusChangedEventHandler OnPlStatusChanged;
        public event ICGRPlayerEvents_OnPlPosChangedEventHandler OnPlPosChanged;
        public event ICGRPlayerEvents_OnErrorEventHandler OnError;
        public event ICGRPlayerEvents_OnConvertPositionChangedEventHandler OnConvertPositionChanged;

        public Player()
        {
            m_file.PlayStateChanged += state => { if (OnPlStatusChanged != null) OnPlStatusChanged(state); };
        }

        public void ShowUI() { throw new NotImplementedException(); }
        public void HideUI() { throw new NotImplementedException(); }
        public sbyte IsVisible() { throw new NotImplementedException(); }

        public sbyte OpenFile(string FileName)
        {
            CloseFile();
            if (!m_file.Open(FileName))
                return 0;
            if (OnFileOpen != null)
                OnFileOpen(FileName);
            return 1;
        }

        public string GetFileName()
        {
            return m_file.FileName;
        }

        public void CloseFile()
        {
            string name = m_file.FileName;
            if (name.Length == 0)
                return;
            m_file.Close();
            if (OnFileClose != null)
                OnFileClose(name);
        }

        public void PlStart()
        {
            m_file.Play();
        }

        public void PlStop()
        {
            m_file.Stop();
        }

        public void PlPause() { throw new NotImplementedException(); }

        public int GetPlStatus()
        {
            return m_file.PlayState;
        }

        public double GetPlPos()
        {
            return m_file.Position;
        }

        public void SetPlPos(double dPos)
        {
            m_file.Position = dPos;
            if (OnPlPosChanged != null)
                OnPlPosChanged(m_file.Position);
        }

        public sbyte ConvertToWav(string FileName) { throw new NotImplementedException(); }

        public sbyte GetPosFromTime(int vtTimeHigh, int vtTimeLow, out double pdPos, out int plOffset)
        {
            return (sbyte)(m_file.GetPosFromTime(Recording.Join(vtTimeHigh, vtTimeLow), out pdPos, out plOffset) ? 1 : 0);
        }

        public sbyte IsVideoData()
        {
            return (sbyte)(m_file.HasVideo ? 1 : 0);
        }

        public sbyte GetPlayTime(out int vtTimeHigh, out int vtTimeLow)
        {
            return (sbyte)(m_file.GetPlayTime(out vtTimeHigh, out vtTimeLow) ? 1 : 0);
        }

        /// <summary>Returns 0 on success.</summary>
        public int ConvertDcrToWMV(string tszDestFile, int iAudioCodecIdx, int iAudioFormatIdx, int iVideoCodecIdx, int iVideoBitRateType, int iVideo_bps_or_mbpp, int iVideoKeepOrigParms, int iVideoNewWidth, int iVideoNewHeight, int iVideoNewFPS)
        {
            var args = new List<string> { "-c:a", "wmav2" };
            AddVideo(args, "wmv2", iVideoBitRateType, iVideo_bps_or_mbpp, iVideoKeepOrigParms, iVideoNewWidth, iVideoNewHeight, iVideoNewFPS);
            return Convert(tszDestFile, "asf", args.ToArray());
        }

        /// <summary>Returns 0 on success. Profile 0 is baseline, 1 main, 2 high.</summary>
        public int ConvertDcrToMP4(string tszDestFile, int iH264Profile, int iVideoBitRateType, int iVideo_bps_or_mbpp, int iVideoKeepOrigParms, int iVideoNewWidth, int iVideoNewHeight, int iVideoNewFPS)
        {
            var args = new List<string> { "-c:a", "aac" };
            if (AddVideo(args, "libx264", iVideoBitRateType, iVideo_bps_or_mbpp, iVideoKeepOrigParms, iVideoNewWidth, iVideoNewHeight, iVideoNewFPS))
                args.AddRange(new[] { "-pix_fmt", "yuv420p", "-profile:v", new[] { "baseline", "main", "high" }[Math.Max(0, Math.Min(2, iH264Profile))] });
            return Convert(tszDestFile, "mp4", args.ToArray());
        }

        bool AddVideo(List<string> args, string codec, int bitRateType, int bitRate, int keepOrig, int width, int height, int fps)
        {
            if (!m_file.HasVideo)
            {
                args.Add("-vn");
                return false;
            }
            args.AddRange(new[] { "-c:v", codec });
            if (bitRateType == 0)
                args.AddRange(new[] { "-b:v", bitRate.ToString(CultureInfo.InvariantCulture) });
            if (keepOrig == 0)
                args.AddRange(new[] { "-vf", "scale=" + width + ":" + height, "-r", fps.ToString(CultureInfo.InvariantCulture) });
            return true;
        }

        /// <summary>Converts the open recording to dest; raises OnConvertPositionChanged as it goes; 0 on success.</summary>
        int Convert(string dest, string format, params string[] codecArgs)
        {
            if (m_file.FileName.Length == 0)
                return -1;
            var args = new List<string> { "-nostdin", "-y", "-v", "error", "-nostats", "-progress", "pipe:1", "-i", m_file.FileName };
            args.AddRange(codecArgs);
            args.AddRange(new[] { "-f", format, dest });
            m_stopped = false;
            int percent = -1, result;
            string error;
            m_conversion = Ffmpeg.Start("ffmpeg", args.ToArray());
            try
            {
                result = Ffmpeg.Finish(m_conversion, line =>
                {
                    long us;
                    int p = percent;
                    if (line == "progress=end")
                        p = 100;
                    else if (line.StartsWith("out_time_us=") && long.TryParse(line.Substring(12), out us) && m_file.Duration > 0)
                        p = (int)Math.Max(0, Math.Min(100, us / 1e4 / m_file.Duration));
                    if (p != percent && OnConvertPositionChanged != null)
                        OnConvertPositionChanged(p);
                    percent = p;
                }, out error);
            }
            finally
            {
                m_conversion = null;
            }
            if (m_stopped)
                return -1;
            if (result != 0 && OnError != null)
                OnError(error);
            return result;
        }

        /// <summary>Ends the running conversion; the conversion call then returns nonzero.</summary>
        public void StopConversion()
        {
            Process p = m_conversion;
            m_stopped = true;
            try
            {
                if (p != null)
                    p.Kill();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
