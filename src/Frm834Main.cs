/*
 * Runs the main window. The Screen, Print and Image ticks are loaded from the registry wrapper at
 * start and saved back on each Process click, and the file and folder pickers share the
 * LastDirectory value. Process builds a fresh Commands834 from the path and ticks and runs it on
 * the UI thread. Its RecordPrintingIsReady event updates the count and progress bar and pumps
 * messages, so a Stop click can reach the running command. The Create group and the menus hand
 * their input to Commands834 or to setup windows shown modally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using HIPAABase;
using HIPAAEnrollmentMaster.Classes;
using HIPAAEnrollmentMaster.DataImport;

namespace HIPAAEnrollmentMaster
{
    /// <summary>
    /// The main window: processes an 834 file or folder into the ticked outputs, shows EDI files,
    /// creates 834 files from a query, and opens the setup windows, the code sets and the help.
    /// </summary>
    public class Frm834Main : Form
    {
        #region Windows Designer

        public TextBox txtPath;
        public Button cmdFile;
        public Button cmdFolder;
        public CheckBox chkScreen;
        public CheckBox chkPrint;
        public CheckBox chkImage;
        public CheckBox chkAscii;
        public CheckBox chkSpreadsheet;
        public CheckBox chkDatabase;
        public Button cmdProcess;
        public Button cmdStop;
        public Label lblRecords;
        public ProgressBar prgFile;
        public TextBox txtQuery;
        public TextBox txtOutputFile;
        public Button cmdCreate;
        public MenuStrip mnuMain;
        public ToolStripMenuItem mnuCodeSets;

        #endregion

        private readonly Registry834 _reg = Registry834.GetRegistryWrapper();
        /// <summary>
        /// Kept in a field so the Stop button and the progress handler reach the command of the
        /// current run; it is null until the first Process click.
        /// </summary>
        private Commands834 _cmd;

        public Frm834Main()
        {
            InitializeComponent();
            Help834.SetHelp();
            // Builds the code-set menu and loads the code sets the outputs look up.
            new Dictionaries834(mnuCodeSets);
            chkScreen.Checked = _reg.BooleanValue("Screen");
            chkPrint.Checked = _reg.BooleanValue("Print");
            chkImage.Checked = _reg.BooleanValue("Image");
        }

        private void InitializeComponent()
        {
            Text = "HIPAA Enrollment Master";
            ClientSize = new Size(560, 330);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            mnuMain = new MenuStrip();
            ToolStripMenuItem mnuFile = new ToolStripMenuItem("&File");
            mnuFile.DropDownItems.Add("&View EDI File...", null, MnuViewEdi_Click);
            mnuFile.DropDownItems.Add(new ToolStripSeparator());
            mnuFile.DropDownItems.Add("E&xit", null, (sender, e) => Close());
            ToolStripMenuItem mnuSetup = new ToolStripMenuItem("&Setup");
            mnuSetup.DropDownItems.Add("&Spreadsheet File Setup...", null, (sender, e) => OpenDialog(new FrmExcelSetup()));
            mnuSetup.DropDownItems.Add("Spreadsheet &Import Setup...", null, (sender, e) => OpenDialog(new Frm834ExcelImportSetup()));
            mnuSetup.DropDownItems.Add("&Create Tables...", null, (sender, e) => OpenDialog(new Frm834CreateTable(_reg.RegistryValue("DatabaseType"))));
            ToolStripMenuItem mnuImport = new ToolStripMenuItem("&Import");
            mnuImport.DropDownItems.Add("Import &Enrollments...", null, (sender, e) => OpenDialog(new Frm834ExcelImport()));
            mnuCodeSets = new ToolStripMenuItem("&Code Sets");
            ToolStripMenuItem mnuHelp = new ToolStripMenuItem("&Help");
            mnuHelp.DropDownItems.Add("&Contents", null, (sender, e) => HelpBase.ShowHelp(this, ""));
            mnuMain.Items.AddRange(new ToolStripItem[] { mnuFile, mnuSetup, mnuImport, mnuCodeSets, mnuHelp });

            GroupBox grpProcess = new GroupBox { Text = "Process 834 file or folder", Location = new Point(8, 30), Size = new Size(544, 170) };
            txtPath = new TextBox { Location = new Point(10, 22), Size = new Size(350, 20) };
            cmdFile = new Button { Text = "File...", Location = new Point(368, 20), Size = new Size(80, 24) };
            cmdFile.Click += CmdFile_Click;
            cmdFolder = new Button { Text = "Folder...", Location = new Point(454, 20), Size = new Size(80, 24) };
            cmdFolder.Click += CmdFolder_Click;
            chkScreen = new CheckBox { Text = "Screen", Location = new Point(10, 54), AutoSize = true };
            chkPrint = new CheckBox { Text = "Print", Location = new Point(120, 54), AutoSize = true };
            chkImage = new CheckBox { Text = "Image", Location = new Point(240, 54), AutoSize = true };
            chkAscii = new CheckBox { Text = "ASCII", Location = new Point(10, 80), AutoSize = true };
            chkSpreadsheet = new CheckBox { Text = "Spreadsheet", Location = new Point(120, 80), AutoSize = true };
            chkDatabase = new CheckBox { Text = "Database", Location = new Point(240, 80), AutoSize = true };
            cmdProcess = new Button { Text = "Process", Location = new Point(368, 52), Size = new Size(80, 24) };
            cmdProcess.Click += CmdProcess_Click;
            cmdStop = new Button { Text = "Stop", Location = new Point(454, 52), Size = new Size(80, 24), Enabled = false };
            cmdStop.Click += (sender, e) => _cmd?.Stop();
            prgFile = new ProgressBar { Location = new Point(10, 112), Size = new Size(524, 18) };
            lblRecords = new Label { Location = new Point(10, 140), Size = new Size(524, 18), Text = "Records: 0" };
            grpProcess.Controls.AddRange(new Control[]
            {
                txtPath, cmdFile, cmdFolder, chkScreen, chkPrint, chkImage, chkAscii, chkSpreadsheet, chkDatabase, cmdProcess,
                cmdStop, prgFile, lblRecords
            });

            GroupBox grpCreate = new GroupBox { Text = "Create 834 file from the database", Location = new Point(8, 206), Size = new Size(544, 116) };
            Label lblQuery = new Label { Text = "Query:", Location = new Point(10, 25), AutoSize = true };
            txtQuery = new TextBox { Location = new Point(90, 22), Size = new Size(444, 20) };
            Label lblOutput = new Label { Text = "Output file:", Location = new Point(10, 55), AutoSize = true };
            txtOutputFile = new TextBox { Location = new Point(90, 52), Size = new Size(444, 20) };
            cmdCreate = new Button { Text = "Create", Location = new Point(454, 82), Size = new Size(80, 24) };
            cmdCreate.Click += CmdCreate_Click;
            grpCreate.Controls.AddRange(new Control[] { lblQuery, txtQuery, lblOutput, txtOutputFile, cmdCreate });

            Controls.AddRange(new Control[] { grpProcess, grpCreate, mnuMain });
            MainMenuStrip = mnuMain;
        }

        private void OpenDialog(Form form)
        {
            // Disposes the dialog once it closes, since each menu click builds a new one.
            using (form)
            {
                form.ShowDialog(this);
            }
        }

        private void CmdFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog { InitialDirectory = _reg.RegistryValue("LastDirectory") })
            {
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    txtPath.Text = ofd.FileName;
                    // Remembers the folder of the chosen file, not the file itself, so both
                    // pickers open there next time.
                    _reg["LastDirectory"] = Path.GetDirectoryName(ofd.FileName);
                }
            }
        }

        private void CmdFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog { SelectedPath = _reg.RegistryValue("LastDirectory") })
            {
                if (fbd.ShowDialog(this) == DialogResult.OK)
                {
                    txtPath.Text = fbd.SelectedPath;
                    _reg["LastDirectory"] = fbd.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Processes the chosen file or folder with the ticked outputs; Stop stays usable while the
        /// records are handled.
        /// </summary>
        private void CmdProcess_Click(object sender, EventArgs e)
        {
            _reg["Screen"] = chkScreen.Checked.ToString();
            _reg["Print"] = chkPrint.Checked.ToString();
            _reg["Image"] = chkImage.Checked.ToString();
            _cmd = new Commands834
            {
                Path = txtPath.Text,
                NeedToShowOnScreen = chkScreen.Checked,
                NeedToPrintForm = chkPrint.Checked,
                NeedToCreateImage = chkImage.Checked,
                NeedToExportToAscii = chkAscii.Checked,
                NeedToExportToExcel = chkSpreadsheet.Checked,
                NeedToExportToDb = chkDatabase.Checked
            };
            _cmd.RecordPrintingIsReady += Cmd_RecordPrintingIsReady;
            // When Initialize returns false, nothing is run and the buttons are left as they are.
            if (!_cmd.Initialize())
            {
                return;
            }
            lblRecords.Text = "Records: 0";
            cmdProcess.Enabled = false;
            cmdStop.Enabled = true;
            // Execute runs on the UI thread; the finally block puts the buttons back even when it
            // throws, so Process is never left disabled.
            try
            {
                _cmd.Execute();
            }
            finally
            {
                cmdProcess.Enabled = true;
                cmdStop.Enabled = false;
            }
        }

        private void Cmd_RecordPrintingIsReady(object sender, EventArgs e)
        {
            lblRecords.Text = "Records: " + _cmd.RecordsCount;
            // PercentDone is capped at 100 because the progress bar keeps its default Maximum of
            // 100, and a larger Value would throw.
            prgFile.Value = Math.Min(100, _cmd.PercentDone);
            // Lets the window repaint and handle a Stop click between records, because the run
            // blocks the message loop.
            Application.DoEvents();
        }

        private void MnuViewEdi_Click(object sender, EventArgs e)
        {
            string fileName = "";
            string shortFileName = "";
            Commands834.ShowEdiEditor(this, ref fileName, ref shortFileName);
        }

        private void CmdCreate_Click(object sender, EventArgs e)
        {
            // The output path is trimmed, but the query is passed as typed.
            new Commands834().CreateEdiFile(txtQuery.Text, txtOutputFile.Text.Trim(), "", "", "");
        }
    }
}
