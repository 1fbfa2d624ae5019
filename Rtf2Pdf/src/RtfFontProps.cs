/*
 * Tracks the character formatting in effect while RTF control words are read, and turns it into an
 * iTextSharp font. Parse updates the state from one node at a time and reports whether it consumed
 * the keyword. GetEncoding and PdfFont later resolve the stored font and color indexes against the
 * document's tables, falling back when an index is out of range. Clone gives an independent copy,
 * since every field is a value type.
 */
using System;
using System.Drawing;
using System.Text;
using iTextSharp.text;
using Net.Sgoliver.NRtfTree.Core;

namespace NorvaLia
{
	internal class RtfFontProps
	{
		private bool _bold = false;
		private bool _caps = false;
		private int _cb = 0;
		private int _cf = 0;
		/// <summary>
		/// -1 means no font index has been set, and the lookups then fall back to the first entry
		/// of the font table.
		/// </summary>
		private int _f = -1;
		private bool _italic = false;
		private bool _underline = false;
		private bool _striked = false;
		/// <summary>
		/// Size in half-points as RTF gives it, so the default of 24 becomes a 12 point font in
		/// PdfFont.
		/// </summary>
		private int _fs = 24;
		private int _lang = -1;
		private int _langfe = -1;

		public bool Bold
		{
			get {return _bold;}
		}

		public bool Caps
		{
			get { return _caps; }
		}

		public int BackColor
		{
			get {return _cb;}
		}

		public int ForeColor
		{
			get {return _cf;}
		}

		public int Font
		{
			get {return _f;}
		}

		public bool Italic
		{
			get {return _italic;}
		}

		public bool Underline
		{
			get {return _underline;}
		}

		public bool Striked
		{
			get {return _striked;}
		}

		public int FontSize
		{
			get {return _fs;}
		}

		public int Lang
		{
			get {return _lang;}
		}

		public int LangFE
		{
			get {return _langfe;}
		}

		public Encoding GetEncoding(RtfTree tree, RtfFontDef[] fonts)
		{
			// Order of fallback: the selected font's encoding, then the first font's, then the
			// tree's encoding when the font table is empty.
			if(fonts.Length > Font && Font != -1)
				return fonts[Font].Encoding;
			else if(fonts.Length > 0)
				return fonts[0].Encoding;
			else
				return tree.GetEncoding();
		}

		public bool Parse(RtfTreeNode node, RtfDocProps docProps)
		{
			switch(node.NodeKey)
			{
				// Initialize properties
				case "plain":
					// plain resets every character property, and takes the languages from the
					// document defaults rather than -1.
					_bold=_italic=_underline=_striked=false;
					_fs=24;
					_cb=_cf=0;
					_f = -1;
					_caps = false;
					_lang = docProps.DefLang;
					_langfe = docProps.DefLangFE;
					break;

				// Bold font
				case "b":
					// A bare toggle such as b or b1 turns it on, and only an explicit b0 turns it
					// off.
					_bold=(!node.HasParameter || node.Parameter!=0);
					break;

				// All capitals on
				case "caps":
					_caps = (!node.HasParameter || node.Parameter!=0);
					break;

				// Background color
				case "cb":
					_cb=node.Parameter;
					break;

				// Foreground color
				case "cf":
					_cf=node.Parameter;
					break;

				// Font index
				case "f":
					_f = node.Parameter;
					break;

				// Font size
				case "fs":
					_fs=node.Parameter;
					break;

				// Italic font
				case "i":
					_italic=(!node.HasParameter || node.Parameter!=0);
					break;

				// Striked text
				case "strike":
					_striked=(!node.HasParameter || node.Parameter!=0);
					break;

				// Underlined text
				case "ul":
					_underline=(!node.HasParameter || node.Parameter!=0);
					break;

				// Disable underline
				case "ulnone":
					_underline = false;
					break;

				// Language
				case "lang":
					_lang = node.Parameter;
					break;

				// Language far east
				case "langfe":
					_langfe = node.Parameter;
					break;


				// Recognised but not rendered: they return true so the caller treats them as
				// consumed.
				case "animtext":
				case "accnone":
				case "accdot":
				case "acccomma":
				case "cchs":
				case "charscalex":
				case "cs":
				case "cgrid":
				case "g":
					break;

				default:
					// False tells the caller that this keyword is not a character property.
					return false;
			}

			return true;
		}

		public iTextSharp.text.Font PdfFont(System.Drawing.Color[] colors, RtfFontDef[] fonts)
		{
			// The bold, italic, underline and strike style flags of the iTextSharp font.
			int style = 0;

			if(Bold)
				style |= iTextSharp.text.Font.BOLD;
			if(Italic)
				style |= iTextSharp.text.Font.ITALIC;
			if(Underline)
				style |= iTextSharp.text.Font.UNDERLINE;
			if(Striked)
				style |= iTextSharp.text.Font.STRIKETHRU;

			iTextSharp.text.BaseColor color = iTextSharp.text.BaseColor.Black;

			// cf defaults to 0, so a nonempty color table gives its first entry, while an empty
			// table leaves the text black.
			if(colors.Length > ForeColor && ForeColor != -1)
				color = new iTextSharp.text.BaseColor(colors[ForeColor]);

			RtfFontDef fontDef = new RtfFontDef();
			fontDef.Name = "Helvetica";

			if(fonts.Length > Font && Font != -1)
				fontDef = fonts[Font];
			else if(fonts.Length > 0)
				fontDef = fonts[0];

			// If the named font can't be created, the same request is retried with Helvetica,
			// keeping the size, style and color.
			try
			{
				return FontFactory.GetFont(fontDef.Name, "Identity-H", true, (float)FontSize / 2, style, color);
			}
			catch(System.Exception)
			{
				return FontFactory.GetFont("Helvetica", "Identity-H", true, (float)FontSize / 2, style, color);
			}
		}

		public RtfFontProps Clone()
		{
			return (RtfFontProps)this.MemberwiseClone();
		}
	}
}
