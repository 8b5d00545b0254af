// Stand-in for the outside HIPAAUtilities.Database query helper: adapts the user's SELECT for
// building 834 files.
using System;
using System.Collections.Generic;

namespace HIPAAUtilities.Database
{
    public static class SqlFieldsHelper
    {
        public static List<string> ExistingColumns(Dictionary<string, string> map, string[] logicalNames, string idName)
        {
            throw new NotImplementedException("issue: [create834]");
        }

        public static bool AddIdAndOrderByToQuery(ILogUtil log, List<string> orderFields, ref string query, string idName)
        {
            throw new NotImplementedException("issue: [create834]");
        }
    }
}
