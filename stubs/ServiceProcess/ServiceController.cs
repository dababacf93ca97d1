// Stand-in for the Windows service manager's client side (System.ServiceProcess), which is not on
// this machine. The services are the subkeys of HKLM\SYSTEM\CurrentControlSet\Services, each naming
// its program in ImagePath; a service runs while a process runs that program. Mono's registry keeps
// key names in lower case, so a service's name as it was created is kept in its value ServiceName.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    /// <summary>
    /// Only Stopped and Running exist in this stub; the real enum also has the pending states and
    /// Paused.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4,
    }

    public class ServiceController
    {
        private const String servicesKey = "SYSTEM\\CurrentControlSet\\Services";

        private String serviceName;
        private String imagePath;

        private ServiceController(String serviceName, String imagePath)
        {
            this.serviceName = serviceName;
            this.imagePath = imagePath;
        }

        public String ServiceName
        {
            get { return (this.serviceName); }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (this.getProcesses().Count > 0) { return (ServiceControllerStatus.Running); }
                return (ServiceControllerStatus.Stopped);
            }
        }

        public static ServiceController[] GetServices()
        {
            List<ServiceController> services = new List<ServiceController>();
            RegistryKey key = Registry.LocalMachine.OpenSubKey(servicesKey);
            if (key == null) { return (services.ToArray()); }
            foreach (String name in key.GetSubKeyNames())
            {
                RegistryKey service = key.OpenSubKey(name);
                Object image = service.GetValue("ImagePath");
                String serviceName = service.GetValue("ServiceName", name).ToString();
                service.Close();
                if (image != null) { services.Add(new ServiceController(serviceName, image.ToString())); }
            }
            key.Close();
            return (services.ToArray());
        }

        /// <summary>
        /// Returns quietly when already running, where the real Start throws
        /// InvalidOperationException.
        /// </summary>
        public void Start()
        {
            if (this.Status == ServiceControllerStatus.Running) { return; }
            ProcessStartInfo start = new ProcessStartInfo(this.imagePath);
            start.UseShellExecute = false;
            Process.Start(start);
        }

        public void Stop()
        {
            // Kills each matching process and waits up to 5 seconds apiece, where the real Stop
            // sends a stop request and returns without waiting.
            foreach (Process process in this.getProcesses())
            {
                try { process.Kill(); process.WaitForExit(5000); }
                catch (InvalidOperationException) { }
            }
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (this.Status != desiredStatus)
            {
                // Throws System.TimeoutException; the real class throws
                // System.ServiceProcess.TimeoutException.
                if (DateTime.Now > end) { throw new TimeoutException("The service did not reach " + desiredStatus + " in time."); }
                Thread.Sleep(250);
            }
        }

        // The processes whose command line holds the service's program.
        private List<Process> getProcesses()
        {
            List<Process> found = new List<Process>();
            foreach (String dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid)) { continue; }
                try
                {
                    String cmdline = File.ReadAllText(dir + "/cmdline").Replace('\0', ' ');
                    if (cmdline.Contains(this.imagePath)) { found.Add(Process.GetProcessById(pid)); }
                }
                catch (Exception) { }
            }
            return (found);
        }
    }
}
