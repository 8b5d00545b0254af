// Stand-in for the exchange module's own storage: its log and the plain key=value files that
// hold its settings, its autoprocess settings and its trading partners.
using System;
using System.Collections.Generic;
using System.IO;
using HIPAAUtilities;

namespace EDI_Exchange.Classes
{
    /// <summary>
    /// The exchange module's log: it writes to the program's log (same log item, same log file).
    /// </summary>
    internal sealed class ExchangeLog : LogUtil
    {
        private static ExchangeLog _instance;

        private ExchangeLog()
            : base(null, null)
        {
            RegistryUtil reg = RegistryUtil.GetRegistryWrapper();
            WriteLog = reg != null && reg.BooleanValue("Log");
            WithoutMessage = reg == null || reg.BooleanValue("RecordsOnlyInLog");
        }

        public static ExchangeLog Instance => _instance ?? (_instance = new ExchangeLog());
    }

    /// <summary>
    /// A plain settings file: one "Key=Value" a line; empty lines and lines starting with # are
    /// skipped; keys are not case-sensitive.
    /// </summary>
    internal static class KeyValueFile
    {
        /// <summary>
        /// The file's keys and values, or null when the file does not exist.
        /// </summary>
        public static Dictionary<string, string> Read(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                int eq = text.IndexOf('=');
                if (text.Length == 0 || text.StartsWith("#") || eq <= 0)
                {
                    continue;
                }
                values[text.Substring(0, eq).Trim()] = text.Substring(eq + 1).Trim();
            }
            return values;
        }

        public static string Value(Dictionary<string, string> values, string key)
        {
            return values != null && values.TryGetValue(key, out string value) ? value : "";
        }

        /// <summary>
        /// True for Yes, Y, True or 1 (any case).
        /// </summary>
        public static bool IsOn(Dictionary<string, string> values, string key)
        {
            string value = Value(values, key);
            return value.Equals("yes", StringComparison.OrdinalIgnoreCase) || value.Equals("y", StringComparison.OrdinalIgnoreCase)
                || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1";
        }
    }
}
