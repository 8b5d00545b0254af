/*
 * Writes a list of records into an Excel workbook through COM interop as three sections:
 * enrollment, benefits and reporting categories. Each section has a merged title row, a row of
 * group captions, a row of field captions and then data rows. The constructor starts Excel and
 * creates a workbook with one sheet or three, depending on a registry setting. WriteLine(List)
 * then runs the three section writers in order; they share the worksheet field _xls and the row
 * cursor _currentRow, so on a single sheet each section starts below the previous one. Save writes
 * the file and always tears Excel down through Close, while Open separately shows a saved file in
 * a visible Excel window if the user agrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HIPAAEnrollmentMaster.Classes;
using Hipaautilities.ExportStrategies;
using Microsoft.Office.Interop.Excel;
using HIPAABase.Messages;
using DynamicArrayNamespace;
using Range = Microsoft.Office.Interop.Excel.Range;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Holds one Excel application, its Workbooks collection, one workbook and the worksheet
    /// currently being written; Close releases each of them.
    /// </summary>
    public class Excel834 : Spreadsheet834
    {
        private Application _xla;
        private Workbook _xlb;
        private Worksheet _xls;
        private Workbooks _workbooks;
        /// <summary>
        /// Row cursor shared by all three section writers. It is 1-based like Excel rows and points
        /// at the row the next write goes to.
        /// </summary>
        private int _currentRow = 0;
        private readonly string _format;

        /// <summary>
        /// Record currently being written. It is set just before each row-writer call so the
        /// parameterless wrappers can pass it on.
        /// </summary>
        private DynamicArray _items;
        /// <summary>
        /// True when the workbook has separate Enrollment, BenefitsClaim and ReportingCategories
        /// sheets; false puts all three sections on the single Enrollment sheet.
        /// </summary>
        public bool _isMultipleSheet { get; set; }

        public Excel834(string format)
        {
            var _reg = Registry834.GetRegistryWrapper();
            // Only the exact value "M" selects three sheets; a missing key or any other value
            // gives one sheet.
            if (_reg["InSingleSheetExport"] != null) _isMultipleSheet = _reg["InSingleSheetExport"].ToString() == "M" ? true : false;
            else _isMultipleSheet = false;
            _format = format;
            _xla = new Application();
            // Must be set before Workbooks.Add, because the new workbook takes its sheet count
            // from this setting when it is created.
            _xla.SheetsInNewWorkbook = _isMultipleSheet ? 3 : 1;

            // The collection is kept in its own field so Close can close and release it separately
            // from the workbook.
            _workbooks = _xla.Workbooks;
            _xlb = _xla.Workbooks.Add(Type.Missing);

            if (_isMultipleSheet)
            {
                // Excel sheets are indexed from 1, and the section writers later reach these
                // sheets by the same indexes 1, 2 and 3.
                _xla.Sheets[1].Name = "Enrollment";
                _xla.Sheets[2].Name = "BenefitsClaim";
                _xla.Sheets[3].Name = "ReportingCategories";
            }
            else
            {
                 _xla.Sheets[1].Name = "Enrollment";
            }

        }

        /// <summary>
        /// Releases a COM object only when it is one. Under Mono no object is a COM object
        /// (Marshal.IsComObject is false for every managed object) and Marshal.ReleaseComObject
        /// throws ArgumentException, which aborted the table writers.
        /// </summary>
        private static void ReleaseComObject(object o)
        {
            if (System.Runtime.InteropServices.Marshal.IsComObject(o))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
            }
        }

        /// <summary>
        /// Tears down in order: closes the workbook without saving, drops the sheet, closes the
        /// Workbooks collection, quits Excel, then forces a garbage collection. Each reference is
        /// nulled after release, so a second call does nothing. Any exception raised in the
        /// sequence is swallowed.
        /// </summary>
        public override void Close()
        {
            try
            {
                if (_xlb != null)
                {
                    // Passing false discards unsaved changes, so anything not already written by
                    // Save is lost.
                    _xlb.Close(false, Type.Missing, Type.Missing);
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
                GC.Collect();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts a fresh Excel instance, separate from the one used for writing, and shows the
        /// saved file only when the user answers Yes.
        /// </summary>
        public override void Open(String excelFileName)
        {
            if (HIPAAMessageBox.ShowConfirmation("Do you want to see the Excel Spread sheet now?", "Excel file", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                _xla = new Application();
                _workbooks = _xla.Workbooks;
                _xlb = _workbooks.Open(excelFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                       Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                       Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                _xls = _xlb.ActiveSheet;
                // Quit is never called here, so the visible window stays open for the user after
                // the finally block drops this object's references.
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

        /// <summary>
        /// On success the method returns true; on failure it logs and returns false. In both cases
        /// the finally block calls Close, so after this call the workbook and Excel are gone and no
        /// more rows can be written.
        /// </summary>
        public override bool Save(string shortFileName, string excelFileName)
        {
            try
            {
                // xlNoChange keeps the workbook's access mode, and Type.Missing leaves every other
                // option at Excel's default.
                _xlb.SaveAs(excelFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing);
            }
            catch
            {
                Log834.GetLog().ErrorMessage("Error: Can not save the Excel File.");
                return false;
            }
            finally
            {
                Close();
            }
            return true;
        }

        /// <summary>
        /// The order enrollment, benefits, reporting categories matters, because on a shared sheet
        /// each later writer continues from the row cursor the earlier one leaves behind.
        /// </summary>
        public override void WriteLine(List<DynamicArray> lstitem)
        {
            try
            {
                WriteEnrollmentHeader(lstitem);
                WriteBenefitHeader(lstitem);
                WriteReportingCategoryHeader(lstitem);
            }
            catch(Exception)
            {
                // Excel is quit before the exception is rethrown, so the caller receives the
                // original error with the COM objects already released.
                Close();
                throw;
            }
        }

        /// <summary>
        /// Hands the current record to the enrollment row writer; _currentRow must already point at
        /// the target row.
        /// </summary>
        private void WriteEnrollmentRowValue()
        {
            WriteHeaderRow(_items);
        }

        /// <summary>
        /// X is the 1-based part index within the current record, running from 1 to that record's
        /// count of field 195.
        /// </summary>
        private void WriteBenefitRowValue(int X)
        {
            WriteTableRow(_items, X);
        }

        /// <summary>
        /// index runs from 1 to the current record's count of field 186.
        /// </summary>
        private void WriteReportingCategoryRowValue(int index)
        {
            WriteReportingCategoriesRow(_items, index);
        }


        /// <summary>
        /// Returns a new, empty map on each call. Each section writer looks its field names up in
        /// this map before setting a column width.
        /// </summary>
        protected static Dictionary<string, float> FillHeaderFieldsWidth(float koef = 4.0f)
        {
            return new Dictionary<string, float>();
        }

        /// <summary>
        /// Lays out the enrollment section from row 1 of sheet 1: a title merged across A1:D1, a
        /// group-caption row, a field-caption row, then one data row per record. In each
        /// definition, column 1 is a path and column 2 an optional display caption. The resulting
        /// _dictHeaderFields maps each field name to its column, with "Id" fixed at column 1.
        /// </summary>
        private void WriteEnrollmentHeader(List<DynamicArray> lstitem)
        {
            try
            {
                _currentRow = 1;
                _xls = _xla.ActiveWorkbook.Sheets[1];
                // The map is rebuilt on every call, so a second WriteLine starts from an empty map
                // rather than failing on names already added.
                _dictHeaderFields = new Dictionary<string, int>();
                _dictHeaderFields.Add("Id", 1);
                // With no field definitions the map holds only "Id", nothing is drawn and
                // _currentRow stays at 1.
                if (EnrollmentNodesFields == null || EnrollmentNodesFields.Count() == 0) return;
                // column is the next free field column, starting at B after Id in A; colTN is the
                // first column of the group currently open.
                int column = 2, colTN = 2;
                string textHeader = "";
                string textHeaderName = "";

                _xls = _xla.ActiveWorkbook.Sheets[1];
                Range cells = _xls.Cells; //ціликом вся таблиця
                Font cellsFont = cells.Font; //шрифт всієї таблиці
                cellsFont.Name = "Arial";
                cellsFont.Size = 10;
                cells.VerticalAlignment = XlVAlign.xlVAlignTop; //вирівнювання тексту вертикальне
                ReleaseComObject(cellsFont);
                // Formats the title, group and field rows together; with _currentRow at 1 this is
                // the row range "1:3".
                Range headerRow = _xls.Rows[_currentRow.ToString() + ":" + (_currentRow + 2).ToString()];
                headerRow.Font.Bold = true;
                headerRow.VerticalAlignment = XlVAlign.xlVAlignCenter;
                headerRow.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                headerRow.WrapText = true; //відображає весь текст по шрині фіксованого розміру клітинки 
                headerRow.AutoFit();
                // With _currentRow at 1 these are "$A$1" and "$D$1", so the title always spans
                // four columns, whatever the field count.
                textHeader = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString();  //в яку клітинку вставляти                               
                textHeaderName = cells[_currentRow, 4].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(); //в яку клітинку вставляти іншу                               
                _xls.Range[textHeader, textHeaderName].Merge(); // об"єдняє визначені клітинки
                _xls.Range[textHeader, textHeaderName].Value2 = "Enrollment Master"; // вставляє в об"єднані клітинки
                _xls.Range[_xls.Range[textHeader, textHeaderName], cells[_currentRow, 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);  //об"єднані клітинки виділені рамкою
                // _currentRow now points at the group-caption row, and field captions go one row
                // below it.
                _currentRow++;
                Dictionary<string, float> dict = FillHeaderFieldsWidth();

                for (int i = 1; i <= EnrollmentNodesFields.Count(); i++)
                {

                    string[] sentences1;
                    // The Id column is written once, before the first field, into both the group
                    // row and the field row of column A. textHeader is then cleared, so the first
                    // group marker does not close a group named after the Id cell's address.
                    if (i == 1)
                    {
                        textHeader = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString();
                        textHeaderName = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString();
                        Range _r = _xls.Range[textHeader, textHeaderName];
                        _r.Merge(); // об"єдняє визначені клітинки
                        _r.Value2 = "Id"; // вставляє в об"єднані клітинки
                        _xls.Range[_xls.Range[textHeader, textHeaderName], cells[_currentRow, 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);  //об"єднані клітинки виділені рамкою
                        // The Id caption is repeated in the field-caption row below, matching the
                        // "Id" entry at column 1 of the map.
                        Range _ctr4 = cells[_currentRow + 1, 1];
                        _ctr4.Value2 = "Id";
                        Borders border4 = _ctr4.Borders;
                        border4.Weight = XlBorderWeight.xlThin;
                        ReleaseComObject(border4);
                        textHeader = "";
                    }

                    // Splits at the first backslash only and drops empty parts. For example,
                    // "Member\Name" gives two parts and is a field named "Name", while "Member"
                    // gives one part and starts a group. "\Name" also gives one part, so it starts
                    // a group too, and an empty path gives no parts and is skipped.
                    sentences1 = EnrollmentNodesFields.Value(i, 1).StringValue.Split(new string[] { "\\" }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (sentences1.Length > 1)
                    {
                        Range _ctr2 = _xls.Cells[_currentRow + 1, column];
                        // The caption is column 2 of the definition when that is non-empty,
                        // otherwise the part after the backslash.
                        _ctr2.Value2 = EnrollmentNodesFields.Value(i, 2).StringValue != "" ? EnrollmentNodesFields.Value(i, 2).StringValue : sentences1[1];
                        Borders border2 = _ctr2.Borders;
                        border2.Weight = XlBorderWeight.xlThin;
                        ReleaseComObject(border2);

                        // The field name maps to its column so row writers can find it.
                        // Dictionary.Add throws on a duplicate name, and the catch at the end of
                        // this method passes the error on to WriteLine.
                        _dictHeaderFields.Add(sentences1[1], column);

                        if (dict.ContainsKey(sentences1[1]))
                        {
                            _xls.Cells[_currentRow + 1, column].ColumnWidth = dict[sentences1[1]];
                        }

                        column++;
                    }
                    else if (sentences1.Length == 1)
                    {
                        // A new group marker first closes the previous group: its caption is
                        // merged across the group row from colTN to the last field column used,
                        // with a border drawn around it and the field cells below. Example:
                        // definitions "A", "A\x", "A\y", "B", "B\z" put x in B and y in C. On
                        // reaching "B", caption "A" is merged over B2:C2 and colTN moves to D.
                        if (textHeader != "")
                        {
                            Range _ctr45 = _xls.Range[_xls.Cells[_currentRow, colTN].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(), _xls.Cells[_currentRow, (column - 1)].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString()];
                            _ctr45.Merge();
                            _ctr45.Value2 = textHeaderName;
                            _xls.Range[_ctr45, cells[_currentRow + 1, column - 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                        }
                        // The group caption defaults to the marker text and is replaced by column
                        // 2 when that is non-empty.
                        textHeader = EnrollmentNodesFields.Value(i, 1).StringValue;
                        textHeaderName = textHeader;
                        if (EnrollmentNodesFields.Value(i, 2).StringValue != "") textHeaderName = EnrollmentNodesFields.Value(i, 2).StringValue;                       
                        colTN = column;
                    }
                }

                // Closes the last open group after the loop; in the example above, "B" is merged
                // over D2 alone. textHeader is still empty only when no group marker appeared, and
                // then no group caption is drawn.
                if (textHeader != "")
                {
                    Range _ctr425 = _xls.Range[_xls.Cells[_currentRow, colTN].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(),
                        _xls.Cells[_currentRow, column - 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString()];
                    _ctr425.Merge();
                    _ctr425.Value2 = textHeaderName;
                    _xls.Range[_ctr425, cells[_currentRow + 1, column - 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                }
                ReleaseComObject(headerRow);
                ReleaseComObject(cells);

                // Steps over the group and field rows to the first data row, which is row 4 when
                // the section starts at row 1.
                _currentRow += 2;
                // Both counters are reset per section. Here RowNumer counts records from 1, while
                // ClaimNo stays 0.
                RowNumer = 0;
                ClaimNo = 0;
                foreach (DynamicArray oneItem in lstitem)
                {
                    RowNumer++;
                    _items = oneItem;
                    WriteEnrollmentRowValue();
                    _currentRow++;
                }               
                // Leaves two blank rows, so on a single sheet the benefits title lands three rows
                // below the last enrollment row.
                _currentRow += 2;
            }
            catch(Exception)
            {
                throw;
            }            
        }




        /// <summary>
        /// Uses the same layout as the enrollment section, driven by BenifitNodesFields, filling
        /// _dictTableFields and titled "Benefits". With three sheets it restarts at row 1 of sheet
        /// 2; with one sheet it continues at the current cursor on sheet 1. Each record can produce
        /// several rows.
        /// </summary>
        private void WriteBenefitHeader(List<DynamicArray> lstitem)
        {
            try
            {
                if (_isMultipleSheet)
                {
                    _xls = _xla.ActiveWorkbook.Sheets[2];
                    _currentRow = 1;
                }
                _dictTableFields = new Dictionary<string, int>();
                _dictTableFields.Add("Id", 1);

                // With no definitions the section is skipped and the cursor is left where the
                // enrollment section put it.
                if (BenifitNodesFields == null || BenifitNodesFields.Count() == 0) return;

                int column = 2, colTN = 2;
                string textHeader = "";
                string textHeaderName = "";

                // On a shared sheet this reapplies the same font and alignment to every cell,
                // including the enrollment block above.
                Range cells = _xls.Cells;                                           
                Font cellsFont = cells.Font;                                         
                cellsFont.Name = "Arial";                                        
                cellsFont.Size = 10;                                                 
                cells.VerticalAlignment = XlVAlign.xlVAlignTop;                      
                ReleaseComObject(cellsFont);
                // Formats the three header rows starting at the cursor; for example, "11:13" when
                // the cursor is 11.
                Range headerRow = _xls.Rows[_currentRow.ToString() + ":" + (_currentRow + 2).ToString()];
                headerRow.Font.Bold = true;                                          
                headerRow.VerticalAlignment = XlVAlign.xlVAlignCenter;               
                headerRow.HorizontalAlignment = XlHAlign.xlHAlignCenter;             
                headerRow.WrapText = true;                                          
                headerRow.AutoFit();                                                 

                textHeader = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString();                                 
                textHeaderName = cells[_currentRow, 4].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString();                             
                _xls.Range[textHeader, textHeaderName].Merge();                                                                               
                _xls.Range[textHeader, textHeaderName].Value2 = "Benefits";                                                                  
                _xls.Range[_xls.Range[textHeader, textHeaderName], cells[_currentRow, 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);  
                _currentRow++;
                Dictionary<string, float> dict = FillHeaderFieldsWidth();
                for (int i = 1; i <= BenifitNodesFields.Count(); i++)
                {


                    if (i == 1)
                    {
                        textHeader = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(); 
                        textHeaderName = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(); 
                        Range _r = _xls.Range[textHeader, textHeaderName];
                        _r.Merge();
                        _r.Value2 = "Id"; 
                        _xls.Range[_xls.Range[textHeader, textHeaderName], cells[_currentRow, 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                        Range _ctr4 = cells[_currentRow + 1, 1];
                        _ctr4.Value2 = "Id";
                        Borders border4 = _ctr4.Borders; 
                        border4.Weight = XlBorderWeight.xlThin;
                        ReleaseComObject(border4);
                        textHeader = "";
                    }

                    // Follows the same split rules as the enrollment definitions: two parts make a
                    // field, one part starts a group.
                    var sentences1 = BenifitNodesFields.Value(i, 1).StringValue.Split(new string[] { "\\" }, 2, StringSplitOptions.RemoveEmptyEntries);

                    if (sentences1.Length > 1)
                    {
                        Range _ctr2 = cells[_currentRow + 1, column];
                        _ctr2.Value2 = BenifitNodesFields.Value(i, 2).StringValue != "" ? BenifitNodesFields.Value(i, 2).StringValue : sentences1[1];
                        Borders border2 = _ctr2.Borders;
                        border2.Weight = XlBorderWeight.xlThin;
                        ReleaseComObject(border2);

                        // Throws on a duplicate field name, and WriteLine then closes Excel and
                        // rethrows.
                        _dictTableFields.Add(sentences1[1], column);

                        if (dict.ContainsKey(sentences1[1]))
                        {
                            cells[_currentRow + 1, column].ColumnWidth = dict[sentences1[1]];
                        }

                        column++;
                    }
                    else if (sentences1.Length == 1)
                    {
                        if (textHeader != "")
                        {
                            // Closes the previous benefits group over the group row, from colTN to
                            // the last field column.
                            Range _ctr45 = _xls.Range[cells[_currentRow, colTN].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(),cells[_currentRow, (column - 1)].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString()];
                            _ctr45.Merge();
                            _ctr45.Value2 = textHeaderName;
                            _xls.Range[_ctr45, cells[_currentRow + 1, column - 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                        }
                        textHeader = BenifitNodesFields.Value(i, 1).StringValue;
                        textHeaderName = textHeader;
                        if (BenifitNodesFields.Value(i, 2).StringValue != "") textHeaderName = BenifitNodesFields.Value(i, 2).StringValue;
                        colTN = column;
                    }
                }

                if (textHeader != "")
                {
                    Range _ctr425 = _xls.Range[cells[_currentRow, colTN].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(),cells[_currentRow, column - 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString()]; 
                    _ctr425.Merge();
                    _ctr425.Value2 = textHeaderName;
                    _xls.Range[_ctr425, cells[_currentRow + 1, column - 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                }
                ReleaseComObject(headerRow);
                ReleaseComObject(cells);

                _currentRow += 2;
                RowNumer = 0;
                ClaimNo = 0;
                foreach (DynamicArray oneItem in lstitem)
                {

                    // ClaimNo counts records, while RowNumer counts output rows across all
                    // records.
                    ClaimNo++;
                    // Writes one row per part of field 195. A record whose count is 0 writes no
                    // row but still advances ClaimNo.
                    for (int part = 1; part <= oneItem.Field(195).count; part++)
                    {
                        RowNumer++;
                        _items = oneItem;
                        WriteBenefitRowValue(part);
                        _currentRow++;
                    }
                }
                _currentRow += 2;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Uses the same layout again, for ReportingCategoryNodesField into
        /// _dictReportingCategoryFields, titled "Reporting category". It goes on sheet 3, or below
        /// the benefits block on a single sheet.
        /// </summary>
        private void WriteReportingCategoryHeader(List<DynamicArray> lstitem)
        {
            try
            {
                // This is added before the sheet check. With three sheets it is overwritten with
                // 1; with one sheet it adds to the two rows the benefits writer already skipped,
                // so this title lands five rows below the last benefits row.
                _currentRow += 2;
                if (_isMultipleSheet)
                {
                    _xls = _xla.ActiveWorkbook.Sheets[3];
                    _currentRow = 1;
                }
                _dictReportingCategoryFields = new Dictionary<string, int>();
                _dictReportingCategoryFields.Add("Id", 1);

                // With no definitions nothing is drawn; only the "Id" entry stays in the map.
                if (ReportingCategoryNodesField == null || ReportingCategoryNodesField.Count() == 0) return;

                int column = 2, colTN = 2;
                string textHeader = "";
                string textHeaderName = "";

                Range cells = _xls.Cells;                                            
                Font cellsFont = cells.Font;                                      
                cellsFont.Name = "Arial";                                            
                cellsFont.Size = 10;                                                  
                cells.VerticalAlignment = XlVAlign.xlVAlignTop;                      
                ReleaseComObject(cellsFont);
                Range headerRow = _xls.Rows[_currentRow.ToString() + ":" + (_currentRow + 2).ToString()];
                headerRow.Font.Bold = true;                                           
                headerRow.VerticalAlignment = XlVAlign.xlVAlignCenter;                
                headerRow.HorizontalAlignment = XlHAlign.xlHAlignCenter;              
                headerRow.WrapText = true;                                           
                headerRow.AutoFit();                                                  

                textHeader = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString();                                  
                textHeaderName = cells[_currentRow, 4].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString();                             
                _xls.Range[textHeader, textHeaderName].Merge();                                                                               
                _xls.Range[textHeader, textHeaderName].Value2 = "Reporting category";                                                       
                _xls.Range[_xls.Range[textHeader, textHeaderName], cells[_currentRow, 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);  
                _currentRow++;
                Dictionary<string, float> dict = FillHeaderFieldsWidth();
                for (int i = 1; i <= ReportingCategoryNodesField.Count(); i++)
                {

                    if (i == 1)
                    {
                        textHeader = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(); 
                        textHeaderName = cells[_currentRow, 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(); 
                        Range _r = _xls.Range[textHeader, textHeaderName];
                        _r.Merge(); 
                        _r.Value2 = "Id"; 
                        _xls.Range[_xls.Range[textHeader, textHeaderName], cells[_currentRow, 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                        Range _ctr4 = cells[_currentRow + 1, 1];
                        _ctr4.Value2 = "Id";
                        Borders border4 = _ctr4.Borders; 
                        border4.Weight = XlBorderWeight.xlThin;
                        ReleaseComObject(border4);
                        textHeader = "";
                    }

                    // Follows the same split rules: two parts make a field column, one part starts
                    // a group caption.
                    var sentences1 = ReportingCategoryNodesField.Value(i, 1).StringValue.Split(new string[] { "\\" }, 2, StringSplitOptions.RemoveEmptyEntries);

                    if (sentences1.Length > 1)
                    {
                        Range _ctr2 = cells[_currentRow + 1, column];
                        _ctr2.Value2 = ReportingCategoryNodesField.Value(i, 2).StringValue != "" ? ReportingCategoryNodesField.Value(i, 2).StringValue : sentences1[1];
                        Borders border2 = _ctr2.Borders; 
                        border2.Weight = XlBorderWeight.xlThin;
                        ReleaseComObject(border2);

                        // Like the other sections, this throws on a duplicate field name.
                        _dictReportingCategoryFields.Add(sentences1[1], column);

                        if (dict.ContainsKey(sentences1[1]))
                        {
                            cells[_currentRow + 1, column].ColumnWidth = dict[sentences1[1]];
                        }

                        column++;
                    }
                    else if (sentences1.Length == 1)
                    {
                        if (textHeader != "")
                        {
                            Range _ctr45 = _xls.Range[cells[_currentRow, colTN].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(),cells[_currentRow, (column - 1)].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString()];
                            _ctr45.Merge();
                            _ctr45.Value2 = textHeaderName;
                            _xls.Range[_ctr45, cells[_currentRow + 1, column - 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                        }
                        textHeader = ReportingCategoryNodesField.Value(i, 1).StringValue;
                        textHeaderName = textHeader;
                        if (ReportingCategoryNodesField.Value(i, 2).StringValue != "") textHeaderName = ReportingCategoryNodesField.Value(i, 2).StringValue;
                        colTN = column;
                    }
                }

                if (textHeader != "")
                {
                    Range _ctr425 = _xls.Range[cells[_currentRow, colTN].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString(),cells[_currentRow, column - 1].Address[ReferenceStyle: XlReferenceStyle.xlA1].ToString()];
                    _ctr425.Merge();
                    _ctr425.Value2 = textHeaderName;
                    _xls.Range[_ctr425, cells[_currentRow + 1, column - 1]].BorderAround(Type.Missing, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, Type.Missing);
                }
                ReleaseComObject(headerRow);
                ReleaseComObject(cells);

                _currentRow += 2;
                RowNumer = 0;
                ClaimNo = 0;
                foreach (DynamicArray oneItem in lstitem)
                {

                    ClaimNo++;
                    // Writes one row per part of field 186; ClaimNo still advances for a record
                    // with no parts.
                    for (int part = 1; part <= oneItem.Field(186).count; part++)
                    {
                        RowNumer++;
                        _items = oneItem;
                        WriteReportingCategoryRowValue(part);
                        _currentRow++;
                    }
                }
                // Leaves a trailing gap after the last reporting-category row, matching the other
                // sections.
                _currentRow += 2;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Writes value into the current row at the column mapped to columnName. Names missing from
        /// the map are ignored, so values for fields without a defined column are dropped silently.
        /// </summary>
        private void WriteInCell(Dictionary<string, int> dictFields, string columnName, string value)
        {
            if (dictFields.ContainsKey(columnName))
            {
                // The column comes from the map built by the section's header writer, so that map
                // must exist before any row of the section is written.
                _xls.Cells[_currentRow, dictFields[columnName]] = value;
            }
        }

        /// <summary>
        /// Used while enrollment rows are written, so it resolves columns through
        /// _dictHeaderFields.
        /// </summary>
        protected override void WriteInHeaderCell(string columnName, string value)
        {
            WriteInCell(_dictHeaderFields, columnName, value);
        }

        /// <summary>
        /// Used while benefits rows are written, so it resolves columns through _dictTableFields.
        /// </summary>
        protected override void WriteInTableCell(string columnName, string value)
        {
            WriteInCell(_dictTableFields, columnName, value);
        }

        /// <summary>
        /// Used while reporting-category rows are written, so it resolves columns through
        /// _dictReportingCategoryFields.
        /// </summary>
        protected override void WriteInReportingCategooryCell(string columnName, string value)
        {
            WriteInCell(_dictReportingCategoryFields, columnName, value);
        }


        /// <summary>
        /// Only the list form of WriteLine is supported here, so calling this overload always
        /// throws.
        /// </summary>
        public override void WriteLine(DynamicArray memberItem, int row, string transactionType)
        {
            throw new NotSupportedException();
        }
    }
}
