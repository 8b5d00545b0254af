// Stand-in for the exchange module's background compliance check: checks the files of a run one
// after the other and tells when each file is checked and when the run ends.
using System;
using System.IO;
using System.Linq;

namespace EDI_Exchange.Classes
{
    public class ComplianceCheckWorker
    {
        private readonly ComplianceCheck _chk;
        private readonly string _path;
        private readonly string _fileName;
        private readonly bool _useDirectory;

        /// <summary>
        /// A run over the file <paramref name="fileName"/>, or over every file of the folder
        /// <paramref name="path"/> when <paramref name="useDirectory"/> is set. A stop asked for an
        /// earlier run is cleared.
        /// </summary>
        public ComplianceCheckWorker(ComplianceCheck chk, string path, string fileName, bool useDirectory)
        {
            _chk = chk;
            _path = path;
            _fileName = fileName;
            _useDirectory = useDirectory;
            ComplianceCheck.StopProcess = false;
        }

        public event EventHandler FileIsChecked;
        public event EventHandler CheckIsFinished;

        /// <summary>
        /// The thread's work: checks each file until done or stopped (ComplianceCheck.StopProcess),
        /// raising FileIsChecked after each file and CheckIsFinished at the end.
        /// </summary>
        public void ComplianceCheckProcess()
        {
            try
            {
                string[] files = _useDirectory ? Directory.GetFiles(_path).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new[] { _fileName };
                foreach (string file in files)
                {
                    if (ComplianceCheck.StopProcess)
                    {
                        break;
                    }
                    try
                    {
                        _chk.CheckFile(file, out _, out _);
                    }
                    catch (Exception ex)
                    {
                        ExchangeLog.Instance.ErrorMessage(Path.GetFileName(file) + ": " + ex.Message);
                    }
                    FileIsChecked?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                ExchangeLog.Instance.ErrorMessage(ex);
            }
            finally
            {
                CheckIsFinished?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
