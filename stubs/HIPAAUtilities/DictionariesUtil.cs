// Stand-in for the outside HIPAAUtilities code-set loader: reads the named X12 code sets of an
// HTML file into a DataSet and hands them out as code -> description dictionaries.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HIPAAUtilities
{
    public class DictionariesUtil
    {
        protected bool foundFile;
        protected List<ToolStripMenuItem> _menuItemsNames;
        protected DataSet ds;

        public DictionariesUtil(ILogUtil log, string htmlFile, bool flag)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        protected Dictionary<string, string> LoadDictionaryWithMenuItem(string setName, string menuText = null)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        protected void SetMenuItems(ToolStripMenuItem parent)
        {
            throw new NotImplementedException("issue: [ascii]");
        }
    }

    public static class DictionariesMethods
    {
        public static string RefLookUpInDict(Dictionary<string, string> dict, string code)
        {
            throw new NotImplementedException("issue: [ascii]");
        }

        public static void FillComboBox(ComboBox comboBox, Dictionary<string, string> codes, string allowedCodes)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static void FillComboBox(ComboBox comboBox, Dictionary<string, string> codes)
        {
            throw new NotImplementedException("issue: [import]");
        }
    }
}
