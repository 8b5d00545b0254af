// Stand-in for the outside HIPAAUtilities script tab: shows the CREATE TABLE script of one
// table for the chosen database type and creates the table on the configured connection.
using System;
using System.Windows.Forms;

namespace HIPAAUtilities
{
    public class ScriptControl : UserControl
    {
        public ScriptControl(string tableName, string caption, string scriptName, Func<bool> sqlChecked, Func<bool> odbcChecked,
            Func<bool> oracleChecked, Func<bool> db2Checked, string fieldsSettingsKey, RegistryUtil reg)
        {
            throw new NotImplementedException("issue: [database]");
        }

        public ScriptControl(string tableName, string caption, Func<bool> sqlChecked, Func<bool> odbcChecked,
            Func<bool> oracleChecked, Func<bool> db2Checked, string fieldsSettingsKey, RegistryUtil reg)
            : this(tableName, caption, tableName, sqlChecked, odbcChecked, oracleChecked, db2Checked, fieldsSettingsKey, reg)
        {
        }

        public string SQLServerSuffix { get; set; }

        public string TableName { get; }

        public void LoadScript(bool a, string b)
        {
            throw new NotImplementedException("issue: [database]");
        }
    }
}
