// Stand-in for the outside HIPAAUtilities.Database connection helper: opens the connection
// named by the common database settings and writes mapped values into table rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace HIPAAUtilities.Database
{
    public class DatabaseUtil
    {
        public DbProviderFactory provider;
        public DbConnection CurrentConnection;

        public DatabaseUtil(bool a, bool b, bool c)
        {
        }

        public virtual bool OpenDataConnection(bool closeConnection = false)
        {
            throw new NotImplementedException("issue: [database]");
        }

        protected bool OpenDataConnectionWithOracle(ILogUtil log, bool closeConnection)
        {
            throw new NotImplementedException("issue: [database]");
        }

        public void CloseConnection()
        {
            throw new NotImplementedException("issue: [database]");
        }

        public void CloseSQLConnection()
        {
            throw new NotImplementedException("issue: [database]");
        }

        protected static void LoadDictionary(string settingsKey, Dictionary<string, string> target, bool flag)
        {
            throw new NotImplementedException("issue: [database]");
        }

        public string GetAllFields(Dictionary<string, string> map, string idColumn)
        {
            throw new NotImplementedException("issue: [database]");
        }

        public void WriteInTableRow(DataTable table, DataRow row, Dictionary<string, string> map, string tableName, string methodName,
            string fieldName, string value, ILogUtil log, int line = 0, bool trim = true)
        {
            throw new NotImplementedException("issue: [database]");
        }

        public string GetLastID(bool tableHasPK, string tableName, string third = "")
        {
            throw new NotImplementedException("issue: [database]");
        }

        public bool ExecuteCommand(string sql, bool flag)
        {
            throw new NotImplementedException("issue: [database]");
        }
    }
}
