// Stand-in for the exchange module's transmission log: a plain tab-separated file
// (TransmissionLog.txt in the module's folder), one row per processed or sent file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace EDI_Exchange.Classes
{
    /// <summary>
    /// The exchange module's transmission log.
    /// </summary>
    public class TransmissionLog
    {
        /// <summary>
        /// The columns, written as the file's first line.
        /// </summary>
        public static readonly string[] Columns =
        {
            "Logged", "Kind", "TradingPartner", "FileName", "TransactionType", "FirstRecordID", "LastRecordID", "Records",
            "Started", "Ended", "EdiVersion", "Loaded", "FilePath", "Error"
        };

        private static readonly object _sync = new object();

        public TransmissionLog(string path)
        {
            FilePath = path;
        }

        public string FilePath { get; }

        /// <summary>
        /// Appends one row. Kind is "Processing" for a processed incoming file and "Sent" for a
        /// file sent to a trading partner.
        /// </summary>
        public void WriteRow(string kind, string tpId, string fileName, string transType, string firstRecordId, string lastRecordId, int recordCount,
            DateTime start, DateTime end, string ediVersion, bool loaded, string filePath, string errorMsg)
        {
            string[] row =
            {
                Time(DateTime.Now), kind, tpId, fileName, transType, firstRecordId, lastRecordId, recordCount.ToString(CultureInfo.InvariantCulture),
                Time(start), Time(end), ediVersion, loaded ? "Y" : "N", filePath, errorMsg
            };
            string line = string.Join("\t", row.Select(Clean)) + Environment.NewLine;
            lock (_sync)
            {
                if (!File.Exists(FilePath))
                {
                    File.WriteAllText(FilePath, string.Join("\t", Columns) + Environment.NewLine);
                }
                File.AppendAllText(FilePath, line);
            }
        }

        private static string Time(DateTime time)
        {
            return time == DateTime.MinValue ? "" : time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static string Clean(string value)
        {
            return (value ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim();
        }
    }
}
