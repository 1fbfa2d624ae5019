using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Text;

using static NorvaLia.WMUtilsCommon;
namespace Configurator
{
    class MediaManager
    {
        ProfileStream _psAudio = new ProfileStream();
        ProfileStream _psVideo = new ProfileStream();
        IWMCodecInfo3 _codecInfo = null;
        bool _isAudioCodec = false;
        bool _isVideoCodec = false;

        #region Properties

        public ProfileStream Audio
        {
            get { return _psAudio; }
        }

        public ProfileStream Video
        {
            get {   return _psVideo; }
        }
        #endregion


        // This method sets up the media-related member variables.  It checks which
        // codec types are installed, and then fills the default audio and video
        // stream settings
        // by filling member variables: _psAudio, _psVideo
        public bool Initialize()
        {
            // Initialization runs once; later calls return true without querying codecs again.
            if (_codecInfo != null)
                return true;

            if (!EnsureIWMCodecInfo3(out _codecInfo))
                return false;
            try
            {
                int iIsCodecThere;
                int hr;

                // Check if there is an Audio Codec installed or not:

                hr = _codecInfo.GetCodecInfoCount(WMMEDIATYPE_Audio, out iIsCodecThere);
                // A failed count call is treated the same as having no codec of that type.
                _isAudioCodec = !(hr < 0 || iIsCodecThere <= 0);

                hr = _codecInfo.GetCodecInfoCount(WMMEDIATYPE_Video, out iIsCodecThere);
                _isVideoCodec = !(hr < 0 || iIsCodecThere <= 0);

                SetForAudioStream(_psAudio);
                SetForVideoStream(_psVideo);
            }
            catch (Exception)
            {
                // Any exception while reading codecs reports failure, but _codecInfo stays set, so
                // a later call returns true without retrying.
                return false;
            }

            return true;
        }


        #region Combo Boxes

        // fill the audio profile dialog with data from retrieved from
        // the codec
        // by referencing member variables: _codecInfo
        public int FillAudios(ComboBox comboCodec, List<ComboBoxItem> formats, ProfileStream stream, out int nFormatStringIndex, bool includeVBR)
        {
            nFormatStringIndex = -1;

            if (_codecInfo == null)
                return 0;

	        int defaultCodecIndex = -1;
	        int numCodecs;

	        int hr = _codecInfo.GetCodecInfoCount(WMMEDIATYPE_Audio,out numCodecs);
	        if (hr<0) 
		        return hr;

            comboCodec.Items.Clear();

            int i;
            for (i = 0; i < numCodecs; i++)
            {
                int cchName = 0;
                // The first call passes a null buffer so the codec reports the name length in
                // cchName; the second call fills a buffer of that size. Both calls must succeed or
                // the whole fill stops with that HRESULT.
                hr = _codecInfo.GetCodecName(WMMEDIATYPE_Audio, i, null, ref cchName);
                if (hr < 0)
                {
                    return hr;
                }

                StringBuilder pwzName = new StringBuilder(cchName);
                hr = _codecInfo.GetCodecName(WMMEDIATYPE_Audio, i, pwzName, ref cchName);
                if (hr < 0)
                {
                    return hr;
                }

                string codecName = pwzName.ToString().ToLower();
                // ACELP.net, lossless and professional codecs are left out of the list. A codec is
                // only listed if it yields at least one usable CBR format.
                if (codecName != "acelp.net" && !codecName.Contains("lossless") && !codecName.Contains("professional"))
                {
                    hr = FillAudioFormatIdxToList(formats, i, includeVBR);
                    // formats is cleared on every call, so Count here refers to this codec alone.
                    if (hr >= 0 && formats.Count >= 1)
                    {
                        // Voice codecs are listed but never chosen as the default; the default is
                        // the last non-voice codec with formats, by codec index.
                        if (!codecName.Contains("voice"))
                            defaultCodecIndex = i;
                        comboCodec.Items.Add(new ComboBoxItem(pwzName.ToString(), i));
                    }
                }
            }

            nFormatStringIndex = stream.StreamFormatStringIndex;

            // Item codec index
            int codecIndex = (stream.StreamCodecIndex >= 0) ? stream.StreamCodecIndex : defaultCodecIndex;
            int idx = -1;
            // Find the combo item for the codec index:
            for (int j = 0; j < comboCodec.Items.Count; j++)
            {
                if (((ComboBoxItem)comboCodec.Items[j]).Data == codecIndex)
                {
                    idx = j;
                    break;
                }
            }

            int selIndex = (idx < 0) ? 0 : idx;
            if (selIndex < comboCodec.Items.Count)
                comboCodec.SelectedIndex = selIndex;

            
            int selectedCodecIndex = 0;

            try
            {
                // SelectedItem is null when no codec was listed, so the cast throws; the stream's
                // codec index is then reset to 0 and formats are still read for codec 0.
                selectedCodecIndex = ((ComboBoxItem)comboCodec.SelectedItem).Data;
            }
            catch (Exception)
            {
                stream.StreamCodecIndex = selectedCodecIndex;
            }
            
            // The formats list is rebuilt for the selected codec, so on return it holds only that
            // codec's formats, not the last one scanned in the loop above.
            hr = FillAudioFormatIdxToList(formats, selectedCodecIndex, includeVBR);

            if (hr < 0)
            {
                return hr;
            }
            
            return 0;
        }

        // fill the video profile dialog with data from retrieved from
        // the codec
        // by referencing member variables: _codecInfo
        public int FillVideos(ComboBox combo, ProfileStream stream)
        {
	        combo.Items.Clear();

            if (_codecInfo == null)
                return 0;

            int defaultCodecIndex = -1;
	        int numCodecs;

	        int hr = _codecInfo.GetCodecInfoCount(WMMEDIATYPE_Video,out numCodecs);
	        if (hr<0) 
		        return hr;

            for (int i = 0; i < numCodecs; i++)
            {
                int cchName = 4;
                hr = _codecInfo.GetCodecName(WMMEDIATYPE_Video, i, null, ref cchName);
                if (hr < 0)
                {
                    return hr;
                }

                StringBuilder pwzName = new StringBuilder(cchName);
                hr = _codecInfo.GetCodecName(WMMEDIATYPE_Video, i, pwzName, ref cchName);
                if (hr < 0)
                {
                    return hr;
                }

                // ignore Image (JPEG) codec and Screen codec
                string codecName = pwzName.ToString().ToLower();
                if (!codecName.Contains("image") && !codecName.Contains("screen"))
                {
                    // set WMV9 codec as default selection
                    if (codecName.Contains("9") && !codecName.Contains("advanced"))
                        defaultCodecIndex = i;
                    combo.Items.Add(new ComboBoxItem(pwzName.ToString(), i));
                }

            }

            // Item codec index
            int codecIndex = (stream.StreamCodecIndex >= 0) ? stream.StreamCodecIndex : defaultCodecIndex;
            int idx = -1;
            // Find the combo item for the codec index:
            for (int j = 0; j < combo.Items.Count; j++)
            {
                if (((ComboBoxItem)combo.Items[j]).Data == codecIndex)
                {
                    idx = j;
                    break;
                }
            }

            // If the wanted codec was filtered out or absent, the first listed codec is selected;
            // with an empty list nothing is selected.
            int selIndex = (idx < 0) ? 0 : idx;
            if (selIndex < combo.Items.Count)
                combo.SelectedIndex = selIndex;

            return 0;
        }

        public int FillAudioFormatIdxToBox(ComboBox combo, int codecIndex, bool includeVBR)
        {
            List<ComboBoxItem> items = new List<ComboBoxItem>();
            int hr = FillAudioFormatIdxToList(items, codecIndex, includeVBR);
            // On failure the box is left empty, even if some formats were collected before the
            // error.
            FillAudioFormatListToBox(combo, items, hr >= 0);
            return hr;
        }

        public void FillAudioFormatListToBox(ComboBox combo, List<ComboBoxItem> items, bool success)
        {
            combo.Items.Clear();
            if (!success)
                return;
            foreach (ComboBoxItem c in items)
                combo.Items.Add(c);
        }

        public int FillAudioFormatIdxToList(List<ComboBoxItem> items, int codecIndex, bool includeVBR)
        {
            items.Clear();

            // add formats: CBR
            return this.AddAudioFormatsToCB(items, false, 0, codecIndex);
        }

        /////////////////////////////////////////////////////////////////////////////
        // This method adds the formats of the given codec to the list, each with
        // its format index and bitrate. Only CBR formats of at least 1 kbit/s
        // with no more than two channels are added.
        // by referencing member variables: _codecInfo
        int AddAudioFormatsToCB(List<ComboBoxItem> items, bool isVBR, int numVBRPasses, int codecIndex)
        {
	        // search the CODEC's Audio Formats:
            // -- first get how many formats this codec supports:
            int numFormats = GetNumberOfFormatsSupported(WMMEDIATYPE_Audio, codecIndex, isVBR, numVBRPasses);

	        // now cycle through the number of supported formats:
	        for (int i = 0; i < numFormats; i++)
	        {
                // Check if we have a VBR or not:
                int nFmt = isVBR ? (ProfileStream.VBR_OFFSET * numVBRPasses) : 0;

                // get the description of the CBR format:
                int nLength = 0;
                IWMStreamConfig ppStreamConfig;
                // As with codec names, the first call with a null buffer only returns the
                // description length in nLength.
                int hr = _codecInfo.GetCodecFormatDesc(WMMEDIATYPE_Audio, codecIndex, i, out ppStreamConfig, null, ref nLength);

                if (hr < 0)
                {
                    return hr;
                }

                StringBuilder pwzDescription = new StringBuilder(nLength);
                hr = _codecInfo.GetCodecFormatDesc(WMMEDIATYPE_Audio, codecIndex, i, out ppStreamConfig, pwzDescription, ref nLength);

                string description = pwzDescription.ToString();

	            // only add items with no more than 2.0 channels
                if (description.ToLower().IndexOf("2.1") < 0 && description.IndexOf("5.1") < 0 && description.IndexOf("7.1") < 0)
 	            {
                    int bitrate;
                    ppStreamConfig.GetBitrate(out bitrate);

                    // Only add CBR formats
                    if (!isVBR && bitrate >= 1000) // we don't need less than 1 kbits/s
                    {
                        // create a new Item to put in the combo box:
                        items.Add(new ComboBoxItem(description, i + nFmt, bitrate));
                    }
	            }
	        }

            return 0;
        }

        #endregion

        #region Default Settings
        // sets the audio stream defaults
        // by filling the given stream
        int SetForAudioStream(ProfileStream stream)
        {
            int numCodecs;
            int hr = _codecInfo.GetCodecInfoCount(WMMEDIATYPE_Audio, out numCodecs);
            if (hr < 0)
                return hr;

            stream.StreamFormatStringIndex = 0;

            bool hasCommonDefault = false;
            // The first codec index that reports any CBR format becomes the default, with format
            // 0; the name filters used for the combo boxes are not applied here.
            for (int i = 0; i < numCodecs; i++)
            {
                stream.StreamCodecIndex = i;
                if (GetNumberOfFormatsSupported(WMMEDIATYPE_Audio, i, false, 0) > 0)
                {
                    stream.StreamFormatIndex = 0;
                    hasCommonDefault = true;
                    break;
                }
            }

            // Returning -1 here leaves StreamCodecIndex at the last codec tried.
            if (!hasCommonDefault)
                return -1;

            return 0;
        }


        // sets the video stream defaults
        // by filling the given stream
        int SetForVideoStream(ProfileStream stream)
        {
            int numCodecs;
            int hr = _codecInfo.GetCodecInfoCount(WMMEDIATYPE_Video, out numCodecs);
            if (hr < 0)
                return hr;

            stream.StreamFormatStringIndex = 0;

            bool hasDefault = false;
            for (int i = 0; i < numCodecs; i++)
            {
                stream.StreamCodecIndex = i;
                if (GetNumberOfFormatsSupported(WMMEDIATYPE_Video, i, false, 0) > 0)
                {
                    hasDefault = true;
                    break;
                }
            }

            if (!hasDefault)
                return -1;

            // Video defaults are 100000 bit/s at 320x240 and 30 frames per second, set only when
            // some video codec has a format.
            stream.StreamBitrate = 100000;

            stream.VideoWidth = 320;
            stream.VideoHeight = 240;
            stream.VideoFPS = 30;

            return 0;
        }

        #endregion

        #region Methods related to creation of default stream

        // This method obtains the codec info interface from a profile manager
        bool EnsureIWMCodecInfo3(out IWMCodecInfo3 ppCodecInfo3)
        {
            ppCodecInfo3 = null;
            try
            {
                IWMProfileManager pManager;
                // The codec information interface is obtained by casting the profile manager to
                // IWMCodecInfo3; the cast fails if that interface is not implemented.
                int hr = WMCreateProfileManager(out pManager);
                if (hr < 0)
                {
                    return false;
                }

                try
                {
                    ppCodecInfo3 = (IWMCodecInfo3)pManager;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            catch { return false; }
            return true;
        }

        // given all these parms, return how many formats the codec supports:
        int GetNumberOfFormatsSupported(Guid guidStreamType, int codecIndex, bool isVBR, int numPasses)
        {
	        // VBR settings
            int hr = SetCodecVBRSettings(_codecInfo, guidStreamType, codecIndex, isVBR, numPasses);

            // A failed VBR setting counts as zero formats, so the codec is treated as having none.
            if (hr < 0)
            {
                return 0;
            }
            
            // search the CODEC's Formats:
            // -- first get how many formats this codec supports:
            int formatCount;
            hr = _codecInfo.GetCodecFormatCount(guidStreamType, codecIndex, out formatCount);
            if (hr < 0)
            {
                // A failed count returns the negative HRESULT, which callers testing "> 0" or
                // looping "i < count" treat as no formats.
                return hr;
            }

	        return formatCount;
        }


        // function to set the VBR parameters for a given codec to pass into GetCodecFormatCount: 
        int SetCodecVBRSettings (IWMCodecInfo3 pCodecInfo3, Guid guidCodecType, int codecIndex, bool isVBR, int VBRPasses)
        {
	        if (pCodecInfo3 == null)
		        return -1;

	        // The BOOL attribute is sent as a 4-byte integer, 1 for VBR and 0 for CBR.
	        int yesVBR = Convert.ToInt32(isVBR);

	        //  _VBRENABLED = type BOOL, meaning 4 bytes
	        int hr = pCodecInfo3.SetCodecEnumerationSetting(guidCodecType, codecIndex, "_VBRENABLED", AttrDataType.BOOL, ref yesVBR, 32/8);
	        if (hr < 0) 
            {
                // The enumeration call fails with this HRESULT when a codec has no VBR setting to
                // turn off; for a CBR request that is treated as success, so codecs without VBR
                // support still list their CBR formats. A VBR request failing the same way is
                // passed back to the caller.
                if (!isVBR && hr == -1072886835)
                {
                    // Some codecs don't support VBR, so fix this here to make list population easier
                    hr = 0;
                }
                else
                {
    		        return hr;
                }
            }

	        // The pass count is set only for VBR; with CBR the _VBRENABLED result is returned
	        // alone.
	        if (isVBR)
	        {
		        // _PASSESUSED = type DWORD, meaning 4 bytes
		        hr = pCodecInfo3.SetCodecEnumerationSetting(guidCodecType, codecIndex, "_PASSESUSED", AttrDataType.DWORD, ref VBRPasses, 32/8);
	        }

	   	    return hr;
        }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Method			: MediaManager()
        /// Input			: None
        /// Output			: None
        /// </summary>
        public MediaManager()
        {
        }
     
        #endregion
    }
}
