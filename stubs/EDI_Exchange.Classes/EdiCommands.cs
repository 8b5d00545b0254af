// Stand-in for the exchange module's command base of the EDI programs: the output options, the
// path and settings checks, file and folder processing, timing and the events for the window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ediware;
using HIPAAUtilities;

namespace EDI_Exchange.Classes
{
    public abstract class EdiCommands
    {
        protected RegistryUtil Reg;
        protected LogUtil _log;
        protected bool _stopFlag;
        protected bool _isLoadFile;
        protected string _errorMsg;
        protected string _filePath;
        public DateTime _StartDateTime;
        public DateTime StartFileTime;
        private List<string> _directoryFiles;
        private int _nextFile;
        private bool _moveProcessedFiles;
        private bool _deleteProcessedFiles;
        private DateTime _recordStart;

        public event EventHandler CheckIsFinished;
        public event EventHandler FileIsChecked;
        public event EventHandler StartParseFile;
        public event EventHandler FileIsReady;
        public event EventHandler RecordParsingIsReady;
        public event EventHandler RecordPrintingIsReady;

        public abstract bool CheckingOnCompliance { get; }

        public abstract int PercentDone { get; }

        public abstract int RecordsCount { get; }

        public bool NeedToShowOnScreen { get; set; }

        public bool NeedToPrintForm { get; set; }

        public bool NeedToCreateImage { get; set; }

        public bool NeedToExportToDb { get; set; }

        public bool NeedToCheckOnCompliance { get; set; }

        public string Path { get; set; }

        public string ProcessedFolder { get; set; }

        public string FileName { get; protected set; }

        public string ShortFileName { get; protected set; }

        public bool UseDirectory { get; protected set; }

        public int MaxClaimsQuantity { get; set; }

        public abstract bool Initialize();

        public abstract void Autoprocess();

        public abstract void AutoprocessOneFile(string pathToFile);

        public abstract void Execute();

        public abstract void StartComplianceCheck();

        public abstract void CancelComplianceCheck();

        protected abstract void ParseFile();

        public abstract void Stop(bool auto = false);

        /// <summary>
        /// Checks Path: a folder is processed file after file, a file alone. Sets UseDirectory,
        /// FileName and ShortFileName; a path that does not exist is logged as an error.
        /// </summary>
        public bool CheckPath()
        {
            string path = (Path ?? "").Trim().Trim('"');
            if (path.Length > 1)
            {
                path = path.TrimEnd('\\', '/');
            }
            if (Directory.Exists(path))
            {
                UseDirectory = true;
                Path = path;
                FileName = "";
                ShortFileName = "";
                return true;
            }
            if (File.Exists(path))
            {
                UseDirectory = false;
                Path = path;
                FileName = System.IO.Path.GetFullPath(path);
                ShortFileName = System.IO.Path.GetFileName(path);
                return true;
            }
            _log.ErrorMessage("The file or directory '" + path + "' does not exist!");
            return false;
        }

        /// <summary>
        /// Checks the settings of the processing: where processed files go (ProcessedFiles "Move"
        /// with ProcessedFilesDir, or "Delete"). With the exchange module processed files always go
        /// to its processed folders.
        /// </summary>
        public bool CheckSettings(bool ediExchangeUsed)
        {
            _moveProcessedFiles = ediExchangeUsed || Reg.RegistryValue("ProcessedFiles").Equals("Move", StringComparison.OrdinalIgnoreCase);
            _deleteProcessedFiles = !ediExchangeUsed && Reg.RegistryValue("ProcessedFiles").Equals("Delete", StringComparison.OrdinalIgnoreCase);
            if (!ediExchangeUsed)
            {
                ProcessedFolder = Reg.RegistryValue("ProcessedFilesDir").Trim();
            }
            if (_moveProcessedFiles && string.IsNullOrEmpty(ProcessedFolder))
            {
                _log.ErrorMessage("You need to determine the directory where processed files are moved!");
                return false;
            }
            return true;
        }

        protected void Hndl_MaxClaimQuantityExceeded(object sender, EventArgs e)
        {
            _log.LogEvent("\tThe limit of " + MaxClaimsQuantity + " records is reached; the remaining records are not processed.");
        }

        /// <summary>
        /// Starts the processing of the folder's files, in name order.
        /// </summary>
        public void ProcessEdiDirectory()
        {
            _directoryFiles = new List<string>(Directory.GetFiles(Path));
            _directoryFiles.Sort(StringComparer.OrdinalIgnoreCase);
            _nextFile = 0;
            if (_directoryFiles.Count == 0)
            {
                _log.LogEvent("\tThere are no files in the directory " + Path);
                return;
            }
            ProcessFilesInEdiDirectory();
        }

        /// <summary>
        /// Processes the folder's next file, if any and if the run was not stopped.
        /// </summary>
        public void ProcessFilesInEdiDirectory()
        {
            if (_stopFlag || _directoryFiles == null || _nextFile >= _directoryFiles.Count)
            {
                return;
            }
            FileName = _directoryFiles[_nextFile++];
            ShortFileName = System.IO.Path.GetFileName(FileName);
            ParseFile();
        }

        /// <summary>
        /// Moves the processed file to ProcessedFolder (under a new name when one is taken) or
        /// deletes it, as the settings say; _filePath tells where it is now.
        /// </summary>
        public void DeleteOrRemoveFile()
        {
            _filePath = FileName;
            try
            {
                if (_moveProcessedFiles && !string.IsNullOrEmpty(ProcessedFolder))
                {
                    Directory.CreateDirectory(ProcessedFolder);
                    string target = System.IO.Path.Combine(ProcessedFolder, ShortFileName);
                    for (int n = 1; File.Exists(target); n++)
                    {
                        target = System.IO.Path.Combine(ProcessedFolder, System.IO.Path.GetFileNameWithoutExtension(ShortFileName) + "_" + n
                            + System.IO.Path.GetExtension(ShortFileName));
                    }
                    File.Move(FileName, target);
                    _filePath = target;
                }
                else if (_deleteProcessedFiles)
                {
                    File.Delete(FileName);
                    _filePath = "";
                }
            }
            catch (IOException ex)
            {
                _log.ErrorMessage(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                _log.ErrorMessage(ex);
            }
        }

        /// <summary>
        /// Starts the clock of a file.
        /// </summary>
        public void StartTiming()
        {
            StartFileTime = DateTime.Now;
            _recordStart = StartFileTime;
        }

        /// <summary>
        /// Notes how long the last record took.
        /// </summary>
        public void CalculateRecordTime()
        {
            DateTime now = DateTime.Now;
            LastRecordTime = now - _recordStart;
            _recordStart = now;
        }

        public TimeSpan LastRecordTime { get; private set; }

        protected void InvokeCheckIsFinished()
        {
            CheckIsFinished?.Invoke(this, EventArgs.Empty);
        }

        protected void InvokeFileIsChecked(EventArgs e)
        {
            FileIsChecked?.Invoke(this, e);
        }

        protected void InvokeStartParseFile(EventArgs e)
        {
            StartParseFile?.Invoke(this, e);
        }

        protected void InvokeFileIsReady(EventArgs e)
        {
            FileIsReady?.Invoke(this, e);
        }

        protected void InvokeRecordParsingIsReady(EventArgs e)
        {
            RecordParsingIsReady?.Invoke(this, e);
        }

        protected void InvokeRecordPrintingIsReady(EventArgs e)
        {
            RecordPrintingIsReady?.Invoke(this, e);
        }

        /// <summary>
        /// The EDI viewer: asks for a file when none is given and shows it one segment a line;
        /// the Help button opens the help topic.
        /// </summary>
        public static void ShowEditor(IWin32Window owner, ref string fileName, ref string shortFileName, string editorKey, string helpTopic, LogUtil log)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                using (OpenFileDialog ofd = new OpenFileDialog { Title = "View EDI File" })
                {
                    if (ofd.ShowDialog(owner) != DialogResult.OK)
                    {
                        return;
                    }
                    fileName = ofd.FileName;
                }
            }
            shortFileName = System.IO.Path.GetFileName(fileName);
            string text;
            try
            {
                text = File.ReadAllText(fileName);
            }
            catch (IOException ex)
            {
                log.ErrorMessage(ex);
                return;
            }
            X12Text x12 = X12Text.Read(text, out _);
            if (x12 != null)
            {
                text = string.Join(Environment.NewLine, x12.Segments.Select(s => string.Join(x12.ElementSeparator.ToString(), s.Elements) + x12.SegmentTerminator));
            }
            using (Form viewer = new Form { Text = shortFileName, Width = 800, Height = 600, StartPosition = FormStartPosition.CenterParent, Name = editorKey })
            {
                TextBox segments = new TextBox
                {
                    Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill,
                    Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f), Text = text
                };
                Button help = new Button { Text = "Help", Dock = DockStyle.Bottom };
                help.Click += (sender, e) => HIPAABase.HelpBase.ShowHelp(viewer, helpTopic);
                viewer.Controls.Add(segments);
                viewer.Controls.Add(help);
                viewer.ShowDialog(owner);
            }
        }
    }
}
