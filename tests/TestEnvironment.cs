using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using HIPAABase.License;
using HIPAAEnrollmentMaster.Classes;

// The program keeps its settings, log and licence in process-wide state, so the tests run one
// after the other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace HIPAAEnrollmentMaster.Tests
{
    /// <summary>
    /// Gives the test run a home folder of its own, so the settings (kept by Mono under the home
    /// folder) and the default output folders never touch the user's.
    /// </summary>
    internal static class TestEnvironment
    {
        public static string Home { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Initialize()
        {
            Home = Path.Combine(Path.GetTempPath(), "hipaa834-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
            // Mono reads the home folder once, when the process starts, and keeps the user's
            // registry under it; the store of this process is pointed at the test home here.
            typeof(Microsoft.Win32.RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler")
                ?.GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static)
                ?.SetValue(null, Path.Combine(Home, ".mono", "registry"));
        }

        /// <summary>
        /// A new empty folder under the test home.
        /// </summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Home, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Runs a command line the way Program.Main does once the licence check is passed: the
        /// test's own licence stands in for the refused one.
        /// </summary>
        public static void RunCommandLine(string command, ProgramLicense license = null)
        {
            Program.License = license ?? new ProgramLicense();
            MethodInfo work = typeof(Program).GetMethod("WorkWithCommandLine", BindingFlags.NonPublic | BindingFlags.Static);
            work.Invoke(null, new object[] { new[] { command }, true, Log834.GetLog() });
        }

        /// <summary>
        /// A copy of a test data file in a new folder of its own.
        /// </summary>
        public static string CopyOfDataFile(string name)
        {
            string copy = Path.Combine(NewFolder("in"), name);
            File.Copy(DataFile(name), copy);
            return copy;
        }

        /// <summary>
        /// A default setting as the program ships it (the appSettings of its App.config).
        /// </summary>
        public static string AppSetting(string key)
        {
            return XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HIPAAEnrollmentMaster.exe.config")).Root
                .Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == key).Attribute("value").Value;
        }

        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }
    }
}
