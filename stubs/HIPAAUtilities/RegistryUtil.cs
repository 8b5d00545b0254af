// Stand-in for the outside HIPAAUtilities settings store. Each key lives in a section under
// HKEY_CURRENT_USER\Software\HIPAAEnrollmentMaster\<section>\<key> (Mono keeps the registry in
// files). Defaults for keys never stored come from the program's App.config
// (HIPAABase.Common.ProgramUtil.SetDefaultAppSettings).
using System;
using System.Collections.Generic;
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
        /// The stored value as text, or null when it was never stored.
        /// </summary>
        public object this[string key]
        {
            get
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RootKey + "\\" + SectionOf(key)))
                {
                    return rk?.GetValue(key)?.ToString();
                }
            }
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
