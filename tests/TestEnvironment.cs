using System;
using System.IO;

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

        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }
    }
}
