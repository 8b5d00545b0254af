// Stand-in for the exchange module's compliance check: checks the X12 structure of 834 files and
// of outgoing 834 records, writes 999 acknowledgments, sends checked files to their trading
// partner and keeps the transmission log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DynamicArrayNamespace;
using HIPAAUtilities;
using Ediware;

namespace EDI_Exchange.Classes
{
    public class ComplianceCheck : IDisposable
    {
        /// <summary>
        /// Maps the lines FromLine..ToLine of a checked string to lines of the final file: a line
        /// there is the line here plus Shift.
        /// </summary>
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

        private static volatile bool _stopProcess;
        private readonly ExchangeLog _log = ExchangeLog.Instance;
        private string _transType = "834";
        private string _version = "";

        /// <summary>
        /// Opens the module's transmission log; throws when the module is not set
        /// (EdiExchangeDir) or its folder cannot be made.
        /// </summary>
        public ComplianceCheck()
        {
            if (!EdiExchange.EdiExchangeIsUsed)
            {
                throw new InvalidOperationException("The exchange module is not set: the setting EdiExchangeDir names no folder.");
            }
            Directory.CreateDirectory(EdiExchange.Folder);
            Sql = new TransmissionLog(EdiExchange.TransmissionLogFile);
        }

        /// <summary>
        /// Set to stop a running check; a check run (ComplianceCheckWorker, Initialize) clears it
        /// when it starts.
        /// </summary>
        public static bool StopProcess
        {
            get => _stopProcess;
            set => _stopProcess = value;
        }

        /// <summary>
        /// The module's transmission log.
        /// </summary>
        public TransmissionLog Sql { get; }

        /// <summary>
        /// Sets the transaction type and version that the outgoing strings are checked against
        /// (a new ComplianceCheck expects 834 files of any version). True when the type is one
        /// whose rules are known (834).
        /// </summary>
        public bool Initialize(string transType, string version)
        {
            StopProcess = false;
            _transType = transType ?? "";
            _version = version ?? "";
            return _transType == "834";
        }

        /// <summary>
        /// Checks one file for compliance (errors go to the log), then writes its 999
        /// acknowledgment into the module's Acknowledgments folder and sends a compliant file to
        /// the trading partner named by its ISA08, as asked.
        /// </summary>
        public void JustCheckFileCMD(string file, bool generate999, bool sendToTP)
        {
            bool compliant = CheckFile(file, out X12Checker checker, out X12Text x12);
            string name = Path.GetFileName(file);
            if (generate999)
            {
                Write999(name, checker, x12);
            }
            if (!sendToTP)
            {
                return;
            }
            if (!compliant)
            {
                _log.LogEvent("\t" + name + " is not sent to the trading partner: it is not compliant.");
                return;
            }
            string receiver = x12.Segments[0][8].Trim();
            TradingPartnerUtility tp = null;
            if (!TradingPartner.GetTPUtilityFromID(receiver, ref tp, true))
            {
                _log.ErrorMessage(name + " is not sent: its receiver " + receiver + " (ISA08) is not a trading partner of the exchange module.");
                return;
            }
            string content = File.ReadAllText(file);
            string type = x12.Segments.FirstOrDefault(s => s.Id == "ST")?[1] ?? _transType;
            SendFile.SendFileResponse(tp, type, file, ref content, null);
        }

        /// <summary>
        /// Writes the processing row of an incoming file into the transmission log.
        /// <paramref name="recordIds"/> is the export's field of record ids: value 1 the first,
        /// value 2 the last. <paramref name="a"/> and <paramref name="b"/> (the program passes "")
        /// are not kept.
        /// </summary>
        public void WriteProcessingInTransLog(string tpId, string fileName, string transType, string recordIds, int recordCount, string a,
            DateTime start, DateTime end, string ediVersion, bool loaded, string filePath, string errorMsg, string b)
        {
            DynamicArray ids = new DynamicArray { StringValue = recordIds ?? "" };
            Sql.WriteRow("Processing", tpId, fileName, transType, ids.Value(1, 1).StringValue, ids.Value(1, 2).StringValue, recordCount, start, end,
                ediVersion, loaded, filePath, errorMsg);
        }

        /// <summary>
        /// Checks one interchange built for an outgoing record. Each error goes to the log with
        /// its line in the final file (the line in <paramref name="x12"/>, ISA being 1, moved by
        /// the Offset that holds it, plus LogUtil.Offset); envelope lines that no Offset holds are
        /// reported without a line. True when the interchange is compliant.
        /// </summary>
        public bool ProcessOutgoingString(string x12, List<Offset> lineMap)
        {
            X12Text text = X12Text.Read(x12, out string error);
            if (text == null)
            {
                _log.LogEvent("\t" + error);
                return false;
            }
            X12Checker checker = new X12Checker(_transType, _version);
            checker.Check(text.Segments);
            foreach (X12Error e in checker.Errors)
            {
                Offset range = lineMap?.FirstOrDefault(o => e.Line >= o.FromLine && e.Line <= o.ToLine);
                _log.LogEvent("\t" + (range == null ? "" : "Line " + (e.Line + range.Shift + LogUtil.Offset) + ": ") + e.Text);
            }
            return checker.IsCompliant;
        }

        /// <summary>
        /// Checks a file and logs the result: each error with its line, then whether the file is
        /// compliant (an error when not). The checker and text are null when the ISA cannot be
        /// read.
        /// </summary>
        internal bool CheckFile(string file, out X12Checker checker, out X12Text x12)
        {
            string name = Path.GetFileName(file);
            checker = null;
            _log.LogEvent("Compliance check of " + name + " began at " + DateTime.Now);
            x12 = X12Text.Read(File.ReadAllText(file), out string error);
            if (x12 == null)
            {
                _log.ErrorMessage(name + ": " + error);
                return false;
            }
            checker = new X12Checker(_transType, _version);
            checker.Check(x12.Segments);
            foreach (X12Error e in checker.Errors)
            {
                _log.LogEvent("\tLine " + e.Line + ": " + e.Text);
            }
            if (checker.Stopped)
            {
                _log.LogEvent("\tThe compliance check of " + name + " was stopped.");
                return false;
            }
            if (!checker.IsCompliant)
            {
                _log.ErrorMessage(name + " is not compliant: " + checker.Errors.Count + " error(s).");
                return false;
            }
            int sets = checker.Interchanges.Sum(i => i.Groups.Sum(g => g.Sets.Count));
            _log.LogEvent("\t" + name + " is compliant: " + sets + " transaction set(s).");
            return true;
        }

        private void Write999(string name, X12Checker checker, X12Text x12)
        {
            if (checker == null)
            {
                _log.ErrorMessage("No 999 acknowledgment is written for " + name + ": its ISA cannot be read.");
                return;
            }
            long controlNumber = (long)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds % 1000000000;
            string ack = Ack999.Build(checker, x12, controlNumber, DateTime.Now);
            if (ack == "")
            {
                _log.ErrorMessage("No 999 acknowledgment is written for " + name + ": it has no functional group.");
                return;
            }
            string folder = Directory.CreateDirectory(Path.Combine(EdiExchange.Folder, "Acknowledgments")).FullName;
            string path = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + ".999");
            File.WriteAllText(path, ack);
            _log.LogEvent("\t999 acknowledgment written: " + path);
        }

        /// <summary>
        /// Nothing to release: the transmission log is opened for each row.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
