// Stand-in for SQL Server's data provider, which cannot be had here: the "SQL Server" database
// type is served by MariaDB through MySqlConnector. Each session runs with sql_mode MSSQL (names
// may be quoted in [brackets]) and with InnoDB's strict row-size check off, so that a wide table
// is refused only for a row that does not fit, as SQL Server does. The T-SQL forms that MariaDB
// lacks are rewritten just before a command runs: "SELECT TOP n ..." becomes "SELECT ... LIMIT n"
// and "IDENTITY(seed, step)" becomes AUTO_INCREMENT. The SQL the program builds stays as it is.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace HIPAAUtilities.Database
{
    /// <summary>
    /// The provider of the "SQL Server" database type.
    /// </summary>
    internal sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlServerConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlServerCommand();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new SqlServerDataAdapter();
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new SqlServerCommandBuilder();
        }
    }

    /// <summary>
    /// A MariaDB session that speaks the program's T-SQL.
    /// </summary>
    internal sealed class SqlServerConnection : DbConnection
    {
        /// <summary>
        /// MSSQL brings the [] quoting; strict mode makes a value that does not fit an error,
        /// as on SQL Server.
        /// </summary>
        private const string SessionSettings = "SET SESSION sql_mode = 'MSSQL,STRICT_TRANS_TABLES', SESSION innodb_strict_mode = OFF";

        public SqlServerConnection()
        {
            Inner = new MySqlConnection();
        }

        public MySqlConnection Inner { get; }

        public override string ConnectionString
        {
            get => Inner.ConnectionString;
            set => Inner.ConnectionString = value;
        }

        public override string Database => Inner.Database;

        public override string DataSource => Inner.DataSource;

        public override string ServerVersion => Inner.ServerVersion;

        public override ConnectionState State => Inner.State;

        protected override DbProviderFactory DbProviderFactory => SqlServerFactory.Instance;

        public override void Open()
        {
            Inner.Open();
            using (MySqlCommand command = Inner.CreateCommand())
            {
                command.CommandText = SessionSettings;
                command.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            Inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return Inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlServerCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A command whose text is kept as the program gave it and rewritten when it runs.
    /// </summary>
    internal sealed class SqlServerCommand : DbCommand
    {
        private readonly MySqlCommand _inner = new MySqlCommand();
        private SqlServerConnection _connection;
        private string _commandText = "";

        public override string CommandText
        {
            get => _commandText;
            set => _commandText = value ?? "";
        }

        public override int CommandTimeout
        {
            get => _inner.CommandTimeout;
            set => _inner.CommandTimeout = value;
        }

        public override CommandType CommandType
        {
            get => _inner.CommandType;
            set => _inner.CommandType = value;
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get => _inner.UpdatedRowSource;
            set => _inner.UpdatedRowSource = value;
        }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (SqlServerConnection)value;
                _inner.Connection = _connection?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get => _inner.Transaction;
            set => _inner.Transaction = (MySqlTransaction)value;
        }

        public override void Cancel()
        {
            _inner.Cancel();
        }

        public override void Prepare()
        {
            _inner.CommandText = TSql.Rewrite(_commandText);
            _inner.Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            return _inner.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _inner.CommandText = TSql.Rewrite(_commandText);
            return _inner.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            _inner.CommandText = TSql.Rewrite(_commandText);
            return _inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            _inner.CommandText = TSql.Rewrite(_commandText);
            return _inner.ExecuteScalar();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    internal sealed class SqlServerDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Raised before each row is sent; the command builder fills in missing commands here.
        /// </summary>
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            RowUpdating?.Invoke(this, value);
        }
    }

    /// <summary>
    /// Builds INSERT, UPDATE and DELETE commands from the adapter's SELECT, with [quoted] names
    /// and @p1, @p2, ... parameters. The parameters take their types from the row values.
    /// </summary>
    internal sealed class SqlServerCommandBuilder : DbCommandBuilder
    {
        public SqlServerCommandBuilder()
        {
            QuotePrefix = "[";
            QuoteSuffix = "]";
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            SqlServerDataAdapter sqlAdapter = (SqlServerDataAdapter)adapter;
            if (adapter == DataAdapter)
            {
                sqlAdapter.RowUpdating -= OnRowUpdating;
            }
            else
            {
                sqlAdapter.RowUpdating += OnRowUpdating;
            }
        }

        private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
        {
            RowUpdatingHandler(e);
        }
    }

    /// <summary>
    /// Turns the T-SQL forms that MariaDB lacks into MariaDB's own. Text in quotes, [names] and
    /// comments is never touched.
    /// </summary>
    internal static class TSql
    {
        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))\s+",
            RegexOptions.IgnoreCase);
        private static readonly Regex Identity = new Regex(@"(?<![@\w])IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// "SELECT TOP n" at the start of the statement loses its TOP and the statement ends in
        /// "LIMIT n"; IDENTITY(seed, step) becomes AUTO_INCREMENT (MariaDB counts from 1 by 1).
        /// </summary>
        public static string Rewrite(string sql)
        {
            List<KeyValuePair<string, bool>> parts = Split(sql);
            string limit = null;
            StringBuilder result = new StringBuilder(sql.Length + 16);
            for (int i = 0; i < parts.Count; i++)
            {
                string text = parts[i].Key;
                if (parts[i].Value)
                {
                    if (i == 0)
                    {
                        Match top = Top.Match(text);
                        if (top.Success)
                        {
                            limit = top.Groups[2].Success ? top.Groups[2].Value : top.Groups[3].Value;
                            text = top.Groups[1].Value + text.Substring(top.Length);
                        }
                    }
                    text = Identity.Replace(text, "AUTO_INCREMENT");
                }
                result.Append(text);
            }
            if (limit != null)
            {
                string statement = result.ToString().TrimEnd();
                bool semicolon = statement.EndsWith(";", StringComparison.Ordinal);
                statement = statement.TrimEnd(';').TrimEnd();
                return statement + " LIMIT " + limit + (semicolon ? ";" : "");
            }
            return result.ToString();
        }

        /// <summary>
        /// The text cut into code (true) and quoted or commented pieces (false).
        /// </summary>
        private static List<KeyValuePair<string, bool>> Split(string sql)
        {
            List<KeyValuePair<string, bool>> parts = new List<KeyValuePair<string, bool>>();
            int start = 0;
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int end;
                if (c == '\'' || c == '"' || c == '`' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    end = i + 1;
                    while (end < sql.Length)
                    {
                        if (sql[end] == close)
                        {
                            // A doubled closing character stands for itself.
                            if (end + 1 < sql.Length && sql[end + 1] == close)
                            {
                                end += 2;
                                continue;
                            }
                            break;
                        }
                        if (sql[end] == '\\' && c != '[')
                        {
                            end++;
                        }
                        end++;
                    }
                    end = Math.Min(end + 1, sql.Length);
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length : end;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                }
                else
                {
                    i++;
                    continue;
                }
                if (i > start)
                {
                    parts.Add(new KeyValuePair<string, bool>(sql.Substring(start, i - start), true));
                }
                parts.Add(new KeyValuePair<string, bool>(sql.Substring(i, end - i), false));
                start = i = end;
            }
            if (start < sql.Length || parts.Count == 0)
            {
                parts.Add(new KeyValuePair<string, bool>(sql.Substring(start), true));
            }
            return parts;
        }
    }
}
