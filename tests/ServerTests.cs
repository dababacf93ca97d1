/*
 * Runs control's jobs against the server process that the shared Machine fixture starts, checking
 * each result both through control's getters and straight through Machine.Rpc on port 9000. The
 * "machine" collection gives every test the same Machine, and the assembly turns off test
 * parallelism, so tests run one after another. Each test starts on a fresh install, because the
 * constructor calls Reinstall.
 */
using System;
using System.IO;
using pvConnectServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// control's jobs against the running media server stand-in, newly installed for each test.
    /// </summary>
    [Collection("machine")]
    public class ServerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. Reinstall
        /// deletes the ini, db.info and clients.data, then restarts the server and waits until
        /// licenseStatus is no longer -206.
        /// </summary>
        public ServerTests(Machine machine)
        {
            machine.Reinstall();
        }

        [Fact]
        public void ServerIsStoppedAndStartedThroughTheServiceManager()
        {
            control server = new control();
            Assert.True(server.getServerRunning());

            server.stopServer();
            Machine.WaitFor(() => !server.getServerRunning());
            // With nothing listening on 9000, WebClient fails to connect and throws WebException.
            Assert.Throws<System.Net.WebException>(() => Machine.Rpc(9000, "info_status"));

            server.startServer();
            Machine.WaitFor(() => server.getServerRunning());
            // This is the same wait that Machine.StartServer uses, so the test ends in the state
            // the next Reinstall expects.
            Machine.WaitFor(() => server.licenseStatus() != -206);
        }

        [Fact]
        public void ReceiverIsAddedAndRemovedAtTheServer()
        {
            control server = new control();
            // Going by the getters below, the arguments are ID 1, the MAC and enabled. Nothing
            // reaches the server until applyChanges.
            server.addConnectedClient(1, "00:11:22:33:44:55", true);
            server.applyChanges();
            Assert.Contains("00:11:22:33:44:55", Machine.Rpc(9000, "info_connected_clients"));

            // A separate control instance reads the values back, so they come from the applied
            // state and not from the first instance.
            control reader = new control();
            Assert.Equal(1, reader.getConnectedClientCount());
            Assert.Equal("00:11:22:33:44:55", reader.getConnectedClientMAC(0));
            Assert.Equal(1, reader.getConnectedClientID(0));
            Assert.True(reader.getConnectedClientEnabled(0));

            reader.removeConnectedClient(0);
            reader.applyChanges();
            // Once the only receiver is removed and applied, the server's list is an empty string.
            Assert.Equal("", Machine.Rpc(9000, "info_connected_clients"));
            Assert.Equal(0, new control().getConnectedClientCount());
        }

        [Fact]
        public void AppliedSettingIsReloadedByTheServerAndDiscardedOneIsNot()
        {
            control server = new control();
            server.setLoggingEnabled(true);
            server.clearLogFile();
            // applyChanges returns 0 on success here, and the saved ini then holds v=511.
            Assert.Equal(0, server.applyChanges());
            Assert.Contains("v=511", Machine.ReadIni());
            Assert.True(new control().getLoggingEnabled());
            Machine.Rpc(9000, "info_nics");
            // Logging is on, so the info_nics call just made shows up in the log the server
            // returns.
            Assert.Contains("/rpc/info_nics", Machine.Rpc(9000, "log_getfile"));

            server.setFriendlyName("Attic");
            // discardChanges drops the unapplied name, so the next apply writes friendlyname with
            // an empty value.
            server.discardChanges();
            server.applyChanges();
            Assert.Contains("friendlyname=" + Environment.NewLine, Machine.ReadIni());
        }

        [Fact]
        public void RebuildShowsProgressThenCountsTheContentFolders()
        {
            File.WriteAllText(Path.Combine(Machine.Share("Music"), "a.mp3"), "x");
            File.WriteAllText(Path.Combine(Machine.Share("Music"), "b.flac"), "x");
            File.WriteAllText(Path.Combine(Machine.Share("Music"), "cover.jpg"), "x");
            File.WriteAllText(Path.Combine(Machine.Share("Videos"), "c.mp4"), "x");
            File.WriteAllText(Path.Combine(Machine.Share("Public"), "d.mp3"), "x");
            control server = new control();
            // Entries are separated by commas. Each is a +/- and a letter, then '|' and a path.
            // D:\shares resolves under Machine.Share in the run folder.
            server.setContentDir("+M|D:\\shares\\Music,+A|D:\\shares\\Videos,-A|D:\\shares\\Public");
            server.applyChanges();

            server.resetDatabase();
            // The flag is asserted right after resetDatabase, so the rebuild must already be
            // marked as running when the call returns.
            Assert.True(server.getStatusDatabaseUpdating());
            Machine.WaitFor(() => !server.getStatusDatabaseUpdating());
            // Music holds a.mp3 and b.flac, which gives 2. Its cover.jpg adds no picture, so
            // pictures stay 0. The '+A' Videos folder gives 1 video. Public's d.mp3 is excluded by
            // '-', so music stays at 2.
            Assert.Equal(2, server.getStatusSharedMusic());
            Assert.Equal(0, server.getStatusSharedPictures());
            Assert.Equal(1, server.getStatusSharedVideos());
        }

        [Fact]
        public void ServerReportsItsNicsAndNoLicence()
        {
            control server = new control();
            String nics = "";
            for (int i = 0; i < server.getNicCount(); i++) { nics += server.getNic(i) + " "; }
            Assert.Contains("127.0.0.1 ", nics);
            Assert.Equal(0, server.licenseStatus());
        }
    }
}
