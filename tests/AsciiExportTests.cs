/*
 * Exercises the 834 reader and the A action of the command line, which writes each member of an
 * X12 file as one tab-separated row of a .txt file in the ASCIIFiles folder. Command-line tests
 * set registry values through Registry834, start a new log item, run
 * TestEnvironment.RunCommandLine with "path,action", then read the output file and the log text.
 * Reader tests skip the command line. They subscribe to Handler834.ClaimIsReady, parse a file
 * written inline, and inspect each member as a DynamicArray addressed by field, value and
 * subvalue. The last test checks Iconv, Oconv and StringFunc.DateFormat conversions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DynamicArrayNamespace;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    public class AsciiExportTests
    {
        [Fact]
        public void LetterAWritesOneLinePerMember()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string output = TestEnvironment.NewFolder("ascii");
            Registry834.GetRegistryWrapper()["ASCIIFiles"] = output;
            // Starts a new log item so the log assertions below see only this run's messages.
            LogUtil.NewLogItem();

            // The argument is the input path and an action letter joined by a comma; the output
            // takes the input's name with .txt, so sample.834 gives sample.txt.
            TestEnvironment.RunCommandLine(input + ",A");

            string[] lines = File.ReadAllLines(Path.Combine(output, "sample.txt"));
            // One header row plus one row per member: the sample holds a subscriber and one
            // dependent, which the log reports as 2 records.
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Master Policy Number\tSubscriber Yes/No\tRelationship", lines[0]);
            string[] subscriber = lines[1].Split('\t');
            string[] dependent = lines[2].Split('\t');
            // Both rows have the same column count, so an index such as 83 names the same column
            // for subscriber and dependent.
            Assert.Equal(lines[1].Split('\t').Length, dependent.Length);
            Assert.Equal(new[] { "POLICY123", "Yes", "111223333", "GRP100" },
                new[] { subscriber[0], subscriber[1], subscriber[9], subscriber[10] });
            // Column 2 holds the dictionary text for relationship code 18, not the raw code, so
            // the expected value is looked up the same way.
            Assert.Equal(DictionariesMethods.RefLookUpInDict(Dictionaries834.RelationshipCode, "18"), subscriber[2]);
            Assert.Equal(new[] { "SMITH", "JOHN", "A", "05/15/1980" }, new[] { subscriber[23], subscriber[24], subscriber[25], subscriber[34] });
            Assert.Equal(new[] { "SMITH", "JANE", "B", "03/20/2010" }, new[] { dependent[23], dependent[24], dependent[25], dependent[34] });
            // The first coverage block: description and the 348 (benefit begin) date.
            Assert.Equal(new[] { "PPO PLAN", "02/01/2024" }, new[] { subscriber[59], subscriber[62] });
            // Block 2 starts at column 81, so 83 = 81 + 2 is the description of the second
            // coverage, as 59 = 57 + 2 is for the first.
            Assert.Equal("DENTAL PLAN", dependent[83]);

            string log = Log834.GetLog().ItemLogStringValue();
            Assert.Contains("Processing started at", log);
            Assert.Contains("2 Records have been processed", log);
            Assert.Contains("sample.txt' has been created", log);
        }

        /// <summary>
        /// Runs once with ProcessedFiles set to Move and once with Delete.
        /// </summary>
        [Theory]
        [InlineData("Move")]
        [InlineData("Delete")]
        public void FolderIsProcessedFileAfterFileAndEachFileMovedOrDeleted(string processedFiles)
        {
            // The input is the folder holding the copied sample rather than a file, so the run
            // takes every file in it.
            string input = Path.GetDirectoryName(TestEnvironment.CopyOfDataFile("sample.834"));
            // A second copy under another name gives the folder two files, each expected to yield
            // its own .txt.
            File.Copy(Path.Combine(input, "sample.834"), Path.Combine(input, "second.834"));
            string output = TestEnvironment.NewFolder("ascii");
            string processed = TestEnvironment.NewFolder("processed");
            Registry834 reg = Registry834.GetRegistryWrapper();
            reg["ASCIIFiles"] = output;
            reg["ProcessedFiles"] = processedFiles;
            reg["ProcessedFilesDir"] = processed;
            try
            {
                TestEnvironment.RunCommandLine(input + ",A");
            }
            finally
            {
                // Cleared even if the run throws, so the move or delete setting does not carry
                // into later tests.
                reg["ProcessedFiles"] = null;
            }

            Assert.Equal(3, File.ReadAllLines(Path.Combine(output, "sample.txt")).Length);
            Assert.Equal(3, File.ReadAllLines(Path.Combine(output, "second.txt")).Length);
            // In both modes the input folder ends up empty; only Move leaves the two files in the
            // processed folder.
            Assert.Empty(Directory.GetFiles(input));
            Assert.Equal(processedFiles == "Move" ? 2 : 0, Directory.GetFiles(processed).Length);
        }

        [Fact]
        public void MissingPathOrNoOutputIsLoggedAsErrorAndWritesNothing()
        {
            string output = TestEnvironment.NewFolder("ascii");
            Registry834.GetRegistryWrapper()["ASCIIFiles"] = output;
            string input = TestEnvironment.CopyOfDataFile("sample.834");

            LogUtil.NewLogItem();
            // A path that does not exist is reported in the log, and the run returns to the test
            // instead of throwing.
            TestEnvironment.RunCommandLine(Path.Combine(TestEnvironment.Home, "missing.834") + ",A");
            Assert.Contains("Error: The file or directory", Log834.GetLog().ItemLogStringValue());

            LogUtil.NewLogItem();
            // An existing file with an action letter that is not recognised gets its own error.
            TestEnvironment.RunCommandLine(input + ",Z");
            Assert.Contains("Error: No action is selected", Log834.GetLog().ItemLogStringValue());

            // Neither failed run wrote output, and the copied input was left where it was.
            Assert.Empty(Directory.GetFiles(output));
            Assert.True(File.Exists(input));
        }

        [Fact]
        public void EachBenefitBlockTakesItsOwnCoverage()
        {
            string file = Path.Combine(TestEnvironment.NewFolder("in"), "coverages.834");
            // One subscriber with two HD coverages: the first has only a 348 date and policy POL1;
            // the second adds a 349 end date, policy POL2, an LX provider loop with an N4 city,
            // and a COB segment with its own DTP.
            File.WriteAllText(file, string.Join("~\n",
                "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240115*1230*^*00501*000000001*0*T*:",
                "GS*BE*SENDER*RECEIVER*20240115*1230*1*X*005010X220A1",
                "ST*834*0001*005010X220A1", "BGN*00*REF1*20240115*1230****2", "N1*P5*SPONSOR*FI*1", "N1*IN*PAYER*FI*2",
                "INS*Y*18*021*28*A***FT", "REF*0F*1", "NM1*IL*1*DOE*ANN",
                "HD*021**HLT*PLAN ONE*EMP", "DTP*348*D8*20240101", "REF*1L*POL1",
                "HD*021**DEN*PLAN TWO*EMP", "DTP*348*D8*20240301", "DTP*349*D8*20241231", "REF*1L*POL2",
                "LX*1", "NM1*P3*1*WELBY*MARCUS****XX*1234567893*72", "N4*CHICAGO*IL*60601", "COB*P*GRP9*1", "DTP*344*D8*20240301",
                "SE*20*0001", "GE*1*1", "IEA*1*000000001") + "~\n");
            string output = TestEnvironment.NewFolder("ascii");
            Registry834.GetRegistryWrapper()["ASCIIFiles"] = output;

            TestEnvironment.RunCommandLine(file + ",A");

            // Benefit block 1 starts at column 57 and block 2 at 81; within a block: begin, end,
            // policy number, provider last name, provider ID, provider city, COB sequence, COB group
            // number and COB begin.
            string[] member = File.ReadAllLines(Path.Combine(output, "coverages.txt"))[1].Split('\t');
            // Offsets within a block, in the order of the comment above; for example, 57 + 5 = 62
            // is the begin date of block 1, the same column as subscriber[62] in the first test.
            int[] columns = { 5, 6, 7, 9, 12, 14, 19, 20, 22 };
            // Block 1 has empty end, provider and COB columns, so nothing from the second coverage
            // appears in the first.
            Assert.Equal(new[] { "01/01/2024", "", "POL1", "", "", "", "", "", "" }, columns.Select(c => member[57 + c]));
            Assert.Equal(new[] { "03/01/2024", "12/31/2024", "POL2", "WELBY", "1234567893", "CHICAGO", "P", "GRP9", "03/01/2024" },
                columns.Select(c => member[81 + c]));
        }

        [Fact]
        public void ReaderKeepsTheSchoolContactUnderItsSchool()
        {
            string file = Path.Combine(TestEnvironment.NewFolder("in"), "school.834");
            // One member with two NM1*36 employer names, then an NM1*M8 school followed by a PER
            // contact.
            File.WriteAllText(file, string.Join("~\n",
                "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240115*1230*^*00501*000000001*0*T*:",
                "GS*BE*SENDER*RECEIVER*20240115*1230*1*X*005010X220A1",
                "ST*834*0001*005010X220A1", "BGN*00*REF1*20240115*1230",
                "INS*N*19*021*28*A***FT*F", "NM1*IL*1*DOE*TIM", "NM1*36*2*FIRST EMPLOYER", "NM1*36*2*SECOND EMPLOYER",
                "NM1*M8*2*STATE COLLEGE", "PER*SK*REGISTRAR*TE*5550001",
                "SE*9*0001", "GE*1*1", "IEA*1*000000001") + "~\n");
            List<DynamicArray> members = new List<DynamicArray>();
            Handler834 handler = new Handler834("school.834");
            // ClaimIsReady fires once per finished member; the handler's member string is copied
            // into a new DynamicArray at that moment.
            handler.ClaimIsReady += (sender, e) => members.Add(new DynamicArray { StringValue = handler.mitemMember.StringValue });

            handler.Parse(file);

            DynamicArray member = Assert.Single(members);
            // The school name is value 1 of field 120, and the PER name and number are value 1 of
            // fields 127 and 122.
            Assert.Equal(new[] { "STATE COLLEGE", "REGISTRAR", "5550001" },
                new[] { member.Value(120, 1).StringValue, member.Value(127, 1).StringValue, member.SubValue(122, 1, 1).StringValue });
            // Value 2 of field 127 is empty, so the single PER yields a single contact entry.
            Assert.Equal("", member.Value(127, 2).StringValue);
        }

        [Fact]
        public void ReaderTakesDelimitersFromIsa()
        {
            // Element separator '|', repetition '^', component '>', segments ended by a new line.
            string isa = "ISA|00|          |00|          |ZZ|SENDER         |ZZ|RECEIVER       |240115|1230|^|00501|000000001|0|T|>";
            string file = Path.Combine(TestEnvironment.NewFolder("in"), "delimiters.834");
            // Segments are joined by a newline only, with no '~', so the terminator has to be
            // taken from what follows the ISA segment.
            File.WriteAllText(file, string.Join("\n", isa,
                "GS|BE|SENDER|RECEIVER|20240115|1230|1|X|005010X220A1",
                "ST|834|0001|005010X220A1",
                "BGN|00|REF1|20240115|1230",
                "INS|Y|18|021|28|A|C>5||FT",
                "NM1|IL|1|DOE|ANN",
                "DMG|D8|19700101|F||RET>2106-3^RET>2054-5",
                "SE|6|0001", "GE|1|1", "IEA|1|000000001") + "\n");
            List<DynamicArray> members = new List<DynamicArray>();
            Handler834 handler = new Handler834("delimiters.834");
            handler.ClaimIsReady += (sender, e) => members.Add(new DynamicArray { StringValue = handler.mitemMember.StringValue });

            handler.Parse(file);

            DynamicArray member = Assert.Single(members);
            // TraidingPartnerID is the ISA sender ID with its padding trimmed.
            Assert.Equal("SENDER", handler.TraidingPartnerID);
            // The composite C>5 is split on the component separator into values 1 and 2 of field
            // 40.
            Assert.Equal(new[] { "C", "5" }, new[] { member.Value(40, 1).StringValue, member.Value(40, 2).StringValue });
            Assert.Equal("DOE", member.Value(61, 3).StringValue);
            Assert.Equal("01/01/1970", member.Oconv("D4/", 73));
            // The DMG race element repeats on '^' into two values of field 76, and '>' splits each
            // value into subvalues, so subvalue 2 of value 2 is 2054-5.
            Assert.Equal(2, member.Field(76).count);
            Assert.Equal("2054-5", member.SubValue(76, 2, 2).StringValue);
            // Field 23 holds the time 1230, which MT shows as 12:30.
            Assert.Equal("12:30", member.Oconv("MT", 23));
        }

        [Fact]
        public void ReaderRefusesAFileThatIsNotX12()
        {
            string file = Path.Combine(TestEnvironment.NewFolder("in"), "text.834");
            File.WriteAllText(file, "this is not an interchange");

            // Text with no ISA header makes Parse throw instead of returning with no members.
            Assert.Throws<ApplicationException>(() => new Handler834("text.834").Parse(file));
        }

        [Fact]
        public void ConversionsRoundTrip()
        {
            DynamicArray record = new DynamicArray();
            // DateFormat turns the D8 value into 02/29/2024 form before Iconv stores it; the leap
            // day survives the round trip.
            record.Iconv(StringFunc.DateFormat("20240229", "D8"), "D", 1);
            // 12/31/1967 is stored as 0.
            record.Iconv("12/31/1967", "D", 2);
            // The TM time 083015 keeps its seconds internally: MT shows 08:30 and MTS shows
            // 08:30:15.
            record.Iconv(StringFunc.DateFormat("083015", "TM"), "MT", 3);
            // With -1 each amount goes into a new value of field 4, so the two amounts become
            // values 1 and 2.
            record.Iconv("1234.5", "MR2", 4, -1);
            record.Iconv("-0.07", "MR2", 4, -1);
            // A string that is not a date leaves field 5 empty instead of throwing.
            record.Iconv("not a date", "D", 5);

            Assert.Equal("02/29/2024", record.Oconv("D4/", 1));
            Assert.Equal("0", record.Field(2).StringValue);
            Assert.Equal("08:30", record.Oconv("MT", 3));
            Assert.Equal("08:30:15", record.Oconv("MTS", 3));
            // MR2 shows two decimals and keeps the sign: 1234.5 becomes 1234.50 and -0.07 stays
            // -0.07.
            Assert.Equal(new[] { "1234.50", "-0.07" }, new[] { record.Oconv("MR2", 4, 1), record.Oconv("MR2", 4, 2) });
            // MR2-EDI drops the trailing zero that MR2 adds, giving 1234.5.
            Assert.Equal("1234.5", record.Oconv("MR2-EDI", 4, 1));
            Assert.Equal("", record.Field(5).StringValue);
            // RD8 converts each half of a hyphenated range and keeps the hyphen.
            Assert.Equal("01/01/2024-12/31/2024", StringFunc.DateFormat("20240101-20241231", "RD8"));
            // D6 reads the two-digit year 80 as 1980.
            Assert.Equal("05/15/1980", StringFunc.DateFormat("800515", "D6"));
        }
    }
}
