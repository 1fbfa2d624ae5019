using System.Drawing;
using System.Windows.Forms;

namespace PelviVan
{
    /// <summary>
    /// Save dialog of the PDF export: the save dialog with a location, where the video is either
    /// embedded in the PDF or linked at the location.
    /// </summary>
    internal class SaveFileDialogForPDF : SaveFileDialogWithLocation
    {
        private readonly RadioButton radioEmbed = new RadioButton();
        private readonly RadioButton radioLocation = new RadioButton();

        internal SaveFileDialogForPDF()
        {
            Controls.Remove(labelLocation);
            radioEmbed.SetBounds(12, 63, 411, 20);
            radioEmbed.Text = "Embed the video in the PDF";
            radioEmbed.Checked = true;
            radioLocation.SetBounds(12, 87, 411, 20);
            radioLocation.Text = "Link the video at this location (URL or path of the WMV file):";
            comboLocation.SetBounds(30, 111, 393, 21);
            buttonOK.Top = buttonCancel.Top = 148;
            Controls.AddRange(new Control[] { radioEmbed, radioLocation });
            ClientSize = new Size(435, 183);
        }

        internal bool IsEmbedded
        {
            get { return radioEmbed.Checked; }
        }
    }
}
