/*
 * Holds a font's name and RTF charset number and resolves the text encoding for it. InitEncoding
 * first takes the caller's encoding. When a charset is set, it asks the Windows GDI call
 * TranslateCharsetInfo for that charset's ANSI code page and switches to that code page's
 * encoding. A failed lookup or an exception leaves the caller's encoding in place.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NorvaLia
{
    /// <summary>
    /// Минимальный класс описывающий шрифт. Только настолько параметров, сколько нужно.
    /// </summary>    
    internal class RtfFontDef
    {
        /// <summary>
        /// Tells TranslateCharsetInfo to read its first argument as a charset value.
        /// </summary>
        private const int TCI_SRCCHARSET = 1;

        [DllImport("gdi32.dll")]
        private static extern int TranslateCharsetInfo(IntPtr lpSrc, [MarshalAs(UnmanagedType.Struct)] ref CHARSETINFO lpcs, int dwFlags);

        /// <summary>
        /// These layouts mirror the native structs so the marshaller can fill them; only ciACP is
        /// read.
        /// </summary>
        public struct CHARSETINFO
        {
            public int ciCharset;
            public int ciACP;
            public FONTSIGNATURE fs;
        }

        public struct FONTSIGNATURE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] fsUsb;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public int[] fsCsb;
        }
        /// <summary>
        /// Имя шрифта
        /// </summary>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Идентификатор набора символов
        /// </summary>
        public int CharSet
        {
            get { return _charset; }
            set { _charset = value; }
        }

        private String _name = String.Empty;
        /// <summary>
        /// -1 until a charset is assigned; InitEncoding skips the GDI lookup for any negative
        /// value.
        /// </summary>
        private int    _charset  = -1;

        System.Text.Encoding _encoding = System.Text.Encoding.Default;
        public System.Text.Encoding Encoding
        {
            get { return _encoding; }
        }
        public void InitEncoding(System.Text.Encoding encoding)
        {
            _encoding = encoding;

            if (_charset >= 0)          // -1 считается, что кодировка установлена другими методами
                try
                {
                    CHARSETINFO csInfo = new CHARSETINFO();
                    // The charset number travels as the pointer value itself, as TCI_SRCCHARSET
                    // requires. A zero result means the charset is unknown, and the encoding given
                    // to InitEncoding stays.
                    if (TranslateCharsetInfo(new IntPtr(_charset), ref csInfo, TCI_SRCCHARSET) != 0)
                    {
                        _encoding = System.Text.Encoding.GetEncoding(csInfo.ciACP);
                    }
                }
                catch (System.Exception)
                {
                    // Covers Encoding.GetEncoding throwing for a code page this runtime cannot
                    // supply.
                    _encoding = encoding;
                }
        }
    }

}
