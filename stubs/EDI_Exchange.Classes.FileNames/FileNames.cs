// Stand-in for the exchange module's file naming: the default name of an outgoing file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HIPAAUtilities;
using HIPAAUtilities.CreateFiles;

namespace EDI_Exchange.Classes.FileNames
{
    public class FileNames
    {
        /// <summary>
        /// Names outgoing files of one type (e.g. "834"), market and frequency.
        /// </summary>
        public class FileNameCreator
        {
            private readonly string _fileType;
            private readonly string _marketCode;
            private readonly string _frequency;

            public FileNameCreator(string fileType, string marketCode, string frequency)
            {
                _fileType = fileType ?? "";
                _marketCode = marketCode ?? "";
                _frequency = frequency ?? "";
            }

            /// <summary>
            /// The full path given by the last GetDefaultFileName.
            /// </summary>
            public string FileName { get; private set; }

            /// <summary>
            /// Names the file in <paramref name="outboxDir"/> (made when missing) from the parts
            /// that are given, joined by "_": the file ID (else the company's), the partner, the
            /// file type, the market code, the frequency, the file date (yyyyMMddHHmmss) and the
            /// interchange control number, with the file type as extension; e.g.
            /// ACME_PAYER01_834_20240115123000_000000101.834. False when no outbox folder is set or
            /// there is nothing to write.
            /// </summary>
            public bool GetDefaultFileName(string fileID, string outboxDir, ICreateString creator, CompanySetup company, TradingPartnerUtility tp)
            {
                FileName = "";
                if (string.IsNullOrWhiteSpace(outboxDir) || string.IsNullOrEmpty(creator.ResultString))
                {
                    return false;
                }
                string partner = tp != null && tp.ToString() != "" ? tp.ToString() : creator.TradingPartnerID;
                List<string> parts = new List<string>
                {
                    string.IsNullOrWhiteSpace(fileID) ? company?.FileID : fileID,
                    partner,
                    _fileType,
                    _marketCode,
                    _frequency,
                    creator.DateToUse.ToString("yyyyMMddHHmmss"),
                    creator.InterchangeID
                };
                string name = string.Join("_", parts.Select(p => (p ?? "").Trim()).Where(p => p != "")).MakeValidFileName();
                FileName = Path.Combine(Directory.CreateDirectory(outboxDir.Trim()).FullName, name + "." + (_fileType == "" ? "x12" : _fileType));
                return true;
            }
        }
    }
}
