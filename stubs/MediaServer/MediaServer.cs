// Stand-in for the media server, which is not on this machine. It installs what the server's
// installer leaves (registry keys, settings, data files) where it is missing, then serves on
// 127.0.0.1 the calls that pvConnectServer.control makes, in the formats that control reads.
// Run it from the run folder: the files that control names with c:\ paths land there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace MediaServer
{
    public class Server
    {
        public const String AppDirKey = "SOFTWARE\\TwonkyMedia\\AppDir";
        public const String ServiceName = "RalvizaMedia";
        private const String clientSeparator = "##########\n";
        // The state that info_status reports: this stand-in holds no licence.
        private const int unlicensed = 0;

        private static String[] musicExtensions = { ".mp3", ".wma", ".wav", ".flac", ".ogg", ".m4a", ".aac" };
        private static String[] pictureExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" };
        private static String[] videoExtensions = { ".avi", ".mpg", ".mpeg", ".mp4", ".mkv", ".wmv", ".mov" };

        private String dataDir = AppDomain.CurrentDomain.BaseDirectory;
        private String iniFile;
        private String configFile;
        private String logFile;
        private String statusFile;
        private String clientsFile;
        private String appDir;

        private SortedList<String, String> settings = new SortedList<String, String>();
        private List<String[]> clients = new List<String[]>();
        private String[] counts = { "0", "0", "0" };
        private String lastUpdate = "";
        private bool updating;
        private bool restartPending;
        private int port;
        private HttpListener listener;

        public static void Main(String[] args)
        {
            Server server = new Server();
            server.install();
            server.serve();
        }

        public Server()
        {
            pvConnectServer.control paths = new pvConnectServer.control();
            this.iniFile = paths.getIniFileName();
            this.configFile = paths.getConfigFileName();
            this.logFile = paths.getLogFile();
            String installDir = this.iniFile.Substring(0, this.iniFile.LastIndexOf('\\'));
            this.appDir = this.configFile.Substring(0, this.configFile.LastIndexOf('\\'));
            this.statusFile = installDir + "\\db.info";
            this.clientsFile = installDir + "\\clients.data";
        }

        // What the server's installer does: each item only where it is missing. The service names
        // the program that runs, wherever it has been built.
        private void install()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(AppDirKey);
            if (key.GetValue("dir") == null) { key.SetValue("dir", this.appDir); }
            key.Close();
            key = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\" + ServiceName);
            key.SetValue("ServiceName", ServiceName);
            key.SetValue("ImagePath", System.Reflection.Assembly.GetEntryAssembly().Location);
            if (key.GetValue("Start") == null) { key.SetValue("Start", 2); }
            key.Close();

            if (!File.Exists(this.iniFile))
            {
                this.resetIniFile();
                File.WriteAllText(this.appDir + "\\initial.txt", "");
            }
            foreach (String name in new String[] { "clients.db", "shoutcast-genres.txt", "strings-en.txt" })
            {
                String target = this.appDir + "\\resources\\" + name;
                if (!File.Exists(target)) { File.Copy(Path.Combine(this.dataDir, name), target); }
            }
            if (!File.Exists(this.clientsFile)) { File.WriteAllText(this.clientsFile, ""); }
            if (File.Exists(this.statusFile)) { this.readStatusFile(); }
        }

        private void resetIniFile()
        {
            File.Copy(Path.Combine(this.dataDir, "server.ini"), this.iniFile, true);
        }

        private void readIniFile()
        {
            this.settings.Clear();
            foreach (String line in File.ReadAllLines(this.iniFile))
            {
                int kv = line.IndexOf('=');
                if (!line.StartsWith("#!") && kv >= 0) { this.settings[line.Substring(0, kv)] = line.Substring(kv + 1); }
            }
        }

        private String getSetting(String name)
        {
            String value;
            if (this.settings.TryGetValue(name, out value)) { return (value); }
            return ("");
        }

        private int getIniPort()
        {
            int p;
            if (int.TryParse(this.getSetting("httpport"), out p) && p > 0) { return (p); }
            return (9000);
        }

        private void readStatusFile()
        {
            foreach (String line in File.ReadAllLines(this.statusFile))
            {
                int kv = line.IndexOf(':');
                if (kv < 0) { continue; }
                String k = line.Substring(0, kv);
                String v = line.Substring(kv + 1);
                if (k == "m") { this.counts[0] = v; }
                if (k == "p") { this.counts[1] = v; }
                if (k == "v") { this.counts[2] = v; }
                if (k == "t" && v != "01:00:00") { this.lastUpdate = v; }
            }
        }

        private void writeStatusFile()
        {
            StringBuilder status = new StringBuilder();
            if (this.updating) { status.Append("t:01:00:00\n"); }
            else
            {
                status.Append("m:" + this.counts[0] + "\np:" + this.counts[1] + "\nv:" + this.counts[2] + "\nr:0\n");
                if (this.lastUpdate.Length > 0) { status.Append("t:" + this.lastUpdate + "\n"); }
            }
            status.Append("sp:" + this.port + "\n");
            File.WriteAllText(this.statusFile, status.ToString());
        }

        //-------------------
        //  Serving

        private void serve()
        {
            this.readIniFile();
            this.readClients();
            this.listen(this.getIniPort());
            Console.WriteLine("Media server stand-in serving on 127.0.0.1:" + this.port);
            while (true)
            {
                HttpListenerContext context = this.listener.GetContext();
                this.handle(context);
                int wanted = this.getIniPort();
                if (this.restartPending && wanted != this.port)
                {
                    this.listener.Close();
                    this.listen(wanted);
                    Console.WriteLine("Media server stand-in restarted on 127.0.0.1:" + this.port);
                }
                this.restartPending = false;
            }
        }

        private void listen(int newPort)
        {
            this.port = newPort;
            this.listener = new HttpListener();
            this.listener.Prefixes.Add("http://127.0.0.1:" + newPort + "/");
            // The tab opens the log at the console's computer name, localhost on this machine.
            this.listener.Prefixes.Add("http://localhost:" + newPort + "/");
            this.listener.Start();
            lock (this) { this.writeStatusFile(); }
            File.WriteAllText(this.configFile, "<html><body><a href=\"http://" + Environment.MachineName + ":" + newPort + "/\">media server</a></body></html>\n");
        }

        private void handle(HttpListenerContext context)
        {
            String reply = "";
            int status = 200;
            String url = Uri.UnescapeDataString(context.Request.RawUrl);
            try
            {
                if (this.getSetting("v") != "0" && this.getSetting("v") != "")
                {
                    File.AppendAllText(this.logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + url + "\n");
                }
                if (!url.StartsWith("/rpc/")) { throw new ArgumentException(url); }
                String[] call = url.Substring(5).Split('?');
                Dictionary<String, String> args = new Dictionary<String, String>();
                for (int i = 1; i < call.Length; i++)
                {
                    int eq = call[i].IndexOf('=');
                    if (eq > 0) { args[call[i].Substring(0, eq)] = call[i].Substring(eq + 1); }
                }
                reply = this.rpc(call[0], args);
            }
            catch (Exception e)
            {
                status = 404;
                reply = e.Message;
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private String rpc(String call, Dictionary<String, String> args)
        {
            switch (call)
            {
                case "info_connected_clients":
                    return (this.clientTable());
                case "client_add":
                    String[] client = this.findClient(args["mac"]);
                    if (client == null)
                    {
                        client = new String[10];
                        for (int i = 0; i < client.Length; i++) { client[i] = ""; }
                        this.clients.Add(client);
                    }
                    client[0] = args["id"];
                    client[1] = args["mac"];
                    client[4] = args["enabled"];
                    this.writeClients();
                    return ("ok");
                case "client_delete":
                    this.clients.Remove(this.findClient(args["mac"]));
                    this.writeClients();
                    return ("ok");
                case "info_nics":
                    return (this.nics());
                case "reload":
                    this.readIniFile();
                    // The digit at index 1 is what control.applyChanges reads: 0, settings reread.
                    return ("[0]");
                case "restart":
                    this.readIniFile();
                    this.restartPending = true;
                    return ("ok");
                case "rebuild":
                case "rescan":
                    this.startRebuild();
                    return ("ok");
                case "reset":
                    this.resetIniFile();
                    this.readIniFile();
                    return ("ok");
                case "log_clear":
                    File.WriteAllText(this.logFile, "");
                    return ("ok");
                case "log_getfile":
                    return (File.Exists(this.logFile) ? File.ReadAllText(this.logFile) : "");
                case "info_status":
                    return ("port|" + this.port + "\nlicensestatus|" + unlicensed + "\n");
            }
            throw new ArgumentException("unknown call " + call);
        }

        //-------------------
        //  Clients

        private String[] findClient(String mac)
        {
            foreach (String[] client in this.clients)
            {
                if (client[1].Equals(mac, StringComparison.OrdinalIgnoreCase)) { return (client); }
            }
            return (null);
        }

        private String clientTable()
        {
            StringBuilder table = new StringBuilder();
            foreach (String[] client in this.clients)
            {
                table.Append(String.Join("\n", client) + "\n" + clientSeparator);
            }
            return (table.ToString());
        }

        private void readClients()
        {
            this.clients.Clear();
            foreach (String record in File.ReadAllText(this.clientsFile).Split(new String[] { clientSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                this.clients.Add(record.TrimEnd('\n').Split('\n'));
            }
        }

        private void writeClients()
        {
            File.WriteAllText(this.clientsFile, this.clientTable());
        }

        private String nics()
        {
            StringBuilder nics = new StringBuilder();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork) { nics.Append(address.Address + "<br>"); }
                }
            }
            return (nics.ToString());
        }

        //-------------------
        //  Database

        private void startRebuild()
        {
            lock (this)
            {
                if (this.updating) { return; }
                this.updating = true;
                this.writeStatusFile();
            }
            List<String[]> dirs = new List<String[]>();
            foreach (String entry in this.getSetting("contentdir").Split(','))
            {
                if (entry.Length > 3 && entry[0] == '+') { dirs.Add(new String[] { entry.Substring(1, 1), entry.Substring(3) }); }
            }
            Thread scan = new Thread(() => this.rebuild(dirs));
            scan.IsBackground = true;
            scan.Start();
        }

        private void rebuild(List<String[]> dirs)
        {
            // A real rebuild takes a while; the pause lets the update in progress be seen.
            Thread.Sleep(2000);
            int[] found = new int[3];
            foreach (String[] dir in dirs)
            {
                String path = dir[1].Replace('\\', Path.DirectorySeparatorChar);
                if (!Directory.Exists(path)) { continue; }
                foreach (String file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    String ext = Path.GetExtension(file).ToLower();
                    if ((dir[0] == "M" || dir[0] == "A") && Array.IndexOf(musicExtensions, ext) >= 0) { found[0]++; }
                    if ((dir[0] == "P" || dir[0] == "A") && Array.IndexOf(pictureExtensions, ext) >= 0) { found[1]++; }
                    if ((dir[0] == "V" || dir[0] == "A") && Array.IndexOf(videoExtensions, ext) >= 0) { found[2]++; }
                }
            }
            lock (this)
            {
                this.counts = new String[] { found[0].ToString(), found[1].ToString(), found[2].ToString() };
                this.lastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                this.updating = false;
                this.writeStatusFile();
            }
        }
    }
}
