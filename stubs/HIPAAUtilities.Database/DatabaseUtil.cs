// Stand-in for the outside HIPAAUtilities.Database connection helper: opens the connection
// named by the common database settings and writes mapped values into table rows. Of the
// database types only "SQL Server" can be served here (by MariaDB, see SqlServerOverMariaDb.cs).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using MySqlConnector;

namespace HIPAAUtilities.Database
{
    public class DatabaseUtil
    {
        public DbProviderFactory provider;
        public DbConnection CurrentConnection;
        private ILogUtil _log;

        /// <summary>
        /// The program passes false for all three flags; what they select in the original library
        /// is not visible, and none of them changes what this stand-in does.
        /// </summary>
        public DatabaseUtil(bool flag1, bool flag2, bool flag3)
        {
        }

        /// <summary>
        /// Opens the connection without a program log; a failure is written to the error output.
        /// </summary>
        public virtual bool OpenDataConnection(bool closeConnection = false)
        {
            return OpenDataConnectionWithOracle(null, closeConnection);
        }

        /// <summary>
        /// Opens CurrentConnection from the common database settings and sets the provider of their
        /// database type. An open connection is kept unless closeConnection asks to close it and
        /// open anew. Failures are logged and give false.
        /// </summary>
        protected bool OpenDataConnectionWithOracle(ILogUtil log, bool closeConnection)
        {
            _log = log;
            try
            {
                if (CurrentConnection != null && CurrentConnection.State == ConnectionState.Open)
                {
                    if (!closeConnection)
                    {
                        return true;
                    }
                    CloseConnection();
                }
                DatabaseSettings settings = DatabaseSettings.GetCommonDatabaseSettings("");
                if (!settings.IsSqlServer)
                {
                    Error("Can not connect to a database: the database type '" + settings.DatabaseType + "' is not available.");
                    return false;
                }
                MySqlConnectionStringBuilder connectionString = new MySqlConnectionStringBuilder
                {
                    Server = settings.Server,
                    Database = settings.DatabaseName,
                    UserID = settings.User,
                    Password = settings.Password
                };
                if (settings.Port != 0)
                {
                    connectionString.Port = settings.Port;
                }
                provider = SqlServerFactory.Instance;
                CurrentConnection?.Dispose();
                CurrentConnection = provider.CreateConnection();
                CurrentConnection.ConnectionString = connectionString.ConnectionString;
                CurrentConnection.Open();
                return true;
            }
            catch (Exception ex)
            {
                Error("Can not connect to a database!" + Environment.NewLine + LogUtil.MessageFromException(ex));
                return false;
            }
        }

        /// <summary>
        /// Closes the connection; one that is closed already or was never opened is left alone.
        /// </summary>
        public void CloseConnection()
        {
            if (CurrentConnection != null && CurrentConnection.State != ConnectionState.Closed)
            {
                CurrentConnection.Close();
            }
        }

        public void CloseSQLConnection()
        {
            CloseConnection();
        }

        /// <summary>
        /// Fills target with the column map stored under the settings key: entries
        /// "LogicalName=ColumnName" separated by ';' (white space around them is ignored). Entries
        /// without '=' or without a column are left out. Unless append is set, target is emptied
        /// first.
        /// </summary>
        protected static void LoadDictionary(string settingsKey, Dictionary<string, string> target, bool append)
        {
            if (!append)
            {
                target.Clear();
            }
            string stored = RegistryUtil.GetRegistryWrapper().RegistryValue(settingsKey);
            foreach (string entry in stored.Split(';'))
            {
                int equals = entry.IndexOf('=');
                if (equals < 0)
                {
                    continue;
                }
                string logical = entry.Substring(0, equals).Trim();
                string column = entry.Substring(equals + 1).Trim();
                if (logical != "" && column != "")
                {
                    target[logical] = column;
                }
            }
        }

        /// <summary>
        /// The SELECT list of the mapped columns: the ID column first, then every other mapped
        /// column once, each in [brackets].
        /// </summary>
        public string GetAllFields(Dictionary<string, string> map, string idColumn)
        {
            List<string> columns = new List<string> { idColumn };
            foreach (string column in map.Values)
            {
                if (!columns.Contains(column, StringComparer.OrdinalIgnoreCase))
                {
                    columns.Add(column);
                }
            }
            return string.Join(", ", columns.Select(c => "[" + c.Replace("]", "]]") + "]"));
        }

        /// <summary>
        /// Puts a value into the row's column that the map gives for the logical field name; a
        /// name that is not mapped, or whose column the table lacks, is passed over. The value is
        /// trimmed when asked, an empty value is stored as NULL, and any other is converted to the
        /// column's type (invariant forms first, then the current culture's). A value that cannot
        /// be converted or is longer than the column allows is logged and not stored.
        /// </summary>
        public void WriteInTableRow(DataTable table, DataRow row, Dictionary<string, string> map, string tableName, string methodName,
            string fieldName, string value, ILogUtil log, int line = 0, bool trim = true)
        {
            if (!map.TryGetValue(fieldName, out string columnName) || !table.Columns.Contains(columnName))
            {
                return;
            }
            DataColumn column = table.Columns[columnName];
            string text = value ?? "";
            if (trim)
            {
                text = text.Trim();
            }
            string where = "Table '" + tableName + "', column '" + column.ColumnName + "' (" + methodName
                + (line > 0 ? ", line " + line : "") + "): ";
            try
            {
                if (text == "")
                {
                    row[column] = DBNull.Value;
                }
                else if (column.DataType == typeof(string))
                {
                    if (column.MaxLength > 0 && text.Length > column.MaxLength)
                    {
                        log.ErrorMessage(where + "the value '" + text + "' is longer than " + column.MaxLength + " characters.");
                        return;
                    }
                    row[column] = text;
                }
                else
                {
                    row[column] = Convert(text, column.DataType);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                log.ErrorMessage(where + "the value '" + text + "' can not be stored: " + ex.Message);
            }
        }

        /// <summary>
        /// The identity of the row just inserted on CurrentConnection, or "" when the table has no
        /// key (then no identity can be read back) or none is known. The third argument is not
        /// used here; the program passes "".
        /// </summary>
        public string GetLastID(bool tableHasPK, string tableName, string third = "")
        {
            if (!tableHasPK || CurrentConnection == null || CurrentConnection.State != ConnectionState.Open)
            {
                return "";
            }
            try
            {
                using (DbCommand command = CurrentConnection.CreateCommand())
                {
                    // MariaDB's form of SQL Server's SCOPE_IDENTITY(): kept per session.
                    command.CommandText = "SELECT LAST_INSERT_ID()";
                    object id = command.ExecuteScalar();
                    string text = id == null || id is DBNull ? "" : System.Convert.ToString(id, CultureInfo.InvariantCulture);
                    return text == "0" ? "" : text;
                }
            }
            catch (Exception ex)
            {
                Error("Can not read the ID of the new row in '" + tableName + "': " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Runs one statement on the connection, opening it when needed; unless
        /// keepConnectionOpen is set the connection is closed afterwards. Failures are logged and
        /// give false.
        /// </summary>
        public bool ExecuteCommand(string sql, bool keepConnectionOpen)
        {
            try
            {
                if ((CurrentConnection == null || CurrentConnection.State != ConnectionState.Open) && !OpenDataConnectionWithOracle(_log, false))
                {
                    return false;
                }
                using (DbCommand command = CurrentConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                Error(ex.Message + Environment.NewLine + sql);
                return false;
            }
            finally
            {
                if (!keepConnectionOpen)
                {
                    CloseConnection();
                }
            }
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out TimeSpan time) ? time : TimeSpan.Parse(text, CultureInfo.CurrentCulture);
            }
            try
            {
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return System.Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
            }
        }

        private void Error(string text)
        {
            if (_log != null)
            {
                _log.ErrorMessage(text);
            }
            else
            {
                Console.Error.WriteLine(text);
            }
        }
    }
}
