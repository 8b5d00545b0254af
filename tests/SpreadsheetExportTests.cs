/*
 * Drives the spreadsheet export in process and reads back what it wrote. Each test first calls
 * UseExport, which sets a new output folder, a format and a sheet choice, and puts back the three
 * shipped field lists. It may then edit settings through Registry834. Run then processes a copy of
 * the sample 834 file with command letters and returns the log. Files are read back with EPPlus
 * for xlsx and xls, as lines for csv, and as a zip holding content.xml for ods. Rows and
 * AssertColumns find columns by their caption, so the checks don't depend on column order.
 * Settings and the log are process-wide state, so edits must come after UseExport, which would
 * overwrite them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using OfficeOpenXml;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    public class SpreadsheetExportTests
    {
        /// <summary>
        /// The two one-character separators used in list settings: FM separates the entries of a
        /// list, and VM separates a field from its caption inside one entry, as in the
        /// ExcelHeaderFields value below.
        /// </summary>
        private static readonly string VM = ((char)253).ToString();
        private static readonly string FM = ((char)254).ToString();

        [Fact]
        public void XlsxOnThreeSheetsHoldsTheThreeTables()
        {
            // Sheet choice "M" puts each table on its own sheet; the default "S" puts all three on
            // one sheet, as the next test's Single() shows.
            string output = UseExport("xlsx", "M");

            string log = Run("E");

            using (ExcelPackage package = new ExcelPackage(new FileInfo(Path.Combine(output, "sample.xlsx"))))
            {
                ExcelWorksheets sheets = package.Workbook.Worksheets;
                Assert.Equal(new[] { "Enrollment", "BenefitsClaim", "ReportingCategories" }, sheets.Select(s => s.Name));
                List<string[]> enrollment = Rows(sheets["Enrollment"]);
                Assert.Equal("Enrollment Master", enrollment[0][0]);
                // Row 1 holds the title, row 2 the group captions (a group spans several columns,
                // leaving blanks after "File"), and row 3 the column captions, hence Skip(2)
                // below.
                Assert.Equal(new[] { "Id", "File", "", "", "", "Sponsor and Payer" }, enrollment[1].Take(6));
                AssertColumns(enrollment.Skip(2), new[] { "Id", "File Name", "Last Name", "First Name", "Birth Date" },
                    new[] { "1", "sample.834", "SMITH", "JOHN", "05/15/1980" }, new[] { "2", "sample.834", "SMITH", "JANE", "03/20/2010" });
                // Two members with two coverages each give four benefit rows; the Ids run across
                // members, and Enrollment Id points back to the member's row.
                AssertColumns(Rows(sheets["BenefitsClaim"]).Skip(2), new[] { "Id", "Enrollment Id", "Plan", "Benefit Begin" },
                    new[] { "1", "1", "PPO PLAN", "02/01/2024" }, new[] { "2", "1", "DENTAL PLAN", "02/01/2024" },
                    new[] { "3", "2", "PPO PLAN", "02/01/2024" }, new[] { "4", "2", "DENTAL PLAN", "02/01/2024" });
                AssertColumns(Rows(sheets["ReportingCategories"]).Skip(2), new[] { "Id", "Enrollment Id", "Name", "Reference", "Start" },
                    new[] { "1", "1", "PLAN YEAR", "2024", "01/01/2024" });
            }
            Assert.Contains("sample.xlsx' has been created", log);
        }

        [Fact]
        public void LettersEAndALeaveTheFullSpreadsheetBesideTheAsciiFile()
        {
            string output = UseExport("xlsx");
            string ascii = TestEnvironment.NewFolder("ascii");
            Registry834.GetRegistryWrapper()["ASCIIFiles"] = ascii;

            string log = Run("EA");

            Assert.Equal(3, File.ReadAllLines(Path.Combine(ascii, "sample.txt")).Length);
            // Only the xlsx is in the output folder: adding A writes the ASCII file elsewhere and
            // leaves the full spreadsheet in place.
            Assert.Equal(new[] { "sample.xlsx" }, Directory.GetFiles(output).Select(Path.GetFileName));
            using (ExcelPackage package = new ExcelPackage(new FileInfo(Path.Combine(output, "sample.xlsx"))))
            {
                List<string[]> rows = Rows(package.Workbook.Worksheets.Single());
                // On a single sheet, each section is found by its title row. The captions sit two
                // rows below the title, so benefits + 6 is the fourth coverage (+3 to +6 hold Ids
                // 1 to 4), and categories + 3 is the first category row.
                int benefits = rows.FindIndex(r => r[0] == "Benefits");
                int categories = rows.FindIndex(r => r[0] == "Reporting category");
                AssertColumns(rows.Skip(2).Take(3), new[] { "Id", "Last Name", "First Name" }, new[] { "1", "SMITH", "JOHN" }, new[] { "2", "SMITH", "JANE" });
                Assert.Equal(new[] { "Id", "Enrollment Id", "Maintenance Type", "Insurance Line", "Plan" }, rows[benefits + 2].Take(5));
                Assert.Equal(new[] { "4", "2", "021", "DEN", "DENTAL PLAN" }, rows[benefits + 6].Take(5));
                Assert.Equal(new[] { "1", "1", "PLAN YEAR", "17", "2024" }, rows[categories + 3].Take(5));
            }
            // E and A together must still report creating the spreadsheet exactly once.
            Assert.Single(log.Split('\n'), line => line.Contains("sample.xlsx' has been created"));
        }

        [Fact]
        public void CsvHoldsTheThreeSectionsWithTheirHeadings()
        {
            string output = UseExport("csv");
            // Adds two member fields to the shipped list, each written as a group and a field path
            // joined by a backslash.
            Registry834.GetRegistryWrapper()["EnrollmentFieldsExport"] += FM + "Member\\DateType1" + FM + "Member\\Date1";

            Run("E");

            string[] lines = File.ReadAllLines(Path.Combine(output, "sample.csv"));
            int enrollment = Array.IndexOf(lines, "Enrollment");
            int benefit = Array.IndexOf(lines, "Benefit");
            int category = Array.IndexOf(lines, "Reporting category");
            // In csv, the heading comes on the line right after the section title, with no group
            // row, and uses field names rather than display captions.
            Assert.StartsWith("Id,EDIFileName,TradingPartnerID,TransactionDate,MasterPolicyNumber,Sponsor,", lines[enrollment + 1]);
            Assert.StartsWith("1,sample.834,SPONSOR01", lines[enrollment + 2]);
            Assert.Contains(",SMITH,JANE,B,03/20/2010,F,", lines[enrollment + 3]);
            // Only the first member has a member-level date (DTP*336); the second's cells stay empty.
            AssertColumns(lines.Skip(enrollment + 1).Take(3).Select(l => l.Split(',')), new[] { "Id", "DateType1", "Date1" },
                new[] { "1", "336", "01/01/2020" }, new[] { "2", "", "" });
            Assert.StartsWith("Id,EnrollmentID,MaintenanceType,InsuranceLine,Description,", lines[benefit + 1]);
            // One line per coverage, each holding only its own values: only the first has REF*1L.
            AssertColumns(lines.Skip(benefit + 1).Take(5).Select(l => l.Split(',')), new[] { "Id", "EnrollmentID", "InsuranceLine", "PolicyNumber" },
                new[] { "1", "1", "HLT", "GRP100" }, new[] { "2", "1", "DEN", "" }, new[] { "3", "2", "HLT", "" }, new[] { "4", "2", "DEN", "" });
            // The four coverage rows sit at benefit + 2 to benefit + 5, and a blank line ends the
            // section.
            Assert.Equal("", lines[benefit + 6]);
            // Every cell, the last one too, is followed by a comma, so lines end with ",". The
            // empty EffectiveDateEnd shows up as ",," in the row below.
            Assert.Equal("Id,EnrollmentID,Name,ReferenceQual1,ReferenceID1,EffectiveDateStart,EffectiveDateEnd,", lines[category + 1]);
            Assert.Equal(new[] { "1,1,PLAN YEAR,17,2024,01/01/2024,,", "" }, lines.Skip(category + 2).Take(2));
        }

        [Fact]
        public void OdsIsAnOpenDocumentSpreadsheetWithTheThreeTables()
        {
            string output = UseExport("ods");
            Registry834.GetRegistryWrapper()["EnrollmentFieldsExport"] += FM + "Member\\DateType1" + FM + "Member\\Date1";

            Run("E");

            List<string[]> rows;
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(output, "sample.ods")))
            {
                ZipArchiveEntry mimetype = zip.Entries[0];
                Assert.Equal("mimetype", mimetype.FullName);
                // The mimetype entry must come first and be stored without compression, as
                // OpenDocument packaging requires; equal stored and compressed lengths show this.
                Assert.Equal(mimetype.Length, mimetype.CompressedLength);
                Assert.Equal("application/vnd.oasis.opendocument.spreadsheet", new StreamReader(mimetype.Open()).ReadToEnd());
                Assert.Contains("content.xml", XDocument.Load(zip.GetEntry("META-INF/manifest.xml").Open()).ToString());
                XNamespace table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
                // All three sections go on one table, named Enrollment.
                XElement sheet = XDocument.Load(zip.GetEntry("content.xml").Open()).Descendants(table + "table").Single();
                Assert.Equal("Enrollment", (string)sheet.Attribute(table + "name"));
                // Matching on the local name ending in "table-cell" takes in covered cells too, so
                // a merged group caption keeps its blank columns. A cell's text is its paragraphs
                // joined by "\n".
                rows = sheet.Elements(table + "table-row")
                    .Select(r => r.Elements().Where(c => c.Name.LocalName.EndsWith("table-cell")).Select(c => string.Join("\n", c.Elements().Select(p => p.Value))).ToArray())
                    .ToList();
            }
            int enrollment = rows.FindIndex(r => r[0] == "Enrollment Master");
            int benefit = rows.FindIndex(r => r[0] == "Benefit");
            // The title here is "Reporting Category", while csv and the single-sheet xlsx use
            // "Reporting category".
            int category = rows.FindIndex(r => r[0] == "Reporting Category");
            Assert.Equal(new[] { "Id", "File", "", "", "", "Sponsor and Payer" }, rows[enrollment + 1].Take(6));
            AssertColumns(rows.Skip(enrollment + 2).Take(3), new[] { "Id", "File Name", "Last Name", "First Name" },
                new[] { "1", "sample.834", "SMITH", "JOHN" }, new[] { "2", "sample.834", "SMITH", "JANE" });
            AssertColumns(rows.Skip(enrollment + 2).Take(3), new[] { "Id", "DateType1", "Date1" },
                new[] { "1", "336", "01/01/2020" }, new[] { "2", "", "" });
            AssertColumns(rows.Skip(benefit + 2).Take(5), new[] { "Id", "Enrollment Id", "Plan", "Policy Number" },
                new[] { "1", "1", "PPO PLAN", "GRP100" }, new[] { "2", "1", "DENTAL PLAN", "" }, new[] { "3", "2", "PPO PLAN", "" }, new[] { "4", "2", "DENTAL PLAN", "" });
            // The rows here are title, group row, captions and then data, so category + 3 is the
            // first category.
            Assert.Equal(new[] { "1", "1", "PLAN YEAR", "17", "2024", "01/01/2024" }, rows[category + 3].Take(6));
        }

        [Fact]
        public void OldLayoutFillsTheTemplateWithTheChosenFields()
        {
            // "xlsold" fills Template.xls from ExcelHeaderFields and ExcelTableFields instead of
            // the three field lists.
            string output = UseExport("xlsold");
            Registry834 reg = Registry834.GetRegistryWrapper();
            // An entry without a caption uses its field name as caption, as "PolicyNumber" and
            // "FileName" show in the header check below.
            reg["ExcelHeaderFields"] = string.Join(FM, "FileDate" + VM + "File Date", "PolicyNumber", "NumberOfRecords" + VM + "Records", "FileName");
            // "Member Name" and "Coverage" are group entries that give the group caption row; the
            // sub-fields under them use backslash paths.
            reg["ExcelTableFields"] = string.Join(FM, "Member Name" + VM + "Member", "Member Name\\MemberLastName" + VM + "Last Name",
                "Member Name\\MemberFirstName", "Coverage", "Coverage\\CoverageDescription" + VM + "Plans", "Coverage\\COB_Begin");
            // The first member's first coverage has an amount and other insurance that begins on
            // 03/01/2023.
            List<string> segments = File.ReadAllLines(TestEnvironment.DataFile("sample.834")).ToList();
            // IndexOf finds the first DTP*348 line, so the segments go into the first member's
            // first coverage only.
            segments.InsertRange(segments.IndexOf("DTP*348*D8*20240201~") + 1, new[] { "AMT*P3*125~", "COB*P*POL9*1~", "DTP*344*D8*20230301~" });
            string input = Path.Combine(TestEnvironment.NewFolder("in"), "sample.834");
            // The SE segment count goes from 35 to 38 to match the three inserted segments.
            File.WriteAllLines(input, segments.Select(l => l.Replace("SE*35*", "SE*38*")));
            // The template is looked for in the program's folder, which under the test runner is
            // the test host's; the shipped copy is put there for the run.
            string template = Path.Combine(Application.StartupPath, "Template.xls");
            // Overwrite is on so that a copy left by an earlier run does not make the copy fail.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template.xls"), template, true);
            try
            {
                Run("E", input);
            }
            finally
            {
                // Deleted in finally, so a failed run does not leave the template in the test
                // host's folder.
                File.Delete(template);
            }

            using (ExcelPackage package = new ExcelPackage(new FileInfo(Path.Combine(output, "sample.xls"))))
            {
                List<string[]> rows = Rows(package.Workbook.Worksheets.Single());
                // The header block is a caption row over a value row; Records is 2 for the two
                // members.
                AssertColumns(rows, new[] { "File Date", "PolicyNumber", "Records", "FileName" }, new[] { "01/15/2024", "POLICY123", "2", "sample.834" });
                Assert.Equal(new[] { "Member", "", "Coverage" }, rows[3].Take(3));
                // Row 4 holds the group captions ("Member" spans two columns) and row 5 the field
                // captions. A member's coverages share one cell joined by Environment.NewLine, and
                // only JOHN's first coverage has a COB date.
                AssertColumns(rows.Skip(4), new[] { "Last Name", "MemberFirstName", "Plans", "COB_Begin" },
                    new[] { "SMITH", "JOHN", "PPO PLAN" + Environment.NewLine + "DENTAL PLAN", "03/01/2023" }, new[] { "SMITH", "JANE", "PPO PLAN" + Environment.NewLine + "DENTAL PLAN", "" });
            }
        }

        [Fact]
        public void AFieldListLeftEmptyGivesSectionsWithOnlyTheIdColumnAndTheOthersInFull()
        {
            string output = UseExport("ods");
            Registry834 reg = Registry834.GetRegistryWrapper();
            // An empty list still gives its section, with only the Id column. In the last test,
            // all three lists null stops the export instead.
            reg["EnrollmentFieldsExport"] = "";
            reg["EnrollmentReportingCategoryFieldsExport"] = "";

            string log = Run("E");

            Assert.Contains("sample.ods' has been created", log);
            List<string[]> rows;
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(output, "sample.ods")))
            {
                XNamespace table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
                rows = XDocument.Load(zip.GetEntry("content.xml").Open()).Descendants(table + "table-row")
                    .Select(r => r.Elements().Where(c => c.Name.LocalName.EndsWith("table-cell")).Select(c => string.Join("\n", c.Elements().Select(p => p.Value))).ToArray())
                    .ToList();
            }
            int enrollment = rows.FindIndex(r => r[0] == "Enrollment Master");
            Assert.Equal(new[] { new[] { "Id" }, new[] { "1" }, new[] { "2" } }, rows.Skip(enrollment + 2).Take(3));
            AssertColumns(rows.Skip(rows.FindIndex(r => r[0] == "Benefit") + 2), new[] { "Id", "Enrollment Id", "Plan" },
                new[] { "1", "1", "PPO PLAN" }, new[] { "2", "1", "DENTAL PLAN" }, new[] { "3", "2", "PPO PLAN" }, new[] { "4", "2", "DENTAL PLAN" });
            Assert.Equal(new[] { new[] { "Id" }, new[] { "1" } }, rows.Skip(rows.FindIndex(r => r[0] == "Reporting Category") + 2).Take(2));

            // UseExport puts the shipped lists back, so the enrollment list is emptied again for
            // the csv run.
            output = UseExport("csv");
            reg["EnrollmentFieldsExport"] = "";
            Run("E");
            string[] lines = File.ReadAllLines(Path.Combine(output, "sample.csv"));
            Assert.Equal(new[] { "Enrollment", "Id,", "1,", "2,", "", "Benefit" }, lines.Skip(1).Take(6));
            Assert.StartsWith("1,1,021,HLT,PPO PLAN,", lines[8]);

            output = UseExport("csv");
            // This time only the benefit list is empty; the enrollment list keeps its shipped
            // columns.
            reg["EnrollmentDetailFieldsExport"] = "";
            Run("E");
            lines = File.ReadAllLines(Path.Combine(output, "sample.csv"));
            int benefit = Array.IndexOf(lines, "Benefit");
            // Counting back from "Benefit", there is a blank line and then the two members, so
            // benefit - 3 is JOHN.
            Assert.Contains(",SMITH,JOHN,", lines[benefit - 3]);
            Assert.Equal(new[] { "Id,", "1,", "2,", "3,", "4,", "", "Reporting category" }, lines.Skip(benefit + 1).Take(7));
            // The lines run Id heading (+1), four coverages (+2 to +5), a blank (+6), the category
            // title (+7) and its heading (+8), so +9 is the first category.
            Assert.Equal("1,1,PLAN YEAR,17,2024,01/01/2024,,", lines[benefit + 9]);
        }

        [Fact]
        public void AFieldNamedTwiceStopsTheExportWithAnErrorAndNoFile()
        {
            Registry834 reg = Registry834.GetRegistryWrapper();
            // Each run gives a format, a field list setting and a field; the field is appended
            // after an "Again" entry, so the list names it twice when it is already there.
            foreach (string[] run in new[] { new[] { "xlsx", "EnrollmentFieldsExport", "Member\\MemberLastName" }, new[] { "xlsx", "EnrollmentDetailFieldsExport", "Coverage\\Description" },
                new[] { "xlsx", "EnrollmentReportingCategoryFieldsExport", "Category\\Name" }, new[] { "csv", "EnrollmentFieldsExport", "Member\\MemberLastName" } })
            {
                // A new folder for each run, so the empty check sees only that run's output.
                string output = UseExport(run[0]);
                reg[run[1]] += FM + "Again" + FM + run[2];

                string log = Run("E");

                Assert.Contains("Error: ", log);
                Assert.DoesNotContain("has been created", log);
                Assert.Empty(Directory.GetFiles(output));
            }
        }

        [Fact]
        public void MissingFolderOrFieldsStopTheExportAndAFileWithoutMembersGivesAnEmptyOne()
        {
            Registry834 reg = Registry834.GetRegistryWrapper();
            string output = UseExport("xlsx");
            // With no folder set, the export stops before writing.
            reg["ExcelFiles"] = null;
            Assert.Contains("Error: You need to determine the directory where the Spreadsheet file will be saved!", Run("E"));

            // UseExport sets the folder again before the fields are removed.
            output = UseExport("xlsx");
            foreach (string key in new[] { "EnrollmentFieldsExport", "EnrollmentDetailFieldsExport", "EnrollmentReportingCategoryFieldsExport" })
            {
                reg[key] = null;
            }
            Assert.Contains("Error: You need to set up fields to be saved in the Spreadsheet file", Run("E"));
            Assert.Empty(Directory.GetFiles(output));

            output = UseExport("csv");
            string[] envelope = File.ReadAllLines(TestEnvironment.DataFile("sample.834"));
            string input = Path.Combine(TestEnvironment.NewFolder("in"), "empty.834");
            // Keeps the sample's first two lines and its last, with a GE of count zero between
            // them, so no transaction and no member is read.
            File.WriteAllLines(input, new[] { envelope[0], envelope[1], "GE*0*101~", envelope.Last() });
            string log = Run("E", input);
            Assert.DoesNotContain("Error", log);
            Assert.Contains("0 Records have been processed", log);
            // Filtering out data and blank lines leaves only the three section titles, so an input
            // without members still gives a file with every section.
            Assert.Equal(new[] { "Enrollment", "Benefit", "Reporting category" }, File.ReadAllLines(Path.Combine(output, "empty.csv")).Where(l => !l.Contains(",") && l != ""));
        }

        /// <summary>
        /// Points the export at a new folder, with the format, the sheet choice and the column
        /// lists shipped in the program's App.config.
        /// </summary>
        private static string UseExport(string format, string sheets = "S")
        {
            string output = TestEnvironment.NewFolder("sheets");
            Registry834 reg = Registry834.GetRegistryWrapper();
            reg["ExcelFiles"] = output;
            reg["SpreadsheetFormatExport"] = format;
            reg["InSingleSheetExport"] = sheets;
            // All three lists are reset on every call, so edits made by an earlier test, or by an
            // earlier part of the same test, do not carry over.
            foreach (string key in new[] { "EnrollmentFieldsExport", "EnrollmentDetailFieldsExport", "EnrollmentReportingCategoryFieldsExport" })
            {
                reg[key] = TestEnvironment.AppSetting(key);
            }
            return output;
        }

        /// <summary>
        /// Runs the letters on a copy of the sample (or on input) and gives the log of the run.
        /// </summary>
        private static string Run(string letters, string input = null)
        {
            // A new log item is started before the run, and that item's text is what the method
            // returns.
            LogUtil.NewLogItem();
            // The command is one argument of the form "path,letters". By default the run works on
            // a fresh copy, so the sample in Data is never changed.
            TestEnvironment.RunCommandLine((input ?? TestEnvironment.CopyOfDataFile("sample.834")) + "," + letters);
            return Log834.GetLog().ItemLogStringValue();
        }

        private static List<string[]> Rows(ExcelWorksheet sheet)
        {
            // EPPlus rows and columns start at 1 and run to the used range's end. Convert.ToString
            // turns empty cells into "" and numbers into their text.
            return Enumerable.Range(1, sheet.Dimension.End.Row)
                .Select(r => Enumerable.Range(1, sheet.Dimension.End.Column).Select(c => Convert.ToString(sheet.Cells[r, c].Value)).ToArray())
                .ToList();
        }

        /// <summary>
        /// The first row holds the captions; the rows after it hold, under the given captions,
        /// the expected values.
        /// </summary>
        private static void AssertColumns(IEnumerable<string[]> rows, string[] captions, params string[][] expected)
        {
            string[] heading = rows.First();
            // Each caption maps to its first column in the heading, and a missing caption fails
            // the test.
            int[] columns = captions.Select(c => Array.IndexOf(heading, c)).ToArray();
            Assert.DoesNotContain(-1, columns);
            // Only as many rows after the heading as there are expected arrays are compared; any
            // further rows are ignored.
            Assert.Equal(expected, rows.Skip(1).Take(expected.Length).Select(r => columns.Select(c => r[c]).ToArray()));
        }
    }
}
