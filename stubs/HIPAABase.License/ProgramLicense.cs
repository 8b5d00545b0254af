// Stand-in for the maker's licence service. It always answers "not licensed": no key, date,
// setting or start passes the check. The feature flags are false unless a test's own code sets
// them on a ProgramLicense it builds.
using System;
using System.Windows.Forms;
using HIPAABase.Messages;
using HIPAAUtilities;

namespace HIPAABase.License
{
    public class ProgramLicense
    {
        public const string NotLicensedMessage = "HIPAA Enrollment Master is not licensed on this computer.";

        public bool MainKeyIsRevoked { get; set; }

        public bool DatabaseIsLicensed { get; set; }

        public bool CreateImagesIsLicensed { get; set; }

        /// <summary>
        /// True when the licence does not allow command-line work; the refusal is logged.
        /// </summary>
        public bool CheckIncorrectLicenseInCmd(ILogUtil log)
        {
            log.ErrorMessage(NotLicensedMessage + " The command is not processed.");
            return true;
        }
    }

    public static class ProgramLicenseCreator
    {
        public static ProgramLicense License834(LogUtil log, RegistryUtil reg)
        {
            return new ProgramLicense();
        }
    }

    public class ProgramLicenseChecker
    {
        private readonly ProgramLicense _license;
        private readonly bool _isCommandLine;
        private readonly LogUtil _log;
        private readonly Action _stopProcessing;

        public ProgramLicenseChecker(ProgramLicense license, bool isCommandLine, LogUtil log, Action stopProcessing)
        {
            _license = license;
            _isCommandLine = isCommandLine;
            _log = log;
            _stopProcessing = stopProcessing;
        }

        public Form MainForm { get; set; }

        /// <summary>
        /// Shows the licence state at start; true means the program must exit.
        /// </summary>
        public bool ShowLicenseOnStartIfNeeded()
        {
            HIPAAMessageBox.ShowError(ProgramLicense.NotLicensedMessage + " The program will close.", "License");
            return true;
        }

        /// <summary>
        /// After a command-line run: a licence that does not hold stops the processing.
        /// </summary>
        public void CheckLicenseValidationResultsForCommandLine()
        {
            if (_isCommandLine && _license.MainKeyIsRevoked)
            {
                _log.ErrorMessage("The license key is revoked.");
                _stopProcessing?.Invoke();
            }
        }
    }
}
