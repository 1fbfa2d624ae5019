/*
 * Helpers for moving RTF measures and pictures into iTextSharp.
 */
using Net.Sgoliver.NRtfTree.Util;
using iTextSharp.text;

namespace NorvaLia
{ 
	class PdfUtils
	{
    public static float TwipsToPdf(float twips)
    {
      // For example, 1440 twips gives about 70.0.
      return twips / 20.5714f;
    }

    /// <summary>
    /// The picture as an iTextSharp image, its transparent pixels shown in the given colour.
    /// </summary>
    public static Image GetImage(System.Drawing.Image image, System.Drawing.Color transparent)
    {
      // 24-bit RGB has no alpha, so after clearing to the given colour and drawing the picture on
      // top, that colour shows wherever the picture was transparent; the result goes to iTextSharp
      // as PNG bytes.
      System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
      {
        g.Clear(transparent);
        g.DrawImage(image, 0, 0, image.Width, image.Height);
      }
      System.IO.MemoryStream ms = new System.IO.MemoryStream();
      bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
      bmp.Dispose();
      return Image.GetInstance(ms.ToArray());
    }
  }
}
