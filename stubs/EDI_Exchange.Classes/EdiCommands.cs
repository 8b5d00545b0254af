// Stand-in for the exchange module's command base of the EDI programs: the output options, the
// path and settings checks, file and folder processing, timing and the events for the window.
using System;
using System.Windows.Forms;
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

        public bool CheckPath()
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public bool CheckSettings(bool ediExchangeUsed)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        protected void Hndl_MaxClaimQuantityExceeded(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public void ProcessEdiDirectory()
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public void ProcessFilesInEdiDirectory()
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public void DeleteOrRemoveFile()
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public void StartTiming()
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public void CalculateRecordTime()
        {
            throw new NotImplementedException("issue: [ascii]");
        }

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

        public static void ShowEditor(IWin32Window owner, ref string fileName, ref string shortFileName, string editorKey, string helpTopic, LogUtil log)
        {
            throw new NotImplementedException("issue: [window]");
        }
    }
}
