/*
 * Three per-document flags; the playback-time flag defaults to true when Recorder.IsInstalled is
 * false.
 */
namespace PelviVan
{
    internal class DocumentState
    {
        public bool m_isStateProtected; //文档处于保护
        public bool m_isToolbarInited; //是否初始化打开工具条
        public bool m_isTimeFromPlayback = !Recorder.IsInstalled;
    }
                                   
}
