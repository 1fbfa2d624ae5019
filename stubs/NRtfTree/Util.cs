// Stand-in for the NRtfTree RTF library (Net.Sgoliver.NRtfTree.Util), which NuGet does not serve.
// Written from the calls of Rtf2Pdf only: reads pictures ({\pict ...}) and OLE objects
// ({\object ...}) out of the tree built by RtfTree.
using System;
using System.Drawing.Imaging;
using System.IO;
using Net.Sgoliver.NRtfTree.Core;

namespace Net.Sgoliver.NRtfTree.Util
{
    public class ImageNode : RtfTreeNode
    {
        /// <param name="groupNode">The {\pict ...} group.</param>
        public ImageNode(RtfTreeNode groupNode) : base(groupNode)
        {
        }

        public int Width { get { return Param("picw"); } }
        public int Height { get { return Param("pich"); } }
        public int DesiredWidth { get { return Param("picwgoal"); } }
        public int DesiredHeight { get { return Param("pichgoal"); } }
        public int ScaleX { get { return Param("picscalex"); } }
        public int ScaleY { get { return Param("picscaley"); } }

        /// <summary>Null for a picture kind that has no ImageFormat (e.g. a device-dependent bitmap).</summary>
        public ImageFormat ImageFormat
        {
            get
            {
                if (SelectSingleChildNode("jpegblip") != null) return ImageFormat.Jpeg;
                if (SelectSingleChildNode("pngblip") != null) return ImageFormat.Png;
                if (SelectSingleChildNode("emfblip") != null) return ImageFormat.Emf;
                if (SelectSingleChildNode("wmetafile") != null) return ImageFormat.Wmf;
                if (SelectSingleChildNode("dibitmap") != null) return ImageFormat.Bmp;
                return null;
            }
        }

        /// <summary>The picture file; a \dibitmap gets the BMP file header it lacks in RTF.</summary>
        public byte[] GetByteData()
        {
            byte[] data = Hex.Decode(Text);
            if (SelectSingleChildNode("dibitmap") == null || data.Length < 40)
                return data;
            int size = BitConverter.ToInt32(data, 0), bits = BitConverter.ToUInt16(data, 14), used = BitConverter.ToInt32(data, 32);
            int offset = 14 + size + 4 * (used != 0 ? used : bits <= 8 ? 1 << bits : 0)
                + (size == 40 && BitConverter.ToInt32(data, 16) == 3 ? 12 : 0);
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte)'B'); bw.Write((byte)'M');
            bw.Write(14 + data.Length); bw.Write(0); bw.Write(offset);
            bw.Write(data);
            return ms.ToArray();
        }

        int Param(string keyword)
        {
            RtfTreeNode node = SelectSingleChildNode(keyword);
            return node != null ? node.Parameter : -1;
        }
    }

    public class ObjectNode : RtfTreeNode
    {
        /// <param name="objectGroup">The {\object ...} group.</param>
        public ObjectNode(RtfTreeNode objectGroup) : base(objectGroup)
        {
        }

        /// <summary>The ProgID of {\*\objclass ...}.</summary>
        public string ObjectClass
        {
            get
            {
                RtfTreeNode node = SelectSingleNode("objclass");
                return node != null && node.NextSibling != null ? node.NextSibling.NodeKey : string.Empty;
            }
        }

        /// <summary>The bytes of {\*\objdata ...} (an OLE1 object holding the object's storage).</summary>
        public byte[] GetByteData()
        {
            RtfTreeNode node = SelectSingleNode("objdata");
            return Hex.Decode(node != null ? node.Parent.Text : string.Empty);
        }
    }

    static class Hex
    {
        public static byte[] Decode(string hex)
        {
            MemoryStream ms = new MemoryStream(hex.Length / 2);
            int high = -1;
            foreach (char c in hex)
            {
                int v = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
                if (v < 0)
                    continue;
                if (high < 0)
                    high = v;
                else
                {
                    ms.WriteByte((byte)(high * 16 + v));
                    high = -1;
                }
            }
            return ms.ToArray();
        }
    }
}
