using System.IO;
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
            Registry834.GetRegistryWrapper()["ASCIIFiles"] = output;

            using (Frm834Main main = new Frm834Main())
            {
                main.Show();
                main.txtPath.Text = input;
                main.chkAscii.Checked = true;
                main.cmdProcess.PerformClick();

                Assert.Equal("Records: 2", main.lblRecords.Text);
                Assert.Equal(40, main.mnuCodeSets.DropDownItems.Count);
            }
            Assert.Equal(3, File.ReadAllLines(Path.Combine(output, "sample.txt")).Length);
        }
    }
}
