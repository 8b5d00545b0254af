/*
 * Starts the built program as a child process under mono, with one argument of an input file path
 * and the letter A joined by a comma. It checks that, with no licence, the program exits with 255,
 * says "not licensed" on standard error, and writes nothing beside the input or under the test
 * home. It runs out of process because the in-process runner puts a test licence in place and so
 * skips the licence check.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace HIPAAEnrollmentMaster.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void CommandLineStartRefusesWithoutLicence()
        {
            string input = Path.Combine(TestEnvironment.NewFolder("in"), "members.834");
            File.WriteAllText(input, "ISA*00*");
            string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "HIPAAEnrollmentMaster.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + input + ",A\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Standard error is read to its end before WaitForExit, so the child cannot block
                // on a full error pipe while this side waits for it to exit.
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();

                Assert.Equal(255, process.ExitCode);
                Assert.Contains("not licensed", errors);
            }
            Assert.Equal(new[] { input }, Directory.GetFiles(Path.GetDirectoryName(input)));
            // The child's environment starts as a copy of this process's, so its HOME is the test
            // home set up by TestEnvironment.
            Assert.False(Directory.Exists(Path.Combine(TestEnvironment.Home, "Documents")));
        }
    }
}
