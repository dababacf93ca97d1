/*
 * Runs the InstallDelayedAction assembly's entry point in process with a folder path, with the
 * stubs folder holding msiexec.exe first on PATH. It checks the lines found in msiexec.log in the
 * working directory: one removal call, then one quiet install, and none while a process named
 * setup runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The installer helper's own Main, with the Windows installer stand-in from stubs/ on PATH.
    /// </summary>
    [Collection("machine")]
    public class InstallerTests
    {
        private const String package = "C:\\temp\\new packages";

        public InstallerTests()
        {
            String stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the first ancestor holding
            // stubs/msiexec.exe. If none has it, GetDirectoryName gives null at the root and
            // Path.Combine throws.
            while (!File.Exists(Path.Combine(stubs, "stubs", "msiexec.exe"))) { stubs = Path.GetDirectoryName(stubs); }
            stubs = Path.Combine(stubs, "stubs");
            // xUnit builds a new instance for each test, so this check keeps the folder from being
            // prepended again. ':' is the Unix path-list separator.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(stubs))
            {
                Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            }
            // Each test starts without a log, so installerCalls sees only this run's calls.
            File.Delete("msiexec.log");
        }

        private static void runMain()
        {
            Assembly.Load("InstallDelayedAction").EntryPoint.Invoke(null, new object[] { new String[] { "\"" + package + "\"" } });
        }

        private static String[] installerCalls()
        {
            return (File.Exists("msiexec.log") ? File.ReadAllLines("msiexec.log") : new String[0]);
        }

        [Fact]
        public void RemovesThenInstallsThePackageInTheFolder()
        {
            runMain();
            String[] calls = installerCalls();
            Assert.Equal(2, calls.Length);
            Assert.StartsWith("msiexec.exe /X{", calls[0]);
            Assert.Equal("msiexec.exe /i" + package + "\\PVConnectMediaServer.msi /qn", calls[1]);
        }

        [Fact]
        public void WaitsWhileASetupProcessRuns()
        {
            File.Copy("/bin/sleep", "setup", true);
            Process setup = Process.Start(Path.GetFullPath("setup"), "60");
            Thread main = new Thread(runMain);
            main.Start();

            // Main must still be blocked after 3 seconds with nothing logged, and must finish
            // within 10 seconds once setup is killed.
            Assert.False(main.Join(3000));
            Assert.Empty(installerCalls());
            setup.Kill();
            Assert.True(main.Join(10000));
            Assert.Equal(2, installerCalls().Length);
        }
    }
}
