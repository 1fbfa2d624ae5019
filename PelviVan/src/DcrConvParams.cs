/*
 * Works out whether video is exported and at what frame size, starting from the player's export
 * frame size. A zero or negative dimension turns video conversion off. In option mode 0, the size
 * is capped by the user's maximum width and height while the source aspect ratio is kept.
 */
namespace PelviVan
{
    class DcrConvParams
    {
        public readonly bool bConvVideo;
        public readonly int iVideoWidth;
        public readonly int iVideoHeight;

        public DcrConvParams(Player player)
        {
            iVideoWidth = player.VideoExpFrameWidth;
            iVideoHeight = player.VideoExpFrameHeight;
            bConvVideo = iVideoWidth > 0 && iVideoHeight > 0;

            if (bConvVideo && NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.VIDEO_TOCVTMODE] == 0)
            { // If user limits size, then adapt size for conversion here
                int iMaxW = NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.VIDEO_MAXWIDTH];
                int iMaxH = NorvaLia.Options.m_intOpts[NorvaLia.OptionsValue.VIDEO_MAXHEIGHT];

                int iNewWidth = iMaxW;
                int iNewHeight = iMaxH;
                if (iNewWidth > iVideoWidth) { iNewWidth = iVideoWidth; }
                if (iNewHeight > iVideoHeight) { iNewHeight = iVideoHeight; }

                // For example, a 1920*1080 source with a 1280*1280 limit is first clamped to
                // 1280*1080. Then iNewHeight2 is 720 and iNewWidth2 is 1920, so the height drops
                // and the result is 1280*720. Integer division truncates.
                int iNewHeight2 = (iNewWidth * iVideoHeight) / iVideoWidth;
                int iNewWidth2 = (iNewHeight * iVideoWidth) / iVideoHeight;
                if (iNewWidth > iNewWidth2) { iNewWidth = iNewWidth2; }
                else if (iNewHeight > iNewHeight2) { iNewHeight = iNewHeight2; }
                iVideoWidth = iNewWidth;
                iVideoHeight = iNewHeight;
            }
            NorvaLia.Logger.OutputString("Video converted size must be {0} * {1}", iVideoWidth, iVideoHeight);
        }
    }
}
