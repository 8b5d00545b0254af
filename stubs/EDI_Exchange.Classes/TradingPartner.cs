// Stand-in for the exchange module's trading partners: their definitions (one key=value file a
// partner, Partners\<partner id>.txt in the module's folder), identification and sending
// (sending copies the file into the partner's outgoing folder, Outgoing\<partner id>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DynamicArrayNamespace;
using Ediware;

namespace EDI_Exchange.Classes
{
    public static class TradingPartner
    {
        /// <summary>
        /// Finds the partner whose id (its file name) or else whose ReceiverID is
        /// <paramref name="id"/>; <paramref name="tp"/> stays as it is when none is found (that is
        /// logged). <paramref name="flag"/> (the program always passes true) is not needed here.
        /// </summary>
        public static bool GetTPUtilityFromID(string id, ref TradingPartnerUtility tp, bool flag)
        {
            string key = (id ?? "").Trim();
            if (!EdiExchange.EdiExchangeIsUsed || key == "")
            {
                return false;
            }
            string folder = Path.Combine(EdiExchange.Folder, "Partners");
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.txt").OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            string file = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(key, StringComparison.OrdinalIgnoreCase))
                ?? files.FirstOrDefault(f => KeyValueFile.Value(KeyValueFile.Read(f), "ReceiverID").Equals(key, StringComparison.OrdinalIgnoreCase));
            if (file == null)
            {
                ExchangeLog.Instance.LogEvent("Trading partner " + key + " is not defined in the exchange module.");
                return false;
            }
            tp = FromFile(file);
            return true;
        }

        /// <summary>
        /// Makes the path given for an outgoing file usable: a bare file name is placed in the
        /// outbox folder, and a missing folder is made. True, after an error in the log, when the
        /// path names a folder or its folder cannot be made: the caller must then abort.
        /// </summary>
        public static bool CheckPath(ref string path, string outboxDir, string fileType, string tpId, TradingPartnerUtility tp)
        {
            string target = (path ?? "").Trim().Trim('"');
            if (Path.GetDirectoryName(target) == "" && !string.IsNullOrWhiteSpace(outboxDir))
            {
                target = Path.Combine(outboxDir.Trim(), target);
            }
            if (Directory.Exists(target))
            {
                ExchangeLog.Instance.ErrorMessage("The " + fileType + " file cannot be written: " + target + " is a folder.");
                return true;
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                ExchangeLog.Instance.ErrorMessage("The " + fileType + " file cannot be written to " + target + ": " + ex.Message);
                return true;
            }
            path = target;
            return false;
        }

        /// <summary>
        /// The partner's outgoing folder (made when missing).
        /// </summary>
        internal static string OutgoingDir(TradingPartnerUtility tp)
        {
            return Directory.CreateDirectory(Path.Combine(EdiExchange.Folder, "Outgoing", tp.ToString())).FullName;
        }

        /// <summary>
        /// Keys: Type, Status (Approved, Test only, Inactive), SendMethod, ReceiverID (the id when
        /// missing), ReceiverIDQualifier, ReceiverAppCode, Version, CopyST02IntoBGN (Yes/No).
        /// </summary>
        private static TradingPartnerUtility FromFile(string file)
        {
            Dictionary<string, string> values = KeyValueFile.Read(file);
            string id = Path.GetFileNameWithoutExtension(file);
            string receiver = KeyValueFile.Value(values, "ReceiverID");
            TradingPartnerUtility tp = new TradingPartnerUtility
            {
                TradingPartnerId = id,
                Type = KeyValueFile.Value(values, "Type"),
                Status = KeyValueFile.Value(values, "Status"),
                SendMethod = KeyValueFile.Value(values, "SendMethod"),
                EdiIdentification = new EDIIdentification
                {
                    ReceiverID = receiver == "" ? id : receiver,
                    ReceiverIDQualifier = KeyValueFile.Value(values, "ReceiverIDQualifier"),
                    ReceiverAppCode = KeyValueFile.Value(values, "ReceiverAppCode"),
                    Version4010or5010 = KeyValueFile.Value(values, "Version")
                }
            };
            tp.Options.CopyST02IntoBGN = KeyValueFile.IsOn(values, "CopyST02IntoBGN");
            return tp;
        }
    }

    public class TradingPartnerOptions
    {
        public bool CopyST02IntoBGN { get; set; }
    }

    public class TradingPartnerUtility
    {
        public EDIIdentification EdiIdentification { get; set; } = new EDIIdentification();

        public string TradingPartnerId { get; set; }

        public TradingPartnerOptions Options { get; } = new TradingPartnerOptions();

        public string Type { get; set; }

        public string Status { get; set; }

        public string SendMethod { get; set; }

        public override string ToString()
        {
            return TradingPartnerId ?? "";
        }
    }

    public class EDIIdentification
    {
        public string ReceiverID { get; set; }

        public string ReceiverIDQualifier { get; set; }

        public string ReceiverAppCode { get; set; }

        public string Version4010or5010 { get; set; }
    }

    public static class SendFile
    {
        /// <summary>
        /// Sends <paramref name="content"/> (the file <paramref name="filePath"/>) to the partner by
        /// its send method: no transfer server is rebuilt, so every method copies it into the
        /// partner's outgoing folder under the file's name. The sending is written into the
        /// transmission log with the first and last record ids of <paramref name="ids"/> (fields 1
        /// and 2) and the number of member records (INS).
        /// </summary>
        public static bool SendFileResponse(TradingPartnerUtility tp, string fileType, string filePath, ref string content, DynamicArray ids)
        {
            ExchangeLog log = ExchangeLog.Instance;
            if (!EdiExchange.EdiExchangeIsUsed || tp == null || tp.ToString() == "")
            {
                log.ErrorMessage("The file cannot be sent: " + (tp == null || tp.ToString() == "" ? "no trading partner is given." : "the exchange module is not set."));
                return false;
            }
            string name = Path.GetFileName(filePath);
            try
            {
                string target = Path.Combine(TradingPartner.OutgoingDir(tp), name);
                File.WriteAllText(target, content ?? "");
                X12Text x12 = X12Text.Read(content, out _);
                int records = x12?.Segments.Count(s => s.Id == "INS") ?? 0;
                string version = x12?.Segments.FirstOrDefault(s => s.Id == "GS")?[8] ?? "";
                DateTime now = DateTime.Now;
                new TransmissionLog(EdiExchange.TransmissionLogFile).WriteRow("Sent", tp.ToString(), name, fileType, ids?.Field(1).StringValue ?? "",
                    ids?.Field(2).StringValue ?? "", records, now, now, version, true, target, "");
                log.LogEvent("\t" + name + " has been sent to trading partner " + tp + (string.IsNullOrEmpty(tp.SendMethod) ? "" : " (" + tp.SendMethod + ")")
                    + ": " + target);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                log.ErrorMessage(name + " cannot be sent to trading partner " + tp + ": " + ex.Message);
                return false;
            }
        }
    }
}
