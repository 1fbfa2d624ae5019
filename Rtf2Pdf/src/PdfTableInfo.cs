/*
 * Builds an RTF table in PDF as a stack of one-row tables. Text goes into a current phrase,
 * NewParagraph moves the phrase into the current cell, AddCell closes the cell into the current
 * row, and NextRow turns the row into its own PdfPTable. FinishTable wraps all rows in a
 * one-column table and adds it to the document. NewTable must run first: until then the cell and
 * phrase are null, and Add and NewParagraph drop their input.
 */
using System;
using Net.Sgoliver.NRtfTree.Core;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;

namespace NorvaLia
{
  class PdfTableInfo
  {
    List<PdfPCell> _currentRow = new List<PdfPCell>();
    List<PdfPTable> _rows = new List<PdfPTable>();
    PdfPCell _currentCell;
    Phrase _currentPhrase;

    #region Methods
    public void NewParagraph()
    {
      if (_currentCell == null)
        return;

      _currentCell.AddElement(_currentPhrase);
      _currentPhrase = new Phrase();
    }

    public void Add(Image image)
    {
      // Pending text is flushed first, so the image follows it in the cell.
      NewParagraph();
      if (_currentCell == null)
        return;
      _currentCell.AddElement(image);
    }

    public void Add(IElement element)
    {
      if (_currentPhrase == null)
        return;
      _currentPhrase.Add(element);
    }

    public void AddCell(RtfTableProps tableProps)
    {
      if (_currentPhrase != null)
      {
        _currentCell.AddElement(_currentPhrase);
      }
      _currentRow.Add(_currentCell);
      _currentCell = new PdfPCell();
      _currentCell.MinimumHeight = 18;
      _currentPhrase = new Phrase();
    }

		public void NextRow(RtfTableProps tableProps)
		{
			// Each row is a separate table, so rows may differ in column count and widths, and an
			// empty row still gets one column.
			PdfPTable newTable = new PdfPTable(Math.Max(_currentRow.Count, 1));
			List<float> widths = new List<float>();
			float lastX = 0;

			for (int i = 0; i < _currentRow.Count; ++i)
			{
				_currentRow[i].BorderWidth = 0f;

				if (tableProps.CellInfo.Count > i)
				{
					// Widths are relative and come from the gaps between right edges: _cellX
					// values 2000 and 5000 give widths 2000 and 3000. Cells without CellInfo get
					// width 1.
					widths.Add(tableProps.CellInfo[i]._cellX - lastX);
					lastX = tableProps.CellInfo[i]._cellX;

					// When all four borders are equal, they are set at once; otherwise each side
					// is set on its own.
					if (tableProps.CellInfo[i].BorderWidthBottom == tableProps.CellInfo[i].BorderWidthTop &&
						 tableProps.CellInfo[i].BorderWidthLeft == tableProps.CellInfo[i].BorderWidthRight &&
						 tableProps.CellInfo[i].BorderWidthTop == tableProps.CellInfo[i].BorderWidthLeft)
					{
						_currentRow[i].BorderWidth = tableProps.CellInfo[i].BorderWidthTop;
					}
					else
					{
						_currentRow[i].BorderWidth = 0f;
						_currentRow[i].BorderWidthBottom = tableProps.CellInfo[i].BorderWidthBottom;
						_currentRow[i].BorderWidthTop = tableProps.CellInfo[i].BorderWidthTop;
						_currentRow[i].BorderWidthLeft = tableProps.CellInfo[i].BorderWidthLeft;
						_currentRow[i].BorderWidthRight = tableProps.CellInfo[i].BorderWidthRight;
					}
					//must not have a bottom border on cells starting a vertical merge:
					if (tableProps.CellInfo[i]._firstVMerge)
					{
						_currentRow[i].BorderWidthBottom = 0f;
					}
					//must not have a top border on cells following a vertical merge:
					if (tableProps.CellInfo[i]._nextVMerge)
					{
						_currentRow[i].BorderWidthTop = 0f;
					}
				}
				else
				{
					widths.Add(1f);
				}

				newTable.AddCell(_currentRow[i]);
			}
			if (_currentRow.Count == 0)
			{
				newTable.AddCell(newTable.DefaultCell);
			}
			else
				newTable.SetWidths(widths.ToArray());

			_currentRow.Clear();
			_rows.Add(newTable);
		}

    public void NewTable()
    {
      _rows.Clear();
      _currentCell = new PdfPCell();
      _currentPhrase = new Phrase();
      _currentRow.Clear();
    }

    public void FinishTable(PdfWriter writer, Document doc, RtfTableProps tableProps)
    {
      if (_rows.Count == 0)
        return;
      PdfPTable newTable = new PdfPTable(1);
      // No padding or border on the outer cells, so the row tables sit flush against each other.
      newTable.DefaultCell.Padding = 0;
      newTable.DefaultCell.BorderWidth = 0;
      newTable.WidthPercentage = 100;
      newTable.HeaderRows = tableProps.HeaderRows;

      for (int i = 0; i < _rows.Count; ++i)
      {
        newTable.AddCell(_rows[i]);
      }
      doc.Add(newTable);
      NewTable();
    }
    #endregion Methods
  }
}
