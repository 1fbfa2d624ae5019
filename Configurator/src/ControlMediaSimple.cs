/*
 * Edits the simple-mode audio and video encoding settings: audio codec and format, video codec,
 * bitrate as absolute kbps or bits per pixel, and optional output size and frame rate. On Load the
 * media manager is initialized and Restore copies the stored integer options into both the
 * manager's live Audio/Video streams and the _last snapshots, fills the lists, then syncs which
 * inputs are enabled. Every UI handler writes straight into _mediaManager.Audio or .Video and
 * calls UpdateDirty, which makes the owning PropertyPage recheck IsDirty, a field-by-field
 * comparison of live values against the snapshots. SaveToRegistry range-checks the live values and
 * throws on a bad one; otherwise it updates the snapshots and the options array.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;

namespace Configurator
{
    public partial class ControlMediaSimple : UserControl
    {
        /// <summary>
        /// Baselines for IsDirty: the values last loaded or saved, never edited by the UI handlers.
        /// </summary>
        readonly ProfileStream _lastAudio = new ProfileStream();
        readonly ProfileStream _lastVideo = new ProfileStream();
        /// <summary>
        /// Owns the codec enumeration and the live Audio/Video streams that every handler writes
        /// into.
        /// </summary>
        readonly MediaManager _mediaManager = new MediaManager();

        public ControlMediaSimple()
        {
            InitializeComponent();
        } 

        public void ControlMediaSimple_Load(object sender, EventArgs e)
        {
            // Skips codec enumeration while the control is hosted in the designer.
            if (this.DesignMode) return;
            Application.UseWaitCursor=true;
            // Lets the wait cursor appear before the possibly slow Initialize runs; if Initialize
            // returns false, Restore is skipped and the lists stay empty.
            Application.DoEvents();
            if (_mediaManager.Initialize())
                Restore();
            Application.UseWaitCursor =false;
        }

        private void comboBoxAudioCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Throws when the list is empty and nothing is selected; the catch below absorbs
                // that and leaves the stream unchanged.
                int codecIndex =((ComboBoxItem)comboBoxAudioCodec.SelectedItem).Data;
                _mediaManager.Audio.StreamCodecIndex = codecIndex;
                // The format list is refilled for the new codec; on a non-negative result the
                // first entry is taken, whose Data (format index) can differ from its list
                // position because the list is sorted.
                if (_mediaManager.FillAudioFormatIdxToBox(comboBoxAudioFormat, codecIndex, true) >= 0) 
                {
                    int idxFormat = 0;   // Select first possible format
                    _mediaManager.Audio.StreamFormatIndex = ((ComboBoxItem)comboBoxAudioFormat.Items[idxFormat]).Data;
                    _mediaManager.Audio.StreamFormatStringIndex = idxFormat;
                    // Assigning SelectedIndex also raises
                    // comboBoxAudioFormat_SelectedIndexChanged, which stores the same two values
                    // again.
                    comboBoxAudioFormat.SelectedIndex = idxFormat;
                }
            }
            catch (Exception) 
            {   // No SelectedItem if have no codec
            }
           UpdateDirty();
        }

        private void comboBoxAudioFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int formatIndex = ((ComboBoxItem)comboBoxAudioFormat.SelectedItem).Data;
                _mediaManager.Audio.StreamFormatStringIndex = comboBoxAudioFormat.SelectedIndex;
                _mediaManager.Audio.StreamFormatIndex = formatIndex;
            }
            catch (Exception) {}
            UpdateDirty();
        }

        private void comboBoxVideoCodec_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                _mediaManager.Video.StreamCodecIndex = ((ComboBoxItem)comboBoxVideoCodec.SelectedItem).Data;
                // Sits inside the try, so a failed cast also skips the dirty check.
                UpdateDirty();
            }
            catch (Exception) {}
        }
        /// <summary>
        /// Wired only to the absolute button, yet both buttons share panel1, so switching to bits
        /// per pixel unchecks this one and fires it too; 1 means absolute kbps, 2 means bits per
        /// pixel.
        /// </summary>
        private void radioButtAbsBitrate_CheckedChanged(object sender, EventArgs e)
        {
            textBoxBitrate.Enabled = radioButtAbsBitrate.Checked;
            comboBox_ExpVideo_mbpp.Enabled = !radioButtAbsBitrate.Checked;
            _mediaManager.Video.StreamBitrType = (radioButtAbsBitrate.Checked) ? (1) : (2);
            UpdateDirty();
        }
        private void textBoxBitrate_TextChanged(object sender, EventArgs e)
        {
            // Real Bitrate * 1000 (for kbps to bps)
            _mediaManager.Video.StreamBitrate = ConvertToInt(textBoxBitrate.Text) * 1000;
            // Example: "1500" becomes 1,500,000; empty or non-numeric text becomes 0.
            UpdateDirty();
       }
        private void comboBox_ExpVideo_mbpp_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stored as thousandths, e.g. "0.22" becomes 220.
            _mediaManager.Video.Stream_mbpp =   ValFromBox_mbpp(comboBox_ExpVideo_mbpp.SelectedIndex);
            UpdateDirty();
       }

        /// <summary>
        /// As with bitrate, only this button is wired; KeepOriginal 0 means scale to the typed
        /// width, height and FPS.
        /// </summary>
        private void radioTransferTo_CheckedChanged(object sender, EventArgs e)
        {
            _mediaManager.Video.KeepOriginal = (radioTransferTo.Checked) ? (0) : (1);
            textBoxHeight.Enabled = radioTransferTo.Checked;
            textBoxWidth.Enabled = radioTransferTo.Checked;
            textBoxFPS.Enabled = radioTransferTo.Checked;
            UpdateDirty();
        }
        private void textBoxWidth_TextChanged(object sender, EventArgs e)
        {
            _mediaManager.Video.VideoWidth = ConvertToInt(textBoxWidth.Text);
            UpdateDirty();
        }
        private void textBoxHeight_TextChanged(object sender, EventArgs e)
        {
            _mediaManager.Video.VideoHeight = ConvertToInt(textBoxHeight.Text);
            UpdateDirty();
        }
        private void textBoxFPS_TextChanged(object sender, EventArgs e)
        {
            _mediaManager.Video.VideoFPS = ConvertToInt(textBoxFPS.Text);
            UpdateDirty();
        }

        private void KeyPressDigitOnly(object sender, KeyPressEventArgs e)
        {
            // Key filtering is delegated to the shared helper for all four numeric boxes.
            NorvaLia.EZ_Std.KeyPressDigitOnly(sender, e);
        }
        // value for an index into comboBox_ExpVideo_mbpp 
        private int ValFromBox_mbpp(int idx)
        {
            // InvariantCulture makes "0.06" parse with '.' on any locale; the result is truncated
            // to an int, "0.06" giving 60.
            return (int)(Convert.ToDouble(comboBox_ExpVideo_mbpp.Items[idx].ToString(), CultureInfo.InvariantCulture)*1000);
        }

        public void Restore()
        {
            // Sets both live values and snapshots from the options before any list is filled.
            LoadFromRegistry();
            // Captured now because filling the lists raises SelectedIndexChanged handlers that
            // overwrite Audio.StreamFormatIndex.
            int formatIndex = _mediaManager.Audio.StreamFormatIndex;
            FillVideos(_mediaManager.Video);
            FillAudios(_mediaManager.Audio);
            // Selects the entry whose Data matches the stored format index; with no match the
            // selection stays as FillAudios left it.
            for (int ii = 0; ii < comboBoxAudioFormat.Items.Count; ii++ )
            {
                ComboBoxItem  item = (ComboBoxItem)comboBoxAudioFormat.Items[ii];
                if (formatIndex == item.Data)
                {
                    comboBoxAudioFormat.SelectedIndex = ii;
                    break;
                }
            }
            // The lists turn the stored codec indexes (-1 is the default codec) into the shown
            // selection, so the shown codecs and format are the baseline for IsDirty.
            _lastAudio.StreamCodecIndex = _mediaManager.Audio.StreamCodecIndex;
            _lastAudio.StreamFormatIndex = _mediaManager.Audio.StreamFormatIndex;
            _lastVideo.StreamCodecIndex = _mediaManager.Video.StreamCodecIndex;
            // Called with null senders since the handlers ignore them; this sets enabled states
            // even when the Checked assignments in FillVideos changed nothing and raised no event.
            radioButtAbsBitrate_CheckedChanged(null,null);
            radioTransferTo_CheckedChanged(null, null);
        }

        private int FillAudios(ProfileStream stream)
        {
            int audioIdx;
            List<ComboBoxItem> audiosFormatList = new List<ComboBoxItem>();
            
            // Fills the codec list and collects format items; audioIdx is the position to
            // preselect in the format list.
            int ret = _mediaManager.FillAudios(comboBoxAudioCodec, audiosFormatList, _mediaManager.Audio, out audioIdx, true);
            try
            {
                _mediaManager.FillAudioFormatListToBox(comboBoxAudioFormat, audiosFormatList, ret >= 0);
                // An out-of-range audioIdx throws here and is swallowed, keeping the filled list
                // with no change of selection.
                comboBoxAudioFormat.SelectedIndex = audioIdx;
            }
            catch (Exception) { }
            return ret;
        }

        private int FillVideos(ProfileStream stream)
        {
            int ret = _mediaManager.FillVideos(comboBoxVideoCodec, stream);
            // On a negative result the bitrate and size controls keep their previous contents.
            if (ret < 0)
                return ret;
            // Any type other than 2 shows as absolute.
            radioButtAbsBitrate.Checked = (_mediaManager.Video.StreamBitrType != 2);
            radioButtRelBitrate.Checked = (_mediaManager.Video.StreamBitrType == 2);
            // Back to kbps by integer division: 1,500,500 shows "1500", and the TextChanged
            // handler then stores 1,500,000 in the live stream.
            textBoxBitrate.Text = (_mediaManager.Video.StreamBitrate/1000).ToString();
            // Defaults to the last preset; the loop never tests that entry, it is only the
            // fallback.
            int ii2, idxToComboBox_mbpp_item = comboBox_ExpVideo_mbpp.Items.Count - 1;
            // Picks the first preset at or above the stored value: stored 200 matches index 4
            // ("0.22", 220), stored 500 matches none and keeps index 6 ("0.44"); the selection
            // handler then stores the preset value.
            for (ii2 = 0; ii2 < idxToComboBox_mbpp_item; ii2++)
                if (ValFromBox_mbpp(ii2) >= _mediaManager.Video.Stream_mbpp)
                {
                    idxToComboBox_mbpp_item = ii2;
                    break;
                }
            comboBox_ExpVideo_mbpp.SelectedIndex = idxToComboBox_mbpp_item;
            radioKeepOriginal.Checked = (_mediaManager.Video.KeepOriginal != 0);
            radioTransferTo.Checked = (_mediaManager.Video.KeepOriginal == 0);
            textBoxWidth.Text = _mediaManager.Video.VideoWidth.ToString();
            textBoxHeight.Text = _mediaManager.Video.VideoHeight.ToString();
            textBoxFPS.Text = _mediaManager.Video.VideoFPS.ToString();
            return 0;
        }

 
        public void LoadFromRegistry()
        {
            // Selecting the first codec fires the codec handlers; the assignments below overwrite
            // whatever those handlers stored.
            if (comboBoxVideoCodec.Items.Count > 0)
                comboBoxVideoCodec.SelectedIndex = 0;
            if (comboBoxAudioCodec.Items.Count > 0)
                comboBoxAudioCodec.SelectedIndex = 0;

            // Each chained assignment sets the snapshot and the live value to the same stored
            // option.
            _lastAudio.StreamCodecIndex = _mediaManager.Audio.StreamCodecIndex =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_acodec];
            _lastAudio.StreamFormatIndex = _mediaManager.Audio.StreamFormatIndex =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_audioformat];

            _lastVideo.StreamCodecIndex = _mediaManager.Video.StreamCodecIndex =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_vcodec];

 
            _lastVideo.StreamBitrType = _mediaManager.Video.StreamBitrType =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_default_stream_bitrate_type];
            _lastVideo.StreamBitrate = _mediaManager.Video.StreamBitrate =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_bitrate];
            _lastVideo.Stream_mbpp = _mediaManager.Video.Stream_mbpp =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_default_stream_mbpp];
 

            _lastVideo.VideoWidth = _mediaManager.Video.VideoWidth =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_width];
            _lastVideo.VideoHeight = _mediaManager.Video.VideoHeight =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_height];
            _lastVideo.VideoFPS = _mediaManager.Video.VideoFPS =
                NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_fps]; 

            _lastVideo.KeepOriginal = _mediaManager.Video.KeepOriginal =
                (NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_keeporiginal] == 0) ? (0) : (1);
            // A stored type of 0 is treated as absolute bitrate.
            if (_mediaManager.Video.StreamBitrType == 0)
                _lastVideo.StreamBitrType = _mediaManager.Video.StreamBitrType = 1;
        }
 
        public void SaveToRegistry()
        {
            // Bitrate is checked only in absolute mode: 8000 to 32,000,000 bps, that is 8 to 32000
            // kbps as typed.
            if (_mediaManager.Video.StreamBitrType != 2)
            {
                if (_mediaManager.Video.StreamBitrate < 8000 || _mediaManager.Video.StreamBitrate > 32000000)
                {
                    throw (new Exception(Configurator.Properties.Resources.WrongBitrate));
                }
            }
            // Size and FPS are checked only when transferring, so zeros are accepted while keeping
            // the original.
            if (_mediaManager.Video.KeepOriginal == 0)
            {
                if (_mediaManager.Video.VideoFPS < 1 || _mediaManager.Video.VideoFPS > 64)
                {
                    throw (new Exception(Configurator.Properties.Resources.WrongFPS));
                }
                if (_mediaManager.Video.VideoHeight < 32 || _mediaManager.Video.VideoHeight > 4096)
                {
                    throw (new Exception(Configurator.Properties.Resources.WrongVideoSize));
                }
                if (_mediaManager.Video.VideoWidth < 32 || _mediaManager.Video.VideoWidth > 4096)
                {
                    throw (new Exception(Configurator.Properties.Resources.WrongVideoSize));
                }
            }

            // Reached only after every check passes, so a thrown exception leaves snapshots and
            // options untouched.
            _lastAudio.StreamCodecIndex = _mediaManager.Audio.StreamCodecIndex;
            _lastAudio.StreamFormatIndex = _mediaManager.Audio.StreamFormatIndex;

            _lastVideo.StreamCodecIndex = _mediaManager.Video.StreamCodecIndex;
           
            _lastVideo.StreamBitrType = _mediaManager.Video.StreamBitrType;
            _lastVideo.StreamBitrate = _mediaManager.Video.StreamBitrate;
            _lastVideo.Stream_mbpp = _mediaManager.Video.Stream_mbpp;

            _lastVideo.KeepOriginal = _mediaManager.Video.KeepOriginal;
            _lastVideo.VideoWidth = _mediaManager.Video.VideoWidth;
            _lastVideo.VideoHeight = _mediaManager.Video.VideoHeight;
            _lastVideo.VideoFPS = _mediaManager.Video.VideoFPS;


            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_acodec] = _lastAudio.StreamCodecIndex;
            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_audioformat] = _lastAudio.StreamFormatIndex;

            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_vcodec] = _lastVideo.StreamCodecIndex;

            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_default_stream_bitrate_type] = _lastVideo.StreamBitrType;
            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_bitrate] = _lastVideo.StreamBitrate;
            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_default_stream_mbpp] = _lastVideo.Stream_mbpp;

            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_keeporiginal] = _lastVideo.KeepOriginal;

            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_width] = _lastVideo.VideoWidth;
            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_height] = _lastVideo.VideoHeight;
            NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.opt_simple_fps] = _lastVideo.VideoFPS;
       }

        public void UpdateDirty()
        {
            // Expects to sit two levels inside a PropertyPage; when the grandparent is not one,
            // nothing is refreshed.
            PropertyPage settings = Parent.Parent as PropertyPage;
            if (settings == null) return;
            settings.UpdateDirty();
        }

        public bool IsDirty
        {
            get 
            {
                // Both radios start unchecked until FillVideos sets them, so the control reports
                // clean before it has been restored.
                if (!radioKeepOriginal.Checked && !radioTransferTo.Checked)
                    return false;

                // Any single differing field marks the page dirty; StreamFormatStringIndex is not
                // compared.
                if (_lastAudio.StreamCodecIndex != _mediaManager.Audio.StreamCodecIndex ||
                    _lastAudio.StreamFormatIndex != _mediaManager.Audio.StreamFormatIndex ||
                    
                    _lastVideo.StreamCodecIndex != _mediaManager.Video.StreamCodecIndex ||
                    _lastVideo.StreamBitrType != _mediaManager.Video.StreamBitrType ||
                    _lastVideo.StreamBitrate != _mediaManager.Video.StreamBitrate ||
                    _lastVideo.Stream_mbpp != _mediaManager.Video.Stream_mbpp ||

                    _lastVideo.KeepOriginal != _mediaManager.Video.KeepOriginal ||
                    _lastVideo.VideoWidth != _mediaManager.Video.VideoWidth ||
                    _lastVideo.VideoHeight != _mediaManager.Video.VideoHeight ||
                    _lastVideo.VideoFPS != _mediaManager.Video.VideoFPS)
                    return true;

                return false;
            }
        }

        private int ConvertToInt(string text)
        {

            try
            {
                // Convert.ToInt32 returns 0 for null and throws on empty, non-numeric or
                // out-of-range text; those throws fall through to the 0 below, so "" and "12a"
                // both give 0.
                return Convert.ToInt32(text);
            }
            catch (Exception) { }
            return 0;
        }

    }
}
