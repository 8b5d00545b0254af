// Stand-in for the outside HIPAAUtilities log: the program log, kept as the text of the current
// log item, written to a log file when the Log setting is on, and shown in message boxes only
// while a window is visible and WithoutMessage is off.
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using HIPAABase.Messages;

namespace HIPAAUtilities
{
    public interface ILogUtil
    {
        void ErrorMessage(string text);
        void ErrorMessage(Exception e);
        void LogEvent(string text);
    }

    public class LogUtil : ILogUtil
    {
        private static readonly StringBuilder _item = new StringBuilder();
        private static readonly object _sync = new object();
        private readonly string _logFile;
        private bool _fileIsOpen;

        /// <summary>
        /// The log file lies in the user's application-data folder, under the program's name.
        /// </summary>
        protected LogUtil(object a, object b)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HIPAAEnrollmentMaster");
            _logFile = Path.Combine(folder, "HIPAAEnrollmentMaster.log");
        }

        /// <summary>
        /// True in an interactive run: only then may the log show a dialog.
        /// </summary>
        public static bool FormIsVisible { get; set; }

        /// <summary>
        /// Set once an error has been logged; the program then exits with -1.
        /// </summary>
        public static bool ErrorsHappened { get; private set; }

        /// <summary>
        /// The line shift that compliance messages add to the line numbers they report.
        /// </summary>
        public static int Offset { get; set; }

        public static void NewLogItem()
        {
            lock (_sync)
            {
                _item.Clear();
            }
        }

        public static string MessageFromException(Exception e)
        {
            StringBuilder text = new StringBuilder();
            for (Exception ex = e; ex != null; ex = ex.InnerException)
            {
                if (text.Length > 0)
                {
                    text.Append(Environment.NewLine);
                }
                text.Append(ex.Message);
            }
            return text.ToString();
        }

        public string LogFile => _logFile;

        public bool FileIsOpen { set => _fileIsOpen = value; }

        public bool WriteLog { get; set; }

        public bool WithoutMessage { get; set; }

        /// <summary>
        /// While on, events are kept in the log item only, not written to the log file.
        /// </summary>
        public bool ShowOnlyOnScreen { get; set; }

        public bool FileProcessing { get; set; }

        public void ErrorMessage(string text)
        {
            ErrorMessage(text, "Error");
        }

        public void ErrorMessage(Exception e)
        {
            ErrorMessage(MessageFromException(e));
        }

        public void ErrorMessage(string text, string caption)
        {
            ErrorMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ErrorMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            ErrorsHappened = true;
            Write("Error: " + text, true);
            if (CanShow)
            {
                MessageBox.Show(text, caption, buttons, icon);
            }
        }

        public void LogEvent(string text)
        {
            Write(text, false);
        }

        /// <summary>
        /// Logs the text and, in an interactive run, asks the user; otherwise the answer is OK.
        /// </summary>
        public DialogResult LogEvent(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Write(text, false);
            if (CanShow)
            {
                return MessageBox.Show(text, "HIPAA Enrollment Master", buttons, icon);
            }
            return buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
        }

        public void ProcessingTimeResultInLog(int records, DateTime start, bool flag)
        {
            TimeSpan spent = DateTime.Now - start;
            LogEvent("\tProcessing time: " + spent.ToString(@"hh\:mm\:ss\.fff") + " for " + records + " records");
        }

        public void StatsInLog(int records)
        {
            LogEvent("\tStatistics: " + records + " records");
        }

        public string ItemLogStringValue()
        {
            lock (_sync)
            {
                return _item.ToString();
            }
        }

        private bool CanShow => FormIsVisible && !WithoutMessage;

        private void Write(string text, bool isError)
        {
            lock (_sync)
            {
                _item.AppendLine(text);
                if (isError)
                {
                    Console.Error.WriteLine(text);
                }
                if (!WriteLog || (ShowOnlyOnScreen && !isError))
                {
                    return;
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_logFile));
                    File.AppendAllText(_logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
                    _fileIsOpen = true;
                }
                catch (IOException)
                {
                    _fileIsOpen = false;
                }
            }
        }
    }
}
