/*
 * Manages a media server's configuration and controls the server's Windows service and its local
 * HTTP RPC endpoint. The constructor loads INI settings, the server address from a config page, a
 * client model table, the connected clients fetched over RPC, a genre list, translation strings
 * and the status file. Setters only record edits in settingsNew and raise settingsDirtyFlag, and
 * getSetting reads those edits before the file values. applyChanges sends client edits over RPC,
 * writes the merged INI file and asks a running server to reload. discardChanges drops all pending
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.ServiceProcess;
using System.IO;

namespace pvConnectServer
{
    /// <summary>
    /// AutoDual makes the runtime generate a dual class interface, so COM clients can call these
    /// public methods and properties either through early binding or through IDispatch.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class control : pvserverinterface
    {
        /// <summary>
        /// One-shot timer that runs a pending service start or stop off the caller's thread.
        /// startServer and stopServer arm it, and TimerEventProcessor stops it before acting.
        /// </summary>
        private System.Timers.Timer myTimer = new System.Timers.Timer();
        /// <summary>
        /// Port of the local RPC endpoint used by RPCServer. It starts at 9000 and is replaced when
        /// readStatusInfos finds an 'sp' entry or a '::port' line in the status file.
        /// </summary>
        private string strPort = "9000";
        /// <summary>
        /// Text after the '#! ' header of the INI file. writeIniFile writes it back verbatim as the
        /// first line, and getServerVersion returns its second space-separated word.
        /// </summary>
        private string serverversion = "version --";
        private string configIP = "";
        private string configPort = "";
        /// <summary>
        /// Lower-cased language code set through setInstalledLanguage. It is independent of the
        /// 'language' setting, which picks the translation file.
        /// </summary>
        private string installedLanguage = "en";

        /// <summary>
        /// Placeholders offered for building picture, music and video browse trees.
        /// getTreeMacroKeyword turns each one into a lower-case keyword without the leading '%'.
        /// </summary>
        private static string[] pictureTreeMacros = { "%DESCRIPTION", "%KEYWORD", "%RATING", "%YEAR", "%MONTH", "%DAY", "%DATE", "%PATH", "%RESOLUTION" };
        private static string[] musicTreeMacros = { "%DESCRIPTION", "%KEYWORD", "%RATING", "%YEAR", "%MONTH", "%DAY", "%DATE", "%PATH", "%ALBUM", "%TITLE", "%GENRE", "%ARTIST", "%ALBUMARTIST", "%COMPOSER", "%DURATION", "%TRACK" };
        private static string[] videoTreeMacros = { "%DESCRIPTION", "%KEYWORD", "%RATING", "%YEAR", "%MONTH", "%DAY", "%DATE", "%PATH", "%ALBUM", "%TITLE", "%GENRE", "%RESOLUTION" };

        /// <summary>
        /// Sentinel for an unset integer setting. getSettingInt1 returns it for an empty or
        /// non-numeric value, and setSettingInt stores an empty string when given it, so -99 and ''
        /// map onto each other.
        /// </summary>
        private static int _INT_NULL = -99;

        public int INT_NULL { get { return (_INT_NULL); } }

        /// <summary>
        /// Upper bounds for the numbered node settings: musicnode1..10, picturenode1..5 and
        /// videonode1..5. The count, get and clear methods all loop from 1 up to these limits.
        /// </summary>
        private const int maxMusicNodes = 10;
        public int MaxMusicNodes { get { return (maxMusicNodes); } }

        private const int maxPictureNodes = 5;
        public int MaxPictureNodes { get { return (maxPictureNodes); } }

        private const int maxVideoNodes = 5;
        public int MaxVideoNodes { get { return (maxVideoNodes); } }

        /// <summary>
        /// Values as last read from the INI file. Only readIniFile fills it, and callers clear it
        /// before each reread.
        /// </summary>
        private System.Collections.SortedList settings;
        /// <summary>
        /// Pending edits keyed by setting name. They override settings in getSetting and are merged
        /// into the file by writeIniFile. applyChanges drops them after a successful write, and
        /// discardChanges drops them unconditionally.
        /// </summary>
        private System.Collections.SortedList settingsNew;
        /// <summary>
        /// Client model table read from the clients database file, keyed by a zero-padded
        /// three-digit id such as '007'.
        /// </summary>
        private System.Collections.SortedList clientDB;

        /// <summary>
        /// Translation strings keyed by keyword. readLanguageFile puts '|' lines into this list and
        /// '?' lines into the long-description list.
        /// </summary>
        private System.Collections.SortedList translateDescriptions;
        private System.Collections.SortedList translateLongDescriptions;

        /// <summary>
        /// Status values parsed from the status file under fixed keys added in the constructor.
        /// readStatusInfos updates them by index, which relies on every key already being present.
        /// </summary>
        private System.Collections.SortedList statusInfos;

        /// <summary>
        /// Genre names read once from the genre file. Indexes into this list are the genre indexes
        /// used by the radio genre methods.
        /// </summary>
        private System.Collections.ArrayList shoutcastGenres;

        /// <summary>
        /// Client records as last fetched from the server, one string per client. Fields are
        /// separated by newlines: field 0 is the id, field 1 the MAC and field 4 the enabled flag.
        /// </summary>
        private System.Collections.ArrayList connectedClients;
        /// <summary>
        /// Working copy of connectedClients, made on the first client edit. While it is empty there
        /// are no pending client edits, and readers fall back to connectedClients.
        /// </summary>
        private System.Collections.ArrayList connectedClientsNew;
        /// <summary>
        /// State code for each entry of connectedClientsNew, at the same index: '0' unchanged, '1'
        /// edited, '2' added, '3' marked for removal. saveConnectedClients turns these codes into
        /// RPC calls.
        /// </summary>
        private System.Collections.ArrayList connectedClientsState;
        /// <summary>
        /// Last write time seen on the clients data file. MinValue forces the next
        /// readConnectedClients call to fetch from the server.
        /// </summary>
        private DateTime connectedClientsWriteDate = DateTime.MinValue;

        /// <summary>
        /// True while settingsNew holds edits not yet written. writeIniFile writes only while it is
        /// set and clears it only after the file has been closed.
        /// </summary>
        private bool settingsDirtyFlag;

        /// <summary>
        /// Requests picked up by TimerEventProcessor. Both are cleared after each timer tick,
        /// whether or not the service was found.
        /// </summary>
        private bool stopServerPending;
        private bool startServerPending;

        /// <summary>
        /// Instance number. Values above 0 select a separate service whose name carries a '-N'
        /// suffix.
        /// </summary>
        private int instanceId;
        public int INSTANCE_ID { get { return (instanceId); } }

        public control() : this(0) { }

        /// <summary>
        /// Creates all collections, seeds statusInfos with defaults, then loads state from disk.
        /// readIniFile must run before readLanguageFile because the language file name comes from
        /// the 'language' setting. The dirty flag is reset after reading. readStatusInfos runs
        /// last, so RPC calls made while loading the client list use the initial strPort.
        /// </summary>
        public control(int instanceId)
        {
            this.instanceId = instanceId;
            this.settings = new System.Collections.SortedList();
            this.settingsNew = new System.Collections.SortedList();
            this.clientDB = new System.Collections.SortedList();
            this.connectedClients = new System.Collections.ArrayList();
            this.connectedClientsNew = new System.Collections.ArrayList();
            this.connectedClientsState = new System.Collections.ArrayList();
            this.translateDescriptions = new System.Collections.SortedList();
            this.translateLongDescriptions = new System.Collections.SortedList();
            this.shoutcastGenres = new System.Collections.ArrayList();
            this.statusInfos = new System.Collections.SortedList();

            // Every status key must exist before readStatusInfos runs. It updates entries with
            // SetByIndex(IndexOfKey(...)), and a missing key gives index -1, which makes
            // SetByIndex throw.
            this.statusInfos.Add("inProgress", "false");
            this.statusInfos.Add("musictracks", "0");
            this.statusInfos.Add("pictures", "0");
            this.statusInfos.Add("videos", "0");
            this.statusInfos.Add("radiostations", "0");
            this.statusInfos.Add("dbupdate", "");
            this.statusInfos.Add("starttime", "");

            // Elapsed is raised on a thread-pool thread, so service start and stop run outside the
            // thread that requested them.
            this.myTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimerEventProcessor);

            this.readIniFile();
            this.readConfigFile();
            this.settingsDirtyFlag = false;
            this.readClientDB();
            this.readConnectedClients();
            this.readShoutcastGenres();
            this.readLanguageFile();
            this.readStatusInfos();
        }

        /// <summary>
        /// Valid indexes run from 0 to the count minus 1; any other index throws
        /// IndexOutOfRangeException to the caller. The same holds for the video and music macro
        /// getters.
        /// </summary>
        public int getPictureTreeMacroCount() { return (pictureTreeMacros.Length); }

        public String getPictureTreeMacro(int index)
        { return (pictureTreeMacros[index]); }

        public int getVideoTreeMacroCount() { return (videoTreeMacros.Length); }

        public String getVideoTreeMacro(int index)
        { return (videoTreeMacros[index]); }

        public int getMusicTreeMacroCount() { return (musicTreeMacros.Length); }

        public String getMusicTreeMacro(int index)
        { return (musicTreeMacros[index]); }

        /// <summary>
        /// Drops the first character and lower-cases the rest, e.g. '%ALBUMARTIST' gives
        /// 'albumartist'. An empty string throws.
        /// </summary>
        public String getTreeMacroKeyword(String macro)
        {
            return (macro.Substring(1).ToLower());
        }

        /// <summary>
        /// Counts contiguous nodes from musicnode1 and stops at the first empty one. With
        /// musicnode1 and musicnode2 set and musicnode3 empty it returns 2, even if musicnode5 has
        /// a value. A missing key also counts as empty, because getSetting returns ''.
        /// </summary>
        public int getMusicNodeCount()
        {
            String v = "";

            for (int i = 1; i <= maxMusicNodes; i++)
            {
                v = this.getSetting("musicnode" + i);
                if (v.Length == 0) { return ((i - 1)); }
            }
            return (maxMusicNodes);
        }

        public String getMusicNodeKeyword(int index)
        {
            return ("musicnode" + index);
        }

        /// <summary>
        /// Returns null only for indexes above the limit. Index 0 or a negative index looks up
        /// 'musicnode0' and the like, which gives '' when absent.
        /// </summary>
        public String getMusicNodeString(int index)
        {
            if (index > maxMusicNodes) { return (null); }
            return (this.getSetting(this.getMusicNodeKeyword(index)));
        }

        //-------------------
        //  Picture Nodes

        public int getPictureNodeCount()
        {
            // Same contiguous count as getMusicNodeCount, over picturenode1..5.
            String v = "";

            for (int i = 1; i <= maxPictureNodes; i++)
            {
                v = this.getSetting("picturenode" + i);
                if (v.Length == 0) { return ((i - 1)); }
            }
            return (maxPictureNodes);
        }

        public String getPictureNodeKeyword(int index)
        {
            return ("picturenode" + index);
        }

        public String getPictureNodeString(int index)
        {
            if (index > maxPictureNodes) { return (null); }
            return (this.getSetting(this.getPictureNodeKeyword(index)));
        }

        //-------------------
        //  Video Nodes

        public int getVideoNodeCount()
        {
            // Same contiguous count as getMusicNodeCount, over videonode1..5.
            String v = "";

            for (int i = 1; i <= maxVideoNodes; i++)
            {
                v = this.getSetting("videonode" + i);
                if (v.Length == 0) { return ((i - 1)); }
            }
            return (maxVideoNodes);
        }

        public String getVideoNodeString(int index)
        {
            if (index > maxVideoNodes) { return (null); }
            return (this.getSetting(this.getVideoNodeKeyword(index)));
        }

        public String getVideoNodeKeyword(int index)
        {
            return ("videonode" + index);
        }


        /// <summary>
        /// Writes an empty value into every slot rather than removing the keys. writeIniFile then
        /// writes each key with an empty value, and every node count drops to 0.
        /// </summary>
        public void clearVideoNodes()
        {
            for (int i = 1; i <= this.MaxVideoNodes; i++)
            { this.setSetting(this.getVideoNodeKeyword(i), ""); }
        }

        public void clearMusicNodes()
        {
            for (int i = 1; i <= this.MaxMusicNodes; i++)
            { this.setSetting(this.getMusicNodeKeyword(i), ""); }
        }

        public void clearPictureNodes()
        {
            for (int i = 1; i <= this.MaxPictureNodes; i++)
            { this.setSetting(this.getPictureNodeKeyword(i), ""); }
        }


        //-------------------
        //  Playlist Labels


        public String getPlaylistKeyword()
        {
            return ("playlists");
        }

        public String getPlaylistLabel()
        {
            return (this.getSetting(this.getPlaylistKeyword()));
        }

        public void setPlaylistLabel(String label)
        {
            this.setSetting(this.getPlaylistKeyword(), label);
        }

        public String getPlaylistMostPlayedKeyword()
        {
            return ("playlistmostplayed");
        }

        public String getPlaylistMostPlayedLabel()
        {
            return (this.getSetting(this.getPlaylistMostPlayedKeyword()));
        }

        public void setPlaylistMostPlayedLabel(String label)
        {
            this.setSetting(this.getPlaylistMostPlayedKeyword(), label);
        }

        public String getPlaylistLastPlayedKeyword()
        {
            return ("playlistlastplayed");
        }

        public String getPlaylistLastPlayedLabel()
        {
            return (this.getSetting(this.getPlaylistLastPlayedKeyword()));
        }

        public void setPlaylistLastPlayedLabel(String label)
        {
            this.setSetting(this.getPlaylistLastPlayedKeyword(), label);
        }


        //-------------------
        //  rootvideo 

        public String getVideoRootKeyword()
        {
            return ("rootvideo");
        }

        public String getVideoRoot()
        {
            return (this.getSetting(this.getVideoRootKeyword()));
        }

        public void setVideoRoot(String videoroot)
        {
            this.setSetting(this.getVideoRootKeyword(), videoroot);
        }

        //-------------------
        //  rootmusic

        public String getMusicRootKeyword()
        {
            return ("rootmusic");
        }

        public String getMusicRoot()
        {
            return (this.getSetting(this.getMusicRootKeyword()));
        }

        public void setMusicRoot(String musicroot)
        {
            this.setSetting(this.getMusicRootKeyword(), musicroot);
        }

        //-------------------
        //  rootpicture

        public String getPictureRootKeyword()
        {
            return ("rootpicture");
        }

        public String getPictureRoot()
        {
            return (this.getSetting(this.getPictureRootKeyword()));
        }

        public void setPictureRoot(String pictureroot)
        {
            this.setSetting(this.getPictureRootKeyword(), pictureroot);
        }

        /// <summary>
        /// Builds the per-machine data folder from the common application data path plus a fixed
        /// subfolder. The INI file, clients data file, status file and log file live here. Returns
        /// '' if GetFolderPath throws.
        /// </summary>
        private string getInstallDir()
        {

            string appdir = "";

            // Windows Vista, 2008, 7
            try
            {
                appdir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                appdir = appdir + "\\RalvizaMedia";
                return (appdir);
            }
            catch { }


            return (appdir);
        }

        /// <summary>
        /// Fixed program folder that holds the two config HTML files and the resources subfolder
        /// (client table, genre list, translation files).
        /// </summary>
        private String getAppDir()
        {


            return ("c:\\RalvizaMedia");
        }

        private String getInstancePrefix()
        {
            String prefix = "";

            if (this.INSTANCE_ID > 0)
            {
                prefix = String.Format("({0})", this.INSTANCE_ID);
            }

            return (prefix);
        }

        public String getIniFileName()
        {
            return (this.getInstallDir() + "\\twonkymedia-server.ini");
        }

        private String getClientDBFileName()
        {
            return (this.getAppDir() + "\\resources\\clients.db");
        }

        private String getConnectedClientsFileName()
        {

            return (this.getInstallDir() + "\\clients.data");
        }

        private String getShoutcastGenreFileName()
        {
            return (this.getAppDir() + "\\resources\\shoutcast-genres.txt");
        }

        private String getStatusFileName()
        {
            return (this.getInstallDir() + "\\db.info");
        }

        public String getConfigFileName()
        {
            return (this.getAppDir() + "\\twonkymedia-config.html");
        }
        /// <summary>
        /// Second config page. readConfigFile reads it only when the first page names the loopback
        /// address.
        /// </summary>
        public String getConfigFileName1()
        {
            return (this.getAppDir() + "\\twonkymedia-config1.html");
        }

        /// <summary>
        /// Picks the translation file from the 'language' setting and falls back to 'en' when it is
        /// empty. For example, 'de' gives resources\strings-de.txt under the program folder.
        /// </summary>
        private String getLanguageFileName()
        {
            String lang = this.getLanguage();
            if (lang.Length < 1) { lang = "en"; }
            return (this.getAppDir() + "\\resources\\strings-" + lang + ".txt");
        }

        public String getInstalledLanguage() { return (this.installedLanguage); }
        /// <summary>
        /// The code is stored lower-cased; a null argument throws.
        /// </summary>
        public void setInstalledLanguage(String l) { this.installedLanguage = l.ToLower(); }

        /// <summary>
        /// Parses the client table. Lines before the first '&gt;&gt;' are skipped; each later
        /// '&gt;&gt;' opens a new section, and only the first 'NA:' line of a section is stored,
        /// under the section number padded to three digits. For example, '&gt;&gt;', 'NA:x',
        /// 'NA:y', '&gt;&gt;', 'NA:z' stores '000'→'x' and '001'→'z', and 'y' is skipped. The
        /// stored value is the text between the first and second ':'. A read error ends parsing and
        /// keeps what was stored so far.
        /// </summary>
        private void readClientDB()
        {
            String ln;
            String mac;
            int c = 0;
            // lastc starts at -1 so that the first 'NA:' line of section 0 is accepted.
            int lastc = -1;

            try
            {
                System.IO.StreamReader configFile = new System.IO.StreamReader(this.getClientDBFileName());

                //Find startpoint
                while (!configFile.EndOfStream)
                {
                    ln = configFile.ReadLine();
                    if (ln.StartsWith(">>")) { break; }
                }
                //Read MAC - Modelname and generate list
                while (!configFile.EndOfStream)
                {
                    ln = configFile.ReadLine();
                    if (ln.StartsWith("NA:"))
                    {
                        //Diff-Check (some modelds are repeated in the list)
                        if (!c.Equals(lastc))
                        {
                            lastc = c;

                            //create 3-digit id (000-999)
                            String id = Convert.ToString(c); while (id.Length < 3) { id = "0" + id; }
                            mac = ln.Split(':')[1];

                            //Store into SortedList
                            if (id.Length > 0 && mac.Length > 0)
                            {
                                this.clientDB.Add(id, mac);
                            }
                        }
                    }
                    // Section boundaries are counted here. Ids past 999 grow to four digits, since
                    // the padding only adds zeros up to three.
                    if (ln.StartsWith(">>")) { c++; }
                }
                configFile.Close();
            }
            catch { }

        }


        /// <summary>
        /// Refreshes the client list only when the clients data file exists and its write time
        /// differs from the last one seen, or none was seen yet. The list itself comes from the
        /// server over RPC; the file serves only as a change marker. A missing file leaves the list
        /// unchanged.
        /// </summary>
        private void readConnectedClients()
        {
            try
            {
                String path = this.getConnectedClientsFileName();
                if (File.Exists(path))
                {
                    DateTime o = File.GetLastWriteTime(path);
                    if (this.connectedClientsWriteDate.Equals(DateTime.MinValue))
                    {
                        this.connectedClientsWriteDate = o;
                        this.rpc_readConnectedClients();
                    }
                    else if (!this.connectedClientsWriteDate.Equals(o))
                    {
                        this.connectedClientsWriteDate = o;
                        this.rpc_readConnectedClients();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Replaces connectedClients with the server's reply. If edits are pending in
        /// connectedClientsNew it returns early, so the working copy and its state indexes still
        /// line up with the list they were copied from.
        /// </summary>
        private void rpc_readConnectedClients()
        {
            String[] splitChars = { "##########\n" };
            String[] splitVessel;

            try
            {
                if (this.connectedClientsNew.Count > 0) { return; }
                this.connectedClients.Clear();

                String str = this.RPCServer("info_connected_clients");

                // Records are separated by a line of ten '#' and empty pieces are dropped. An
                // empty reply, including the '' returned by a failed call, therefore leaves the
                // list empty.
                splitVessel = str.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);

                foreach (String s in splitVessel)
                {
                    this.connectedClients.Add(s);
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds each non-empty line as one genre. The list is only appended to, and the constructor
        /// is the only caller.
        /// </summary>
        private void readShoutcastGenres()
        {
            try
            {
                String lineIn;
                StreamReader tr = new StreamReader(this.getShoutcastGenreFileName());

                while (!tr.EndOfStream)
                {
                    lineIn = tr.ReadLine();
                    if (lineIn.Length >= 1)
                    {
                        this.shoutcastGenres.Add(lineIn);
                    }
                }
                tr.Close();
            }
            catch { }
        }

        /// <summary>
        /// Reloads both translation lists; the first character of every line is skipped. If a '?'
        /// follows it, the line goes to the long list, keyed by the text before the '?':
        /// 'xhelp?Long text' stores key 'help'. Otherwise the key runs up to the first '|' at index
        /// 1 or later. The '?' test comes first, so 'xa|b?c' becomes long key 'a|b'. Later lines
        /// override earlier ones. If the file cannot be opened, the old lists are kept, because the
        /// reader is created before they are cleared.
        /// </summary>
        private void readLanguageFile()
        {
            try
            {
                String lineIn, k, v;
                StreamReader tr = new StreamReader(this.getLanguageFileName());

                this.translateDescriptions.Clear();
                this.translateLongDescriptions.Clear();

                while (!tr.EndOfStream)
                {
                    lineIn = tr.ReadLine();
                    if (lineIn.Length >= 1)
                    {

                        // A '?' at index 0 gives n = 0 and falls through to the '|' branch.
                        int n = lineIn.IndexOf("?");

                        if (n > 0)
                        {
                            //question mark - means long summary
                            k = lineIn.Substring(1, n - 1);
                            v = lineIn.Substring(n + 1);

                            this.translateLongDescriptions[k] = v;
                        }
                        else
                        {
                            // all others
                            n = lineIn.IndexOf("|", 1);                     // find seperator
                            if (n > 0)
                            {
                                k = lineIn.Substring(1, n - 1);
                                v = lineIn.Substring(n + 1);

                                this.translateDescriptions[k] = v;
                            }
                        }
                    }
                }
                tr.Close();
            }
            catch { }
        }

        /// <summary>
        /// Merges 'key=value' lines into settings. Each line is split at its first '=', so values
        /// may contain '=', and a repeated key keeps its last value. A '#!' line containing
        /// 'version' sets serverversion to everything after its third character: '#! version --'
        /// gives 'version --'. Lines without '=' are skipped. settings is not cleared here, so
        /// callers clear it first when they want a fresh copy. A missing file leaves settings
        /// unchanged.
        /// </summary>
        private void readIniFile()
        {
            try
            {
                String lineIn;
                String k;
                String v;

                int kv;
                System.IO.StreamReader tr = new System.IO.StreamReader(this.getIniFileName());
                while (!tr.EndOfStream)
                {
                    lineIn = tr.ReadLine();
                    if (lineIn.Length >= 1)
                    {
                        if (lineIn.StartsWith("#!"))
                        {
                            // serverversion
                            if (lineIn.Contains("version"))
                            {
                                this.serverversion = lineIn.Substring(3);
                            }
                        }
                        else
                        {
                            kv = lineIn.IndexOf('=');
                            if (kv >= 0)
                            {
                                k = lineIn.Substring(0, kv);
                                v = lineIn.Substring(kv + 1);
                                if (this.settings.ContainsKey(k)) { this.settings[k] = v; }
                                else { this.settings.Add(k, v); }
                                this.logmessage("ReadINI" + this.settings.Count);

                            }
                        }
                    }
                }
                tr.Close();

            }


            catch
            {

            }
        }

        private void readConfigFile()
        {
            try
            {
                System.IO.StreamReader configFile = new System.IO.StreamReader(this.getConfigFileName());
                this.readIPandPort(configFile);
                configFile.Close();
                if (this.configIP.Equals("127.0.0.1"))
                {
                    configFile = new System.IO.StreamReader(this.getConfigFileName1());
                    this.readIPandPort(configFile);
                    configFile.Close();
                }
            }
            catch { }
        }
        private void readIPandPort(StreamReader tr)
        {
            try
            {
                String tmp;

                while (!tr.EndOfStream)
                {
                    tmp = tr.ReadLine();

                    if (tmp.Length >= 1)
                    {
                        if (tmp.Contains("http://"))
                        {
                            int n1 = tmp.IndexOf("http://") + 7;
                            int n2 = tmp.IndexOf(":", n1);
                            this.configIP = tmp.Substring(n1, n2 - n1);	// eliminate cruft at start and end

                            int n3 = tmp.IndexOf("/", n2);
                            this.configPort = tmp.Substring(n2 + 1, n3 - n2 - 1);	// extract port number

                            break;
                        }

                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Refreshes statusInfos from the status file, one 'key:value' per line, split at the first
        /// ':', so 't:01:00:00' gives key 't' and value '01:00:00'. 'm', 'p', 'v' and 'r' set the
        /// four counts, 'st' sets the start time and 'sp' the RPC port; unknown keys are ignored.
        /// If the file cannot be read, inProgress is forced to 'false' and the other values stay as
        /// they were.
        /// </summary>
        private void readStatusInfos()
        {
            try
            {
                String lineIn;
                String k;
                String v;

                int kv;
                System.IO.StreamReader tr = new System.IO.StreamReader(this.getStatusFileName());
                while (!tr.EndOfStream)
                {
                    lineIn = tr.ReadLine();
                    if (lineIn.Length >= 1)
                    {
                        kv = lineIn.IndexOf(':');
                        k = "";
                        v = "";
                        if (kv >= 0)
                        {
                            k = lineIn.Substring(0, kv);
                            v = lineIn.Substring(kv + 1);
                        }
                        else if (lineIn.Substring(0, 1).Equals("."))
                        {
                            // A line that starts with '.' and has no ':' gets key '.', which
                            // matches none of the checks below.
                            k = v = ".";
                        }

                        if (k.Equals("t"))
                        {
                            this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("inProgress"), "false");
                            // The exact value '01:00:00' marks an update in progress and leaves
                            // dbupdate untouched. Any other 't' value leaves inProgress 'false'
                            // and is kept as the last update time.
                            if (v.Equals("01:00:00"))
                            {
                                this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("inProgress"), "true");
                            }
                            else
                            {
                                this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("dbupdate"), v);
                            }
                        }


                        if (k.Equals("m")) { this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("musictracks"), v); }
                        if (k.Equals("p")) { this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("pictures"), v); }
                        if (k.Equals("v")) { this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("videos"), v); }
                        if (k.Equals("r")) { this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("radiostations"), v); }

                        if (k.Equals("st")) { this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("starttime"), v); }

                        // 'sp:9001' sets the port directly. A line '::9001' splits into an empty
                        // key, so only the next check picks it up, taking everything after the two
                        // colons.
                        if (k.Equals("sp")) { this.strPort = v; }
                        ////Channge to read IP and Port from from info_status line 
                        if (lineIn.StartsWith("::") && lineIn.Length > 2) { this.strPort = lineIn.Substring(2); }
                    }
                }
                tr.Close();
            }
            catch
            {
                this.statusInfos.SetByIndex(this.statusInfos.IndexOfKey("inProgress"), "false");
            }

        }
        /// <summary>
        /// Rewrites the whole INI file as UTF-16, and only while edits are pending. The order is:
        /// the '#! ' header with serverversion, every key from settings with its pending value if
        /// one exists, then keys found only in settingsNew, each followed by a blank line. Keys
        /// come out in sorted order, not the file's original order. readIniFile's StreamReader
        /// detects the encoding from the byte order mark. A failure leaves the dirty flag set for
        /// applyChanges to detect.
        /// </summary>
        private void writeIniFile()
        {
            if (this.settingsDirtyFlag)
            {
                try
                {
                    System.IO.StreamWriter tw = new System.IO.StreamWriter(this.getIniFileName(), false, System.Text.Encoding.Unicode);
                    tw.WriteLine("#! " + this.serverversion);
                    tw.WriteLine();
                    foreach (DictionaryEntry deSetting in this.settings)
                    {
                        if (this.settingsNew.ContainsKey(deSetting.Key))
                        {
                            tw.WriteLine(deSetting.Key + "=" + this.settingsNew[deSetting.Key].ToString());
                            this.logmessage("writeIniFileNewkey" + deSetting.Key);

                        }
                        else
                        {
                            tw.WriteLine(deSetting.Key + "=" + deSetting.Value);
                            this.logmessage("writeIniFile" + deSetting.Key);

                        }
                        tw.WriteLine();
                    }
                    foreach (DictionaryEntry deSetting in this.settingsNew)
                    {
                        if (!this.settings.ContainsKey(deSetting.Key))
                        {
                            tw.WriteLine(deSetting.Key + "=" + deSetting.Value);
                            this.logmessage("writeIniFileNewkey" + deSetting.Key);
                            tw.WriteLine();
                        }
                    }

                    tw.Close();
                    this.settingsDirtyFlag = false;

                }
                catch { }

            }


        }

        /// <summary>
        /// Checks pending edits first and file values second, so an unsaved change is visible at
        /// once. For a name in neither list, settings[name] is null, ToString throws and the result
        /// is ''. A null name is caught the same way. Every lookup also appends a line through
        /// logmessage.
        /// </summary>
        public String getSetting(String name)
        {
            try
            {
                if (this.settingsNew.ContainsKey(name))
                {
                    this.logmessage("getcontdir new" + name);
                    return (this.settingsNew[name].ToString());
                }
                else
                {
                    this.logmessage("getcontdir " + name + " " + (this.settings[name].ToString().Length > 0 ? "set" : ""));
                    return (this.settings[name].ToString());
                }
            }
            catch { return (""); }

        }

        /// <summary>
        /// Always records into settingsNew, never into settings. The dirty flag is raised for a new
        /// key or a changed pending value. The value is not compared with the file value, so
        /// writing back the value already in the file still counts as a change.
        /// </summary>
        public void setSetting(String name, String value)
        {
            this.logmessage("setSetting" + name);
            if (this.settingsNew.ContainsKey(name))
            {

                if (value != this.settingsNew[name].ToString())
                {
                    this.settingsNew[name] = value;
                    this.settingsDirtyFlag = true;
                }
            }
            else
            {
                this.settingsNew.Add(name, value);
                this.settingsDirtyFlag = true;
            }
        }


        /// <summary>
        /// Parses the setting as an Int32. An empty or non-numeric value gives 0, so an unset
        /// setting reads the same as 0. getSettingInt1 is the variant that returns INT_NULL
        /// instead.
        /// </summary>
        public int getSettingInt(String name)
        {
            try
            {
                String setting = this.getSetting(name);
                return Convert.ToInt32(setting);
            }
            catch { }

            return (0);
        }

        /// <summary>
        /// Same parse as getSettingInt, but failing input returns INT_NULL (-99). For example, an
        /// empty 'httpport' makes getHTTPPort return -99.
        /// </summary>
        public int getSettingInt1(String name)
        {
            try
            {
                String setting = this.getSetting(name);
                return Convert.ToInt32(setting);
            }
            catch { }

            return (this.INT_NULL);
        }

        /// <summary>
        /// INT_NULL is stored as an empty value and any other number as its decimal text, so the
        /// value round-trips through getSettingInt1.
        /// </summary>
        public void setSettingInt(String name, int value)
        {
            if (value == this.INT_NULL) { this.setSetting(name, ""); }
            else { this.setSetting(name, value.ToString()); }
        }

        /// <summary>
        /// Any non-zero integer reads as true. Empty or non-numeric values read as false, through
        /// getSettingInt's 0.
        /// </summary>
        public Boolean getSettingBool(String name)
        {
            if (this.getSettingInt(name) != 0) { return (true); }
            else { return (false); }
        }

        public void setSettingBool(String name, Boolean value)
        {
            if (value) { this.setSettingInt(name, 1); }
            else { this.setSettingInt(name, 0); }
        }


        /// <summary>
        /// Splits the trimmed header text on spaces and returns the second word. The default
        /// 'version --' yields '--', and a one-word header also yields '--'.
        /// </summary>
        public String getServerVersion()
        {
            String[] lns_tmp = this.serverversion.Trim().Split(' ');
            if (lns_tmp.Length < 2) { return ("--"); }

            return (lns_tmp[1]);
        }


        //-------------------
        //  Autotree

        public String getAutotreeKeyword()
        {
            return ("autotree");
        }

        /// <summary>
        /// Maps 1, 2 and 3 to the named trees; every other number, including 0, maps to 'custom'.
        /// </summary>
        public String getAutotreeValueKeyword(int value)
        {
            if (value == 1) { return ("simpledefault"); }
            if (value == 3) { return ("advanceddefault"); }
            if (value == 2) { return ("ipodlike"); }
            return ("custom");
        }

        /// <summary>
        /// Inverse of getAutotreeValueKeyword for the three named trees. 'custom' and any unknown
        /// text store 0.
        /// </summary>
        public void setAutotree(String treevalue)
        {
            if (treevalue == "simpledefault") { this.setAutotree(1); return; }
            if (treevalue == "advanceddefault") { this.setAutotree(3); return; }
            if (treevalue == "ipodlike") { this.setAutotree(2); return; }
            this.setAutotree(0);
        }

        public void setAutotree(int treevalue)
        {
            this.setSetting(this.getAutotreeKeyword(), treevalue.ToString());
        }

        /// <summary>
        /// Empty or non-numeric values give 0, which getAutotreeValueKeyword reports as 'custom'.
        /// </summary>
        public int getAutotree()
        {
            try
            { return (Convert.ToInt32(this.getSetting(this.getAutotreeKeyword()))); }
            catch { }
            return (0);
        }

        //-------------
        //  defaultview

        public String getDefaultviewKeyword()
        {
            return ("defaultview");
        }

        public String getDefaultview()
        {
            try
            {
                return (this.getSetting(this.getDefaultviewKeyword()));

            }
            catch
            {
                return ("simpledefault");
            }

        }

        public void setDefaultview(String treevalue)
        {
            this.setSetting(this.getDefaultviewKeyword(), treevalue);
        }

        /// <summary>
        /// Unlike the autotree mapping, unknown numbers fall back to 'advanceddefault' (3), and 4
        /// means 'byfolder'. getDefaultviewValueIndex is the inverse, with the same fallback to 3.
        /// </summary>
        public String getDefaultviewValueKeyword(int value)
        {
            if (value == 1) { return ("simpledefault"); }
            if (value == 2) { return ("ipodlike"); }
            if (value == 3) { return ("advanceddefault"); }
            if (value == 4) { return ("byfolder"); }
            return ("advanceddefault");
        }

        public int getDefaultviewValueIndex(String value)
        {
            if (value == "simpledefault") { return (1); }
            if (value == "ipodlike") { return (2); }
            if (value == "advanceddefault") { return (3); }
            if (value == "byfolder") { return (4); }
            return (3);
        }

        //-------------
        //  adobepath

        public String getAdobeDatabaseFileKeyword()
        {
            return ("adobepath");
        }

        public String getAdobeDatabaseFile()
        {
            return (this.getSetting(this.getAdobeDatabaseFileKeyword()));
        }

        public void setAdobeDatabaseFile(String file)
        {
            this.setSetting(this.getAdobeDatabaseFileKeyword(), file);
        }

        //-------------
        //  Software-KEY

        public String getLicenseKeyKeyword()
        {
            return ("cdkey");
        }

        public String getLicenseKey()
        {
            return (this.getSetting(this.getLicenseKeyKeyword()));
        }

        public void setLicenseKey(String key)
        {
            this.setSetting(this.getLicenseKeyKeyword(), key);
        }

        //-------------
        //  Connected Client Management


        private String getClientSetting(int clientIndex, int fieldIndex)
        {
            String clientList;
            String[] flg;
            String t;

            try
            {
                // Reads from the working copy while edits are pending, otherwise from the fetched
                // list, so callers always see edited values. Fields are newline-separated, so
                // fieldIndex 1 is the MAC. An out-of-range client or field index gives ''.
                if (this.connectedClientsNew.Count == 0) { clientList = this.connectedClients[clientIndex].ToString(); }
                else { clientList = this.connectedClientsNew[clientIndex].ToString(); }

                flg = clientList.Split('\n');
                t = flg[fieldIndex];
            }
            catch { return (""); }

            return (t);
        }

        /// <summary>
        /// Reports false only for entries marked '3' (removed) in the working copy. With no pending
        /// edits, every index counts as present. An index past the state list hits the catch and
        /// also gives false.
        /// </summary>
        private Boolean getClientState(int clientIndex)
        {
            try
            {
                if (this.connectedClientsNew.Count == 0) { return (true); }
                String state = this.connectedClientsState[clientIndex].ToString();
                if (state.Equals("3")) { return false; }
                return (true);
            }
            catch { }

            return (false);
        }

        /// <summary>
        /// Copies connectedClients into the working copy, each entry with state '0'. Later calls do
        /// nothing while the copy exists, so indexes stay aligned with connectedClients until
        /// rereadConnectedClients clears the copy.
        /// </summary>
        private void copyConnectedClients()
        {
            try
            {
                if (this.connectedClientsNew.Count == 0)
                {
                    foreach (String client in this.connectedClients)
                    {
                        this.connectedClientsNew.Add(client);
                        this.connectedClientsState.Add("0");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets a flag field to '1' or '0' in the working copy and rejoins the fields with '\n'.
        /// Only an unchanged entry ('0') is promoted to edited ('1'). Added ('2') and removed ('3')
        /// entries keep their state, so saveConnectedClients still sends an add or a delete for
        /// them.
        /// </summary>
        private void setClientSettingBool(int clientIndex, int fieldIndex, Boolean enabled)
        {
            try
            {
                this.copyConnectedClients();

                String clientList = this.connectedClientsNew[clientIndex].ToString();
                String[] flg = clientList.Split('\n');

                if (enabled) { flg[fieldIndex] = "1"; }
                else { flg[fieldIndex] = "0"; }

                clientList = "";
                foreach (String v in flg)
                {
                    if (clientList.Length > 0) { clientList += '\n'; }
                    clientList += v;
                }

                this.connectedClientsNew[clientIndex] = clientList;
                if (this.connectedClientsState[clientIndex].Equals("0")) { this.connectedClientsState[clientIndex] = "1"; }
            }
            catch { }
        }

        /// <summary>
        /// Stores the text into one field of the working copy. The text must not contain '\n',
        /// because the record is rejoined with that separator and later split on it.
        /// </summary>
        private void setClientSettingString(int clientIndex, int fieldIndex, String text)
        {
            try
            {
                this.copyConnectedClients();

                String clientList = this.connectedClientsNew[clientIndex].ToString();
                String[] flg = clientList.Split('\n');

                flg[fieldIndex] = text;

                clientList = "";
                foreach (String v in flg)
                {
                    if (clientList.Length > 0) { clientList += '\n'; }
                    clientList += v;
                }

                this.connectedClientsNew[clientIndex] = clientList;
                if (this.connectedClientsState[clientIndex].Equals("0")) { this.connectedClientsState[clientIndex] = "1"; }
            }
            catch { }
        }

        /// <summary>
        /// Appends a new record in state '2' to the working copy. The layout is id, MAC, two empty
        /// fields, the enabled flag and six empty fields: eleven fields in all, matching the
        /// indexes 0, 1 and 4 used elsewhere.
        /// </summary>
        private void addClientSetting(int clientID, String mac, Boolean enabled)
        {
            try
            {
                this.copyConnectedClients();

                String newi;
                String en;

                if (enabled) { en = "1"; } else { en = "0"; }

                newi = clientID.ToString() + '\n' + mac + "\n\n\n" + en + '\n' + "\n\n\n\n\n";

                this.connectedClientsNew.Add(newi);
                this.connectedClientsState.Add("2");
            }
            catch { }
        }

        /// <summary>
        /// Marks the entry '3' rather than removing it, so every later index still points at the
        /// same client. saveConnectedClients sends the delete.
        /// </summary>
        private void removeClientSetting(int clientIndex)
        {
            try
            {
                this.copyConnectedClients();
                this.connectedClientsState[clientIndex] = "3";
            }
            catch { }
        }

        /// <summary>
        /// Turns pending client edits into RPC calls in list order. State '2' sends client_add with
        /// id, MAC, enabled flag and view. State '1' first sends client_delete for the old MAC if
        /// the MAC field changed, then client_add. State '3' sends client_delete; state '0' sends
        /// nothing. The working copy is left in place; applyChanges clears it afterwards through
        /// rereadConnectedClients.
        /// </summary>
        private void saveConnectedClients()
        {
            try
            {
                if (this.connectedClientsNew.Count == 0) { return; }

                String clientList;
                String[] flg;

                // The current default view is sent with every client_add in this pass.
                String view = this.getDefaultview();


                for (int i = 0; i < this.connectedClientsNew.Count; i++)
                {
                    clientList = this.connectedClientsNew[i].ToString();
                    flg = clientList.Split('\n');

                    if (this.connectedClientsState[i].ToString().Equals("2"))
                    {
                        this.RPCServer("client_add?mac=" + flg[1] + "?id=" + flg[0] + "?enabled=" + flg[4] + "?view=" + view);
                    }
                    if (this.connectedClientsState[i].ToString().Equals("1"))
                    {
                        // An edited entry always has an index inside connectedClients, because the
                        // working copy starts as a copy of that list and new clients are only
                        // appended. The old MAC can therefore be read at the same index.
                        String mac = this.connectedClients[i].ToString().Split('\n')[1];
                        if (!mac.Equals(flg[1])) { this.RPCServer("client_delete?mac=" + mac); }		// The MAC was changed
                        this.RPCServer("client_add?mac=" + flg[1] + "?id=" + flg[0] + "?enabled=" + flg[4] + "?view=" + view);
                    }
                    if (this.connectedClientsState[i].ToString().Equals("3"))
                    {
                        this.RPCServer("client_delete?mac=" + flg[1]);
                    }
                }

            }
            catch { }
        }

        /// <summary>
        /// While edits are pending this counts the working copy, including entries marked for
        /// removal; getConnectedClientStateOK tells those apart.
        /// </summary>
        public int getConnectedClientCount()
        {
            if (this.connectedClientsNew.Count == 0) { return (this.connectedClients.Count); }
            return (this.connectedClientsNew.Count);
        }

        public Boolean getConnectedClientStateOK(int index)
        {
            try
            {
                return (this.getClientState(index));
            }
            catch { }

            return (false);
        }


        public String getConnectedClientMAC(int index)
        {
            try
            {
                return (this.getClientSetting(index, 1));
            }
            catch { }

            return ("");
        }

        /// <summary>
        /// Returns -1 when the id field is empty or not a number.
        /// </summary>
        public int getConnectedClientID(int index)
        {
            try
            {
                return (Convert.ToInt32(this.getClientSetting(index, 0)));
            }
            catch { }

            return (-1);
        }

        /// <summary>
        /// True only for the exact value 1; empty or other values give false.
        /// </summary>
        public Boolean getConnectedClientEnabled(int index)
        {
            try
            {
                int i = Convert.ToInt32(this.getClientSetting(index, 4));
                return (i == 1);
            }
            catch { }

            return (false);
        }


        public int getClientTableCount()
        {
            return (this.clientDB.Count);
        }

        /// <summary>
        /// Pads the id to three digits to match the keys built by readClientDB, so 7 becomes '007'.
        /// An unknown id gives ''.
        /// </summary>
        public String getClientTableName(int id)
        {
            try
            {
                String strID = id.ToString();
                while (strID.Length < 3) { strID = "0" + strID; }			// Format multi-digit numbers

                return (this.clientDB[strID].ToString());
            }
            catch { }

            return ("");
        }

        public void setConnectedClientEnabled(int index, Boolean enabled)
        {
            try
            {
                this.setClientSettingBool(index, 4, enabled);
            }
            catch { }
        }

        public void setConnectedClientMAC(int index, String mac)
        {
            try
            {
                this.setClientSettingString(index, 1, mac);
            }
            catch { }
        }

        public void setConnectedClientID(int index, int id)
        {
            try
            {
                this.setClientSettingString(index, 0, id.ToString());
            }
            catch { }
        }


        /// <summary>
        /// Returns true whenever removeClientSetting returns, and that method catches its own
        /// exceptions.
        /// </summary>
        public Boolean removeConnectedClient(int index)
        {
            try
            {
                this.removeClientSetting(index);
            }
            catch { return (false); }

            return (true);
        }

        public void addConnectedClient(int id, String mac, Boolean enabled)
        {
            try
            {
                this.addClientSetting(id, mac, enabled);
            }
            catch { }
        }

        /// <summary>
        /// The 'clientautoenable' setting decides whether the new client starts enabled.
        /// </summary>
        public void addConnectedClient(int id, String mac)
        {
            this.addConnectedClient(id, mac, this.getClientAutoenable());
        }

        /// <summary>
        /// Acts only while the service runs. Pending client edits are dropped and a fresh list is
        /// fetched, so that every client known to the server gets a client_delete by MAC. The final
        /// readConnectedClients fetches again only if the clients data file's write time changed
        /// since that fetch.
        /// </summary>
        public void resetConnectedClientTable()
        {
            try
            {
                if (this.getServerRunning())
                {
                    // Since we remove entries here, we need to get the complete picture.
                    this.rereadConnectedClients();
                    foreach (String client in this.connectedClients)
                    {
                        String[] flg = client.Split('\n');
                        this.RPCServer("client_delete?mac=" + flg[1]);
                    }
                    this.readConnectedClients();
                }
            }
            catch { }
        }

        //----------------------

        public String getClientAutoenableKeyword()
        {
            return ("clientautoenable");
        }

        public void setClientAutoenable(Boolean autoenable)
        {
            this.setSettingBool(this.getClientAutoenableKeyword(), autoenable);
        }

        public Boolean getClientAutoenable()
        {
            return (this.getSettingBool(this.getClientAutoenableKeyword()));
        }

        //-------------
        //  Compilation Folder / Picture upload dir

        public String getCompilationsDirKeyword()
        {
            return ("compilationsdir");
        }


        public void setCompilationsDir(String compilationsdir)
        {
            this.setSetting(this.getCompilationsDirKeyword(), compilationsdir);
        }

        public String getCompilationsDir()
        {
            return (this.getSetting(this.getCompilationsDirKeyword()));
        }

        //-------------
        //  Content Directories

        public String getContentDirKeyword()
        {
            return ("contentdir");
        }


        /// <summary>
        /// The 'contentdir' setting is a comma-separated list. Each entry is '+' or '-' for
        /// enabled, a one-letter type, '|', then the path, e.g. '+A|c:\music,-A|d:\media'. Paths
        /// must therefore not contain commas. An empty setting counts as 0 entries; otherwise the
        /// count is the number of commas plus one.
        /// </summary>
        public int getContentDirCount()
        {
            String contentdirs;
            String[] clst;
            int ln;
            try
            {
                this.logmessage("getContentDirCount");
                contentdirs = this.getSetting(this.getContentDirKeyword());
                if (contentdirs.Length == 0) { return (0); }
                clst = contentdirs.Split(',');
                ln = clst.Length;
                return (ln);
            }
            catch { }
            return (0);
        }

        /// <summary>
        /// Returns the path after the three-character prefix. An index out of range, or an entry
        /// shorter than three characters, gives ''.
        /// </summary>
        public String getContentDirPath(int index)
        {
            String contentdirs;
            String[] clst;
            String p;
            try
            {
                this.logmessage("getContentDirPath");
                contentdirs = this.getSetting(this.getContentDirKeyword());
                clst = contentdirs.Split(',');
                p = clst[index].Substring(3);
                return (p);
            }
            catch { }
            return ("");
        }

        /// <summary>
        /// True only when the entry starts with '+'.
        /// </summary>
        public Boolean getContentDirEnabled(int index)
        {
            String contentdirs;
            String[] clst;
            Boolean e;

            try
            {
                this.logmessage("getContentDirEnabled");
                contentdirs = this.getSetting(this.getContentDirKeyword());
                clst = contentdirs.Split(',');
                e = ((clst[index].Substring(0, 1)) == "+");
                return (e);
            }
            catch { }
            return (false);
        }

        /// <summary>
        /// Returns the second character of the entry. Failures give 'A', the same type
        /// setContentDirPath uses for new entries.
        /// </summary>
        public String getContentDirtype(int index)
        {
            String contentdirs;
            String[] clst;
            String t;
            try
            {
                this.logmessage("getContentDirtype");
                contentdirs = this.getSetting(this.getContentDirKeyword());
                clst = contentdirs.Split(',');
                t = clst[index].Substring(1, 1);
                return (t);
            }
            catch { }
            return ("A");
        }

        /// <summary>
        /// If the index is past the end or the list is empty, appends a new enabled entry
        /// '+A|path', whatever the index. For example, index 5 on a two-entry list adds a third
        /// entry. Otherwise the entry keeps its three-character prefix and only the path is
        /// replaced.
        /// </summary>
        public void setContentDirPath(int index, String path)
        {
            try
            {
                this.logmessage("setContentDirPath");
                String contentDir = this.getSetting(this.getContentDirKeyword());
                String[] clst = contentDir.Split(',');

                if ((clst.Length <= index) || (contentDir.Length == 0))
                {
                    if (contentDir.Length > 0) { contentDir += ","; }
                    contentDir = contentDir + "+A|" + path;
                    this.logmessage(contentDir);
                    this.setSetting(this.getContentDirKeyword(), contentDir);
                    return;
                }
                else
                {
                    clst[index] = clst[index].Substring(0, 3) + path;
                    contentDir = "";
                    for (int i = 0; i < clst.Length; i++)
                    {
                        if (contentDir.Length > 0) { contentDir += ","; }
                        contentDir += clst[i];
                    }
                    this.logmessage(contentDir);


                }
                this.setSetting(this.getContentDirKeyword(), contentDir);
            }
            catch { }
        }
        public void setContentDir(String contentDir)
        {
            this.logmessage("setContentDir");
            this.logmessage(contentDir);

            this.setSetting(this.getContentDirKeyword(), contentDir);
        }
        public String getContentDir()
        {
            this.logmessage("getContentDir");


            return (this.getSetting(this.getContentDirKeyword()));
        }


        /// <summary>
        /// Replaces only the first character of the entry with '+' or '-'. An index out of range,
        /// or an empty list, throws inside the try, and nothing is saved.
        /// </summary>
        public void setContentDirEnabled(int index, Boolean enabled)
        {
            try
            {
                this.logmessage("setContentDirEnabled");

                String contentDir = this.getSetting(this.getContentDirKeyword());
                String[] clst = contentDir.Split(',');

                String e = "+";
                if (!enabled) { e = "-"; }

                clst[index] = e + clst[index].Substring(1);
                contentDir = "";
                for (int i = 0; i < clst.Length; i++)
                {
                    if (contentDir.Length > 0) { contentDir += ","; }
                    contentDir += clst[i];
                }
                this.setSetting(this.getContentDirKeyword(), contentDir);
            }
            catch { }
        }

        /// <summary>
        /// The type is inserted as given, so it must be exactly one character to keep the '|' at
        /// index 2 that getContentDirPath relies on.
        /// </summary>
        public void setContentDirtype(int index, String type)
        {
            try
            {
                this.logmessage("setContentDirtype");
                String contentDir = this.getSetting(this.getContentDirKeyword());
                String[] clst = contentDir.Split(',');
                clst[index] = clst[index].Substring(0, 1) + type + clst[index].Substring(2);
                contentDir = "";
                for (int i = 0; i < clst.Length; i++)
                {
                    if (contentDir.Length > 0) { contentDir += ","; }
                    contentDir += clst[i];
                }
                this.setSetting(this.getContentDirKeyword(), contentDir);
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the list without the entry at index. An index out of range leaves the list as
        /// it was but still records it as a pending edit.
        /// </summary>
        public void removeContentDir(int index)
        {
            try
            {
                String contentDir = this.getSetting(this.getContentDirKeyword());
                String[] clst = contentDir.Split(',');

                contentDir = "";

                for (int i = 0; i < clst.Length; i++)
                {
                    if (i != index)
                    {
                        if (contentDir.Length > 0) { contentDir += ","; }
                        contentDir += clst[i];
                    }
                }

                this.setSetting(this.getContentDirKeyword(), contentDir);
            }
            catch { }
        }

        public void removeAllContentDirs()
        {
            this.setSetting(this.getContentDirKeyword(), "");
        }

        /// <summary>
        /// Writes '+' or '-', the type and '|' before the path, and adds a comma only when the list
        /// is not empty.
        /// </summary>
        public void addContentDir(String path, String type, Boolean enabled)
        {
            try
            {
                this.logmessage("addContentDir");
                String e = "+";
                if (!enabled) { e = "-"; }

                String contentDir = this.getSetting(this.getContentDirKeyword());

                if (contentDir.Length > 0) { contentDir += ","; }
                contentDir = contentDir + e + type + "|" + path;

                this.setSetting(this.getContentDirKeyword(), contentDir);
            }
            catch { }
        }

        public void addContentDir(String path, String type)
        {
            this.addContentDir(path, type, true);
        }

        // ----------

        public String getDYNDNSKeyword()
        {
            return ("dyndns");
        }

        public String getDYNDNS()
        {
            return (this.getSetting(this.getDYNDNSKeyword()));
        }

        public void setDYNDNS(String dyndns)
        {
            this.setSetting(this.getDYNDNSKeyword(), dyndns);
        }

        //-------------------
        //  httpremoteport

        public String getHTTPRemotePortKeyword()
        {
            return ("httpremoteport");
        }


        /// <summary>
        /// Passing INT_NULL clears the value, and getHTTPRemotePort then reads it as 0.
        /// </summary>
        public void setHTTPRemotePort(int port)
        {
            this.setSettingInt(this.getHTTPRemotePortKeyword(), port);
        }

        public int getHTTPRemotePort()
        {
            return (this.getSettingInt(this.getHTTPRemotePortKeyword()));
        }

        //-------------------
        //  accessuser
        //  accesspassword

        public String getUsernameKeyword()
        {
            return ("accessuser");
        }

        public void setUsername(String user)
        {
            this.setSetting(this.getUsernameKeyword(), user);
        }

        public String getUsername()
        {
            return (this.getSetting(this.getUsernameKeyword()));
        }

        public String getPasswordKeyword()
        {
            return ("accesspwd");
        }

        /// <summary>
        /// Stores the encoded form from encryptPassword. An empty password is stored as '', which
        /// getPassword returns as ''.
        /// </summary>
        public void setPassword(String password)
        {
            String pw = this.encryptPassword(password);
            this.setSetting(this.getPasswordKeyword(), pw);
        }

        public String getPassword()
        {
            String pwhex = this.getSetting(this.getPasswordKeyword());
            String password = this.decryptPassword(pwhex);
            return (password);
        }

        /// <summary>
        /// Clears both credentials; setPassword('') stores '', so getPassword returns ''
        /// afterwards.
        /// </summary>
        public void resetPassword()
        {
            this.setPassword("");
            this.setUsername("");
        }


        /// <summary>
        /// Encodes each character as two hex digits of (code + rb) mod 256, with rb random in
        /// 1..14. It then rotates the hex string left by rb mod its length and prepends one hex
        /// digit for rb, then '::'. Example: 'AB' with rb 3 gives '4445', rotated to '5444' and
        /// stored as '::35444'. rb fits in a single hex digit, which decryptPassword relies on when
        /// it reads position 2. Codes are taken mod 256, so only characters below 256 decode back
        /// unchanged.
        /// </summary>
        private String encryptPassword(String pwd)
        {
            if (pwd.Length == 0) { return (""); }

            String pwhex = "";
            String cry = "";

            System.Random rnd = new System.Random();
            int rb = rnd.Next(1, 15);

            try
            {
                for (int i = 0; i < pwd.Length; i++)
                {
                    // The hex text is parsed straight back, so v is the character code itself.
                    String hex = System.Convert.ToInt32(pwd[i]).ToString("X");
                    int v = int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                    int c = (v + rb) % 256;
                    String hh = c.ToString("X");
                    while (hh.Length < 2) { hh = "0" + hh; }
                    pwhex += hh;
                }
                //rotate
                int r = rb % pwhex.Length;
                // Left rotation: output position i takes input position (i + r) mod length.
                for (int i = 0; i < pwhex.Length; i++)
                {
                    int j = (i + r) % pwhex.Length;
                    cry += pwhex[j];
                }
                //add random prefix and ::
                cry = rb.ToString("X") + cry;
                cry = "::" + cry;
            }
            catch
            {
                cry = "";
            }
            return (cry);
        }

        /// <summary>
        /// Reverses encryptPassword. It skips '::', reads rb from the third character, rotates the
        /// rest right by rb mod its length, then subtracts rb from each hex pair mod 256. For
        /// '::35444': rb is 3, '5444' rotates back to '4445', and 0x44 and 0x45 minus 3 give 'A'
        /// and 'B'. Input of three characters or fewer, or a non-hex third character, throws before
        /// the try and reaches the caller.
        /// </summary>
        private String decryptPassword(String pwdhexIn)
        {
            if (pwdhexIn.Length == 0) { return (""); }

            String pwhex = "";
            String cry = pwdhexIn.Substring(3);         // remove first three chars (:: and rb)
            String pwd = "";

            String rbi = pwdhexIn[2].ToString();
            int rb = int.Parse(rbi, System.Globalization.NumberStyles.HexNumber);
            int r = rb % cry.Length;
            try
            {
                for (int i = 0; i < cry.Length; i++)
                {
                    // Right rotation that undoes the encoder; adding cry.Length keeps the index
                    // non-negative.
                    int j = (i - r + cry.Length) % cry.Length;
                    pwhex += cry[j];
                }

                cry = "";
                for (int i = 0; i < pwhex.Length; i += 2)
                {
                    String se = pwhex[i] + pwhex[i + 1].ToString();
                    int sv = int.Parse(se, System.Globalization.NumberStyles.HexNumber);
                    int v = (sv - rb + 256) % 256;
                    String vh = v.ToString("X");
                    while (vh.Length < 2) { vh = "0" + vh; }
                    cry = cry + vh + " ";
                }

                String[] lst = cry.Split(' ');
                // The trailing space leaves an empty last element, hence the loop bound of Length
                // - 1.
                for (int i = 0; i < lst.Length - 1; i++) { pwd += (char)Convert.ToUInt16(lst[i], 16); }

            }
            catch
            {
                pwd = "";
            }
            return (pwd);
        }

        public String getFriendlyNameKeyword()
        {
            return ("friendlyname");
        }

        public void setFriendlyName(String friendlyname)
        {
            this.setSetting(this.getFriendlyNameKeyword(), friendlyname);
        }


        public String getFriendlyName()
        {
            return (this.getSetting(this.getFriendlyNameKeyword()));
        }

        //-------------------
        //  httpport

        public String getHTTPPortKeyword()
        {
            return ("httpport");
        }

        public void setHTTPPort(int port)
        {
            this.setSettingInt(this.getHTTPPortKeyword(), port);
        }


        /// <summary>
        /// Uses getSettingInt1, so an unset port reads as INT_NULL (-99) rather than 0, unlike
        /// getHTTPRemotePort.
        /// </summary>
        public int getHTTPPort()
        {
            return (this.getSettingInt1(this.getHTTPPortKeyword()));
        }

        //-------------------
        //  IgnoreDirs

        public String getIgnoreDirKeyword()
        {
            return ("ignoredir");
        }

        public void setIgnoreDir(String ignoredir)
        {
            this.setSetting(this.getIgnoreDirKeyword(), ignoredir);
        }

        public String getIgnoreDir()
        {
            return (this.getSetting(this.getIgnoreDirKeyword()));
        }

        //-------------------
        //  ip

        public String getServerIPKeyword()
        {
            return ("ip");
        }

        public void setServerIP(String ip)
        {
            this.setSetting(this.getServerIPKeyword(), ip);
        }

        public String getServerIP()
        {
            return (this.getSetting(this.getServerIPKeyword()));
        }

        //------------
        //  ituneslib

        public String getITunesLibraryFilePathKeyword()
        {
            return ("ituneslib");
        }

        public String getITunesLibraryFilePath()
        {
            return (this.getSetting(this.getITunesLibraryFilePathKeyword()));
        }

        public void setITunesLibraryFilePath(String libraryFilePath)
        {
            this.setSetting(this.getITunesLibraryFilePathKeyword(), libraryFilePath);
        }

        //-----------------------

        public String getLanguageKeyword()
        {
            return ("language");
        }


        public void setLanguage(String language)
        {
            this.setSetting(this.getLanguageKeyword(), language);
        }

        /// <summary>
        /// Indexes 0..9 must stay in the same order as getLanguageChoicesID and
        /// getLanguageChoicesDescription; any other index falls back to 'en'.
        /// </summary>
        public void setLanguage(int index)
        {
            switch (index)
            {
                case 0: this.setLanguage("en"); break;
                case 1: this.setLanguage("chs"); break;
                case 2: this.setLanguage("cht"); break;
                case 3: this.setLanguage("de"); break;
                case 4: this.setLanguage("es"); break;
                case 5: this.setLanguage("fr"); break;
                case 6: this.setLanguage("it"); break;
                case 7: this.setLanguage("jp"); break;
                case 8: this.setLanguage("ko"); break;
                case 9: this.setLanguage("nl"); break;
                default: this.setLanguage("en"); break;
            }
        }

        public String getLanguage()
        {
            return (this.getSetting(this.getLanguageKeyword()));
        }

        /// <summary>
        /// Must equal the number of cases in the language choice switches.
        /// </summary>
        public int getLanguageChoicesCount()
        {
            return (10);
        }

        public String getLanguageChoicesID(int index)
        {
            switch (index)
            {
                case 0: return ("en");
                case 1: return ("chs");
                case 2: return ("cht");
                case 3: return ("de");
                case 4: return ("es");
                case 5: return ("fr");
                case 6: return ("it");
                case 7: return ("jp");
                case 8: return ("ko");
                case 9: return ("nl");
                default: return ("en");
            }
        }
        public String getLanguageChoicesDescription(int index)
        {
            switch (index)
            {
                case 0: return ("English");
                case 1: return ("Simplified Chinese");
                case 2: return ("Traditional Chinese");
                case 3: return ("Deutsch");
                case 4: return ("Spanish");
                case 5: return ("Francais");
                case 6: return ("Italiano");
                case 7: return ("Japanese");
                case 8: return ("Korean");
                case 9: return ("Nederlands");
                default: return ("English");
            }
        }


        //-------------------
        //  NIC 

        private String[] fetchNics()
        {
            // Asks the running server for its network interfaces on every call, so getNicCount and
            // getNic each make their own request. '<br>' separators become commas and one trailing
            // comma is dropped, so 'a<br>b<br>' gives ['a','b']. Returns an empty array when the
            // service is stopped or the reply is empty.
            if (!this.getServerRunning()) { return (new String[0]); }

            String nics = this.RPCServer("info_nics");
            // Parse HTML reply
            nics = nics.Replace("<br>", ",");
            if (nics.EndsWith(",")) { nics = nics.Substring(0, nics.Length - 1); }
            if (nics == "") { return (new String[0]); }

            String[] ns = nics.Split(',');
            return (ns);
        }

        public int getNicCount()
        {
            return (this.fetchNics().Length);
        }

        public String getNic(int index)
        {
            String[] ns = this.fetchNics();

            if ((index >= 0) && (index < ns.Length)) { return (ns[index]); }
            return ("");
        }

        //---

        public String getRestartOnNICChangesKeyword()
        {
            return ("nicrestart");
        }

        public Boolean getRestartOnNICChanges()
        {
            return (this.getSettingBool(this.getRestartOnNICChangesKeyword()));
        }

        public void setRestartOnNICChanges(Boolean enabled)
        {
            this.setSettingBool(this.getRestartOnNICChangesKeyword(), enabled);
        }

        //----

        public String getPictureScalingEnabledKeyword()
        {
            return ("norescale");
        }

        /// <summary>
        /// Stored inverted under 'norescale': enabling scaling writes 0, and disabling it writes 1.
        /// </summary>
        public Boolean getPictureScalingEnabled()
        {
            return (!(this.getSettingBool(this.getPictureScalingEnabledKeyword())));
        }

        public void setPictureScalingEnabled(Boolean enabled)
        {
            this.setSettingBool(this.getPictureScalingEnabledKeyword(), !enabled);
        }


        //----


        public String getInternetRadioKeyword()
        {
            return ("radio");
        }

        /// <summary>
        /// The 'radio' setting is a two-bit value: 1 for the first source, 2 for the second, 3 for
        /// both. Only the exact values 1 and 3 count here, so 0 or any value outside 0..3 reads as
        /// off.
        /// </summary>
        public Boolean getInternetRadioShoutcastEnabled()
        {
            int n = this.getSettingInt(this.getInternetRadioKeyword());
            if ((n == 1) || (n == 3)) { return (true); }
            else { return (false); }
        }

        public Boolean getInternetRadiovTunerEnabled()
        {
            int n = this.getSettingInt(this.getInternetRadioKeyword());
            if ((n == 2) || (n == 3)) { return (true); }
            else { return (false); }
        }

        /// <summary>
        /// Builds 0..3 from the two flags; both true gives 3.
        /// </summary>
        public void setInternetRadioEnabled(Boolean shoutcast, Boolean vtuner)
        {
            int n = 0;

            if (shoutcast) { n++; }
            if (vtuner) { n += 2; }

            this.setSettingInt(this.getInternetRadioKeyword(), n);
        }

        //-----

        public String getShoutcastRereadTimeKeyword()
        {
            return ("radioreread");
        }

        public void setShoutcastRereadTime(int time)
        {
            this.setSettingInt(this.getShoutcastRereadTimeKeyword(), time);
        }

        public int getShoutcastRereadTime()
        {
            return (this.getSettingInt(this.getShoutcastRereadTimeKeyword()));
        }

        //----

        public String getShoutcastGenreKeyword()
        {
            return ("radiogenre");
        }


        public int getShoutcastGenreCount()
        {
            return (this.shoutcastGenres.Count);
        }

        public String getShoutcastGenreName(int index)
        {
            try
            {
                return (this.shoutcastGenres[index].ToString());
            }
            catch { }

            return ("");
        }

        /// <summary>
        /// True when the genre's name appears as an exact element of the comma-separated
        /// 'radiogenre' setting. An out-of-range index yields the name ''.
        /// </summary>
        public Boolean getShoucastGenreEnabled(int index)
        {
            String sg;
            String n = this.getShoutcastGenreName(index);

            sg = this.getSetting(this.getShoutcastGenreKeyword());
            if (Array.IndexOf(sg.Split(','), n) >= 0) { return (true); }
            return (false);
        }

        /// <summary>
        /// Adds the genre name to the 'radiogenre' list or removes it, and does nothing when the
        /// genre is already in the requested state, so this method never creates duplicates.
        /// Removal drops every element equal to the name and rejoins the rest with commas.
        /// </summary>
        public void setShoutcastGenreEnabled(int index, Boolean enabled)
        {
            try
            {
                if (enabled)
                {
                    if (this.getShoucastGenreEnabled(index)) { return; }			// already in list

                    String sg = this.getSetting(this.getShoutcastGenreKeyword());
                    if (sg.Length > 0) { sg += ","; }
                    sg += this.getShoutcastGenreName(index);

                    this.setSetting(this.getShoutcastGenreKeyword(), sg);
                }
                else
                {
                    if (!this.getShoucastGenreEnabled(index)) { return; }			// already not in list

                    String sg = this.getSetting(this.getShoutcastGenreKeyword());
                    String[] ss = sg.Split(',');

                    sg = "";
                    String n = this.getShoutcastGenreName(index);
                    for (int i = 0; i < ss.Length; i++)
                    {
                        if (ss[i] != n)
                        {
                            if (sg.Length > 0) { sg += ","; }
                            sg = sg + ss[i];
                        }
                    }
                    this.setSetting(this.getShoutcastGenreKeyword(), sg);
                }
            }
            catch { }
        }


        //-----


        public String getRandomizePlaylistsKeyword()
        {
            return ("randomizeplaylists");
        }

        public void setRandomizePlaylists(Boolean random)
        {
            this.setSettingBool(this.getRandomizePlaylistsKeyword(), random);
        }

        public Boolean getRandomizePlaylists()
        {
            return (this.getSettingBool(this.getRandomizePlaylistsKeyword()));
        }

        //-------------------
        //  scantime

        public String getScantimeKeyword()
        {
            return ("scantime");
        }

        public int getScantime()
        {
            return (this.getSettingInt(this.getScantimeKeyword()));
        }

        public void setScantime(int scantime)
        {
            this.setSettingInt(this.getScantimeKeyword(), scantime);
        }

        /// <summary>
        /// A scantime of -1 means automatic scanning. setScantimeIsAutoscan(false) writes 0, which
        /// also replaces any other interval that was stored.
        /// </summary>
        public Boolean getScantimeIsAutoscan()
        {
            if (this.getSettingInt(this.getScantimeKeyword()) == -1) { return (true); }
            return (false);
        }

        public void setScantimeIsAutoscan(Boolean auto)
        {
            if (auto) { this.setScantime(-1); }
            else { this.setScantime(0); }
        }


        //-------------------
        //  streambuffer

        public String getStreambufferKeyword()
        {
            return ("streambuffer");
        }

        public int getStreambuffer()
        {
            return (this.getSettingInt(this.getStreambufferKeyword()));
        }

        public void setStreambuffer(int buffersize)
        {
            this.setSettingInt(this.getStreambufferKeyword(), buffersize);
        }


        //-------------------
        //  upnptimeout

        public String getUPNPTimeoutKeyword()
        {
            return ("upnptimeout");
        }

        public int getUPNPTimeout()
        {
            return (this.getSettingInt(this.getUPNPTimeoutKeyword()));
        }

        public void setUPNPTimeout(int timeout)
        {
            this.setSettingInt(this.getUPNPTimeoutKeyword(), timeout);
        }


        //-------------------
        //  adaptcase

        public String getStandardizeTitlesKeyword()
        {
            return ("adaptcase");
        }

        public Boolean getStandardizeTitles()
        {
            return (this.getSettingBool(this.getStandardizeTitlesKeyword()));
        }

        public void setStandardizeTitles(Boolean enabled)
        {
            this.setSettingBool(this.getStandardizeTitlesKeyword(), enabled);
        }

        // // // 

        public Boolean getLoggingEnabled() { return (this.getSettingBool("v")); }			// check for "all levels"

        /// <summary>
        /// Enabling writes all nine level bits; disabling clears them all, overwriting individual
        /// levels set through setLogLevel. getLoggingEnabled treats any non-zero mask as enabled,
        /// not only 511.
        /// </summary>
        public void setLoggingEnabled(Boolean logging)
        {
            if (logging)
            {
                this.setSetting("v", "511");			//511 is all 9 bit levels
            }
            else { this.setSetting("v", "0"); }			// clear all levels
        }


        /// <summary>
        /// The 'v' setting is a bit mask indexed by the integer value of level. 'v' = 5 (binary
        /// 101) makes levels 0 and 2 active, since (5 &gt;&gt; 2) &amp; 1 is 1. Empty or
        /// non-numeric values count as 0.
        /// </summary>
        public Boolean getLogLevel(LOG_LEVEL level)
        {
            UInt32 i1, i2;

            if (!UInt32.TryParse(this.getSetting("v"), out i1))
            { i1 = 0; }

            // shift i1 so that desired bit is at bit0... 
            int k = (int)level;
            i2 = (i1 >> k & 0x01);

            return (i2 == 0x01);
        }

        /// <summary>
        /// Sets or clears bit 2^level in the mask and stores the result as decimal text; clearing
        /// level 0 of 5 gives 5 &amp; ~1 = 4.
        /// </summary>
        public void setLogLevel(LOG_LEVEL level, Boolean active)
        {
            UInt32 i1;

            if (!UInt32.TryParse(this.getSetting("v"), out i1))
            {
                i1 = 0x00;
            }

            // Math.Pow returns a double; the cast gives the exact power for levels 0..31.
            UInt32 s = (UInt32)Math.Pow(2, (int)level);

            //modify log-bit 
            if (active)
            { i1 = i1 | s; }
            else
            { i1 = i1 & (0xFFFFFFFF - s); }

            this.setSetting("v", i1.ToString());
        }


        public String getLogFile()
        {
            return (this.getInstallDir() + "\\RalmeLia-log.txt");
        }

        /// <summary>
        /// While the service runs, the server is asked over RPC to clear its log. Otherwise the log
        /// file is deleted directly. Errors are ignored.
        /// </summary>
        public void clearLogFile()
        {
            try
            {
                if (this.getServerRunning())
                {
                    // Tell the server to clear and start a new log file.
                    this.RPCServer("log_clear");
                }
                else
                {
                    String fn = this.getLogFile();
                    if (File.Exists(fn))
                    {
                        File.Delete(fn);
                    }
                }
            }
            catch { }
        }

        //-------------------
        //  Upload

        public String getUploadEnabledKeyword()
        {
            return ("uploadenabled");
        }

        public Boolean getUploadEnabled()
        {
            return (this.getSettingBool(this.getUploadEnabledKeyword()));
        }

        public void setUploadEnabled(Boolean enabled)
        {
            this.setSettingBool(this.getUploadEnabledKeyword(), enabled);
        }

        //-------------------
        //  uploadmusicdir

        public String getUploadMusicDirKeyword()
        {
            return ("uploadmusicdir");
        }

        public String getUploadMusicDir()
        {
            return (this.getSetting(this.getUploadMusicDirKeyword()));
        }

        public void setUploadMusicDir(String dir)
        {
            this.setSetting(this.getUploadMusicDirKeyword(), dir);
        }

        //-------------------
        //  uploadVideoDir

        public String getUploadVideoDirKeyword()
        {
            return ("uploadvideodir");
        }

        public String getUploadVideoDir()
        {
            return (this.getSetting(this.getUploadVideoDirKeyword()));
        }

        public void setUploadVideoDir(String dir)
        {
            this.setSetting(this.getUploadVideoDirKeyword(), dir);
        }

        //-------------------
        //  uploadPictureDir

        public String getUploadPictureDirKeyword()
        {
            return ("uploadpicturedir");
        }

        public String getUploadPictureDir()
        {
            return (this.getSetting(this.getUploadPictureDirKeyword()));
        }

        public void setUploadPictureDir(String dir)
        {
            this.setSetting(this.getUploadPictureDirKeyword(), dir);
        }


        //-------------------
        //  background transcoding

        public String getBgTransEnableKeyword()
        {
            return ("bgtrans");
        }

        /// <summary>
        /// Enabling stores 'JPEG=1'; getBgTransEnable treats any non-empty value as enabled.
        /// </summary>
        public void setBgTransEnable(bool enable)
        {
            if (enable) { this.setSetting(this.getBgTransEnableKeyword(), "JPEG=1"); }
            else { this.setSetting(this.getBgTransEnableKeyword(), ""); }
        }

        public bool getBgTransEnable()
        {
            String v = this.getSetting(this.getBgTransEnableKeyword());
            if (v.Length == 0) { return (false); }
            return (true);
        }

        //-------------------
        //    Service Commands -- for now using strings


        private ServiceController getService()
        {
            // Scans all installed services for an exact, case-sensitive name match and returns
            // null when the service is not installed.
            String n = this.getServiceName();
            ServiceController[] smc = ServiceController.GetServices();
            foreach (ServiceController sm in smc)
            {
                if (sm.ServiceName.Equals(n))
                {
                    return (sm);
                }
            }

            return (null);
        }

        /// <summary>
        /// Instance 0 uses the base name; instance 2, for example, uses the base name with '-2'
        /// appended.
        /// </summary>
        private string getServiceName()
        {
            string name = "RalvizaMedia";
            if (this.INSTANCE_ID > 0)
            {
                name = string.Format("{0}-{1}", name, INSTANCE_ID);
            }
            return name;
        }

        /// <summary>
        /// Only the Running state counts; starting, stopping and paused read as not running.
        /// </summary>
        public Boolean getServerRunning()
        {
            ServiceController RalvizaService;
            RalvizaService = this.getService();

            if ((RalvizaService != null) && (RalvizaService.Status == ServiceControllerStatus.Running)) { return (true); }

            return (false);
        }

        /// <summary>
        /// Stops the timer first, so each request runs once, and a pending stop wins over a pending
        /// start. A start waits up to 20 seconds for Running. A timeout or a failed start or stop
        /// is swallowed. Both flags are cleared at the end, even when the service was not found, so
        /// a request is never retried.
        /// </summary>
        public void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            ServiceController RalvizaService;

            myTimer.Stop();

            RalvizaService = this.getService();
            if (RalvizaService != null)
            {
                if (this.stopServerPending)
                {
                    try { RalvizaService.Stop(); }
                    catch { }
                }
                else if (this.startServerPending)
                {
                    try
                    {
                        RalvizaService.Start();

                        TimeSpan waitTime = TimeSpan.FromSeconds(20);
                        RalvizaService.WaitForStatus(ServiceControllerStatus.Running, waitTime);
                    }
                    catch { }
                }
            }

            this.stopServerPending = false;
            this.startServerPending = false;
        }

        /// <summary>
        /// Only queues the start and returns at once; the timer fires after 100 ms and
        /// TimerEventProcessor does the work. getServerRunning may therefore still report false
        /// right after this call.
        /// </summary>
        public void startServer()
        {
            this.startServerPending = true;
            this.myTimer.Interval = 100;
            this.myTimer.Start();
        }

        public void stopServer()
        {
            this.stopServerPending = true;
            this.myTimer.Interval = 100;
            this.myTimer.Start();
        }

        /// <summary>
        /// When the service is stopped this falls back to a queued start; when it runs, the server
        /// is asked over RPC to restart itself.
        /// </summary>
        public void restartServer()
        {
            if (!this.getServerRunning()) { this.startServer(); return; }

            this.RPCServer("restart");
        }

        /// <summary>
        /// Writes the service's 'Start' registry value: 2 for automatic start, 4 for disabled. The
        /// write is skipped when the current value already matches. It needs write access to HKLM,
        /// and failures such as a missing key are ignored.
        /// </summary>
        public void setServerServiceAutostart(Boolean autostart)
        {
            int i = 4;
            if (autostart) { i = 2; }

            if (this.getServerServiceAutostart() == autostart) { return; }			// No change

            try
            {
                Microsoft.Win32.RegistryKey r = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + this.getServiceName(), true);
                r.SetValue("Start", i);
                r.Close();
            }
            catch { }
        }

        /// <summary>
        /// True only when 'Start' is 2 (automatic). A missing key or value reads as false.
        /// </summary>
        public Boolean getServerServiceAutostart()
        {
            Boolean b = false;
            try
            {
                Microsoft.Win32.RegistryKey r = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + this.getServiceName());
                b = (Convert.ToInt32(r.GetValue("Start")) == 2);
                r.Close();
            }
            catch { }
            return (b);
        }


        //-------------------
        //    Config Commands

        public void rereadIniFile()
        {
            // Reloads the file values and data derived from them but keeps settingsNew, so pending
            // edits still override the reread values. The client list is fetched again only if the
            // clients data file changed.
            this.settings.Clear();
            this.readIniFile();
            this.readConfigFile();
            this.readLanguageFile();
            this.readConnectedClients();
        }

        /// <summary>
        /// Drops the client working copy and its states and clears the stored write time, which
        /// forces a fresh fetch from the server.
        /// </summary>
        private void rereadConnectedClients()
        {
            this.connectedClientsWriteDate = DateTime.MinValue;
            this.connectedClientsNew.Clear();
            this.connectedClientsState.Clear();
            this.readConnectedClients();
        }

        //===================================

        public int applyChanges()
        {
            // Client edits are sent first and the list reloaded. settings is then reread, so
            // writeIniFile merges pending edits into the file's current contents. Returns 0 when
            // nothing is pending, -1 if the file could not be written, 0 when the service is
            // stopped, 1 when the reload call fails, and otherwise the digit at index 1 of the
            // reload reply ('x2' gives 2).
            this.saveConnectedClients();					// Make sure nothing got lost
            this.rereadConnectedClients();					// and that there is nothing new
            this.settings.Clear();
            this.readIniFile();

            if (!this.settingsDirtyFlag) { return (0); }

            this.writeIniFile();
            if (this.settingsDirtyFlag) { return (-1); }		// Not written: the pending changes stay
            // After a successful write, both lists are dropped and settings is reloaded from the
            // file just written, so it matches disk and no edits remain pending.
            this.settings.Clear();

            this.settingsNew.Clear();
            this.readIniFile();
            this.readLanguageFile();

            try
            {
                if (this.getServerRunning())
                {
                    String answer = this.RPCServer("reload");
                    // An empty reply from a failed RPC makes Substring throw, and the catch then
                    // returns 1.
                    return (int.Parse(answer.Substring(1, 1)));			// Restart service if  0 or 1, otherwise force a language reload (not ionly settings change)
                }
                else { return (0); }		// return value does not matter, only matter if server is running

            }
            catch { return (1); }

        }

        /// <summary>
        /// Drops every pending setting and client edit, then reloads the file, the translation
        /// strings and the client list.
        /// </summary>
        public void discardChanges()
        {
            this.settings.Clear();
            this.settingsNew.Clear();
            this.readIniFile();
            this.settingsDirtyFlag = false;
            this.readLanguageFile();
            this.rereadConnectedClients();
        }


        //===================================

        public void resetDatabase()
        {
            // Acts only while the service runs: asks the server to rebuild its database, then
            // refreshes the status values.
            if (this.getServerRunning())
            {
                this.RPCServer("rebuild");
                this.readStatusInfos();
            }
        }

        /// <summary>
        /// Finds 'licensestatus|' in the info_status reply and parses the text up to the next
        /// newline; 14 is the length of that marker. For example, '...\nlicensestatus|3\n' gives 3.
        /// The marker at position 0, a missing marker or newline, a non-numeric value or a failed
        /// call all give -206.
        /// </summary>
        public int licenseStatus()
        {
            try
            {
                String info = this.RPCServer("info_status");

                int i = info.IndexOf("licensestatus|");
                if (i > 0)
                {
                    int e = info.IndexOf("\n", i);

                    String sn = info.Substring(i + 14, e - i - 14);

                    return (Convert.ToInt32(sn));
                }
                else { return (-206); }
            }
            catch
            {
                return (-206);
            }
        }

        public void rescanContentDirs()
        {
            if (this.getServerRunning()) { this.RPCServer("rescan"); }
        }

        /// <summary>
        /// Asks a running server to reset, then discards local edits whether or not the service
        /// runs.
        /// </summary>
        public void resetSettings()
        {
            if (this.getServerRunning()) { this.RPCServer("reset"); }
            this.discardChanges();
        }



        private String RPCServer(String call)
        {
            String jsReply = "";

            try
            {
                string webCall = "http://127.0.0.1:" + strPort + "/rpc/" + call;

                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webCall);
                System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();
                System.IO.Stream webStream = webResponse.GetResponseStream();

                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                System.IO.StreamReader webReader = new System.IO.StreamReader(webStream, enc);

                while (!webReader.EndOfStream)
                {
                    char[] cBuffer = new char[2048];
                    int n = webReader.Read(cBuffer, 0, 2048);
                    if (n < 1) { break; }
                    string r = new string(cBuffer, 0, n);
                    jsReply += r;
                }
                webResponse.Close();
                webReader.Close();
            }
            catch { }

            return (jsReply);
        }

        //-------------------
        //  Return Info from the server


        public int getStatusSharedMusic()
        {
            // Each status getter rereads the status file before reading its value; a non-numeric
            // count gives 0.
            this.readStatusInfos();
            try { String n_str = (String)this.statusInfos["musictracks"]; return (Convert.ToInt32(n_str)); }
            catch { }
            return (0);
        }

        public int getStatusSharedPictures()
        {
            this.readStatusInfos();
            try { String n_str = (String)this.statusInfos["pictures"]; return (Convert.ToInt32(n_str)); }
            catch { }
            return (0);
        }

        public int getStatusSharedVideos()
        {
            this.readStatusInfos();
            try { String n_str = (String)this.statusInfos["videos"]; return (Convert.ToInt32(n_str)); }
            catch { }
            return (0);
        }

        public int getStatusSharedStations()
        {
            this.readStatusInfos();
            try { String n_str = (String)this.statusInfos["radiostations"]; return (Convert.ToInt32(n_str)); }
            catch { }
            return (0);
        }

        public Boolean getStatusDatabaseUpdating()
        {
            this.readStatusInfos();
            try { String b_str = (String)this.statusInfos["inProgress"]; if (b_str.Equals("true")) { return (true); } else return (false); }
            catch { }
            return (false);
        }

        /// <summary>
        /// No try is needed here, because 'dbupdate' is always present from the constructor.
        /// </summary>
        public String getStatusLastDatabaseUpdate()
        {
            this.readStatusInfos();
            String s = this.statusInfos["dbupdate"].ToString();

            return (s);
        }

        public String getConfigServerIP() { return (this.configIP); }

        public String getConfigServerPort() { return (this.configPort); }


        // ----------------
        //  Translated Text

        public String getTranslatedDescription(String keyword)
        {
            // A keyword missing from the list, for example because the language file could not be
            // read, returns the keyword itself as the display text.
            try
            {
                return (this.translateDescriptions[keyword].ToString());
            }
            catch { }

            return (keyword);
        }

        public String getTranslatedLongDescription(String keyword)
        {
            try
            {
                return (this.translateLongDescriptions[keyword].ToString());
            }
            catch { }

            return (keyword);
        }


        /// <summary>
        /// Appends one line to a fixed log file, opening and closing the file each time. getSetting
        /// calls it on every lookup, so settings access writes to disk. Write errors are ignored.
        /// </summary>
        public void logmessage(String message)
        {

            try
            {
                StreamWriter writelog = new StreamWriter("c:\\connectserverlog.txt", true);
                writelog.WriteLine(message);
                writelog.Close();
            }
            catch
            {

            }

        }
    }
}
