/*
 * Holds one shared log whose switches come from the registry values "Log" and "RecordsOnlyInLog";
 * all callers reach the same object through GetLog.
 */
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
    public class Log834 : LogUtil
    {
        public Log834()
            : base(null, null)
        {
            FileIsOpen = false;
            Registry834 appReg = Registry834.GetRegistryWrapper();
            WriteLog = appReg.BooleanValue("Log"); ;
            WithoutMessage = appReg.BooleanValue("RecordsOnlyInLog");
        }

        public static readonly Log834 _instance = new Log834();

        public static Log834 GetLog()
        {
            return _instance;
        }

    }
}
