// Stand-in for the outside HIPAABase.Common start-up helpers: default settings from App.config,
// the migration of old settings layouts and stored secrets, and DPI awareness.
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using HIPAAUtilities;
using Microsoft.Win32;

namespace HIPAABase.Common
{
    public static class ProgramUtil
    {
        /// <summary>
        /// Stores the default of the program's App.config under every key that was never stored.
        /// </summary>
        public static void SetDefaultAppSettings(ILogUtil log)
        {
            RegistryUtil reg = RegistryUtil.GetRegistryWrapper();
            try
            {
                foreach (string key in ConfigurationManager.AppSettings.AllKeys)
                {
                    if (reg.StoredValue(key) == null)
                    {
                        reg[key] = RegistryUtil.DefaultValue(key);
                    }
                }
            }
            catch (ConfigurationErrorsException ex)
            {
                log.ErrorMessage(ex);
            }
        }
    }

    public static class RegistryMigrationWrapper
    {
        /// <summary>
        /// Settings of older versions were kept machine-wide (HKEY_LOCAL_MACHINE); they are copied
        /// to the user's settings once, when the user has none yet.
        /// </summary>
        public static void CheckIfRegistryUsingTopLevel()
        {
            using (RegistryKey user = Registry.CurrentUser.OpenSubKey(RegistryUtil.RootKey))
            {
                if (user != null)
                {
                    return;
                }
            }
            using (RegistryKey machine = Registry.LocalMachine.OpenSubKey(RegistryUtil.RootKey))
            {
                if (machine == null)
                {
                    return;
                }
                using (RegistryKey user = Registry.CurrentUser.CreateSubKey(RegistryUtil.RootKey))
                {
                    Copy(machine, user);
                }
            }
        }

        private static void Copy(RegistryKey from, RegistryKey to)
        {
            foreach (string name in from.GetValueNames())
            {
                to.SetValue(name, from.GetValue(name), from.GetValueKind(name));
            }
            foreach (string sub in from.GetSubKeyNames())
            {
                using (RegistryKey source = from.OpenSubKey(sub))
                using (RegistryKey target = to.CreateSubKey(sub))
                {
                    Copy(source, target);
                }
            }
        }
    }

    /// <summary>
    /// The stored database password is kept encrypted with a key derived by PBKDF2 from the user
    /// and machine names and a random salt; a password stored in plain text by an older version
    /// is migrated.
    /// </summary>
    public static class HandlingPBKDF2
    {
        public const string Prefix = "PBKDF2:";
        private const string PasswordKey = RegistryUtil.RootKey + @"\Database Server";
        private const string PasswordValue = "DatabasePassword";
        private const int Iterations = 10000;

        public static void MigrateIfNecessary()
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(PasswordKey, true))
            {
                string stored = rk?.GetValue(PasswordValue) as string;
                if (string.IsNullOrEmpty(stored) || stored.StartsWith(Prefix, StringComparison.Ordinal))
                {
                    return;
                }
                rk.SetValue(PasswordValue, Protect(stored));
            }
        }

        public static string Protect(string plain)
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            using (Aes aes = CreateAes(salt))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                return Prefix + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(cipher);
            }
        }

        /// <summary>
        /// The plain password of a stored value, which may still be in plain text.
        /// </summary>
        public static string Unprotect(string stored)
        {
            if (string.IsNullOrEmpty(stored) || !stored.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return stored ?? "";
            }
            string[] parts = stored.Substring(Prefix.Length).Split(':');
            byte[] cipher = Convert.FromBase64String(parts[1]);
            using (Aes aes = CreateAes(Convert.FromBase64String(parts[0])))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes CreateAes(byte[] salt)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(Environment.UserName + "@" + Environment.MachineName, salt, Iterations))
            {
                Aes aes = Aes.Create();
                aes.Key = pbkdf2.GetBytes(32);
                aes.IV = pbkdf2.GetBytes(16);
                return aes;
            }
        }
    }

    public static class HDPIWrapper
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// Makes the process DPI-aware on Windows; other systems scale the windows themselves.
        /// </summary>
        public static void SetHDPI()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessDPIAware();
            }
        }
    }
}
