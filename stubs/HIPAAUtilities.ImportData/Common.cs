// Stand-in for the outside HIPAAUtilities.ImportData helpers: the stored default-value map and
// value clean-up for import.
using System;
using System.Collections.Generic;
using System.Text;
using DynamicArrayNamespace;

namespace HIPAAUtilities.ImportData
{
    public static class Common
    {
        /// <summary>
        /// Reads the stored default-value map (setting DefaultkeyValue): one field per entry, value 1
        /// the field name, value 2 its default code. Names are compared without regard to case.
        /// Null when nothing is stored.
        /// </summary>
        public static Dictionary<string, string> ConvertElelemtToDict(string stored)
        {
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }
            DynamicArray entries = new DynamicArray { StringValue = stored };
            Dictionary<string, string> dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i <= entries.Count(); i++)
            {
                string key = entries.Value(i, 1).StringValue;
                if (key != "")
                {
                    dict[key] = entries.Value(i, 2).StringValue;
                }
            }
            return dict;
        }

        /// <summary>
        /// The stored form of a default-value map, read back by ConvertElelemtToDict.
        /// </summary>
        public static string ConvertDictionaryToString(Dictionary<string, string> dict)
        {
            DynamicArray entries = new DynamicArray();
            int field = 1;
            foreach (KeyValuePair<string, string> entry in dict ?? new Dictionary<string, string>())
            {
                entries.Value(field, 1).StringValue = entry.Key;
                entries.Value(field, 2).StringValue = entry.Value;
                field++;
            }
            return entries.StringValue;
        }

        /// <summary>
        /// The value stored under the key, or "" when there is none.
        /// </summary>
        public static string GetValue(Dictionary<string, string> dict, string key)
        {
            if (dict == null || key == null)
            {
                return "";
            }
            return dict.TryGetValue(key, out string value) ? value ?? "" : "";
        }

        /// <summary>
        /// Removes what an imported value must not carry into the 834 built from the database:
        /// control characters (line breaks, tabs) and the separators '~' (segment), '*' (element)
        /// and '^' (repetition). ':' stays, because times are written with it.
        /// </summary>
        public static string RemoveSpecialCharacter(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (!char.IsControl(c) && c != '~' && c != '*' && c != '^')
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
