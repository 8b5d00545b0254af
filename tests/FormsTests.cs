using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DynamicArrayNamespace;
using HIPAABase.License;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using PdfSharp.Pdf.IO;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    /// <summary>
    /// Member forms as images (letter I) and on the printer (letter P).
    /// </summary>
    public class FormsTests
    {
        private static readonly ProgramLicense ImagesLicensed = new ProgramLicense { CreateImagesIsLicensed = true };

        private static string ImageSettings(string format, bool filePerMember, string folderScheme = "")
        {
            string images = TestEnvironment.NewFolder("images");
            Registry834 reg = Registry834.GetRegistryWrapper();
            reg["ImageFiles"] = images;
            reg["ImageFormat"] = format;
            reg["MultiImageFile"] = filePerMember.ToString();
            reg["ImageFolder"] = folderScheme;
            return images;
        }

        /// <summary>
        /// A PDF per member; each member record carries its image's folder and file name, which
        /// the spreadsheet written after it (letter E, csv) shows.
        /// </summary>
        [Fact]
        public void LetterIWritesAPdfPerMemberAndTheRecordCarriesIt()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string images = ImageSettings("PDF", true);
            string sheets = TestEnvironment.NewFolder("sheets");
            Registry834 reg = Registry834.GetRegistryWrapper();
            reg["ExcelFiles"] = sheets;
            reg["SpreadsheetFormatExport"] = "csv";
            reg["EnrollmentFieldsExport"] = string.Join("\u00fe", "File\u00fdFile", "File\\ImageFilePath\u00fdImage Folder", "File\\ImageFileName\u00fdImage File");
            try
            {
                TestEnvironment.RunCommandLine(input + ",IE", ImagesLicensed);
            }
            finally
            {
                reg["EnrollmentFieldsExport"] = null;
                reg["SpreadsheetFormatExport"] = null;
            }

            string[] files = Directory.GetFiles(images).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "sample.pdf", "sample_1.pdf" }, files.Select(Path.GetFileName));
            Assert.Equal(new[] { 1, 1 }, files.Select(PageCount));
            string[] csv = File.ReadAllLines(Path.Combine(sheets, "sample.csv"));
            int enrollment = Array.IndexOf(csv, "Enrollment");
            Assert.Equal(new[] { "Id,ImageFilePath,ImageFileName,", "1," + images + ",sample.pdf,", "2," + images + ",sample_1.pdf," },
                csv.Skip(enrollment + 1).Take(3));
        }

        /// <summary>
        /// UsePdfCompression off leaves the page contents readable, in one file per input too.
        /// </summary>
        [Fact]
        public void PdfCompressionSettingHoldsForOneFilePerInput()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string images = ImageSettings("PDF", false);
            Registry834 reg = Registry834.GetRegistryWrapper();
            reg["UsePdfCompression"] = "False";
            try
            {
                TestEnvironment.RunCommandLine(input + ",I", ImagesLicensed);
            }
            finally
            {
                reg["UsePdfCompression"] = null;
            }

            string file = Assert.Single(Directory.GetFiles(images));
            Assert.Equal(2, PageCount(file));
            Assert.Contains("(Enrollment Record)", File.ReadAllText(file));
        }

        /// <summary>
        /// One PDF per input file: a file without members gives no PDF and no error.
        /// </summary>
        [Fact]
        public void OneFilePdfOfAFileWithoutMembersEndsWithoutError()
        {
            string input = Path.Combine(TestEnvironment.NewFolder("in"), "empty.834");
            File.WriteAllText(input, "ISA*00*          *00*          *ZZ*SPONSOR01      *ZZ*PAYER01        *240115*1230*^*00501*000000101*0*T*:~"
                + "GS*BE*SPONSOR01*PAYER01*20240115*1230*101*X*005010X220A1~GE*0*101~IEA*1*000000101~");
            string images = ImageSettings("PDF", false);
            LogUtil.NewLogItem();

            TestEnvironment.RunCommandLine(input + ",I", ImagesLicensed);

            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());
            Assert.Empty(Directory.GetFileSystemEntries(images));
        }

        /// <summary>
        /// A member whose image cannot be written (a folder holds its name) ends the image output
        /// for the rest of the run, as a failed output does: the next member is not tried.
        /// </summary>
        [Fact]
        public void AnImageThatCannotBeWrittenEndsTheImageOutput()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string images = ImageSettings("TIFF", true);
            Directory.CreateDirectory(Path.Combine(images, "sample.tif"));
            LogUtil.NewLogItem();

            TestEnvironment.RunCommandLine(input + ",I", ImagesLicensed);

            string log = Log834.GetLog().ItemLogStringValue();
            Assert.Single(log.Split('\n'), l => l.Contains("Can't create file sample.tif"));
            Assert.Equal(new[] { "sample.tif" }, Directory.GetFileSystemEntries(images).Select(Path.GetFileName));
        }

        [Fact]
        public void LetterIWritesOneMultiPageTiffPerInputFile()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string images = ImageSettings("TIFF", false);

            TestEnvironment.RunCommandLine(input + ",I", ImagesLicensed);

            string file = Assert.Single(Directory.GetFiles(images));
            Assert.Equal("sample.tif", Path.GetFileName(file));
            using (Image tiff = Image.FromFile(file))
            {
                Assert.Equal(2, tiff.GetFrameCount(FrameDimension.Page));
            }
        }

        [Fact]
        public void LetterIWithoutTheImageLicenceWritesNothing()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string images = ImageSettings("PDF", true);
            LogUtil.NewLogItem();

            TestEnvironment.RunCommandLine(input + ",I", new ProgramLicense());

            Assert.Empty(Directory.GetFileSystemEntries(images));
            Assert.Contains("Image creation is not licensed", Log834.GetLog().ItemLogStringValue());
        }

        /// <summary>
        /// ImageFolder: "" writes straight into ImageFiles; any other value adds a year folder,
        /// under which Week adds the week number, Day yyyyMMdd and MonthDay the month name and the
        /// day. The member record carries the folder and the file name for later outputs.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("Week")]
        [InlineData("Day")]
        [InlineData("MonthDay")]
        [InlineData("Month")]
        public void ImageFolderSchemeSetsTheFolderKeptInTheRecord(string scheme)
        {
            string images = ImageSettings("PDF", true, scheme);
            DateTime now = DateTime.Now;
            string expected = images;
            if (scheme != "")
            {
                expected += "\\" + now.Year;
                switch (scheme)
                {
                    case "Week":
                        expected += "\\" + now.WeekNumber();
                        break;
                    case "Day":
                        expected += "\\" + now.ToString("yyyyMMdd");
                        break;
                    case "MonthDay":
                        expected += "\\" + now.ToString("MMMM") + "\\" + now.Day;
                        break;
                }
            }
            DynamicArray member = new DynamicArray();
            member.Field(21).StringValue = "0001";

            Print834 printer = new Print834 { ShortFileName = "members.834" };
            Assert.True(printer.SetTypeOfPrinting(needToCreateImage: true));
            Assert.True(printer.Print(member, 1, "834"));
            printer.Finish();

            Assert.Equal(expected, member.Value(13, 1).StringValue);
            Assert.Equal("members.pdf", member.Value(13, 2).StringValue);
            Assert.True(File.Exists(Path.Combine(expected.Replace('\\', Path.DirectorySeparatorChar), "members.pdf")));
        }

        /// <summary>
        /// An image folder that starts with backslashes, as a network share does, is kept whole
        /// in the member record.
        /// </summary>
        [Theory]
        [InlineData("PDF", "members.pdf")]
        [InlineData("TIFF", "members.tif")]
        public void ShareImageFolderIsKeptWholeInTheRecord(string format, string file)
        {
            string share = "\\" + ImageSettings(format, true).Replace('/', '\\');
            Registry834.GetRegistryWrapper()["ImageFiles"] = share;
            DynamicArray member = new DynamicArray();
            member.Field(21).StringValue = "0001";

            Print834 printer = new Print834 { ShortFileName = "members.834" };
            Assert.True(printer.SetTypeOfPrinting(needToCreateImage: true));
            Assert.True(printer.Print(member, 1, "834"));
            printer.Finish();

            Assert.Equal(share, member.Value(13, 1).StringValue);
            Assert.Equal(file, member.Value(13, 2).StringValue);
        }

        /// <summary>
        /// The printer here is CUPS with the cups-pdf queue as the default printer (.ci/run), so
        /// each printed member ends as a PDF file in cups-pdf's output folder.
        /// </summary>
        [Fact]
        public void LetterPPrintsEachMemberOnTheDefaultPrinter()
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            string output = CupsPdfOutputFolder();
            var before = new HashSet<string>(Directory.Exists(output) ? Directory.GetFiles(output, "*.pdf") : new string[0]);
            LogUtil.NewLogItem();

            TestEnvironment.RunCommandLine(input + ",P");

            Assert.Contains("Enrollment Records will be printed", Log834.GetLog().ItemLogStringValue());
            Assert.DoesNotContain("Error", Log834.GetLog().ItemLogStringValue());

            // cups-pdf writes each file while its job runs: wait until both are whole.
            string[] printed = new string[0];
            int[] pages = new int[0];
            for (int i = 0; i < 120 && !(printed.Length == 2 && pages.All(n => n == 1)); i++)
            {
                Thread.Sleep(500);
                printed = Directory.Exists(output) ? Directory.GetFiles(output, "*.pdf").Where(f => !before.Contains(f)).ToArray() : printed;
                pages = printed.Select(PageCount).ToArray();
            }
            Array.ForEach(printed, File.Delete);
            Assert.Equal(new[] { 1, 1 }, pages);
        }

        /// <summary>
        /// The pages of a PDF file, or 0 while it cannot be read whole.
        /// </summary>
        private static int PageCount(string file)
        {
            try
            {
                using (var pdf = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                {
                    return pdf.PageCount;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The folder cups-pdf writes to: its Out setting, with ${USER} and ${HOME} of the user.
        /// </summary>
        private static string CupsPdfOutputFolder()
        {
            string user = Environment.UserName;
            string home = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).First(p => p[0] == user)[5];
            string outSetting = File.ReadAllLines("/etc/cups/cups-pdf.conf")
                .Select(l => l.Trim()).Last(l => l.StartsWith("Out ", StringComparison.Ordinal)).Substring(4).Trim();
            return outSetting.Replace("${USER}", user).Replace("${HOME}", home);
        }
    }

    /// <summary>
    /// On-screen viewing from the main window: one preview per member.
    /// </summary>
    public class PrintPreviewTests
    {
        /// <summary>
        /// Next goes on to the next member; Cancel, or a stop of the run (which closes the
        /// preview), ends it.
        /// </summary>
        [Theory]
        [InlineData("Next", 2)]
        [InlineData("Cancel", 1)]
        [InlineData("Stop", 1)]
        public void ScreenShowsEachMemberUntilCancelOrStop(string action, int expectedPreviews)
        {
            string input = TestEnvironment.CopyOfDataFile("sample.834");
            int previews = 0;
            LogUtil.FormIsVisible = true;
            try
            {
                using (Frm834Main main = new Frm834Main())
                using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    object lastDocument = null;
                    timer.Tick += (sender, e) =>
                    {
                        Frm834PrintPreview preview = Application.OpenForms.OfType<Frm834PrintPreview>().FirstOrDefault(f => f.Visible);
                        if (preview == null || preview.Document == lastDocument)
                        {
                            return;
                        }
                        lastDocument = preview.Document;
                        previews++;
                        switch (action)
                        {
                            case "Next":
                                ((Button)preview.AcceptButton).PerformClick();
                                break;
                            case "Cancel":
                                ((Button)preview.CancelButton).PerformClick();
                                break;
                            default:
                                // What the Stop button does; the button itself cannot be
                                // pressed while the preview is modal.
                                Commands834 run = (Commands834)typeof(Frm834Main)
                                    .GetField("_cmd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                                run.Stop();
                                break;
                        }
                    };
                    main.Show();
                    main.txtPath.Text = input;
                    main.chkScreen.Checked = true;
                    main.chkPrint.Checked = main.chkImage.Checked = main.chkAscii.Checked = main.chkSpreadsheet.Checked = main.chkDatabase.Checked = false;
                    timer.Start();
                    main.cmdProcess.PerformClick();
                    timer.Stop();
                }
            }
            finally
            {
                LogUtil.FormIsVisible = false;
                // The window keeps its ticks in the settings; the next window starts without them.
                foreach (string key in new[] { "Screen", "Print", "Image" })
                {
                    Registry834.GetRegistryWrapper()[key] = null;
                }
            }
            Assert.Equal(expectedPreviews, previews);
        }
    }
}
