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

        public static bool CheckOnComplianceOutgoingFiles => throw new NotImplementedException("issue: [exchange]");

        public static bool HaltOutgoingFiles => throw new NotImplementedException("issue: [exchange]");

        public static string GetProcessedFileDir()
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public static string GetInboxDir()
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public static string GetProcessedFileDirForTP(string tpId, string transType, TransmissionLog sql, string x)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public static void StopProcess(EdiCommands cmd)
        {
            cmd?.Stop(true);
        }

        /// <summary>
        /// True when the module needs an update before the program may run.
        /// </summary>
        public static bool CheckMissingUpdates()
        {
            return false;
        }

        public static void AutoprocessInbox(DatabaseSettings dbs, EdiCommands cmd)
        {
            throw new NotImplementedException("issue: [exchange]");
        }

        public static void AutoprocessFile(EdiCommands cmd, string path, string x, bool flag)
        {
            throw new NotImplementedException("issue: [exchange]");
        }
    }
}
