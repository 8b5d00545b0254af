// Stand-in for the outside HIPAAUtilities settings store. Each key lives in a section under
// HKEY_CURRENT_USER\Software\HIPAAEnrollmentMaster\<section>\<key> (Mono keeps the registry in
// files). A key never stored takes its default from the program's App.config; at start
// HIPAABase.Common.ProgramUtil.SetDefaultAppSettings stores the defaults.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using DynamicArrayNamespace;
using Microsoft.Win32;

namespace HIPAAUtilities
{
    public class RegistryUtil
    {
        public const string RootKey = @"Software\HIPAAEnrollmentMaster";
        private const string DefaultSection = "Common";

        protected static RegistryUtil _childInstance;
        private readonly Dictionary<string, string> _sections = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        protected RegistryUtil()
        {
        }

        public static RegistryUtil GetRegistryWrapper()
        {
            return _childInstance;
        }

        protected void AddItem(string key, string section)
        {
            _sections[key] = section;
        }

        /// <summary>
        /// The keys of the database connection and the common options, shared with the other
        /// programs.
        /// </summary>
        protected void CommonDatabaseKeys()
        {
            AddItem("DatabaseType", "Database Server");
            AddItem("DatabaseServer", "Database Server");
            AddItem("DatabasePort", "Database Server");
            AddItem("DatabaseName", "Database Server");
            AddItem("DatabaseUser", "Database Server");
            AddItem("DatabasePassword", "Database Server");
            AddItem("UsePdfCompression", DefaultSection);
            AddItem("Tested", DefaultSection);
            AddItem("EdiExchangeDir", DefaultSection);
        }

        /// <summary>
        /// The section a key belongs to; unregistered keys are kept in the common section.
        /// </summary>
        public string SectionOf(string key)
        {
            return _sections.TryGetValue(key, out string section) ? section : DefaultSection;
        }

        public IEnumerable<string> Keys => _sections.Keys;

        /// <summary>
        /// The stored value as text; a key never stored gives its default from the program's
        /// App.config, or null.
        /// </summary>
        public object this[string key]
        {
            get => StoredValue(key) ?? DefaultValue(key);
            set
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RootKey + "\\" + SectionOf(key)))
                {
                    if (value == null)
                    {
                        rk.DeleteValue(key, false);
                    }
                    else
                    {
                        rk.SetValue(key, value.ToString());
                    }
                }
            }
        }

        internal string StoredValue(string key)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RootKey + "\\" + SectionOf(key)))
            {
                return rk?.GetValue(key)?.ToString();
            }
        }

        /// <summary>
        /// The default of a key from the appSettings of the program's App.config, or null.
        /// {Documents} and {Program} stand for the user's documents folder and the program's
        /// folder; environment variables are expanded.
        /// </summary>
        internal static string DefaultValue(string key)
        {
            string value;
            try
            {
                value = ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
            if (value == null)
            {
                return null;
            }
            value = value.Replace("{Documents}", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments))
                .Replace("{Program}", Application.StartupPath);
            return Environment.ExpandEnvironmentVariables(value);
        }

        public bool BooleanValue(string key)
        {
            string value = RegistryValue(key).Trim();
            return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1"
                || value.Equals("y", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The raw stored text, "" when the key was never stored.
        /// </summary>
        public string RegistryValue(string key)
        {
            return this[key]?.ToString() ?? "";
        }

        public bool IsNullOrEmpty(string key)
        {
            return string.IsNullOrEmpty(RegistryValue(key));
        }

        /// <summary>
        /// The stored value as a multivalue record, or null when it is empty.
        /// </summary>
        public DynamicArray GetFieldInArray(string key)
        {
            string value = RegistryValue(key);
            if (value == "")
            {
                return null;
            }
            return new DynamicArray { StringValue = value };
        }

        public void SetFieldInArray(string key, DynamicArray value)
        {
            this[key] = value?.StringValue ?? "";
        }

        public void SetFieldInArray(string key, string value)
        {
            this[key] = value ?? "";
        }
    }
}
