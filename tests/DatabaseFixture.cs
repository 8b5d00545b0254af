using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HIPAAEnrollmentMaster.Classes;
using MySqlConnector;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    /// <summary>
    /// A database of this test run's own, so that runs of other developers on the same server
    /// never meet: hipaa834_&lt;random&gt; on the server of the program's default settings
    /// (App.config), created with the latin1 character set like the program's database. The
    /// connection settings are stored and DatabaseName points at the new database; it is dropped
    /// at the end of the run. Test classes join with [Collection(DatabaseFixture.Collection)].
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Collection = "Database";

        private static readonly string[] ConnectionKeys = { "DatabaseType", "DatabaseServer", "DatabasePort", "DatabaseUser", "DatabasePassword" };

        public DatabaseFixture()
        {
            Registry834 reg = Registry834.GetRegistryWrapper();
            foreach (string key in ConnectionKeys)
            {
                reg[key] = TestEnvironment.AppSetting(key);
            }
            Name = "hipaa834_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Execute("CREATE DATABASE `" + Name + "` CHARACTER SET latin1", false);
            reg["DatabaseName"] = Name;
        }

        public string Name { get; }

        /// <summary>
        /// Runs a statement, in the test database unless told otherwise.
        /// </summary>
        public void Execute(string sql, bool inDatabase = true)
        {
            using (MySqlConnection connection = Connect(inDatabase))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// An open connection to the test database, for reading rows back.
        /// </summary>
        public MySqlConnection Connect(bool inDatabase = true)
        {
            Registry834 reg = Registry834.GetRegistryWrapper();
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = reg.RegistryValue("DatabaseServer"),
                Port = uint.Parse(reg.RegistryValue("DatabasePort")),
                UserID = reg.RegistryValue("DatabaseUser"),
                Password = reg.RegistryValue("DatabasePassword"),
                Database = inDatabase ? Name : ""
            };
            MySqlConnection connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Makes the tables anew through the Create Tables window, which stores their column maps:
        /// the first three tabs are the enrollment tables, the fourth the company table.
        /// </summary>
        public void CreateTablesThroughWindow(int tabs = 3)
        {
            Registry834 reg = Registry834.GetRegistryWrapper();
            Execute("DROP TABLE IF EXISTS EDI_Enrollment, EDI_Benefits, EDI_ReportingCategories, COMPANY_SETUP");
            reg["EnrollmentHeader"] = "EDI_Enrollment";
            reg["EnrollmentDetail"] = "EDI_Benefits";
            reg["ReportingCategories"] = "EDI_ReportingCategories";
            foreach (string key in new[] { "EnrollmentFields", "EnrollmentDetailFields", "ReportingCategoriesFields" })
            {
                reg[key] = null;
            }
            using (Frm834CreateTable form = new Frm834CreateTable("SQL Server"))
            {
                form.Show();
                TabControl tabControl = form.Controls.OfType<TabControl>().Single();
                foreach (TabPage tab in tabControl.TabPages.Cast<TabPage>().Take(tabs))
                {
                    tabControl.SelectedTab = tab;
                    tab.Controls.Find("cmdCreate", true).OfType<Button>().Single().PerformClick();
                }
            }
        }

        public void Dispose()
        {
            MySqlConnection.ClearAllPools();
            Execute("DROP DATABASE IF EXISTS `" + Name + "`", false);
        }
    }

    [CollectionDefinition(DatabaseFixture.Collection)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
