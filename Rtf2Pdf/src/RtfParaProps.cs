/*
 * Holds the paragraph formatting read from RTF control words, together with the character
 * formatting that goes with it, and copies it onto an iTextSharp Paragraph. Parse updates the
 * state one node at a time, forwards paragraph and line breaks to the step callbacks, and returns
 * false for keywords it does not handle. Apply then sets alignment, spacing and indents. Clone
 * deep-copies the font properties so that a copy can change them without affecting the original.
 */
using iTextSharp;
using iTextSharp.text;
using Net.Sgoliver.NRtfTree.Core;

namespace NorvaLia
{
	internal class RtfParaProps
	{
		private RtfParaAlignment _align = RtfParaAlignment.paraLeft;
		private RtfFontProps _fontProps = new RtfFontProps();
		private bool _inTable = false;
		private int _spaceBefore = 0;
		private int _spaceAfter = 0;
		private int _leftIndent = 0;
		private int _rightIndent = 0;
		private int _firstIndent = 0;

		public RtfFontProps FontProps
		{
			get {return _fontProps;}
		}

		public bool InTable
		{
			get { return _inTable; }
		}

		public bool Parse(RtfTreeNode node, IRtf2PdfSteps steps)
		{
			switch(node.NodeKey)
			{
				// New paragraph
				case "par":
					// Breaks change no state here, and the callbacks decide what to emit.
					steps.OnNewParagraph();
					break;
				
				// New line
				case "line":
					steps.OnNewLine();
					break;

				// Initialize paragraph to default
				case "pard":
					// pard resets only the paragraph properties, and the font properties stay as
					// they are.
					SetDefault();
					break;

				// In table
				case "intbl":
					_inTable = true;
					break;

				// Align center
				case "qc":
					this._align = RtfParaAlignment.paraCentered;
					break;

				// Align left
				case "ql":
					this._align = RtfParaAlignment.paraLeft;
					break;

				// Align right
				case "qr":
					this._align = RtfParaAlignment.paraRight;
					break;

				// Justified alignment
				case "qj":
					this._align = RtfParaAlignment.paraJustified;
					break;

				// Space before paragraph
				case "sb":
					this._spaceBefore = node.Parameter;
					break;

				// Space after paragraph
				case "sa":
					this._spaceAfter = node.Parameter;
					break;

				// Left indent
				case "li":
					this._leftIndent = node.Parameter;
					break;

				// First indent
				case "fi":
					this._firstIndent = node.Parameter;
					break;

				// Right indent
				case "ri":
					this._rightIndent = node.Parameter;
					break;

				// Accepted so the caller sees them as consumed, but the alignment stays unchanged.
				case "qd":
				case "qk":
				case "qt":
					break;

				default:
					return false;
			}

			return true;
		}

		public void Apply(iTextSharp.text.Paragraph para)
		{
			string alignment;

			switch(this._align)
			{
				case RtfParaAlignment.paraCentered:
					alignment = "Center";
					break;

				case RtfParaAlignment.paraRight:
					alignment = "Right";
					break;

				case RtfParaAlignment.paraJustified:
					alignment = "Justify";
					break;

				// Left also covers any other alignment value.
				default:
					alignment = "Left";
					break;
			}

			para.SetAlignment(alignment);

			// RTF gives spacing and indents in twips, and they are converted here through
			// PdfUtils.TwipsToPdf.
			para.SpacingBefore = PdfUtils.TwipsToPdf(this._spaceBefore);
			para.SpacingAfter = PdfUtils.TwipsToPdf(this._spaceAfter);
			para.IndentationLeft = PdfUtils.TwipsToPdf(this._leftIndent);
			para.IndentationRight = PdfUtils.TwipsToPdf(this._rightIndent);
			para.FirstLineIndent = PdfUtils.TwipsToPdf(this._firstIndent);
		}

		private void SetDefault()
		{
			_align = RtfParaAlignment.paraLeft;
			_inTable = false;
			_spaceAfter = _spaceBefore = 0;
			_leftIndent = _rightIndent = _firstIndent = 0;
		}

		public RtfParaProps Clone()
		{
			RtfParaProps props = (RtfParaProps)this.MemberwiseClone();
			// MemberwiseClone alone would share the RtfFontProps instance, so it is cloned as
			// well.
			props._fontProps = _fontProps.Clone();
			return props;
		}
	}
}
