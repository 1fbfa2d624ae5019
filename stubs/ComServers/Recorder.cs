// Stands in for the CALRAFEN recorder COM server (PeldaNo.CALRAFENRecorder, CLSID
// 75B7127D-D31D-4B3D-9098-DA0826A4730C). There is no microphone here: when recording stops, the
// recording file is written with ffmpeg as a quiet 440 Hz tone (WAV, 16 kHz mono, whatever the
// file's extension) exactly as long as the recorded wall-clock time, pauses excluded, with the time
// map in its `comment` tag (see Recording.cs). It plays its recording as Recording does.
using System;
using System.Diagnostics;
using System.Globalization;
using PeldaNo;

namespace ComServers
{
    public class Recorder : CALRAFENRecorder
    {
        const int RecStopped = 0, RecRecording = 1, RecPaused = 2;

        readonly Recording m_file = new Recording();
        int m_recState = RecStopped;
        long m_stretchStart;
        readonly Stopwatch m_stretch = new Stopwatch();
        bool m_visible;
        bool m_playerVisible;

        public event _ICGRRecorderEvents_OnErrorEventHandler OnError;
        public event _ICGRRecorderEvents_OnFileOpenEventHandler OnFileOpen;
        public event _ICGRRecorderEvents_OnFileNewEventHandler OnFileNew;
        public event _ICGRRecorderEvents_OnFileCloseEventHandler OnFileClose;
        public event _ICGRRecorderEvents_OnStateChangedEventHandler OnStateChanged;
        public event _ICGRRecorderEvents_OnPlayStateChangedEventHandler OnPlayStateChanged;
        public event _ICGRRecorderEvents_OnPlayVisibleChangedEventHandler OnPlayVisibleChanged;

        public Recorder()
        {
            m_file.PlayStateChanged += PlayStateChanged;
        }

        // The player window shows while something plays.
        void PlayStateChanged(int state)
        {
            if (OnPlayStateChanged != null)
                OnPlayStateChanged(0xFF00 + state);
            if (m_playerVisible != (state != Recording.Stopped))
            {
                m_playerVisible = !m_playerVisible;
                if (OnPlayVisibleChanged != null)
                    OnPlayVisibleChanged(m_playerVisible ? 1 : 0);
            }
        }

        public void ShowUI()
        {
            m_visible = true;
        }

        public void HideUI() { throw new NotImplementedException(); }

        public bool IsVisible()
        {
            return m_visible;
        }

        public bool OpenFile(string FileName)
        {
            CloseFile();
            if (!m_file.Open(FileName))
                return false;
            if (OnFileOpen != null)
                OnFileOpen(FileName);
            return true;
        }

        /// <summary>The file is written when recording stops.</summary>
        public bool NewFile(string FileName)
        {
            CloseFile();
            m_file.FileName = FileName;
            if (OnFileNew != null)
                OnFileNew(FileName);
            return true;
        }

        public bool CloseFile()
        {
            if (m_file.FileName.Length == 0)
                return false;
            RecStop();
            string name = m_file.FileName;
            m_file.Close();
            if (OnFileClose != null)
                OnFileClose(name);
            return true;
        }

        public int GetRecState()
        {
            return m_recState;
        }

        public string GetFileName()
        {
            return m_file.FileName;
        }

        /// <summary>Starts a recording, or goes on after a pause; a recording opened again is continued.</summary>
        public void RecStart()
        {
            if (m_recState == RecRecording)
                return;
            if (m_file.FileName.Length == 0)
            {
                Error("No recording file is open.");
                return;
            }
            m_file.Stop();
            m_stretchStart = DateTime.UtcNow.ToFileTimeUtc();
            m_stretch.Restart();
            SetRecState(RecRecording);
        }

        public void RecPause()
        {
            if (m_recState != RecRecording)
                return;
            EndStretch();
            SetRecState(RecPaused);
        }

        public void RecStop()
        {
            if (m_recState == RecStopped)
                return;
            if (m_recState == RecRecording)
                EndStretch();
            WriteFile();
            SetRecState(RecStopped);
        }

        void EndStretch()
        {
            m_stretch.Stop();
            m_file.Segments.Add(new[] { m_stretchStart, m_stretch.Elapsed.Ticks });
        }

        /// <summary>Writes the recorded length as a quiet tone with the time map, then reads the file back.</summary>
        void WriteFile()
        {
            long length = 0;
            foreach (long[] s in m_file.Segments)
                length += s[1];
            string name = m_file.FileName, map = m_file.TimeMap, error;
            if (Ffmpeg.Run("ffmpeg", null, out error, "-nostdin", "-y", "-v", "error", "-f", "lavfi", "-i", "sine=frequency=440:sample_rate=16000",
                    "-t", (length / 1e7).ToString("0.0000000", CultureInfo.InvariantCulture), "-af", "volume=0.1", "-ac", "1", "-c:a", "pcm_s16le",
                    "-metadata", "comment=" + map, "-f", "wav", name) != 0
                || !m_file.Open(name))
                Error("Cannot write the recording " + name + ": " + error);
        }

        void SetRecState(int state)
        {
            m_recState = state;
            if (OnStateChanged != null)
                OnStateChanged(state);
        }

        void Error(string text)
        {
            if (OnError != null)
                OnError(text);
        }

        public bool GetPosFromTime(int vtTimeHigh, int vtTimeLow, out double pdPos, out int plOffset)
        {
            // While recording, the running stretch counts as recorded up to now.
            bool recording = m_recState == RecRecording;
            if (recording)
                m_file.Segments.Add(new[] { m_stretchStart, m_stretch.Elapsed.Ticks });
            try
            {
                return m_file.GetPosFromTime(Recording.Join(vtTimeHigh, vtTimeLow), out pdPos, out plOffset);
            }
            finally
            {
                if (recording)
                    m_file.Segments.RemoveAt(m_file.Segments.Count - 1);
            }
        }

        public void SetPlPos(double dPos)
        {
            m_file.Position = dPos;
        }

        public void PlayStart()
        {
            if (m_recState == RecStopped)
                m_file.Play();
        }

        public void PlayStop()
        {
            m_file.Stop();
        }

        public void PlayPause() { throw new NotImplementedException(); }

        public int GetPlayState()
        {
            return 0xFF00 + m_file.PlayState;
        }

        public bool IsPlayerVisible()
        {
            return m_playerVisible;
        }

        public bool GetPlayTime(out int vtTimeHigh, out int vtTimeLow)
        {
            return m_file.GetPlayTime(out vtTimeHigh, out vtTimeLow);
        }

        public bool IsExportEnabled() { throw new NotImplementedException(); }

        public int CheckFuncDisable()
        {
            return 0;
        }

        /// <summary>The recording is kept on the local disk, so it is its own local mirror.</summary>
        public string GetLocalMirrFileName()
        {
            return m_file.FileName;
        }
    }
}
