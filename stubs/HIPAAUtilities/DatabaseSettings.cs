// Stand-in for the outside HIPAAUtilities database settings: the common connection settings.
using System;

namespace HIPAAUtilities
{
    public class DatabaseSettings
    {
        public static bool OracleIsSupported { get; set; }

        public static bool Db2IsSupported { get; set; }

        public static DatabaseSettings GetCommonDatabaseSettings(string name)
        {
            throw new NotImplementedException("issue: [database]");
        }
    }
}
