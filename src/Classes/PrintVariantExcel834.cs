/*
 * Base for spreadsheet exporters: callers set ShortFileName, then call Initialize, Print for each
 * batch of rows, and Finish. Stop sets a protected flag that subclasses check to skip writing and
 * discard output. The string fields hold the registry key names the exporters read their settings
 * from.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using HIPAAUtilities;
using DynamicArrayNamespace;
using System.Runtime.Remoting.Messaging;

namespace HIPAAEnrollmentMaster.Classes
{
    public abstract class PrintVariantExcel834
    {
        protected DynamicArrayNamespace.DynamicArray _memberItem = null;
        protected string _outputDir = null;
        /// <summary>
        /// Input file name, set through the write-only ShortFileName; subclasses derive the output
        /// file name from it.
        /// </summary>
        protected string _shortName = null;
        public bool IsPrintHeader = true;
        public List<DynamicArray> LstEnrollment = null;
        public string ENROLLMENT_FIELDS_EXPORT = "EnrollmentFieldsExport";
        public string ENROLLMENT_DETAIL_FIELDS_EXPORT = "EnrollmentDetailFieldsExport";
        public string ENROLLMENT_REPORTING_CATEGORY_EXPORT = "EnrollmentReportingCategoryFieldsExport";
        public string ENROLLMENT_SPREADSHEET_FORMAT_EXPORT = "SpreadsheetFormatExport";
        public string ENROLLMENT_IN_SINGLE_SHEET_EXPORT = "InSingleSheetExport";
        protected bool StopFlag;

        public string ShortFileName
        {
            set { this._shortName = value; }
        }

        public abstract bool Initialize();
        public abstract bool Print(List<DynamicArray> lstitem, string imageFileName);
        public abstract void Finish();

        public virtual void Stop()
        {
            this.StopFlag = true;
        }
    }
}
