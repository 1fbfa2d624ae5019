/*
 * Turns the table keywords of a parsed RTF tree into row and table events on IRtf2PdfSteps. It
 * also collects each row's cell definitions, with widths, borders and merge flags, as PdfCellInfo
 * objects. The caller feeds Parse one keyword node at a time, and a false result means the keyword
 * is not a table property. Whether a row is open, whether the next row starts a table, and the
 * header-row count are static fields shared by every instance and clone. Init returns them to
 * their start values, while the cell list belongs to the instance.
 */
using System.Collections.Generic;
using Net.Sgoliver.NRtfTree.Core;

namespace NorvaLia
{
    /// <summary>
    /// A PdfPCell that also carries RTF cell-definition values: _clwWidth and _cellX are in PDF
    /// units converted from twips. The two flags come from clvmgf and clvmrg, which mark the first
    /// cell and a continuing cell of a vertical merge.
    /// </summary>
    class PdfCellInfo : iTextSharp.text.pdf.PdfPCell
    {
        public float _clwWidth;
        public float _cellX;
        public bool  _firstVMerge = false;
        public bool  _nextVMerge = false;
    }

    /// <summary>
    /// Таблицы.
    /// </summary>
    internal class RtfTableProps
    {
        /// <summary>
        /// Настройки ячеек.
        /// </summary>
        public List<PdfCellInfo> CellInfo
        {
            // Returns the live list, not a copy. trowd clears it for each outer row, and cellx
            // fills or replaces its entries.
            get { return _cellsInfo; }
        }
        /// <summary>
        /// Количество повторяющихся строк.
        /// </summary>
        public int HeaderRows
        {
            // Collapses any trhdr count to 0 or 1, so three rows marked trhdr still report 1.
            get { return _headerRows>0 ? 1 : 0; }
        }

        /// <summary>
        /// Needed before each new document, because these static fields otherwise keep the values
        /// left by the previous one.
        /// </summary>
        public static void Init()
        {
            _inRow = false;
            _newTable = true;
            _headerRows = 0;
        }

        /// <summary>
        /// Consumes one table keyword and returns true, including for the border and diagonal
        /// keywords it only ignores. The callbacks run in this order: OnTableStart for a table's
        /// first row, OnRowStart, OnCellEnd per cell, OnRowEnd, and OnTableEnd after a row that saw
        /// lastrow.
        /// </summary>
        public bool Parse(RtfTreeNode node, IRtf2PdfSteps steps)
        {
            switch (node.NodeKey)
            {
                case "trowd":
                {
                    // Each trowd clears the flag, so only a lastrow seen after the latest trowd
                    // ends the table.
                    _lastRow = false;
                    if (_inRow)
                    {
                        /*
                         * Таблицы, вложенные в ячейки не поддерживаются в PDF (а жаль).
                         * По этой причине скинем вложенную в ячейку таблицу в ячейку во внешней таблице.
                         */ 
                        return true;
                    }
                    // Each outer row rebuilds its cell definitions from slot 0, so the cellx
                    // keywords after this trowd append in order.
                    _cellsInfo.Clear();
                    _cellIdx = 0;
                    _inRow = true;
                    // _newTable starts true and becomes true again after a lastrow row, so
                    // OnTableStart fires once per table and the header count restarts with it.
                    if (_newTable)
                    {
                        _headerRows = 0;
                        _newTable = false;
                        steps.OnTableStart();
                    }
                    steps.OnRowStart();
                    break;
                }
                case "irow":
                {
                    _irow = node.Parameter;
                    break;
                }
                case "row":
                {
                    // Closing the row first lets the next trowd start a new row instead of being
                    // taken as nested.
                    _inRow = false;
                    steps.OnRowEnd();
                    // Without lastrow, the next trowd continues the same table and no further
                    // OnTableStart is raised.
                    if (_lastRow)
                    {
                        steps.OnTableEnd();
                        _newTable = true;
                    }
                    // Only the index is reset, not the list, so cellx keywords arriving before
                    // another trowd overwrite existing slots.
                    _cellIdx = 0;
                    break;
                }
                case "cell":
                {
                    // A cell seen while no row is open and no table has begun marks a row as open.
                    // A trowd that follows then takes the nested-table branch and returns early.
                    if (!_inRow  &&  _newTable)
                    {
                        _inRow = true;
                    }
                    // Also runs for cells of a nested table, whose content is folded into the
                    // outer row.
                    steps.OnCellEnd();
                    break;
                }
                case "lastrow":
                {
                    _lastRow = true;
                    break;
                }
                case "brdrnil":
                {
                    // Reached when brdrnil comes to Parse directly; it zeroes the whole border
                    // width of the pending cell.
                    _cellInfo.BorderWidth = 0f;
                    break;
                }
                case "clbrdrb":
                {
                    // ParseBorder reads the style and optional width from the nodes that follow
                    // the side keyword.
                    ParseBorder(node, _cellInfo, iTextSharp.text.Rectangle.BOTTOM_BORDER);
                    break;
                }
                case "clbrdrt":
                {
                    ParseBorder(node, _cellInfo, iTextSharp.text.Rectangle.TOP_BORDER);
                    break;
                }
                case "clbrdrl":
                {
                    ParseBorder(node, _cellInfo, iTextSharp.text.Rectangle.LEFT_BORDER);
                    break;
                }
                case "clbrdrr":
                {
                    ParseBorder(node, _cellInfo, iTextSharp.text.Rectangle.RIGHT_BORDER);
                    break;
                }
                case "clwWidth":
                {
                    // Only stored on the pending cell; unlike cellx it does not move on to the
                    // next cell.
                    _cellInfo._clwWidth = PdfUtils.TwipsToPdf(node.Parameter);
                    break;
                }
                case "cellx":
                {
                    // cellx gives the cell's right edge and closes its definition. With two cells,
                    // the first cellx stores slot 0 and the second stores slot 1, and the index
                    // then equals the count.
                    _cellInfo._cellX = PdfUtils.TwipsToPdf(node.Parameter);
                    // Replaces a slot when the index was reset without clearing the list, as row
                    // does; otherwise appends.
                    if (_cellsInfo.Count > _cellIdx)
                    {
                        _cellsInfo[_cellIdx] = _cellInfo;
                    }
                    else
                    {
                        _cellsInfo.Add(_cellInfo);
                    }
                    ++_cellIdx;
                    // The next pending cell reuses an existing entry at the new index, so its
                    // earlier settings carry over; past the end of the list a fresh cell starts.
                    if (_cellsInfo.Count > _cellIdx)
                    {
                        _cellInfo = _cellsInfo[_cellIdx];
                    }
                    else
                    {
                        _cellInfo = new PdfCellInfo();
                    }
                    break;
                }
                case "trhdr":
                {
                    // Counted per table, since it is reset when a table starts; HeaderRows still
                    // reports at most 1.
                    ++_headerRows;
                    break;
                }
                case "clvmgf":
                {
                    // The merge flags are only recorded here; this class does nothing else with
                    // them.
                    _cellInfo._firstVMerge = true;
                    break;
                }
                case "clvmrg":
                {
                    _cellInfo._nextVMerge = true;
                    break;
                }
                // Row borders and cell diagonals are marked as consumed by returning true, but
                // nothing is recorded for them.
                case "trbrdrt":
                case "trbrdrl":
                case "trbrdrb":
                case "trbrdrr":
                case "trbrdrh":
                case "trbrdrv":
                case "cldglu":
                case "cldgll":
                {
                    break;
                }
                default:
                {
                    // False tells the caller this keyword is not a table property.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expects the side keyword to be followed by a style keyword and then, optionally, by
        /// brdrw. brdrnone, brdrtbl and brdrnil give width 0, and every other style, listed or not,
        /// keeps 0.5. For example, clbrdrb brdrs brdrw15 sets the bottom width from 15 twips, while
        /// clbrdrb brdrnone with no brdrw sets it to 0.
        /// </summary>
        private void ParseBorder(RtfTreeNode node, PdfCellInfo cell, int border)
        {
            RtfTreeNode sibling = node.NextSibling;
            // Without a keyword after the side keyword, the cell stays untouched, including its
            // BorderWidth.
            if (null == sibling  ||  RtfNodeType.Keyword != sibling.NodeType)
            {
                return;
            }
            float bwidth = 0.5f;
            switch (sibling.NodeKey)
            {
                case "brdrnone":
                case "brdrtbl":
                {
                    bwidth = 0f;
                    break;
                }
                case "brdrnil":
                {
                    bwidth = 0f;
                    break;
                }
                // The remaining styles keep the default width; no line style is carried over to
                // the PDF cell.
                case "brdrs":
                {
                    break;
                }
                case "brdrth":
                {
                    break;
                }
                case "brdrsh":
                {
                    break;
                }
                case "brdrdb":
                {
                    break;
                }
                case "brdrdot":
                {
                    break;
                }
                case "brdrdash":
                {
                    break;
                }
                case "brdrhair":
                {
                    break;
                }
                case "brdrinset":
                {
                    break;
                }
                case "brdrdashsm":
                {
                    break;
                }
                case "brdrdashd":
                {
                    break;
                }
                case "brdrdashdd":
                {
                    break;
                }
                case "brdrtriple":
                {
                    break;
                }
                case "brdrtnthsg":
                {
                    break;
                }
                case "brdrthtnsg":
                {
                    break;
                }
                case "brdrtnthtnsg":
                {
                    break;
                }
                case "brdrtnthmg":
                {
                    break;
                }
                case "brdrthtnmg":
                {
                    break;
                }
                case "brdrtnthtnmg":
                {
                    break;
                }
                case "brdrtnthlg":
                {
                    break;
                }
                case "brdrthtnlg":
                {
                    break;
                }
                case "brdrtnthtnlg":
                {
                    break;
                }
                case "brdrwavy":
                {
                    break;
                }
                case "brdrwavydb":
                {
                    break;
                }
                case "brdrdashdotstr":
                {
                    break;
                }
                case "brdremboss":
                {
                    break;
                }
                case "brdrengrave":
                {
                    break;
                }
                case "brdroutset":
                {
                    break;
                }
            }
            // brdrw is looked for only directly after the style keyword; placed anywhere else it
            // is not seen.
            RtfTreeNode parameter = sibling.NextSibling;
            // A brdrw keyword after the style gives the width in twips; e.g. 20 twips gives 1 PDF
            // point, which overrides the style's width, even a zero width.
            if (null != parameter  &&  RtfNodeType.Keyword == parameter.NodeType  &&  "brdrw" == parameter.NodeKey)
            {
                bwidth = PdfUtils.TwipsToPdf(parameter.Parameter);
            }
            // A border value outside the four side constants sets no side, but BorderWidth is
            // still cleared below.
            switch (border)
            {
                case iTextSharp.text.Rectangle.BOTTOM_BORDER:
                {
                    cell.BorderWidthBottom = bwidth;
                    break;
                }
                case iTextSharp.text.Rectangle.TOP_BORDER:
                {
                    cell.BorderWidthTop = bwidth;
                    break;
                }
                case iTextSharp.text.Rectangle.LEFT_BORDER:
                {
                    cell.BorderWidthLeft = bwidth;
                    break;
                }
                case iTextSharp.text.Rectangle.RIGHT_BORDER:
                {
                    cell.BorderWidthRight = bwidth;
                    break;
                }
            }
            // Sides that the cell does not define fall back to BorderWidth, so it is cleared: they
            // get no border, and each defined side keeps its own width.
            cell.BorderWidth = 0f;
        }

        /// <summary>
        /// Создать копию свойства.
        /// </summary>
        public RtfTableProps Clone()
        {
            // Shallow copy: the clone shares _cellsInfo and _cellInfo with the original, so cell
            // changes made through either are seen by both. Only _irow, _lastRow and _cellIdx are
            // copied by value.
            return (RtfTableProps) MemberwiseClone();
        }

        /// <summary>
        /// _inRow tells trowd whether a row is already open; _newTable tells it whether the next
        /// row starts a table.
        /// </summary>
        private static bool _inRow=false;
        private static bool _newTable = true;
        private static int  _headerRows = 0;
        private int         _irow       = 1;
        private bool        _lastRow    = false;
        /// <summary>
        /// The slot in _cellsInfo that the next cellx fills.
        /// </summary>
        private int         _cellIdx    = 0;
        private List<PdfCellInfo> _cellsInfo   = new List<PdfCellInfo>();
        /// <summary>
        /// The cell being defined; border, width and merge keywords change it until the next cellx
        /// stores it.
        /// </summary>
        private PdfCellInfo _cellInfo   = new PdfCellInfo();
    }
}
