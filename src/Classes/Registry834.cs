/*
 * Registers the setting keys that the 834 enrollment code reads and exposes one shared instance of
 * them. The static constructor builds that instance and also stores it in the base class's
 * _childInstance, so code that goes through the base sees the same object. The private constructor
 * pairs each key with its section name through AddItem, grouped as options, database, Excel, U2
 * and import and export. The printers read values by key through the indexer and check each one
 * for null before use.
 */
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    public class Registry834 : RegistryUtil
    {
        /// <summary>
        /// Created once in the static constructor and readonly, so every GetRegistryWrapper call
        /// returns this same object.
        /// </summary>
        private static readonly Registry834 m_instance;

        static Registry834()
        {
            m_instance = new Registry834();
            _childInstance = m_instance;
        }

        /// <summary>
        /// Private, so the static constructor is the only place an instance is created.
        /// </summary>
        private Registry834()
        {
            #region OPTIONS 834

            // Options 834
            AddItem("InfoBar", "Options 834");
            AddItem("OutputMode", "Options 834");
            AddItem("LastDirectory", "Options 834");

            // Options 834.Printer
            AddItem("PrinterName", "Options 834");

            // Options 834.File
            AddItem("ExcelFiles", "Options 834");
            // The text printer reads ASCIIFiles; the image printers read ImageFiles,
            // MultiImageFile, ImageFolder and ImageFormat.
            AddItem("ASCIIFiles", "Options 834");
            AddItem("ImageFiles", "Options 834");
            AddItem("MultiImageFile", "Options 834");
            AddItem("ImageFilename", "Options 834");
            AddItem("ImageFolder", "Options 834");
            AddItem("ImageFormat", "Options 834");

            // Options 834.Printer Mode
            AddItem("Screen", "Options 834");
            AddItem("Print", "Options 834");

            // Options 834.Result Mode
            AddItem("Image", "Options 834");
            AddItem("Log", "Options 834");
            AddItem("RecordsOnlyInLog", "Options 834");
            AddItem("ProcessedFiles", "Options 834");

            // Options 834.Comm
            AddItem("ProcessedFilesDir", "CommDir");
            // These two keys are in the CommDir section, although they are grouped with the option
            // keys.
            AddItem("OutboxDir", "CommDir");

            // Options 834.Common
            AddItem("TSForSubScriber", "Options 834");
            AddItem("GroupByGS02", "Options 834");
            AddItem("GroupByGS03", "Options 834");
            AddItem("AlternativeGroupSetting", "Options 834");

            #endregion

            // Adds the common database keys between the option group and the SQL group.
            CommonDatabaseKeys();

            #region SQL

            // Options 834.Database Server
            AddItem("EnrollmentHeader", "Database Server");
            AddItem("EnrollmentDetail", "Database Server");
            AddItem("ReportingCategories", "Database Server");

            // Options 834.SQL Export
            AddItem("EnrollmentFields", "SQLExport");
            // The export field lists and the segment keys ISA, GS, ST and BGN all share the
            // SQLExport section.
            AddItem("EnrollmentDetailFields", "SQLExport");
            AddItem("ReportingCategoriesFields", "SQLExport");
            AddItem("ISA", "SQLExport");
            AddItem("GS", "SQLExport");
            AddItem("ST", "SQLExport");
            AddItem("BGN", "SQLExport");

            #endregion

            #region EXCEL

            // Options 834.Excel
            AddItem("ExcelHeaderFields", "Excel");
            AddItem("ExcelTableFields", "Excel");
            AddItem("SpreadsheetFormat", "Excel");

            #endregion

            #region U2

            // Options 834.U2
            AddItem("U2Server", "U2");
            AddItem("U2Account", "U2");
            AddItem("U2Type", "U2");
            AddItem("LOB", "U2");
            AddItem("MarketCode", "U2");
            AddItem("Create820", "U2");
            #endregion

            #region Excel Import

            // Options 834.Excel Import
            AddItem("EnrollmentFieldsImport", "ExcelImport");
            AddItem("EnrollmentDetailFieldsImport", "ExcelImport");
            AddItem("EnrollmentReportingCategoryFieldsImport", "ExcelImport");
            AddItem("DefaultkeyValue", "ExcelImport");

            #endregion

            #region Excel Export

            // Options 834.Excel Export
            AddItem("EnrollmentFieldsExport", "ExcelExport");
            AddItem("EnrollmentDetailFieldsExport", "ExcelExport");
            AddItem("EnrollmentReportingCategoryFieldsExport", "ExcelExport");
            AddItem("SpreadsheetFormatExport", "ExcelExport");
            AddItem("InSingleSheetExport", "ExcelExport");
            #endregion
        }

        /// <summary>
        /// The static constructor has run before the first call, so this never returns null.
        /// </summary>
        public static Registry834 GetRegistryWrapper()
        {
            return m_instance;
        }
    }
}
