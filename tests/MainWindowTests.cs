/*
 * Runs the main 834 window and the Excel setup window in-process. One test processes a sample file
 * with ASCII output into a folder named in the Registry834 settings. The other saves spreadsheet
 * choices and checks that a new window reads them back. Private controls are reached through
 * reflection.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HIPAAEnrollmentMaster.Classes;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowProcessesAFileWithAsciiTicked()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string output = TestEnvironment.NewFolder("ascii");
            // The ASCII output goes to the folder stored under ASCIIFiles, so the setting is made
            // before the window is created.
            Registry834.GetRegistryWrapper()["ASCIIFiles"] = output;

            using (Frm834Main main = new Frm834Main())
            {
                main.Show();
                main.txtPath.Text = input;
                main.chkAscii.Checked = true;
                main.cmdProcess.PerformClick();

                Assert.Equal("Records: 2", main.lblRecords.Text);
                // Processing also fills the Code Sets menu, with 40 items for this sample.
                Assert.Equal(40, main.mnuCodeSets.DropDownItems.Count);
            }
            // The ASCII file takes the input's name with a .txt extension: sample.834 gives
            // sample.txt.
            Assert.Equal(3, File.ReadAllLines(Path.Combine(output, "sample.txt")).Length);
        }

        [Fact]
        public void ExcelSetupSavesItsChoicesAndReadsThemBack()
        {
            // Clearing both settings makes the first window start with nothing saved, so only the
            // ticks below end up stored.
            Registry834.GetRegistryWrapper()["ExcelHeaderFields"] = null;
            Registry834.GetRegistryWrapper()["ExcelTableFields"] = null;
            using (FrmExcelSetup setup = new FrmExcelSetup())
            {
                setup.Show();
                setup.tvwHeader.Nodes["FileDate"].Checked = true;
                setup.tvwTable.Nodes["Member Name"].Nodes[0].Checked = true;
                Control("optOds", setup).Checked = true;
                ((Button)typeof(FrmExcelSetup).GetField("btnSave", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup)).PerformClick();
            }

            // The ods option is stored as the text ods under SpreadsheetFormat.
            Assert.Equal("ods", Registry834.GetRegistryWrapper()["SpreadsheetFormat"]);
            using (FrmExcelSetup setup = new FrmExcelSetup())
            {
                setup.Show();
                Assert.True(setup.tvwHeader.Nodes["FileDate"].Checked);
                // FileType and the second child stay unticked, so only the ticked nodes were
                // saved.
                Assert.False(setup.tvwHeader.Nodes["FileType"].Checked);
                Assert.True(setup.tvwTable.Nodes["Member Name"].Nodes[0].Checked);
                Assert.False(setup.tvwTable.Nodes["Member Name"].Nodes[1].Checked);
                Assert.True(Control("optOds", setup).Checked);
            }
        }

        /// <summary>
        /// Reads a private field of the form by name and casts it to RadioButton.
        /// </summary>
        private static RadioButton Control(string name, Form form)
        {
            return (RadioButton)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
