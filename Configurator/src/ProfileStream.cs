/*
 * Holds one stream's encoding settings as public mutable fields with defaults: codec, format and
 * bitrate-type indices, a KeepOriginal flag, a 320x240 frame at 30 fps and a 100000 bitrate.
 */
using System.Net.Sockets;
using FenmeBex.Configurator;
using System.Windows.Forms;
using System.Xml.XPath;
using FenmeBex;
using Configurator.Properties;


namespace Configurator
{
    internal class ProfileStream
    {
        public const int VBR_OFFSET = 5000;

        public int          StreamCodecIndex     = 0;
        public int          StreamFormatIndex    = 0;
        /// <summary>
        /// Unlike its neighbours it has no initializer, so it starts at the int default of 0.
        /// </summary>
        public int          StreamFormatStringIndex;
        public int          StreamBitrType       = 0;
        public int          KeepOriginal         = 1;
        public int          VideoWidth           = 320;
        public int          VideoHeight          = 240;
        public int          VideoFPS             = 30;
        public int          StreamBitrate        = 100000;
        public int          Stream_mbpp          = 160;                 
    }    
}
