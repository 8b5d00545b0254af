/*
 * Sets the inherited help path to a .chm file under the application's startup folder.
 */
using System.Windows.Forms;

namespace HIPAAEnrollmentMaster.Classes
{
    class Help834 : HIPAABase.HelpBase
    {
        /// <summary>
        /// Hides, not overrides, the base static method, so only calls naming Help834 run it.
        /// </summary>
        public static new void SetHelp() {
            _helpPath = Application.StartupPath + @"\Help\HIPAAEnrollmentMaster.chm";
        }
    }
}
