// Stand-in for the outside HIPAAUtilities database settings: the common connection settings
// (keys DatabaseType, DatabaseServer, DatabasePort, DatabaseName, DatabaseUser and
// DatabasePassword, registered by RegistryUtil.CommonDatabaseKeys).
using HIPAABase.Common;

namespace HIPAAUtilities
{
    public class DatabaseSettings
    {
        /// <summary>
        /// The database type that an empty DatabaseType setting stands for.
        /// </summary>
        internal const string SqlServerType = "SQL Server";

        /// <summary>
        /// Whether the program offers Oracle; no Oracle client is available here.
        /// </summary>
        public static bool OracleIsSupported { get; set; }

        /// <summary>
        /// Whether the program offers DB2; no DB2 client is available here.
        /// </summary>
        public static bool Db2IsSupported { get; set; }

        internal string DatabaseType { get; private set; }

        internal string Server { get; private set; }

        /// <summary>
        /// The port, 0 for the server's default.
        /// </summary>
        internal uint Port { get; private set; }

        internal string DatabaseName { get; private set; }

        internal string User { get; private set; }

        /// <summary>
        /// The plain password; the stored one may be protected.
        /// </summary>
        internal string Password { get; private set; }

        /// <summary>
        /// True for the "SQL Server" type (an empty type included).
        /// </summary>
        internal bool IsSqlServer => DatabaseType == "" || DatabaseType.Contains(SqlServerType);

        /// <summary>
        /// The connection settings stored under the keys that begin with the given name; "" gives
        /// the common ones.
        /// </summary>
        public static DatabaseSettings GetCommonDatabaseSettings(string name)
        {
            RegistryUtil reg = RegistryUtil.GetRegistryWrapper();
            string prefix = name ?? "";
            uint.TryParse(reg.RegistryValue(prefix + "DatabasePort").Trim(), out uint port);
            return new DatabaseSettings
            {
                DatabaseType = reg.RegistryValue(prefix + "DatabaseType").Trim(),
                Server = reg.RegistryValue(prefix + "DatabaseServer").Trim(),
                Port = port,
                DatabaseName = reg.RegistryValue(prefix + "DatabaseName").Trim(),
                User = reg.RegistryValue(prefix + "DatabaseUser").Trim(),
                Password = HandlingPBKDF2.Unprotect(reg.RegistryValue(prefix + "DatabasePassword"))
            };
        }
    }
}
