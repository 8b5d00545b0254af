/*
 * Tests the exchange module's command-line jobs without a database. Each test gets a fresh
 * exchange folder in EdiExchangeDir and a new log item, and Dispose clears the setting. Sample
 * writes an edited copy of the sample 834, and Segments splits a written file back into its
 * segments. The tests then read results from the log text, the 999 files under Acknowledgments,
 * the Outgoing folder and TransmissionLog.txt.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    /// <summary>
    /// The exchange module's jobs: inbox autoprocessing, checkandsend with its 999, and the
    /// background compliance check.
    /// </summary>
    public class ExchangeTests : IDisposable
    {
        private readonly string _exchange;

        public ExchangeTests()
        {
            _exchange = TestEnvironment.NewFolder("exchange");
            // Set per test, so each job writes under its own folder and tests never see each
            // other's inbox or logs.
            Registry834.GetRegistryWrapper()["EdiExchangeDir"] = _exchange;
            LogUtil.NewLogItem();
        }

        public void Dispose()
        {
            Registry834.GetRegistryWrapper()["EdiExchangeDir"] = null;
        }

        /// <summary>
        /// Reread on every access, so it shows only what was logged since the last NewLogItem.
        /// </summary>
        private static string Log => Log834.GetLog().ItemLogStringValue();

        /// <summary>
        /// The sample 834 with one text replaced, written into a new folder.
        /// </summary>
        private static string Sample(string name, string from = null, string to = null)
        {
            string text = File.ReadAllText(TestEnvironment.DataFile("sample.834"));
            if (from != null)
            {
                // Fails here if the sample no longer contains the text, rather than silently
                // testing an unedited file.
                Assert.Contains(from, text);
                text = text.Replace(from, to);
            }
            string file = Path.Combine(TestEnvironment.NewFolder("in"), name);
            File.WriteAllText(file, text);
            return file;
        }

        private string[] Segments(string file)
        {
            // Segments end in ~ and are followed by line breaks. Trimming removes the breaks, and
            // the empty piece after the last ~ is dropped.
            return File.ReadAllText(file).Split('~').Select(s => s.Trim()).Where(s => s != "").ToArray();
        }

        [Fact]
        public void AutoWithoutAutoprocessOptionsSaysSoAndAutoWithAFileTakesThatFile()
        {
            string inbox = Directory.CreateDirectory(Path.Combine(_exchange, "Inbox", "834")).FullName;
            File.Copy(TestEnvironment.DataFile("sample.834"), Path.Combine(inbox, "waiting.834"));
            // No Autoprocess.txt exists yet, so the job stops with an error and leaves the inbox
            // file where it is.
            TestEnvironment.RunCommandLine("auto");
            Assert.Contains("Error: You have not set Autoprocess Options!", Log);
            Assert.True(File.Exists(Path.Combine(inbox, "waiting.834")));

            File.WriteAllText(Path.Combine(_exchange, "Autoprocess.txt"), "ExportToAscii=Yes\n");
            string ascii = TestEnvironment.NewFolder("ascii");
            Registry834.GetRegistryWrapper()["ASCIIFiles"] = ascii;
            string file = Sample("one.834");
            LogUtil.NewLogItem();
            // Names a single file, so only that file is processed and moved. The waiting inbox
            // file stays untouched.
            TestEnvironment.RunCommandLine("auto," + file);

            Assert.DoesNotContain("Error", Log);
            Assert.Equal(3, File.ReadAllLines(Path.Combine(ascii, "one.txt")).Length);
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(Path.Combine(_exchange, "Processed", "SPONSOR01", "834", "one.834")));
            Assert.True(File.Exists(Path.Combine(inbox, "waiting.834")));
        }

        [Fact]
        public void CheckAndSendAcknowledgesAndSendsACompliantFile()
        {
            Directory.CreateDirectory(Path.Combine(_exchange, "Partners"));
            // PAYER01 is an approved partner, so a compliant file is copied to Outgoing/PAYER01.
            File.WriteAllText(Path.Combine(_exchange, "Partners", "PAYER01.txt"), "Status=Approved\nSendMethod=FTP\n");
            string file = Sample("sample.834");

            TestEnvironment.RunCommandLine(file + ",checkandsend,y,y");

            Assert.Contains("sample.834 is compliant: 1 transaction set(s).", Log);
            Assert.DoesNotContain("Error:", Log);
            string[] ack = Segments(Path.Combine(_exchange, "Acknowledgments", "sample.999"));
            // The 999's ISA names PAYER01 as sender and SPONSOR01 as receiver, the reverse of the
            // incoming interchange.
            Assert.StartsWith("ISA*00*          *00*          *ZZ*PAYER01        *ZZ*SPONSOR01      *", ack[0]);
            // Segments stripped the ~ terminator, so the full 106-character ISA is the segment
            // length plus one.
            Assert.Equal(106, ack[0].Length + 1);
            Assert.Equal(new[] { "ST*999*0001*005010X231A1", "AK1*BE*101*005010X220A1", "AK2*834*0001*005010X220A1", "IK5*A", "AK9*A*1*1*1", "SE*6*0001" },
                ack.Skip(2).Take(6));
            // ack[8] is GE and ack[9] is IEA, after ISA, GS and the six transaction segments.
            // Their control numbers must match GS06 and ISA13 of the 999 itself.
            Assert.Equal("GE*1*" + ack[1].Split('*')[6], ack[8]);
            Assert.Equal("IEA*1*" + ack[0].Split('*')[13], ack[9]);

            string sent = Path.Combine(_exchange, "Outgoing", "PAYER01", "sample.834");
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(sent));
            string[] row = File.ReadAllLines(Path.Combine(_exchange, "TransmissionLog.txt"))[1].Split('\t');
            Assert.Equal(new[] { "Sent", "PAYER01", "sample.834", "834", "", "", "2" }, row.Skip(1).Take(7));
            // Field 12 holds the path of the sent copy. The two ID fields are empty because
            // nothing went to the database.
            Assert.Equal(sent, row[12]);
        }

        /// <summary>
        /// Each broken rule is logged with its line and acknowledged with its 999 codes; a file
        /// that is not compliant is not sent.
        /// </summary>
        [Theory]
        [InlineData("SE*35*0001", "SE*34*0001", "Line 37: SE01 is 34, but the transaction set has 35 segments.", "IK5*R*4", "AK9*R*1*1*0")]
        [InlineData("SE*35*0001", "SE*35*0002", "Line 37: SE02 0002 differs from ST02 0001.", "IK5*R*3", "AK9*R*1*1*0")]
        [InlineData("GE*1*101", "GE*2*101", "Line 38: GE01 is 2, but the group has 1 transaction set(s).", "IK5*A", "AK9*R*2*1*1*5")]
        [InlineData("GE*1*101", "GE*1*102", "Line 38: GE02 102 differs from GS06 101.", "IK5*A", "AK9*R*1*1*1*4")]
        [InlineData("REF*0F*111223333~\nREF*1L", "REF*1L", "Line 10: The subscriber identifier REF*0F of the member at INS is missing.",
            "IK3*REF*8*2000*3~IK5*R*4*5", "AK9*R*1*1*0")]
        [InlineData("HD*021**DEN*DENTAL PLAN*FAM~\nDTP*348*D8*20240201~\nLS", "HD*021**DEN*DENTAL PLAN*FAM~\nDTP*349*D8*20240231~\nLS",
            "Line 22: The coverage dates DTP*348 of the coverage HD*DEN are missing.", "IK3*DTP*20*2300*3~IK3*DTP*20**8~IK4*3**8*20240231~IK5*R*5", "AK9*R")]
        public void CheckAndSendReportsEachBrokenRule(string from, string to, string error, string ack, string ak9)
        {
            string file = Sample("broken.834", from, to);

            TestEnvironment.RunCommandLine(file + ",checkandsend,y,y");

            Assert.Contains(error, Log);
            Assert.Contains("Error: broken.834 is not compliant", Log);
            Assert.Contains("broken.834 is not sent to the trading partner: it is not compliant.", Log);
            string text = string.Join("~", Segments(Path.Combine(_exchange, "Acknowledgments", "broken.999")));
            Assert.Contains(ack, text);
            Assert.Contains(ak9, text);
            // A non-compliant file is never sent, so the Outgoing folder is never created.
            Assert.False(Directory.Exists(Path.Combine(_exchange, "Outgoing")));
        }

        [Fact]
        public void CheckAndSendRefusesWithoutTheModuleOrAReadableIsa()
        {
            // Dropping "*:" removes the ISA's last element, so the ISA falls short of 106
            // characters and no 999 can be addressed.
            string file = Sample("short.834", "*T*:~", "*T~");
            TestEnvironment.RunCommandLine(file + ",checkandsend,y");
            Assert.Contains("Error: short.834: The ISA segment is not 106 characters long", Log);
            Assert.Contains("Error: No 999 acknowledgment is written for short.834: its ISA cannot be read.", Log);

            // Without EdiExchangeDir, checkandsend refuses before any check.
            Registry834.GetRegistryWrapper()["EdiExchangeDir"] = null;
            LogUtil.NewLogItem();
            TestEnvironment.RunCommandLine(Sample("sample.834") + ",checkandsend");
            Assert.Contains("Error: The exchange module is not set: the setting EdiExchangeDir names no folder.", Log);
        }

        [Fact]
        public void BackgroundCheckRaisesEventsPerFileAndStopsWhenCancelled()
        {
            // a.834 carries a wrong SE01, and b.834 is an unchanged copy in the same folder.
            string folder = Path.GetDirectoryName(Sample("a.834", "SE*35*0001", "SE*34*0001"));
            File.Copy(TestEnvironment.DataFile("sample.834"), Path.Combine(folder, "b.834"));
            Commands834 cmd = new Commands834 { Path = folder, NeedToExportToAscii = true, NeedToCheckOnCompliance = true };
            Assert.True(cmd.Initialize());
            int checkedFiles = 0;
            ManualResetEventSlim finished = new ManualResetEventSlim();
            cmd.FileIsChecked += (sender, e) => checkedFiles++;
            cmd.CheckIsFinished += (sender, e) => finished.Set();

            cmd.StartComplianceCheck();
            // The 30-second bound keeps the test from hanging if CheckIsFinished is never raised.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(2, checkedFiles);
            Assert.Contains("Line 37: SE01 is 34", Log);
            Assert.Contains("b.834 is compliant", Log);

            checkedFiles = 0;
            finished.Reset();
            // The counter from the first round stays attached. This handler cancels after the
            // first file, so exactly one file is counted, and CheckIsFinished is still expected
            // after the cancel.
            cmd.FileIsChecked += (sender, e) => cmd.CancelComplianceCheck();
            cmd.StartComplianceCheck();
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(1, checkedFiles);
        }
    }
}
