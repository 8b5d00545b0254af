/*
 * Builds an Excel enrollment spreadsheet through COM interop. The constructor opens a template or
 * a blank workbook and writes the grouped table header in rows 4 and 5, using column layout read
 * from the registry. WriteLine adds the top header block in rows 1 and 2 on the first call, then
 * writes each member into row number plus five. Save fills the record count and file name into the
 * header, saves, and always closes Excel. Close and Open release the COM references in a fixed
 * order; Open leaves a visible Excel instance running for the user.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DynamicArrayNamespace;
using HIPAABase.Messages;
using HIPAAUtilToolkit;
using Excel = Microsoft.Office.Interop.Excel;

namespace HIPAAEnrollmentMaster.Classes.HIPAAEnrollmentMaster.Classes
{
    public class Excel834_old : Spreadsheet834_old
    {
        /// <summary>
        /// Excel application instance; Close quits it, while Open only releases its reference so
        /// the window stays up.
        /// </summary>
        Microsoft.Office.Interop.Excel.Application _xla;
        Microsoft.Office.Interop.Excel.Workbook _xlb;
        Microsoft.Office.Interop.Excel.Worksheet _xls;
        Microsoft.Office.Interop.Excel.Workbooks _workbooks;
        /// <summary>
        /// Sheet row that WriteInCell targets; it is 2 while header values are written and row + 5
        /// for table rows.
        /// </summary>
        private int _currentRow;
        /// <summary>
        /// When this is "xls", the constructor opens the template file instead of creating an empty
        /// workbook.
        /// </summary>
        private readonly string _format;

        public Excel834_old(string format)
        {
            _format = format;
            // The table header is written before any data, so every instance starts with rows 4
            // and 5 filled and _dictTableFields built.
            _xla = new Microsoft.Office.Interop.Excel.Application();
            _workbooks = _xla.Workbooks;
            // The template is opened read-only (third argument) from the application's startup
            // folder, so SaveAs must later write to a different path.
            _xlb = (_format == "xls") 
                    ? _workbooks.Open(Application.StartupPath + "\\Template.xls", Type.Missing, true)
                    : _workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            _xls = _xlb.ActiveSheet;
            WriteTableHeader();
        }

        /// <summary>
        /// Releases a COM object only when it is one. Under Mono no object is a COM object
        /// (Marshal.IsComObject is false for every managed object) and Marshal.ReleaseComObject
        /// throws ArgumentException, which aborted the header and table writers.
        /// </summary>
        private static void ReleaseComObject(object o)
        {
            if (Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }
        }

        /// <summary>
        /// Both writers share WriteInCell and differ only in which name-to-column map they use; the
        /// row always comes from _currentRow.
        /// </summary>
        protected override void WriteInTableCell(string columnName, string value)
        {
            this.WriteInCell(_dictTableFields, columnName, value);
        }

        protected override void WriteInHeaderCell(string columnName, string value)
        {
            this.WriteInCell(_dictHeaderFields, columnName, value);
        }

        private void WriteInCell(Dictionary<string, int> dictFields, string columnName, string value)
        {
            // Names not present in the registry layout are ignored silently, so a base-class
            // writer can emit fields the sheet does not show.
            if (!dictFields.ContainsKey(columnName))
            {
                return;
            }

            _xls.Cells[_currentRow, dictFields[columnName]] = value;
        }

        public override void WriteLine(DynamicArray memberItem, int row, string transactionType)
        {
            // Any failure shuts Excel down before rethrowing, so a failed export does not leave an
            // orphaned Excel process.
            try
            {
                if (row == 1)
                {
                    this.WriteHeader(memberItem, transactionType);
                }

                // Rows 1 to 5 hold the header block and the table captions, so data row 1 goes to
                // sheet row 6, row 2 to row 7, and so on.
                _currentRow = row + 5;
                this.WriteTableRow(memberItem);
            }
            catch (Exception)
            {
                this.Close();
                throw;
            }
        }

        private void WriteHeader(DynamicArray memberItem, string transactionType)
        {
            // Each registry entry is "field\width" in column 1 and an optional display label in
            // column 2; the split keeps at most two parts and drops empty ones.
            DynamicArray headerFields = Registry834.GetRegistryWrapper().GetFieldInArray("ExcelHeaderFields");
            _dictHeaderFields = new Dictionary<string, int>();

            if (headerFields == null || headerFields.Count() == 0)
            {
                return;
            }

            int column = 1;
            Excel.Range cell = _xls.Rows["1"];
            cell.Font.Bold = true;
            cell.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            cell.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            cell.WrapText = true;

            cell = _xls.Rows["2"];
            cell.VerticalAlignment = Excel.XlVAlign.xlVAlignTop;
            cell.WrapText = true;

            Excel.Range cells = _xls.Cells;
            // "@" is Excel's text format, applied to the whole sheet so that written values stay
            // as text and are not turned into numbers or dates.
            cells.NumberFormat = "@";

            Excel.Range startCell;          
            Excel.Range endCell;
            Excel.Range cellHeader1;
            Excel.Range cellHeader2;
            var fields = Spreadsheet834_old.FillHeaderFieldsWidth(1f);

            for (int headerRow = 1; headerRow <= headerFields.Count(); headerRow++)
            {
                const int columnToRead = 1;
                string[] fieldAndWidth = headerFields.Value(headerRow, columnToRead).StringValue
                                            .Split(new string[] { @"\" }, 2, StringSplitOptions.RemoveEmptyEntries);

                startCell = cells[1, column];
                endCell = cells[2, column];

                float width = (float)startCell.ColumnWidth;
                int nextColumn = column;

                // If the configured width is larger than the current column, neighbouring columns
                // are added until it fits, for example widths 10 with a target of 25 give 10, 20,
                // 30, so three columns are merged.
                if (fields.ContainsKey(fieldAndWidth[0]) && width < fields[fieldAndWidth[0]])
                {
                    while (width < fields[fieldAndWidth[0]])
                    {
                        width = (float)(width + cells[1, ++nextColumn].ColumnWidth);
                    }

                    cellHeader1 = cells[1, column];
                    cellHeader2 = cells[1, nextColumn];

                    // The label row 1 and the value row 2 are merged over the same span, so a
                    // value written at the first column fills the whole block.
                    startCell = _xls.Range[cellHeader1, cellHeader2];
                    startCell.Merge();
                    ReleaseComObject(cellHeader1);
                    ReleaseComObject(cellHeader2);

                    cellHeader1 = cells[2, column];
                    cellHeader2 = cells[2, nextColumn];
                    endCell = _xls.Range[cellHeader1, cellHeader2];
                    endCell.Merge();
                    ReleaseComObject(cellHeader1);
                    ReleaseComObject(cellHeader2);
                }

                // The registry label from column 2 is preferred; an empty label falls back to the
                // field name.
                startCell.Value2 = headerFields.Value(headerRow, 2).StringValue != "" 
                                    ? headerFields.Value(headerRow, 2).StringValue 
                                    : fieldAndWidth[0];

                Excel.Borders borders = startCell.Borders;
                borders.Weight = Excel.XlBorderWeight.xlThin;
                ReleaseComObject(borders);

                borders = endCell.Borders;
                borders.Weight = Excel.XlBorderWeight.xlThin;
                ReleaseComObject(borders);

                // The field maps to the first column of its merged span, and the next field starts
                // just after nextColumn.
                _dictHeaderFields.Add(fieldAndWidth[0], column);
                column = nextColumn;
                column++;
            }

            ReleaseComObject(cell);
            ReleaseComObject(cells);

            // Points WriteInHeaderCell at row 2, where WriteHeaderRow then places the header
            // values.
            _currentRow = 2;
            this.WriteHeaderRow(memberItem, transactionType);            
        }

        private void WriteTableHeader()
        {
            Excel.Range cells = _xls.Cells;

            try
            {
                // An entry with a backslash is a column, and its second part is the field name. An
                // entry without one starts a new group whose caption is merged across row 4 above
                // the columns that follow it.
                DynamicArray tableFields = Registry834.GetRegistryWrapper().GetFieldInArray("ExcelTableFields");

                if (tableFields == null || tableFields.Count() == 0)
                {
                    return;
                }

                int column = 1;
                int groupStart = 1;
                string mergeName = "";
                string mergeLongName = "";

                Excel.Font cellFont = cells.Font;
                cellFont.Name = "Arial";
                cellFont.Size = 10;

                cells.VerticalAlignment = Excel.XlVAlign.xlVAlignTop;
                ReleaseComObject(cellFont);

                // Row 4 holds the group captions and row 5 the column captions, which are shown in
                // a smaller 7-point font.
                Excel.Range cell = _xls.Rows["4:5"];
                cell.Font.Bold = true;
                cell.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                cell.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                cell.WrapText = true;
                _xls.Rows["5"].Font.Size = 7;

                var fields = Spreadsheet834_old.FillTableFieldsWidth(1f);
                _dictTableFields = new Dictionary<string, int>();

                for (int row = 1; row <= tableFields.Count(); row++)
                {
                    const int columnToRead = 1;
                    string[] fieldAndWidth = tableFields.Value(row, columnToRead).StringValue
                                                .Split(new string[] { @"\" }, 2, StringSplitOptions.RemoveEmptyEntries);

                    // Column entries get their caption in row 5, a hairline border, an entry in
                    // _dictTableFields and, when known, a configured width.
                    if (fieldAndWidth.Length > 1)
                    {
                        Excel.Range cell1 = cells[5, column];
                        cell1.Value2 = tableFields.Value(row, 2).StringValue != "" 
                                            ? tableFields.Value(row, 2).StringValue 
                                            : fieldAndWidth[1];

                        Excel.Borders borderLine = cell1.Borders;
                        borderLine.Weight = Excel.XlBorderWeight.xlHairline;
                        ReleaseComObject(borderLine);

                        _dictTableFields.Add(fieldAndWidth[1], column);

                        if (fields.ContainsKey(fieldAndWidth[1]))
                        {
                            cells[5, column].ColumnWidth = fields[fieldAndWidth[1]];
                        }

                        column++;
                    }
                    else if (fieldAndWidth.Length == 1)
                    {
                        // Meeting a new group closes the previous one. Row 4 is merged from
                        // groupStart through the last column written, and a thin border is drawn
                        // around the block down to row 5. For example, entries A, A\x, A\y, B, B\z
                        // give group A over columns 1 and 2, and group B over column 3.
                        if (mergeName != "")
                        {
                            Excel.Range cell1 = _xls.Range[cells[4, groupStart].Address[ReferenceStyle: Excel.XlReferenceStyle.xlA1],
                                                               cells[4, column - 1].Address[ReferenceStyle: Excel.XlReferenceStyle.xlA1]];
                            cell1.Merge();
                            cell1.Value2 = mergeLongName;
                            _xls.Range[cell1, cells[5, column - 1]]
                                                         .BorderAround(
                                                             Weight: Excel.XlBorderWeight.xlThin,
                                                             ColorIndex: Excel.XlColorIndex.xlColorIndexAutomatic);
                        }

                        mergeName = tableFields.Value(row, 1).StringValue;
                        mergeLongName = mergeName;

                        if (tableFields.Value(row, 2).StringValue != "")
                        {
                            mergeLongName = tableFields.Value(row, 2).StringValue;
                        }

                        groupStart = column;
                    }
                }

                // The last group has no following group entry to close it, so it is merged and
                // bordered here after the loop.
                if (mergeName != "")
                {
                    Excel.Range rg = _xls.Range[cells[4, groupStart].Address[ReferenceStyle: Excel.XlReferenceStyle.xlA1],
                                                cells[4, column - 1].Address[ReferenceStyle: Excel.XlReferenceStyle.xlA1]];
                    rg.Merge();
                    rg.Value2 = mergeLongName;

                    _xls.Range[rg, cells[5, column - 1]]
                                                 .BorderAround(
                                                     Weight: Excel.XlBorderWeight.xlThin,
                                                     ColorIndex: Excel.XlColorIndex.xlColorIndexAutomatic);
                }
            }
            catch (Exception)
            {
                this.Close();
                throw;
            }
            finally
            {
                ReleaseComObject(cells);
            }
        }

        public override bool Save(string shortFileName, string excelFileName)
        {
            try
            {                
                // Resets the row to 2 so the record count and file name go into the header value
                // row, not after the last data row.
                _currentRow = 2;
                this.WriteInHeaderCell("NumberOfRecords", _recordCount.ToString());
                this.WriteInHeaderCell("FileName", shortFileName);
                _xlb.SaveAs(excelFileName);
            }
            catch (Exception)
            {
                // A failed save is logged and reported as false instead of thrown; the finally
                // block still closes Excel in both cases.
                Log834.GetLog().ErrorMessage("Error: Can not save the Excel File.");
                return false;
            }
            finally
            {
                this.Close();
            }

            return true;
        }

        public override void Close()
        {
            // release resources
            try
            {
                // Releases references from the innermost object out, quitting the application
                // last. Each field is nulled so that repeated calls to Close do nothing more.
                if (_xlb != null)
                {
                    // false closes the workbook without saving changes, so Excel shows no save
                    // prompt while it runs unseen.
                    _xlb.Close(false);
                    ReleaseComObject(_xlb);
                    _xlb = null;
                }

                if (_xls != null)
                {
                    ReleaseComObject(_xls);
                    _xls = null;
                }

                if (_workbooks != null)
                {
                    _workbooks.Close();
                    ReleaseComObject(_workbooks);
                    _workbooks = null;
                }

                if (_xla != null)
                {
                    _xla.Quit();
                    ReleaseComObject(_xla);
                    _xla = null;
                }

                // Forces a collection so that any leftover runtime wrappers for Excel objects are
                // finalized and the Excel process can exit.
                GC.Collect();
            }
            catch (Exception)
            { }
        }

        public override void Open(string excelFileName)
        {
            // Only a Yes answer opens the file; any other answer leaves Excel untouched.
            if (HIPAAMessageBox.ShowConfirmation("Do you want to see the Excel Spread sheet now?",
                                                 "Excel file", MessageBoxButtons.YesNo) != DialogResult.Yes) 
            {
                return;
            }

            try
            {
                _xla = new Microsoft.Office.Interop.Excel.Application();
                _workbooks = _xla.Workbooks;
                _xlb = _workbooks.Open(excelFileName);
                _xls = _xlb.ActiveSheet;
                // The instance is made visible and is never quit; the finally block only drops
                // this object's references, handing the running Excel over to the user.
                _xla.Visible = true;
            }
            finally
            {
                if (_xlb != null)
                {
                    ReleaseComObject(_xlb);
                    _xlb = null;
                }

                if (_workbooks != null)
                {
                    ReleaseComObject(_workbooks);
                    _workbooks = null;
                }

                if (_xls != null)
                {
                    ReleaseComObject(_xls);
                    _xls = null;
                }

                if (_xla != null)
                {
                    ReleaseComObject(_xla);
                    _xla = null;
                }
            }
        }
    }
}
