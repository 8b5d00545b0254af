using System;
using System.Data;
using System.Windows.Forms;

namespace HIPAAEnrollmentMaster.DataImport
{
    /// <summary>
    /// Shows the imported rows of each table with their import status.
    /// </summary>
    public class Frm834ExcelImportStatus : Form
    {
        public Frm834ExcelImportStatus(DataSet ds)
        {
            throw new NotImplementedException("issue: [import]");
        }
    }
}
