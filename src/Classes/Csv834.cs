/*
 * Writes 834 enrollment data as a comma-separated text file in three sections: enrollment, benefit
 * and reporting category. The whole text is built in a StringBuilder before anything reaches disk.
 * WriteLine with a list builds every section. Each line is made by emptying a list of key/value
 * cells, handing the record to an inherited row writer, and appending the cell values in list
 * order; the WriteIn...Cell overrides are the only code here that puts values into those cells.
 * Save writes the text in one call and then Close drops the builder, so WriteLine must come before
 * Save, and a WriteLine after Close throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DynamicArrayNamespace;
using HIPAABase.Messages;

namespace HIPAAEnrollmentMaster.Classes
{
    public class Csv834:Spreadsheet834
    {
        /// <summary>
        /// The record currently being written; each row step sets it just before calling an
        /// inherited row writer.
        /// </summary>
        private DynamicArray _items;
        /// <summary>
        /// Holds the whole file's text. It is null after Close or Save, so a later append throws
        /// NullReferenceException.
        /// </summary>
        private System.Text.StringBuilder sb;
        //** Creating Vars of Counsist string Key and Value from EnrollmentMaster, Benifit and Reporting Category
        public List<CsvMappingClass> lstEnrollmentMaster;
        /// <summary>
        /// Benefit cells, one per column in heading order, emptied and filled the same way as the
        /// enrollment cells.
        /// </summary>
        public List<CsvMappingClass> lstBenefits;
        /// <summary>
        /// Reporting-category cells, one per column in heading order.
        /// </summary>
        public List<CsvMappingClass> lstReportingCategory;
        /// <summary>
        /// Starts with an empty builder and empty cell lists; columns are added only by WriteLine.
        /// </summary>
        public Csv834()
        {
            sb = new System.Text.StringBuilder();
            lstEnrollmentMaster = new List<CsvMappingClass>();
            lstBenefits = new List<CsvMappingClass>();
            lstReportingCategory = new List<CsvMappingClass>();
        }

        /// <summary>
        /// Drops the text, so a Save after a failed WriteLine writes no file.
        /// </summary>
        public override void Close()
        {
            sb = null;
        }


        /// <summary>
        /// Asks first, and only on Yes calls Process.Start, which opens the file with whatever
        /// program the system links to its extension.
        /// </summary>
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
        /// Returns false when anything throws, including a null builder after an earlier Save or
        /// Close. The finally block always drops the text through Close, so the text from one
        /// WriteLine can be saved at most once.
        /// </summary>
        public override bool Save(string shortFileName, string excelFileName)
        {
            try
            {
                // Two blank lines close the file after the last section.
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                File.WriteAllText(excelFileName,sb.ToString());
            }
            catch (Exception)
            {

                return false;
            }
            finally
            {
                Close();
            }
            return true;
        }

        /// <summary>
        /// Each DynamicArray in the list is one record. It gives one enrollment line, plus one
        /// benefit line and one reporting line for each occurrence of fields 195 and 186.
        /// </summary>
        public override void WriteLine(List<DynamicArray> lstitem)
        {
            EnrollmentHeader(lstitem);
            
        }

        /// <summary>
        /// Gives an empty map, since a CSV file has no column widths.
        /// </summary>
        protected static Dictionary<string, float> ColumnWidth(float koef = 1.00f)
        {
            return new Dictionary<string, float>();
        }
        /// <summary>
        /// Writes all three sections in order: enrollment, benefit, then reporting category. Each
        /// section has a title line, a heading line built from its configured field list, and then
        /// rows. A field list that is not configured gives a section with only the Id column.
        /// </summary>
        private void EnrollmentHeader(List<DynamicArray> lstitem)
        {
            // RowNumer restarts at zero for each section and counts the lines written in it; in
            // this section it counts records.
            RowNumer = 0;
            // A missing field list becomes an empty one, so its loop below runs zero times and the
            // section has only Id.
            EnrollmentNodesFields = EnrollmentNodesFields ?? new DynamicArray();
            BenifitNodesFields = BenifitNodesFields ?? new DynamicArray();
            ReportingCategoryNodesField = ReportingCategoryNodesField ?? new DynamicArray();
            sb.Append(Environment.NewLine);
            sb.Append("Enrollment");
            sb.Append(Environment.NewLine);
            var y = 1;
            _dictHeaderFields = new Dictionary<string, int>();
            // Id is always column 0 and the first cell of every line, ahead of the configured
            // fields.
            _dictHeaderFields.Add("Id", 0);
            lstEnrollmentMaster.Add(new CsvMappingClass { key ="Id",Value=string.Empty});
            sb.Append("Id,");
            for (var X1 = 1; X1 <= EnrollmentNodesFields.Count(); X1++)
            {
                // An entry "Group\Field" splits into "Group" and "Field" and adds column Field,
                // while a bare "Group" gives one part and adds nothing. "A\B\C" gives column "B\C"
                // because the split stops at two parts.
                string[] strArrayAll = EnrollmentNodesFields.Value(X1, 1).StringValue.Split(new[] { "\\" }, 2,
                                                                                            StringSplitOptions.
                                                                                                RemoveEmptyEntries);
                if (strArrayAll.Length > 1)
                {
                    // A field name listed twice throws ArgumentException from Dictionary.Add.
                    _dictHeaderFields.Add(strArrayAll[1], y);
                    sb.Append(strArrayAll[1] + ",");
                    lstEnrollmentMaster.Add(new CsvMappingClass {key = strArrayAll[1],Value = string.Empty});
                    y++;
                }
            }
            sb.Append(Environment.NewLine);
            //** Writting Header
            foreach (var memberItem in lstitem)
            {
                RowNumer++;
                _items = memberItem;
                // Fills lstEnrollmentMaster values through WriteInHeaderCell, starting empty.
                lstEnrollmentMaster.ForEach(m => m.Value = string.Empty);
                WriteHeaderRow(_items);
                foreach (var cell in lstEnrollmentMaster)
                {
                    // Commas in a value become spaces because cells are not quoted, and a comma
                    // would shift every later column. Every cell, the last included, ends with a
                    // comma.
                    sb.Append(cell.Value.Replace(",", " ") + ",");
                }
                sb.Append(Environment.NewLine);
            }
            sb.Append(Environment.NewLine);
            sb.Append("Benefit");
            sb.Append(Environment.NewLine);
            var benefitColumn = 1;
            _dictTableFields = new Dictionary<string, int>();
            _dictTableFields.Add("Id", 0);
            sb.Append("Id,");
            lstBenefits.Add(new CsvMappingClass{key ="Id",Value=string.Empty});
            for (var X2 = 1; X2 <= BenifitNodesFields.Count(); X2++)
            {
                string[] parts = BenifitNodesFields.Value(X2, 1).StringValue.Split(new[] { "\\" }, 2,
                                                                                       StringSplitOptions.
                                                                                           RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    _dictTableFields.Add(parts[1], benefitColumn);
                    sb.Append(parts[1] + ",");
                    lstBenefits.Add(new CsvMappingClass {key = parts[1],Value = string.Empty});
                    benefitColumn++;
                }
            }
            sb.Append(Environment.NewLine);
            // From here RowNumer counts benefit lines across all records, not records.
            RowNumer = 0;
            foreach (var memberItem in lstitem)
            {
                // ClaimNo steps once per record, even for a record with no benefit lines.
                ClaimNo++;
                // One line for each occurrence of field 195, each starting empty.
                for (var X3 = 1; X3 <= memberItem.Field(195).count; X3++)
                {
                    RowNumer++;
                    lstBenefits.ForEach(m => m.Value = string.Empty);
                    _items = memberItem;
                    // X3 runs from 1 to the count of field 195 and is passed to WriteTableRow
                    // along with the record.
                    WriteTableRow(_items, X3);
                    foreach (var cell in lstBenefits)
                    {
                        sb.Append(cell.Value.Replace(",", " ") + ",");
                    }
                    sb.Append(Environment.NewLine);
                }
            }
            sb.Append(Environment.NewLine);
            sb.Append("Reporting category");
            sb.Append(Environment.NewLine);
            var categoryColumn = 1;
            _dictReportingCategoryFields = new Dictionary<string, int>();

            sb.Append("Id,");
            _dictReportingCategoryFields.Add("Id", 0);
            lstReportingCategory.Add(new CsvMappingClass {key = "Id",Value = string.Empty});
            for (var X4 = 1; X4 <= ReportingCategoryNodesField.Count(); X4++)
            {
                string[] parts = ReportingCategoryNodesField.Value(X4, 1).StringValue.Split(new[] { "\\" }, 2,
                                                                                                StringSplitOptions.
                                                                                                    RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    _dictReportingCategoryFields.Add(parts[1], categoryColumn);
                    sb.Append(parts[1] + ",");
                    lstReportingCategory.Add(new CsvMappingClass {key = parts[1],Value = string.Empty});
                    categoryColumn++;
                }
            }
            sb.Append(Environment.NewLine);
            // Both counters restart, so reporting lines number from 1.
            RowNumer = 0;
            ClaimNo = 0;
            foreach (var memberItem in lstitem)
            {
                ClaimNo++;
                // As with benefits, one line for each occurrence of field 186, each starting empty.
                for (var X4 = 1; X4 <= memberItem.Field(186).count; X4++)
                {
                    RowNumer++;
                    lstReportingCategory.ForEach(m => m.Value = string.Empty);
                    _items = memberItem;
                    WriteReportingCategoriesRow(_items, X4);
                    foreach (var eobj in lstReportingCategory)
                    {
                        sb.Append(eobj.Value.Replace(",", " ") + ",");
                    }
                    sb.Append(Environment.NewLine);
                }
            }
            sb.Append(Environment.NewLine);
        }

        /// <summary>
        /// Does nothing; CSV output is written only through the list overload.
        /// </summary>
        public override void WriteLine(DynamicArray memberItem, int row , string transactionType)
        {
        }

        protected override void WriteInHeaderCell(string columnName, string value)
        {
            // Only the keys of the map are used here, not its column numbers, because the order of
            // the cell list already fixes the column.
            WriteInEnrollmentCell(_dictHeaderFields, columnName, value);            
        }

        protected override void WriteInTableCell(string columnName, string value)
        {
            WriteInBenefitCell(_dictTableFields, columnName, value);
        }

        protected override void WriteInReportingCategooryCell(string columnName, string value)
        {
            WriteInReportingCategoryCell(_dictReportingCategoryFields, columnName, value);
        }

        /// <summary>
        /// Sets the cell whose key equals columnName and ignores names that are not configured
        /// columns. A second write to the same column in one row replaces the first.
        /// </summary>
        private void WriteInEnrollmentCell(Dictionary<string,int> dictFields,string columnName, string value)
        {
            if (!dictFields.ContainsKey(columnName))
            {
                return;
            }
            var cell = lstEnrollmentMaster.FirstOrDefault(m => m.key == columnName);
            if (cell != null)
            {
                cell.Value = value;
            }
        }
        /// <summary>
        /// Same lookup as for enrollment, against the benefit map and cells.
        /// </summary>
        private void WriteInBenefitCell(Dictionary<string, int> dictFields, string columnName, string value)
        {
            if (!dictFields.ContainsKey(columnName))
            {
                return;
            }
            var cell = lstBenefits.FirstOrDefault(m => m.key == columnName);
            if (cell != null)
            {
                cell.Value = value;
            }
        }
        /// <summary>
        /// Same lookup as for enrollment, against the reporting-category map and cells.
        /// </summary>
        private void WriteInReportingCategoryCell(Dictionary<string, int> dictFields, string columnName, string value)
        {
            if (!dictFields.ContainsKey(columnName))
            {
                return;
            }
            var cell = lstReportingCategory.FirstOrDefault(m => m.key == columnName);
            if (cell != null)
            {
                cell.Value = value;
            }
        }
    }

    /// <summary>
    /// One CSV column: key is its heading and field name, and Value is the text of the current
    /// line's cell.
    /// </summary>
    public class CsvMappingClass
    {
        public string key { get; set; }
        public string Value { get; set; }
    }
}
