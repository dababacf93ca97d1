// Stand-in for the home server console, which is not on this machine. It does the console's part
// for a settings tab and no more: it names this machine as the console's computer, creates the tab
// as the console does and shows it in a settings window with OK, Cancel, Apply and Help.
// OpenUrl writes the address to standard output, where the console would open a browser.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.HomeServer.Extensibility;
using Microsoft.Win32;

namespace ConsoleHost
{
    public class SettingsWindow : Form, IConsoleServices
    {
        private ISettingsTab tab;
        private Button apply;

        [STAThread]
        public static void Main(String[] args)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SYSTEM\\ControlSet001\\Control\\ComputerName\\ActiveComputerName");
            key.SetValue("ComputerName", "localhost");
            key.Close();
            Application.Run(new SettingsWindow());
        }

        public SettingsWindow()
        {
            this.Text = "Settings";
            this.ClientSize = new Size(580, 560);
            this.addButton("OK", 250, delegate { this.tab.Commit(); this.Close(); });
            this.addButton("Cancel", 330, delegate { this.Close(); });
            this.apply = this.addButton("Apply", 410, delegate { this.tab.Commit(); });
            this.apply.Enabled = false;
            this.addButton("Help", 490, delegate { this.tab.GetHelp(); });

            this.tab = new Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia.HomeServerSettingsExtender(560, 480, this);

            Label header = new Label();
            header.Text = this.tab.TabText;
            header.Image = this.tab.TabImage;
            header.ImageAlign = ContentAlignment.MiddleLeft;
            header.TextAlign = ContentAlignment.MiddleCenter;
            header.SetBounds(10, 5, 200, 24);
            this.Controls.Add(header);

            Control page = this.tab.TabControl;
            page.SetBounds(10, 35, 560, 480);
            this.Controls.Add(page);
        }

        private Button addButton(String text, int left, EventHandler click)
        {
            Button button = new Button();
            button.Name = text;
            button.Text = text;
            button.SetBounds(left, 525, 75, 25);
            button.Click += click;
            this.Controls.Add(button);
            return (button);
        }

        public void OpenUrl(String url)
        {
            Console.WriteLine(url);
        }

        public void EnableSettingsApply()
        {
            this.apply.Enabled = true;
        }
    }
}
