// Stand-in for the spreadsheet application's automation interface (a host program that
// cannot be had here): plain classes whose workbook is kept and saved with EPPlus, so a saved
// file holds OOXML content whatever its extension. Nothing is registered for COM, so
// Type.GetTypeFromProgID still finds no spreadsheet application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignTop = -4160 }

    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }

    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }

    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }

    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    public enum XlWBATemplate { xlWBATWorksheet = -4167 }

    /// <summary>
    /// The application: it holds the open workbooks; the one added or opened last is active.
    /// </summary>
    public class Application
    {
        private readonly Workbooks _workbooks;

        public Application()
        {
            _workbooks = new Workbooks(this);
        }

        /// <summary>
        /// The number of sheets a blank workbook gets from Workbooks.Add.
        /// </summary>
        public int SheetsInNewWorkbook { get; set; } = 1;

        public Workbooks Workbooks => _workbooks;

        /// <summary>
        /// The sheets of the active workbook.
        /// </summary>
        public dynamic Sheets => ActiveWorkbook.Sheets;

        public Workbook ActiveWorkbook => _workbooks.Active ?? throw new InvalidOperationException("No workbook is open.");

        /// <summary>
        /// Kept only: the stand-in has no window to show.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Closes every open workbook without saving.
        /// </summary>
        public void Quit()
        {
            _workbooks.Close();
        }
    }

    /// <summary>
    /// The open workbooks of one application.
    /// </summary>
    public class Workbooks
    {
        private readonly Application _application;
        private readonly List<Workbook> _items = new List<Workbook>();

        internal Workbooks(Application application)
        {
            _application = application;
        }

        internal Workbook Active => _items.LastOrDefault();

        /// <summary>
        /// A new blank workbook: one sheet for XlWBATemplate.xlWBATWorksheet, otherwise
        /// SheetsInNewWorkbook sheets, named Sheet1, Sheet2 and so on.
        /// </summary>
        public Workbook Add(object template = null)
        {
            if (template != null && !(template is Missing) && !(template is XlWBATemplate))
            {
                throw new ArgumentException("Only a blank workbook or a worksheet template can be added.", nameof(template));
            }
            int sheets = template is XlWBATemplate ? 1 : Math.Max(1, _application.SheetsInNewWorkbook);
            ExcelPackage package = new ExcelPackage();
            for (int i = 1; i <= sheets; i++)
            {
                package.Workbook.Worksheets.Add("Sheet" + i);
            }
            return Register(new Workbook(this, package));
        }

        /// <summary>
        /// Opens a workbook file. Its content is read into memory, so the file itself is never
        /// written back: the workbook reaches a file only through SaveAs.
        /// </summary>
        public Workbook Open(string filename, object updateLinks = null, object readOnly = null, object format = null, object password = null,
            object writeResPassword = null, object ignoreReadOnlyRecommended = null, object origin = null, object delimiter = null,
            object editable = null, object notify = null, object converter = null, object addToMru = null, object local = null,
            object corruptLoad = null)
        {
            ExcelPackage package = new ExcelPackage(new MemoryStream(File.ReadAllBytes(filename)));
            return Register(new Workbook(this, package));
        }

        /// <summary>
        /// Closes every open workbook without saving.
        /// </summary>
        public void Close()
        {
            foreach (Workbook workbook in _items.ToList())
            {
                workbook.Close(false);
            }
        }

        internal void Remove(Workbook workbook)
        {
            _items.Remove(workbook);
        }

        private Workbook Register(Workbook workbook)
        {
            _items.Add(workbook);
            return workbook;
        }
    }

    /// <summary>
    /// One workbook, kept as an EPPlus package.
    /// </summary>
    public class Workbook
    {
        private readonly Workbooks _owner;
        private readonly ExcelPackage _package;
        private readonly Dictionary<ExcelWorksheet, Worksheet> _sheets = new Dictionary<ExcelWorksheet, Worksheet>();

        internal Workbook(Workbooks owner, ExcelPackage package)
        {
            _owner = owner;
            _package = package;
        }

        public dynamic Sheets => new Sheets(this);

        /// <summary>
        /// The selected sheet of an opened file, otherwise the first sheet.
        /// </summary>
        public dynamic ActiveSheet
        {
            get
            {
                List<ExcelWorksheet> all = _package.Workbook.Worksheets.ToList();
                return Wrap(all.FirstOrDefault(ws => ws.View.TabSelected) ?? all.First());
            }
        }

        internal int Count => _package.Workbook.Worksheets.Count;

        internal Worksheet Sheet(int index)
        {
            if (index < 1 || index > Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), index, "There is no sheet at this position.");
            }
            return Wrap(_package.Workbook.Worksheets.ElementAt(index - 1));
        }

        /// <summary>
        /// Writes the workbook to the file, replacing it when it exists. The content is OOXML
        /// whatever the extension; the other arguments change nothing here.
        /// </summary>
        public void SaveAs(object filename, object fileFormat = null, object password = null, object writeResPassword = null,
            object readOnlyRecommended = null, object createBackup = null, XlSaveAsAccessMode accessMode = XlSaveAsAccessMode.xlNoChange,
            object conflictResolution = null, object addToMru = null, object textCodepage = null, object textVisualLayout = null,
            object local = null)
        {
            _package.SaveAs(new FileInfo(Path.GetFullPath(Convert.ToString(filename))));
        }

        /// <summary>
        /// Closes the workbook without saving it (the callers save through SaveAs first).
        /// </summary>
        public void Close(object saveChanges = null, object filename = null, object routeWorkbook = null)
        {
            _owner.Remove(this);
            _package.Dispose();
        }

        private Worksheet Wrap(ExcelWorksheet sheet)
        {
            if (!_sheets.TryGetValue(sheet, out Worksheet wrapper))
            {
                wrapper = new Worksheet(sheet);
                _sheets.Add(sheet, wrapper);
            }
            return wrapper;
        }
    }

    /// <summary>
    /// The sheets of a workbook, by position from 1.
    /// </summary>
    public class Sheets
    {
        private readonly Workbook _workbook;

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public Worksheet this[int index] => _workbook.Sheet(index);

        public int Count => _workbook.Count;
    }

    public class _Worksheet
    {
        internal readonly ExcelWorksheet Sheet;

        internal _Worksheet(ExcelWorksheet sheet)
        {
            Sheet = sheet;
        }

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        /// <summary>
        /// Every cell of the sheet; [row, column] picks one.
        /// </summary>
        public Range Cells => new Range(Sheet, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns);

        /// <summary>
        /// The rows of the sheet; an item is a row number ("5") or a span of rows ("1:3").
        /// </summary>
        public Range Rows => new Range(Sheet, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns, true);

        /// <summary>
        /// The sheet's range: [cell1, cell2] takes A1 addresses or ranges.
        /// </summary>
        public Range Range => Cells;
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(ExcelWorksheet sheet) : base(sheet)
        {
        }
    }

    /// <summary>
    /// A rectangle of cells on one sheet; formatting set on it applies to every cell.
    /// </summary>
    public class Range
    {
        private static readonly Regex AddressPart = new Regex(@"^\$?([A-Za-z]*)\$?([0-9]*)$");

        private readonly ExcelWorksheet _sheet;
        private readonly int _fromRow;
        private readonly int _fromColumn;
        private readonly int _toRow;
        private readonly int _toColumn;
        private readonly bool _rowItems;

        internal Range(ExcelWorksheet sheet, int fromRow, int fromColumn, int toRow, int toColumn, bool rowItems = false)
        {
            _sheet = sheet;
            _fromRow = Math.Min(fromRow, toRow);
            _toRow = Math.Max(fromRow, toRow);
            _fromColumn = Math.Min(fromColumn, toColumn);
            _toColumn = Math.Max(fromColumn, toColumn);
            _rowItems = rowItems;
        }

        private ExcelRange Cells => _sheet.Cells[_fromRow, _fromColumn, _toRow, _toColumn];

        private bool WholeRows => _fromColumn == 1 && _toColumn == ExcelPackage.MaxColumns;

        private bool WholeColumns => _fromRow == 1 && _toRow == ExcelPackage.MaxRows;

        /// <summary>
        /// The range from the first to the second cell or range (A1 text or Range).
        /// </summary>
        public Range this[object cell1, object cell2 = null]
        {
            get
            {
                Range first = Resolve(cell1);
                if (cell2 == null || cell2 is Missing)
                {
                    return first;
                }
                Range second = Resolve(cell2);
                return new Range(_sheet, Math.Min(first._fromRow, second._fromRow), Math.Min(first._fromColumn, second._fromColumn),
                    Math.Max(first._toRow, second._toRow), Math.Max(first._toColumn, second._toColumn));
            }
        }

        /// <summary>
        /// One cell, counted from the top left cell of this range; setting it sets its value.
        /// </summary>
        public dynamic this[int row, int column]
        {
            get => Cell(row, column);
            set => Cell(row, column).Value2 = value;
        }

        public RangeAddress Address => new RangeAddress(_fromRow, _fromColumn, _toRow, _toColumn);

        /// <summary>
        /// The value of the top left cell. Setting it fills every cell of the range, or only the
        /// top left cell of a merged area.
        /// </summary>
        public object Value2
        {
            get => _sheet.Cells[_fromRow, _fromColumn].Value;
            set
            {
                if (IsMergedArea())
                {
                    _sheet.Cells[_fromRow, _fromColumn].Value = value;
                }
                else
                {
                    Cells.Value = value;
                }
            }
        }

        public Font Font => new Font(Cells.Style.Font);

        public Borders Borders => new Borders(Cells.Style.Border);

        public object VerticalAlignment
        {
            set
            {
                switch ((XlVAlign)Convert.ToInt32(value))
                {
                    case XlVAlign.xlVAlignTop:
                        Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
                        break;
                    case XlVAlign.xlVAlignCenter:
                        Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        break;
                    default:
                        Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Bottom;
                        break;
                }
            }
        }

        public object HorizontalAlignment
        {
            set
            {
                switch ((XlHAlign)Convert.ToInt32(value))
                {
                    case XlHAlign.xlHAlignCenter:
                        Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        break;
                    case XlHAlign.xlHAlignRight:
                        Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        break;
                    default:
                        Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        break;
                }
            }
        }

        public object WrapText
        {
            set => Cells.Style.WrapText = Convert.ToBoolean(value);
        }

        public object NumberFormat
        {
            set => Cells.Style.Numberformat.Format = Convert.ToString(value);
        }

        /// <summary>
        /// The width of the first column; setting it sets every column of the range.
        /// </summary>
        public dynamic ColumnWidth
        {
            get => _sheet.Column(_fromColumn).Width;
            set
            {
                for (int column = _fromColumn; column <= _toColumn; column++)
                {
                    _sheet.Column(column).Width = Convert.ToDouble(value);
                }
            }
        }

        /// <summary>
        /// Merges the range into one cell that keeps the top left value; merged areas it overlaps
        /// are undone first. A single cell stays as it is.
        /// </summary>
        public void Merge()
        {
            if (_fromRow == _toRow && _fromColumn == _toColumn)
            {
                return;
            }
            foreach (string merged in _sheet.MergedCells.Where(a => a != null).ToList())
            {
                ExcelAddress other = new ExcelAddress(merged);
                if (other.Start.Row <= _toRow && other.End.Row >= _fromRow && other.Start.Column <= _toColumn && other.End.Column >= _fromColumn)
                {
                    _sheet.Cells[merged].Merge = false;
                }
            }
            object value = _sheet.Cells[_fromRow, _fromColumn].Value;
            Cells.Value = null;
            _sheet.Cells[_fromRow, _fromColumn].Value = value;
            Cells.Merge = true;
        }

        /// <summary>
        /// Whole rows get their height from their content; whole columns get the width of their
        /// widest cell.
        /// </summary>
        public void AutoFit()
        {
            if (WholeRows)
            {
                for (int row = _fromRow; row <= _toRow; row++)
                {
                    _sheet.Row(row).CustomHeight = false;
                }
            }
            else if (WholeColumns)
            {
                Cells.AutoFitColumns();
            }
            else
            {
                throw new InvalidOperationException("AutoFit needs whole rows or whole columns.");
            }
        }

        /// <summary>
        /// A border of the given weight around the outside of the range.
        /// </summary>
        public void BorderAround(object LineStyle = null, XlBorderWeight Weight = XlBorderWeight.xlThin,
            XlColorIndex ColorIndex = XlColorIndex.xlColorIndexAutomatic, object Color = null)
        {
            Cells.Style.Border.BorderAround(Borders.Style(Weight));
        }

        private Range Cell(int row, int column)
        {
            int r = _fromRow + row - 1;
            int c = _fromColumn + column - 1;
            return new Range(_sheet, r, c, r, c);
        }

        private bool IsMergedArea()
        {
            string address = ExcelCellBase.GetAddress(_fromRow, _fromColumn, _toRow, _toColumn);
            return (_fromRow == _toRow && _fromColumn == _toColumn) || _sheet.MergedCells.Contains(address);
        }

        /// <summary>
        /// A range given as a Range, or as text: for the Rows collection a row number or "first:last",
        /// otherwise an A1 address ("B2", "$A$1:$D$1", "1:3", "A:C") counted from this range.
        /// </summary>
        private Range Resolve(object item)
        {
            if (item is Range range)
            {
                return range;
            }
            string text = Convert.ToString(item).Trim();
            string[] parts = text.Split(':');
            if (parts.Length > 2)
            {
                throw new ArgumentException("Not a range address: " + text);
            }
            int[] first = Part(parts[0], text);
            int[] last = parts.Length == 2 ? Part(parts[1], text) : first;
            bool allRows = first[0] == 0;
            bool allColumns = first[1] == 0;
            int fromRow = allRows ? 1 : first[0] + _fromRow - 1;
            int toRow = allRows ? ExcelPackage.MaxRows : last[0] + _fromRow - 1;
            int fromColumn = allColumns ? 1 : first[1] + _fromColumn - 1;
            int toColumn = allColumns ? ExcelPackage.MaxColumns : last[1] + _fromColumn - 1;
            return new Range(_sheet, fromRow, fromColumn, toRow, toColumn);
        }

        /// <summary>
        /// Row and column (0 when absent) of one side of an address.
        /// </summary>
        private int[] Part(string part, string text)
        {
            Match match = AddressPart.Match(part);
            bool letters = match.Success && match.Groups[1].Length > 0;
            bool digits = match.Success && match.Groups[2].Length > 0;
            // A row item is a row number; an address side is a cell, or a row or column of a span.
            bool valid = _rowItems ? digits && !letters : (letters && digits) || (text.Contains(":") && (letters || digits));
            if (!valid)
            {
                throw new ArgumentException("Not a range address: " + text);
            }
            int row = match.Groups[2].Length == 0 ? 0 : int.Parse(match.Groups[2].Value);
            int column = 0;
            foreach (char letter in match.Groups[1].Value.ToUpperInvariant())
            {
                column = column * 26 + letter - 'A' + 1;
            }
            return new[] { row, column };
        }
    }

    /// <summary>
    /// The address of a range, indexed by its reference style.
    /// </summary>
    public class RangeAddress
    {
        private readonly int _fromRow;
        private readonly int _fromColumn;
        private readonly int _toRow;
        private readonly int _toColumn;

        internal RangeAddress(int fromRow, int fromColumn, int toRow, int toColumn)
        {
            _fromRow = fromRow;
            _fromColumn = fromColumn;
            _toRow = toRow;
            _toColumn = toColumn;
        }

        /// <summary>
        /// "$A$1" or "$A$1:$D$3" in the A1 style, "R1C1" or "R1C1:R3C4" in the R1C1 style.
        /// </summary>
        public string this[XlReferenceStyle ReferenceStyle]
        {
            get
            {
                bool single = _fromRow == _toRow && _fromColumn == _toColumn;
                if (ReferenceStyle == XlReferenceStyle.xlR1C1)
                {
                    string first = "R" + _fromRow + "C" + _fromColumn;
                    return single ? first : first + ":R" + _toRow + "C" + _toColumn;
                }
                return single
                    ? ExcelCellBase.GetAddress(_fromRow, _fromColumn, true)
                    : ExcelCellBase.GetAddress(_fromRow, _fromColumn, _toRow, _toColumn, true);
            }
        }
    }

    /// <summary>
    /// The font of a range.
    /// </summary>
    public class Font
    {
        private readonly ExcelFont _font;

        internal Font(ExcelFont font)
        {
            _font = font;
        }

        public object Name
        {
            get => _font.Name;
            set => _font.Name = Convert.ToString(value);
        }

        public object Size
        {
            get => _font.Size;
            set => _font.Size = Convert.ToSingle(value);
        }

        public object Bold
        {
            get => _font.Bold;
            set => _font.Bold = Convert.ToBoolean(value);
        }
    }

    /// <summary>
    /// The borders of every cell of a range.
    /// </summary>
    public class Borders
    {
        private readonly OfficeOpenXml.Style.Border _border;

        internal Borders(OfficeOpenXml.Style.Border border)
        {
            _border = border;
        }

        /// <summary>
        /// Sets the top, bottom, left and right lines of every cell to this weight.
        /// </summary>
        public object Weight
        {
            set
            {
                ExcelBorderStyle style = Style((XlBorderWeight)Convert.ToInt32(value));
                _border.Top.Style = style;
                _border.Bottom.Style = style;
                _border.Left.Style = style;
                _border.Right.Style = style;
            }
        }

        internal static ExcelBorderStyle Style(XlBorderWeight weight)
        {
            switch (weight)
            {
                case XlBorderWeight.xlHairline:
                    return ExcelBorderStyle.Hair;
                case XlBorderWeight.xlMedium:
                    return ExcelBorderStyle.Medium;
                case XlBorderWeight.xlThick:
                    return ExcelBorderStyle.Thick;
                default:
                    return ExcelBorderStyle.Thin;
            }
        }
    }
}
