// Stand-in for the outside HIPAAUtilities script tab: shows the CREATE TABLE script of one
// table for the chosen database type and creates the table on the configured connection. The
// scripts are files Scripts\<script name>_<dialect>.sql in the program's folder; the dialects
// are SQLServerSuffix (SQL Server), MySQL (MySQL/Generic), Oracle and DB2.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HIPAABase.Messages;
using HIPAAUtilities.Database;

namespace HIPAAUtilities
{
    public class ScriptControl : UserControl
    {
        private const string GenericSuffix = "MySQL";
        private const string OracleSuffix = "Oracle";
        private const string Db2Suffix = "DB2";

        private readonly string _caption;
        private readonly string _scriptName;
        private readonly Func<bool> _sqlChecked;
        private readonly Func<bool> _odbcChecked;
        private readonly Func<bool> _oracleChecked;
        private readonly Func<bool> _db2Checked;
        private readonly string _fieldsSettingsKey;
        private readonly RegistryUtil _reg;

        private readonly Label _lblScript;
        private readonly TextBox _txtScript;
        private readonly Button _cmdCreate;

        /// <summary>
        /// A tab for the table; when fieldsSettingsKey is given, creating the table stores its
        /// column map (every column under its own name) under that key of reg.
        /// </summary>
        public ScriptControl(string tableName, string caption, string scriptName, Func<bool> sqlChecked, Func<bool> odbcChecked,
            Func<bool> oracleChecked, Func<bool> db2Checked, string fieldsSettingsKey, RegistryUtil reg)
        {
            TableName = tableName;
            _caption = caption;
            _scriptName = scriptName;
            _sqlChecked = sqlChecked;
            _odbcChecked = odbcChecked;
            _oracleChecked = oracleChecked;
            _db2Checked = db2Checked;
            _fieldsSettingsKey = fieldsSettingsKey;
            _reg = reg;

            _lblScript = new Label
            {
                Name = "lblScript",
                Dock = DockStyle.Top,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = caption
            };
            _txtScript = new TextBox
            {
                Name = "txtScript",
                Dock = DockStyle.Fill,
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Font = new Font(FontFamily.GenericMonospace, 9f)
            };
            _cmdCreate = new Button
            {
                Name = "cmdCreate",
                Dock = DockStyle.Bottom,
                Height = 28,
                Text = "Create Table"
            };
            _cmdCreate.Click += CmdCreate_Click;
            Controls.Add(_txtScript);
            Controls.Add(_lblScript);
            Controls.Add(_cmdCreate);
        }

        /// <summary>
        /// A tab whose script is named after the table.
        /// </summary>
        public ScriptControl(string tableName, string caption, Func<bool> sqlChecked, Func<bool> odbcChecked,
            Func<bool> oracleChecked, Func<bool> db2Checked, string fieldsSettingsKey, RegistryUtil reg)
            : this(tableName, caption, tableName, sqlChecked, odbcChecked, oracleChecked, db2Checked, fieldsSettingsKey, reg)
        {
        }

        /// <summary>
        /// The script-name suffix of the SQL Server dialect.
        /// </summary>
        public string SQLServerSuffix { get; set; } = "SQLServer";

        public string TableName { get; }

        /// <summary>
        /// Shows the script of the dialect whose option is checked. The program calls it with
        /// (false, ""); what the arguments select in the original library is not visible, and
        /// this stand-in always loads the shipped script.
        /// </summary>
        public void LoadScript(bool a, string b)
        {
            string path = ScriptPath();
            if (File.Exists(path))
            {
                _txtScript.Text = File.ReadAllText(path).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                _lblScript.Text = _caption + ": " + Path.GetFileName(path);
                _cmdCreate.Enabled = true;
            }
            else
            {
                _txtScript.Text = "";
                _lblScript.Text = _caption + ": the script " + path + " is missing.";
                _cmdCreate.Enabled = false;
            }
        }

        private string ScriptPath()
        {
            string suffix = SQLServerSuffix;
            if (_odbcChecked != null && _odbcChecked())
            {
                suffix = GenericSuffix;
            }
            else if (_oracleChecked != null && _oracleChecked())
            {
                suffix = OracleSuffix;
            }
            else if (_db2Checked != null && _db2Checked())
            {
                suffix = Db2Suffix;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", _scriptName + "_" + suffix + ".sql");
        }

        /// <summary>
        /// Runs the script as shown on the configured connection, then stores the table's
        /// column map when a settings key was given.
        /// </summary>
        private void CmdCreate_Click(object sender, EventArgs e)
        {
            MessageLog log = new MessageLog();
            ScriptDatabase db = new ScriptDatabase();
            try
            {
                if (!db.Open(log))
                {
                    return;
                }
                using (DbCommand command = db.CurrentConnection.CreateCommand())
                {
                    command.CommandText = _txtScript.Text;
                    command.ExecuteNonQuery();
                }
                if (!string.IsNullOrEmpty(_fieldsSettingsKey) && _reg != null)
                {
                    _reg[_fieldsSettingsKey] = string.Join(";", TableColumns(db).Select(c => c + "=" + c));
                }
                HIPAAMessageBox.ShowSuccess("The table " + TableName + " has been created.", "Create SQL Tables");
            }
            catch (Exception ex)
            {
                HIPAAMessageBox.ShowError(LogUtil.MessageFromException(ex), "Create SQL Tables");
            }
            finally
            {
                db.CloseConnection();
                db.CurrentConnection?.Dispose();
            }
        }

        private IEnumerable<string> TableColumns(ScriptDatabase db)
        {
            using (DbCommand command = db.CurrentConnection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM [" + TableName.Replace("]", "]]") + "] WHERE 1=0";
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    return Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                }
            }
        }

        private sealed class ScriptDatabase : DatabaseUtil
        {
            public ScriptDatabase()
                : base(false, false, false)
            {
            }

            public bool Open(ILogUtil log)
            {
                return OpenDataConnectionWithOracle(log, false);
            }
        }

        /// <summary>
        /// Shows the connection errors in message boxes.
        /// </summary>
        private sealed class MessageLog : ILogUtil
        {
            public void ErrorMessage(string text)
            {
                HIPAAMessageBox.ShowError(text, "Create SQL Tables");
            }

            public void ErrorMessage(Exception e)
            {
                ErrorMessage(LogUtil.MessageFromException(e));
            }

            public void LogEvent(string text)
            {
            }
        }
    }
}
