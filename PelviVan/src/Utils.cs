using System;
using System.Drawing;
using System.Windows.Forms;
using NorvaLia;

namespace PelviVan
{
    internal static class Utils
    {
        /// <summary>
        /// Word's main window ("OpusApp"), the owner of the add-in's dialogs.
        /// </summary>
        internal static IWin32Window FindWordWindow()
        {
            return NativeMethods.FindWindow("OpusApp");
        }

        /// <summary>
        /// Message box over Word with the product caption. The text is formatted only when args
        /// are given, so a message holding braces can be passed as it is.
        /// </summary>
        internal static DialogResult ShowMessageBox(MessageBoxIcon icon, string format, params object[] args)
        {
            return ShowMessageBox(MessageBoxButtons.OK, icon, format, args);
        }

        internal static DialogResult ShowMessageBox(MessageBoxButtons buttons, MessageBoxIcon icon, string format, params object[] args)
        {
            string text = (args != null && args.Length > 0) ? string.Format(format, args) : format;
            return MessageBox.Show(FindWordWindow(), text, Options.LMR_APPLICATION_TITLE, buttons, icon);
        }

        /// <summary>
        /// "hh:mm:ss", e.g. "00:01:23".
        /// </summary>
        internal static string TimeSpanToString(TimeSpan span)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        /// <summary>
        /// Mask of a button face: transparent pixels white, the others black.
        /// </summary>
        internal static Bitmap CreateMaskBitmap(Image image)
        {
            Bitmap source = new Bitmap(image);
            Bitmap mask = new Bitmap(source.Width, source.Height);
            for (int y = 0; y < source.Height; ++y)
                for (int x = 0; x < source.Width; ++x)
                    mask.SetPixel(x, y, source.GetPixel(x, y).A < 128 ? Color.White : Color.Black);
            return mask;
        }

        /// <summary>
        /// The image with its transparent pixels in the button face colour, for PasteFace.
        /// </summary>
        internal static Bitmap CreateMappedBitmap(Image image)
        {
            Bitmap mapped = new Bitmap(image.Width, image.Height);
            using (Graphics g = Graphics.FromImage(mapped))
            {
                g.Clear(SystemColors.Control);
                g.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            return mapped;
        }
    }
}
