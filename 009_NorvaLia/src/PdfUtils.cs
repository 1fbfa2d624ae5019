using Net.Sgoliver.NRtfTree.Util;
using iTextSharp.text;

namespace NorvaLia
{ 
	class PdfUtils
	{
    public static float TwipsToPdf(float twips)
    {
      // Divides twips by 20.5714 instead of 20 (1 point = 20 twips), so 1440 twips give about 70
      // units rather than 72.
      return twips / 20.5714f;
    }
  }
}
