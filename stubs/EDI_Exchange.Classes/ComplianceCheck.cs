// Stand-in for the exchange module's compliance check: checks the X12 structure of 834 files,
// writes 999 acknowledgments and keeps the transmission log.
using System;
using System.Collections.Generic;

namespace EDI_Exchange.Classes
{
    public class ComplianceCheck : IDisposable
    {
        public class Offset
        {
            public Offset(long fromLine, long toLine, long shift)
            {
                FromLine = fromLine;
                ToLine = toLine;
                Shift = shift;
            }

            public long FromLine { get; }

            public long ToLine { get; }

            public long Shift { get; }
        }

        public ComplianceCheck()
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public static bool StopProcess { get; set; }

        public TransmissionLog Sql { get; }

        public void JustCheckFileCMD(string file, bool generate999, bool sendToTP)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public void WriteProcessingInTransLog(string tpId, string fileName, string transType, string firstRecordId, int recordCount, string a,
            DateTime start, DateTime end, string ediVersion, bool loaded, string filePath, string errorMsg, string b)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public bool Initialize(string transType, string version)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public bool ProcessOutgoingString(string x12, List<Offset> lineMap)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The exchange module's transmission log.
    /// </summary>
    public class TransmissionLog
    {
    }

    public class ComplianceCheckWorker
    {
        public ComplianceCheckWorker(ComplianceCheck chk, string path, string fileName, bool useDirectory)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public event EventHandler FileIsChecked;
        public event EventHandler CheckIsFinished;

        public void ComplianceCheckProcess()
        {
            throw new NotImplementedException("issue: [exchange]");
        }
    }

    public class AutoprocessSettings
    {
        public bool NeedToExportToDb;
        public bool NeedToCreateImage;
        public bool NeedToExportToAscii;
        public bool NeedToExportToExcel;
        public bool NeedToPrintForm;
        public string PrinterName;
    }

    public static class EdiAutoprocess
    {
        public static bool AutoProcessSettings(out AutoprocessSettings st)
        {
            throw new NotImplementedException("issue: [exchange]");
        }
    }
}
