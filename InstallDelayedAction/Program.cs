using System;
using System.Windows;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace InstallDelayedAction
{
    class Program
    {
        static void Main(string[] args)
        {
			try {
                // Get our args

                string MSISourcePath = args[0].Replace("\"", "");

               

                // while the setup exe is still running, we wait
                while (IsProcessOpen("setup"))
                {
                    // Polls every two seconds with no timeout, so the helper waits indefinitely
                    // while a process of that name exists.
                    Thread.Sleep(2000);
                }

                // Removal runs before the install; its exit code is not checked, so the install
                // proceeds whether or not the product was present.
                execute("msiexec.exe", "/X{767BCC1B-985A-4EE1-8BD2-CA23670FFF8A} /qn", true);

                // Install and wait for our installation to complete
                string msiPackage = "\"" + MSISourcePath + "\\PVConnectMediaServer.msi\"";
                string installArguments = "/i" + msiPackage +" /qn";
                execute("msiexec.exe", installArguments, true);

               

			}
			catch (Exception e) {
				System.Windows.Forms.MessageBox.Show(e.Message);
				System.Windows.Forms.MessageBox.Show(e.StackTrace);
                
			}
       }

        public static bool IsProcessOpen(string name)
        {
            Process[] processes = Process.GetProcesses();

            for (int i = 0; i < processes.Length; i++)
            {
                Process proc = processes[i];
                // Matches the whole name, case-sensitively, so only the setup program itself keeps
                // the wait going.
                if (proc.ProcessName.Equals(name))
                {
                    return true;
                }
            }
            return false;
        }

        public static void execute(string exec, string args, bool wait)
        {
            
            Process process = new Process();
            process.StartInfo.UseShellExecute = false;

            // Configure the process using the StartInfo properties.
            process.StartInfo.FileName = exec;

            if (args != null)
            {
                process.StartInfo.Arguments = args;
                   
            }
            process.StartInfo.CreateNoWindow = true;

            process.Start();

            
            if (wait)
            {
                
                // Blocks until msiexec ends, so the next step never overlaps a running installer.
                process.WaitForExit();
                
            }

        }

    }
}
