namespace NorvaLia
{
    /// <summary>
    /// Знаения RTF параметров - перманентное состояние. Значимо для всего текста.
    /// Сохранять состояние и безопасно его модифицировать надо клонированием.
    /// </summary>
    internal class RtfState
    {
        public RtfDocProps    DocProps
        {
            get { return _rtfDocProps; }
        }
        public RtfParaProps   ParaProps
        {
            get { return _rtfParaProps; }
        }
        public RtfTableProps  TableProps
        {
            get { return _rtfTableProps; }
        }
        public string HyperLink
        {
            get { return _rtfHyperLink; }
            set { _rtfHyperLink = value ; }
        }

        // Создать копию свойства
        public RtfState Clone()
        {
            // Each property set is cloned so a saved state is not changed by later edits; the
            // hyperlink string is immutable and can be shared.
            return new RtfState() { _rtfDocProps  = _rtfDocProps.Clone()
                                  , _rtfParaProps = _rtfParaProps.Clone()
                                  , _rtfTableProps = _rtfTableProps.Clone()
                                  , _rtfHyperLink = _rtfHyperLink
                                  };
        }

        private RtfDocProps   _rtfDocProps  = new RtfDocProps();        // Параметры документа (\rtfN)
        private RtfParaProps  _rtfParaProps = new RtfParaProps();       // Абзацные параметры (\parN ...)
        private RtfTableProps _rtfTableProps = new RtfTableProps();     // Параметры таблиц (\trowd ...)
        /// <summary>
        /// Null until a hyperlink is set; clones carry the same reference.
        /// </summary>
        private string _rtfHyperLink;
    }

}
