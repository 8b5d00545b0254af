/*
 * Runs the "auto" command line against an inbox that holds two copies of the sample 834. An
 * Autoprocess.txt in the exchange folder turns on ASCII and database export. The test then checks
 * the ASCII files, the emptied inbox, the partner's Processed folder, the transmission log and the
 * enrollment rows in the run's own database. The shared DatabaseFixture supplies that database,
 * and its tables have to exist before the run exports into them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HIPAABase.License;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using MySqlConnector;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    /// <summary>
    /// auto: the inbox's files are processed with the autoprocess outputs, moved to the trading
    /// partner's processed folder and written into the transmission log (the program writes the
    /// log row along with the database export).
    /// </summary>
    [Collection(DatabaseFixture.Collection)]
    public class ExchangeAutoprocessTests
    {
        private readonly DatabaseFixture _database;

        public ExchangeAutoprocessTests(DatabaseFixture database)
        {
            _database = database;
        }

        [Fact]
        public void AutoProcessesEveryInboxFileIntoThePartnersFolderAndTheTransmissionLog()
        {
            // Drops and recreates the enrollment tables so the database export has somewhere to
            // write, whatever earlier tests left behind.
            _database.CreateTablesThroughWindow();
            Registry834 reg = Registry834.GetRegistryWrapper();
            string exchange = TestEnvironment.NewFolder("exchange");
            string ascii = TestEnvironment.NewFolder("ascii");
            string inbox = Directory.CreateDirectory(Path.Combine(exchange, "Inbox", "834")).FullName;
            File.Copy(TestEnvironment.DataFile("sample.834"), Path.Combine(inbox, "a.834"));
            File.Copy(TestEnvironment.DataFile("sample.834"), Path.Combine(inbox, "b.834"));
            File.WriteAllText(Path.Combine(exchange, "Autoprocess.txt"), "ExportToAscii=Yes\nExportToDb=Yes\nPrintForm=No\n");
            reg["EdiExchangeDir"] = exchange;
            reg["ASCIIFiles"] = ascii;
            LogUtil.NewLogItem();
            try
            {
                TestEnvironment.RunCommandLine("auto", new ProgramLicense { DatabaseIsLicensed = true });
            }
            finally
            {
                // Cleared even if the run throws, so other tests that share the settings store
                // start with no exchange folder.
                reg["EdiExchangeDir"] = null;
            }

            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());
            Assert.Equal(new[] { "a.txt", "b.txt" }, Directory.GetFiles(ascii).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Empty(Directory.GetFiles(inbox));
            string processed = Path.Combine(exchange, "Processed", "SPONSOR01", "834");
            Assert.Equal(new[] { "a.834", "b.834" }, Directory.GetFiles(processed).Select(Path.GetFileName).OrderBy(n => n));
            // Skip(1) drops the header line, and each remaining line splits into its tab-separated
            // fields.
            string[][] rows = File.ReadAllLines(Path.Combine(exchange, "TransmissionLog.txt")).Skip(1).Select(l => l.Split('\t')).ToArray();
            Assert.Equal(2, rows.Length);
            string[] ids;
            using (MySqlConnection connection = _database.Connect())
            using (MySqlDataReader reader = new MySqlCommand("SELECT ID FROM EDI_Enrollment ORDER BY ID", connection).ExecuteReader())
            {
                // Reads up to four IDs and fills in "" for any missing row, and the next assert
                // rules out a fifth. Two files with two members each must therefore give exactly
                // four rows.
                ids = Enumerable.Range(0, 4).Select(i => reader.Read() ? reader[0].ToString() : "").ToArray();
                Assert.False(reader.Read());
            }
            for (int i = 0; i < 2; i++)
            {
                string name = i == 0 ? "a.834" : "b.834";
                // File a's row must hold ids[0] and ids[1], and file b's ids[2] and ids[3]. This
                // relies on a being exported before b, so its IDs come first in ID order. Fields
                // 0, 8 and 9 are not checked.
                Assert.Equal(new[] { "Processing", "SPONSOR01", name, "834", ids[2 * i], ids[2 * i + 1], "2" }, rows[i].Skip(1).Take(7));
                Assert.Equal(new[] { "005010X220A1", "Y", Path.Combine(processed, name), "" }, rows[i].Skip(10));
            }
        }
    }
}
