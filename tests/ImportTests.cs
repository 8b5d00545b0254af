/*
 * Drives the enrollment import through its Windows Forms setup and import windows and through the
 * command line, then checks the rows that land in three MySQL tables. Each import test recreates
 * the tables, ticks fields in the setup window and saves them, and writes a file in the template's
 * layout with a random tag in the last name. It then runs the import and queries the rows by that
 * tag. A saved field choice outlives its window, so the test that adds coverage and provider
 * fields puts the choice back afterwards. Private controls and the private field-list method are
 * reached through the reflection helpers at the end of the class.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HIPAAClaimMaster.DataImport;
using HIPAAEnrollmentMaster.Classes;
using HIPAAEnrollmentMaster.DataImport;
using HIPAAUtilities;
using HIPAAUtilities.ImportData;
using OfficeOpenXml;
using MySqlConnector;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    /// <summary>
    /// xUnit gives every class in this collection the same DatabaseFixture and runs their tests one
    /// after another, which keeps them from racing over the shared tables and saved settings.
    /// </summary>
    [Collection(DatabaseFixture.Collection)]
    public class ImportTests
    {
        private readonly DatabaseFixture _database;

        /// <summary>
        /// xUnit passes in the collection's shared fixture; Query and CreateTables both go through
        /// it.
        /// </summary>
        public ImportTests(DatabaseFixture database)
        {
            _database = database;
        }

        [Fact]
        public void ImportSetupSavesFieldsMakesTemplateAndKeepsDefaultCode()
        {
            string template = Path.Combine(TestEnvironment.NewFolder("template"), "ExcelEnrollments.xlsx");
            using (Frm834ExcelImportSetup setup = ChooseImportFields())
            {
                // Only leaf fields come back: the ticked group nodes Header and Insured do not
                // appear in the list.
                Assert.Equal(new[] { "EnrollmentID", "SponsorID", "MemberLastName" }, Selected(setup, "tvwHeader"));
                setup.CreateMultiSheetExcel(template, Selected(setup, "tvwHeader"), Selected(setup, "tvwDetail"), Selected(setup, "tvwCategories"));
            }
            // A new window reads the choice saved by ChooseImportFields back into its trees.
            using (Frm834ExcelImportSetup reopened = new Frm834ExcelImportSetup())
            {
                reopened.Show();
                TreeView header = Member<TreeView>(reopened, "tvwHeader");
                Assert.True(header.Nodes["Header"].Nodes["SponsorID"].Checked);
                // Sponsor shares the ticked Header group with SponsorID but stays unticked, so the
                // saved choice is kept per field, not per group.
                Assert.False(header.Nodes["Header"].Nodes["Sponsor"].Checked);
            }
            // Row 1 of each sheet holds the column names: MemberLastName comes third after
            // EnrollmentID and SponsorID, and ReferenceID1 comes third after EnrollmentID and
            // Name.
            using (ExcelPackage package = new ExcelPackage(new FileInfo(template)))
            {
                Assert.Equal("MemberLastName", package.Workbook.Worksheets["EDI_Enrollment"].Cells["C1"].Value);
                Assert.Equal("InsuranceLine", package.Workbook.Worksheets["EDI_Benefits"].Cells["B1"].Value);
                Assert.Equal("ReferenceID1", package.Workbook.Worksheets["EDI_ReportingCategories"].Cells["C1"].Value);
            }

            // The code window for SponsorIDType stores the default picked in its combo box into
            // the DefaultkeyValue setting, which is read back below as a dictionary.
            using (frmFloatingBase codes = new frmFloatingBase(0, 0, "SponsorIDType"))
            {
                codes.Show();
                ComboBox combo = Member<ComboBox>(codes, "cmDefaultValue");
                combo.SelectedIndex = StringFunc.GetComboBoxIndex("FI", combo);
                Member<Button>(codes, "btnSave").PerformClick();
            }
            Dictionary<string, string> defaults = Common.ConvertElelemtToDict(Registry834.GetRegistryWrapper().RegistryValue("DefaultkeyValue"));
            Assert.Equal("FI", Common.GetValue(defaults, "SponsorIDType"));
        }

        [Fact]
        public void CommandLineImportsTemplateMadeWorkbooksAndCsv()
        {
            // Recreating the tables means the rows queried below come only from this test's
            // imports.
            CreateTables();
            // Eight hex digits of a new GUID are appended to each last name, so the queries match
            // only rows written in this run.
            string tag = System.Guid.NewGuid().ToString("N").Substring(0, 8);
            string folder = TestEnvironment.NewFolder("import");
            string multi = Path.Combine(folder, "multi.xlsx");
            string single = Path.Combine(folder, "single.xlsx");
            string csv = Path.Combine(folder, "members.csv");
            using (Frm834ExcelImportSetup setup = ChooseImportFields())
            {
                // A field of Additional File Level Data and one of COB3 sit between the others.
                Tick(Member<TreeView>(setup, "tvwHeader"), @"AddiFileData\AuthInfo");
                Tick(Member<TreeView>(setup, "tvwDetail"), @"COB3\COB3_Policy");
                // Saves the widened choice before both templates are made from it, so their
                // columns include AuthInfo and COB3_Policy.
                setup.cmdSaveFields.PerformClick();
                setup.CreateMultiSheetExcel(multi, Selected(setup, "tvwHeader"), Selected(setup, "tvwDetail"), Selected(setup, "tvwCategories"));
                setup.CreateSingleSheetExcel(single, Selected(setup, "tvwHeader"), Selected(setup, "tvwDetail"), Selected(setup, "tvwCategories"));
            }
            // Defaults for values a file leaves out: SponsorIDType has no column in any file, and
            // the second benefit's InsuranceLine cell is empty, so the checks below expect FI and
            // HLT to come from here.
            Registry834.GetRegistryWrapper().SetFieldInArray("DefaultkeyValue",
                Common.ConvertDictionaryToString(new Dictionary<string, string> { { "SPONSORIDTYPE", "FI" }, { "INSURANCELINE", "HLT" } }));
            FillWorkbook(multi, false, tag);
            FillWorkbook(single, true, tag);
            // The lines the template writer gives a csv file, then the data lines.
            File.WriteAllText(csv, string.Join(System.Environment.NewLine,
                "#Header#,EnrollmentID,AuthInfo,SponsorID,MemberLastName", "#Detail#,EnrollmentID,InsuranceLine,COB3_Policy",
                "#ReportingCategory#,EnrollmentID,Name,ReferenceID1", "#Header#,7,AUTH,123456789,Csv" + tag,
                "#Detail#,7,DEN,POL3", "#Detail#,7,,", "#ReportingCategory#,7,Region,R7", ""));

            // Each import is started as from the command line, with the file path and IM joined by
            // commas; the single-sheet workbook gets a third item, true.
            TestEnvironment.RunCommandLine(multi + ",IM");
            TestEnvironment.RunCommandLine(single + ",IM,true");
            TestEnvironment.RunCommandLine(csv + ",IM");

            // Each layout's member is found by its last name, such as Multi plus the tag, and its
            // benefits and category by the ID the database gave it, not by the file's EnrollmentID
            // of 1 or 7.
            foreach (string name in new[] { "Multi", "Single", "Csv" })
            {
                DataTable header = Query("SELECT ID, AuthInfo, SponsorID, SponsorIDType FROM EDI_Enrollment WHERE MemberLastName = @p0", name + tag);
                // Exactly one member row is expected for each layout, with SponsorIDType FI taken
                // from the defaults.
                Assert.Equal("AUTH|123456789|FI", string.Join("|", header.Rows.Cast<DataRow>().Select(r => r["AuthInfo"] + "|" + r["SponsorID"] + "|" + r["SponsorIDType"])));
                object id = header.Rows[0]["ID"];
                DataTable benefits = Query("SELECT InsuranceLine, COB3_Policy FROM EDI_Benefits WHERE EnrollmentID = @p0 ORDER BY InsuranceLine", id);
                // Sorted by InsuranceLine, DEN with POL3 comes first; the empty second benefit
                // gets HLT from the defaults and no policy, and a DBNull policy joins as an empty
                // string, hence the trailing space.
                Assert.Equal("DEN POL3,HLT ", string.Join(",", benefits.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1])));
                DataTable categories = Query("SELECT Name FROM EDI_ReportingCategories WHERE EnrollmentID = @p0", id);
                // Single throws unless exactly one category row was imported for the member.
                Assert.Equal("Region", categories.Rows.Cast<DataRow>().Single()[0]);
            }
        }

        [Fact]
        public void CommandLineImportFillsBenefitQualifierDefaultsAndStoresEmptyCellsAsNull()
        {
            CreateTables();
            string tag = System.Guid.NewGuid().ToString("N").Substring(0, 8);
            string csv = Path.Combine(TestEnvironment.NewFolder("import"), "members.csv");
            using (Frm834ExcelImportSetup setup = ChooseImportFields())
            {
                // CoverageID1 and ProviderLocation get columns of their own; their qualifiers get
                // none and must come from the defaults below.
                Tick(Member<TreeView>(setup, "tvwDetail"), @"BenefitData\CoverageID1", @"ProviderInfo\ProviderLocation");
                setup.cmdSaveFields.PerformClick();
            }
            // Defaults are set only for the two qualifier columns; ReferenceQual1 gets none, so it
            // should stay NULL.
            Registry834.GetRegistryWrapper().SetFieldInArray("DefaultkeyValue",
                Common.ConvertDictionaryToString(new Dictionary<string, string> { { "COVERAGEIDQUAL1", "1L" }, { "PROVIDERLOCATIONQUALIFIER", "LQ" } }));
            // The second benefit and the category leave their last cells empty.
            File.WriteAllText(csv, string.Join(System.Environment.NewLine,
                "#Header#,EnrollmentID,SponsorID,MemberLastName", "#Detail#,EnrollmentID,InsuranceLine,CoverageID1,ProviderLocation",
                "#ReportingCategory#,EnrollmentID,Name,ReferenceID1", "#Header#,3,123456789,Csv" + tag,
                "#Detail#,3,HLT,C1,L1", "#Detail#,3,DEN,,", "#ReportingCategory#,3,Region,", ""));

            // The finally block restores the field choice even if the import throws, so later
            // tests build templates without these two columns.
            try
            {
                TestEnvironment.RunCommandLine(csv + ",IM");
            }
            finally
            {
                // The other tests' fields again.
                using (Frm834ExcelImportSetup setup = new Frm834ExcelImportSetup())
                {
                    setup.Show();
                    TreeView detail = Member<TreeView>(setup, "tvwDetail");
                    detail.Nodes["BenefitData"].Nodes["CoverageID1"].Checked = false;
                    detail.Nodes["ProviderInfo"].Nodes["ProviderLocation"].Checked = false;
                    // ProviderInfo was ticked only for ProviderLocation, so the group is unticked
                    // too; BenefitData stays ticked for InsuranceLine.
                    detail.Nodes["ProviderInfo"].Checked = false;
                    setup.cmdSaveFields.PerformClick();
                }
            }

            object id = Query("SELECT ID FROM EDI_Enrollment WHERE MemberLastName = @p0", "Csv" + tag).Rows.Cast<DataRow>().Single()[0];
            DataTable benefits = Query("SELECT InsuranceLine, CoverageIDQual1, CoverageID1, ProviderLocationQualifier, ProviderLocation FROM EDI_Benefits WHERE EnrollmentID = @p0 ORDER BY InsuranceLine", id);
            // Both rows get their qualifiers from the defaults, even the DEN row, whose empty
            // CoverageID1 and ProviderLocation cells are stored as NULL rather than as empty
            // strings.
            Assert.Equal(new[] { "DEN|1L|NULL|LQ|NULL", "HLT|1L|C1|LQ|L1" }, benefits.Rows.Cast<DataRow>().Select(Cells));
            DataTable categories = Query("SELECT Name, ReferenceQual1, ReferenceID1 FROM EDI_ReportingCategories WHERE EnrollmentID = @p0", id);
            // ReferenceQual1 has neither a column nor a default, and the ReferenceID1 cell is
            // empty, so both come back NULL.
            Assert.Equal(new[] { "Region|NULL|NULL" }, categories.Rows.Cast<DataRow>().Select(Cells));
        }

        [Fact]
        public void ValidationFailureMarksTheRowFailedAndInsertsNothing()
        {
            CreateTables();
            string tag = System.Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(TestEnvironment.NewFolder("import"), "members.xlsx");
            using (Frm834ExcelImportSetup setup = ChooseImportFields())
            {
                setup.CreateMultiSheetExcel(file, Selected(setup, "tvwHeader"), Selected(setup, "tvwDetail"), Selected(setup, "tvwCategories"));
            }
            // Sheet 1 holds EnrollmentID, SponsorID and MemberLastName. Valid plus the tag is 13
            // characters. The second name is 85 characters (7 + 8 + 70), which the test expects to
            // exceed what MemberLastName allows. The Z benefit on sheet 2 belongs to member 2, so
            // it should be dropped along with its failed member.
            using (ExcelPackage package = new ExcelPackage(new FileInfo(file)))
            {
                package.Workbook.Worksheets[1].Cells["A2"].LoadFromArrays(new[]
                {
                    new object[] { 1, "1", "Valid" + tag },
                    new object[] { 2, "1", "TooLong" + tag + new string('x', 70) }
                });
                package.Workbook.Worksheets[2].Cells["A2"].LoadFromArrays(new[] { new object[] { 1, "DEN" }, new object[] { 2, "Z" + tag } });
                package.Save();
            }

            // Both are filled from the status window by the timer below and checked only after all
            // the windows are gone.
            object[] statuses = null;
            object message = null;
            using (Frm834ExcelImport window = new Frm834ExcelImport())
            using (Timer closer = new Timer { Interval = 200 })
            {
                // Every 200 ms the tick looks for the status window; a Windows Forms timer fires
                // on this thread only while messages are pumped, so it has to meet the window
                // while btnGo's click is still running.
                closer.Tick += (sender, e) =>
                {
                    Form status = Application.OpenForms.OfType<Frm834ExcelImportStatus>().FirstOrDefault();
                    if (status != null)
                    {
                        // Read while the window is open: it is disposed once closed.
                        DataGridView shown = (DataGridView)status.Controls.OfType<TabControl>().Single().TabPages["EDI_Enrollment"].Controls[0];
                        statuses = shown.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Import_Status"].Value).ToArray();
                        // Grid row 1 is the second member, the one whose last name is too long.
                        message = shown.Rows[1].Cells["Import_ErrorMessage"].Value;
                        status.Close();
                    }
                };
                window.Show();
                Member<TextBox>(window, "txtFilePath").Text = file;
                // With validation ticked, the over-long name is expected to fail its row instead
                // of reaching the insert.
                Member<CheckBox>(window, "chkValidateData").Checked = true;
                closer.Start();
                Member<Button>(window, "btnGo").PerformClick();
                // One failed member is counted in the label, read while the import window is still
                // open.
                Assert.Equal("1", Member<Label>(window, "lblImportFailClaims").Text);
            }

            Assert.Equal(new[] { "Success", "Failed" }, statuses);
            Assert.Contains("MemberLastName Length is higher", (string)message);
            Assert.Equal(1, Query("SELECT ID FROM EDI_Enrollment WHERE MemberLastName = @p0", "Valid" + tag).Rows.Count);
            // A LIKE prefix would still catch the long name if it had been cut short on insert.
            Assert.Equal(0, Query("SELECT ID FROM EDI_Enrollment WHERE MemberLastName LIKE @p0", "TooLong" + tag + "%").Rows.Count);
            // The failed member's benefit must not be inserted either.
            Assert.Equal(0, Query("SELECT ID FROM EDI_Benefits WHERE InsuranceLine = @p0", "Z" + tag).Rows.Count);
        }

        /// <summary>
        /// Fills a template with one member (last name: the layout and the tag), two benefits, the
        /// second without insurance line and COB3 policy, and one reporting category.
        /// </summary>
        private static void FillWorkbook(string file, bool singleSheet, string tag)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(file)))
            {
                // The values follow the widened columns: EnrollmentID, AuthInfo, SponsorID and
                // MemberLastName for the member, and EnrollmentID, InsuranceLine and COB3_Policy
                // for a benefit.
                object[][] header = { new object[] { 1, "AUTH", 123456789, (singleSheet ? "Single" : "Multi") + tag } };
                // The nulls leave the second benefit's cells empty, so the import has to take
                // InsuranceLine from the defaults.
                object[][] benefits = { new object[] { 1, "DEN", "POL3" }, new object[] { 1, null, null } };
                object[][] categories = { new object[] { 1, "Region", "R1" } };
                // The single sheet takes all rows from A4, each led by its #Header#, #Detail# or
                // #ReportingCategory# marker, and leaves rows 1 to 3 as the template wrote them.
                // The three sheets take their rows from A2, under row 1's column names.
                if (singleSheet)
                {
                    package.Workbook.Worksheets[1].Cells["A4"].LoadFromArrays(header.Select(r => new object[] { "#Header#" }.Concat(r).ToArray())
                        .Concat(benefits.Select(r => new object[] { "#Detail#" }.Concat(r).ToArray()))
                        .Concat(categories.Select(r => new object[] { "#ReportingCategory#" }.Concat(r).ToArray())));
                }
                else
                {
                    package.Workbook.Worksheets[1].Cells["A2"].LoadFromArrays(header);
                    package.Workbook.Worksheets[2].Cells["A2"].LoadFromArrays(benefits);
                    package.Workbook.Worksheets[3].Cells["A2"].LoadFromArrays(categories);
                }
                package.Save();
            }
        }

        /// <summary>
        /// The three tables made anew from the program's SQL Server scripts.
        /// </summary>
        private void CreateTables()
        {
            // The drop goes through the MySQL fixture, while the tables are created through the
            // program's own Database834.
            _database.Execute("DROP TABLE IF EXISTS EDI_Enrollment, EDI_Benefits, EDI_ReportingCategories");
            Database834 db = new Database834();
            foreach (string script in new[] { "EDI_Enrollment", "EDI_Benefits", "EDI_Categories" })
            {
                // The scripts are read from the Scripts folder beside the test binaries; a false
                // result from any script fails the test here.
                Assert.True(db.ExecuteCommand(File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Scripts", script + "_SQLServer.sql")), false));
            }
        }

        private DataTable Query(string sql, params object[] values)
        {
            using (MySqlConnection connection = _database.Connect())
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                DataTable table = new DataTable();
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    // Load reads every row before the reader and the connection are disposed.
                    table.Load(reader);
                }
                return table;
            }
        }

        /// <summary>
        /// Ticks in the import setup window the fields the tests' files hold, saves them and
        /// returns the window still open.
        /// </summary>
        private static Frm834ExcelImportSetup ChooseImportFields()
        {
            Frm834ExcelImportSetup setup = new Frm834ExcelImportSetup();
            setup.Show();
            Tick(Member<TreeView>(setup, "tvwHeader"), "EnrollmentID", @"Header\SponsorID", @"Insured\MemberLastName");
            Tick(Member<TreeView>(setup, "tvwDetail"), @"BenefitData\InsuranceLine");
            Tick(Member<TreeView>(setup, "tvwCategories"), @"ReportingCategories\EnrollmentID", @"ReportingCategories\Name", @"ReportingCategories\ReferenceID1");
            setup.cmdSaveFields.PerformClick();
            // The window is returned open, and each caller disposes it with a using block.
            return setup;
        }

        /// <summary>
        /// A row's cells joined by '|', a database null as NULL.
        /// </summary>
        private static string Cells(DataRow row)
        {
            // For example, a row of DEN, DBNull and C1 gives DEN|NULL|C1.
            return string.Join("|", row.ItemArray.Select(v => v is System.DBNull ? "NULL" : v));
        }

        /// <summary>
        /// Ticks the top-level node named before the backslash and the child named after it, so a
        /// group is always ticked with its field; a path with more than one backslash is read only
        /// to its second part.
        /// </summary>
        private static void Tick(TreeView tree, params string[] paths)
        {
            foreach (string path in paths)
            {
                TreeNode node = tree.Nodes[path.Split('\\')[0]];
                node.Checked = true;
                if (path.Contains("\\"))
                {
                    node.Nodes[path.Split('\\')[1]].Checked = true;
                }
            }
        }

        private static List<string> Selected(Frm834ExcelImportSetup setup, string tree)
        {
            // GetOnlySelectedFieldsInTree is private, so it is called through reflection with the
            // tree as its only argument; its list is what the tests pass to the template writers.
            MethodInfo selected = typeof(Frm834ExcelImportSetup).GetMethod("GetOnlySelectedFieldsInTree", BindingFlags.NonPublic | BindingFlags.Instance);
            return (List<string>)selected.Invoke(setup, new object[] { Member<TreeView>(setup, tree) });
        }

        private static T Member<T>(object owner, string name)
        {
            // Reads a private instance field by name; a wrong name makes GetField return null, and
            // the call then throws NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
