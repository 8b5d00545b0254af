/*
 * Loads enrollment data from a CSV file or an Excel workbook and inserts it into three database
 * tables: enrollment headers, their benefits and their reporting categories. The public ImportData
 * reads the file into a DataSet whose three DataTables carry the database table names and drops
 * all-blank rows. It then checks the file headings against the Registry834 setup field lists and
 * against the database schema, can validate each cell, and inserts each header followed by its
 * child rows, linked through the file's EnrollmentID. Outcomes go per row into the Import_Status
 * and Import_ErrorMessage columns, which feed the success and failure counters. One Database834
 * connection, opened through OpenConnection, is shared by the schema checks and the inserts.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using HIPAAEnrollmentMaster.Classes;
using HIPAABase.Messages;
using System.Linq;
using OfficeOpenXml;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using DynamicArrayNamespace;
using HIPAAUtilities.ImportData;
using HIPAAEnrollmentMaster.DataImport;
using System.Data.Common;

namespace HIPAAEnrollmentMaster.Classes
{
    /// <summary>
    /// Each instance reads its three setup field lists once, when it is built, and reuses them for
    /// every ImportData call. The two counters and the remembered connection code are instance
    /// state that changes during a run, so two runs at the same time on one instance would
    /// overwrite each other's values.
    /// </summary>
    public class Import834
    {
        #region Fields

        /// <summary>
        /// Database wrapper shared by the database steps. Its provider builds the commands and
        /// adapters, and its CurrentConnection, opened by OpenConnection, carries the schema reads,
        /// inserts and deletes.
        /// </summary>
        protected readonly Database834 _db;
        private readonly Registry834 _reg;
        /// <summary>
        /// Code ("P" or "T") that OpenConnection last tried to open. A later call with the same
        /// code reuses the connection if it is still open, while a different code closes it first.
        /// </summary>
        private string ConnectionType;

        /// <summary>
        /// Set at the end of the private ImportData from the number of enrollment rows whose
        /// Import_Status is "Success" or "Failed". ClearImportData zeroes both, so a run that stops
        /// before inserting leaves them at 0 rather than at the previous run's numbers.
        /// </summary>
        public int TotalNoOfSuccessClaims;
        public int TotalNoOfFailClaims;

        /// <summary>
        /// Setup entries for the three tables, read from Registry834 in the constructor. The first
        /// value of each entry is a path, and the part after the first backslash names a column
        /// expected in the file. Setup changes made after construction are not seen by this
        /// instance.
        /// </summary>
        private DynamicArray _enrollmentNodes;
        private DynamicArray __enrollmentbenefitNodes;
        private DynamicArray _reportingCategories;

        /// <summary>
        /// Separator between the two parts of a setup path; the splits in ImportData keep at most
        /// two parts.
        /// </summary>
        const string PathSeparator = @"\";

        /// <summary>
        /// Key that ties file rows together: benefit and reporting-category rows belong to the
        /// header row with the same EnrollmentID text. It is skipped by the database column check
        /// and left out of the header insert, and in child inserts it is replaced by the database
        /// ID of the new header.
        /// </summary>
        private const string ENROLLMENT_ID_COLUMN = "EnrollmentID";
        /// <summary>
        /// Names of the two working columns added to each DataTable to carry a row's outcome; they
        /// are never inserted. The filter strings in the private ImportData and
        /// InsertIntoClaimDetail spell "Import_Status" literally, so renaming it means changing
        /// those strings too.
        /// </summary>
        private const string ERROR_MESSAGE = "Import_ErrorMessage";
        private const string STATUS_COLUMN = "Import_Status";
        private const string ENROLLMENT_TABLE_NAME = "EDI_Enrollment";
        private const string ENROLLMENT_BENEFIT_TABLE_NAME = "EDI_Benefits";
        private const string REPORTING_CATEGORIES_TABLE_NAME = "EDI_ReportingCategories";
        /// <summary>
        /// Markers in column A of the CSV and single-sheet layouts that route a data row to its
        /// table. Those two readers also drop any cell whose text equals one of the markers.
        /// </summary>
        private const string ENROLLMENT_PREFIX = "#Header#";
        private const string ENROLLMENT_BENEFIT_PREFIX = "#Detail#";
        private const string REPORTING_CATEGORIES_PREFIX = "#ReportingCategory#";
        /// <summary>
        /// Registry value holding the default cell values applied in the private ImportData, looked
        /// up by database column name.
        /// </summary>
        private const string DEFAULT_KEY_VALUE = "DefaultkeyValue";
        /// <summary>
        /// Registry keys of the setup field lists loaded into the three DynamicArray fields.
        /// </summary>
        private const string ENROLLMENT_FIELDS_IMPORT = "EnrollmentFieldsImport";
        private const string ENROLLMENT_BENEFIT_FIELDS_IMPORT = "EnrollmentDetailFieldsImport";
        private const string ENROLLMENT_REPORTING_CATEGOREIS_FIELDS_IMPORT = "EnrollmentReportingCategoryFieldsImport";

        /// <summary>
        /// Values of Import_Status. The Select filters match the literals 'Success' and 'Failed',
        /// so these constants must stay in step with those strings.
        /// </summary>
        private const string ROW_PROCESS_SUCCESS = "Success";
        private const string ROW_PROCESS_FAILED = "Failed";
        private List<string> lstNewClaimId = new List<string>();
        #endregion

        #region Constructor
        /// <summary>
        /// Resets the counters and loads the three setup lists once; the lists stay fixed for the
        /// life of the instance.
        /// </summary>
        public Import834()
        {
            ClearImportData();
            _db = new Database834();
            _reg = Registry834.GetRegistryWrapper();
            _enrollmentNodes = _reg.GetFieldInArray(ENROLLMENT_FIELDS_IMPORT);
            __enrollmentbenefitNodes = _reg.GetFieldInArray(ENROLLMENT_BENEFIT_FIELDS_IMPORT);
            _reportingCategories = _reg.GetFieldInArray(ENROLLMENT_REPORTING_CATEGOREIS_FIELDS_IMPORT);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs a whole import and returns true only when errormessage ends up empty. Every early
        /// exit, and any caught exception, sets a message and returns false. Rows that fail to
        /// insert do not set it; they are reported through Import_Status, the counters and the log.
        /// IsSingleSheet picks the one-sheet layout for workbooks, IsValidateDataBeforeSave turns
        /// on per-cell checks, IsFromWindow shows the result dialogs, and isLiveConnection picks
        /// connection code "P" over "T".
        /// </summary>
        public bool ImportData(string filePath, bool IsSingleSheet, bool IsValidateDataBeforeSave, bool IsFromWindow, bool isLiveConnection, out string errormessage)
        {
            //Start logfile
            Log834.GetLog().LogEvent("----------------------------------------------------------------------------");
            Log834.GetLog().LogEvent("                          Import Process Start                              ");
            Log834.GetLog().LogEvent("----------------------------------------------------------------------------");

            Log834.GetLog().LogEvent("File '" + Path.GetFileName(filePath) + "' processing started at " + DateTime.Now);
            Log834.GetLog().LogEvent("\t IsSingleSheet:" + IsSingleSheet);
            Log834.GetLog().LogEvent("\t IsValidateDataBeforeSave:" + IsValidateDataBeforeSave);
            Log834.GetLog().LogEvent("\t IsFromWindow:" + IsFromWindow);
            Log834.GetLog().LogEvent("\t IsLiveConnection:" + isLiveConnection);

            // Counters are reset before any check, so an early return reports zero instead of the
            // previous run's totals.
            ClearImportData();

            // The wait cursor stays on for the whole run. The finally block restores the default
            // cursor on every exit, including the early returns inside the try.
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    errormessage = "Please select file to import";
                    Log834.GetLog().LogEvent("\t Please select file to import");
                    return false;
                }
                // Only the enrollment setup is required here. An empty benefit or category list is
                // accepted, but it then only matches a file table with no columns.
                if (_enrollmentNodes == null || _enrollmentNodes.Count() == 0)
                {
                    errormessage = "Please verify excel import setup to import";
                    Log834.GetLog().LogEvent("\t Please verify excel import setup to import");
                    return false;
                }

                // All Column names for enrollment table which is used to import
                List<string> enrollmentFields = new List<string>();
                // Each setup list is read from index 1 to Count inclusive, with the path in value
                // 1 of each entry.
                for (int i = 1; i <= _enrollmentNodes.Count(); i++)
                {
                    // Splits at the first backslash into at most two parts and drops empty parts.
                    // For example, "Group\FieldA" gives "Group" and "FieldA", and "A\B\C" gives
                    // "A" and "B\C"; only the second part names the file column.
                    string[] strArr = _enrollmentNodes.Value(i, 1).StringValue.Split(new string[] { PathSeparator }, 2, StringSplitOptions.RemoveEmptyEntries);

                    // A one-part entry is kept only when it is exactly EnrollmentID, so the key
                    // column can be listed in setup without a path and still be expected in the
                    // file. Any other one-part entry is ignored.
                    if (strArr.Length == 1)
                    {
                        if (strArr[0] == ENROLLMENT_ID_COLUMN)
                        {
                            enrollmentFields.Add(strArr[0]);
                        }
                    }
                    else if (strArr.Length > 1)
                    {
                        enrollmentFields.Add(strArr[1]);
                    }
                }

                // All Column names for enrollment benefit table which is used to import
                List<string> enrollmentBenefitFields = new List<string>();
                // Benefit and category entries need both parts, and a bare EnrollmentID entry is
                // dropped. For these tables the key must therefore be listed with a path to pass
                // the heading check.
                for (int i = 1; i <= __enrollmentbenefitNodes.Count(); i++)
                {
                    string[] strArr = __enrollmentbenefitNodes.Value(i, 1).StringValue.Split(new string[] { PathSeparator }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (strArr.Length > 1)
                    {
                        enrollmentBenefitFields.Add(strArr[1]);
                    }
                }

                // All Column names for reportingCategory table which is used to import
                List<string> reportingCategoryFields = new List<string>();
                for (int i = 1; i <= _reportingCategories.Count(); i++)
                {
                    string[] strArr = _reportingCategories.Value(i, 1).StringValue.Split(new string[] { PathSeparator }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (strArr.Length > 1)
                    {
                        reportingCategoryFields.Add(strArr[1]);
                    }
                }
                DataSet dataSet = null;
                // The extension test ignores case, so ".CSV" also goes to the CSV reader. Any
                // other extension is read as a workbook, either in the single-sheet layout or one
                // sheet per table.
                if (Path.GetExtension(filePath).ToLower() == ".csv")
                {
                    dataSet = this.ReadCSVFile(filePath);
                }
                else
                {
                    dataSet = IsSingleSheet ? this.ReadExcelSingleSheetFile(filePath) : this.ReadExcelFile(filePath);
                }

                // Tables[0] is the enrollment table, because every reader adds it first. A null
                // DataSet here comes from a reader that met an unknown row marker or, for the
                // multi-sheet reader, from any read error.
                if (dataSet == null || dataSet.Tables[0].Rows.Count == 0)
                {
                    Log834.GetLog().LogEvent("\t Fail to read data");
                    errormessage = "No record found to import or having invalid data, Please check data.";
                    return false;
                }
                DataTable dtEnrollment = dataSet.Tables[ENROLLMENT_TABLE_NAME];
                DataTable dtEnrollmentBenefit = dataSet.Tables[ENROLLMENT_BENEFIT_TABLE_NAME];
                DataTable dtReportingCategory = dataSet.Tables[REPORTING_CATEGORIES_TABLE_NAME];

                if (dtEnrollment.Rows.Count > 0)
                {
                    // Keeps rows with at least one cell that is neither DBNull nor blank text;
                    // every column here is a string column, so rows that are empty or only spaces
                    // are dropped. If all rows are blank, CopyToDataTable throws on the empty
                    // sequence, and the outer catch returns false with that exception's message.
                    DataTable modifiedDT = dtEnrollment.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull || string.IsNullOrWhiteSpace(field as string))).CopyToDataTable();
                    modifiedDT.TableName = ENROLLMENT_TABLE_NAME;
                    // The copy is a new DataTable, so dtEnrollment above still points to the old
                    // one, and later code looks the tables up by name. Removing a table and adding
                    // one moves it to the end. When all three tables are replaced in turn, they
                    // end up in their first order again.
                    dataSet.Tables.Remove(ENROLLMENT_TABLE_NAME);
                    dataSet.Tables.Add(modifiedDT);
                }
                if (dtEnrollmentBenefit.Rows.Count > 0)
                {
                    DataTable modifiedDT = dtEnrollmentBenefit.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull || string.IsNullOrWhiteSpace(field as string))).CopyToDataTable();
                    modifiedDT.TableName = ENROLLMENT_BENEFIT_TABLE_NAME;
                    dataSet.Tables.Remove(ENROLLMENT_BENEFIT_TABLE_NAME);
                    dataSet.Tables.Add(modifiedDT);
                }
                if (dtReportingCategory.Rows.Count > 0)
                {
                    DataTable modifiedDT = dtReportingCategory.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull || string.IsNullOrWhiteSpace(field as string))).CopyToDataTable();
                    modifiedDT.TableName = REPORTING_CATEGORIES_TABLE_NAME;
                    dataSet.Tables.Remove(REPORTING_CATEGORIES_TABLE_NAME);
                    dataSet.Tables.Add(modifiedDT);
                }
                if (dataSet == null)
                {
                    Log834.GetLog().LogEvent("\t Fail to read data");
                    errormessage = "You have selected invalid data file, Please check and try again.";
                    return false;
                }
                if (dataSet.Tables[ENROLLMENT_TABLE_NAME].Rows.Count == 0)
                {
                    Log834.GetLog().LogEvent("\t No record found to import or having invalid data, Please check data");
                    errormessage = "No record found to import or having invalid data, Please check data.";
                    return false;
                }

                //Validate fields of Excel and DB
                if (!ValidateExcelFields(dataSet, enrollmentFields, enrollmentBenefitFields, reportingCategoryFields))
                {
                    // The details of a heading mismatch are written to the log by
                    // ValidateExcelFields; only a short message is returned.
                    Log834.GetLog().LogEvent("\t Selected file has invalid fields.");
                    errormessage = "Selected file has invalid fields.";
                    return false;
                }

                //Validate Excel column exist in database table or not
                List<string> lstErrorMessage = new List<string>();
                // All three tables are checked against the database before deciding, with their
                // messages gathered in one list, so the log names every missing column at once.
                // Each call can open the connection, and a failed connection adds one message per
                // call.
                ValidateExcelColumnExistsInDB(dataSet.Tables[ENROLLMENT_TABLE_NAME], ENROLLMENT_TABLE_NAME, isLiveConnection, ref lstErrorMessage);
                ValidateExcelColumnExistsInDB(dataSet.Tables[ENROLLMENT_BENEFIT_TABLE_NAME], ENROLLMENT_BENEFIT_TABLE_NAME, isLiveConnection, ref lstErrorMessage);
                ValidateExcelColumnExistsInDB(dataSet.Tables[REPORTING_CATEGORIES_TABLE_NAME], REPORTING_CATEGORIES_TABLE_NAME, isLiveConnection, ref lstErrorMessage);
                if (lstErrorMessage.Count > 0)
                {
                    Log834.GetLog().LogEvent("\t ***************************************************************************************");
                    Log834.GetLog().LogEvent("\t \t BELOW COLUMN NOT EXISTS IN DATABASE TABLE");
                    Log834.GetLog().LogEvent("\t ***************************************************************************************");
                    foreach (string strMessage in lstErrorMessage)
                    {
                        Log834.GetLog().LogEvent("\t " + strMessage);
                    }
                    Log834.GetLog().LogEvent("\t ****************************************  END  ****************************************");
                    errormessage = "Some column not exists in databae.";
                    return false;
                }

                // CheckErrorExists runs later only on this path, and it reads Import_ErrorMessage
                // from every row of all three tables. So the working columns are added to each
                // table here, before validation fills them.
                if (IsValidateDataBeforeSave)
                {
                    //Validate data in spreadsheet
                    List<string> excludeFields = new List<string>();
                    // excludeFields stays empty, so every file column that the database table also
                    // has is validated.
                    DataTable dtEnrollmentData = dataSet.Tables[ENROLLMENT_TABLE_NAME];
                    if (!dtEnrollmentData.Columns.Contains(ERROR_MESSAGE))
                    {
                        dtEnrollmentData.Columns.Add(ERROR_MESSAGE);
                    }
                    if (!dtEnrollmentData.Columns.Contains(STATUS_COLUMN))
                    {
                        dtEnrollmentData.Columns.Add(STATUS_COLUMN);
                    }
                    DataTable dtEnrollmentBenefitData = dataSet.Tables[ENROLLMENT_BENEFIT_TABLE_NAME];
                    if (!dtEnrollmentBenefitData.Columns.Contains(ERROR_MESSAGE))
                    {
                        dtEnrollmentBenefitData.Columns.Add(ERROR_MESSAGE);
                    }
                    if (!dtEnrollmentBenefitData.Columns.Contains(STATUS_COLUMN))
                    {
                        dtEnrollmentBenefitData.Columns.Add(STATUS_COLUMN);
                    }
                    DataTable dtReportingCategoryData = dataSet.Tables[REPORTING_CATEGORIES_TABLE_NAME];
                    if (!dtReportingCategoryData.Columns.Contains(ERROR_MESSAGE))
                    {
                        dtReportingCategoryData.Columns.Add(ERROR_MESSAGE);
                    }
                    if (!dtReportingCategoryData.Columns.Contains(STATUS_COLUMN))
                    {
                        dtReportingCategoryData.Columns.Add(STATUS_COLUMN);
                    }
                    // These are the same table instances. Removing and re-adding them in this
                    // order puts them back as Enrollment, Benefits, ReportingCategories and
                    // changes nothing else.
                    dataSet.Tables.Remove(ENROLLMENT_TABLE_NAME);
                    dataSet.Tables.Add(dtEnrollmentData);
                    dataSet.Tables.Remove(ENROLLMENT_BENEFIT_TABLE_NAME);
                    dataSet.Tables.Add(dtEnrollmentBenefitData);
                    dataSet.Tables.Remove(REPORTING_CATEGORIES_TABLE_NAME);
                    dataSet.Tables.Add(dtReportingCategoryData);
                    // Marks rows with problems as Failed, with a message, and rewrites blank cells
                    // and dates in place. Rows without problems are left unmarked until the insert
                    // step.
                    ValidateDataBeforeSave(dataSet.Tables[ENROLLMENT_TABLE_NAME], ENROLLMENT_TABLE_NAME, ERROR_MESSAGE, STATUS_COLUMN, excludeFields, isLiveConnection);
                    ValidateDataBeforeSave(dataSet.Tables[ENROLLMENT_BENEFIT_TABLE_NAME], ENROLLMENT_BENEFIT_TABLE_NAME, ERROR_MESSAGE, STATUS_COLUMN, excludeFields, isLiveConnection);
                    ValidateDataBeforeSave(dataSet.Tables[REPORTING_CATEGORIES_TABLE_NAME], REPORTING_CATEGORIES_TABLE_NAME, ERROR_MESSAGE, STATUS_COLUMN, excludeFields, isLiveConnection);
                }

                //Start Import
                Log834.GetLog().LogEvent("\t Start Import Data");
                // The private overload inserts the rows and assigns errormessage: "No connection
                // with database" if it cannot connect, otherwise an empty string, even when some
                // rows failed.
                ImportData(dataSet, IsValidateDataBeforeSave, filePath, ref this.lstNewClaimId, isLiveConnection, out errormessage);
                Log834.GetLog().LogEvent("\t End Import Data");

                // The completion message and the status dialog appear only for window runs that
                // reached the insert step with a connection. The dialog receives the DataSet with
                // its per-row status columns.
                if (string.IsNullOrEmpty(errormessage))
                {
                    if (IsFromWindow)
                    {
                        HIPAAMessageBox.ShowInformation("Data import process has completed", "Process Status");
                        var frmExcelImportStatus = new Frm834ExcelImportStatus(dataSet);
                        frmExcelImportStatus.ShowDialog();

                        frmExcelImportStatus.FormClosed += (s1, e1) =>
                        {
                        };
                        // A form shown with ShowDialog is not disposed when it closes, so it is
                        // disposed here once the dialog returns.
                        frmExcelImportStatus.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading, validating or inserting ends here. The CSV and
                // single-sheet readers do not catch their own errors, so a file they cannot parse
                // surfaces as the exception's message.
                Log834.GetLog().LogEvent("\t ERROR OCCUR");
                Log834.GetLog().LogEvent("\t ERROR: " + ex.Message);
                errormessage = ex.Message;
                return false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                //End logfile
                Log834.GetLog().LogEvent("processing end at " + DateTime.Now);
            }
            // errormessage is empty only when the private ImportData completed with a connection,
            // so this is the success result.
            if (errormessage == null || errormessage == string.Empty)
                return true;
            else
                return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Zeroes both counters; it is called by the constructor and at the start of every public
        /// run.
        /// </summary>
        private void ClearImportData()
        {
            TotalNoOfSuccessClaims = 0;
            TotalNoOfFailClaims = 0;
        }
        /// <summary>
        /// Reads the CSV layout. Row 1 holds the enrollment headings, row 2 the benefit headings
        /// and row 3 the reporting-category headings, each preceded by a marker in column A. From
        /// row 4 on, the marker in column A picks the table, and columns B onward fill that table's
        /// columns by position. Rows with an empty column A are skipped, and an unknown marker
        /// makes the whole read return null.
        /// </summary>
        private DataSet ReadCSVFile(string filePath)
        {
            DataSet dsData = new DataSet();
            dsData.Tables.Add(ENROLLMENT_TABLE_NAME);
            dsData.Tables.Add(ENROLLMENT_BENEFIT_TABLE_NAME);
            dsData.Tables.Add(REPORTING_CATEGORIES_TABLE_NAME);
            // The tables were just added in this order, so indexes 0, 1 and 2 are enrollment,
            // benefit and reporting category.
            DataTable dtEnrollment = dsData.Tables[0];
            DataTable dtEnrollmentBenefit = dsData.Tables[1];
            DataTable dtReportingCategory = dsData.Tables[2];

            // EPPlus parses the CSV with a comma delimiter, a double-quote text qualifier, UTF-8,
            // and a culture copied from the current thread with a day-month-year short date
            // pattern. Cells it loads as dates are handled below.
            var format = new ExcelTextFormat();
            format.Delimiter = ',';
            // Building the culture from its name gives a writable copy, so the pattern changes
            // below leave the thread's own culture untouched.
            format.Culture = new CultureInfo(Thread.CurrentThread.CurrentCulture.ToString());
            format.Culture.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            format.Culture.NumberFormat.NumberDecimalSeparator = ",";
            format.TextQualifier = '\"';
            format.Encoding = new UTF8Encoding();
            // Lines end as the template writer ends them (Environment.NewLine).
            format.EOL = Environment.NewLine;

            FileInfo existingFile = new FileInfo(filePath);
            // This package is never saved and serves only as a parser: LoadFromText fills its
            // in-memory sheet from the file, starting at A1.
            using (ExcelPackage package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Sheet 1");
                worksheet.Cells["A1"].LoadFromText(existingFile, format);

                // The used range sets the loop bounds, so every row is read up to the last column
                // of the widest row.
                int ColCount = worksheet.Dimension.End.Column;
                int RowCount = worksheet.Dimension.End.Row;
                for (int i = 1; i <= RowCount; i++)    // appending excel data to datatable
                {
                    // Convert.ToString of an empty cell gives "", so rows without a marker fall
                    // through untouched.
                    string strPrefix = Convert.ToString(worksheet.Cells[i, 1].Value).Trim();

                    if (!string.IsNullOrEmpty(strPrefix))
                    {
                        //after third record get new row from datatable to append excel rows again
                        DataRow dr = null;
                        // Rows 1 to 3 are taken as heading rows by position, not by marker. No
                        // DataRow is made for them, and the heading rows must come in the order
                        // enrollment, benefit, reporting category.
                        if (i > 3)
                        {
                            if (strPrefix == ENROLLMENT_PREFIX)
                            {
                                dr = dtEnrollment.NewRow();
                            }
                            else if (strPrefix == ENROLLMENT_BENEFIT_PREFIX)
                            {
                                dr = dtEnrollmentBenefit.NewRow();
                            }
                            else if (strPrefix == REPORTING_CATEGORIES_PREFIX)
                            {
                                dr = dtReportingCategory.NewRow();
                            }

                            // Only the three markers are accepted in data rows. Any other text in
                            // column A ends the read with null, which ImportData reports as no
                            // records or invalid data.
                            if (dr == null)
                            {
                                return null;
                            }
                        }
                        for (int col = 1; col <= ColCount; col++)
                        {
                            string cellValue = string.Empty;

                            // Cells EPPlus loaded as DateTime become a short date string in the
                            // current culture. The text "NULL", or a conversion error, leaves the
                            // cell empty.
                            if (worksheet.Cells[i, col].Value?.GetType().Name == "DateTime")
                            {
                                try
                                {
                                    string strValue = worksheet.Cells[i, col].Value?.ToString().Trim();
                                    if (!string.IsNullOrEmpty(strValue))
                                        if (Convert.ToString(strValue).Trim().ToUpper() != "NULL")
                                            cellValue = Convert.ToDateTime(strValue).ToShortDateString();
                                }
                                catch
                                {

                                }
                            }
                            else
                                cellValue = worksheet.Cells[i, col].Value?.ToString().Trim();

                            // Empty cells are skipped, so the DataRow value stays unset. Because
                            // data cells map to columns by position, headings must run from column
                            // B with no gaps for the two to line up.
                            if (!string.IsNullOrEmpty(cellValue))
                            {
                                // Marker text is dropped in every row; this keeps the column-A
                                // marker of a heading row from becoming a column.
                                if (cellValue != ENROLLMENT_PREFIX && cellValue != ENROLLMENT_BENEFIT_PREFIX && cellValue != REPORTING_CATEGORIES_PREFIX)
                                {
                                    // Adding the same heading twice makes Columns.Add throw, which
                                    // ends the import through the catch in ImportData.
                                    if (i == 1)
                                    {
                                        dtEnrollment.Columns.Add(cellValue);
                                    }
                                    else if (i == 2)
                                    {
                                        dtEnrollmentBenefit.Columns.Add(cellValue);
                                    }
                                    else if (i == 3)
                                    {
                                        dtReportingCategory.Columns.Add(cellValue);
                                    }
                                    else
                                    {
                                        // Column A holds the marker, so sheet column col maps to
                                        // table column col - 2. For example, a value in column C
                                        // (col 3) lands in table column 1, the second heading.
                                        int columnIndex = col - 2;
                                        if (strPrefix == ENROLLMENT_PREFIX)
                                        {
                                            // Cells beyond the last heading of the target table
                                            // are ignored.
                                            if (columnIndex < dtEnrollment.Columns.Count)
                                            {
                                                // The text NULL, in any letter case, is stored as no
                                                // value rather than as a string.
                                                dr[columnIndex] = string.IsNullOrEmpty(cellValue) || Convert.ToString(cellValue).Trim().ToUpper() == "NULL" ? null : cellValue;
                                            }
                                        }
                                        else if (strPrefix == ENROLLMENT_BENEFIT_PREFIX)
                                        {
                                            if (columnIndex < dtEnrollmentBenefit.Columns.Count)
                                            {
                                                dr[columnIndex] = string.IsNullOrEmpty(cellValue) || Convert.ToString(cellValue).Trim().ToUpper() == "NULL" ? null : cellValue;
                                            }
                                        }
                                        else if (strPrefix == REPORTING_CATEGORIES_PREFIX)
                                        {
                                            if (columnIndex < dtReportingCategory.Columns.Count)
                                            {
                                                dr[columnIndex] = string.IsNullOrEmpty(cellValue) || Convert.ToString(cellValue).Trim().ToUpper() == "NULL" ? null : cellValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // dr stays null for heading rows, so only data rows are added, each to the
                        // table its marker names.
                        if (dr != null)
                        {
                            if (strPrefix == ENROLLMENT_PREFIX)
                            {
                                dtEnrollment.Rows.Add(dr);
                            }
                            else if (strPrefix == ENROLLMENT_BENEFIT_PREFIX)
                            {
                                dtEnrollmentBenefit.Rows.Add(dr);
                            }
                            else if (strPrefix == REPORTING_CATEGORIES_PREFIX)
                            {
                                dtReportingCategory.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            return dsData;
        }

        /// <summary>
        /// Reads the same marker-based layout as ReadCSVFile from the worksheet at index 1 of a
        /// workbook: three heading rows, then data rows routed by their column-A marker. It differs
        /// in skipping null cells before looking at them and in keeping the date conversion inside
        /// its own try. Read errors are not caught here.
        /// </summary>
        private DataSet ReadExcelSingleSheetFile(string filePath)
        {
            DataSet dsData = new DataSet();
            dsData.Tables.Add(ENROLLMENT_TABLE_NAME);
            dsData.Tables.Add(ENROLLMENT_BENEFIT_TABLE_NAME);
            dsData.Tables.Add(REPORTING_CATEGORIES_TABLE_NAME);
            DataTable dtEnrollment = dsData.Tables[0];
            DataTable dtEnrollmentBenefit = dsData.Tables[1];
            DataTable dtReportingCategory = dsData.Tables[2];

            // The package reads the file and is disposed when the using block ends, after the
            // DataSet has been filled.
            using (var package = new ExcelPackage(new FileInfo(filePath)))
            {
                var worksheet = package.Workbook.Worksheets[1];
                int ColCount = worksheet.Dimension.End.Column;
                int RowCount = worksheet.Dimension.End.Row;
                for (int i = 1; i <= RowCount; i++)    // appending excel data to datatable
                {
                    string strPrefix = Convert.ToString(worksheet.Cells[i, 1].Value).Trim();

                    if (!string.IsNullOrEmpty(strPrefix))
                    {
                        //after third record get new row from datatable to append excel rows again
                        DataRow dr = null;
                        // As in ReadCSVFile, rows 1 to 3 are heading rows by position, and later
                        // rows need a known marker; an unknown marker returns null for the whole
                        // sheet.
                        if (i > 3)
                        {
                            if (strPrefix == ENROLLMENT_PREFIX)
                            {
                                dr = dtEnrollment.NewRow();
                            }
                            else if (strPrefix == ENROLLMENT_BENEFIT_PREFIX)
                            {
                                dr = dtEnrollmentBenefit.NewRow();
                            }
                            else if (strPrefix == REPORTING_CATEGORIES_PREFIX)
                            {
                                dr = dtReportingCategory.NewRow();
                            }
                            if (dr == null)
                            {
                                return null;
                            }
                        }
                        for (int col = 1; col <= ColCount; col++)
                        {
                            // Null cells are skipped before any conversion, so their DataRow
                            // values stay unset.
                            if (worksheet.Cells[i, col].Value != null)
                            {
                                string cellValue = string.Empty;
                                // Date cells become short date strings in the current culture. A
                                // cell that fails to convert stays empty and is skipped below.
                                if (worksheet.Cells[i, col].Value.GetType().Name == "DateTime")
                                {
                                    string strValue = worksheet.Cells[i, col].Value?.ToString().Trim();
                                    if (!string.IsNullOrEmpty(strValue))
                                        if (Convert.ToString(strValue).Trim().ToUpper() != "NULL")
                                        {
                                            try
                                            {
                                                cellValue = Convert.ToDateTime(strValue).ToShortDateString();
                                            }
                                            catch
                                            {

                                            }
                                        }
                                }
                                else
                                    cellValue = worksheet.Cells[i, col].Value?.ToString().Trim();

                                if (!string.IsNullOrEmpty(cellValue))
                                {
                                    if (cellValue != ENROLLMENT_PREFIX && cellValue != ENROLLMENT_BENEFIT_PREFIX && cellValue != REPORTING_CATEGORIES_PREFIX)
                                    {
                                        if (i == 1)
                                        {
                                            dtEnrollment.Columns.Add(cellValue);
                                        }
                                        else if (i == 2)
                                        {
                                            dtEnrollmentBenefit.Columns.Add(cellValue);
                                        }
                                        else if (i == 3)
                                        {
                                            dtReportingCategory.Columns.Add(cellValue);
                                        }
                                        else
                                        {
                                            // As in the CSV reader, table column col - 2 takes the
                                            // value, because column A holds the marker.
                                            int columnIndex = col - 2;
                                            if (strPrefix == ENROLLMENT_PREFIX)
                                            {
                                                if (columnIndex < dtEnrollment.Columns.Count)
                                                {
                                                    dr[columnIndex] = string.IsNullOrEmpty(cellValue) || Convert.ToString(cellValue).Trim().ToUpper() == "NULL" ? null : cellValue;
                                                }
                                            }
                                            else if (strPrefix == ENROLLMENT_BENEFIT_PREFIX)
                                            {
                                                if (columnIndex < dtEnrollmentBenefit.Columns.Count)
                                                {
                                                    dr[columnIndex] = string.IsNullOrEmpty(cellValue) || Convert.ToString(cellValue).Trim().ToUpper() == "NULL" ? null : cellValue;
                                                }
                                            }
                                            else if (strPrefix == REPORTING_CATEGORIES_PREFIX)
                                            {
                                                if (columnIndex < dtReportingCategory.Columns.Count)
                                                {
                                                    dr[columnIndex] = string.IsNullOrEmpty(cellValue) || Convert.ToString(cellValue).Trim().ToUpper() == "NULL" ? null : cellValue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (dr != null)
                        {
                            if (strPrefix == ENROLLMENT_PREFIX)
                            {
                                dtEnrollment.Rows.Add(dr);
                            }
                            else if (strPrefix == ENROLLMENT_BENEFIT_PREFIX)
                            {
                                dtEnrollmentBenefit.Rows.Add(dr);
                            }
                            else if (strPrefix == REPORTING_CATEGORIES_PREFIX)
                            {
                                dtReportingCategory.Rows.Add(dr);
                            }
                        }
                    }
                }
                // The DataSet always has three tables, even when a heading row was missing. A
                // table without headings simply has no columns and fails the setup check later.
                return dsData;
            }
        }
        /// <summary>
        /// Reads the one-sheet-per-table layout. Worksheet s fills DataSet table s - 1, so the
        /// sheets must come in the order enrollment, benefit, reporting category. Row 1 of each
        /// sheet gives the headings from column A, and every later row, blank or not, becomes a
        /// data row. Any exception, including a fourth sheet with no table to receive it, makes the
        /// method return null.
        /// </summary>
        private DataSet ReadExcelFile(string filepath)
        {
            DataSet dsData = new DataSet();
            dsData.Tables.Add(ENROLLMENT_TABLE_NAME);
            dsData.Tables.Add(ENROLLMENT_BENEFIT_TABLE_NAME);
            dsData.Tables.Add(REPORTING_CATEGORIES_TABLE_NAME);
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filepath)))
                {
                    // A workbook with fewer than three sheets leaves the remaining tables without
                    // columns.
                    int Count = package.Workbook.Worksheets.Count();

                    for (int s = 1; s <= Count; s++)
                    {
                        // The loop treats worksheet indexes as 1-based, matching the s - 1 table
                        // index.
                        DataTable dt = dsData.Tables[s - 1];    // getting exist datatable fromn dataset
                        var worksheet = package.Workbook.Worksheets[s]; //getting excel sheet one by one

                        int ColCount = worksheet.Dimension.End.Column;
                        int RowCount = worksheet.Dimension.End.Row;

                        for (int i = 1; i <= RowCount; i++)    // appending excel data to datatable
                        {
                            if (i == 1)
                            {
                                for (int col = 1; col <= ColCount; col++)
                                {
                                    // A blank heading passes null to Columns.Add, which gives the
                                    // column a default name such as Column1. That name then fails
                                    // the setup heading check.
                                    var _val = worksheet.Cells[i, col].Value?.ToString().Trim();
                                    dt.Columns.Add(_val);
                                }
                            }
                            else
                            {
                                DataRow dr = dt.NewRow();
                                for (int col = 1; col <= ColCount; col++)
                                {
                                    // Null cells are left unset, so blank rows survive here and
                                    // are removed later in ImportData.
                                    if (worksheet.Cells[i, col].Value != null)
                                    {
                                        string cellValue;
                                        // A date cell is written straight into the row as a short
                                        // date string. Both paths then continue to the next cell,
                                        // which is why cellValue needs no value in this branch.
                                        if (worksheet.Cells[i, col].Value.GetType().Name == "DateTime")
                                        {
                                            try
                                            {
                                                string strValue = worksheet.Cells[i, col].Value?.ToString().Trim();
                                                if (!string.IsNullOrEmpty(strValue))
                                                    if (Convert.ToString(strValue).Trim().ToUpper() != "NULL")
                                                        dr[col - 1] = Convert.ToDateTime(strValue).ToShortDateString();

                                                continue;
                                            }
                                            catch
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                            cellValue = worksheet.Cells[i, col].Value?.ToString().Trim();

                                        // Headings start in column A in this layout, so table
                                        // column col - 1 takes the value. NULL text, in any letter
                                        // case, is stored as no value.
                                        dr[col - 1] = string.IsNullOrEmpty(cellValue) || Convert.ToString(cellValue).Trim().ToUpper() == "NULL" ? null : cellValue;
                                    }
                                }
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
                return dsData;
            }
            catch (Exception)
            {
                // Any exception while reading shows up only as a null result, which ImportData
                // turns into its no-records message.
                return null;
            }
        }
        /// <summary>
        /// Compares each table's headings with its setup list in three ways, all ignoring case: the
        /// counts must be equal, every heading must be in the setup list, and every setup field
        /// must be among the headings. All nine results are worked out before anything is logged,
        /// so one run logs every mismatch. For example, with setup EnrollmentID, FieldA and
        /// headings EnrollmentID, fielda, FieldB, the count check fails (3 against 2) and FieldB is
        /// logged as not in setup, while the third check passes.
        /// </summary>
        private bool ValidateExcelFields(DataSet ds, List<string> enrollmentFields, List<string> enrollmentBenefitFields, List<string> reportingCategoryFields)
        {
            bool blnEnrollmentFieldMatch;
            bool blnEnrollmentColumnIdentify;
            bool blnEnrollmentSetupColumnMatch;
            bool blnBenefitFieldMatch;
            bool blnBenefitColumnIdentify;
            bool blnBenefitSetupColumnMatch;
            bool blnReportingCategoryFieldMatch;
            bool blnReportingCategoryColumnIdentify;
            bool blnReportingCategorySetupColumnMatch;

            #region Enrollment Data
            DataTable dtEnrollment = ds.Tables[ENROLLMENT_TABLE_NAME];
            List<string> excelFileColumnsForEnrollment = new List<string>();

            //Get Column list of excel
            foreach (DataColumn dc in dtEnrollment.Columns)
            {
                // The upper-cased copies are compared with an ignore-case comparer, so the
                // upper-casing does not change the outcome.
                excelFileColumnsForEnrollment.Add(Convert.ToString(dc).ToUpper());
            }
            //Column count not same then return false
            blnEnrollmentFieldMatch = true;
            // The count check also catches a field listed twice in setup: both names match, but
            // the counts differ.
            if (dtEnrollment.Columns.Count != enrollmentFields.Count)
            {
                blnEnrollmentFieldMatch = false;
            }

            //Column name not matching then saying excel columns not exists in Setup, NOT AVAILABLE
            blnEnrollmentColumnIdentify = true;
            StringBuilder excelColumnNotExists = new StringBuilder();
            foreach (DataColumn dc in dtEnrollment.Columns)
            {
                // Collects the headings missing from setup as a comma list for the log; the
                // trailing comma is trimmed when it is logged.
                if (!enrollmentFields.Contains(Convert.ToString(dc.ColumnName), StringComparer.OrdinalIgnoreCase))
                {
                    excelColumnNotExists.Append(dc.ColumnName + ",");
                    blnEnrollmentColumnIdentify = false;
                }
            }

            //Check setup field column available in excel else return false
            blnEnrollmentSetupColumnMatch = true;
            StringBuilder setupColNotExists = new StringBuilder();
            foreach (string enrollmentField in enrollmentFields)
            {
                if (!excelFileColumnsForEnrollment.Contains(enrollmentField, StringComparer.OrdinalIgnoreCase))
                {
                    blnEnrollmentSetupColumnMatch = false;
                    setupColNotExists.Append(enrollmentField + ",");
                }
            }
            #endregion

            #region Enrollment Benefit Data
            DataTable dtBenefit = ds.Tables[ENROLLMENT_BENEFIT_TABLE_NAME];
            List<string> excelFileColumnsForBenefit = new List<string>();
            //Get column name from datatable
            foreach (DataColumn dc in dtBenefit.Columns)
            {
                excelFileColumnsForBenefit.Add(Convert.ToString(dc).ToUpper());
            }

            //Column count not same then return false
            blnBenefitFieldMatch = true;
            if (dtBenefit.Columns.Count != enrollmentBenefitFields.Count)
            {
                blnBenefitFieldMatch = false;
            }

            //Column name not matching then saying excel columns not exists in Setup, NOT AVAILABLE
            blnBenefitColumnIdentify = true;
            StringBuilder excelColumnNotExistsForBenefit = new StringBuilder();
            foreach (DataColumn dc in dtBenefit.Columns)
            {
                if (!enrollmentBenefitFields.Contains(Convert.ToString(dc.ColumnName), StringComparer.OrdinalIgnoreCase))
                {
                    excelColumnNotExistsForBenefit.Append(dc.ColumnName + ",");
                    blnBenefitColumnIdentify = false;
                }
            }

            //Check setup field column available in excel else return false
            blnBenefitSetupColumnMatch = true;
            StringBuilder setupColNotExistsForBenefit = new StringBuilder();
            foreach (string benefitField in enrollmentBenefitFields)
            {
                if (!excelFileColumnsForBenefit.Contains(benefitField, StringComparer.OrdinalIgnoreCase))
                {
                    blnBenefitSetupColumnMatch = false;
                    setupColNotExistsForBenefit.Append(benefitField + ",");
                }
            }
            #endregion

            #region Reporting Category Data
            DataTable dtReportingCategory = ds.Tables[REPORTING_CATEGORIES_TABLE_NAME];
            List<string> excelFileColumnsForReportingCategory = new List<string>();
            //Get column name from datatable
            foreach (DataColumn dc in dtReportingCategory.Columns)
            {
                excelFileColumnsForReportingCategory.Add(Convert.ToString(dc).ToUpper());
            }

            //Column count not same then return false
            blnReportingCategoryFieldMatch = true;
            if (dtReportingCategory.Columns.Count != reportingCategoryFields.Count)
            {
                blnReportingCategoryFieldMatch = false;
            }

            //Column name not matching then saying excel columns not exists in Setup, NOT AVAILABLE
            blnReportingCategoryColumnIdentify = true;
            StringBuilder excelColumnNotExistsForReportingCategory = new StringBuilder();
            foreach (DataColumn dc in dtReportingCategory.Columns)
            {
                if (!reportingCategoryFields.Contains(Convert.ToString(dc.ColumnName), StringComparer.OrdinalIgnoreCase))
                {
                    excelColumnNotExistsForReportingCategory.Append(dc.ColumnName + ",");
                    blnReportingCategoryColumnIdentify = false;
                }
            }

            //Check setup field column available in excel else return false
            blnReportingCategorySetupColumnMatch = true;
            StringBuilder setupColNotExistsForReportingCategory = new StringBuilder();
            foreach (string benefitField in reportingCategoryFields)
            {
                if (!excelFileColumnsForReportingCategory.Contains(benefitField, StringComparer.OrdinalIgnoreCase))
                {
                    blnReportingCategorySetupColumnMatch = false;
                    setupColNotExistsForReportingCategory.Append(benefitField + ",");
                }
            }
            #endregion

            // The banner and its closing line are written only when at least one check failed,
            // around the detail lines below.
            if (!blnEnrollmentFieldMatch || !blnEnrollmentColumnIdentify || !blnEnrollmentSetupColumnMatch || !blnBenefitFieldMatch || !blnBenefitColumnIdentify || !blnBenefitSetupColumnMatch || !blnReportingCategoryFieldMatch || !blnReportingCategoryColumnIdentify || !blnReportingCategorySetupColumnMatch)
            {
                Log834.GetLog().LogEvent("\t ***************************************************************************************");
                Log834.GetLog().LogEvent("\t \t SPREAD SHEET AND SETUP COLUMN NOT MATCH:");
                Log834.GetLog().LogEvent("\t ***************************************************************************************");
            }

            #region Log All Result
            if (!blnEnrollmentFieldMatch)
            {
                Log834.GetLog().LogEvent("\t Spread sheet column and Spread sheet setup enrollment column count does not match.");
            }
            if (!blnEnrollmentColumnIdentify)
            {
                Log834.GetLog().LogEvent("\t Enrollment Column not exists in SetUp:" + excelColumnNotExists.ToString().TrimEnd(new char[] { ',' }));
            }
            if (!blnEnrollmentSetupColumnMatch)
            {
                Log834.GetLog().LogEvent("\t Enrollment Column not exists in Spread sheet:" + setupColNotExists.ToString().TrimEnd(new char[] { ',' }));
            }
            if (!blnBenefitFieldMatch)
            {
                Log834.GetLog().LogEvent("\t Spread sheet column and Spread sheet setup Enrollment Benefit column count does not match.");
            }
            if (!blnBenefitColumnIdentify)
            {
                Log834.GetLog().LogEvent("\t Enrollment Benefit Column not exists in SetUp:" + excelColumnNotExistsForBenefit.ToString().TrimEnd(new char[] { ',' }));
            }
            if (!blnBenefitSetupColumnMatch)
            {
                Log834.GetLog().LogEvent("\t Enrollment Benefit Column not exists in Spread sheet:" + setupColNotExistsForBenefit.ToString().TrimEnd(new char[] { ',' }));
            }
            if (!blnReportingCategoryFieldMatch)
            {
                Log834.GetLog().LogEvent("\t Spread sheet column and Spread sheet setup Reporting Category column count does not match.");
            }
            if (!blnReportingCategoryColumnIdentify)
            {
                Log834.GetLog().LogEvent("\t Reporting Category Column not exists in SetUp:" + excelColumnNotExistsForReportingCategory.ToString().TrimEnd(new char[] { ',' }));
            }
            if (!blnReportingCategorySetupColumnMatch)
            {
                Log834.GetLog().LogEvent("\t Reporting Category Column not exists in Spread sheet:" + setupColNotExistsForReportingCategory.ToString().TrimEnd(new char[] { ',' }));
            }

            if (!blnEnrollmentFieldMatch || !blnEnrollmentColumnIdentify || !blnEnrollmentSetupColumnMatch || !blnBenefitFieldMatch || !blnBenefitColumnIdentify || !blnBenefitSetupColumnMatch || !blnReportingCategoryFieldMatch || !blnReportingCategoryColumnIdentify || !blnReportingCategorySetupColumnMatch)
            {
                Log834.GetLog().LogEvent("\t ****************************************  END  ****************************************");
            }
            #endregion

            // Returns true only when all nine checks passed.
            if (blnEnrollmentFieldMatch && blnEnrollmentColumnIdentify && blnEnrollmentSetupColumnMatch && blnBenefitFieldMatch && blnBenefitColumnIdentify && blnBenefitSetupColumnMatch && blnReportingCategoryFieldMatch && blnReportingCategoryColumnIdentify && blnReportingCategorySetupColumnMatch)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks that every heading of a file table, except Import_ErrorMessage, Import_Status and
        /// EnrollmentID, is a column of the database table. It adds one message per table listing
        /// the missing names. The table schema is read with a TOP 1 query through FillSchema. A
        /// table with no columns is skipped without touching the database, and any exception is
        /// added as a message rather than thrown.
        /// </summary>
        public void ValidateExcelColumnExistsInDB(DataTable dt, string tableName, bool isLiveConnection, ref List<string> lstErrorMessage)
        {
            try
            {
                List<string> listExcelColumn = new List<string>();
                if (dt.Columns.Count > 0)
                {
                    if (!OpenConnection(isLiveConnection ? "P" : "T"))
                    {
                        lstErrorMessage.Add("No connection with database");
                        return;
                    }

                    DbCommand sqlCmdFORSchema = _db.provider.CreateCommand();
                    // The table name is concatenated into the SQL text; ImportData passes only the
                    // three table-name constants.
                    sqlCmdFORSchema.CommandText = "SELECT TOP 1 * FROM " + tableName;
                    sqlCmdFORSchema.Connection = _db.CurrentConnection;

                    DbDataAdapter sqlDateAdapnewForSchem = _db.provider.CreateDataAdapter();
                    sqlDateAdapnewForSchem.SelectCommand = sqlCmdFORSchema;

                    DataTable schemaTable = new DataTable(tableName);

                    // FillSchema loads the database column names, types, AllowDBNull and MaxLength
                    // into schemaTable, and the headings are matched against those names.
                    sqlDateAdapnewForSchem.FillSchema(schemaTable, SchemaType.Mapped);
                    sqlDateAdapnewForSchem.Fill(schemaTable);

                    foreach (DataColumn column in dt.Columns)
                    {
                        var columnName = column.ColumnName;
                        // The two working columns and the file key are not checked as database
                        // columns, so they are skipped by name, ignoring case.
                        if (!columnName.Equals(ERROR_MESSAGE, StringComparison.OrdinalIgnoreCase) && !columnName.Equals(STATUS_COLUMN, StringComparison.OrdinalIgnoreCase) && !columnName.Equals(ENROLLMENT_ID_COLUMN, StringComparison.OrdinalIgnoreCase))
                            if (!schemaTable.Columns.Contains(columnName))
                                listExcelColumn.Add(columnName);
                    }
                }
                if (listExcelColumn.Any())
                {
                    // For example, if FieldX and FieldY are missing from EDI_Benefits, the message
                    // reads "FieldX,FieldY column is not exists in EDI_Benefits table."
                    lstErrorMessage.Add(string.Join(",", listExcelColumn) + " column is not exists in " + tableName + " table.");
                }
            }
            catch (Exception ex)
            {
                lstErrorMessage.Add(ex.Message);
            }
        }

        /// <summary>
        /// Makes sure _db.CurrentConnection is open for the given code. A connection opened for the
        /// same code and still open is reused; one opened for another code is closed and reopened.
        /// Returns false, after logging, when opening throws or when the connection is still not
        /// open afterwards.
        /// </summary>
        private bool OpenConnection(string connectionType)
        {
            try
            {
                if (_db.CurrentConnection != null)
                {
                    if (connectionType != ConnectionType)
                    {
                        _db.CurrentConnection.Close();
                    }
                    else
                    {
                        if (_db.CurrentConnection.State == ConnectionState.Open)
                        {
                            return true;
                        }
                    }
                }

                // The code is recorded before opening. After a failed open, a retry with the same
                // code does not close first: it finds the connection not open and opens it again.
                ConnectionType = connectionType;

                if (connectionType == "T")
                {
                    _db.OpenDataConnection(false);
                }
                else if (connectionType == "P")
                {
                    _db.OpenDataConnection(false);
                }
            }
            catch (Exception e)
            {
                Log834.GetLog().ErrorMessage("Read from database: Can not connect to a database!" + Environment.NewLine + e.Message);
                return false;
            }

            // Opening without an exception is not enough: the connection must exist and report
            // Open.
            if (_db.CurrentConnection == null || _db.CurrentConnection.State != ConnectionState.Open)
            {
                Log834.GetLog().ErrorMessage("Read from database: Can not connect to a database!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks each cell of a file table against the database schema and marks rows that fail.
        /// For columns the database has, a NOT NULL column needs a non-blank value, text must fit
        /// MaxLength, and bool, long, double, DateTime, TimeSpan and decimal values must convert.
        /// Blank cells of these types are set to null, and DateTime cells are rewritten as short
        /// date strings. A failing row gets Import_Status "Failed" and all its messages in
        /// Import_ErrorMessage; a passing row is left as it was.
        /// </summary>
        public void ValidateDataBeforeSave(DataTable dt, string tableName, string errorMessage, string status, List<string> excludeFields, bool isLiveConnection)
        {
            try
            {
                if (dt.Rows.Count > 0)
                {
                    StringBuilder lengthException = new StringBuilder();
                    StringBuilder dataTypeException = new StringBuilder();
                    StringBuilder nullException = new StringBuilder();
                    StringBuilder otherException = new StringBuilder();

                    if (!dt.Columns.Contains(errorMessage))
                    {
                        dt.Columns.Add(errorMessage);
                    }
                    if (!dt.Columns.Contains(status))
                    {
                        dt.Columns.Add(status);
                    }
                    // Without a connection, nothing is checked or marked and the method simply
                    // returns.
                    if (!OpenConnection(isLiveConnection ? "P" : "T"))
                    {
                        return;
                    }

                    DbCommand sqlCmdFORSchema = _db.provider.CreateCommand();
                    sqlCmdFORSchema.CommandText = "SELECT TOP 1 * FROM " + tableName;
                    sqlCmdFORSchema.Connection = _db.CurrentConnection;

                    DbDataAdapter sqlDateAdapnewForSchem = _db.provider.CreateDataAdapter();
                    sqlDateAdapnewForSchem.SelectCommand = sqlCmdFORSchema;

                    DataTable schemaTable = new DataTable(tableName);

                    sqlDateAdapnewForSchem.FillSchema(schemaTable, SchemaType.Mapped);
                    sqlDateAdapnewForSchem.Fill(schemaTable);

                    foreach (DataRow dr in dt.Rows)
                    {
                        foreach (DataColumn dc in dt.Columns)
                        {
                            var strColumnName = dc.ColumnName;
                            // DBNull.ToString() is "", so a missing value counts as blank in every
                            // check below.
                            var value = dr[dc].ToString();

                            if (!excludeFields.Any(s => s.Equals(strColumnName, StringComparison.OrdinalIgnoreCase)))
                            {
                                if (!strColumnName.Equals(errorMessage, StringComparison.OrdinalIgnoreCase) && !strColumnName.Equals(status, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (schemaTable.Columns.Contains(strColumnName))
                                    {
                                        // A cell that is empty or only spaces in a NOT NULL column
                                        // adds "<column> is Required;" followed by a newline.
                                        if (!schemaTable.Columns[strColumnName].AllowDBNull)
                                        {
                                            if (string.IsNullOrWhiteSpace(value))
                                            {
                                                nullException.Append(strColumnName + " is Required;" + Environment.NewLine);
                                            }
                                        }

                                        if (!string.IsNullOrWhiteSpace(strColumnName))
                                        {
                                            //for String
                                            if (schemaTable.Columns[strColumnName].DataType == typeof(System.String))
                                            {
                                                // Blank text becomes null, so a cell of three spaces
                                                // is later sent as DBNull rather than as spaces.
                                                if (string.IsNullOrEmpty(value.Trim()))
                                                {
                                                    dr[strColumnName] = null;
                                                }
                                                else
                                                {
                                                    // A MaxLength of zero or less skips the check; -1 is
                                                    // DataColumn's default for no limit. The untrimmed
                                                    // length is compared, so for a 10-character column
                                                    // the 11-character value "ABCDEFGHIJK" adds
                                                    // "<column> Length is higher, allow length is 10;".
                                                    int maxLen = schemaTable.Columns[strColumnName].MaxLength;
                                                    if (maxLen > 0)
                                                    {
                                                        if (maxLen < value.Length)
                                                        {
                                                            lengthException.Append(strColumnName + " Length is higher, allow length is " + maxLen + ";" + Environment.NewLine);
                                                        }
                                                    }
                                                }
                                            }
                                            // for Boolean
                                            else if (schemaTable.Columns[strColumnName].DataType == typeof(System.Boolean))
                                            {
                                                try
                                                {
                                                    if (string.IsNullOrEmpty(value.Trim()))
                                                    {
                                                        dr[strColumnName] = null;
                                                    }
                                                    else
                                                    {
                                                        // Convert.ToBoolean on text accepts only "True" or
                                                        // "False", ignoring letter case and surrounding
                                                        // spaces, so values such as "1" or "Y" are reported.
                                                        Convert.ToBoolean(value.Trim());
                                                    }
                                                }
                                                catch
                                                {
                                                    dataTypeException.Append(strColumnName + " is not a bool value;" + Environment.NewLine);
                                                }
                                            }
                                            //for Long
                                            else if (schemaTable.Columns[strColumnName].DataType == typeof(System.Int64))
                                            {
                                                try
                                                {
                                                    if (string.IsNullOrEmpty(value.Trim()))
                                                    {
                                                        dr[strColumnName] = null;
                                                    }
                                                    else
                                                    {
                                                        // Conversion uses the current culture; a decimal
                                                        // such as "12.5", or a number beyond the long range,
                                                        // throws and is reported.
                                                        Convert.ToInt64(value.Trim());
                                                    }
                                                }
                                                catch
                                                {
                                                    dataTypeException.Append(strColumnName + " is not a long value;" + Environment.NewLine);
                                                }

                                            }
                                            //for Double
                                            else if (schemaTable.Columns[strColumnName].DataType == typeof(System.Double))
                                            {
                                                try
                                                {
                                                    if (string.IsNullOrEmpty(value.Trim()))
                                                    {
                                                        dr[strColumnName] = null;
                                                    }
                                                    else
                                                    {
                                                        Convert.ToDouble(value.Trim());
                                                    }
                                                }
                                                catch
                                                {
                                                    dataTypeException.Append(strColumnName + " is not a long value;" + Environment.NewLine);
                                                }

                                            }
                                            // for DateTime
                                            else if (schemaTable.Columns[strColumnName].DataType == typeof(System.DateTime))
                                            {
                                                try
                                                {
                                                    if (string.IsNullOrEmpty(value.Trim()))
                                                    {
                                                        dr[strColumnName] = null;
                                                    }
                                                    else
                                                    {
                                                        Convert.ToDateTime(value.Trim());
                                                        // The cell is replaced by its short date string in
                                                        // the current culture, and the insert later sends
                                                        // that string.
                                                        dr[strColumnName] = Convert.ToDateTime(value.Trim()).ToShortDateString();
                                                    }
                                                }
                                                catch
                                                {
                                                    dataTypeException.Append(strColumnName + " is not a DataTime value;" + Environment.NewLine);
                                                }

                                            }
                                            // for TimeSpan
                                            else if (schemaTable.Columns[strColumnName].DataType == typeof(System.TimeSpan))
                                            {
                                                try
                                                {
                                                    if (string.IsNullOrEmpty(value.Trim()))
                                                    {
                                                        dr[strColumnName] = null;
                                                    }
                                                    else
                                                    {
                                                        // TimeSpan columns are checked with DateTime
                                                        // parsing, so any text DateTime can read, such as a
                                                        // time of day, passes.
                                                        Convert.ToDateTime(value.Trim());
                                                    }
                                                }
                                                catch
                                                {
                                                    dataTypeException.Append(strColumnName + " is not a TimeSpan value;" + Environment.NewLine);
                                                }

                                            }
                                            // for Decimal,Money,SmallMoney
                                            else if (schemaTable.Columns[strColumnName].DataType == typeof(System.Decimal))
                                            {
                                                try
                                                {
                                                    if (string.IsNullOrEmpty(value.Trim()))
                                                    {
                                                        dr[strColumnName] = null;
                                                    }
                                                    else
                                                    {
                                                        Convert.ToDecimal(value.Trim());
                                                    }
                                                }
                                                catch
                                                {
                                                    dataTypeException.Append(strColumnName + " is not a Decimal value;" + Environment.NewLine);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Any non-empty section fails the row. The four sections are joined with
                        // single spaces in the order length, type, required, other.
                        if (lengthException.Length > 0 || dataTypeException.Length > 0 || nullException.Length > 0 || otherException.Length > 0)
                        {
                            dr[status] = ROW_PROCESS_FAILED;
                            dr[errorMessage] = lengthException.ToString() + " " + dataTypeException.ToString() + " " + nullException.ToString() + " " + otherException.ToString();
                        }
                        // The builders are shared across rows, so they are cleared after each row
                        // to keep one row's messages out of the next.
                        lengthException.Clear();
                        dataTypeException.Clear();
                        nullException.Clear();
                        otherException.Clear();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Inserts every enrollment row, then its benefit and reporting-category rows through
        /// InsertIntoClaimDetail. It first fills blank cells from registry defaults, then works row
        /// by row. Each row starts as Failed, becomes Success once its header insert returns a
        /// parsable ID, and stays Success only if its child rows go in. errormessage is "No
        /// connection with database" when the connection cannot be opened and an empty string
        /// otherwise, whatever the row results; the results are counted into the two totals and
        /// logged.
        /// </summary>
        private void ImportData(DataSet ds, bool IsValidateDataBeforeSave, string filepath, ref List<string> lstIds, bool isLiveConnection, out string errormessage)
        {
            if (!OpenConnection(isLiveConnection ? "P" : "T"))
            {
                errormessage = "No connection with database";
                return;
            }

            DefaultKeyValue defaultKeyValue = new DefaultKeyValue();
            // The registry defaults become a dictionary keyed by database column name. When it is
            // null, no values are filled, though missing target columns are still added.
            var registryDefaultValues = Common.ConvertElelemtToDict(_reg.RegistryValue(DEFAULT_KEY_VALUE));

            //Populate Default Set value
            try
            {
                DataTable dtEnrollment = ds.Tables[ENROLLMENT_TABLE_NAME];
                DataTable dtEnrollmentBenefit = ds.Tables[ENROLLMENT_BENEFIT_TABLE_NAME];
                DataTable dtReportingCategory = ds.Tables[REPORTING_CATEGORIES_TABLE_NAME];

                // For each entry of the enrollment default map whose key is a heading of the file,
                // the value found under the upper-cased key names a target column. Blank cells in
                // that column get the registry default stored under that column name; the column
                // is added first when the file lacks it. Entries whose key the map cannot find in
                // upper case are skipped.
                foreach (KeyValuePair<string, string> col in defaultKeyValue.getEnrollmentDefaultKeyValue())
                {
                    if (dtEnrollment.Columns.Contains(col.Key))
                    {
                        if (defaultKeyValue.getEnrollmentDefaultKeyValue().ContainsKey(col.Key.ToUpper()))
                        {
                            string column = defaultKeyValue.getEnrollmentDefaultKeyValue()[col.Key.ToUpper()];
                            if (dtEnrollment.Columns.Contains(column))
                            {
                                foreach (DataRow dr in dtEnrollment.Rows)
                                {
                                    if (registryDefaultValues != null && string.IsNullOrEmpty(Convert.ToString(dr[column])))
                                    {
                                        if (registryDefaultValues.ContainsKey(column))
                                        {
                                            dr[column] = registryDefaultValues[column];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A column added here comes after the heading checks. Because
                                // dbColumns is taken below from the table as it stands, the new
                                // column is sent in the header insert too.
                                dtEnrollment.Columns.Add(column);
                                if (registryDefaultValues != null)
                                {
                                    foreach (DataRow dr in dtEnrollment.Rows)
                                    {
                                        if (registryDefaultValues != null && string.IsNullOrEmpty(Convert.ToString(dr[column])))
                                        {
                                            if (registryDefaultValues.ContainsKey(column))
                                            {
                                                dr[column] = registryDefaultValues[column];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Same default filling for the benefit table, using the benefit map; columns added
                // here are sent by InsertIntoClaimDetail.
                foreach (KeyValuePair<string, string> col in defaultKeyValue.getBenefitDefaultKeyValue())
                {
                    if (dtEnrollmentBenefit.Columns.Contains(col.Key))
                    {
                        if (defaultKeyValue.getBenefitDefaultKeyValue().ContainsKey(col.Key.ToUpper()))
                        {
                            string column = defaultKeyValue.getBenefitDefaultKeyValue()[col.Key.ToUpper()];
                            if (dtEnrollmentBenefit.Columns.Contains(column))
                            {
                                foreach (DataRow dr in dtEnrollmentBenefit.Rows)
                                {
                                    if (registryDefaultValues != null && string.IsNullOrEmpty(Convert.ToString(dr[column])))
                                    {
                                        if (registryDefaultValues.ContainsKey(column))
                                        {
                                            dr[column] = registryDefaultValues[column];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                dtEnrollmentBenefit.Columns.Add(column);
                                if (registryDefaultValues != null)
                                {
                                    foreach (DataRow dr in dtEnrollmentBenefit.Rows)
                                    {
                                        if (registryDefaultValues != null && string.IsNullOrEmpty(Convert.ToString(dr[column])))
                                        {
                                            if (registryDefaultValues.ContainsKey(column))
                                            {
                                                dr[column] = registryDefaultValues[column];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Same default filling for the reporting-category table, using the category map.
                foreach (KeyValuePair<string, string> col in defaultKeyValue.getCategoryDefaultKeyValue())
                {
                    if (dtReportingCategory.Columns.Contains(col.Key))
                    {
                        if (defaultKeyValue.getCategoryDefaultKeyValue().ContainsKey(col.Key.ToUpper()))
                        {
                            string column = defaultKeyValue.getCategoryDefaultKeyValue()[col.Key.ToUpper()];
                            if (dtReportingCategory.Columns.Contains(column))
                            {
                                foreach (DataRow dr in dtReportingCategory.Rows)
                                {
                                    if (registryDefaultValues != null && string.IsNullOrEmpty(Convert.ToString(dr[column])))
                                    {
                                        if (registryDefaultValues.ContainsKey(column))
                                        {
                                            dr[column] = registryDefaultValues[column];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                dtReportingCategory.Columns.Add(column);
                                if (registryDefaultValues != null)
                                {
                                    foreach (DataRow dr in dtReportingCategory.Rows)
                                    {
                                        if (registryDefaultValues != null && string.IsNullOrEmpty(Convert.ToString(dr[column])))
                                        {
                                            if (registryDefaultValues.ContainsKey(column))
                                            {
                                                dr[column] = registryDefaultValues[column];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The same instances are removed and re-added, which keeps name lookups working
                // and restores the table order.
                ds.Tables.Remove(ENROLLMENT_TABLE_NAME);
                ds.Tables.Add(dtEnrollment);
                ds.Tables.Remove(ENROLLMENT_BENEFIT_TABLE_NAME);
                ds.Tables.Add(dtEnrollmentBenefit);
                ds.Tables.Remove(REPORTING_CATEGORIES_TABLE_NAME);
                ds.Tables.Add(dtReportingCategory);
            }
            catch { }

            DataTable dt = ds.Tables[ENROLLMENT_TABLE_NAME];
            // The header insert columns are taken before the working columns are added below.
            // EnrollmentID is left out, and the header's database ID is read back with GetLastID
            // after the insert. This name match is case-sensitive, unlike the heading checks.
            List<string> dbColumns = dt.Columns.Cast<DataColumn>().Where(p => (!p.ColumnName.Equals(STATUS_COLUMN)) && (!p.ColumnName.Equals(ERROR_MESSAGE)) && (!p.ColumnName.Equals(ENROLLMENT_ID_COLUMN))).Select(p => p.ColumnName).ToList();
            if (!dt.Columns.Contains(ERROR_MESSAGE))
            {
                dt.Columns.Add(ERROR_MESSAGE);
            }
            if (!dt.Columns.Contains(STATUS_COLUMN))
            {
                dt.Columns.Add(STATUS_COLUMN);
            }

            string strSQLQuery = string.Empty;
            string enrollmentID = string.Empty;
            long newEnrollmentId = 0;
            foreach (DataRow dr in dt.Rows)
            {
                strSQLQuery = string.Empty;
                enrollmentID = string.Empty;
                try
                {
                    // Marking the row Failed first means that every way out of this iteration that
                    // does not reach a success leaves it Failed.
                    dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;
                    enrollmentID = dr[ENROLLMENT_ID_COLUMN].ToString();

                    newEnrollmentId = 0;
                    bool isValidationFailed = false;
                    // With validation on, a key with an error message on any of its rows in the
                    // three tables is skipped. Otherwise UpdateAllTableStatus sets all rows of the
                    // key to Failed as a starting state, and successful inserts overwrite that
                    // with Success.
                    if (IsValidateDataBeforeSave)
                    {
                        isValidationFailed = CheckErrorExists(enrollmentID, ds);
                        if (!isValidationFailed)
                        {
                            UpdateAllTableStatus(ds, enrollmentID);
                        }
                    }

                    if (!isValidationFailed)
                    {
                        List<object> values = new List<object>();
                        foreach (string columnName in dbColumns)
                        {
                            if (columnName != ENROLLMENT_ID_COLUMN)
                            {
                                if (string.IsNullOrEmpty(Convert.ToString(dr[columnName])))
                                {
                                    values.Add(DBNull.Value);
                                }
                                else
                                {
                                    // Header values pass through Common.RemoveSpecialCharacter
                                    // before the insert, while benefit and category values are
                                    // sent as they are. Empty cells are sent as DBNull.
                                    values.Add(Common.RemoveSpecialCharacter(Convert.ToString(dr[columnName])));
                                }
                            }
                        }

                        // ExecuteInsert returns the affected row count, so a value above zero
                        // means the header row went in.
                        if (ExecuteInsert(_db, ENROLLMENT_TABLE_NAME, dbColumns, values) > 0)
                        {
                            // GetLastID(true, ...) supplies the new header ID. When it parses, the
                            // row is marked Success and the child rows are inserted under that ID.
                            // When it does not parse, the row keeps Failed and the loop moves on.
                            if (long.TryParse(_db.GetLastID(true, ENROLLMENT_TABLE_NAME), out newEnrollmentId))
                            {
                                dr[STATUS_COLUMN] = ROW_PROCESS_SUCCESS;
                                // InsertIntoClaimDetail returns false when a benefit row failed or
                                // its own final step threw. The header record is then deleted by
                                // its new ID and the row is marked Failed again.
                                if (!InsertIntoClaimDetail(_db, ds, newEnrollmentId, enrollmentID))
                                {
                                    string strDeleteQuery = string.Format("DELETE FROM {0} WHERE ID = '{1}'", ENROLLMENT_TABLE_NAME, newEnrollmentId);
                                    _db.ExecuteCommand(strDeleteQuery, true);
                                    dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;
                                    continue;
                                }
                            }
                            continue;
                        }
                        // Reached only when the header insert affected no rows. All rows of the
                        // key are marked Failed, and the header row gets a fixed message.
                        UpdateAllTableStatus(ds, enrollmentID);
                        dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;
                        dr[ERROR_MESSAGE] = "Inserted record return id is 0";
                    }

                }
                catch (Exception ex)
                {
                    // An exception whose message is exactly this text skips the row without
                    // recording a message or marking the key's other rows. For any other
                    // exception, its message goes into this row's Import_ErrorMessage and all rows
                    // of the key are marked Failed.
                    if (ex.Message == "Cannot find column [Import_ErrorMessage].")
                    {
                        continue;
                    }
                    else
                    {
                        string strErrorMessage = (!string.IsNullOrEmpty(ex.Message) ? ex.Message : string.Empty);
                        dr[ERROR_MESSAGE] = strErrorMessage;

                        UpdateAllTableStatus(ds, enrollmentID);
                        continue;
                    }
                }
            }

            DataTable dtUpdatedEnrollmentData = ds.Tables[ENROLLMENT_TABLE_NAME];
            // The counts use the exact status strings, and each header row holds one of the two at
            // this point.
            int enrollSuccessCount = dtUpdatedEnrollmentData.Select("Import_Status = 'Success'").Length;
            int enrollFailCount = dtUpdatedEnrollmentData.Select("Import_Status = 'Failed'").Length;

            TotalNoOfSuccessClaims = enrollSuccessCount;
            TotalNoOfFailClaims = enrollFailCount;
            Log834.GetLog().LogEvent("\t Number of Record in Spread sheet:" + dtUpdatedEnrollmentData.Rows.Count);
            Log834.GetLog().LogEvent("\t " + enrollSuccessCount + " claim was imported to a database.");
            Log834.GetLog().LogEvent("\t " + enrollFailCount + " claim was failed to import to a database.");

            // The connection is released through _db.CloseConnection once all rows are done.
            _db.CloseConnection();
            // Empty even when rows failed; per-row failures are reported only through the status
            // columns, counters and log.
            errormessage = string.Empty;
        }

        /// <summary>
        /// Returns true when errors exist and marks each erring row in
        /// all three tables as Failed. The key is compared as text, so "007" and "7" are different
        /// keys.
        /// </summary>
        private bool CheckErrorExists(string enrollmentID, DataSet ds)
        {
            bool hasErrors = false;

            // Each call scans every row of all three tables, so n header rows mean n full passes.
            // Each table must have the Import_ErrorMessage column, which the validation step in
            // the public ImportData adds before this can be called.
            ds.Tables[ENROLLMENT_TABLE_NAME].Rows.Cast<DataRow>().ToList().Where(row => ((Convert.ToString(row[ENROLLMENT_ID_COLUMN]) == enrollmentID) && (!(string.IsNullOrEmpty(row[ERROR_MESSAGE].ToString()))))).ToList().ForEach(row =>
            {
                hasErrors = true;
                row[STATUS_COLUMN] = ROW_PROCESS_FAILED;
            });

            ds.Tables[ENROLLMENT_BENEFIT_TABLE_NAME].Rows.Cast<DataRow>().ToList().Where(row => ((Convert.ToString(row[ENROLLMENT_ID_COLUMN]) == enrollmentID) && (!(string.IsNullOrEmpty(row[ERROR_MESSAGE].ToString()))))).ToList().ForEach(row =>
            {
                hasErrors = true;
                row[STATUS_COLUMN] = ROW_PROCESS_FAILED;
            });

            ds.Tables[REPORTING_CATEGORIES_TABLE_NAME].Rows.Cast<DataRow>().ToList().Where(row => ((Convert.ToString(row[ENROLLMENT_ID_COLUMN]) == enrollmentID) && (!(string.IsNullOrEmpty(row[ERROR_MESSAGE].ToString()))))).ToList().ForEach(row =>
            {
                hasErrors = true;
                row[STATUS_COLUMN] = ROW_PROCESS_FAILED;
            });
            return hasErrors;
        }

        /// <summary>
        /// Inserts the benefit rows, then the reporting-category rows, whose file EnrollmentID
        /// equals enrollmentNum, each carrying newEnrollmentId in place of the file key. Category
        /// rows are skipped once any benefit insert throws. Afterwards, if any benefit or category
        /// row of the key is Failed, the header and all child rows with the new ID are deleted and
        /// the key's rows are marked Failed. It returns false only when a benefit row failed or the
        /// final step threw.
        /// </summary>
        private bool InsertIntoClaimDetail(Database834 db, DataSet ds, long newEnrollmentId, string enrollmentNum)
        {
            bool blnErrorInBenifit = false;

            DataTable dtClaimDetial = ds.Tables[ENROLLMENT_BENEFIT_TABLE_NAME];
            // The child insert columns include EnrollmentID, whose value is replaced below by the
            // new header ID. The list is fixed before the working columns might be added.
            List<string> columns = dtClaimDetial.Columns.Cast<DataColumn>().Where(p => (!p.ColumnName.Equals(STATUS_COLUMN)) && (!p.ColumnName.Equals(ERROR_MESSAGE))).Select(p => p.ColumnName).ToList();

            if (!dtClaimDetial.Columns.Contains(ERROR_MESSAGE))
            {
                dtClaimDetial.Columns.Add(ERROR_MESSAGE);
            }
            if (!dtClaimDetial.Columns.Contains(STATUS_COLUMN))
            {
                dtClaimDetial.Columns.Add(STATUS_COLUMN);
            }

            #region enrollment Benefit Data
            // The key is matched as quoted text in a filter expression. For example, header key
            // "12" selects the benefit rows whose EnrollmentID is exactly "12".
            foreach (DataRow dr in dtClaimDetial.Select("EnrollmentID = '" + enrollmentNum + "'"))
            {
                try
                {
                    // The row is marked Failed first, so a row whose insert affects no rows stays
                    // Failed and counts as a failure below.
                    dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;

                    List<object> values = new List<object>();

                    foreach (string columnName in columns)
                    {
                        if (columnName == ENROLLMENT_ID_COLUMN)
                        {
                            values.Add(Convert.ToString(newEnrollmentId));
                        }
                        else
                        {
                            // Empty cells are sent as DBNull; other values are sent as text,
                            // without RemoveSpecialCharacter.
                            values.Add(string.IsNullOrEmpty(Convert.ToString(dr[columnName])) ? (object)DBNull.Value : Convert.ToString(dr[columnName]));
                        }
                        
                    }

                    if (ExecuteInsert(db, ENROLLMENT_BENEFIT_TABLE_NAME, columns, values) > 0)
                    {
                        dr[STATUS_COLUMN] = ROW_PROCESS_SUCCESS;
                    }
                }
                catch (Exception ex)
                {
                    string strErrorMessage = (!string.IsNullOrEmpty(ex.Message) ? ex.Message : string.Empty);

                    dr[ERROR_MESSAGE] = strErrorMessage;
                    dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;

                    // A failing benefit insert marks every row of the key Failed and stops the
                    // category inserts, but the remaining benefit rows are still tried. All of
                    // them are deleted below, because a Failed row now exists.
                    UpdateAllTableStatus(ds, enrollmentNum);
                    blnErrorInBenifit = true;
                    continue;
                }
            }
            #endregion

            #region Reporting Category Data

            DataTable dtReportingCategory = ds.Tables[REPORTING_CATEGORIES_TABLE_NAME];
            if (!blnErrorInBenifit)
            {
                List<string> lstColumns = dtReportingCategory.Columns.Cast<DataColumn>().Where(p => (!p.ColumnName.Equals(STATUS_COLUMN)) && (!p.ColumnName.Equals(ERROR_MESSAGE))).Select(p => p.ColumnName).ToList();

                if (!dtReportingCategory.Columns.Contains(ERROR_MESSAGE))
                {
                    dtReportingCategory.Columns.Add(ERROR_MESSAGE);
                }
                if (!dtReportingCategory.Columns.Contains(STATUS_COLUMN))
                {
                    dtReportingCategory.Columns.Add(STATUS_COLUMN);
                }
                foreach (DataRow dr in dtReportingCategory.Select("EnrollmentID = '" + enrollmentNum + "'"))
                {
                    try
                    {
                        dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;

                        List<object> values = new List<object>();

                        foreach (string columnName in lstColumns)
                        {
                            if (columnName != ERROR_MESSAGE)
                            {
                                if (columnName == ENROLLMENT_ID_COLUMN)
                                {
                                    // The file key is replaced by the new header ID, as for
                                    // benefits.
                                    values.Add(Convert.ToString(newEnrollmentId));
                                }
                                else
                                {
                                    values.Add(string.IsNullOrEmpty(Convert.ToString(dr[columnName])) ? (object)DBNull.Value : Convert.ToString(dr[columnName]));
                                }
                            }
                        }

                        if (ExecuteInsert(db, REPORTING_CATEGORIES_TABLE_NAME, lstColumns, values) > 0)
                        {
                            dr[STATUS_COLUMN] = ROW_PROCESS_SUCCESS;
                        }
                    }
                    catch (Exception ex)
                    {
                        string strErrorMessage = (!string.IsNullOrEmpty(ex.Message) ? ex.Message : string.Empty);

                        dr[ERROR_MESSAGE] = strErrorMessage;
                        dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;
                        // A failing category insert marks the key's rows Failed, and later
                        // category rows are still tried.
                        UpdateAllTableStatus(ds, enrollmentNum);

                        blnErrorInBenifit = true;
                        continue;
                    }
                }

            }
            #endregion

            try
            {
                // The counts read the status text of this key's rows, including any Failed set
                // earlier by UpdateAllTableStatus. So any child row that did not reach Success
                // triggers the delete.
                int failedReportingCount = dtReportingCategory.Select("EnrollmentID = '" + enrollmentNum + "' AND Import_Status = 'Failed'").Count();
                int failedBenefitCount = dtClaimDetial.Select("EnrollmentID = '" + enrollmentNum + "' AND Import_Status = 'Failed'").Count();
                if (failedBenefitCount > 0 || failedReportingCount > 0)
                {
                    // The header is deleted by its numeric ID, and the child rows by EnrollmentID
                    // written as a quoted value. Then all rows of the key in the DataSet are
                    // marked Failed, including the header row the caller had just marked Success.
                    string strDelete = string.Format("DELETE FROM {0} WHERE ID = {1}", ENROLLMENT_TABLE_NAME, newEnrollmentId);
                    db.ExecuteCommand(strDelete, true);
                    string strDeleteBenefits = string.Format("DELETE FROM {0} WHERE EnrollmentID = '{1}'", ENROLLMENT_BENEFIT_TABLE_NAME, newEnrollmentId);
                    db.ExecuteCommand(strDeleteBenefits, true);
                    string strDeleteCategories = string.Format("DELETE FROM {0} WHERE EnrollmentID = '{1}'", REPORTING_CATEGORIES_TABLE_NAME, newEnrollmentId);
                    db.ExecuteCommand(strDeleteCategories, true);
                    UpdateAllTableStatus(ds, enrollmentNum);
                }
                // Only benefit failures give false. When only category rows failed, the records
                // are already deleted here and the header row is Failed through
                // UpdateAllTableStatus; returning true keeps the caller from sending its own
                // delete.
                return !(failedBenefitCount > 0);
            }
            catch (Exception)
            {
                // An exception while counting or deleting returns false, so the caller deletes the
                // header record itself.
                return false;
            }
        }

        private int ExecuteInsert(Database834 db, string tableName, List<string> columns, List<object> values)
        {
            using (DbCommand command = db.provider.CreateCommand())
            {
                // The command runs on the shared connection with no transaction set, and a failed
                // enrollment is undone by the DELETE statements in the callers.
                command.Connection = db.CurrentConnection;
                List<string> columnNames = new List<string>();
                List<string> parameterNames = new List<string>();
                for (int i = 0; i < columns.Count && i < values.Count; i++)
                {
                    columnNames.Add("[" + columns[i].Replace("]", "]]") + "]");
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                    parameterNames.Add(parameter.ParameterName);
                }
                // The table name is concatenated unquoted; the callers pass the table-name
                // constants.
                command.CommandText = "INSERT INTO " + tableName + " (" + String.Join(", ", columnNames) + ") VALUES (" + String.Join(", ", parameterNames) + ")";
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Marks as Failed every header row whose EnrollmentID equals id, and for each such row the
        /// benefit and reporting-category rows with the same key. It adds the working columns to
        /// any table that lacks them. Child rows are marked only when at least one header row
        /// matches and the child table has rows and columns. A non-empty erroMessage is written to
        /// the header rows only.
        /// </summary>
        private void UpdateAllTableStatus(DataSet dataSet, string id, string erroMessage = "")
        {
            try
            {
                DataTable dtClaims = dataSet.Tables[ENROLLMENT_TABLE_NAME];

                if (!dtClaims.Columns.Contains(STATUS_COLUMN))
                {
                    dtClaims.Columns.Add(STATUS_COLUMN);
                }
                if (!dtClaims.Columns.Contains(ERROR_MESSAGE))
                {
                    dtClaims.Columns.Add(ERROR_MESSAGE);
                }

                // The key is matched as text, as CheckErrorExists and InsertIntoClaimDetail match
                // it, so a non-numeric key is marked too.
                DataRow[] drSelectedClaimRows = dtClaims.Select("EnrollmentID = '" + id + "'");
                if (drSelectedClaimRows != null)
                {
                    foreach (DataRow dr in drSelectedClaimRows)
                    {
                        dr[STATUS_COLUMN] = ROW_PROCESS_FAILED;

                        if (!string.IsNullOrEmpty(erroMessage))
                        {

                            dr[ERROR_MESSAGE] = erroMessage;
                        }

                        // With two header rows sharing a key, the child rows are marked twice,
                        // with the same result.
                        DataTable dtClaimDetail = dataSet.Tables[ENROLLMENT_BENEFIT_TABLE_NAME];
                        // The working columns are added here so that the Select and the status
                        // assignment below find them even on a table the validation step never
                        // touched.
                        if ((dtClaimDetail != null) && (dtClaimDetail.Rows.Count > 0) && (dtClaimDetail.Columns.Count > 0))
                        {
                            if (!dtClaimDetail.Columns.Contains(ERROR_MESSAGE))
                            {
                                dtClaimDetail.Columns.Add(ERROR_MESSAGE);
                            }
                            if (!dtClaimDetail.Columns.Contains(STATUS_COLUMN))
                            {
                                dtClaimDetail.Columns.Add(STATUS_COLUMN);
                            }
                            DataRow[] drSelectedClaimServiceRow = dtClaimDetail.Select("EnrollmentID = '" + id + "'");
                            if (drSelectedClaimServiceRow != null)
                            {
                                foreach (DataRow drClaimDetail in drSelectedClaimServiceRow)
                                {
                                    drClaimDetail[STATUS_COLUMN] = ROW_PROCESS_FAILED;
                                }
                            }
                        }

                        DataTable dtClaimReportingCategory = dataSet.Tables[REPORTING_CATEGORIES_TABLE_NAME];
                        if ((dtClaimReportingCategory != null) && (dtClaimReportingCategory.Rows.Count > 0) && (dtClaimReportingCategory.Columns.Count > 0))
                        {
                            if (!dtClaimReportingCategory.Columns.Contains(ERROR_MESSAGE))
                            {
                                dtClaimReportingCategory.Columns.Add(ERROR_MESSAGE);
                            }
                            if (!dtClaimReportingCategory.Columns.Contains(STATUS_COLUMN))
                            {
                                dtClaimReportingCategory.Columns.Add(STATUS_COLUMN);
                            }
                            DataRow[] drSelectedClaimReportinCategoryRow = dtClaimReportingCategory.Select("EnrollmentID = '" + id + "'");
                            if (drSelectedClaimReportinCategoryRow != null)
                            {
                                foreach (DataRow drClaimReportingCategory in drSelectedClaimReportinCategoryRow)
                                {
                                    drClaimReportingCategory[STATUS_COLUMN] = ROW_PROCESS_FAILED;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
