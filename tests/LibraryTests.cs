/*
 * Drives pvConnectServer.control against settings, resource, status and client files that each
 * test writes, and checks what control reads back and writes. The tests cover staged settings with
 * apply and discard, the content folder list, the encoded password, log-level bits, radio and view
 * keywords, translated texts, client names, database status and receiver records. The machine
 * collection keeps them from running alongside the installer tests, which share that collection.
 */
using System;
using System.IO;
using pvConnectServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of pvConnectServer.control, on files that each test writes where control reads
    /// them, with the media server stopped.
    /// </summary>
    [Collection("machine")]
    public class LibraryTests
    {
        public LibraryTests(Machine machine)
        {
            // Runs before every test, since xUnit makes a new instance for each one.
            machine.StopServer();
        }

        [Fact]
        public void StagedSettingsAreReadBackAppliedAndDiscarded()
        {
            Machine.WriteIni("friendlyname=Den", "ignoredir=", "language=en");
            control server = new control();

            server.setFriendlyName("Attic");
            server.setDYNDNS("home.example");
            // Setters only stage values: the getter returns Attic at once, while the file keeps
            // Den until applyChanges.
            Assert.Equal("Attic", server.getFriendlyName());
            Assert.Contains("friendlyname=Den", Machine.ReadIni());

            server.applyChanges();
            Assert.Contains("friendlyname=Attic", Machine.ReadIni());
            Assert.Contains("dyndns=home.example", Machine.ReadIni());
            // A fresh control reads Attic, so applyChanges wrote the file that control loads when
            // it is constructed.
            Assert.Equal("Attic", new control().getFriendlyName());

            server.setIgnoreDir("tmp");
            server.discardChanges();
            // discardChanges drops the staged tmp, so the next apply writes ignoredir with its
            // empty value, followed by the platform newline.
            Assert.Equal("", server.getIgnoreDir());
            server.applyChanges();
            Assert.Contains("ignoredir=" + Environment.NewLine, Machine.ReadIni());

            // A file held open without write sharing is not written, and the change stays pending.
            using (new FileStream(Machine.IniFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                server.setFriendlyName("Cellar");
                Assert.Equal(-1, server.applyChanges());
                Assert.Equal("Cellar", server.getFriendlyName());
            }
            server.applyChanges();
            Assert.Contains("friendlyname=Cellar", Machine.ReadIni());
        }

        [Fact]
        public void ServerVersionComesFromTheVersionLine()
        {
            Machine.WriteIni("language=en");
            // WriteIni's file gives 1.0, but a file holding only language=en gives --. So the
            // version comes from a line that WriteIni adds beyond its arguments, and -- marks its
            // absence.
            Assert.Equal("1.0", new control().getServerVersion());

            File.WriteAllText(Machine.IniFile, "language=en\n");
            Assert.Equal("--", new control().getServerVersion());
        }

        [Fact]
        public void ContentFoldersKeepStateTypeAndPath()
        {
            // Entries are comma-separated, each made of a state (+ on, - off), one type letter,
            // '|' and the path.
            Machine.WriteIni("contentdir=+M|D:\\shares\\Music,-P|D:\\shares\\Photos");
            control server = new control();
            Assert.Equal(2, server.getContentDirCount());
            Assert.True(server.getContentDirEnabled(0));
            Assert.False(server.getContentDirEnabled(1));
            Assert.Equal("P", server.getContentDirtype(1));
            Assert.Equal("D:\\shares\\Photos", server.getContentDirPath(1));

            // An index past the end (5, with two entries) appends a new entry, enabled and of type
            // A.
            server.setContentDirPath(5, "D:\\shares\\Public");
            Assert.Equal("+M|D:\\shares\\Music,-P|D:\\shares\\Photos,+A|D:\\shares\\Public", server.getSetting("contentdir"));
            // Trace: index 0 becomes +M with the Audio path. Removing 1 drops Photos, so Public
            // moves to index 1. Turning 0 off gives -M; turning 1 off and on leaves +A; type V
            // then gives -V.
            server.setContentDirPath(0, "D:\\shares\\Audio");
            server.removeContentDir(1);
            server.setContentDirEnabled(0, false);
            server.setContentDirEnabled(1, false);
            server.setContentDirEnabled(1, true);
            server.setContentDirtype(0, "V");
            Assert.Equal("-V|D:\\shares\\Audio,+A|D:\\shares\\Public", server.getContentDir());

            Machine.WriteIni("language=en");
            server = new control();
            // Without a contentdir line the list is empty, and index 0 then appends an entry as
            // +A.
            Assert.Equal("", server.getContentDir());
            server.setContentDirPath(0, "D:\\shares\\Music");
            Assert.Equal("+A|D:\\shares\\Music", server.getContentDir());
        }

        [Fact]
        public void PasswordIsStoredEncodedAndReadBack()
        {
            Machine.WriteIni("accessuser=", "accesspwd=");
            control server = new control();

            server.setPassword("Secret 42!");
            // The stored value starts with :: and holds no plaintext, and getPassword decodes it
            // back exactly, spaces and punctuation included.
            Assert.StartsWith("::", server.getSetting("accesspwd"));
            Assert.DoesNotContain("Secret", server.getSetting("accesspwd"));
            Assert.Equal("Secret 42!", server.getPassword());

            server.setPassword("");
            // An empty password reads back as empty.
            Assert.Equal("", server.getPassword());

            server.setUsername("guest");
            server.setPassword("pw");
            // resetPassword clears the user name as well as the password.
            server.resetPassword();
            Assert.Equal("", server.getUsername());
            Assert.Equal("", server.getPassword());
        }

        [Fact]
        public void LogLevelsAreSingleBitsOfV()
        {
            Machine.WriteIni("v=0");
            control server = new control();

            server.setLogLevel(LOG_LEVEL.HTTP, true);
            server.setLogLevel(LOG_LEVEL.FILE_SCANNER, true);
            // 264 = 256 + 8: FILE_SCANNER is bit 256 and HTTP is bit 8, so clearing HTTP leaves
            // 256.
            Assert.Equal("264", server.getSetting("v"));
            Assert.True(server.getLogLevel(LOG_LEVEL.HTTP));
            Assert.False(server.getLogLevel(LOG_LEVEL.DATABASE));
            server.setLogLevel(LOG_LEVEL.HTTP, false);
            Assert.Equal("256", server.getSetting("v"));

            // Enabling logging turns on every LOG_LEVEL value; disabling turns them all off,
            // SYSTEM included.
            server.setLoggingEnabled(true);
            foreach (LOG_LEVEL level in Enum.GetValues(typeof(LOG_LEVEL)))
            {
                Assert.True(server.getLogLevel(level));
            }
            server.setLoggingEnabled(false);
            Assert.False(server.getLoggingEnabled());
            Assert.False(server.getLogLevel(LOG_LEVEL.SYSTEM));
        }

        [Fact]
        public void RadioGenresAndTreeViewsMapToTheirKeywords()
        {
            Machine.WriteIni("radio=0", "radiogenre=Jazz");
            File.WriteAllText(Machine.AppDir + "\\resources\\shoutcast-genres.txt", "Jazz\nRock\nPop\n");
            control server = new control();

            // The first flag is Shoutcast and the second is vTuner; with both on, the setting is
            // stored as radio=3.
            server.setInternetRadioEnabled(false, true);
            Assert.False(server.getInternetRadioShoutcastEnabled());
            Assert.True(server.getInternetRadiovTunerEnabled());
            server.setInternetRadioEnabled(true, true);
            Assert.Equal(3, server.getSettingInt("radio"));

            // Genre indexes follow the lines of shoutcast-genres.txt (Jazz 0, Rock 1, Pop 2), and
            // radiogenre names the enabled ones. So enabling Pop and disabling Jazz leaves Pop.
            Assert.True(server.getShoucastGenreEnabled(0));
            server.setShoutcastGenreEnabled(2, true);
            server.setShoutcastGenreEnabled(0, false);
            Assert.Equal("Pop", server.getSetting("radiogenre"));
            Assert.False(server.getShoucastGenreEnabled(1));

            server.setAutotree("ipodlike");
            Assert.Equal(2, server.getAutotree());
            // An unknown autotree keyword gives index 0, while an unknown defaultview keyword
            // gives 3. Autotree index 3 maps to advanceddefault and index 7 to custom.
            server.setAutotree("unknown");
            Assert.Equal(0, server.getAutotree());
            Assert.Equal("advanceddefault", server.getAutotreeValueKeyword(3));
            Assert.Equal("custom", server.getAutotreeValueKeyword(7));
            Assert.Equal("byfolder", server.getDefaultviewValueKeyword(server.getDefaultviewValueIndex("byfolder")));
            Assert.Equal(3, server.getDefaultviewValueIndex("unknown"));
        }

        [Fact]
        public void TextsNamesAndStatusComeFromTheServersFiles()
        {
            Machine.WriteIni("language=xx");
            // With language=xx, control reads strings-xx.txt. A |key|text line gives the short
            // text, a |key?text line gives the long one, and a key with no line comes back
            // unchanged.
            File.WriteAllText(Machine.AppDir + "\\resources\\strings-xx.txt", "|add|Hinzu\n|add?Etwas hinzufuegen\n|ok|Gut\n");
            // After the header, records are split by >> lines and named by their NA: line. The
            // Console record has two NA lines but is still one record, giving 3.
            File.WriteAllText(Machine.AppDir + "\\resources\\clients.db", "header\n>>\nNA:Television\n>>\nNA:Console\nNA:Console\n>>\nNA:Radio\n");
            // db.info holds the m, p and v counts and the last update time t.
            File.WriteAllText(Machine.InstallDir + "\\db.info", "m:12\np:5\nv:3\nr:0\nt:2026-12-01 10:00:00\nsp:9123\n");
            control server = new control();

            Assert.Equal("Hinzu", server.getTranslatedDescription("add"));
            Assert.Equal("Etwas hinzufuegen", server.getTranslatedLongDescription("add"));
            Assert.Equal("remove", server.getTranslatedDescription("remove"));

            Assert.Equal(3, server.getClientTableCount());
            Assert.Equal("Console", server.getClientTableName(1));
            Assert.Equal("Radio", server.getClientTableName(2));

            Assert.Equal(12, server.getStatusSharedMusic());
            Assert.Equal(5, server.getStatusSharedPictures());
            Assert.Equal(3, server.getStatusSharedVideos());
            Assert.False(server.getStatusDatabaseUpdating());
            Assert.Equal("2026-12-01 10:00:00", server.getStatusLastDatabaseUpdate());
            // On the same instance the status is read again at call time, and t:01:00:00 marks an
            // update in progress.
            File.WriteAllText(Machine.InstallDir + "\\db.info", "t:01:00:00\nsp:9123\n");
            Assert.True(server.getStatusDatabaseUpdating());
        }

        [Fact]
        public void ReceiverMacSetIsReadBack()
        {
            Machine.WriteIni("clientautoenable=0");
            control server = new control();
            server.addConnectedClient(1, "00:11:22:33:44:55");
            // clientautoenable=0 leaves a newly added client disabled.
            Assert.False(server.getConnectedClientEnabled(0));

            // Changing the MAC keeps the client's ID, 1, at index 0.
            server.setConnectedClientMAC(0, "AA:BB:CC:DD:EE:FF");
            Assert.Equal("AA:BB:CC:DD:EE:FF", server.getConnectedClientMAC(0));
            Assert.Equal(1, server.getConnectedClientID(0));
        }
    }
}
