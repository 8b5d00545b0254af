// Stand-in for the outside HIPAAUtilities.ImportData helpers: the stored default-value map and
// value clean-up for import.
using System;
using System.Collections.Generic;

namespace HIPAAUtilities.ImportData
{
    public static class Common
    {
        public static Dictionary<string, string> ConvertElelemtToDict(string stored)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static string ConvertDictionaryToString(Dictionary<string, string> dict)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static string GetValue(Dictionary<string, string> dict, string key)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static string RemoveSpecialCharacter(string value)
        {
            throw new NotImplementedException("issue: [import]");
        }
    }
}
