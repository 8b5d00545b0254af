// Stand-in for the outside HIPAABase help: opens the compiled help file at a topic when it is
// present and says that it is missing otherwise (the help file cannot be built here).
using System.IO;
using System.Windows.Forms;
using HIPAABase.Messages;

namespace HIPAABase
{
    public class HelpBase
    {
        protected static string _helpPath;

        public static void SetHelp()
        {
            _helpPath = Path.Combine(Application.StartupPath, "Help", "HIPAAEnrollmentMaster.chm");
        }

        public static void ShowHelp(Control owner, string topicHtm)
        {
            if (string.IsNullOrEmpty(_helpPath) || !File.Exists(_helpPath))
            {
                HIPAAMessageBox.ShowWarning("The help file " + (_helpPath ?? "HIPAAEnrollmentMaster.chm") + " is missing.", "Help");
                return;
            }
            if (string.IsNullOrEmpty(topicHtm))
            {
                Help.ShowHelp(owner, _helpPath);
                return;
            }
            Help.ShowHelp(owner, _helpPath, HelpNavigator.Topic, topicHtm);
        }
    }
}
