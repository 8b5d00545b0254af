/*
 * Tests the EDI action, which selects EDI_Enrollment rows with a SQL query, joins in data from the
 * other tables such as EDI_Benefits and EDI_ReportingCategories, and writes an 834 interchange to
 * OutboxDir. Each test first calls ExportSample, which rebuilds the tables and loads the sample
 * file through the X action. It then edits rows or registry settings, runs "query,EDI[,file
 * name[,partner]]" on the command line, and checks the log and the written segments. Helpers split
 * a written file into segments, check each SE count, and read a file back through Handler834 so
 * that the export and the reread can be compared field by field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HIPAABase.License;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using MySqlConnector;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share a single DatabaseFixture and do not run in parallel with
    /// each other, which matters because each test rebuilds the same tables.
    /// </summary>
    [Collection(DatabaseFixture.Collection)]
    public class CreateEdiTests
    {
        /// <summary>
        /// The member fields that a new file may not carry over: the envelope (1, 14), the file
        /// name (12) and the new BGN reference, date and time (21-23).
        /// </summary>
        private static readonly int[] EnvelopeFields = { 1, 12, 14, 21, 22, 23 };

        /// <summary>
        /// Supplied by xUnit through the constructor; its Execute, Connect and
        /// CreateTablesThroughWindow methods are the tests' only way into the database.
        /// </summary>
        private readonly DatabaseFixture _database;

        public CreateEdiTests(DatabaseFixture database)
        {
            _database = database;
        }

        [Fact]
        public void EdiModeBuildsOneInterchangeOfTheSelectedMembersThatReadsBackAsTheyWereExported()
        {
            ExportSample();
            string outbox = TestEnvironment.NewFolder("outbox");
            Registry834.GetRegistryWrapper()["OutboxDir"] = outbox;

            LogUtil.NewLogItem();
            // Query, action and output file name are separated by commas; the query picks both
            // sample members by their master policy number.
            TestEnvironment.RunCommandLine("SELECT * FROM EDI_Enrollment WHERE MasterPolicyNumber = 'POLICY123',EDI,members.834");

            string log = Log834.GetLog().ItemLogStringValue();
            Assert.DoesNotContain("Error", log);
            Assert.Contains("Number of Records: 2", log);
            string output = Path.Combine(outbox, "members.834");
            // Splits on '~' and then '*' into element arrays; trimming and the empty filter drop
            // the line breaks and the empty piece after the last terminator.
            List<string[]> segments = File.ReadAllText(output).Split('~').Select(s => s.Trim()).Where(s => s != "").Select(s => s.Split('*')).ToList();
            Assert.Equal(new[] { "ISA", "GS", "ST" }, segments.Take(3).Select(s => s[0]));
            Assert.Equal(new[] { "SE", "GE", "IEA" }, segments.Skip(segments.Count - 3).Select(s => s[0]));
            // Exactly one ST: all selected members go into one transaction set.
            Assert.Single(segments, s => s[0] == "ST");
            // SE01 counts every segment except ISA, GS, GE and IEA; for example, 30 segments in
            // the file give SE01 = 26.
            Assert.Equal((segments.Count - 4).ToString(), segments[segments.Count - 3][1]);
            // GE has one set and repeats the GS06 control number; IEA has one group and repeats
            // ISA13.
            Assert.Equal(new[] { "1", segments[1][6] }, segments[segments.Count - 2].Skip(1));
            Assert.Equal(new[] { "1", segments[0][13] }, segments[segments.Count - 1].Skip(1));

            // The original sample and the written file go through the same reader, so both sides
            // are field arrays with the same layout.
            List<string[]> expected = Members(TestEnvironment.DataFile("sample.834"));
            List<string[]> actual = Members(output);
            Assert.Equal(2, actual.Count);
            // Members are compared in order, so the written file must keep the
            // subscriber-then-dependent order of the sample.
            for (int m = 0; m < expected.Count; m++)
            {
                Assert.Equal(Comparable(expected[m]), Comparable(actual[m]));
            }
        }

        [Fact]
        public void SetCompanyNamesTheDefaultFileAndSendsAsThatCompany()
        {
            ExportSample();
            // Two company rows; setcompany 2 is expected to select Acme, the second one inserted.
            _database.Execute("INSERT INTO COMPANY_SETUP (Name, FileID, SenderIDQualifier, SenderID, ApplicationSenderCode) "
                + "VALUES ('Other', 'OTHER', '', '', ''), ('Acme', 'ACME', '30', '123456789', 'ACMEAPP')");
            string outbox = TestEnvironment.NewFolder("outbox");
            Registry834.GetRegistryWrapper()["OutboxDir"] = outbox;

            LogUtil.NewLogItem();
            // setcompany runs as a command of its own; the next run gives no file name, so the
            // name and sender come from the stored company.
            TestEnvironment.RunCommandLine("setcompany 2");
            TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI");

            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());
            string file = Assert.Single(Directory.GetFiles(outbox));
            // The default file name starts with the company's FileID.
            Assert.StartsWith("ACME_RECEIVER_834_", Path.GetFileName(file));
            string[] isa = File.ReadAllText(file).Split('~')[0].Split('*');
            string[] gs = File.ReadAllText(file).Split('~')[1].Trim().Split('*');
            // ISA05 and ISA06 come from the company row, with ISA06 padded to its fixed 15
            // characters; GS02 is the company's application sender code.
            Assert.Equal(new[] { "30", "123456789      " }, new[] { isa[5], isa[6] });
            Assert.Equal("ACMEAPP", gs[2]);
        }

        [Fact]
        public void AnFtpPartnerIsTheReceiverAndGetsTheFileSentThroughTheExchange()
        {
            ExportSample();
            Registry834 reg = Registry834.GetRegistryWrapper();
            string exchange = TestEnvironment.NewFolder("exchange");
            Directory.CreateDirectory(Path.Combine(exchange, "Partners"));
            // Partner settings are key=value lines in Partners/<partner>.txt; this partner sends
            // by FTP and sets a receiver qualifier and an application code.
            File.WriteAllLines(Path.Combine(exchange, "Partners", "PAYER01.txt"),
                new[] { "Status=Approved", "SendMethod=FTP", "ReceiverIDQualifier=30", "ReceiverAppCode=PAYERAPP" });
            string outbox = TestEnvironment.NewFolder("outbox");
            reg["OutboxDir"] = outbox;
            reg["EdiExchangeDir"] = exchange;
            reg["Tested"] = "Yes";
            try
            {
                LogUtil.NewLogItem();
                // The empty third element keeps the default file name; the fourth names the
                // partner.
                TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI,,PAYER01");
            }
            finally
            {
                // Cleared even if the run throws, so the exchange folder and the Tested flag do
                // not reach later tests.
                reg["EdiExchangeDir"] = null;
                reg["Tested"] = null;
            }

            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());
            string file = Assert.Single(Directory.GetFiles(outbox));
            string[] lines = File.ReadAllLines(file);
            // The file is read line by line, so the test expects one segment per line here; ISA07
            // and ISA08 are the partner's qualifier and its ID padded to 15 characters.
            Assert.Equal(new[] { "30", "PAYER01        " }, lines[0].Split('*').Skip(7).Take(2));
            // GS03 is the partner's application code.
            Assert.Equal("PAYERAPP", lines[1].Split('*')[3]);
            // A copy with the same name and the same lines is placed under Outgoing/PAYER01 in the
            // exchange folder.
            Assert.Equal(lines, File.ReadAllLines(Path.Combine(exchange, "Outgoing", "PAYER01", Path.GetFileName(file))));
        }

        [Theory]
        [InlineData(" ", "The query to database is empty. The EDI file will not be created!")]
        [InlineData("DELETE FROM EDI_Enrollment", "The query must be a SELECT statement")]
        public void EmptyOrUnusableQueryIsLoggedAsErrorAndWritesNothing(string query, string message)
        {
            ExportSample();
            string outbox = TestEnvironment.NewFolder("outbox");
            Registry834.GetRegistryWrapper()["OutboxDir"] = outbox;

            LogUtil.NewLogItem();
            // A blank query and a statement that is not a SELECT are both refused before any file
            // is written.
            TestEnvironment.RunCommandLine(query + ",EDI");

            Assert.Contains("Error: " + message, Log834.GetLog().ItemLogStringValue());
            Assert.Empty(Directory.GetFiles(outbox));
            // The table still holds 2 rows, so the DELETE statement was never run.
            using (MySqlConnection connection = _database.Connect())
            using (MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM EDI_Enrollment", connection))
            {
                Assert.Equal(2L, command.ExecuteScalar());
            }
        }

        [Fact]
        public void RecordsLeftOutByTheComplianceCheckLeaveTheCountsOfTheWrittenSetsRight()
        {
            ExportSample();
            // Two more X imports, on top of the one in ExportSample, give six rows with IDs 1 to
            // 6.
            for (int i = 0; i < 2; i++)
            {
                TestEnvironment.RunCommandLine(TestEnvironment.CopyOfDataFile("sample.834") + ",X", new ProgramLicense { DatabaseIsLicensed = true });
            }
            // Records 1, 3 and 5 are the subscriber, 2, 4 and 6 the dependent; each pair has a
            // sponsor of its own. Those without a subscriber number fail the check: each set
            // starts with one, and the last set has no other.
            _database.Execute("UPDATE EDI_Enrollment SET SponsorID = CASE WHEN ID > 4 THEN '300000000' WHEN ID > 2 THEN '200000000' ELSE SponsorID END");
            _database.Execute("UPDATE EDI_Enrollment SET SubscriberNumber = NULL WHERE ID IN (1, 3, 5, 6)");
            Registry834 reg = Registry834.GetRegistryWrapper();
            string exchange = TestEnvironment.NewFolder("exchange");
            // Settings.txt in the exchange folder turns on CheckOutgoingFiles and
            // HaltOutgoingFiles.
            File.WriteAllLines(Path.Combine(exchange, "Settings.txt"), new[] { "CheckOutgoingFiles=Yes", "HaltOutgoingFiles=Yes" });
            string outbox = TestEnvironment.NewFolder("outbox");
            reg["OutboxDir"] = outbox;
            reg["EdiExchangeDir"] = exchange;
            try
            {
                LogUtil.NewLogItem();
                TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI,members.834");
            }
            finally
            {
                reg["EdiExchangeDir"] = null;
            }

            // Set one keeps record 2 and drops 1; set two keeps 4 and drops 3; set three loses 5
            // and 6 and is not written. That gives 4 rejected records, 2 sets and 2 dependents.
            Assert.Contains("Number of rejected records: 4", Log834.GetLog().ItemLogStringValue());
            List<string> segments = Segments(Path.Combine(outbox, "members.834"));
            Assert.Equal(2, segments.Count(s => s.StartsWith("ST*")));
            AssertEachSetIsCounted(segments);
            // GE01 is the number of sets written, 2, not the number of sponsors, 3.
            Assert.Equal("GE*2", string.Join("*", segments[segments.Count - 2].Split('*').Take(2)));
            Assert.Equal(2, segments.Count(s => s.StartsWith("INS*N*")));
        }

        [Fact]
        public void EachFunctionalGroupOfAGroupedFileClosesWithItsOwnControlNumber()
        {
            ExportSample();
            // Giving record 2 another receiver application code puts it in a second GS group when
            // GroupByGS03 is on.
            _database.Execute("UPDATE EDI_Enrollment SET ReceiversApplicationCode = 'OTHERAPP', AppRecieverCode = 'OTHERAPP' WHERE ID = 2");
            Registry834 reg = Registry834.GetRegistryWrapper();
            string outbox = TestEnvironment.NewFolder("outbox");
            reg["OutboxDir"] = outbox;
            reg["GroupByGS03"] = "True";
            try
            {
                LogUtil.NewLogItem();
                TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI,members.834");
            }
            finally
            {
                reg["GroupByGS03"] = null;
            }

            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());
            List<string[]> segments = Segments(Path.Combine(outbox, "members.834")).Select(s => s.Split('*')).ToList();
            List<string> groups = segments.Where(s => s[0] == "GS").Select(s => s[6]).ToList();
            Assert.Equal(2, groups.Count);
            // Each GE02 equals the GS06 of its own group, in the same order.
            Assert.Equal(groups, segments.Where(s => s[0] == "GE").Select(s => s[2]));
        }

        [Fact]
        public void ProvidersMedicareCodesEmployerNamesAndUndatedCategoriesAreWrittenWhole()
        {
            ExportSample();
            // The Medicare plan code and reason are expected as the composite C:1 in INS; the
            // employer's prefix and suffix fill NM106 and NM107 after an empty NM105.
            _database.Execute("UPDATE EDI_Enrollment SET MedicarePlanCode = 'C', MedicareEligibilityReason = '1', EmployerName = 'ROE', "
                + "EmployerFirstName = 'ANN', EmployerPrefix = 'DR', EmployerSuffix = 'JR' WHERE ID = 1");
            // Two providers on the dental coverage of record 1, each with its own taxonomy code.
            _database.Execute("UPDATE EDI_Benefits SET ProviderType = 'P3', ProviderLastName = 'DOE', PCP_TaxInfo = '207Q00000X', "
                + "Provider2Type = 'P3', Provider2LastName = 'POE', PCP2_TaxInfo = '208D00000X' WHERE EnrollmentID = 1 AND InsuranceLine = 'DEN'");
            // Reporting categories with no dates must still be written.
            _database.Execute("UPDATE EDI_ReportingCategories SET EffectiveDateStart = NULL, EffectiveDateEnd = NULL");
            string outbox = TestEnvironment.NewFolder("outbox");
            Registry834.GetRegistryWrapper()["OutboxDir"] = outbox;

            LogUtil.NewLogItem();
            TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI,members.834");

            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());
            List<string> segments = Segments(Path.Combine(outbox, "members.834"));
            Assert.Contains("INS*Y*18*021*28*A*C:1**FT", segments);
            Assert.Contains("NM1*36*1*ROE*ANN**DR*JR", segments);
            // Skip(2) steps over the dental HD and the segment after it; each provider then forms
            // its own LX loop with NM1 and PRV.
            Assert.Equal(new[] { "LX*1", "NM1*P3*1*DOE", "PRV*OT*PXC*207Q00000X", "LX*2", "NM1*P3*1*POE", "PRV*OT*PXC*208D00000X" },
                segments.SkipWhile(s => s != "HD*021**DEN*DENTAL PLAN*FAM").Skip(2).Take(6));
            // With no dates, no DTP is written between the REF and the closing LE.
            Assert.Equal(new[] { "LS*2700", "LX*1", "N1*75*PLAN YEAR", "REF*17*2024", "LE*2700" }, segments.SkipWhile(s => s != "LS*2700").Take(5));
            AssertEachSetIsCounted(segments);
        }

        [Fact]
        public void A318FileCountsItsSegmentsAndWritesTheBrokerAndTheIncorrectRaces()
        {
            ExportSample();
            // Putting the 318 version in place of 005010X220A1 in the GS setting switches the
            // whole file to that guide.
            Registry834.GetRegistryWrapper()["GS"] = TestEnvironment.AppSetting("GS").Replace("005010X220A1", "005010X318");
            _database.Execute("UPDATE EDI_Enrollment SET Broker = 'AGENCY', BrokerEntityCode = 'BO', BrokerIDType = '94', BrokerID = 'B123'");
            _database.Execute("UPDATE EDI_Enrollment SET MemberRace1 = '7', IncorrectBirthday = '05/16/1980', IncorrectSex = 'F', "
                + "IncorrectMemberRace1 = '7', IncorrectMemberRace2_1 = '8' WHERE ID = 1");
            string outbox = TestEnvironment.NewFolder("outbox");
            Registry834.GetRegistryWrapper()["OutboxDir"] = outbox;

            LogUtil.NewLogItem();
            TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI,members.834");

            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());
            List<string> segments = Segments(Path.Combine(outbox, "members.834"));
            // ST03 carries the same version as GS.
            Assert.Equal("ST*834*0001*005010X318", segments[2]);
            Assert.Contains("N1*BO*AGENCY*94*B123", segments);
            // A DMG is written from the Incorrect* columns: 05/16/1980 becomes 19800516, and the
            // two races are joined by '^'.
            Assert.Contains("DMG*D8*19800516*F**7^8", segments);
            Assert.Contains("LS*2700", segments);
            AssertEachSetIsCounted(segments);
        }

        [Fact]
        public void ADayFirstMachineCultureKeepsTheMonthAndDayOfTheDates()
        {
            ExportSample();
            _database.Execute("UPDATE EDI_ReportingCategories SET EffectiveDateStart = '02/01/2024'");
            string outbox = TestEnvironment.NewFolder("outbox");
            Registry834.GetRegistryWrapper()["OutboxDir"] = outbox;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // en-GB reads dates day first; the run must still read 02/01/2024 as 1 February.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                LogUtil.NewLogItem();
                TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI,members.834");
            }
            finally
            {
                // Restored in finally so that later tests run under the original culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            List<string> segments = Segments(Path.Combine(outbox, "members.834"));
            Assert.Contains("DMG*D8*19800515*M*M", segments);
            // Expects 20240201 (1 February), not 20240102.
            Assert.Equal(new[] { "N1*75*PLAN YEAR", "REF*17*2024", "DTP*007*D8*20240201" }, segments.SkipWhile(s => s != "N1*75*PLAN YEAR").Take(3));
        }

        [Fact]
        public void AnOutboxFileThatCannotBeWrittenIsNotSent()
        {
            ExportSample();
            Registry834 reg = Registry834.GetRegistryWrapper();
            string exchange = TestEnvironment.NewFolder("exchange");
            Directory.CreateDirectory(Path.Combine(exchange, "Partners"));
            File.WriteAllLines(Path.Combine(exchange, "Partners", "PAYER01.txt"), new[] { "Status=Approved", "SendMethod=FTP" });
            // A folder in which no file can be made, not even by an administrator.
            reg["OutboxDir"] = "/proc";
            reg["EdiExchangeDir"] = exchange;
            reg["Tested"] = "Yes";
            try
            {
                LogUtil.NewLogItem();
                TestEnvironment.RunCommandLine("SELECT ID FROM EDI_Enrollment,EDI,,PAYER01");
            }
            finally
            {
                reg["OutboxDir"] = null;
                reg["EdiExchangeDir"] = null;
                reg["Tested"] = null;
            }

            Assert.Contains("Error", Log834.GetLog().ItemLogStringValue());
            // Passes if Outgoing was never created or holds no file, so a failed outbox write must
            // not be followed by a send.
            Assert.False(Directory.Exists(Path.Combine(exchange, "Outgoing")) && Directory.EnumerateFiles(Path.Combine(exchange, "Outgoing"), "*", SearchOption.AllDirectories).Any());
        }

        /// <summary>
        /// Makes the four tables anew through the Create Tables window, exports the sample with X
        /// and takes the shipped envelope settings.
        /// </summary>
        private void ExportSample()
        {
            Registry834 reg = Registry834.GetRegistryWrapper();
            // Clears any company stored by an earlier setcompany run.
            reg["CompanyID"] = null;
            // Rebuilding the tables first means every test starts from the two sample rows only.
            _database.CreateTablesThroughWindow(4);
            // The X action is given a licence with the database enabled.
            TestEnvironment.RunCommandLine(TestEnvironment.CopyOfDataFile("sample.834") + ",X", new ProgramLicense { DatabaseIsLicensed = true });
            foreach (string key in new[] { "ISA", "GS", "BGN" })
            {
                // The envelope settings are taken from the app settings after the import.
                reg[key] = TestEnvironment.AppSetting(key);
            }
        }

        /// <summary>
        /// The members of an 834 file as the program's reader builds them, field by field.
        /// </summary>
        private static List<string[]> Members(string file)
        {
            List<string[]> members = new List<string[]>();
            Handler834 reader = new Handler834(Path.GetFileName(file));
            // A member's fields are split on (char)254; index i holds field i + 1, which
            // Comparable relies on.
            reader.ClaimIsReady += (sender, e) => members.Add(reader.mitemMember.StringValue.Split((char)254));
            reader.Parse(file);
            return members;
        }

        /// <summary>
        /// The segments of an 834 file as written, without their terminators.
        /// </summary>
        private static List<string> Segments(string file)
        {
            return File.ReadAllText(file).Split('~').Select(s => s.Trim()).Where(s => s != "").ToList();
        }

        /// <summary>
        /// Each SE01 is the number of segments of its own transaction set, ST and SE included.
        /// </summary>
        private static void AssertEachSetIsCounted(List<string> segments)
        {
            // Index of the most recent ST; each SE is measured from it.
            int start = 0;
            for (int i = 0; i < segments.Count; i++)
            {
                if (segments[i].StartsWith("ST*"))
                {
                    start = i;
                }
                else if (segments[i].StartsWith("SE*"))
                {
                    // For example, ST at index 2 and SE at index 9 give 9 - 2 + 1 = 8.
                    Assert.Equal((i - start + 1).ToString(), segments[i].Split('*')[1]);
                }
            }
        }

        /// <summary>
        /// Turns a member into "field: value" strings so values are compared together with their
        /// positions. For example, "Y" at index 4 becomes "5: Y". Index 11 (field 12) is blanked
        /// and dropped as an envelope field, and an empty value at index 4 becomes "5: " and is
        /// dropped too.
        /// </summary>
        private static IEnumerable<string> Comparable(string[] member)
        {
            return member.Select((value, i) => EnvelopeFields.Contains(i + 1) ? "" : (i + 1) + ": " + value).Where(v => v != "" && !v.EndsWith(": "));
        }
    }
}
