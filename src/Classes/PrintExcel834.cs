/*
 * Exports enrollment rows to a spreadsheet file in three steps that callers run in order.
 * Initialize reads the output folder, field lists, format and sheet mode from the registry
 * wrapper, picks a free file name and creates the matching writer. Print hands each batch of rows
 * to that writer together with those settings. Finish saves the file, logs it and opens it when
 * the log form is visible. Stop, from the base class, sets a flag that makes Print skip rows and
 * Finish close the writer without saving. The writer is dropped after Finish, so a new run needs
 * Initialize again.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using HIPAAUtilities;
using System.IO;
using DynamicArrayNamespace;

namespace HIPAAEnrollmentMaster.Classes
{
    public class PrintExcel834 : PrintVariantExcel834
    {
        /// <summary>
        /// Writer created by Initialize for the chosen format. It is null before Initialize and
        /// after Finish, and while it is null Print writes nothing.
        /// </summary>
        private Spreadsheet834 _spreadsheetFile = null;
        /// <summary>
        /// Full path the file is saved to: the output folder, the sanitized base name and the
        /// format extension.
        /// </summary>
        private string _excelFileName = null;
        public bool AskToOpenExcelFile = false;
        public string _shortFileName {  get; set; }
        private bool IsMultiSheet;
        string SpreadSheetFormat = string.Empty;
        private string _paymentAutoId = "";
        public int SavedPayments = 0;
        public int SavedPaidClaims = 0;
        private int _claimPosition = 0;

        public PrintExcel834()
        {
        }

        public Spreadsheet834 SpreadsheetFile
        {
            get { return _spreadsheetFile; }
        }
        public DynamicArray EnrollmentNodesFields { get; set; }
        public DynamicArray BenifitNodesFields { get; set; }
        public DynamicArray ReportingCategoryNodesField { get; set; }
        /// <summary>
        /// Logs the reason and returns false when any setting is missing. It returns true only once
        /// the writer and the target path are ready.
        /// </summary>
        public override bool Initialize()
        {
            _paymentAutoId = "";
            SavedPayments = 0;
            SavedPaidClaims = 0;
            _claimPosition = 0;
            // Cleared here so a Stop from an earlier run does not block this one.
            StopFlag = false;
            Registry834 reg = Registry834.GetRegistryWrapper();
            Log834 log = Log834.GetLog();
            if (reg["ExcelFiles"] != null)
                _outputDir = (string)reg["ExcelFiles"];
            if (string.IsNullOrEmpty(_outputDir))
            {
                log.ErrorMessage("You need to determine the directory where the Spreadsheet file will be saved!");
                return false;
            }
            EnrollmentNodesFields = reg.GetFieldInArray(ENROLLMENT_FIELDS_EXPORT);
            BenifitNodesFields = reg.GetFieldInArray(ENROLLMENT_DETAIL_FIELDS_EXPORT);
            ReportingCategoryNodesField = reg.GetFieldInArray(ENROLLMENT_REPORTING_CATEGORY_EXPORT);
            // Fails only when all three field lists are null or empty; one configured list is
            // enough.
            if ((EnrollmentNodesFields == null) || (EnrollmentNodesFields.Count() == 0))
            {
                if ((BenifitNodesFields == null) || (BenifitNodesFields.Count() == 0))
                {
                    if((ReportingCategoryNodesField == null)||(ReportingCategoryNodesField.Count() == 0))
                    {
                        log.ErrorMessage("You need to set up fields to be saved in the Spreadsheet file (menu item SpreadSheet -> SpreadSheet File Setup) !");
                        return false;
                    }
                }
            }
            if (reg["SpreadsheetFormatExport"] != null)
                SpreadSheetFormat = reg["SpreadsheetFormatExport"].ToString();
            if (string.IsNullOrEmpty(SpreadSheetFormat))
            {
                log.ErrorMessage("You need to set up a format (XLS, XLSX or ODS) of the Spreadsheet file (menu item Setup -> SpreadSheet File Setup) !");
                return false;
            }
            // A stored value of exactly "M" selects multi-sheet output; any other value, or none,
            // writes a single sheet.
            if (reg["InSingleSheetExport"] != null)
                IsMultiSheet = reg["InSingleSheetExport"].ToString() == "M";                
            else
              IsMultiSheet = false;
            if (this.StopFlag)
                return false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Strips one trailing backslash so the folder can be checked and created, then
                // appends exactly one so names can be joined to it.
                if (this._outputDir.EndsWith("\\"))
                    this._outputDir = this._outputDir.Substring(0, this._outputDir.Length - 1);
                if (!Directory.Exists(this._outputDir))
                    Directory.CreateDirectory(this._outputDir);
                this._outputDir += "\\";
               string name = _shortName;
                // Drops the last extension of the input name; a name whose only dot is at position
                // 0, such as ".edi", is kept whole.
                int i = name.LastIndexOf('.');
                if (i > 0)
                {
                    name = name.Substring(0, i);
                }
                int suffix = 1;
                string fileName = name;
                // Appends a counter until no file with that name exists. For example, with
                // claims.xlsx and claims_1.xlsx present, "claims" becomes claims_2.
                while (File.Exists(_outputDir + name + "." + SpreadSheetFormat))
                {
                    name = fileName + "_" + suffix;
                    suffix++;
                }
                // Rejects an empty base name before any writer is created.
                if (name == string.Empty)
                {
                    log.ErrorMessage("Spreadsheet File Name is not set!");
                    return false;
                }
               
                name = StringFunc.MakeValidFileName(name);
                name = name + "." + SpreadSheetFormat;
                // Format comparisons are case-sensitive. "csv" and "ods" get their own writers,
                // and every other value, including "xls" and "xlsx", goes to Excel834 with the
                // format string.
                if (SpreadSheetFormat == "csv")
                    _spreadsheetFile = new Csv834();
                else if (SpreadSheetFormat == "ods")
                    _spreadsheetFile = new Ods834(IsMultiSheet);
                else
                    _spreadsheetFile = new Excel834(SpreadSheetFormat);
                _excelFileName = _outputDir + name;
            }
            catch (Exception error)
            {
                log.ErrorMessage(error);
                return false;
            }
            finally
            {
                // Restores the normal cursor whether setup succeeded, failed or threw.
                Cursor.Current = Cursors.Default;
            }

            return true;
        }

        /// <summary>
        /// Pushes the current format, field lists and sheet mode onto the writer before each batch,
        /// so it lays out columns with the settings read by Initialize. Returns true when stopped
        /// or when no writer exists. When writing throws, it closes the writer, logs the error and
        /// returns false.
        /// </summary>
        public override bool Print(List<DynamicArray> lstitem, string imageFileName)
        {
            try
            {
                if (this.StopFlag)
                    return true;
                if (_spreadsheetFile != null)
                {
                    _spreadsheetFile.SpreadSheetFormat = SpreadSheetFormat;
                    _spreadsheetFile.EnrollmentNodesFields = EnrollmentNodesFields;
                    _spreadsheetFile.BenifitNodesFields = BenifitNodesFields;
                    _spreadsheetFile.ReportingCategoryNodesField = ReportingCategoryNodesField;
                    _spreadsheetFile.IsMultiSheet = IsMultiSheet;   
                    _spreadsheetFile.WriteLine(lstitem);
                }
            }
            catch (Exception error)
            {
                if (_spreadsheetFile != null)
                    _spreadsheetFile.Close();
                Log834.GetLog().ErrorMessage(error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A stopped run closes the writer without saving. Otherwise Save gets the input name and
        /// the full path; on success the path is logged and, if the log form is visible, the file
        /// is opened. Errors are logged rather than thrown.
        /// </summary>
        public override void Finish()
        {
            Log834 log = Log834.GetLog();
            try
            {
                if (this.StopFlag)
                {
                    if (this._spreadsheetFile != null)
                        this._spreadsheetFile.Close();
                    return;
                }

                if ((_spreadsheetFile != null) && (_spreadsheetFile.Save(this._shortName, _excelFileName)))
                {
                    log.LogEvent("\tThe file '" + _excelFileName + "' has been created");
                    if ((LogUtil.FormIsVisible) && (!this.StopFlag))
                    {
                        _spreadsheetFile.Open(this._excelFileName);
                    }
                }
                // The writer is cleared even when Save returns false, so later Print calls write
                // nothing until Initialize runs again.
                _spreadsheetFile = null;
            }
            catch (Exception error)
            {
                log.ErrorMessage(error);
            }
        }
    }
}
