// Stand-in for the maker's exchange module (another program): it is used when the setting
// EdiExchangeDir names its folder. Under that folder live the inbox (Inbox\834), the processed
// folders per trading partner, the partners' definitions, the transmission log and the
// partners' outgoing folders. No transfer server is rebuilt.
using System;
using System.IO;
using HIPAAUtilities;

namespace EDI_Exchange.Classes
{
    public static class EdiExchange
    {
        /// <summary>
        /// The exchange module's folder, or "" when the module is not used.
        /// </summary>
        public static string Folder => RegistryUtil.GetRegistryWrapper()?.RegistryValue("EdiExchangeDir").Trim() ?? "";

        public static bool EdiExchangeIsUsed => Folder != "";

        /// <summary>
        /// The module's options file (Settings.txt in its folder).
        /// </summary>
        internal static string SettingsFile => Path.Combine(Folder, "Settings.txt");

        /// <summary>
        /// The transmission log (TransmissionLog.txt in the module's folder).
        /// </summary>
        internal static string TransmissionLogFile => Path.Combine(Folder, "TransmissionLog.txt");

        /// <summary>
        /// Setting CheckOutgoingFiles: the records of a created 834 are checked on compliance.
        /// </summary>
        public static bool CheckOnComplianceOutgoingFiles => EdiExchangeIsUsed && KeyValueFile.IsOn(KeyValueFile.Read(SettingsFile), "CheckOutgoingFiles");

        /// <summary>
        /// Setting HaltOutgoingFiles: records that fail the check are left out of the created 834.
        /// </summary>
        public static bool HaltOutgoingFiles => EdiExchangeIsUsed && KeyValueFile.IsOn(KeyValueFile.Read(SettingsFile), "HaltOutgoingFiles");

        /// <summary>
        /// The folder for processed files whose trading partner is not known.
        /// </summary>
        public static string GetProcessedFileDir()
        {
            return Folder == "" ? "" : Directory.CreateDirectory(Path.Combine(Folder, "Processed")).FullName;
        }

        /// <summary>
        /// The inbox; files arrive in a subfolder per transaction type (Inbox\834).
        /// </summary>
        public static string GetInboxDir()
        {
            return Folder == "" ? "" : Directory.CreateDirectory(Path.Combine(Folder, "Inbox")).FullName;
        }

        /// <summary>
        /// The processed folder of a trading partner for a transaction type:
        /// Processed\&lt;partner id&gt;\&lt;type&gt;; without a partner id, the common processed folder.
        /// The stand-in keeps no folder settings in the transmission log, so <paramref name="transmissionLog"/>
        /// and <paramref name="x"/> (the program passes "") are not needed.
        /// </summary>
        public static string GetProcessedFileDirForTP(string tpId, string transType, TransmissionLog transmissionLog, string x)
        {
            if (Folder == "")
            {
                return "";
            }
            if (string.IsNullOrWhiteSpace(tpId))
            {
                return GetProcessedFileDir();
            }
            string name = tpId.Trim();
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return Directory.CreateDirectory(Path.Combine(Folder, "Processed", name, transType)).FullName;
        }

        /// <summary>
        /// Stops a run: the command's processing and a compliance check in progress.
        /// </summary>
        public static void StopProcess(EdiCommands cmd)
        {
            ComplianceCheck.StopProcess = true;
            cmd?.Stop(true);
        }

        /// <summary>
        /// True when the module needs an update before the program may run.
        /// </summary>
        public static bool CheckMissingUpdates()
        {
            return false;
        }

        /// <summary>
        /// Processes every file of the inbox's 834 folder with the autoprocess settings. The
        /// stand-in keeps its data in plain files, so the database settings are not needed.
        /// </summary>
        public static void AutoprocessInbox(DatabaseSettings dbs, EdiCommands cmd)
        {
            if (!CheckIsUsed())
            {
                return;
            }
            Directory.CreateDirectory(Path.Combine(GetInboxDir(), "834"));
            cmd.Autoprocess();
        }

        /// <summary>
        /// Processes one file with the autoprocess settings; <paramref name="x"/> and
        /// <paramref name="flag"/> (the program passes "" and false) are not needed here.
        /// </summary>
        public static void AutoprocessFile(EdiCommands cmd, string path, string x, bool flag)
        {
            if (!CheckIsUsed())
            {
                return;
            }
            cmd.AutoprocessOneFile(path);
        }

        private static bool CheckIsUsed()
        {
            if (EdiExchangeIsUsed)
            {
                return true;
            }
            ExchangeLog.Instance.ErrorMessage("The exchange module is not set: the setting EdiExchangeDir names no folder.");
            return false;
        }
    }
}
