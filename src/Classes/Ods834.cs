/*
 * Writes 834 enrollment data to an ODS spreadsheet in three sections, enrollment, benefit and
 * reporting category, through an OdsWriter opened by the constructor. WriteLine first builds each
 * section's column map, group heading cells and subheading cells from the configured field lists.
 * Then, section by section, it writes a title row, the two heading rows once, and the data rows.
 * Each data row clears a reused RowValue array, hands the record to an inherited row writer and
 * saves the array; the WriteIn...Cell overrides put values into that array at the mapped column
 * index. Save stores the file name and record count and writes the file, and Close drops the
 * writer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using DynamicArrayNamespace;
using HIPAABase.Messages;
using HIPAAEnrollmentMasterODSWriterDLL.Code;

namespace HIPAAEnrollmentMaster.Classes
{
    public class Ods834: Spreadsheet834
    {
        /// <summary>
        /// Created and opened in the constructor and used by every write. It is null after Close,
        /// so any later call throws NullReferenceException.
        /// </summary>
        private OdsWriter _odsWriter;
        /// <summary>
        /// Column descriptions built by SetColumnWidth: field name, alias, rounded width and one
        /// cell each.
        /// </summary>
        private List<Field> _EnrollmentFields;
        /// <summary>
        /// Group heading cells for enrollment. The list is set to null once written, so the heading
        /// row goes out only once.
        /// </summary>
        private List<RowValue> _EnrollmentNodesGroupHeaderheaderValues;
        /// <summary>
        /// Subheading cells, one per enrollment column including Id, also set to null after
        /// writing.
        /// </summary>
        private List<RowValue> _EnrollmentNodesSubheaderValues;
        /// <summary>
        /// Reused for every data row. The arrays are allocated once when the subheaders are written
        /// and are cleared before each row.
        /// </summary>
        private RowValue[] _EnrollmentNodesRowValues;
        private DynamicArray _Enrollment;

        /// <summary>
        /// The benefit and reporting-category members below follow the same pattern as the
        /// enrollment ones.
        /// </summary>
        private List<RowValue> _BenefitNodesGroupHeaderheaderValues;
        private List<RowValue> _BenefitNodesSubheaderValues;
        private RowValue[] _BenefitNodesRowValues;
        private DynamicArray _Benefit;

        /// <summary>
        /// Field aliases collected by SetColumnWidth; WriteTableHeader writes them as the
        /// subheading row.
        /// </summary>
        private List<RowValue> _subheaderValues;

        private List<RowValue> _ReportingCategoryNodesGroupHeaderheaderValues;
        private List<RowValue> _ReportingCategoryNodesSubheaderValues;
        private RowValue[] _ReportingCategoryNodesRowValues;
        private DynamicArray _ReportingCategory;

        /// <summary>
        /// The record being written, set before each row step so the inherited row writers get it.
        /// </summary>
        private DynamicArray _items;
        List<DynamicArray> lstArray = new List<DynamicArray>();

        /// <summary>
        /// The flag is kept in IsMultiSheet and passed to OpenOdsFile; the same value reaches every
        /// SaveRow on the WriteLine path.
        /// </summary>
        public Ods834(bool isMultiSheet)
        {
            IsMultiSheet = isMultiSheet;
            _odsWriter = new OdsWriter();
            _odsWriter.OpenOdsFile(IsMultiSheet);
        }

        /// <summary>
        /// Gives an empty map; no widths come from here.
        /// </summary>
        protected static Dictionary<string, float> ColumnWidth(float koef = 1.00f)
        {
            
            return new Dictionary<string, float>();
        }

        /// <summary>
        /// Builds, for each section, the map from field name to column index, the group heading
        /// cells and the subheading cells. Column 1 of an entry holds "Group\Field" or a bare group
        /// title, and column 2 holds an optional alias. Each call rebuilds everything from the
        /// field lists.
        /// </summary>
        private void WriteHeader(DynamicArray item)
        {
            // A field list that is not configured gives a section with only the Id column, so the
            // maps and row buffers of all three sections are still built.
            EnrollmentNodesFields = EnrollmentNodesFields ?? new DynamicArray();
            BenifitNodesFields = BenifitNodesFields ?? new DynamicArray();
            ReportingCategoryNodesField = ReportingCategoryNodesField ?? new DynamicArray();
            // y is the next column index, since column 0 is "Id". groupStart marks the column where
            // the current group started.
            var y = 1;
            var groupStart = 1;

            // Id is column 0 of the data row. In the group row its cell gets 0, and in the
            // subheading row it gets 1, the same value as every other subheading cell.
            _dictHeaderFields= new Dictionary<string, int>();
            _dictHeaderFields.Add("Id", 0);
            _EnrollmentNodesGroupHeaderheaderValues = new List<RowValue>();
            _EnrollmentNodesGroupHeaderheaderValues.Add(new RowValue("Id", 0 ));
            _EnrollmentNodesSubheaderValues = new List<RowValue>();
            _EnrollmentNodesSubheaderValues.Add(new RowValue("Id", 1));

            var subheaderHeaderValue = "";
            var headerValue = "";
            for (var X = 1; X <= EnrollmentNodesFields.Count(); X++)
            {
                // A two-part entry adds a column and a single-part entry starts a group. For
                // example, Member, Member\Name, Member\Dob, Plan, Plan\Code give Name=1, Dob=2,
                // Code=3 and the group cells Member with 3-1=2 and Plan with 4-3=1.
                var strArrayAll = EnrollmentNodesFields.Value(X, 1).StringValue.Split(new[] { "\\" }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (strArrayAll.Length > 1)
                {
                    // A field name listed twice throws ArgumentException here.
                    _dictHeaderFields.Add(strArrayAll[1], y);
                    // An empty alias falls back to the field name for the subheading.
                    var alias = EnrollmentNodesFields.Value(X, 2).StringValue != "" ? EnrollmentNodesFields.Value(X, 2).StringValue : strArrayAll[1];
                    _EnrollmentNodesSubheaderValues.Add(new RowValue(alias ,  1 ));
                    y++;
                }
                else if (strArrayAll.Length == 1)
                {
                    // The group just ended is closed when the next title appears. Columns listed
                    // before the first title belong to no group cell, and a title with no fields
                    // gets 0.
                    if (subheaderHeaderValue != "")
                    {
                        _EnrollmentNodesGroupHeaderheaderValues.Add(new RowValue(headerValue , y - groupStart ));
                    }
                    subheaderHeaderValue = EnrollmentNodesFields.Value(X, 1).StringValue;
                    headerValue = subheaderHeaderValue;
                    if (EnrollmentNodesFields.Value(X, 2).StringValue != "")
                    {
                        headerValue = EnrollmentNodesFields.Value(X, 2).StringValue;
                    }
                    groupStart = y;
                }
            }
            // Closes the last group, since no later title closes it.
            if (subheaderHeaderValue != "")
            {
                _EnrollmentNodesGroupHeaderheaderValues.Add(new RowValue(headerValue , y - groupStart ));
            }

            //** BENEFIT HEADER
            var benefitColumn = 1;
            var benefitGroupStart = 1;
            // Benefit columns use the same scheme and go into _dictTableFields, the map
            // WriteInTableCell looks up.
            _dictTableFields = new Dictionary<string, int>();
            _dictTableFields.Add("Id", 0);

            _BenefitNodesGroupHeaderheaderValues = new List<RowValue>();
            _BenefitNodesGroupHeaderheaderValues.Add(new RowValue("Id", 0));
            _BenefitNodesSubheaderValues = new List<RowValue>();
            _BenefitNodesSubheaderValues.Add(new RowValue("Id", 1));


            var subheaderHeaderValue1 = "";
            var headerValue1 = "";
            for (var X1 = 1; X1 <= BenifitNodesFields.Count(); X1++)
            {
                var parts = BenifitNodesFields.Value(X1, 1).StringValue.Split(new[] { "\\" }, 2,
                                                                                       StringSplitOptions.
                                                                                           RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    _dictTableFields.Add(parts[1], benefitColumn);
                    var alias = BenifitNodesFields.Value(X1, 2).StringValue != "" ? BenifitNodesFields.Value(X1, 2).StringValue : parts[1];
                    _BenefitNodesSubheaderValues.Add(new RowValue(alias, 1));
                    benefitColumn++;
                }
                else if (parts.Length == 1)
                {
                    if (subheaderHeaderValue1 != "")
                    {
                        _BenefitNodesGroupHeaderheaderValues.Add(new RowValue(headerValue1 , benefitColumn - benefitGroupStart ));
                    }
                    subheaderHeaderValue1 = BenifitNodesFields.Value(X1, 1).StringValue;
                    headerValue1 = subheaderHeaderValue1;
                    if (BenifitNodesFields.Value(X1, 2).StringValue != "")
                    {
                        headerValue1 = BenifitNodesFields.Value(X1, 2).StringValue;
                    }
                    benefitGroupStart = benefitColumn;
                }
            }
            if (subheaderHeaderValue1 != "")
            {
                _BenefitNodesGroupHeaderheaderValues.Add(new RowValue(headerValue1 , benefitColumn - benefitGroupStart ));
            }
            // The same grouping pass for reporting categories, with categoryColumn as the next
            // column and categoryGroupStart as the group start.
            var categoryColumn = 1;
            var categoryGroupStart = 1;
            // Reporting-category columns go into _dictReportingCategoryFields, the map
            // WriteInReportingCategooryCell looks up.
            _dictReportingCategoryFields = new Dictionary<string, int>();
            _dictReportingCategoryFields.Add("Id", 0);

            _ReportingCategoryNodesGroupHeaderheaderValues = new List<RowValue>();
            _ReportingCategoryNodesGroupHeaderheaderValues.Add(new RowValue("Id", 0 ));
            _ReportingCategoryNodesSubheaderValues = new List<RowValue>();
            _ReportingCategoryNodesSubheaderValues.Add(new RowValue("Id", 1 ));


            var subheaderHeaderValue2 = "";
            var headerValue2 = "";
            for (var X2 = 1; X2 <= ReportingCategoryNodesField.Count(); X2++)
            {
                var parts = ReportingCategoryNodesField.Value(X2, 1).StringValue.Split(new[] { "\\" }, 2,
                                                                                                StringSplitOptions.
                                                                                                    RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    _dictReportingCategoryFields.Add(parts[1], categoryColumn);
                    var alias = ReportingCategoryNodesField.Value(X2, 2).StringValue != "" ? ReportingCategoryNodesField.Value(X2, 2).StringValue : parts[1];
                    _ReportingCategoryNodesSubheaderValues.Add(new RowValue(alias,1));
                    categoryColumn++;
                }
                else if (parts.Length == 1)
                {
                    if (subheaderHeaderValue2 != "")
                    {
                        _ReportingCategoryNodesGroupHeaderheaderValues.Add(new RowValue(headerValue2 , categoryColumn - categoryGroupStart ));
                    }
                    subheaderHeaderValue2 = ReportingCategoryNodesField.Value(X2, 1).StringValue;
                    headerValue2 = subheaderHeaderValue2;
                    if (ReportingCategoryNodesField.Value(X2, 2).StringValue != "")
                    {
                        headerValue2 = ReportingCategoryNodesField.Value(X2, 2).StringValue;
                    }
                    categoryGroupStart = categoryColumn;
                }
            }
            if (subheaderHeaderValue2 != "")
            {
                _ReportingCategoryNodesGroupHeaderheaderValues.Add(new RowValue(headerValue2 , categoryColumn - categoryGroupStart ));
            }
        }
        
        /// <summary>
        /// Writes the group heading row and then the subheading row, each from an array copy of its
        /// list, and sets both lists to null afterwards, so later calls write nothing. The
        /// subheading count also sizes the enrollment row buffer.
        /// </summary>
        private void WriteEnrollmentHeader(bool isMultipleSheet)
        {
            if (_EnrollmentNodesGroupHeaderheaderValues != null)
            {
                var groupHeaderValues = new RowValue[_EnrollmentNodesGroupHeaderheaderValues.Count];
                if (groupHeaderValues != null)
                {
                    _EnrollmentNodesGroupHeaderheaderValues.CopyTo(groupHeaderValues);
                    _odsWriter.SaveRow(groupHeaderValues, true, CellFormat.Header, isMultipleSheet, true, false, false);
                    _EnrollmentNodesGroupHeaderheaderValues.Clear();
                    _EnrollmentNodesGroupHeaderheaderValues = null;
                }
            }
            if (_EnrollmentNodesSubheaderValues != null)
            {
                 var enrollmentNodesSubheaderValues = new RowValue[_EnrollmentNodesSubheaderValues.Count];
                if (enrollmentNodesSubheaderValues != null)
                {
                    _EnrollmentNodesSubheaderValues.CopyTo(enrollmentNodesSubheaderValues);
                    _odsWriter.SaveRow(enrollmentNodesSubheaderValues, false, CellFormat.Subheader, isMultipleSheet, true, false, false);
                    // One slot per column including Id. This buffer must exist before any
                    // enrollment row is written, since WriteInHeaderCell indexes it.
                    _EnrollmentNodesRowValues = new RowValue[_EnrollmentNodesSubheaderValues.Count];
                    _EnrollmentNodesSubheaderValues.Clear();
                    _EnrollmentNodesSubheaderValues = null;
                }
            }
        }

        /// <summary>
        /// Clearing first keeps the previous record's values out of columns this record does not
        /// fill. The record then goes to WriteHeaderRow, and the buffer is saved as one row.
        /// </summary>
        private void WriteEnrollmentRowValue()
        {
            Array.Clear(_EnrollmentNodesRowValues, 0, _EnrollmentNodesRowValues.Length);
            WriteHeaderRow(_items);
            _odsWriter.SaveRow(_EnrollmentNodesRowValues, false, CellFormat.Row, IsMultiSheet, true, false, false);
        }

        /// <summary>
        /// Same write-once pattern as the enrollment headings, with the trailing flags false, true,
        /// false, and it allocates the benefit row buffer.
        /// </summary>
        private void WriteBenefitHeader(bool isMultipleSheet)
        {
            if (_BenefitNodesGroupHeaderheaderValues != null)
            {
                var groupHeaderValues = new RowValue[_BenefitNodesGroupHeaderheaderValues.Count];
                if (groupHeaderValues != null)
                {
                    _BenefitNodesGroupHeaderheaderValues.CopyTo(groupHeaderValues);
                    _odsWriter.SaveRow(groupHeaderValues, true, CellFormat.Header, isMultipleSheet, false, true, false);
                    _BenefitNodesGroupHeaderheaderValues.Clear();
                    _BenefitNodesGroupHeaderheaderValues = null;
                }
            }
            if (_BenefitNodesSubheaderValues != null)
            {
                var BenefitNodesSubheaderValues = new RowValue[_BenefitNodesSubheaderValues.Count];
                if (BenefitNodesSubheaderValues != null)
                {
                    _BenefitNodesSubheaderValues.CopyTo(BenefitNodesSubheaderValues);
                    _odsWriter.SaveRow(BenefitNodesSubheaderValues, false, CellFormat.Subheader, isMultipleSheet, false, true, false);
                    _BenefitNodesRowValues = new RowValue[_BenefitNodesSubheaderValues.Count];
                    _BenefitNodesSubheaderValues.Clear();
                    _BenefitNodesSubheaderValues = null;
                }
            }
        }

        /// <summary>
        /// X goes to WriteTableRow with the record. The buffer is cleared before each call, so
        /// every benefit row starts blank.
        /// </summary>
        private void WriteBenefitRowValue(int X)
        {
            Array.Clear(_BenefitNodesRowValues, 0, _BenefitNodesRowValues.Length);
            WriteTableRow(_items, X);
            _odsWriter.SaveRow(_BenefitNodesRowValues, false, CellFormat.Row, IsMultiSheet, false, true, false);
        }

        /// <summary>
        /// Same write-once pattern for reporting categories, with the trailing flags false, false,
        /// true; it allocates their row buffer.
        /// </summary>
        private void WriteReportigCategoryHeader(bool isMultipleSheet)
        {
            if (_ReportingCategoryNodesGroupHeaderheaderValues != null)
            {
                var groupHeaderValues = new RowValue[_ReportingCategoryNodesGroupHeaderheaderValues.Count];
                if (groupHeaderValues != null)
                {
                    _ReportingCategoryNodesGroupHeaderheaderValues.CopyTo(groupHeaderValues);
                    _odsWriter.SaveRow(groupHeaderValues, true, CellFormat.Header, isMultipleSheet, false, false, true);
                    _ReportingCategoryNodesGroupHeaderheaderValues.Clear();
                    _ReportingCategoryNodesGroupHeaderheaderValues = null;
                }
            }
            if (_ReportingCategoryNodesSubheaderValues != null)
            {
                var ReportingCategoryNodesSubheaderValues = new RowValue[_ReportingCategoryNodesSubheaderValues.Count];
                if (ReportingCategoryNodesSubheaderValues != null)
                {
                    _ReportingCategoryNodesSubheaderValues.CopyTo(ReportingCategoryNodesSubheaderValues);
                    _odsWriter.SaveRow(ReportingCategoryNodesSubheaderValues, false, CellFormat.Subheader, isMultipleSheet, false, false, true);
                    _ReportingCategoryNodesRowValues = new RowValue[_ReportingCategoryNodesSubheaderValues.Count];
                    _ReportingCategoryNodesSubheaderValues.Clear();
                    _ReportingCategoryNodesSubheaderValues = null;
                }
            }
        }

        /// <summary>
        /// X goes to WriteReportingCategoriesRow with the record, after the buffer is cleared.
        /// </summary>
        private void WriteReportingCategoryRowValue(int X)
        {
            Array.Clear(_ReportingCategoryNodesRowValues, 0, _ReportingCategoryNodesRowValues.Length);
            WriteReportingCategoriesRow(_items, X);
            _odsWriter.SaveRow(_ReportingCategoryNodesRowValues, false, CellFormat.Row, IsMultiSheet, false, false, true);
        }

        /// <summary>
        /// Drops the writer without saving; unlike the CSV writer, Save here does not call this.
        /// </summary>
        public override void Close()
        {
            _odsWriter = null;
        }
        
        public override void Open(string excelFileName)
        {
            if (HIPAAMessageBox.ShowConfirmation("Do you want to see the Excel Spread sheet now?", "Excel file",
                    MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            Process.Start(excelFileName);
        }

        /// <summary>
        /// The file name and record count go to the writer before the try block, so an exception
        /// there propagates instead of returning false.
        /// </summary>
        public override bool Save(string shortFileName,string odsFileName)
        {
            _odsWriter.SaveFileNameAndRecordCount(shortFileName, _recordCount.ToString());
            try
            {
                _odsWriter.SaveOdsFile(odsFileName);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is rethrown rather than reported as a failed save.
                throw;
            }
            catch (Exception)
            {
                // Any other failure is logged and reported as false.
                Log834.GetLog().ErrorMessage("Error: Can not save the ODS File.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Order matters: WriteHeader must build the maps and heading lists before the heading rows
        /// are written, and each section's heading method must run before its rows because it
        /// allocates the buffer the cell writers index. An empty list writes the three titles and
        /// the blank rows but no headings or data.
        /// </summary>
        public override void WriteLine(List<DynamicArray> lstitem)
        {
            RowNumer = 0;

            // A one-cell title row, reused for all three section titles by changing its value.
            var row = new RowValue[1];
            row[0].Value = "Enrollment Master";
            // Two blank rows come before the enrollment title.
            _odsWriter.AddBlankRow(false, false, false, false);
            _odsWriter.AddBlankRow(false, false, false, false);
            // Runs WriteHeader once per record; each run replaces the maps and lists, so the last
            // run's result stands.
            foreach (var item in lstitem)
            {
                RowNumer++;
                _items = item;
                WriteHeader(item);
            }
                RowNumer = 0;

                _odsWriter.SaveRow(row, true, CellFormat.Header, IsMultiSheet, true, false, false);

                // Only the first pass writes anything, because WriteEnrollmentHeader sets its
                // lists to null.
                foreach (var item in lstitem)
                {
                    RowNumer++;
                    _items = item;
                    WriteEnrollmentHeader(IsMultiSheet);
                }

                RowNumer = 0;

                // One enrollment row per record.
                foreach (var item in lstitem)
                {
                    RowNumer++;
                    _items = item;
                    WriteEnrollmentRowValue();

                }

                // Two blank rows separate the enrollment rows from the benefit title.
                _odsWriter.AddBlankRow(IsMultiSheet, false, true, false);
                _odsWriter.AddBlankRow(IsMultiSheet, false, true, false);
            
            RowNumer = 0;
            row[0].Value = "Benefit";
            _odsWriter.SaveRow(row, true, CellFormat.Header, IsMultiSheet, false, true, false);
            foreach (var item in lstitem)
            {
                RowNumer++;
                _items = item;
                WriteBenefitHeader(IsMultiSheet);
            }
            RowNumer = 0;
            // ClaimNo counts records, while RowNumer counts benefit rows across all records.
            ClaimNo = 0;
            foreach (var item in lstitem)
            {
                ClaimNo++;
                // Writes one data row for each occurrence of field 195 in each record.
                for (var i = 1; i <= item.Field(195).count; i++)
                {
                    RowNumer++;
                    _items = item;
                    WriteBenefitRowValue(i);
                }
            }
            _odsWriter.AddBlankRow(IsMultiSheet, false, false, true);
            _odsWriter.AddBlankRow(IsMultiSheet, false, false, true);
            RowNumer = 0;
            row[0].Value = "Reporting Category";
            _odsWriter.SaveRow(row, true, CellFormat.Header, IsMultiSheet, false, false, true);
            foreach (var item in lstitem)
            {
                RowNumer++;
                _items = item;
                WriteReportigCategoryHeader(IsMultiSheet);
            }
            RowNumer = 0;
            ClaimNo = 0;
            foreach (var item in lstitem)
            {
                ClaimNo++;
                _items = item;
                // A record with no occurrences of field 186 adds no reporting-category row.
                for (var i = 1; i <= _items.Field(186).count; i++)
                {
                    RowNumer++;
                    WriteReportingCategoryRowValue(i);
                }
            }
        }

        /// <summary>
        /// Builds a single-table layout from the registry list "EnrollmentFieldsExport". Columns
        /// start at 0 with no Id column, each field's width is sent to the writer in column order,
        /// and group titles become group heading cells with their column spans. It replaces
        /// _dictTableFields and _EnrollmentNodesSubheaderValues and pairs with WriteTableHeader.
        /// </summary>
        private void SetColumnWidth()
        {
            var field = Registry834.GetRegistryWrapper().GetFieldInArray("EnrollmentFieldsExport");
            // A missing or empty list leaves all state unchanged.
            if (field ==null ||field.Count() == 0)
            {
                return;
            }
            var column = 0;
            var groupStart = 0;
            var widths = FillTableFieldsWidth(0.08f);
           _dictTableFields=new Dictionary<string, int>();
            _EnrollmentFields = new List<Field>();
            _EnrollmentNodesSubheaderValues=new List<RowValue>();
            _subheaderValues = new List<RowValue>();
            var subheaderHeaderValue = "";
            var headerValue = "";
            for (int X = 1; X <= field.Count(); X++)
            {
                var parts = field.Value(X, 1).StringValue.Split(new[] { "\\" }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    _dictTableFields.Add(parts[1], column);
                    // Default width for a field the width map does not list.
                    var width = 0.67f;
                    if (widths.ContainsKey(parts[1]))
                    {
                        // Widths come from FillTableFieldsWidth scaled by 0.08.
                        width = widths[parts[1]];
                    }
                    var alias = field.Value(X, 2).StringValue != "" ? field.Value(X, 2).StringValue : parts[1];
                    _odsWriter.SetColumnWidth(width);
                    // The stored width is rounded to two decimals, while the writer has already
                    // received the unrounded value.
                    _EnrollmentFields.Add(new Field(parts[1],  alias, (float)Math.Round(width, 2), 1));
                    _subheaderValues.Add(new RowValue(alias, 1 ));
                    column++;
                }
                else if (parts.Length == 1)
                {
                    if (subheaderHeaderValue != "")
                    {
                        // Here group cells go into _EnrollmentNodesSubheaderValues and field
                        // aliases into _subheaderValues, the two lists WriteTableHeader reads.
                        _EnrollmentNodesSubheaderValues.Add(new RowValue(headerValue , column - groupStart));
                    }
                    subheaderHeaderValue = field.Value(X, 1).StringValue;
                    headerValue = subheaderHeaderValue;
                    if (field.Value(X, 2).StringValue != "")
                    {
                        headerValue = field.Value(X, 2).StringValue;
                    }
                    groupStart = column;
                }
            }
            if (subheaderHeaderValue != "")
            {
                _EnrollmentNodesSubheaderValues.Add(new RowValue(headerValue , column - groupStart));
            }
        }

        /// <summary>
        /// Writes the group row and the alias row made by SetColumnWidth without the sheet and
        /// section flags, then sizes the enrollment row buffer from the alias count. SetColumnWidth
        /// must run first, or both lists are null.
        /// </summary>
        private void WriteTableHeader()
        {
            var headerValues = new RowValue[_EnrollmentNodesSubheaderValues.Count];
            _EnrollmentNodesSubheaderValues.CopyTo(headerValues);
            _odsWriter.SaveRow(headerValues, true, CellFormat.Header);
            _EnrollmentNodesSubheaderValues.Clear();
            _EnrollmentNodesSubheaderValues = null;
            var p = new RowValue[_subheaderValues.Count];
            _subheaderValues.CopyTo(p);
            _odsWriter.SaveRow(p, false, CellFormat.Subheader);
            _EnrollmentNodesRowValues = new RowValue[_subheaderValues.Count];
            _subheaderValues.Clear();
            _subheaderValues = null;
        }

        protected override void WriteInHeaderCell(string columnName, string value)
        {
            if (!_dictHeaderFields.ContainsKey(columnName))
            {
                return;
            }
            // The mapped column index picks the slot in the current enrollment buffer; names that
            // are not mapped are ignored.
            _EnrollmentNodesRowValues[_dictHeaderFields[columnName]].Value = value;
        }
        
        protected override void WriteInTableCell(string columnName, string value)
        {
            if (!_dictTableFields.ContainsKey(columnName))
            {
                return;
            }
            // Writes into the benefit buffer by index, so WriteBenefitHeader must already have
            // allocated it.
            _BenefitNodesRowValues[ _dictTableFields[columnName]].Value = value;
        }

        /// <summary>
        /// Does nothing; ODS output goes only through the list overload.
        /// </summary>
        public override void WriteLine(DynamicArray memberItem, int row, string transactionType)
        {

        }

        protected override void WriteInReportingCategooryCell(string columnName, string value)
        {
            if (!_dictReportingCategoryFields.ContainsKey(columnName))
            {
                return;
            }
            // Writes into the reporting-category buffer by index, which
            // WriteReportigCategoryHeader allocates.
            _ReportingCategoryNodesRowValues[_dictReportingCategoryFields[columnName]].Value = value;
        }
    }
    /// <summary>
    /// Describes one spreadsheet column: field name, heading alias, width, and the number of cells,
    /// which defaults to 1.
    /// </summary>
    public struct Field
    {
        public string Name;

        public string Alias;

        public float Width;

        public int Cells;

        public Field(string name, string alias, float width, int cells = 1)
        {
            this.Name = name;
            this.Alias = alias;
            this.Width = width;
            this.Cells = cells;
        }
    }

}
