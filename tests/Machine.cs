using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Text;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The machine that every test runs on, laid out as the start command lays it out: a run folder
    /// (the current folder) with the home server's shares, the keys that Windows keeps, and the
    /// media server stand-in installed and serving there. All tests share it, one at a time.
    /// </summary>
    public class Machine : IDisposable
    {
        public static readonly String RunFolder = Path.Combine(Path.GetTempPath(), "homeserver-test-run");
        public static readonly String ServerExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MediaServer.exe");

        public static String IniFile;
        public static String InstallDir;
        public static String AppDir;

        public Machine()
        {
            if (Directory.Exists(RunFolder)) { Directory.Delete(RunFolder, true); }
            Directory.CreateDirectory(RunFolder);
            Directory.SetCurrentDirectory(RunFolder);
            foreach (String share in new String[] { "Music", "Photos", "Videos", "Public" })
            {
                Directory.CreateDirectory(Share(share));
            }

            pvConnectServer.control paths = new pvConnectServer.control();
            IniFile = paths.getIniFileName();
            InstallDir = IniFile.Substring(0, IniFile.LastIndexOf('\\'));
            AppDir = paths.getConfigFileName().Substring(0, paths.getConfigFileName().LastIndexOf('\\'));

            // As Windows and the media server's installer keep them.
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SYSTEM\\ControlSet001\\Control\\ComputerName\\ActiveComputerName");
            key.SetValue("ComputerName", "localhost");
            key.Close();
            key = Registry.LocalMachine.CreateSubKey(MediaServer.Server.AppDirKey);
            key.SetValue("dir", AppDir);
            key.Close();
            // This process reads a key from disk once: the service names this build's server before
            // anything here reads it, as the server's install step will.
            key = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\" + MediaServer.Server.ServiceName);
            key.SetValue("ServiceName", MediaServer.Server.ServiceName);
            key.SetValue("ImagePath", ServerExe);
            key.Close();

            this.Reinstall();
        }

        /// <summary>
        /// The folder of a share under the share root D:\shares, as this machine has it.
        /// </summary>
        public static String Share(String name)
        {
            return (Path.Combine(RunFolder, "D:", "shares", name));
        }

        /// <summary>
        /// Stops the server, removes what its installer left and starts it again: a new install.
        /// </summary>
        public void Reinstall()
        {
            this.StopServer();
            foreach (String file in new String[] { IniFile, InstallDir + "\\db.info", InstallDir + "\\clients.data" })
            {
                File.Delete(file);
            }
            foreach (String file in Directory.GetFiles(RunFolder, "c:*"))
            {
                File.Delete(file);
            }
            this.StartServer();
        }

        public void StartServer()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + ServerExe + "\"");
            start.UseShellExecute = false;
            start.WorkingDirectory = RunFolder;
            Process.Start(start);
            WaitFor(() => new pvConnectServer.control().licenseStatus() != -206);
        }

        public void StopServer()
        {
            foreach (ServiceController service in ServiceController.GetServices())
            {
                if (service.ServiceName == MediaServer.Server.ServiceName) { service.Stop(); }
            }
        }

        /// <summary>
        /// Waits for a condition, handling the tab's window events and timers meanwhile.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        public static void WriteIni(params String[] lines)
        {
            File.WriteAllText(IniFile, "#! version 1.0\n" + String.Join("\n", lines) + "\n", Encoding.Unicode);
        }

        public static String ReadIni()
        {
            return (File.ReadAllText(IniFile));
        }

        /// <summary>
        /// Calls the running server as control does.
        /// </summary>
        public static String Rpc(int port, String call)
        {
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                return (client.DownloadString("http://127.0.0.1:" + port + "/rpc/" + call));
            }
        }

        public void Dispose()
        {
            this.StopServer();
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine> { }
}
