/*
 * Drives the settings tab as a console host would, with the test class itself serving as
 * IConsoleServices. OpenUrl calls are recorded in urls, and EnableSettingsApply is ignored. open
 * builds the tab and shows its TabControl in a window. find selects a page before searching it,
 * and findInDialog looks up dialogs by form name in Application.OpenForms. After tab.Commit,
 * results are checked through a new control instance or through Machine.Rpc. Dispose closes every
 * open form, so dialogs don't carry over into the next test on the shared machine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.HomeServer.Extensibility;
using Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The settings tab, driven as the console drives it, on a newly installed media server.
    /// </summary>
    [Collection("machine")]
    public class TabTests : IConsoleServices, IDisposable
    {
        /// <summary>
        /// Holds URLs in the order they were opened; the help test reads the first one.
        /// </summary>
        private List<String> urls = new List<String>();
        /// <summary>
        /// Showing this window creates the controls' handles, which item bounds and PointToScreen
        /// rely on.
        /// </summary>
        private Form window = new Form();
        private HomeServerSettingsExtender tab;
        private Control page;

        public TabTests(Machine machine)
        {
            machine.Reinstall();
        }

        void IConsoleServices.OpenUrl(String url)
        {
            this.urls.Add(url);
        }

        void IConsoleServices.EnableSettingsApply() { }

        private void open()
        {
            // Passing this as the console services routes the tab's OpenUrl calls into urls.
            this.tab = new HomeServerSettingsExtender(560, 480, this);
            this.page = this.tab.TabControl;
            this.window.Size = new Size(600, 560);
            this.window.Controls.Add(this.page);
            this.window.Show();
        }

        /// <summary>
        /// Selects the page first, then searches all child controls by name. A missing name makes
        /// [0] throw, and a page that is not a TabControl makes the cast throw.
        /// </summary>
        private T find<T>(int page, String name) where T : Control
        {
            ((TabControl)this.page).SelectedIndex = page;
            return ((T)this.page.Controls.Find(name, true)[0]);
        }

        private T findInDialog<T>(String dialog, String name) where T : Control
        {
            // The OpenForms name indexer returns null when no form has that name, so a dialog that
            // is not open fails here.
            return ((T)Application.OpenForms[dialog].Controls.Find(name, true)[0]);
        }

        private static String contentDirs()
        {
            // Uses a fresh control, so the value reflects what was saved, not what the tab holds.
            return (new pvConnectServer.control().getSetting("contentdir"));
        }

        public void Dispose()
        {
            // Copies the forms to a list first, because disposing a form removes it from OpenForms
            // while that collection is being enumerated.
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms) { forms.Add(form); }
            forms.ForEach(form => form.Dispose());
            this.window.Dispose();
        }

        [Fact]
        public void TabOpensWithItsThreePages()
        {
            this.open();
            Assert.False(String.IsNullOrEmpty(this.tab.TabText));
            Assert.IsType<Bitmap>(this.tab.TabImage);
            TabControl pages = Assert.IsAssignableFrom<TabControl>(this.page);
            Assert.Equal(3, pages.TabPages.Count);
            Assert.Equal(new String[] { "Media Sharing Folders", "Media Receivers", "Maintenance" },
                new String[] { pages.TabPages[0].Name, pages.TabPages[1].Name, pages.TabPages[2].Name });
        }

        [Fact]
        public void FirstOpeningSetsTheDefaultFolders()
        {
            // A fresh install leaves initial.txt in AppDir. The first opening writes the three
            // default folders and deletes that file.
            Assert.True(File.Exists(Machine.AppDir + "\\initial.txt"));
            this.open();
            Assert.Equal("+M|D:\\shares\\Music,+A|D:\\shares\\Photos,+V|D:\\shares\\Videos", contentDirs());
            Assert.False(File.Exists(Machine.AppDir + "\\initial.txt"));
        }

        [Fact]
        public void SharedFolderIsAddedThroughTheDialog()
        {
            this.open();
            // The share tree is built a second after the first opening, while no dialog is open.
            DateTime built = DateTime.Now.AddSeconds(1.5);
            // Waiting 1.5 s leaves half a second of margin. WaitFor calls DoEvents, so the tab's
            // timer can fire meanwhile.
            Machine.WaitFor(() => DateTime.Now > built);
            ListView folders = this.find<ListView>(0, "folders");
            Assert.Equal(3, folders.Items.Count);
            this.find<Button>(0, "folderRemove").PerformClick();
            // No row is selected, so Remove shows the error text instead of removing anything.
            Assert.True(this.find<Label>(0, "folderErrorText").Visible);

            this.find<Button>(0, "folderAdd").PerformClick();
            TreeView tree = this.findInDialog<TreeView>("AddFolder", "sf1_treeview");
            // The four nodes are the four shares that Machine creates. OK with no node selected
            // leaves the list at three.
            Assert.Equal(4, tree.Nodes.Count);
            Button ok = this.findInDialog<Button>("AddFolder", "sf1_ok");
            ok.PerformClick();
            Assert.Equal(3, folders.Items.Count);

            tree.SelectedNode = tree.Nodes[0];
            Assert.Equal("Music", tree.SelectedNode.Text);
            ok.PerformClick();
            // Music is already shared, so the dialog shows its error and adds no row.
            Assert.True(this.findInDialog<Label>("AddFolder", "folderAddErrorText").Visible);
            Assert.Equal(3, folders.Items.Count);
            Application.OpenForms["AddFolder"].Close();
            this.find<Button>(0, "folderAdd").PerformClick();
            // The tree and ok references taken earlier are used again after this, so the dialog
            // reopens as the same form.
            Assert.True(Application.OpenForms["AddFolder"].Visible);

            // Going by the later check, Nodes[2] is Public, and sf1_content2 gives it the P flag.
            tree.SelectedNode = tree.Nodes[2];
            this.findInDialog<RadioButton>("AddFolder", "sf1_content2").Checked = true;
            ok.PerformClick();
            Assert.Equal(4, folders.Items.Count);

            // The double-clicked row is switched off, with no hover reported before.
            ListViewItem videos = folders.FindItemWithText("Videos");
            // Puts the cursor on the vertical middle of the Videos row, 5 px in, so anything that
            // looks up the row under the cursor finds Videos.
            Cursor.Position = folders.PointToScreen(new Point(videos.Bounds.X + 5, videos.Bounds.Y + videos.Bounds.Height / 2));
            videos.Selected = true;
            // OnDoubleClick is protected, so it is called through reflection, which raises the
            // ListView's DoubleClick without a real mouse.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(folders, new Object[] { EventArgs.Empty });
            this.tab.Commit();
            Assert.Contains(",+P|D:\\shares\\Public,", contentDirs());
            Assert.Contains("+M|D:\\shares\\Music", contentDirs());
            // Music keeps its '+', and Videos flips to '-'. The added Public entry sits between
            // other entries, so it has commas on both sides.
            Assert.Contains("-V|D:\\shares\\Videos", contentDirs());
        }

        [Fact]
        public void ReceiverIsAddedThroughTheDialog()
        {
            this.open();
            ListView receivers = this.find<ListView>(1, "clients");
            this.find<Button>(1, "clientAdd").PerformClick();
            TextBox mac = this.findInDialog<TextBox>("AddClient", "sf2_mac");
            this.findInDialog<ListBox>("AddClient", "sf2_name").SelectedIndex = 1;
            Button ok = this.findInDialog<Button>("AddClient", "sf2_ok");

            mac.Text = "00:1a:2b:3c";
            ok.PerformClick();
            // A MAC with only four octets is rejected with an error, and no row is added.
            Assert.True(this.findInDialog<Label>("AddClient", "clientAddErrorText").Visible);
            Assert.Empty(receivers.Items);

            mac.Text = "00:1a:2b:3c:4d:5e";
            ok.PerformClick();
            Assert.Single(receivers.Items);
            this.tab.Commit();
            // The server keeps the MAC upper-cased, after ID 1 on its own line.
            Assert.Contains("1\n00:1A:2B:3C:4D:5E\n", Machine.Rpc(9000, "info_connected_clients"));

            // The refresh after a receiver went away at the server, while its row was selected.
            MethodInfo refresh = this.page.GetType().GetMethod("RefreshClientTimerEventProcessor");
            // Adds a second receiver directly at the server with '?'-separated parameters, so only
            // the refresh can make it appear in the list.
            Machine.Rpc(9000, "client_add?mac=00:1A:2B:3C:4D:5F?id=2?enabled=1?view=x");
            refresh.Invoke(this.page, new Object[] { null, EventArgs.Empty });
            receivers.Items[0].Selected = false;
            receivers.Items[1].Selected = true;
            // The clients file's time has whole seconds, and a change shows in a newer time.
            DateTime later = DateTime.Now.AddSeconds(1.1);
            Machine.WaitFor(() => DateTime.Now > later);
            Machine.Rpc(9000, "client_delete?mac=00:1A:2B:3C:4D:5F");
            refresh.Invoke(this.page, new Object[] { null, EventArgs.Empty });
            // After the delete, the refresh drops the selected row and leaves only the first
            // receiver.
            Assert.Single(receivers.Items);
        }

        [Fact]
        public void CreateLogTurnsServerLoggingOnAndOff()
        {
            this.open();
            Button createLog = this.find<Button>(2, "tbutton1");
            // tbutton1 switches logging on at the first click and off at the second. While it is
            // on, the status call is written to the log.
            createLog.PerformClick();
            Assert.True(new pvConnectServer.control().getLoggingEnabled());
            Machine.Rpc(9000, "info_status");
            Assert.Contains("/rpc/info_status", Machine.Rpc(9000, "log_getfile"));

            createLog.PerformClick();
            Assert.False(new pvConnectServer.control().getLoggingEnabled());
        }

        [Fact]
        public void PortIsSavedAndTheServerAnswersThere()
        {
            this.open();
            this.find<TextBox>(2, "sf6_port").Text = "9123";
            this.tab.Commit();
            Assert.Equal(9123, new pvConnectServer.control().getHTTPPort());
            // Retries through WebException until the server answers on 9123 and its status reports
            // port|9123.
            Machine.WaitFor(() => { try { return (Machine.Rpc(9123, "info_status").Contains("port|9123")); } catch (System.Net.WebException) { return (false); } });
        }

        [Fact]
        public void ResetToDefaultsBringsTheDefaultFoldersBack()
        {
            this.open();
            ListView folders = this.find<ListView>(0, "folders");
            // Going by the check after the commit, the first row is Music.
            folders.Items[0].Selected = true;
            this.find<Button>(0, "folderRemove").PerformClick();
            this.tab.Commit();
            Assert.DoesNotContain("Music", contentDirs());

            // tbutton4 on the Maintenance page restores the three default folders and shows
            // resetDoneText.
            this.find<Button>(2, "tbutton4").PerformClick();
            Assert.True(this.find<Label>(2, "resetDoneText").Visible);
            Assert.Equal("+M|D:\\shares\\Music,+A|D:\\shares\\Photos,+V|D:\\shares\\Videos", contentDirs());
        }

        [Fact]
        public void HelpOpensOnThisMachineInTheInstalledLanguage()
        {
            this.open();
            Assert.True(this.tab.GetHelp());
            String language = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            Assert.StartsWith("http://localhost/", this.urls[0]);
            // The URL takes its language from the installed UI culture, not the current one.
            Assert.EndsWith("/" + language + "/help/help01.html", this.urls[0]);

            // The help language of the country: Catalan in Spain, Arabic in Saudi Arabia.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // getLanguage follows CurrentCulture: ca-ES gives es and ar-SA gives en. The finally
            // block restores the culture so later tests on this thread are not affected.
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("ca-ES");
                Assert.Equal("es", new WHSCommon().getLanguage());
                CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
                Assert.Equal("en", new WHSCommon().getLanguage());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
