using Net.Sgoliver.NRtfTree.Core;
using System;

namespace NorvaLia
{
	class RtfDocProps
	{
		#region Props
		/// <summary>
		/// Measurements below are in twips, 1440 per inch; the defaults 12240 x 15840 are an 8.5 x
		/// 11 inch page.
		/// </summary>
		int _deftab = 720;     // Default tab width in twips
		int _hyphhotz = 0;     // Hyphenation hot zone in twips
		int _hyphconsec = 0;   // Number of consecutive hyphens
		int _linestart = 1;    // Starting line number
		int _deflang = 0;      // Default language
		int _deflangfe = 0;    // Default language for Far Eastern text
		int _doctype = 0;      // Type of document
		bool _hyphauto = false; // Automatic hyphenation
		bool _hyphcaps = true;  // Hyphenate words in all-caps
		bool _doctemp = false;  // Template document
		bool _fromtext = false; // Converted from a text file
		bool _fromhtml = false; // Converted from an HTML file
		bool _horzdoc = false;  // Horizontal document display
		bool _vertdoc = false;  // Vertical document display
		bool _jcompress = true;  // Compress space in justified text
		bool _jexpand = false;   // Expand space in justified text
		bool _lnongrid = false;  // Lines snap to grid
		int _viewkind = 0;     // Type of view
		int _viewzk = 0;     // Zoom type
		int _viewscale = 100;   // Zoom percentage
		int _paperw = 12240;   // Paper width (US Letter)
		int _paperh = 15840;   // Paper height (US Letter)
		int _margl = 1800;    // Left margin
		int _margr = 1800;    // Right margin
		int _margt = 1440;    // Top margin
		int _margb = 1440;    // Bottom margin
		bool _landscape = false;// Page orientation (Landscape / Portrait)
		int _pgnstart = 1;    // Initial page number in the document
		int _tsd = 0;     // Section divider character
		int _codepage = 1252;  // Code page for the document from ANSICPGx control word (Western Europe is default)

		bool _pgbrdrhead = false; // Include header in page border measurement
		bool _pgbrdrfoot = false; // Include footer in page border measurement
		bool _pgbrdrt = false; // Page border appears on top of page
		bool _pgbrdrb = false; // Page border appears on bottom of page
		bool _pgbrdrl = false; // Page border appears on left side of page
		bool _pgbrdrr = false; // Page border appears on right side of page
		
		#region Get/Set
		public int PaperWidth
		{
			get { return _paperw; }
		}

		public int PaperHeight
		{
			get { return _paperh; }
		}

		public bool IsLandscape
		{
			get { return _landscape; }
		}
		
		public int MarginLeft
		{
			get { return _margl; }
		}

		public int MarginRight
		{
			get { return _margr; }
		}

		public int MarginTop
		{
			get { return _margt; }
		}

		public int MarginBottom
		{
			get { return _margb; }
		}

		public int CodePage
		{
			get { return _codepage; }
		}

		public int DefLang
		{
			get { return _deflang; }
		}

		public int DefLangFE
		{
			get { return _deflangfe; }
		}
		#endregion Get/Set
		#endregion Props

		#region Methods
		public bool Parse(RtfTreeNode node)
		{
			switch(node.NodeKey)
			{
				case "deftab":
					_deftab = node.Parameter;
					break;
				case "hyphhotz":
					_hyphhotz = node.Parameter;
					break;
				case "hyphconsec":
					_hyphconsec = node.Parameter;
					break;
				case "hyphcaps":
					// A bare control word or any nonzero parameter turns the flag on; "\hyphcaps0"
					// turns it off.
					_hyphcaps = (!node.HasParameter || node.Parameter != 0);
					break;
				case "hyphauto":
					_hyphauto = (!node.HasParameter || node.Parameter != 0);
					break;
				case "linestart":
					_linestart = node.Parameter;
					break;
				case "doctemp":
					// These flags are only ever switched on; their presence alone sets them.
					_doctemp = true;
					break;
				case "deflang":
					_deflang = node.Parameter;
					break;
				case "deflangfe":
					_deflangfe = node.Parameter;
					break;
				case "doctype":
					_doctype = node.Parameter;
					break;
				case "fromtext":
					_fromtext = true;
					break;
				case "fromhtml":
					_fromhtml = true;
					break;
				case "horzdoc":
					_horzdoc = true;
					break;
				case "vertdoc":
					_vertdoc = true;
					break;
				case "jcompress":
					_jcompress = true;
					break;
				case "jexpand":
					_jexpand = true;
					break;
				case "lnongrid":
					_lnongrid = true;
					break;
				case "viewkind":
					_viewkind = node.Parameter;
					break;
				case "viewscale":
					_viewscale = node.Parameter;
					break;
				case "viewzk":
					_viewzk = node.Parameter;
					break;
				case "paperw":
					_paperw = node.Parameter;
					break;
				case "paperh":
					_paperh = node.Parameter;
					break;
				case "margl":
					_margl = node.Parameter;
					break;
				case "margr":
					_margr = node.Parameter;
					break;
				case "margt":
					_margt = node.Parameter;
					break;
				case "margb":
					_margb = node.Parameter;
					break;
				case "landscape":
					_landscape = true;
					break;
				case "pgnstart":
					_pgnstart = node.Parameter;
					break;
				case "tsd":
					_tsd = node.Parameter;
					break;
        case "ansicpg":
          _codepage = node.Parameter;
          break;

				//Known but ignored
				case "fracwidth":
				case "makebackup":
				case "defformat":
				case "psover":
				case "windowcaption":
					break;
				default:
					// False tells the caller this node is not a document property, so it can try
					// other handlers.
					return false; //Unknown tag
			}
			return true;
		}
		#endregion Methods

		#region Cloneable
    public RtfDocProps Clone()
		{
			// A shallow copy is enough here because every field is a value type.
			return (RtfDocProps)this.MemberwiseClone();
		}
		#endregion Cloneable

	}
}
