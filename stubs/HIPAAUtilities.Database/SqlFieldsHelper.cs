// Stand-in for the outside HIPAAUtilities.Database query helper: adapts the user's SELECT for
// building 834 files.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace HIPAAUtilities.Database
{
    public static class SqlFieldsHelper
    {
        private const string Descending = " DESC";

        /// <summary>
        /// The physical columns of the logical names that the map holds, in the given order; a
        /// name may end in " DESC", which is kept. The ID name stands for itself when the map does
        /// not hold it.
        /// </summary>
        public static List<string> ExistingColumns(Dictionary<string, string> map, string[] logicalNames, string idName)
        {
            List<string> columns = new List<string>();
            foreach (string logicalName in logicalNames)
            {
                string name = logicalName.Trim();
                string suffix = "";
                if (name.EndsWith(Descending, StringComparison.OrdinalIgnoreCase))
                {
                    suffix = Descending;
                    name = name.Substring(0, name.Length - Descending.Length).TrimEnd();
                }
                string column;
                if (map != null && map.TryGetValue(name, out column) && !string.IsNullOrWhiteSpace(column))
                {
                    columns.Add(column.Trim() + suffix);
                }
                else if (string.Equals(name, idName, StringComparison.OrdinalIgnoreCase))
                {
                    columns.Add(idName + suffix);
                }
            }
            return columns;
        }

        /// <summary>
        /// Rewrites a SELECT so that it returns only the ID column of the rows it selects, in the
        /// given order: the select list becomes the ID name (DISTINCT and TOP n are kept) and the
        /// query's own ORDER BY gives way to one by the order fields (by the ID when there are
        /// none). False, after an error in the log, when the text is not a single SELECT with a
        /// FROM.
        /// </summary>
        public static bool AddIdAndOrderByToQuery(ILogUtil log, List<string> orderFields, ref string query, string idName)
        {
            string text = (query ?? "").Trim().TrimEnd(';').Trim();
            Match select = Regex.Match(text, @"^SELECT\s+((?:DISTINCT\s+)?(?:TOP\s*\(?\s*\d+\s*\)?\s+)?)", RegexOptions.IgnoreCase);
            if (!select.Success)
            {
                log.ErrorMessage("The query must be a SELECT statement: " + text);
                return false;
            }
            int from = FindTopLevel(text, "FROM", select.Length);
            if (from < 0)
            {
                log.ErrorMessage("The query has no FROM clause: " + text);
                return false;
            }
            if (FindTopLevel(text, "UNION", from) >= 0 || FindTopLevel(text, "INTERSECT", from) >= 0 || FindTopLevel(text, "EXCEPT", from) >= 0)
            {
                log.ErrorMessage("The query must be a single SELECT statement: " + text);
                return false;
            }
            int orderBy = FindTopLevel(text, "ORDER", from);
            string body = orderBy < 0 ? text.Substring(from) : text.Substring(from, orderBy - from).TrimEnd();
            List<string> order = orderFields != null && orderFields.Count > 0 ? orderFields : new List<string> { idName };
            query = "SELECT " + select.Groups[1].Value + idName + " " + body + " ORDER BY " + string.Join(", ", order);
            return true;
        }

        /// <summary>
        /// The position of a keyword (a whole word) at or after start that is outside brackets,
        /// quotes and comments, or -1.
        /// </summary>
        private static int FindTopLevel(string text, string keyword, int start)
        {
            int depth = 0;
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'' || c == '"' || c == '[' || c == '`')
                {
                    char close = c == '[' ? ']' : c;
                    int end = text.IndexOf(close, i + 1);
                    i = end < 0 ? text.Length : end;
                }
                else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    int end = text.IndexOf('\n', i);
                    i = end < 0 ? text.Length : end;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 1;
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (depth == 0 && string.Compare(text, i, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0
                    && (i == 0 || !IsWordChar(text[i - 1]))
                    && (i + keyword.Length == text.Length || !IsWordChar(text[i + keyword.Length])))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
        }
    }
}
