using System;
using HIPAAEnrollmentMaster.Classes;

namespace HIPAAEnrollmentMasterODSWriterDLL.Code
{
    public enum CellFormat
    {
        Header,
        Subheader,
        Row
    }

    /// <summary>
    /// Writes an OpenDocument spreadsheet: one table, or three (enrollment, benefit, category).
    /// </summary>
    public class OdsWriter
    {
        public void OpenOdsFile(bool isMultiSheet)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void SaveRow(RowValue[] cells, bool headerRow, CellFormat format, bool isMultiSheet = false, bool enrollment = false,
            bool benefit = false, bool reporting = false)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void AddBlankRow(bool isMultiSheet, bool enrollment, bool benefit, bool reporting)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void SaveFileNameAndRecordCount(string shortFileName, string recordCount)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void SaveOdsFile(string path)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }

        public void SetColumnWidth(float width)
        {
            throw new NotImplementedException("issue: [spreadsheet]");
        }
    }
}
