/*
 * Cell event that places a form field's widget inside a table cell once the table knows the cell's
 * position, then registers the field with the writer. The widget is a width-by-width square inset
 * by the cell padding, at the bottom-left corner when adjustLeft is set, otherwise at the
 * top-right.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace NorvaLia
{
  class FieldCell : IPdfPCellEvent
  {
    public FieldCell(PdfFormField formField, int width, PdfWriter writer, bool adjustLeft)
    {
      this.formField = formField;
      this.width = width;
      this.writer = writer;
      this.adjustLeft = adjustLeft;
    }

    public void CellLayout(PdfPCell cell, iTextSharp.text.Rectangle position, PdfContentByte[] canvases)
    {
      // Discards content already on the table's line canvas before the widget is placed.
      canvases[PdfPTable.LINECANVAS].Reset();
      if (adjustLeft)
      {
        formField.SetWidget(
          new Rectangle(position.Left + cell.PaddingLeft,
            position.Bottom + cell.PaddingBottom,
            position.Left + cell.PaddingLeft + width,
            position.Bottom + cell.PaddingBottom + width),
          PdfAnnotation.HighlightPush);
      }
      else
      {
        formField.SetWidget(
          new Rectangle(position.Right - cell.PaddingRight - width,
            position.Top - cell.PaddingTop - width,
            position.Right - cell.PaddingRight,
            position.Top - cell.PaddingTop),
          PdfAnnotation.HighlightPush);
      }
      writer.AddAnnotation(formField);
    }

    private PdfFormField formField;
    private PdfWriter writer;
    private int width;
    private bool adjustLeft;    
  }
}
