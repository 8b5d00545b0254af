// Stand-in for the spreadsheet application's automation interface (a host program that
// cannot be had here): plain classes whose workbook is kept and saved with EPPlus.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignTop = -4160 }

    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }

    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }

    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }

    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    public enum XlWBATemplate { xlWBATWorksheet = -4167 }

    public class Application
    {
        public int SheetsInNewWorkbook { get; set; } = 1;

        public Workbooks Workbooks => throw new NotImplementedException("issue: [spreadsheet]");

        public dynamic Sheets => throw new NotImplementedException("issue: [spreadsheet]");

        public Workbook ActiveWorkbook => throw new NotImplementedException("issue: [spreadsheet]");

        public bool Visible { get; set; }

        public void Quit()
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }
    }

    public class Workbooks
    {
        public Workbook Add(object template = null)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public Workbook Open(string filename, object updateLinks = null, object readOnly = null, object format = null, object password = null,
            object writeResPassword = null, object ignoreReadOnlyRecommended = null, object origin = null, object delimiter = null,
            object editable = null, object notify = null, object converter = null, object addToMru = null, object local = null,
            object corruptLoad = null)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void Close()
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }
    }

    public class Workbook
    {
        public dynamic Sheets => throw new NotImplementedException("issue: [spreadsheet]");

        public dynamic ActiveSheet => throw new NotImplementedException("issue: [spreadsheet]");

        public void SaveAs(object filename, object fileFormat = null, object password = null, object writeResPassword = null,
            object readOnlyRecommended = null, object createBackup = null, XlSaveAsAccessMode accessMode = XlSaveAsAccessMode.xlNoChange,
            object conflictResolution = null, object addToMru = null, object textCodepage = null, object textVisualLayout = null,
            object local = null)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void Close(object saveChanges = null, object filename = null, object routeWorkbook = null)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }
    }

    public class _Worksheet
    {
        public string Name { get; set; }

        public Range Cells => throw new NotImplementedException("issue: [spreadsheet]");

        public Range Rows => throw new NotImplementedException("issue: [spreadsheet]");

        public Range Range => throw new NotImplementedException("issue: [spreadsheet]");
    }

    public class Worksheet : _Worksheet
    {
    }

    public class Range
    {
        /// <summary>
        /// The range from the first to the second cell or range (A1 text or Range).
        /// </summary>
        public Range this[object cell1, object cell2 = null] => throw new NotImplementedException("issue: [spreadsheet]");

        /// <summary>
        /// One cell, counted from the top left cell of this range.
        /// </summary>
        public dynamic this[int row, int column]
        {
            get => throw new NotImplementedException("issue: [spreadsheet]");
            set => throw new NotImplementedException("issue: [spreadsheet]");
        }

        public RangeAddress Address => throw new NotImplementedException("issue: [spreadsheet]");

        public object Value2 { get; set; }

        public Font Font => throw new NotImplementedException("issue: [spreadsheet]");

        public Borders Borders => throw new NotImplementedException("issue: [spreadsheet]");

        public object VerticalAlignment { get; set; }

        public object HorizontalAlignment { get; set; }

        public object WrapText { get; set; }

        public object NumberFormat { get; set; }

        public object ColumnWidth { get; set; }

        public void Merge()
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void AutoFit()
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void BorderAround(object LineStyle = null, XlBorderWeight Weight = XlBorderWeight.xlThin,
            XlColorIndex ColorIndex = XlColorIndex.xlColorIndexAutomatic, object Color = null)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }
    }

    /// <summary>
    /// The address of a range, indexed by its reference style.
    /// </summary>
    public class RangeAddress
    {
        public string this[XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1] => throw new NotImplementedException("issue: [spreadsheet]");
    }

    public class Font
    {
        public object Name { get; set; }

        public object Size { get; set; }

        public object Bold { get; set; }
    }

    public class Borders
    {
        public object Weight { get; set; }
    }
}
