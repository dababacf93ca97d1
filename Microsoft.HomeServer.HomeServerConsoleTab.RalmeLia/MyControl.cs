/*
 * Builds and runs a tabbed settings panel for a media server inside a home server console, and
 * reads and writes every setting through the pvConnectServer control object. The constructor reads
 * the computer name and application folder from the registry, builds the shared-folder, client and
 * troubleshooting tabs plus optional radio and upload tabs, creates the hidden dialog forms, and
 * then loads values and translated captions from the server. Folder, navigation, radio, genre,
 * upload and port edits change only the on-screen controls, set a per-area change flag and enable
 * the console's Apply button; save_ServerSettings later writes the flagged areas and applies them
 * in one call. Timers retry first-run setup, poll the server state, rebuild the folder trees and
 * refresh the client list. The builders share layout cursor fields, so they must run one after
 * another, and the changedByUser flag keeps programmatic loads from counting as user edits.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Management;
using System.ComponentModel;
using HomeServerExt;
using Microsoft.HomeServer.Extensibility;
using Microsoft.HomeServer.Controls;
using pvConnectServer;
using Microsoft.Win32;
using Microsoft.HomeServer.SDK.Interop.v1;
using Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia.Properties;


namespace Microsoft.HomeServer.HomeServerConsoleTab.RalmeLia
{
    /// <summary>
    /// The control owns every tab page, dialog form and timer it uses. All of them are created once
    /// as field initializers and then reused, so the dialogs are hidden and shown again rather than
    /// rebuilt, and each dialog keeps whatever its controls last held.
    /// </summary>
    internal class MyControl : CustomTabControl
    {
        //  declarations
        public WHSCommon whsCommon = new WHSCommon ();
        /// <summary>
        /// This supplies the feature switches that decide which tabs and options exist (internet
        /// radio, upload, navigation tree, photo content type), together with the tab names and one
        /// tree icon. The constructor, setText, reReadSettings and the tree timer all consult it
        /// again, so its answers must not change while the control exists.
        /// </summary>
        public WHSCustom whsCustom = new WHSCustom ();
        /// <summary>
        /// This holds the two-letter code of the installed UI culture. It chooses the localized
        /// Music, Photos and Videos folder names in getMusicDir and its siblings, and
        /// set_initialSettings passes it to the server on every attempt.
        /// </summary>
        private string installedLanguage;
        /// <summary>
        /// The constructor stores width and height here, but the page builders work from the values
        /// passed to them as parameters.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// This is the shared tab index that each builder resets to 1. The define_ helpers receive
        /// it by value, so every control built in one builder ends up with the same index.
        /// </summary>
        private int tabindex = 1;
        // controll sizes and positions
        private int cxPos;
        private int cyPos;
        private int x1Pos;
        private int x2Pos;
        private int x3Pos;
        private int y1Pos = 20;
        private IConsoleServices services;
        /// <summary>
        /// This holds the Tag of the node last selected in either tree view, in the form
        /// "path|shareName". It is shared by the add-folder and upload dialogs, stays empty until a
        /// node is selected, and is never cleared afterwards.
        /// </summary>
        private string selectedDir = "";
        /// <summary>
        /// This is the marker file in the application folder. firstCall reports true only while the
        /// file exists, and set_initialSettings deletes it after a successful setup.
        /// </summary>
        private string initialPath;
        private string appDir;
        /// <summary>
        /// This is the root that every share path is measured against. Folder names are derived by
        /// cutting this prefix off, and convertShares maps paths under "D:\Shares" onto it. The
        /// comparisons are case-sensitive.
        /// </summary>
        private string contentBase = "D:\\shares";
        /// <summary>
        /// This holds "\\" followed by the computer name, set in the constructor. getServerName
        /// strips the two backslashes for the log URL, and convertToPath strips the whole prefix
        /// from tree paths.
        /// </summary>
        private string contentServer = "";
        private string resources;
        /// <summary>
        /// This is true while the add-folder or edit-folder dialog is open. It makes closing that
        /// dialog hide it instead of disposing it, and it stops the tree timer from rebuilding
        /// sf1_treeview underneath the user.
        /// </summary>
        private bool folderFormActive = false;
        /// <summary>
        /// This is true while the add-client or edit-client dialog is open. client_FormClosing then
        /// turns a close into a hide.
        /// </summary>
        private bool clientFormActive = false;
        /// <summary>
        /// This is true while the upload directory dialog is open. It turns a close into a hide and
        /// keeps the tree timer away from sf4_treeview.
        /// </summary>
        private bool uploadFormActive = false;
        /// <summary>
        /// Each of these flags marks one settings area as edited since the last save.
        /// save_ServerSettings writes only the flagged areas, applies them if any flag is set, and
        /// clears all of the flags afterwards.
        /// </summary>
        private bool folderChanged = false;
        private bool navigationChanged = false;
        private bool genreChanged = false;
        private bool radioChanged = false;
        private bool uploadChanged = false;
        private bool clientChanged = false;
        /// <summary>
        /// When set, save_ServerSettings resets the server's client table before writing the client
        /// settings. While it is set, the client refresh timer and clientsHasBeenChanged leave the
        /// list alone.
        /// </summary>
        private bool clientReset = false;
        private bool portChanged = false;
        // index of genre filter start
        private int genreboxStartIndex;
        // controls
        private CustomTabPage tabPage1 = new CustomTabPage ();
        /// <summary>
        /// Each tab page holds exactly one panel, sized by define_panel. All panels are therefore
        /// the same size, which is why a builder can take its width from another page's panel.
        /// </summary>
        private Panel panel1 = new QPanel ();
        private LineBox uploadbox = new LineBox ();
        private PropertyPageSectionLabel uploadlabel = new PropertyPageSectionLabel ();
        private PropertyPageCheckBox upload1 = new PropertyPageCheckBox ();
        private TextImageLabel uploadText1 = new TextImageLabel ();
        private LineBox uploaddirbox = new LineBox ();
        private PropertyPageSectionLabel uploaddirlabel = new PropertyPageSectionLabel ();
        /// <summary>
        /// The upload list always has three rows from getUploadDirs. Each row's Name is a fixed key
        /// (Music, Photos, Videos), its Text is the localized type, its Tag is the full path, and
        /// its second column is the display folder name.
        /// </summary>
        private FancyListView uploads = new FancyListView ();
        private QButton uploadEdit = new QButton ("Edit");
        private TextImageLabel uploadText2 = new TextImageLabel ();
        // upload dialog form
        private ConsoleSubForm uploadForm = new ConsoleSubForm ();
        private LineBox sf4_contentbox = new LineBox ();
        private PropertyPageSectionLabel sf4_contentlabel = new PropertyPageSectionLabel ();
        private TextImageLabel sf4_contenttype = new TextImageLabel ();
        private LineBox sf4_folderbox = new LineBox ();
        private PropertyPageSectionLabel sf4_folderlabel = new PropertyPageSectionLabel ();
        private TextImageLabel sf4_content = new TextImageLabel ();
        /// <summary>
        /// This tree lists the server shares for choosing an upload folder. The tree timer rebuilds
        /// it only when the upload feature is on and the dialog is closed.
        /// </summary>
        private TreeView sf4_treeview = new TreeView ();
        private TextImageLabel sf4_Text1 = new TextImageLabel ();
        private TextImageLabel uploadErrorText = new TextImageLabel ();
        private QButton sf4_ok = new QButton ("OK");
        private QButton sf4_cancel = new QButton ("Cancel");

        private CustomTabPage tabPage2 = new CustomTabPage ();
        private Panel panel2 = new QPanel ();
        private LineBox radiobox = new LineBox ();
        private PropertyPageSectionLabel radiolabel = new PropertyPageSectionLabel ();
        private PropertyPageCheckBox radio = new PropertyPageCheckBox ();
        private TextImageLabel iradioText1 = new TextImageLabel ();
        private LineBox genrebox = new LineBox ();
        private PropertyPageSectionLabel genrelabel = new PropertyPageSectionLabel ();
        private PropertyPageCheckBox genrefilter1 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter2 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter3 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter4 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter5 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter6 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter7 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter8 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter9 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter10 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter11 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter12 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter13 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter14 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter15 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter16 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter17 = new PropertyPageCheckBox ();
        private PropertyPageCheckBox genrefilter18 = new PropertyPageCheckBox ();
        private TextImageLabel iradioText2 = new TextImageLabel ();
        private Line line1 = new Line ();

        private CustomTabPage tabPage3 = new CustomTabPage ();
        private Panel panel3 = new QPanel ();
        /// <summary>
        /// This is the list of shared folders. Each item's Tag is the full path, and its ImageIndex
        /// encodes both the content type and the enabled state, and saveFolders reads the server
        /// configuration back out of exactly those two fields.
        /// </summary>
        private FancyListView folders = new FancyListView ();
        private QButton folderAdd = new QButton ("Add");
        private QButton folderRemove = new QButton ("Remove");
        private QButton folderEdit = new QButton ("Edit");

        private TextImageLabel folderText1 = new TextImageLabel ();
        private TextImageLabel folderErrorText = new TextImageLabel ();
        private LineBox navigationBox = new LineBox ();
        private PropertyPageSectionLabel navigationLabel = new PropertyPageSectionLabel ();
        /// <summary>
        /// The navigation combo box exists on the page only when whsCustom.navigationTreeC is true.
        /// Its three entries map to server tree modes 1 to 3.
        /// </summary>
        private WizardPageComboBox navigation = new WizardPageComboBox ();

        // add folder form
        private ConsoleSubForm folderForm = new ConsoleSubForm ();
        private LineBox sf1_contentbox = new LineBox ();
        private PropertyPageSectionLabel sf1_contentlabel = new PropertyPageSectionLabel ();

        private PropertyPageGroupBox sf1_contentgroup = new PropertyPageGroupBox ();
        private QRadioButton sf1_content1 = new QRadioButton ();
        private QRadioButton sf1_content2 = new QRadioButton ();
        private QRadioButton sf1_content3 = new QRadioButton ();
        private QRadioButton sf1_content4 = new QRadioButton ();


        private LineBox sf1_folderbox = new LineBox ();
        private PropertyPageSectionLabel sf1_folderlabel = new PropertyPageSectionLabel ();
        /// <summary>
        /// This is the share tree in the add-folder dialog. Its node icons come from
        /// get_folderImageIndex, so they follow the current folder list rather than the server.
        /// </summary>
        private TreeView sf1_treeview = new TreeView ();
        private QButton sf1_ok = new QButton ("OK");
        private QButton sf1_cancel = new QButton ("Cancel");
        private TextImageLabel sf1_Text1 = new TextImageLabel ();
        private TextImageLabel sf1_Text2 = new TextImageLabel ();
        private TextImageLabel folderAddErrorText = new TextImageLabel();

        // properties form for shared folder
        private ConsoleSubForm folderEditForm = new ConsoleSubForm ();
        private LineBox sf5_contentbox = new LineBox ();
        private PropertyPageSectionLabel sf5_contentlabel = new PropertyPageSectionLabel ();

        private PropertyPageGroupBox sf5_contentgroup = new PropertyPageGroupBox ();
        private QRadioButton sf5_content1 = new QRadioButton ();
        private QRadioButton sf5_content2 = new QRadioButton ();
        private QRadioButton sf5_content3 = new QRadioButton ();
        private QRadioButton sf5_content4 = new QRadioButton ();

        private LineBox sf5_folderbox = new LineBox ();
        private PropertyPageSectionLabel sf5_folderlabel = new PropertyPageSectionLabel ();
        private QButton sf5_ok = new QButton ("OK");
        private QButton sf5_cancel = new QButton ("Cancel");
        private TextImageLabel sf5_Text1 = new TextImageLabel ();
        private TextImageLabel sf5_Text2 = new TextImageLabel ();

        private CustomTabPage tabPage4 = new CustomTabPage ();
        private Panel panel4 = new QPanel ();
        /// <summary>
        /// This is the list of media receivers. Each item's Tag holds the server's client index as
        /// a string, and ImageIndex 0 or 1 shows whether the client is enabled or disabled.
        /// </summary>
        private FancyListView clients = new FancyListView ();
        private QButton clientAdd = new QButton ("Add");
        private QButton clientEdit = new QButton ("Edit");
        private TextImageLabel clientText1 = new TextImageLabel ();
        private TextImageLabel clientErrorText = new TextImageLabel ();
        private LineBox autobox = new LineBox ();
        private PropertyPageSectionLabel autolabel = new PropertyPageSectionLabel ();
        private PropertyPageCheckBox auto = new PropertyPageCheckBox ();
        private TextImageLabel autoText = new TextImageLabel ();
        /// <summary>
        /// This button removes the selected client on the server immediately, through reset_Click,
        /// instead of waiting for Apply.
        /// </summary>
        private QButton reset = new QButton ("remove");

        // client services form
        private ConsoleSubForm clientForm = new ConsoleSubForm ();
        private LineBox sf2_clientbox = new LineBox ();
        private PropertyPageSectionLabel sf2_clientlabel = new PropertyPageSectionLabel ();
        private TextImageLabel sf2_macText = new TextImageLabel ();
        private PropertyPageEditableTextBoxField sf2_mac = new PropertyPageEditableTextBoxField ();
        private TextImageLabel sf2_nameText = new TextImageLabel ();
        /// <summary>
        /// The description list is filled once from nameName when the dialog is built. A selected
        /// entry is mapped back to a table ID by its position in nameName.
        /// </summary>
        private WizardPageListBox sf2_name = new WizardPageListBox();
        private QButton sf2_ok = new QButton ("OK");
        private QButton sf2_cancel = new QButton ("Cancel");
        private TextImageLabel sf2_Text1 = new TextImageLabel ();
        private TextImageLabel clientAddErrorText = new TextImageLabel();

        // properties form for single client
        private ConsoleSubForm clientEditForm = new ConsoleSubForm ();
        private LineBox sf3_clientbox = new LineBox ();
        private PropertyPageSectionLabel sf3_clientlabel = new PropertyPageSectionLabel ();
        private TextImageLabel sf3_macText = new TextImageLabel ();
        private PropertyPageEditableTextBoxField sf3_mac = new PropertyPageEditableTextBoxField ();
        private TextImageLabel sf3_nameText = new TextImageLabel ();
        private WizardPageListBox sf3_name = new WizardPageListBox ();
        private QButton sf3_save = new QButton ("OK");
        private QButton sf3_cancel = new QButton ("Cancel");
        private TextImageLabel sf3_Text1 = new TextImageLabel ();
        private TextImageLabel clientEditErrorText = new TextImageLabel();

        // index in clients Item list
        private int clientItemIndex = -1;
        // index to compare with indexes in server config file
        private int clientIndex = -1;
        // list of added clients
        private ArrayList clientAdded;
        private ArrayList clientIp;
        private ArrayList clientID;
        private ArrayList clientTName;
        private ArrayList clientEnabled;
        /// <summary>
        /// These are table IDs, kept index-aligned with nameName. readNames fills both lists, and
        /// the add and edit handlers use nameID[i] as the ID for the description nameName[i].
        /// </summary>
        private ArrayList nameID;
        /// <summary>
        /// These are the client description names shown in both client dialogs, in the same order
        /// as nameID.
        /// </summary>
        private ArrayList nameName;
        // tree array
        private ArrayList tree = null;
        // call back from refresh timer: apply changed to server 
        public bool applyChanges = false;
        public bool saveServerSettings = false;

        // troubleshooting
        private CustomTabPage tabPage5 = new CustomTabPage ();
        private Panel panel5 = new QPanel ();
        /// <summary>
        /// This button toggles logging on the server, and its caption switches between the
        /// translated "create log" and "stop log" texts to match the server state.
        /// </summary>
        private QButton tbutton1 = new QButton ("Create log file");
        private QButton tbutton2 = new QButton ("View log file");
        /// <summary>
        /// This button starts a database rebuild. It stays disabled until GetStatus finds the
        /// server no longer updating its database.
        /// </summary>
        private QButton tbutton3 = new QButton ("Rebuild Database");
        private QButton tbutton4 = new QButton ("Reset to defaults");
        private TextImageLabel logText = new TextImageLabel ();
        private TextImageLabel rebuildText = new TextImageLabel ();
        private TextImageLabel resetText = new TextImageLabel ();
        private LineBox portBox = new LineBox ();
        private PropertyPageSectionLabel portLabel = new PropertyPageSectionLabel ();
        private TextImageLabel sf6_portText = new TextImageLabel ();
        private PropertyPageEditableTextBoxField sf6_port = new PropertyPageEditableTextBoxField ();
        private TextImageLabel portText = new TextImageLabel ();
        private LineBox logBox = new LineBox ();
        private PropertyPageSectionLabel logLabel = new PropertyPageSectionLabel ();
        private LineBox rebuildBox = new LineBox ();
        private PropertyPageSectionLabel rebuildLabel = new PropertyPageSectionLabel ();
        private LineBox resetBox = new LineBox ();
        private PropertyPageSectionLabel resetLabel = new PropertyPageSectionLabel ();
        /// <summary>
        /// This spinner is shown while a database rebuild runs and hidden by GetStatus once the
        /// server reports that the update has finished.
        /// </summary>
        private WizardPageStatePictureBox workingIcon = new WizardPageStatePictureBox ();
        /// <summary>
        /// Five seconds after a rebuild starts, this timer calls GetStatus, which re-arms it for as
        /// long as the database is still updating.
        /// </summary>
        private Timer statusTimer = new Timer ();
        /// <summary>
        /// This one-shot timer fires five seconds after resetToDefaults, to write the upload
        /// folders again and reload the UI.
        /// </summary>
        private Timer resetTimer = new Timer ();
        /// <summary>
        /// This timer refreshes the client list every 8 seconds once startRefreshClientTimer is
        /// called. Each tick stops it and starts it again.
        /// </summary>
        private Timer refreshClientTimer = new Timer ();
        /// <summary>
        /// This one-shot timer hides every error label 3 seconds after any handler shows one.
        /// </summary>
        private Timer textTimer = new Timer ();
        /// <summary>
        /// While the server is reported down, this timer polls every 5 seconds until the server
        /// answers.
        /// </summary>
        public Timer serverTimer = new Timer ();
        /// <summary>
        /// After tbutton4 starts a stopped server, this timer polls every 2 seconds and runs
        /// resetToDefaults once the server is up.
        /// </summary>
        public Timer startServerTimer = new Timer ();
        private TextImageLabel resetDoneText = new TextImageLabel ();
        private QRadioButton rb = new QRadioButton ();
        // server
        public pvConnectServer.control myServerControl = new pvConnectServer.control ();
        /// <summary>
        /// This timer retries set_initialSettings every 5 seconds while the server still reports
        /// version "--".
        /// </summary>
        private Timer initialTimer = new Timer ();
        /// <summary>
        /// This timer drives checkContentDirs and the share tree rebuilds: first after 1 second,
        /// then every 30 seconds.
        /// </summary>
        private Timer treeTimer = new Timer ();
        /// <summary>
        /// This flag starts as true. serverIsNotRunning clears it and ServerTimerEventProcessor
        /// sets it again. While it is false, getClients, clientsHasBeenChanged and the
        /// troubleshooting log and rebuild buttons do nothing.
        /// </summary>
        public bool serverIsRunning = true;
        /// <summary>
        /// This guards startTreeTimer, so at most one tree timer cycle is pending at a time.
        /// </summary>
        private bool treeTimerActive = false;

        // Time informations
        private DateTime lastCall = DateTime.MinValue;
        /// <summary>
        /// Most controls use the normal font, and only define_line uses the bold one.
        /// </summary>
        private Font fontDefaultBold = new Font ("Arial", 8, FontStyle.Bold, GraphicsUnit.Point, 0);
        private Font fontDefaultNormal = new Font ("Arial", 8, FontStyle.Regular, GraphicsUnit.Point, 0);

/// <summary>
/// This stays true until a successful applyChanges during setup. While it is true, each "--" retry
/// in set_initialSettings re-reads the ini file and refreshes all captions.
/// </summary>
private bool firstCallOfInitialSettings = true;
/// <summary>
/// When this is false, the next change event is treated as programmatic: it does not set a change
/// flag or enable Apply. Each handler sets the flag back to true, so a loader must clear it before
/// every assignment that can fire an event.
/// </summary>
private bool changedByUser = true;

// --------------------------------------------------------------------------------------------------
//   Initialize the control
// --------------------------------------------------------------------------------------------------
public MyControl(int width, int height, IConsoleServices service)
{
      // Any exception here leaves the control partly built. It is only logged, so later calls can
      // find lists empty or controls unplaced.
      try
   {
       this.width = width;
      this.height = height;
      services = service;
        // The UNC prefix "\\name" is used by getServerName (which strips the backslashes) and by
        // convertToPath (which strips it from tree paths). A missing registry key or value makes
        // this throw, and the exception is only logged, leaving the control partly built.
        Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\ControlSet001\\Control\\ComputerName\\ActiveComputerName");
        contentServer = "\\\\" +  regkey.GetValue("ComputerName").ToString() ;
      // This is the installed UI culture, not the current user's culture, so the localized folder
      // names follow the operating system's language.
      installedLanguage = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
      // The application folder from this key is where the first-run marker file and the help file
      // sources live, and copyHelpFiles builds its paths from it.
      RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TwonkyMedia\\AppDir");
      appDir = rk.GetValue("dir").ToString();
      initialPath = appDir + "\\initial.txt";
      resources = appDir + "\\resources";
       // The lists are created before readNames, which clears and fills nameID and nameName. The
       // client dialogs built later read those lists to fill their description boxes.
       clientAdded = new ArrayList ();
       clientIp = new ArrayList ();
       clientID = new ArrayList ();
       clientTName = new ArrayList ();
       clientEnabled = new ArrayList ();
       nameID = new ArrayList ();
       nameName = new ArrayList ();
       tree = new ArrayList ();
       // readNames must run before Form_AddClient and Form_EditClient, because getNames and
       // getNamesEdit copy nameName into the list boxes only once.
       readNames ();
       int pageIndex = 0;
       // These timer handlers are attached here once. The intervals are set and the timers started
       // elsewhere, each time they are needed.
       initialTimer.Tick += new EventHandler (InitialTimerEventProcessor);
       serverTimer.Tick += new EventHandler (ServerTimerEventProcessor);
       startServerTimer.Tick += new EventHandler (StartServerTimerEventProcessor);
       treeTimer.Tick += new EventHandler (TreeTimerEventProcessor);
       treeTimerActive = false;

       // shared folder tab !
      define_page (tabPage3, whsCustom.folderTabNameC(), pageIndex, width, height);
      add_controlsToPage3 (width, height);
       pageIndex++;
       // The radio tab is always placed at index 1, directly after the folder tab. The tabs that
       // follow use the running pageIndex, so the order stays consecutive.
       if (whsCustom.internetRadioC ()) {
            define_page (tabPage2, whsCustom.radioTabNameC(), 1, width, height);
            add_controlsToPage2 (width, height);
            pageIndex++;
        }
       // client tab !
      define_page (tabPage4, whsCustom.clientTabNameC(), pageIndex, width, height);
      add_controlsToPage4 (width, height);
       pageIndex++;
       // add upload tab if allowed
        if (whsCustom.uploadC())
        {
             define_page (tabPage1, whsCustom.uploadTabNameC(), pageIndex, width, height);
             add_controlsToPage1 (width, height);
             pageIndex++;
        }
       // troubleshooting tab
       define_page (tabPage5, whsCustom.troubleTabNameC(), pageIndex, width, height);
       add_controlsToPage5 (width, height);
       pageIndex++;
       // define dialogs
       Form_AddFolder();
       Form_EditFolder();
       Form_AddClient ();
       Form_EditClient ();
       Form_EditUpload ();
       // setText runs last because it writes the captions of every page and dialog and re-anchors
       // the right-aligned buttons to their translated widths.
       setText();
       changedByUser = true;
   }
   catch(Exception e)
   {
      logmessage(DateTime.Now + " Settings - error in class MyControl " + e);
   }

}



/////////////////////////////////////////////////////////////////////////////
//   Add upload controls to tab page 1
/////////////////////////////////////////////////////////////////////////////
private void add_controlsToPage1 (int width, int height)
{
    // Upload page: an enable checkbox box at the top, and below it the three upload directory rows
    // with an Edit button, a help text and a hidden error label.
    define_panel (panel1, "panel1", width, height);
   tabPage1.Controls.Add(panel1);
      tabindex = 1;
      cxPos = 10;
      cyPos = 20;
   //  upload
      define_linebox (uploadbox, "uploadbox", cxPos, cyPos, panel1.Width-2*cxPos, 95, BorderStyle.None, tabindex);

      // The section label sits at the same position as its box, so it appears as the box title.
      // The same pattern is used on every page.
      define_sectionlabel (uploadlabel, "uploadlabel", "Upload", cxPos, cyPos, tabindex);
      x1Pos = 20;
      x2Pos = 130;
      // ---- checkbox
      y1Pos = 20;
      define_checkbox (upload1, "upload1", "Enable upload", "", x1Pos, y1Pos, tabindex);
      // The handlers are attached before getUpload sets the checkbox. getUpload clears
      // changedByUser first, so that assignment does not count as an edit.
      setUploadEvents ();
      getUpload ();
      y1Pos += 20;
      define_label (uploadText1, "uploadText1", "Enable/disable upload for music, photos, videos.", x1Pos, y1Pos, uploadbox.Width-x1Pos, 60, tabindex);

      uploadbox.Controls.Add (uploadText1);
      uploadbox.Controls.Add (upload1);

      // The next box starts 10 pixels below the bottom of the upload box.
      cyPos += uploadbox.Height+10;
     //  upload dirs
     y1Pos = 20;
      // The directory box height is the panel height minus the upload box height minus 40. For
      // example, a 400-pixel panel with a 95-pixel upload box gives a 265-pixel directory box.
      define_linebox (uploaddirbox, "uploaddirbox", cxPos, cyPos, panel1.Width-2*cxPos, panel1.Height-uploadbox.Height-40, BorderStyle.None, tabindex);
      define_sectionlabel (uploaddirlabel, "uploaddirlabel", "Upload directories", cxPos, cyPos, tabindex);
      // The list is sized from panel3's width, which equals panel1's width because define_panel
      // gives every panel the same size.
      define_uploadDirs (x1Pos, y1Pos, tabindex);
      y1Pos += uploads.Height +10;
      // The box width is used as the right edge for the right-aligned Edit button.
      int xp = uploaddirbox.Width;
      define_button (uploadEdit, "uploadEdit", "Edit", true, xp, y1Pos, tabindex);

       y1Pos += 20;
       define_label (uploadText2, "uploadText2", "Please set for each media type the dirctory into which you like to upload your media.", x1Pos, y1Pos, uploaddirbox.Width-x1Pos, 45, tabindex);
       y1Pos += 50;
       // The error label stays hidden until uploadEdit_Click finds no row selected, and textTimer
       // hides it again after 3 seconds.
       define_label (uploadErrorText, "uploadErrorText", "Please select a directory.", x1Pos, y1Pos, uploaddirbox.Width-cxPos, 20, tabindex);
       uploadErrorText.Visible = false;
       uploadErrorText.ForeColor = Color.Red;

      uploaddirbox.Controls.Add (uploads);
      uploaddirbox.Controls.Add (uploadEdit);
      uploaddirbox.Controls.Add (uploadText2);
      uploaddirbox.Controls.Add (uploadErrorText);
      // The rows are filled after the list has its columns, because each row adds its folder name
      // as the second column.
      getUploadDirs ();
      panel1.Controls.Add (uploadlabel);
      panel1.Controls.Add (uploadbox);
      panel1.Controls.Add (uploaddirlabel);
      panel1.Controls.Add (uploaddirbox);
}

/////////////////////////////////////////////////////////////////////////////
//   Add iradio controls to tab page 2
/////////////////////////////////////////////////////////////////////////////
private void add_controlsToPage2(int width, int height)
{
   // Radio page: an enable checkbox box and a box of 18 genre checkboxes laid out three per row in
   // columns at x1Pos, x2Pos and x3Pos.
   define_panel (panel2, "panel2", width, height);
   tabPage2.Controls.Add(panel2);
      tabindex = 1;
      cxPos = 5;
      cyPos = 20;
      x1Pos = 20;
      x2Pos = 140;
      x3Pos = 260;
      // radio
      // groupbox
      y1Pos = 25;
      // The radio box is 100 pixels high, and the genre box below it is 200 pixels, enough for six
      // checkbox rows 20 pixels apart plus the help text.
      define_linebox(radiobox, "linebox2", cxPos, cyPos, panel2.Width-2*cxPos, 100, BorderStyle.None, tabindex);

      define_sectionlabel (radiolabel, "slabel2", "Internet Radio", cxPos, cyPos, tabindex);
      // checkbox
      define_checkbox(radio, "radio", "enabled", "enabled", x1Pos, y1Pos, tabindex);
      y1Pos += 20;
      // label
        define_label (iradioText1, "iradioText1", "Enable/disable Shoutcast Internet radio.", x1Pos, y1Pos, radiobox.Width-2*x1Pos, 45, tabindex);
      // The handler is attached before getRadio loads the server state, and getRadio clears
      // changedByUser for that load.
      setRadioEvent ();
      getRadio ();
      cyPos += radiobox.Height+10;
      // groupbox
       y1Pos = 25;
      define_linebox (genrebox, "genrebox", cxPos, cyPos, panel2.Width-2*cxPos, 200, BorderStyle.None, tabindex);

      // The genre boxes' start index is taken before they are added. The index-based loops in
      // getGenres and saveGenres depend on the genre checkboxes starting here and on iradioText2
      // being added last.
      genreboxStartIndex = genrebox.Controls.Count;
      define_sectionlabel (genrelabel, "genrelabel", "Genre", cxPos, cyPos, tabindex);
      // The Tag of each checkbox must equal the server's genre name. The visible text can differ,
      // as with "80's" and "80s".
      define_checkbox (genrefilter1, "genrefilter1", "Alternative", "Alternative", x1Pos, y1Pos, tabindex);
      define_checkbox (genrefilter2, "genrefilter2", "Classical", "Classical", x2Pos, y1Pos, tabindex);
      define_checkbox (genrefilter3, "genrefilter3", "80's", "80s", x3Pos, y1Pos, tabindex);
      y1Pos += 20;
      define_checkbox (genrefilter4, "genrefilter4", "Comedy", "Comedy", x1Pos, y1Pos, tabindex);
      define_checkbox (genrefilter5, "genrefilter5", "Country", "Country", x2Pos, y1Pos, tabindex);
      define_checkbox (genrefilter6, "genrefilter6", "Dance", "Dance", x3Pos, y1Pos, tabindex);
      y1Pos += 20;
      define_checkbox (genrefilter7, "genrefilter7", "Funk", "Funk", x1Pos, y1Pos, tabindex);
      define_checkbox (genrefilter8, "genrefilter8", "Jazz", "Jazz", x2Pos, y1Pos, tabindex);
      define_checkbox (genrefilter9, "genrefilter9", "Metal", "Metal", x3Pos, y1Pos, tabindex);
      y1Pos += 20;
      define_checkbox (genrefilter10, "genrefilter10", "Mixed", "Mixed", x1Pos, y1Pos, tabindex);
      define_checkbox (genrefilter11, "genrefilter11", "Pop", "Pop", x2Pos, y1Pos, tabindex);
      define_checkbox (genrefilter12, "genrefilter12", "Rap", "Rap", x3Pos, y1Pos, tabindex);
      y1Pos += 20;
      define_checkbox (genrefilter13, "genrefilter13", "RnB", "RnB", x1Pos, y1Pos, tabindex);
      define_checkbox (genrefilter14, "genrefilter14", "Rock", "Rock", x2Pos, y1Pos, tabindex);
      define_checkbox (genrefilter15, "genrefilter15", "Talk", "Talk", x3Pos, y1Pos, tabindex);
      y1Pos += 20;
      define_checkbox (genrefilter16, "genrefilter16", "Techno", "Techno", x1Pos, y1Pos, tabindex);
      define_checkbox (genrefilter17, "genrefilter17", "70's", "70s", x2Pos, y1Pos, tabindex);
      define_checkbox (genrefilter18, "genrefilter18", "World", "World", x3Pos, y1Pos, tabindex);
      y1Pos += 20;
        define_label (iradioText2, "iradioText2", "Shoutcast radio genres which shall be added to the station list.", x1Pos, y1Pos, genrebox.Width - 2 * x1Pos, 45, tabindex);

      // One handler serves all 18 genre boxes. It is attached before getGenres sets the
      // checkboxes, which clears changedByUser before each assignment.
      setGenreEvents ();
      radiobox.Controls.Add(radio);
      radiobox.Controls.Add(iradioText1);
      panel2.Controls.Add(radiolabel);
      panel2.Controls.Add(radiobox);

      // The checkboxes are added in reverse order, so genrefilter18 gets the first position. The
      // order does not matter for loading or saving, because both match by Tag.
      genrebox.Controls.Add(genrefilter18);
      genrebox.Controls.Add(genrefilter17);
      genrebox.Controls.Add(genrefilter16);
      genrebox.Controls.Add(genrefilter15);
      genrebox.Controls.Add(genrefilter14);
      genrebox.Controls.Add(genrefilter13);
      genrebox.Controls.Add(genrefilter12);
      genrebox.Controls.Add(genrefilter11);
      genrebox.Controls.Add(genrefilter10);
      genrebox.Controls.Add(genrefilter9);
      genrebox.Controls.Add(genrefilter8);
      genrebox.Controls.Add(genrefilter7);
      genrebox.Controls.Add(genrefilter6);
      genrebox.Controls.Add(genrefilter5);
      genrebox.Controls.Add(genrefilter4);
      genrebox.Controls.Add(genrefilter3);
      genrebox.Controls.Add(genrefilter2);
      genrebox.Controls.Add(genrefilter1);
      genrebox.Controls.Add (iradioText2);
      // getGenres runs only after all genre boxes and the trailing label are in the container,
      // since its loop bound depends on the label being last.
      getGenres ();
      panel2.Controls.Add(genrelabel);
      panel2.Controls.Add(genrebox);

}


/////////////////////////////////////////////////////////////////////////////
//   Add shared folder controls to tab page 3
/////////////////////////////////////////////////////////////////////////////
private void add_controlsToPage3(int width, int height)
{
   // Shared folder page: the folder list, Add, Edit and Remove buttons aligned to the list's right
   // edge, a help text, an error label, and an optional navigation box.
   define_panel (panel3, "panel3", width, height);
   tabPage3.Controls.Add(panel3);
      tabindex = 1;
      cxPos = 5;
      cyPos = 5;
      // share folder
      define_folders (cxPos, cyPos, tabindex);
      // At this point the share tree is still empty, so each folder name is formed by cutting off
      // contentBase rather than by a tree lookup.
      getFolders ();
      panel3.Controls.Add (folders);
      cyPos += folders.Height+10;
      // The buttons are placed right to left from the list's right edge with a 10-pixel gap.
      // setText repeats this once the captions are translated.
      int xp = folders.Left + folders.Width;
      define_button (folderRemove, "folderRemove", "Remove", true, xp, cyPos, tabindex);
      xp = xp - folderRemove.Width - 10;
      define_button (folderEdit, "folderEdit", "Edit", true, xp, cyPos, tabindex);
      xp = xp - folderEdit.Width - 10;
      define_button (folderAdd, "folderAdd", "Add", true, xp, cyPos, tabindex);
      cyPos +=20;
      define_label (folderText1, "folderText1", "Double click a shared folder to toggle between enabled (green light) and disabled (red light).", cxPos, cyPos, folders.Width-2*cxPos, 45, tabindex);
      cyPos += 45;
       define_label (folderErrorText, "folderErrorText", "Please select a folder.", cxPos, cyPos, folders.Width-2*cxPos, 20, tabindex);
       folderErrorText.Visible = false;
       folderErrorText.ForeColor = Color.Red;

      setFolderEvents ();
      // The navigation box exists only when the feature switch allows it. setText still translates
      // its label either way.
      if (whsCustom.navigationTreeC ()) {
         cyPos += 30;
         x1Pos = 10;
         y1Pos = 20;
         define_linebox (navigationBox, "navigationBox", cxPos, cyPos, panel3.Width-2*cxPos, 80, BorderStyle.None, tabindex);
         define_sectionlabel (navigationLabel, "navigationLabel", "Navigation tree", cxPos, cyPos, tabindex);
	   y1Pos += 10;
         define_combobox (navigation, "navigation", x1Pos, y1Pos, tabindex);
	   // The combo box is loaded before its handler is attached, so the initial selection raises
	   // no change event at all.
	   getNavigation ();
	   setNavigationEvent ();
         navigationBox.Controls.Add (navigation);
         panel3.Controls.Add (navigationLabel);
         panel3.Controls.Add (navigationBox);
      }
      // The buttons and labels are added after the list and the optional navigation box.
      panel3.Controls.Add (folderRemove);
      panel3.Controls.Add (folderAdd);
      panel3.Controls.Add (folderEdit);
      panel3.Controls.Add (folderErrorText);
      panel3.Controls.Add (folderText1);
}
// --------------------------------------------------------------------------------------------------
//  Add client controls to page 4
// --------------------------------------------------------------------------------------------------
private void add_controlsToPage4(int width, int height)
{
      // Client page: the client list, the Remove, Edit and Add buttons under it, a help text, an
      // error label, and a box with the automatic-sharing checkbox.
      define_panel (panel4, "panel4", width, height);
      tabPage4.Controls.Add(panel4);
      tabindex = 1;
      cxPos = 5;
      cyPos = 5;
      define_clients (cxPos, cyPos, tabindex);
      // If the server is down, getClients returns without filling the list, and the client refresh
      // later fills it.
      getClients ();
      panel4.Controls.Add (clients);
      cyPos += clients.Height+10;
      // The client buttons are anchored right to left from the list's right edge, like the folder
      // buttons.
      x1Pos = clients.Left + clients.Width;
      define_button (reset, "remove", "remove", true, x1Pos, cyPos, tabindex);
      x1Pos = x1Pos - reset.Width - 10;
      // setText overwrites this caption with the translated text and moves the button to fit the
      // new width.
      define_button (clientEdit, "clientEdit", "Ändern", true, x1Pos, cyPos, tabindex);
      x1Pos = x1Pos - clientEdit.Width - 10;
      define_button (clientAdd, "clientAdd", "Hinzufügen", true, x1Pos, cyPos, tabindex);
      cyPos +=20;
      define_label (clientText1, "clientText1", "Double click a media receiver to toggle between enabled (green light) and disabled (red light).", cxPos, cyPos, clients.Width-2*cxPos, 45, tabindex);
      cyPos += 45;
       define_label (clientErrorText, "clientErrorText", "Please select a receiver.", cxPos, cyPos, clients.Width-2*cxPos, 20, tabindex);
       clientErrorText.Visible = false;
       clientErrorText.ForeColor = Color.Red;


      cyPos +=30;
      x1Pos = 10;
       y1Pos = 20;
      define_linebox(autobox, "autobox", cxPos, cyPos, panel4.Width-2*cxPos, 80, BorderStyle.None, tabindex);
      define_sectionlabel (autolabel, "autolabel", "Automatic sharing", cxPos, cyPos, tabindex);
      define_checkbox(auto, "auto", "Enable sharing for new media receivers automatically.", "", x1Pos, y1Pos, tabindex);
      // The checkbox is loaded from the server before setClientEvents attaches its handler.
      // setClientEvents also attaches the textTimer and refreshClientTimer handlers, so those
      // timers work only after this page is built.
      getAutoClient();
      setClientEvents ();
      autobox.Controls.Add (auto);
      panel4.Controls.Add (autolabel);
      panel4.Controls.Add(autobox);
      panel4.Controls.Add(clientAdd);
      panel4.Controls.Add(clientEdit);
      panel4.Controls.Add(reset);
      panel4.Controls.Add(clientErrorText);
      panel4.Controls.Add(clientText1);
}

// --------------------------------------------------------------------------------------------------
//  Add page 5 - troubleshooting
// --------------------------------------------------------------------------------------------------
private void add_controlsToPage5(int width, int height)
{
      // Troubleshooting page, in four stacked boxes: database rebuild, reset to defaults, logging,
      // and HTTP port.
      define_panel (panel5, "panel5", width, height);
      tabPage5.Controls.Add(panel5);
      tabindex = 1;
      cxPos = 10;
      cyPos = 10;
      define_linebox (rebuildBox, "rebuildBox", cxPos, cyPos, panel5.Width-2*cxPos, 100, BorderStyle.None, tabindex);
      define_sectionlabel (rebuildLabel, "rebuildLabel", "Database management", cxPos, cyPos, tabindex);
      int yp = 10;
      define_label (rebuildText, "rebuildText", "Rebuild the server database. Depending on the amount of content, this might take a while.", cxPos, yp, panel5.Width-2*cxPos, 45, tabindex);
      yp += 60;
      int xp = rebuildBox.Width;
      // The rebuild button is right-aligned at the box width, and the spinner sits at the left of
      // the same row.
      define_button (tbutton3, "tbutton3", "Datenbank neu erstellen", true, xp, yp, tabindex);
      define_WorkingIcon (workingIcon, "workingIcon", cxPos, yp-15, tabindex);
      cyPos += rebuildBox.Height;

      // reset
      define_linebox (resetBox, "resetBox", cxPos, cyPos, panel5.Width-2*cxPos, 80, BorderStyle.None, tabindex);
      define_sectionlabel (resetLabel, "resetLabel", "Media server defaults", cxPos, cyPos, tabindex);
      yp = 10;
      define_label (resetText, "resetText", "Sets all media server settings to default.", cxPos, yp, panel5.Width-2*cxPos, 45, tabindex);
      // Both labels occupy the same spot. Only one is visible at a time: resetText normally, and
      // resetDoneText for 5 seconds after a reset.
      define_label (resetDoneText, "resetDoneText", "Settings have been reset.", cxPos, yp, panel5.Width-2*cxPos, 45, tabindex);
      yp += 40;
      xp = resetBox.Width;
      define_button (tbutton4, "tbutton4", "Auf Standardeinstellungen zurücksetzen", true, xp, yp, tabindex);
      yp +=10;
      cyPos += resetBox.Height;
      // log
      define_linebox (logBox, "logBox", cxPos, cyPos, panel5.Width-2*cxPos, 100, BorderStyle.None, tabindex);
      define_sectionlabel (logLabel, "logLabel", "Logging", cxPos, cyPos, tabindex);
      yp = 10;
      define_label (logText, "logText", "Click \"Create log file\" to log informations for debugging purposes. Then click the button \"view log file\" to present the content of the log file in a separate browser window.", cxPos, yp, panel5.Width-2*cxPos, 65, tabindex);
      yp += 65;
      xp = logBox.Width;
      // The View button is placed first at the right edge, and the Create button goes to its left
      // with a 10-pixel gap.
      define_button (tbutton2, "tbutton2", "Protokollierung anzeigen", true, xp, yp, tabindex);
      xp = xp - tbutton2.Width - 10;
      define_button (tbutton1, "tbutton1", "Protokollierung starten", true, xp, yp, tabindex);
      cyPos += logBox.Height;

      // port
      define_linebox (portBox, "portBox", cxPos, cyPos, panel5.Width-2*cxPos, 75, BorderStyle.None, tabindex);
      define_sectionlabel (portLabel, "portLabel", "HTTP Port", cxPos, cyPos, tabindex);
      yp = 20;
      // The port field is 50 pixels wide and right-aligned. Its caption label follows 5 pixels to
      // its right.
      define_textfield (sf6_port, "sf6_port", cxPos, yp, 50, tabindex);
      sf6_port.TextAlign = HorizontalAlignment.Right;
      define_label (sf6_portText, "sf6_portText", "Port", cxPos+sf6_port.Width+5, yp, 0, 0, tabindex);
       yp += 10;
      define_label (portText, "portText", "Set to port number of http server, set to 0 for dynamical port allocation (default port is 9000).", cxPos, yp, panel5.Width-2*cxPos, 50, tabindex);
      // TextChanged is attached before getHttpPort fills the box, and getHttpPort clears
      // changedByUser so that fill does not enable Apply.
      setTroubleshootingEvents ();
      getHttpPort ();


      rebuildBox.Controls.Add (rebuildText);
      rebuildBox.Controls.Add (tbutton3);
      rebuildBox.Controls.Add (workingIcon);
      resetBox.Controls.Add (tbutton4);
      resetBox.Controls.Add (resetText);
      resetBox.Controls.Add (resetDoneText);
      logBox.Controls.Add (logText);
      logBox.Controls.Add (tbutton1);
      logBox.Controls.Add (tbutton2);
      portBox.Controls.Add (sf6_port);
      portBox.Controls.Add (sf6_portText);
      portBox.Controls.Add (portText);

      panel5.Controls.Add (portLabel);
      panel5.Controls.Add (portBox);
      panel5.Controls.Add (logLabel);
      panel5.Controls.Add (logBox);
      panel5.Controls.Add (resetLabel);
      panel5.Controls.Add (resetBox);
      panel5.Controls.Add (rebuildLabel);
      panel5.Controls.Add (rebuildBox);
}
// --------------------------------------------------------------------------------------------------
//  Help functions
// --------------------------------------------------------------------------------------------------
private void define_page (CustomTabPage tabPage, string name, int index, int width, int height)
{
         // Every page gets the same location, padding and background. Setting Parent adds the page
         // to this tab control.
         tabPage.Location = new System.Drawing.Point(4, 22);
         tabPage.Name = name;
         tabPage.Padding = new System.Windows.Forms.Padding(3);
         tabPage.Size = new System.Drawing.Size(width, height);
         tabPage.TabIndex = index;
         tabPage.Text = name;
         tabPage.BackColor = Color.WhiteSmoke;
         tabPage.Parent = this;
}

/// <summary>
/// Each panel sits at (5, 7) and is 20 pixels narrower and 40 pixels shorter than the page. For
/// example, a 500 by 400 page gives a 480 by 360 panel.
/// </summary>
private void define_panel (Panel panel, string name, int width, int height)
{
        panel.Location = new System.Drawing.Point (5, 7);
        panel.Name = name;
        panel.Size = new System.Drawing.Size (width-20, height-40);
        panel.BackColor  = System.Drawing.Color.White;
}

/// <summary>
/// This applies the normal font, position, size and border to a box that groups related controls
/// under a section label.
/// </summary>
private void define_linebox (LineBox l, string name, int xPos, int yPos, int xSize, int ySize, BorderStyle bstyle, int tabindex)
{
      l.Font = fontDefaultNormal;
      l.Location = new System.Drawing.Point (xPos, yPos);
      l.Size = new System.Drawing.Size(xSize, ySize);
      l.Name = name;
      l.BorderStyle = bstyle;
      l.Enabled = true;
      l.TabIndex = tabindex;
      // tabindex is passed by value, so this increment affects only the local copy. All controls
      // defined in one batch get the same tab index.
      tabindex++;
}

/// <summary>
/// Section labels size themselves to their text and are placed at the same point as the box they
/// title.
/// </summary>
private void define_sectionlabel (PropertyPageSectionLabel l, string name, string text, int xPos, int yPos, int tabindex)
{
         l.Location = new System.Drawing.Point (xPos,yPos);
         l.AutoSize = true;
         l.Name = name;
         l.Text = text;
         l.TabIndex = tabindex;
         tabindex++;
}

/// <summary>
/// This styles a line in bold with brown background and orange colour at the given position and
/// size.
/// </summary>
private void define_line(Line l, string name, int xPos, int yPos, int xSize, int ySize, int tabindex)
{
      l.Font = fontDefaultBold;
      l.Location = new System.Drawing.Point (xPos, yPos);
      l.Size = new System.Drawing.Size (xSize, ySize);
      l.Name = name;
      l.BackColor = Color.Brown;
      l.BorderStyle = BorderStyle.FixedSingle;
      l.Color = Color.DarkOrange;
      l.TabIndex = tabindex;
      tabindex++;
}

/// <summary>
/// A size of 0 by 0 leaves the label free to grow to its text. Any other size becomes both the size
/// and the maximum size, so longer translated text wraps inside that area.
/// </summary>
private void define_label(TextImageLabel l, string name, string text, int xPos, int yPos, int xSize, int ySize, int tabindex)
{
      l.Font = fontDefaultNormal;
   l.Location = new System.Drawing.Point (xPos, yPos);
   l.AutoSize = true;

  if ((xSize != 0)||(ySize != 0))
   {
    l.Size = new System.Drawing.Size(xSize, ySize);
    l.MaximumSize = new Size(xSize, ySize);
   }
   l.Name = name;
   l.TextAlign = ContentAlignment.MiddleLeft;
    l.Text = text;
    l.TabIndex = tabindex;
    tabindex++;
}

/// <summary>
/// Text fields have a fixed height of 22 pixels, and only their width is given by the caller.
/// </summary>
private void define_textfield (PropertyPageEditableTextBoxField textfield, string name, int xPos, int yPos, int size, int tabindex)
{
    textfield.Font = fontDefaultNormal;
    textfield.Location = new System.Drawing.Point (xPos, yPos);
    textfield.Name = name;
    textfield.Size = new System.Drawing.Size (size, 22);
    textfield.TabIndex = tabindex;
    tabindex++;
}

/// <summary>
/// The three entries are fixed in the order the server numbers its tree modes, 1 to 3, so the
/// selected index plus 1 is the server value.
/// </summary>
private void define_combobox (WizardPageComboBox cbox, string name, int xPos, int yPos, int tabindex)
{
      cbox.DropDownStyle = ComboBoxStyle.DropDownList;
      cbox.FormattingEnabled = true;
      cbox.Items.AddRange(new object[] {"Simple navigation", "iPod-like", "Advanced navigation"});
      cbox.Location = new System.Drawing.Point(xPos, yPos);
      cbox.MaxDropDownItems = 3;
      cbox.Name = name;
      cbox.Size = new System.Drawing.Size(200, 22);
      cbox.Font = fontDefaultNormal;
      cbox.TabIndex = tabindex;
      tabindex++;
}

/// <summary>
/// Group boxes are transparent and keep their given size, because AutoSize is off.
/// </summary>
private void define_groupbox(PropertyPageGroupBox box, string name, string text, int xPos, int yPos, int xSize, int ySize, int tabindex)
{
   box.Location = new System.Drawing.Point(xPos, yPos);
   box.Name = name;
   box.Size = new System.Drawing.Size(xSize, ySize);
   box.Text = text;
   box.AutoSize = false;
   box.BackColor = Color.Transparent;
   box.TabIndex = tabindex;
   tabindex++;
}

/// <summary>
/// The Tag given here is the value that getGenres and saveGenres compare with server genre names,
/// and it is separate from the visible text.
/// </summary>
private void define_checkbox(PropertyPageCheckBox cbox, string name, string text, string tag, int xPos, int yPos, int tabindex)
{
      cbox.AutoSize = true;
      cbox.Font = fontDefaultNormal;
      cbox.Location = new System.Drawing.Point(xPos, yPos);
      cbox.Name = name;
      cbox.Size = new System.Drawing.Size(60, 17);
      cbox.Text = text;
      cbox.Tag = tag;
      cbox.UseVisualStyleBackColor = true;
      cbox.TabIndex = tabindex;
    tabindex++;
}

private void define_listbox(WizardPageListBox cbox, string name, int xPos, int yPos, int xSize, int ySize, int tabindex)
{
      cbox.BorderStyle = BorderStyle.FixedSingle;
      cbox.Location = new System.Drawing.Point(xPos, yPos);
      cbox.Name = name;
      cbox.Size = new System.Drawing.Size(xSize, ySize);
      cbox.TabIndex = tabindex;
    tabindex++;
}

/// <summary>
/// Each button sizes itself to its text. When rightAlign is false, bxPos is simply the left edge.
/// </summary>
private void define_button(QButton button, string bname, string btext, bool rightAlign, int bxPos, int byPos, int tabindex)
{
      button.Font = fontDefaultNormal;
      button.BackColor = System.Drawing.SystemColors.Control;
      button.Name = bname;
      button.Text = btext;
      button.AutoSize = true;
      if (rightAlign)
      {
         // For right alignment, bxPos is taken as the right edge. The width used is the one before
         // AutoSize recalculates for new text, so setText realigns the buttons after translation.
         button.Location = new System.Drawing.Point(bxPos - button.Width, byPos);
      }
      else
      {
         button.Location = new System.Drawing.Point(bxPos, byPos);
      }
      button.TabIndex = tabindex;
    tabindex++;
}

/// <summary>
/// Each radio button gets its own four-image list in the order music, photo, video, all. Callers
/// then pick ImageIndex 0 to 3 in that same order, which matches the content codes M, P, V and A.
/// </summary>
private void define_radiobutton(QRadioButton button, string bname, string btext, string btag, bool ischecked, int bxPos, int byPos, int tabindex)
{  
    button.Name = bname;
   button.Text = btext;
   button.Tag = btag;
   button.TextAlign = ContentAlignment.MiddleLeft;
   button.Checked = ischecked;
   button.Location = new System.Drawing.Point(bxPos, byPos);
   button.AutoSize = true;
   // add icons
   ImageList imageList1 = new System.Windows.Forms.ImageList();
   imageList1.ImageSize = new System.Drawing.Size(20, 16);
   imageList1.Images.Add(Resources.music16x16);
   imageList1.Images.Add(Resources.picture16x16);
   imageList1.Images.Add(Resources.movie16x16);
   imageList1.Images.Add(Resources.p_m_v16x16);
   button.ImageList = imageList1;
   button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
}

/// <summary>
/// Both tree views share tview_AfterSelect, so selectedDir always holds the latest selection from
/// whichever tree was used last.
/// </summary>
private void define_treeview(TreeView tview, string name, int xPos, int yPos, int xSize, int ySize, int tabindex)
{
   tview.Location = new System.Drawing.Point(xPos, yPos);
   tview.Name = name;
   tview.Size = new System.Drawing.Size(xSize, ySize);
   tview.TabIndex = tabindex;
   tview.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tview_AfterSelect);
}

/// <summary>
/// Each of the two columns gets two fifths of the list width minus 10. For example, a 480-pixel
/// list gives (470 / 5) × 2 = 188 pixels per column, which leaves room for the checkbox and status
/// icon.
/// </summary>
private void define_clients(int cxPos, int cyPos, int tabindex)
{
      clients.BorderStyle = BorderStyle.FixedSingle;
      clients.Location = new System.Drawing.Point(cxPos, cyPos);
      clients.Size = new System.Drawing.Size(panel4.Width-2*cxPos, panel4.Height-185);
      clients.Name = "clients";
      clients.View = System.Windows.Forms.View.Details;
      clients.CheckBoxes = true;
      clients.FullRowSelect = true;
   clients.Sorting = System.Windows.Forms.SortOrder.Ascending;
   clients.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
   ImageList imageList1 = new System.Windows.Forms.ImageList();
   imageList1.ImageSize = new System.Drawing.Size(18, 18);
   // Image 0 marks an enabled client and image 1 a disabled one. new_clientItem and the
   // double-click toggle rely on this order.
   imageList1.Images.Add(Resources.StatusOK);
   imageList1.Images.Add(Resources.StatusNotOK);
   clients.SmallImageList = imageList1;
   clients.Columns.Add("MAC Address", ((clients.Width-10)/5)*2, System.Windows.Forms.HorizontalAlignment.Left);
   clients.Columns.Add("Description", ((clients.Width-10)/5)*2, System.Windows.Forms.HorizontalAlignment.Left);
}

/// <summary>
/// The folder list fills the panel width minus both margins, and its height leaves 185 pixels below
/// for the buttons, texts and navigation box.
/// </summary>
private void define_folders(int cxPos, int cyPos, int tabindex)
{
      folders.BorderStyle = BorderStyle.FixedSingle;
      folders.Location = new System.Drawing.Point(cxPos, cyPos);
      folders.Size = new System.Drawing.Size(panel3.Width-2*cxPos, panel3.Height-185);
      folders.Name = "folders";
      folders.View = System.Windows.Forms.View.Details;
      folders.CheckBoxes = true;
      folders.FullRowSelect = true;
      folders.Sorting = System.Windows.Forms.SortOrder.Ascending;
      folders.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
      ImageList imageList1 = new System.Windows.Forms.ImageList();
      // Each icon is 36 by 18 pixels. The first four are the enabled images for music, photo,
      // video and all, and the last four are the matching disabled images.
      imageList1.ImageSize = new System.Drawing.Size(36, 18);
       imageList1.Images.Add(Resources.green_music);
       imageList1.Images.Add(Resources.green_photo);
       imageList1.Images.Add(Resources.green_movie);
       imageList1.Images.Add(Resources.green_all);
       imageList1.Images.Add(Resources.red_music);
       imageList1.Images.Add(Resources.red_photo);
       imageList1.Images.Add(Resources.red_movie);
       imageList1.Images.Add(Resources.red_all);
      folders.SmallImageList = imageList1;
      folders.Columns.Add("Folder", folders.Width, System.Windows.Forms.HorizontalAlignment.Left);
}

/// <summary>
/// The list is 80 pixels high for the three fixed rows. The type column is 100 pixels wide, and the
/// folder column takes the rest.
/// </summary>
private void define_uploadDirs(int cxPos, int cyPos, int tabindex)
{
      uploads.BorderStyle = BorderStyle.FixedSingle;
      uploads.Location = new System.Drawing.Point(cxPos, cyPos);
      uploads.Size = new System.Drawing.Size(panel3.Width-2*cxPos, 80);
      uploads.Name = "uploads";
      uploads.View = System.Windows.Forms.View.Details;
      uploads.CheckBoxes = true;
      uploads.FullRowSelect = true;
      uploads.Sorting = System.Windows.Forms.SortOrder.Ascending;
      uploads.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;

    uploads.Columns.Add("Content type", 100, System.Windows.Forms.HorizontalAlignment.Left);
    uploads.Columns.Add("Folder", uploads.Width-100, System.Windows.Forms.HorizontalAlignment.Left);
}

/// <summary>
/// The spinner is 46 pixels square, starts hidden and is skipped by tab navigation.
/// </summary>
private void define_WorkingIcon (WizardPageStatePictureBox box, string bname, int bxPos, int byPos, int tabindex)
{
   box.Image = Resources.colorspin;
   box.Location = new System.Drawing.Point(bxPos, byPos);
   box.Name = bname;
   box.Size = new System.Drawing.Size(46, 46);
   box.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
   box.TabIndex = tabindex;
   box.TabStop = false;
   box.Visible = false;
}

/// <summary>
/// This returns the time stored by setLastCall, or DateTime.MinValue if setLastCall has not run
/// yet.
/// </summary>
public DateTime getLastCall ()
{
    return lastCall;
}

/// <summary>
/// This records the current local time for getLastCall to return later.
/// </summary>
public void setLastCall ()
{
    lastCall = DateTime.Now;
}

/// <summary>
/// The timer is stopped first, so each tick runs once. set_initialSettings starts it again if the
/// server is still not ready.
/// </summary>
public void InitialTimerEventProcessor (Object myObject, EventArgs myEventArgs)
{
    initialTimer.Stop ();

    myServerControl.rereadIniFile ();
    set_initialSettings ();
}

/// <summary>
/// The timer is stopped first. It is restarted below only while the server is still down, so a
/// running server ends the polling.
/// </summary>
public void ServerTimerEventProcessor (Object myObject, EventArgs myEventArgs)
{
    serverTimer.Stop ();
    // While the server is down, this polls every 5 seconds. Once it is up, it marks the server
    // running and performs any apply deferred by set_initialSettings.
    if (myServerControl.getServerRunning ()) {
        serverIsRunning = true;
        if (applyChanges) {
            myServerControl.applyChanges ();
            if (firstCallOfInitialSettings) {
                firstCallOfInitialSettings = false;
            }
        }
    }
    else {
        serverTimer.Interval = 5000;
        serverTimer.Start ();
    }
}

/// <summary>
/// First-run setup. If the server is not ready, this waits; once it is ready, it writes the default
/// content folders, applies or defers the apply, reloads every page from the server and starts the
/// tree timer. Any exception is logged, and the initial timer is then not restarted.
/// </summary>
public void set_initialSettings ()
{
  try
  {
    // The version is read on every attempt, because "--" is the only signal here that the server
    // is not ready.
    string myVersion = myServerControl.getServerVersion ();
    // The installed language is passed on every attempt, before the readiness check.
    myServerControl.setInstalledLanguage (installedLanguage);

    // The server reports version "--" until it is ready. Setup is retried every 5 seconds through
    // initialTimer, and the UI texts are refreshed only on the first pass.
    if (myVersion.Equals ("--")) {
        if (firstCallOfInitialSettings) {
            myServerControl.rereadIniFile ();
            setText ();
        }
        // Checking Enabled keeps a running retry timer from being restarted, which would push the
        // next attempt further out.
        if (!initialTimer.Enabled) {
            initialTimer.Interval = 5000;
            initialTimer.Start ();
        }
    }
    else {
        // setDefaultDirs always clears the server's content folders before adding the language
        // defaults. If the server is down, the apply is deferred by setting applyChanges so
        // ServerTimerEventProcessor can do it later.
        bool changed = setDefaultDirs ();
        if (changed) {
            if (myServerControl.getServerRunning ()) {
                myServerControl.applyChanges ();
                if (firstCallOfInitialSettings) {
                    firstCallOfInitialSettings = false;
                }
            }
            else {
                applyChanges = true;
            }
        }
        // The ini file is re-read after the defaults are written, so that reReadSettings and
        // setText load the state the server now holds.
        myServerControl.rereadIniFile ();
        getServerIP ();
        getServerPort ();
        reReadSettings ();
        setText ();
        // Deleting the marker file ends first-run handling, because firstCall checks only whether
        // this file exists.
        File.Delete (initialPath);
        // The first tree build happens one second later, and TreeTimerEventProcessor then repeats
        // it every 30 seconds.
        startTreeTimer (1000);
     }
    }
        catch(Exception e)
        {
        logmessage(DateTime.Now + " Settings - initial settings: " + e);
        }
    }

/// <summary>
/// External callers use this to learn whether a tree rebuild is already scheduled.
/// </summary>
public bool getTreeTimerActive ()
{
    return treeTimerActive;
}
/// <summary>
/// The interval is given in milliseconds. A call made while a cycle is pending is ignored,
/// including its interval.
/// </summary>
public void startTreeTimer (int intervall)
{
    // This makes the timer single-shot and non-reentrant. The tick handler clears the flag and
    // re-arms for 30 seconds, so the share trees rebuild periodically.
    if (treeTimerActive) {
        return;
    }
    treeTimer.Interval = intervall;
    treeTimer.Start ();
    treeTimerActive = true;
}
/// <summary>
/// One rebuild cycle: reset the content folders if they look unconfigured, then rebuild the share
/// trees whose dialogs are closed, then schedule the next cycle.
/// </summary>
public void TreeTimerEventProcessor (Object myObject, EventArgs myEventArgs)
{
    treeTimer.Stop ();
    // Content folders are checked before the trees are rebuilt, so icons computed afterwards from
    // the folder list reflect any defaults just written.
    checkContentDirs ();
    // A tree is not rebuilt while its dialog is open, so the user's selection and expanded nodes
    // are not wiped.
    if (!folderFormActive){
        build_FolderTree (sf1_treeview);
    }
    // The upload tree is rebuilt only when the upload feature exists, because only then is its
    // page and dialog shown.
    if (!uploadFormActive&&whsCustom.uploadC())
    {
        build_FolderTree (sf4_treeview);
    }
    // The flag is cleared before rescheduling, because startTreeTimer returns at once while the
    // flag is set.
    treeTimerActive = false;
    startTreeTimer (30000);
}

/// <summary>
/// Copies the help pages and their images for five languages from the application's resources
/// folder into a web folder, overwriting existing files. One try block covers the whole loop, so
/// the first failure stops the copying of every remaining file and language.
/// </summary>
public void copyHelpFiles()
{
    var dir = appDir + @"\resources\WHS\";
    var resdir = "C:\\Inetpub\\wwwroot\\twonkymedia\\";
    var lang = new[] {"en", "de", "fr", "es", "ja"};

    try
    {
      // The destination folders are created first, because File.Copy does not create missing
      // directories.
      createHelpfileDirectories();

      foreach (var l in lang)
      {
         // Each language has a help folder and an Images subfolder below it, copied in two passes.
         string sourcedir = dir + l + @"\help\";
         string destdir = resdir + l + @"\help\";
         DirectoryInfo source = new DirectoryInfo(sourcedir);

         FileInfo[] files = source.GetFiles();
         foreach(var f in files) {
            File.Copy(sourcedir+f, destdir+f,true);
         }
         string sourcedir1 = dir + l + @"\help\Images\";
         string destdir1 = resdir + l + @"\help\Images\";
         DirectoryInfo source1 = new DirectoryInfo(sourcedir1);
         FileInfo[] files1 = source1.GetFiles();
         foreach(var f in files1) {
            File.Copy(sourcedir1+f, destdir1+f,true);
         }
      }
    }
      catch (Exception ex)
      {
      logmessage(DateTime.Now + " Settings - copy help files: " + ex);
   }
}

/// <summary>
/// Creates the web help folder with one folder per language, each holding help and help\Images.
/// Nothing is created when the top folder already exists, whatever its subfolders contain.
/// </summary>
private void createHelpfileDirectories()
{
   string destdir = "C:\\Inetpub\\wwwroot\\";
    var lang = new []{"en","de","fr","es","ja"};
    string helpdir;
    try
    {
      helpdir = destdir+"twonkymedia";
      if (Directory.Exists(helpdir) == false) {
         Directory.CreateDirectory(helpdir);
         foreach(var l in lang) {
            Directory.CreateDirectory(helpdir+"\\"+l);
            Directory.CreateDirectory(helpdir+"\\"+l+"\\help\\");
            Directory.CreateDirectory(helpdir+"\\"+l+"\\help\\Images");
         }
      }
    }
      catch (Exception ex)
      {
      logmessage(DateTime.Now + " Settings - create help directories: " + ex);
   }
}

// --------------------------------------------------------------------------------------------------
//   Shared Folders
// --------------------------------------------------------------------------------------------------
private void setFolderEvents()
{
        folders.DoubleClick += new EventHandler(this.folder_MouseDoubleClick);
        folderAdd.Click += new EventHandler(this.folderAdd_Click);
        folderRemove.Click += new EventHandler(this.folderRemove_Click);
        folderEdit.Click += new EventHandler(this.folderEdit_Click);
}

/// <summary>
/// Builds one folder row: Name is "Item" plus a number, Text is the display name, and Tag is the
/// full path that saveFolders and get_folderImageIndex read.
/// </summary>
private ListViewItem new_folderItem(string name, string folder, string path, bool status, string content)
{
      ListViewItem item = new ListViewItem();
      item.Name = name;
      item.Text = folder;
      item.Tag = path;
      try
      {
         int indx = 0;
         // The content code maps to a base image index: M=0, P=1, V=2, A=3. An unknown code keeps
         // 0 (the music image). Disabled entries add 4, so a disabled photo folder gets index 5.
         // The folder image list is ordered four green images followed by four red ones to match.
         if (content.Equals ("M")) indx = 0;
         if (content.Equals ("P")) indx = 1;
         if (content.Equals ("V")) indx = 2;
         if (content.Equals ("A")) indx = 3;
         if (!status) indx +=4;
         item.ImageIndex = indx;
         return item;
      }
      catch(Exception ex)
      {
      // If content is null, Equals throws. The row then falls back to image 0, the enabled music
      // icon, whatever status was given.
      logmessage(DateTime.Now + " Settings - new folder item: " + ex);
      item.ImageIndex = 0;
      return item;
      }
}

/// <summary>
/// Reloads the folder list from the server's content folders. Each path is rebased by convertShares
/// and turned into a display name, and entries whose name comes out empty are skipped.
/// </summary>
private void getFolders()
{
    try
    {
        folders.Items.Clear();
        ListViewItem item;
        int shareCount = myServerControl.getContentDirCount();
        // An empty server list leaves the list cleared and returns before BeginUpdate, so no
        // EndUpdate is needed.
        if (shareCount == 0) return;
        folders.BeginUpdate();
        for (int i = 0; i < shareCount; i++) {
            string folder = convertShares(myServerControl.getContentDirPath(i));
            bool status = myServerControl.getContentDirEnabled(i);
            string content = myServerControl.getContentDirtype(i);
            // The path is logged before and after name conversion for each folder.
            logmessage("getFolder 1"+folder);

            folder = convertFromPathToFolderName (folder);
            logmessage("getFolder 2"+folder);
            if (folder.Length > 0) {
                // The Tag keeps the full rebased path, and only the display text is shortened.
                string path = convertShares(myServerControl.getContentDirPath (i));
                item = new_folderItem("Item" + i.ToString(), folder, path, status, content);
                folders.Items.Add(item);
            }
        }
        folders.EndUpdate();
        folders.Refresh();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - get folders: " + ex);
   }
}

/// <summary>
/// Rebases share paths from the server onto contentBase. Every call logs the input and the result.
/// </summary>
private string convertShares (string instr)
{
    string outstr = instr;
    // Only a path starting with the exact, case-sensitive prefix "D:\Shares" and longer than those
    // 9 characters is rebased onto contentBase. For example, "D:\Shares\Music" becomes contentBase
    // + "\Music", while "D:\shares\Music" and "D:\Shares" itself are returned unchanged.
    if ((instr.Length > 9) && instr.Substring (0,9).Equals ("D:\\Shares")) {
        outstr = contentBase + instr.Substring (9);
    }
    logmessage (instr+ " " + outstr);
    return outstr;
}

/// <summary>
/// Opens the edit dialog for the first selected folder, showing its name and the radio button for
/// its current content type.
/// </summary>
private void folderEdit_Click(object sender, EventArgs e)
{
    try
    {
        // A disposed dialog cannot be shown again, so the click is ignored.
        if (folderEditForm.IsDisposed)
        {
            return;
        }
        if (folders.SelectedItems.Count == 0)
        {
            // The error label is shown for 3 seconds and then hidden by TextTimerEventProcessor.
            folderErrorText.Visible = true;
            textTimer.Interval= 3000;
            textTimer.Start ();
            return;
        }
        ListView.SelectedIndexCollection idx = folders.SelectedIndices;
        int i = idx[0];
        sf5_Text2.Text = folders.Items[i].Text;

        // The image index carries both the content type (index % 4) and the enabled state (index
        // >= 4). For example, 6 means a disabled video folder. This is why the radio buttons are
        // chosen from the pairs 0/4, 1/5, 2/6 and 3/7.
        int imgIdx = folders.Items[i].ImageIndex;
        sf5_content1.Checked = false;
        sf5_content2.Checked = false;
        sf5_content3.Checked = false;
        sf5_content4.Checked = false;
        if ((imgIdx == 0)||(imgIdx == 4)) sf5_content1.Checked = true;
        if ((imgIdx == 1)||(imgIdx == 5)) sf5_content2.Checked = true;
        if ((imgIdx == 2)||(imgIdx == 6)) sf5_content3.Checked = true;
        if ((imgIdx == 3)||(imgIdx == 7)) sf5_content4.Checked = true;

        // Setting folderFormActive makes a later close hide the dialog instead of disposing it.
        folderEditForm.Show ();
        folderEditForm.BringToFront ();
        folderFormActive = true;
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - edit folder: " + ex);
   }

}

/// <summary>
/// Removes only the first selected row from the list. The server keeps the folder until saveFolders
/// replaces the whole server list on save.
/// </summary>
private void folderRemove_Click(object sender, EventArgs e)
{
    try
    {
        if (folders.SelectedItems.Count == 0)
        {
            folderErrorText.Visible = true;
            textTimer.Interval= 3000;
            textTimer.Start ();
            return;
        }
        // Apply is enabled and the change is flagged before the row is removed, so a failure in
        // removal still leaves Apply enabled.
        services.EnableSettingsApply();
        folderChanged = true;
        ListView.SelectedIndexCollection idx = folders.SelectedIndices;
        int i = idx[0];
        folders.Items.RemoveAt(i);
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - remove folder: " + ex);
   }
}

/// <summary>
/// Opens the add-folder dialog with its error label hidden. The tree and the content choice keep
/// whatever the previous use left in them.
/// </summary>
private void folderAdd_Click(object sender, EventArgs e)
{
    try
    {
        if (folderForm.IsDisposed)
        {
            return;
        }
        folderAddErrorText.Visible = false;
        folderForm.Show ();
        folderForm.BringToFront ();
        folderFormActive = true;
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - open add folder form: " + ex);
   }
}

/// <summary>
/// Toggles the enabled state of a folder row on double-click and then refreshes the tree icons. The
/// server is not written until save.
/// </summary>
private void folder_MouseDoubleClick(object sender, EventArgs e)
{
    try
    {
        if (folders.SelectedItems.Count < 1)
        {
            return;
        }
        // The change flag and Apply are set before it is known whether any row lies under the
        // mouse.
        services.EnableSettingsApply();
        folderChanged = true;
        ListView.SelectedListViewItemCollection items = folders.SelectedItems;
        // A double-click toggles the row under the mouse, not necessarily the selected row. If
        // they differ, that row is toggled and selection moves onto it. If no row is under the
        // mouse, nothing is toggled, but the change flag has already been set.
        Point mouse = folders.PointToClient (Control.MousePosition);
        ListViewItem folder_item = folders.GetItemAt (mouse.X, mouse.Y);
        if (folder_item != null)
        {
            if (items[0].Index != folder_item.Index)
            {
                // Adding or subtracting 4 flips between the green (enabled) and red (disabled)
                // image of the same content type, keeping index % 4 unchanged.
                if (folder_item.ImageIndex < 4)
                {
                    folder_item.ImageIndex = folder_item.ImageIndex + 4;
                }
                else
                {
                    folder_item.ImageIndex = folder_item.ImageIndex - 4;
                }
                foreach (ListViewItem item in folders.Items)
                {
                    item.Selected = false;
                }
                // Selection is moved onto the toggled row, so a following Edit or Remove acts on
                // the row that just changed.
                folders.Items[folder_item.Index].Selected = true;
            }
            else
            {
                if (items[0].ImageIndex < 4)
                {
                    items[0].ImageIndex = items[0].ImageIndex + 4;
                }
                else
                {
                    items[0].ImageIndex = items[0].ImageIndex - 4;
                }
            }
        }
        folders.Refresh ();
        // The folder tree icons depend on the list's image indexes, so they are refreshed after
        // every toggle.
        updateFolderTree();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - MouseDoubleClick on shared folder:" + ex);
   }
}
// --------------------------------------------------------------------------------------------------
//   Shared Folders - dialog form
// --------------------------------------------------------------------------------------------------
private void Form_AddFolder()
{
      folderForm.Name = "AddFolder";
      folderForm.Text = "Add a shared folder";
      folderForm.Visible = false;
      folderForm.Size = new System.Drawing.Size(400, 540);
      folderForm.Location = new Point(Left, Top);
      folderForm.FormClosing += new FormClosingEventHandler(this.folder_FormClosing);
      cxPos = 10;
      cyPos = 10;

      x1Pos = 10;
      y1Pos = 10;
      tabindex = 1;
      // The folder box is 30 pixels narrower than the form minus the left margin, and 290 pixels
      // high to hold the hint and the tree.
      define_linebox (sf1_folderbox, "sf1_folderbox", cxPos, cyPos, folderForm.Width-cxPos-30, 290, BorderStyle.None, tabindex);
      define_sectionlabel (sf1_folderlabel, "sf1_folderlabel", "Select a folder", cxPos, cyPos, tabindex);

      folderForm.Controls.Add (sf1_folderlabel);
      folderForm.Controls.Add (sf1_folderbox);
      define_label (sf1_Text2, "sf1_Text2", "Browse the list of shared folders and select a folder or sub-folder to share.", x1Pos, y1Pos, sf1_folderbox.Width-x1Pos, 45, tabindex);
      // The tree starts right below the hint label, and the label's height is fixed at 45 because
      // define_label gave it that size.
      y1Pos = sf1_Text2.Top + sf1_Text2.Height;
      define_treeview (sf1_treeview, "sf1_treeview", x1Pos, y1Pos, sf1_folderbox.Width-20, sf1_folderbox.Height-70, tabindex);
      sf1_treeview.Sorted = true;
      ImageList imageList1 = new System.Windows.Forms.ImageList();
      imageList1.ImageSize = new System.Drawing.Size(18, 18);
      imageList1.Images.Add(Resources.StatusOK);
      imageList1.Images.Add(Resources.StatusNotOK);
      // The tree icon order matches get_folderImageIndex: 0 shared and enabled, 1 shared and
      // disabled, 2 unrelated, 3 a shared folder lies below.
      imageList1.Images.Add(whsCustom.notSelectedC());
      imageList1.Images.Add(Resources.Selected);
      sf1_treeview.ImageList = imageList1;

      sf1_folderbox.Controls.Add (sf1_treeview);
      sf1_folderbox.Controls.Add (sf1_Text2);

      cyPos += sf1_folderbox.Height + 10;
      x1Pos = 10;
      y1Pos = 20;

      define_linebox(sf1_contentbox, "sf1_contentbox", cxPos, cyPos,  folderForm.Width-cxPos-30, 150, BorderStyle.None, tabindex);

      define_sectionlabel (sf1_contentlabel, "sf1_contentlabel", "Content type", cxPos, cyPos, tabindex);
      define_label (sf1_Text1, "sf1_Text1", "Choose the types of media that you would like to share from the selected folder.", x1Pos, y1Pos, sf1_folderbox.Width-x1Pos, 45, tabindex);
      y1Pos = sf1_Text1.Top + sf1_Text1.Height;
      // The group is as wide as the content box minus both margins. The second column of radio
      // buttons starts at half that width.
      int xsize = sf1_contentbox.Width - 2*x1Pos;
      define_groupbox (sf1_contentgroup, "sf1_contentgroup", "", x1Pos, y1Pos, xsize, 75, tabindex);
      y1Pos = 10;
      define_radiobutton (sf1_content1, "sf1_content1", " music", "M", false, x1Pos, y1Pos, tabindex);
      sf1_content1.ImageIndex = 0;
      define_radiobutton (sf1_content2, "sf1_content2", " photos", "P", false, x1Pos + xsize/2, y1Pos, tabindex);
      sf1_content2.ImageIndex = 1;
      y1Pos += 30;
      define_radiobutton (sf1_content3, "sf1_content3", " videos", "V", false, x1Pos, y1Pos, tabindex);
      sf1_content3.ImageIndex = 2;
      // The dialog starts with "all" checked, and formFolderAdd_Click uses "all" unless another
      // type is checked.
      define_radiobutton (sf1_content4, "sf1_content4", " all", "A", true, x1Pos + xsize/2, y1Pos, tabindex);
      sf1_content4.ImageIndex = 3;
      sf1_contentgroup.Controls.Add (sf1_content1);
      sf1_contentgroup.Controls.Add (sf1_content2);
      sf1_contentgroup.Controls.Add (sf1_content3);
      sf1_contentgroup.Controls.Add (sf1_content4);
      sf1_contentbox.Controls.Add (sf1_contentgroup);
      sf1_contentbox.Controls.Add (sf1_Text1);

      folderForm.Controls.Add (sf1_contentlabel);
      folderForm.Controls.Add (sf1_contentbox);
      // The error label sits 5 pixels above the bottom of the content box, and the buttons follow
      // 25 pixels lower.
      cyPos += sf1_contentbox.Height - 5;
       define_label (folderAddErrorText, "folderAddErrorText", "The folder was already chosen.", cxPos, cyPos, sf1_contentbox.Width-2*x1Pos, 20, tabindex);
       folderAddErrorText.Visible = false;
       folderAddErrorText.ForeColor = Color.Red;
       cyPos +=25;
      // OK and Cancel are right-aligned to the content box's right edge, with Cancel at the far
      // right.
      int xp = sf1_contentbox.Left+sf1_contentbox.Width;
      define_button (sf1_cancel, "sf1_cancel", "Cancel", true, xp, cyPos, tabindex);
      sf1_cancel.Click += new EventHandler(this.formFolderCancel_Click);
      xp = xp - sf1_cancel.Width - 10;
      define_button (sf1_ok, "sf1_ok", "OK", true, xp, cyPos, tabindex);
      sf1_ok.Click += new EventHandler(this.formFolderAdd_Click);
      folderForm.Controls.Add (folderAddErrorText);
      folderForm.Controls.Add (sf1_ok);
      folderForm.Controls.Add (sf1_cancel);
}

/// <summary>
/// Builds the edit-folder dialog: a box showing the selected folder's name, a content type group
/// like the add dialog's, and OK and Cancel buttons aligned to the folder box.
/// </summary>
private void Form_EditFolder()
{
      folderEditForm.Name = "EditFolder";
      folderEditForm.Text = "Shared folder";
      folderEditForm.Visible = false;
      folderEditForm.Size = new System.Drawing.Size(400, 300);
      folderEditForm.Location = new Point(Left, Top);
      folderEditForm.FormClosing += new FormClosingEventHandler(this.folder_FormClosing);

      cxPos = 10;
      cyPos = 10;

      x1Pos = 10;
      y1Pos = 10;
      tabindex = 1;
      define_linebox (sf5_folderbox, "sf5_folderbox", cxPos, cyPos, folderEditForm.Width-cxPos-30, 50, BorderStyle.None, tabindex);

      define_sectionlabel (sf5_folderlabel, "sf5_folderlabel", "Selected folder", cxPos, cyPos, tabindex);

      folderEditForm.Controls.Add (sf5_folderlabel);
      folderEditForm.Controls.Add (sf5_folderbox);
      // The label starts empty, and folderEdit_Click fills it with the selected folder's display
      // name each time the dialog opens.
      define_label (sf5_Text2, "sf5_Text2", "", x1Pos, y1Pos, sf5_folderbox.Width-x1Pos, 45, tabindex);
      y1Pos = sf5_Text2.Top + sf5_Text2.Height;
      sf5_folderbox.Controls.Add (sf5_Text2);

      cyPos += sf5_folderbox.Height + 10;
      x1Pos = 10;
      y1Pos = 20;

      define_linebox(sf5_contentbox, "sf5_contentbox", cxPos, cyPos,  folderEditForm.Width-cxPos-30, 150, BorderStyle.None, tabindex);

      define_sectionlabel (sf5_contentlabel, "sf5_contentlabel", "Content type", cxPos, cyPos, tabindex);
      define_label (sf5_Text1, "sf5_Text1", "Choose the types of media that you would like to share.", x1Pos, y1Pos, sf5_folderbox.Width-x1Pos, 45, tabindex);
      y1Pos = sf5_Text1.Top + sf5_Text1.Height;
      int xsize = sf5_contentbox.Width - 2*x1Pos;
      define_groupbox (sf5_contentgroup, "sf5_contentgroup", "", x1Pos, y1Pos, xsize, 75, tabindex);
      y1Pos = 10;
      define_radiobutton (sf5_content1, "sf5_content1", " music", "M", false, x1Pos, y1Pos, tabindex);
      sf5_content1.ImageIndex = 0;

      define_radiobutton (sf5_content2, "sf5_content2", " photos", "P", false, x1Pos + xsize/2, y1Pos, tabindex);
      sf5_content2.ImageIndex = 1;

      y1Pos += 30;
      define_radiobutton (sf5_content3, "sf5_content3", " videos", "V", false, x1Pos, y1Pos, tabindex);
      sf5_content3.ImageIndex = 2;
      // The default "all" check here is replaced by folderEdit_Click, which checks the button
      // matching the row's current type.
      define_radiobutton (sf5_content4, "sf5_content4", " all", "A", true, x1Pos + xsize/2, y1Pos, tabindex);
      sf5_content4.ImageIndex = 3;
      sf5_contentgroup.Controls.Add (sf5_content1);
      sf5_contentgroup.Controls.Add (sf5_content2);
      sf5_contentgroup.Controls.Add (sf5_content3);
      sf5_contentgroup.Controls.Add (sf5_content4);
      sf5_contentbox.Controls.Add (sf5_contentgroup);
      sf5_contentbox.Controls.Add (sf5_Text1);

      folderEditForm.Controls.Add (sf5_contentlabel);
      folderEditForm.Controls.Add (sf5_contentbox);
      cyPos += sf5_contentbox.Height + 10;
      // The buttons are aligned to the folder box's right edge, which has the same width as the
      // content box.
      int xp = sf5_folderbox.Left+sf5_folderbox.Width;
      define_button (sf5_cancel, "sf5_cancel", "Cancel", true, xp, cyPos, tabindex);
      sf5_cancel.Click += new EventHandler(this.formEditFolderCancel_Click);
      xp = xp - sf5_cancel.Width - 10;
      define_button (sf5_ok, "sf5_ok", "OK", true, xp, cyPos, tabindex);
      sf5_ok.Click += new EventHandler(this.formEditFolderSave_Click);
      folderEditForm.Controls.Add (sf5_ok);
      folderEditForm.Controls.Add (sf5_cancel);
}

/// <summary>
/// Rebuilds a tree view from the server's shares, four directory levels deep. Each node's icon is
/// computed from the current folder list, and each node's tag is recorded in the flat tree list.
/// </summary>
private void build_FolderTree(TreeView treeview)
{
    try
    {
        // The flat tree list is rebuilt together with the TreeView. convertFromPathToFolderName
        // and convertToPath search it, so they see only the shares found in the last build.
        tree.Clear();
        // Both the given tree view and the shared flat list are cleared. Building one tree
        // therefore drops the entries of the other tree's last build from the list.
        treeview.Nodes.Clear();

        // Collect information about existing shares.
        WHSInfoClass shareManager = new WHSInfoClass ();
        // Share information comes from WHSInfoClass, not from the media server, so the tree shows
        // all shares whether or not they are media folders.
        Array shares = shareManager.GetShareInfo();

        treeview.BeginUpdate();
        foreach (IShareInfo shareInfo in shares) {
            // The root icon is computed from the root path. If folders was not loaded yet, every
            // node gets the unrelated icon 2.
            int folderType = get_folderImageIndex (shareInfo.Path);

            TreeNode rootitem = new TreeNode (shareInfo.Name, folderType , folderType);
            // Node tags are "path|shareName". Children copy the root share name as the second
            // field, so every node can reach its share through getSelectedRootPath.
            rootitem.Tag = shareInfo.Path + "|" + shareInfo.Name;
            treeview.Nodes.Add(rootitem);
            tree.Add (rootitem.Tag.ToString());
            // The root is depth 1, so add_subDirs adds children for depths 1 to 4, that is four
            // levels below the share root.
            add_subDirs(rootitem, shareInfo.Path, 1);
        }
        treeview.EndUpdate();
        treeview.Refresh();
     }
      catch(Exception ex)
      {
      logmessage(DateTime.Now + " Settings - build folder tree:" + ex);
   }
  }

/// <summary>
/// Recursively adds subdirectory nodes below a node, each tagged with its full path and the root
/// share name taken from the parent's tag.
/// </summary>
private void add_subDirs (TreeNode node, string path, int depth)
{
    try
    {
        // Recursion stops below four levels under a share root, which limits the time taken by
        // Directory.GetDirectories on large shares. Any exception, such as access denied, is
        // logged and ends only that branch.
        if (depth > 4) {
            return;
        }
        // create a dir list of the selected dir.
        string[] list = Directory.GetDirectories(path);
        for (int i = 0; i < list.Length; i++) {
            string s = list[i];
            // An empty entry, or a tag without a share name, abandons the remaining siblings as
            // well, not just this entry.
            if (list[i].Length == 0) {
                return;
            }
            // The node name is the last backslash segment of the full path. For example,
            // "\\srv\Music\Jazz" gives "Jazz".
            string[] splitdir = s.Split('\\');
            string name = splitdir[splitdir.Length-1];
            if (name.Length == 0) {
                return;
            }
            // The share name is taken from the parent's tag, so every descendant carries the root
            // share's name.
            string tag = node.Tag.ToString();
            string[] strArray = tag.Split('|');
            if (strArray.Length < 2) {
                return;
            }
            if (strArray[1].Length == 0) {
                return;
            }

            int folderType = get_folderImageIndex(s);

            TreeNode item = new TreeNode(name, folderType, folderType);
            item.Tag = s + "|" + strArray[1];
            node.Nodes.Add(item);

            // Every node tag is added to the flat list, which convertFromPathToFolderName and
            // convertToPath search by path.
            tree.Add (item.Tag.ToString());
             add_subDirs (item, list[i], depth+1);
        }
    }
   catch(Exception ex)
   {
      logmessage (DateTime.Now + " Settings - add sub dirs:" + ex);
   }
}

/// <summary>
/// This returns a tree image index. 0 means the path is a shared folder that is enabled, 1 means
/// shared but disabled, 3 means some shared folder lies below this path, and 2 means unrelated. An
/// exact match on the item tag wins over the prefix test. The prefix test is a plain string
/// compare, so "D:\shares\Mu" also counts as a parent of "D:\shares\Music".
/// </summary>
private int get_folderImageIndex(string path)
{
    foreach (ListViewItem item in folders.Items)
    {
        if (item.Tag.Equals(path))
        {
            if (item.ImageIndex < 4)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
    foreach (ListViewItem item in folders.Items)
    {
        // The strict length check excludes an exact match, which the first loop already handled,
        // and keeps Substring within range.
        if ((path.Length < item.Tag.ToString().Length) && (item.Tag.ToString().Substring(0,path.Length).Equals(path)))
        {
            return 3;
        }
    }
    return 2;
}

/// <summary>
/// Only the add-folder tree gets its icons refreshed here. The upload tree keeps its icons until
/// the next tree timer rebuild.
/// </summary>
private void updateFolderTree()
{
    searchNode(sf1_treeview.Nodes);
}
/// <summary>
/// Recomputes each node's icon from its tag path and descends into children. A node whose tag has
/// no "|" is skipped together with its whole subtree.
/// </summary>
private void searchNode(TreeNodeCollection nodes)
{
    foreach (TreeNode node in nodes)
    {
        string tag = node.Tag.ToString();
        string[] strArray = tag.Split('|');
        if (strArray.Length >= 2)
        {
            int type = get_folderImageIndex(strArray[0]);

            node.ImageIndex = type;
            node.SelectedImageIndex = type;
            if (node.Nodes.Count > 0)
            {
                searchNode(node.Nodes);
            }
        }
    }
}

/// <summary>
/// Every selection in either tree overwrites selectedDir with that node's full tag.
/// </summary>
private void tview_AfterSelect(object sender, TreeViewEventArgs e)
{
    selectedDir = e.Node.Tag.ToString ();
}

/// <summary>
/// Returns true when the path of the current tree selection equals the Tag of an existing folder
/// row.
/// </summary>
private bool folderIsAlreadySelected()
{
    // Duplicates are found by exact string equality of paths. Different casing or a trailing
    // backslash therefore counts as a new folder.
    string p = getSelectedPath(selectedDir);
    for (int i=0; i<folders.Items.Count;i++)
    {
        string q = folders.Items[i].Tag.ToString();
        if (p.Equals(q))
        {
            return true;
        }
    }
    return false;
}

/// <summary>
/// Shared by both folder dialogs. While folderFormActive is set, a close request hides both dialogs
/// and is cancelled.
/// </summary>
private void folder_FormClosing(object sender, CancelEventArgs e)
{
    try
    {
    if (folderFormActive)
        {
            folderForm.Hide();
            folderEditForm.Hide();
            // The shared dialogs are hidden instead of closed so they can be reopened. When no
            // form is marked active, the close goes ahead and the form is disposed, which the
            // IsDisposed checks in the click handlers then guard against.
            e.Cancel = true;   // This cancels the close event.
            folderFormActive = false;
        }
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - close folder windows:" + ex);
    }
}

/// <summary>
/// Adds the folder selected in the tree as a new enabled row with the chosen content type, and
/// refreshes the tree icons. A duplicate path shows the error label and keeps the dialog open.
/// </summary>
private void formFolderAdd_Click(object sender, EventArgs e)
{
    try
    {
        // With no tree selection the dialog stays open, and stays active, so closing it hides it.
        if (selectedDir.Length == 0)
        {
            return;
        }
        // selectedDir is never cleared after an add, so pressing OK again without a new selection
        // finds the same path and shows the duplicate error.
        if (folderIsAlreadySelected())
        {
            folderAddErrorText.Visible = true;
            return;
        }
        folderFormActive = false;
        folderAddErrorText.Visible = false;
        services.EnableSettingsApply();
        folderChanged = true;
        // The row name uses the current row count. For example, with three rows the new row is
        // named "Item3".
        int count = folders.Items.Count;
        string folder = getSelectedFolder (selectedDir);
        string path = getSelectedPath (selectedDir);
        // The add dialog starts on "all" (A), and the last checked button among music, photos and
        // videos overrides it.
        string content_tag = sf1_content4.Tag.ToString ();
        if (sf1_content1.Checked)
        {
            content_tag = sf1_content1.Tag.ToString ();
        }
        if (sf1_content2.Checked)
        {
            content_tag = sf1_content2.Tag.ToString ();
        }
        if (sf1_content3.Checked)
        {
            content_tag = sf1_content3.Tag.ToString ();
        }
        // New folders always start enabled. new_folderItem turns the content code into the green
        // icon for that type.
        ListViewItem item = new_folderItem ("Item" + count.ToString(), folder, path, true, content_tag);
        folders.Items.Add (item);
        updateFolderTree();
        folderForm.Hide ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - add folder:" + ex);
   }
}

/// <summary>
/// Closes the add dialog without changes. Clearing the flag first means a later close request on
/// the hidden form is not intercepted.
/// </summary>
private void formFolderCancel_Click(object sender, EventArgs e)
{
    try
    {
        folderFormActive = false;
        folderForm.Hide ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - add folder:" + ex);
   }
}

/// <summary>
/// Writes the content type chosen in the edit dialog into the selected row's image index while
/// keeping its enabled state. For example, row image 5 (disabled photos) with videos chosen becomes
/// 4 + 2 = 6.
/// </summary>
private void formEditFolderSave_Click(object sender, EventArgs e)
{
    try
    {
        folderFormActive = false;
        services.EnableSettingsApply();
        folderChanged = true;
        ListView.SelectedIndexCollection idx = folders.SelectedIndices;
        int i = idx[0];
        int img = 3;
        int gap = 0;
        // The current enabled or disabled state (gap 0 or 4) is kept, and only the content type
        // part of the image index is replaced.
        if (folders.Items[i].ImageIndex >= 4)
        {
            gap  = 4;
        }

        // The fallback is "all", and any checked button overrides it in the order music, photos,
        // videos, all.
        string content = "A";
        if (sf5_content1.Checked)
        {
            content = sf5_content1.Tag.ToString ();
        }

        if (sf5_content2.Checked)
        {
            content = sf5_content2.Tag.ToString ();
        }
        if (sf5_content3.Checked)
        {
            content = sf5_content3.Tag.ToString ();
        }

        if (sf5_content4.Checked)
        {
            content = sf5_content4.Tag.ToString ();
        }
        if (content.Equals ("M")) { img = 0 + gap; }
        if (content.Equals ("P")) { img = 1 + gap; }
        if (content.Equals ("V")) { img = 2 + gap; }
        if (content.Equals ("A")) { img = 3 + gap; }
        // Only the list is updated. The server gets the new type when saveFolders runs on save.
        folders.Items[i].ImageIndex = img;
        folderEditForm.Hide ();
    }
     catch(Exception ex)
     {
     logmessage(DateTime.Now + " Settings - edit folder:" + ex);
   }
}

/// <summary>
/// Closes the edit dialog and leaves the row unchanged.
/// </summary>
private void formEditFolderCancel_Click(object sender, EventArgs e)
{
    try
    {
        folderFormActive = false;
        folderEditForm.Hide ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - edit folder:" + ex);
   }
}
// ---- navigation
private void setNavigationEvent ()
{
    navigation.SelectedIndexChanged += new EventHandler (this.navigation_SelectedIndexChanged);
}

/// <summary>
/// Loads the server's tree mode into the combo box. For example, server value 2 becomes index 1,
/// "iPod-like", and a server value of 0 or 7 shows index 0.
/// </summary>
private void getNavigation ()
{
    // Assigning SelectedIndex fires SelectedIndexChanged when the index changes. Clearing
    // changedByUser keeps that programmatic change from enabling Apply; the flag is set again
    // after the assignment.
    changedByUser = false;
    // The server stores the tree mode as 1 to 3, and the combo box uses 0 to 2. Out-of-range
    // values fall back to "Simple navigation". saveNavigation adds the 1 back.
    int value = myServerControl.getAutotree () -1;
    if ((value < 0)||(value>2)) {
        value = 0;
    }
    navigation.SelectedIndex = value;
    changedByUser = true;
}

/// <summary>
/// The event is counted as an edit only when changedByUser is set. The flag is set back afterwards,
/// so the next change counts again.
/// </summary>
private void navigation_SelectedIndexChanged (object sender, EventArgs e)
{
    if (changedByUser) {
        services.EnableSettingsApply ();
        navigationChanged = true;
    }
    changedByUser = true;
}


//
// local help functions
public string convertFromPathToFolderName(string path)
{
    if (path.Length == 0) {
        return "";
    }
    if (path.Length < contentBase.Length) {
        return path;
    }
    // The prefix test is case-sensitive. For example, with contentBase "D:\shares", the path
    // "D:\Shares\Music" is returned unchanged.
    if (!contentBase.Equals (path.Substring(0,contentBase.Length))) {
        return path;
    }

    // For a path that is a known tree node, the returned name starts where the share-name field
    // first appears inside the path. For "D:\shares\Music|Music" the index is 10, which gives
    // "Music". An index of 0 or a missing share name falls through to cutting off contentBase.
    for (int i = 0; i < tree.Count; i++) {
        string treeString = tree[i].ToString ();
        string[] treeArray = treeString.Split( '|');
        // The first tree entry whose path equals the input and yields a usable index decides the
        // result.
        if (treeArray[0].Equals (path)) {
            int index = treeArray[0].IndexOf (treeArray[1]);
            if ((index > 0)&&(index < path.Length)) {
                return path.Substring(index);
            }
        }
    }

   // When the path is exactly contentBase, an empty name is returned, and getFolders then skips
   // the entry. Otherwise the prefix and its separator are removed: "D:\shares\Videos\x" becomes
   // "Videos\x".
   if (path.Length == contentBase.Length) {
       return "";
   }
   return path.Substring(contentBase.Length+1);
}

/// <summary>
/// Turns a folder name back into a full path under contentBase, preferring a match that really
/// exists in the last built tree.
/// </summary>
public string convertToPath(string folder)
{
    // Lookups are tried in order: a direct child of contentBase, then a folder under
    // contentBase\Users, then any tree path ending in "\folder". If none is found,
    // contentBase\folder is returned even though it does not exist in the tree.
    string searchfolder = contentBase + "\\" + folder;
    int i;
    for (i = 0; i < tree.Count; i++) {
        string treeString = tree[i].ToString();
        string[] treeArray = treeString.Split( '|');
        if (searchfolder.Equals (treeArray[0])) {
            return contentBase + "\\" + folder;
        }
    }

    searchfolder = contentBase + "\\Users\\" + folder;
    for (i = 0; i < tree.Count; i++) {
        string treeString = tree[i].ToString();
        string[] treeArray = treeString.Split( '|');
        if (searchfolder.Equals (treeArray[0])) {
            return contentBase + "\\Users\\" + folder;
        }
    }

    string searchString = "\\" + folder;
    for (i = 0; i < tree.Count; i++) {
        string treeString = tree[i].ToString();
        string[] treeArray = treeString.Split ('|');
        int index = treeArray[0].IndexOf (searchString);
        // The second test requires the match to sit at the end of the path. For example,
        // contentServer plus "\Music\Jazz" matches the folder "Jazz" and returns contentBase plus
        // "\Music\Jazz".
        if ((index > 0) && (treeArray[0].Length - index == searchString.Length)) {
            // This strips contentServer plus one separator from the matched tree path. It assumes
            // the tree path begins with the UNC server prefix built in the constructor.
            string trimmedTree = treeArray[0].Substring(contentServer.Length+1);
            return contentBase + "\\" + trimmedTree;
        }
    }
    return contentBase +"\\"+ folder;
}

/// <summary>
/// Returns the display name for a node tag, that is the path part before "|" run through
/// convertFromPathToFolderName, or "" for an empty tag.
/// </summary>
public string getSelectedFolder(string tag)
{
    if (tag.Length == 0)
    {
        return "";
    }

    string[] strArray = tag.Split( '|');
    return convertFromPathToFolderName (strArray[0]);
}

/// <summary>
/// Returns the path part of a node tag. A tag without "|" comes back whole, and an empty tag gives
/// "".
/// </summary>
public string getSelectedPath(string tag)
{
    if (tag.Length == 0)
    {
        return "";
   }

    string[] strArray = tag.Split( '|');
    return strArray[0];
}

/// <summary>
/// Returns the share name part of a node tag, or "" when the tag is empty or has no "|".
/// </summary>
public string getSelectedRootPath(string tag)
{
    if (tag.Length == 0)
    {
        return "";
    }

    string[] strArray = tag.Split( '|');
    if (strArray.Length < 2)
    {
        return "";
    }
    return strArray[1];
}

// ---- radio
private void setRadioEvent()
{
    radio.CheckedChanged += new EventHandler(this.radio_CheckedChanged);
}

/// <summary>
/// All 18 genre checkboxes share one handler, which flags the genre area as a whole as edited.
/// </summary>
private void setGenreEvents()
{
   genrefilter1.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter2.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter3.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter4.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter5.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter6.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter7.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter8.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter9.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter10.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter11.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter12.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter13.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter14.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter15.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter16.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter17.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
   genrefilter18.CheckedChanged += new EventHandler(this.genrefilter_CheckedChanged);
}

/// <summary>
/// The flag is reset in both paths, including after an exception, so a failed handler does not
/// leave later user clicks ignored.
/// </summary>
private void radio_CheckedChanged(object sender, EventArgs e)
{
    try
    {
        if (changedByUser)
        {
            services.EnableSettingsApply();
            radioChanged = true;
        }
        changedByUser = true;
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - internetradio " + ex);
    changedByUser = true;
    }
}

/// <summary>
/// Any genre box change marks all genres as edited. saveGenres then writes every checkbox's state.
/// </summary>
private void genrefilter_CheckedChanged(object sender, EventArgs e)
{
    try
    {
        if (changedByUser)
        {
            services.EnableSettingsApply();
            genreChanged = true;
        }
        changedByUser = true;
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - internetradio - genre checkedChanged:" + ex);
    changedByUser = true;
    }
}

/// <summary>
/// Sets the radio checkbox from the server's enabled state without counting it as an edit.
/// </summary>
private void getRadio()
{
    changedByUser = false;
    if (myServerControl.getInternetRadioShoutcastEnabled ()) {
        radio.Checked = true;
    }
    else {
        radio.Checked = false;
    }
     changedByUser = true;
}
/// <summary>
/// Unchecks every genre box, then checks each box whose Tag equals the name of a genre the server
/// reports as enabled. Enabled server genres with no matching box are ignored.
/// </summary>
private void getGenres()
{
    try
    {
        // The bound excludes the last control, iradioText2, because it is added after the 18 genre
        // boxes. Every control in the range is cast to CheckBox, so anything else inserted between
        // genreboxStartIndex and the label would throw.
        for (int idx = this.genreboxStartIndex; idx < this.genrebox.Controls.Count - 1; idx++)
        {
            // changedByUser is cleared before each assignment because the CheckedChanged handler
            // sets it back to true after every event. A single clear would cover only the first
            // box that actually changes.
            changedByUser = false;
            Control control = this.genrebox.Controls[idx];
            ((CheckBox) control).Checked = false;
        }

        // The genre count and names come from the server on each load, so the checkboxes follow
        // whatever genres the server currently lists.
        int count = myServerControl.getShoutcastGenreCount();
        for (int idx = 0; idx < count; idx++)
        {
            if (myServerControl.getShoucastGenreEnabled(idx))
            {
                string text = myServerControl.getShoutcastGenreName(idx);
                for (int jdx = this.genreboxStartIndex; jdx < this.genrebox.Controls.Count - 1; jdx++)
                {
                    // Matching uses the checkbox Tag, not its visible text. This is why "80's"
                    // carries the tag "80s": the tag must equal the server's genre name exactly.
                    if (this.genrebox.Controls[jdx].Tag.Equals(text))
                    {
                        changedByUser = false;
                        Control control = this.genrebox.Controls[jdx];
                        ((CheckBox) control).Checked = true;
                        break;
                    }
                }               
            }
        }
         // The flag is set again at the end, in case the last assignment did not change a checkbox
         // and so fired no event to reset it.
         changedByUser = true;
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - get genres " + ex);
    changedByUser = true;
    }
}

// ---- upload
private void setUploadEvents()
{
   upload1.CheckedChanged +=new EventHandler(this.upload1_CheckedChanged);
   uploadEdit.Click += new EventHandler(this.uploadEdit_Click);
}

/// <summary>
/// Checking or unchecking upload sets the same uploadChanged flag as a directory change. saveUpload
/// then writes both the flag and all three directories.
/// </summary>
private void upload1_CheckedChanged(object sender, EventArgs e)
{
    try
    {
        if (changedByUser)
        {
            services.EnableSettingsApply();
            uploadChanged = true;
        }
        changedByUser = true;
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - upload " + ex);
    changedByUser = true;
    }
}

/// <summary>
/// Opens the upload directory dialog for the first selected row. The row's localized type text is
/// kept in the folder label's Tag for formEditUploadOK_Click to find the row again.
/// </summary>
private void uploadEdit_Click(object sender, EventArgs e)
{
    try
    {
        if (uploadForm.IsDisposed)
        {
            return;
        }
        if (uploads.SelectedItems.Count == 0)
        {
            uploadErrorText.Visible = true;
            textTimer.Interval= 3000;
            textTimer.Start ();
            return;
        }
        ListViewItem item = uploads.SelectedItems[0];
        string s = item.Text;
        // The Tag is separate from the label's visible text, which setTextUpload sets to the
        // translated "folder" caption.
        sf4_folderlabel.Tag = s;
        sf4_contenttype.Text = s;

        uploadForm.Show ();
        uploadForm.BringToFront ();
        uploadFormActive = true;
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - upload edit click: " + ex);
    }
}
/// <summary>
/// Sets the upload checkbox from the server without counting it as an edit. The flag is restored on
/// failure as well.
/// </summary>
private void getUpload ()
{
    try
    {
        changedByUser = false;
        if (myServerControl.getUploadEnabled ()) {
            upload1.Checked = true;
        }
        else {
            upload1.Checked = false;
        }
       changedByUser = true;
    }
    catch (Exception ex)
    {
      logmessage (DateTime.Now + " Settings - get upload: " + ex);
      changedByUser = true;
    }
}
/// <summary>
/// Rebuilds the three upload rows in the fixed order Music, Photos, Videos. For German, the first
/// row shows "Musik", the folder name derived from the server path, and keeps the raw server path
/// as its Tag.
/// </summary>
private void getUploadDirs()
{
   try
   {

      uploads.Items.Clear();
      ListViewItem item;
      // The folder name depends on the tree list. Before the first tree build it is formed by
      // cutting off contentBase.
      string f = convertFromPathToFolderName (myServerControl.getUploadMusicDir ());
      string t = getMusicDir (installedLanguage);
      item = new_uploadItem ("Music", t, f, myServerControl.getUploadMusicDir ());
      uploads.Items.Add(item);
      f = convertFromPathToFolderName(myServerControl.getUploadPictureDir ());
      t = getPictureDir (installedLanguage);
      item = new_uploadItem ("Photos", t, f, myServerControl.getUploadPictureDir ());
      uploads.Items.Add(item);
      f = convertFromPathToFolderName(myServerControl.getUploadVideoDir ());
      t = getVideoDir (installedLanguage);
      item = new_uploadItem ("Videos", t, f, myServerControl.getUploadVideoDir ());
      uploads.Items.Add(item);
   
   }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - get upload dirs: " + ex);
   }
}
/// <summary>
/// Builds one upload row: Name is the fixed key that saveUpload matches, Text the localized type,
/// Tag the full path, and the second column the folder name.
/// </summary>
private ListViewItem new_uploadItem (string name, string text, string folder, string path)
{
      ListViewItem item = new ListViewItem();
      item.Name = name;
      item.Text = text;
      item.Tag = path;
      item.SubItems.Add (folder);
      return item;
}

/// <summary>
/// Builds the upload directory dialog: a box showing the content type being edited, a box with a
/// hint and a share tree, and OK and Cancel buttons aligned to the folder box.
/// </summary>
private void Form_EditUpload ()
{
    uploadForm.Name = "EditUploadDirectory";
    uploadForm.Text = "Select upload directory";
    uploadForm.Visible = false;
    uploadForm.Size = new System.Drawing.Size (400, 380);
   uploadForm.FormClosing += new FormClosingEventHandler(this.upload_FormClosing);

   cxPos = 10;
   cyPos = 20;
   x1Pos = 10;
   y1Pos = 10;
   tabindex = 1;
   define_linebox (sf4_contentbox, "sf4_contentbox", cxPos, cyPos, uploadForm.Width-cxPos-30, 50, BorderStyle.None, tabindex);

   define_sectionlabel (sf4_contentlabel, "sf4_contentlabel", "Content type", cxPos, cyPos, tabindex);
   uploadForm.Controls.Add (sf4_contentlabel);
   uploadForm.Controls.Add (sf4_contentbox);
   define_label (sf4_contenttype, "sf4_contenttype", "", x1Pos, y1Pos, sf4_contentbox.Width-x1Pos, 45, tabindex);

   sf4_contentbox.Controls.Add (sf4_contenttype);

   cyPos += sf4_contentbox.Height+10;
   x1Pos = 10;
   y1Pos = 10;

   define_linebox (sf4_folderbox, "sf4_folderbox", cxPos, cyPos, uploadForm.Width-cxPos-30, 210, BorderStyle.None, tabindex);

   define_sectionlabel (sf4_folderlabel, "sf4_folderlabel", "Upload directory for music", cxPos, cyPos, tabindex);

   uploadForm.Controls.Add (sf4_folderlabel);
   uploadForm.Controls.Add (sf4_folderbox);
   define_label (sf4_Text1, "sf4_Text1", "Choose the folder into which you like to upload your media.", x1Pos, y1Pos, sf4_folderbox.Width-x1Pos, 45, tabindex);
   y1Pos = sf4_Text1.Top + sf4_Text1.Height;
   // The upload tree is built and refreshed only by TreeTimerEventProcessor, so it stays empty
   // until the first tree timer tick.
   define_treeview (sf4_treeview, "sf4_treeview", x1Pos, y1Pos, sf4_folderbox.Width-x1Pos, 150, tabindex);

   sf4_folderbox.Controls.Add (sf4_treeview);
   sf4_folderbox.Controls.Add (sf4_Text1);

   cyPos += sf4_folderbox.Height+10;
   int xp = sf4_folderbox.Left+sf4_folderbox.Width;
   define_button (sf4_cancel, "sf4_cancel", "Cancel", true, xp, cyPos, tabindex);
   sf4_cancel.Click += new EventHandler(this.formEditUploadCancel_Click);
   xp = xp - sf4_cancel.Width - 10;
   define_button (sf4_ok, "sf4_ok", "OK", true, xp, cyPos, tabindex);
   sf4_ok.Click += new EventHandler(this.formEditUploadOK_Click);

   uploadForm.Controls.Add (sf4_ok);
   uploadForm.Controls.Add (sf4_cancel);
}


/// <summary>
/// Closes the upload dialog without changes. The flag is cleared after hiding, so a close request
/// during the hide is still intercepted.
/// </summary>
private void formEditUploadCancel_Click(object sender, EventArgs e)
{
    try
    {
        uploadForm.Hide ();
        uploadFormActive = false;
    }
    catch (Exception ex)
    {
      logmessage (DateTime.Now + " Settings - edit upload directory (cancel): " + ex);
   }
}

/// <summary>
/// Writes the tree selection into the upload row being edited: its Tag gets the full path and its
/// second column the display name. The server gets these paths only when saveUpload runs.
/// </summary>
private void formEditUploadOK_Click(object sender, EventArgs e)
{
    try
    {
        // With no selection in either tree, OK does nothing and the dialog stays open.
        if (selectedDir.Length == 0)
        {
            return;
        }
        services.EnableSettingsApply();
        uploadChanged = true;
        int count = uploads.Items.Count;
        // selectedDir is shared with the add-folder tree, so a node chosen there earlier is used
        // here if the upload tree was not clicked.
        string folder = getSelectedFolder (selectedDir);
        string path = getSelectedPath (selectedDir);
        string type = sf4_folderlabel.Tag.ToString();
        for (int i = 0; i < count;i++) // find type
        {
            // The row is found by its localized visible text, which uploadEdit_Click stored in
            // sf4_folderlabel.Tag.
            if (uploads.Items[i].Text.Equals (type))
            {
                uploads.Items[i].Tag = path;
                uploads.Items[i].SubItems[1].Text = folder;
                break;
            }
        }
        uploadForm.Hide ();
        uploadFormActive = false;
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - edit upload directory (ok): " + ex);
    }
}

/// <summary>
/// The close is cancelled and turned into a hide only while the dialog is marked active. Otherwise
/// the form closes normally.
/// </summary>
private void upload_FormClosing(object sender, CancelEventArgs e)
{
    try
    {
    if (uploadFormActive)
        {
            uploadForm.Hide();
            e.Cancel = true;   // This cancels the close event.
            uploadFormActive = false;
        }
    }
        catch(Exception ex)
        {
        logmessage(DateTime.Now + " Settings - close upload window:" + ex);
        }
    }

// ---- client
private void setClientEvents()
{
   clients.DoubleClick += new EventHandler(this.clients_MouseDoubleClick);
   clientAdd.Click += new EventHandler(this.clientAdd_Click);
   clientEdit.Click += new EventHandler(this.clientEdit_Click);
   reset.Click += new EventHandler(this.reset_Click);
   auto.CheckedChanged += new EventHandler(this.auto_CheckedChanged);
    textTimer.Tick += new EventHandler(TextTimerEventProcessor);
   refreshClientTimer.Tick += new EventHandler(RefreshClientTimerEventProcessor);
}

/// <summary>
/// Builds one client row: Text is the MAC address, Tag the server index as a string, image 0 or 1
/// for enabled or disabled, and the description as the second column.
/// </summary>
private ListViewItem new_clientItem(string name, string mac, string index, bool status, string text)
{
      ListViewItem item = new ListViewItem();
      item.Name = name;
      item.Text = mac;
      item.Tag = index;
      if(status)
      {
         item.ImageIndex = 0;
      }
      else
      {
         item.ImageIndex = 1;
      }
      item.SubItems.Add(text);
      return item;
}

/// <summary>
/// Removes the selected client from the server right away, reloads the list and reselects the same
/// row position. The change flag set here pauses the client refresh until the next save.
/// </summary>
private void reset_Click(object sender, EventArgs e)
{
    try
    {
        if (clients.SelectedItems.Count == 0)
        {
            clientErrorText.Visible = true;
            textTimer.Interval= 3000;
            textTimer.Start ();
            return;
        }
        services.EnableSettingsApply();
        clientChanged = true;
        ListViewItem item0 = clients.SelectedItems[0];
        // The item tag holds the server's client index, which can differ from the row index
        // because clients whose state is not OK are skipped and the list is sorted. The server
        // call needs the tag, while reselection uses the row.
        clientIndex = Convert.ToInt32 (item0.Tag);
        clientItemIndex = item0.Index;

        myServerControl.removeConnectedClient (clientIndex);
        getClients ();
        // After removal the list is one shorter, so a selection that was on the last row moves up
        // one. If the list is now empty, nothing is selected.
        if (clientItemIndex >= clients.Items.Count) {
            clientItemIndex--;
        }
        if (clientItemIndex < 0) {
            return;
        }
        clients.Items[clientItemIndex].Selected = true;
        clients.TopItem = clients.Items[clientItemIndex];
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - delete client:" + ex);
   }
}

/// <summary>
/// Opens the add-client dialog with an empty MAC field and focus in it. The description selection
/// from the previous use is kept.
/// </summary>
private void clientAdd_Click(object sender, EventArgs e)
{
    if (clientForm.IsDisposed)
    {
            return;
    }
    sf2_mac.Text = "";
    clientForm.Show ();
    clientForm.BringToFront ();
    sf2_mac.Focus ();
    clientFormActive = true;
}

/// <summary>
/// Opens the edit dialog for the first selected client, with its MAC address filled in and its
/// current description selected and scrolled into view.
/// </summary>
private void clientEdit_Click(object sender, EventArgs e)
{
    try
    {
    if (clientEditForm.IsDisposed)
    {
            return;
    }
    if (clients.SelectedItems.Count == 0)
    {
        clientErrorText.Visible = true;
        textTimer.Interval= 3000;
        textTimer.Start ();
        return;
    }
    ListViewItem item0 = clients.SelectedItems[0];
    clientIndex = Convert.ToInt32 (item0.Tag);
    clientItemIndex = item0.Index;
    sf3_mac.Text = item0.Text;
    string cname = item0.SubItems[1].Text;
    // If no description matches the row's text, the list keeps whatever selection it had from
    // before.
    for (int i=0; i< sf3_name.Items.Count;i++)
    {
        string sname = sf3_name.Items[i].ToString ();
        if (sname.Equals (cname))
        {
            sf3_name.SelectedIndex = i;
            sf3_name.TopIndex = i;
            break;
        }
    }

    clientEditForm.Show ();
    clientEditForm.BringToFront ();
    sf3_mac.Focus ();
    clientFormActive = true;

    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - client - edit click:" + ex);
   }
}

/// <summary>
/// Toggles the selected client's enabled state in both the list icon and the server's pending
/// settings, to be applied on the next save. Unlike folders, this toggles the selected row, not the
/// row under the mouse.
/// </summary>
private void clients_MouseDoubleClick(object sender, EventArgs e)
{
    try
    {
        // Apply is enabled and the client flag set even when nothing is selected. The flag then
        // pauses the client refresh until save.
        services.EnableSettingsApply();
        clientChanged = true;
        if (clients.SelectedItems.Count < 1)
        {
            return;
        }
        ListView.SelectedListViewItemCollection items = clients.SelectedItems;
        int ind = Convert.ToInt32(items[0].Tag.ToString());

        if (items[0].ImageIndex == 0)
        {
            items[0].ImageIndex = 1;
            myServerControl.setConnectedClientEnabled (ind, false);
        }
        else
        {
            items[0].ImageIndex = 0;
            myServerControl.setConnectedClientEnabled (ind, true);
        }
        clients.Refresh ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - clients - MouseDoubleClick:" + ex);
   }
}
/// <summary>
/// Changing automatic sharing flags the client area. saveClients writes the checkbox state on save.
/// </summary>
private void auto_CheckedChanged(object sender, EventArgs e)
{
    try
    {
        if (changedByUser)
        {
            services.EnableSettingsApply();
            clientChanged = true;
        }
        changedByUser = true;
    }
    catch (Exception ex)
    {
        logmessage (DateTime.Now + " Settings - clients " + ex);
        changedByUser = true;
    }
}
/// <summary>
/// Reloads the client list from the server when the server is running, keeping the server index of
/// each listed client in its Tag.
/// </summary>
private void getClients()
{
    // If the server has been marked down, this returns without retrying. serverIsNotRunning starts
    // the 5-second server timer, which sets serverIsRunning back once the server answers.
    if (!serverIsRunning) {
        return;
    }
    if (!myServerControl.getServerRunning ()) {
        serverIsNotRunning ();
        return;
    }
    clients.BeginUpdate();
    clients.Items.Clear();
    // A row exists only for clients reporting state OK, and each row's tag keeps the server index
    // i. Row count can therefore be lower than getConnectedClientCount.
    int clientCount = myServerControl.getConnectedClientCount ();
    for (int i = 0; i < clientCount; i++) {
        if (myServerControl.getConnectedClientStateOK (i)) {
            ListViewItem item = new_clientItem ("Item" + i.ToString(), myServerControl.getConnectedClientMAC (i),
                i.ToString(), myServerControl.getConnectedClientEnabled (i), myServerControl.getClientTableName (myServerControl.getConnectedClientID (i)));
            clients.Items.Add (item);
        }
    }
    clients.EndUpdate();
    clients.Refresh();
}
/// <summary>
/// Sets the automatic sharing checkbox from the server without counting it as an edit.
/// </summary>
private void getAutoClient()
{
    try
    {
        changedByUser = false;
        if (myServerControl.getClientAutoenable ()) {
            auto.Checked = true;
        }
        else {
            auto.Checked = false;
        }
        auto.Refresh ();
        changedByUser = true;
    }
    catch (Exception ex)
    {
        logmessage (DateTime.Now + " Settings - getAutoClient " + ex);
        changedByUser = true;
    }
}
/// <summary>
/// Fills the description lists by asking the server for the table name of every ID from 0 to 998,
/// which takes 999 server calls at construction.
/// </summary>
private void readNames()
{

    nameID.Clear();
    nameName.Clear();
    // This probes client-table names for IDs 0 to 998. Empty names are skipped, and names starting
    // with "7" are only logged and left out of the list. nameID and nameName stay index-aligned,
    // so nameName[i] belongs to nameID[i].
    for (int i=0; i<999;i++)
    {
       string tn= myServerControl.getClientTableName (i);
        if (tn.Length > 0) {
            if (tn.Substring(0,1).Equals ("7")) {
                logmessage ("Table Name: " + tn + " " + i.ToString ());
            }
            else {
                nameID.Add (i);
                nameName.Add (tn);
            }
        }
    }
}

/// <summary>
/// Appends to sf2_name without clearing it. It is called once, from Form_AddClient, so the list is
/// filled once.
/// </summary>
private void getNames()
{
   for (int i = 0; i<nameName.Count; i++)
   {
      sf2_name.Items.Add(nameName[i].ToString());
   }
}

/// <summary>
/// Appends to sf3_name without clearing it. It is called once, from Form_EditClient.
/// </summary>
private void getNamesEdit()
{
   for (int i = 0; i<nameName.Count; i++)
   {
      sf3_name.Items.Add(nameName[i].ToString());
   }
}

/// <summary>
/// Builds the add-client dialog: a hint text, a MAC address field, a description list and an error
/// label in one box, with OK and Cancel buttons under it. Local cxPos, cyPos and x2Pos hide the
/// fields of the same name here.
/// </summary>
private void Form_AddClient()
{
      clientForm.Name = "AddClient";
      clientForm.Text = "Media Receiver";
      clientForm.Visible = false;
      clientForm.Size = new System.Drawing.Size(360, 370);
      clientForm.Location = new Point(100, 100);
      clientForm.FormClosing += new FormClosingEventHandler(this.client_FormClosing);

      tabindex = 1;
      int cxPos = 10;
      int cyPos = 10;
      // The box height is cyPos + 280, which is 290 with the starting cyPos of 10.
      define_linebox (sf2_clientbox, "sf2_clientbox", cxPos, cyPos, clientForm.Width - cxPos - 30, cyPos + 280, BorderStyle.None, tabindex);

      define_sectionlabel (sf2_clientlabel, "sf2_clientlabel", "New media receiver", cxPos, cyPos, tabindex);
      cyPos +=10;

      int x0Pos = 20;
      y1Pos = 10;
      // The input column starts a third of the way across the box. For example, a 360-pixel form
      // gives a box of 360 − 10 − 30 = 320 pixels and a column at 106.
      int x2Pos = sf2_clientbox.Width / 3;

      define_label (sf2_Text1, "sf2_Text1", "Automatic client detection does not always work. Clients which are not identified can be adapted manually.", x0Pos, y1Pos, sf2_clientbox.Width - x0Pos, 75, tabindex);
      y1Pos += sf2_Text1.Height+10;
      define_label(sf2_macText, "sf2_macText", "MAC Address", x0Pos, y1Pos, 0, 0, tabindex);
       define_textfield (sf2_mac, "sf2_mac", x2Pos, y1Pos, 200, tabindex);

       y1Pos += 30;
      define_label (sf2_nameText, "sf2_nameText", "Description", x0Pos, y1Pos, 0, 0, tabindex);
      define_listbox (sf2_name, "sf2_name", x2Pos, y1Pos, 200, 120, tabindex);
      getNames ();
      y1Pos += sf2_name.Height;
      // This error text is replaced at once by setText, and formClientAdd_Click switches the label
      // between the name and MAC error texts.
      define_label (clientAddErrorText, "clientAddErrorText", "Please enter a valid IP address (i.e. 192.168.1.52).", x0Pos, y1Pos, sf2_clientbox.Width-2*x0Pos, 40, tabindex);
      clientAddErrorText.Visible = false;
     clientAddErrorText.ForeColor = Color.Red;
      sf2_clientbox.Controls.Add (clientAddErrorText);
      sf2_clientbox.Controls.Add (sf2_macText);
      sf2_clientbox.Controls.Add (sf2_mac);
      sf2_clientbox.Controls.Add (sf2_nameText);
      sf2_clientbox.Controls.Add (sf2_name);
      sf2_clientbox.Controls.Add (sf2_Text1);

      clientForm.Controls.Add (sf2_clientlabel);
      clientForm.Controls.Add (sf2_clientbox);
      cyPos += sf2_clientbox.Height;
      int xp = sf2_clientbox.Left + sf2_clientbox.Width;
      define_button (sf2_cancel, "sf2_cancel", "Cancel", true, xp, cyPos, tabindex);
      sf2_cancel.Click += new EventHandler(this.formClientCancel_Click);
      xp = xp - sf2_cancel.Width - 10;
      define_button (sf2_ok, "sf2_ok", "OK", true, xp, cyPos, tabindex);
      sf2_ok.Click += new EventHandler(this.formClientAdd_Click);

      clientForm.Controls.Add (sf2_ok);
      clientForm.Controls.Add (sf2_cancel);
      }

/// <summary>
/// This tests only the first character of the string it is given. checkMAC calls it once for each
/// of the two characters of every group.
/// </summary>
private bool isIntOrChar (string s)
{
    try {
        // This accepts exactly one ASCII letter or digit (A–Z 65–90, 0–9 48–57, a–z 97–122). An
        // empty string throws inside the try and yields false.
        int k = Convert.ToInt32(s[0]);
        if ((k < 65) || (k > 90)) {  // no A
            if ((k < 48) || (k > 57)) {// no 0
                if ((k < 97) || (k > 122)) {// no a
                    return false;
                }
            }
        }
       return true;
    }
    catch (Exception ex)
    {
        logmessage (DateTime.Now + " Settings - isIntOrChar:" + ex);
        return false;
    }
}

/// <summary>
/// Accepts text like "00:1A:2B:3C:4D:5E": exactly 17 characters, six colon-separated groups, and
/// each group starting with two letters or digits. Dash-separated addresses fail the split test.
/// </summary>
private bool checkMAC (string mac)
{
    // don't allow an IP address
    string[] strArray;
    try {
        // 17 is six two-character groups plus five separators. Any other length is rejected before
        // splitting.
        if  (mac.Length != 17) {
            return false;
        }
        strArray = mac.Split(':');
        if (strArray.Length != 6) {
            return false;
        }
        bool isOk = true;
        for (int i = 0; i < 6; i++) {
            if (!isIntOrChar (strArray[i].Substring(0,1))) {isOk = false;}
            if (!isIntOrChar (strArray[i].Substring(1,1))) {isOk = false;}
        }
        return isOk;
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - check MAC:" + ex);
      return false;
   }
}

/// <summary>
/// Validates the description and the MAC address, adds the client on the server as enabled, reloads
/// the list and selects the new row. Either validation error shows its label for 3 seconds and
/// keeps the dialog open.
/// </summary>
private void formClientAdd_Click(object sender, EventArgs e)
{
    try
    {
        if (sf2_name.SelectedIndices.Count == 0)
        {
            clientAddErrorText.Text = myServerControl.getTranslatedDescription("clientnameerror");
            clientAddErrorText.Visible = true;
            textTimer.Interval= 3000;
            textTimer.Start ();
            return;
        }
        if (!checkMAC(sf2_mac.Text)) {
            clientAddErrorText.Text = myServerControl.getTranslatedDescription("clientmacerror");
            clientAddErrorText.Visible = true;
            textTimer.Interval= 3000;
            textTimer.Start ();
            return;
        }
        services.EnableSettingsApply();
        clientChanged = true;
        // The selected description text is looked up in nameName to find its index, and that index
        // gives the table ID in nameID.
        int sel = sf2_name.SelectedIndices[0];
        string sname = sf2_name.Items[sel].ToString();
       int i;
        for (i = 0; i<nameName.Count; i++)
        {
            if (nameName[i].ToString().Equals (sname)) { break;}
        }
        // If the chosen description is no longer in nameName, the first entry's ID is used.
        // getNameIndex applies the same fallback.
        if (i == nameName.Count) i = 0;
        // The MAC address is sent in upper case, so later comparisons with the server's MAC
        // strings see one form.
        myServerControl.addConnectedClient (Convert.ToInt32(nameID[i]), sf2_mac.Text.ToUpper(), true);
        // The new client gets the last server index. The matching row is then selected after the
        // list is reloaded.
        clientIndex = myServerControl.getConnectedClientCount () - 1;
        getClients ();
        // The new row is found by its server index in the Tag, because the sorted list can place
        // it anywhere.
        foreach (ListViewItem item in clients.Items)
          {
         if (Convert.ToInt32(item.Tag) == clientIndex)
            {
                clients.Items[item.Index].Selected = true;
                clients.TopItem = item;
            }
        }
        clientForm.Hide ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - add client:" + ex);
   }
}

/// <summary>
/// Hides the add dialog. clientFormActive is left unchanged here.
/// </summary>
private void formClientCancel_Click(object sender, EventArgs e)
{
    try
    {
        clientForm.Hide ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - add folder:" + ex);
   }
}

/// <summary>
/// Builds the edit-client dialog with the same layout as the add dialog, but with its own controls,
/// captions and Save handler.
/// </summary>
private void Form_EditClient()
{
      clientEditForm.Name = "EditClient";
      clientEditForm.Text = "Media Receiver";
      clientEditForm.Visible = false;
      clientEditForm.Size = new System.Drawing.Size(360, 370);
      clientEditForm.Location = new Point(100, 100);
      clientEditForm.FormClosing += new FormClosingEventHandler(this.client_FormClosing);

      tabindex = 1;
      int cxPos = 10;
      int cyPos = 10;
      // The box height is cyPos + 280, which is 290 with the local cyPos of 10, the same as in the
      // add dialog.
      define_linebox (sf3_clientbox, "sf3_clientbox", cxPos, cyPos, clientEditForm.Width - cxPos - 30, cyPos + 280, BorderStyle.None, tabindex);

      define_sectionlabel (sf3_clientlabel, "sf3_clientlabel", "Edit media receiver", cxPos, cyPos, tabindex);
      cyPos +=10;

      int x0Pos = 20;
      y1Pos = 10;
      int x2Pos = sf3_clientbox.Width / 3;

      define_label (sf3_Text1, "sf3_Text", "Automatic client detection does not always work. In this case the server simply assigns \"Generic DLNA client\" and no client adaptation will take place. Clients which are not identified correctly can however be adapted manually by means of the list box above.", x0Pos, y1Pos, sf3_clientbox.Width - x0Pos, 75, tabindex);
      y1Pos += sf3_Text1.Height+10;
      define_label(sf3_macText, "sf3_macText", "MAC", x0Pos, y1Pos, 0, 0, tabindex);
       define_textfield (sf3_mac, "sf3_mac", x2Pos, y1Pos, 200, tabindex);

       y1Pos += 30;
      define_label (sf3_nameText, "sf3_nameText", "Text", x0Pos, y1Pos, 0, 0, tabindex);
      define_listbox (sf3_name, "sf3_name", x2Pos, y1Pos, 200, 120, tabindex);
      getNamesEdit ();
      y1Pos += sf3_name.Height;
      define_label (clientEditErrorText, "clientEditErrorText", "Please enter a valid IP address (i.e. 192.168.1.52).", x0Pos, y1Pos, sf3_clientbox.Width-2*x0Pos, 40, tabindex);
      clientEditErrorText.Visible = false;
     clientEditErrorText.ForeColor = Color.Red;
      sf3_clientbox.Controls.Add (clientEditErrorText);
      sf3_clientbox.Controls.Add (sf3_macText);
      sf3_clientbox.Controls.Add (sf3_mac);
      sf3_clientbox.Controls.Add (sf3_nameText);
      sf3_clientbox.Controls.Add (sf3_name);
      sf3_clientbox.Controls.Add (sf3_Text1);

      clientEditForm.Controls.Add (sf3_clientlabel);
      clientEditForm.Controls.Add (sf3_clientbox);
      cyPos += sf3_clientbox.Height;
      int xp = sf3_clientbox.Left + sf3_clientbox.Width;
      define_button (sf3_cancel, "sf3_cancel", "Cancel", true, xp, cyPos, tabindex);
      sf3_cancel.Click += new EventHandler(this.formClientEditCancel_Click);
      xp = xp - sf3_cancel.Width - 10;
      // The caption "Save" is replaced by the translated "ok" text in setText.
      define_button (sf3_save, "sf3_save", "Save", true, xp, cyPos, tabindex);
      sf3_save.Click += new EventHandler(this.formClientEditSave_Click);

      clientEditForm.Controls.Add (sf3_save);
      clientEditForm.Controls.Add (sf3_cancel);
      }

/// <summary>
/// Validates the MAC address, then writes the chosen description ID and the upper-cased MAC to the
/// server for the row opened in the dialog, reloads the list and reselects that row.
/// </summary>
private void formClientEditSave_Click(object sender, EventArgs e)
{
    try
    {
        if (!checkMAC (sf3_mac.Text)) {
            clientEditErrorText.Visible = true;
            textTimer.Interval= 3000;
            textTimer.Start ();
            return;
        }

        services.EnableSettingsApply();
        clientChanged = true;
        // If nothing is selected in the description list, this throws and the exception is only
        // logged, so the dialog stays open and active.
        int sel = sf3_name.SelectedIndices[0];
        string sname = sf3_name.Items[sel].ToString();
        clientFormActive = false;
        // The selected text is mapped back to its nameName position, falling back to the first
        // entry when it is not found.
        sel = getNameIndex (sname);
        // The client is addressed through the server index kept in the tag of the row chosen when
        // the dialog opened, and clientItemIndex is reused to reselect that row after reloading.
        myServerControl.setConnectedClientID (Convert.ToInt32(clients.Items[clientItemIndex].Tag), Convert.ToInt32(nameID[sel]));
        myServerControl.setConnectedClientMAC (Convert.ToInt32(clients.Items[clientItemIndex].Tag), sf3_mac.Text.ToUpper());
        getClients ();
        clients.Items[clientItemIndex].Selected = true;
        clients.TopItem = clients.Items[clientItemIndex];
        clientEditForm.Hide ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - add client:" + ex);
   }
}

/// <summary>
/// Closes the edit dialog and clears the active flag, so a later close request on the hidden form
/// goes through.
/// </summary>
private void formClientEditCancel_Click(object sender, EventArgs e)
{
    try
    {
        clientFormActive = false;
        clientEditForm.Hide ();
    }
     catch(Exception ex)
     {
     logmessage(DateTime.Now + " Settings - add folder:" + ex);
 }
}

/// <summary>
/// Shared by both client dialogs. While clientFormActive is set, a close request hides both and is
/// cancelled.
/// </summary>
private void client_FormClosing(object sender, CancelEventArgs e)
{
    try
    {
     if (clientFormActive)
        {
            clientForm.Hide();
            clientEditForm.Hide();
            e.Cancel = true;   // This cancels the close event.
            clientFormActive = false;
        }
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - close client windows:" + ex);
   }
}

/// <summary>
/// Returns the position of a description in nameName, or 0 when it is missing. For example, an
/// empty nameName also returns 0.
/// </summary>
private int getNameIndex (string sname)
{
    int i;
    for (i = 0; i < nameName.Count; i++) {
        if (nameName[i].ToString().Equals (sname)) {break;}
    }
    if (i == nameName.Count) {
        i = 0;
    }
    return i;
}
//
// ------ check for changed settings
public bool autoclientHasBeenChanged()
{
    try
    {
        bool serverState = myServerControl.getClientAutoenable ();
        bool myState = auto.Checked;
        if (serverState != myState)
        {
            return true;
        }
        return false;
    }
    catch (Exception ex)
    {
        logmessage (DateTime.Now + " Settings - check automatic client detection: " + ex);
        return false;
    }
}

// --------------------------------------------------------------------------------------------------
//   check for new clients
// --------------------------------------------------------------------------------------------------
public bool clientsHasBeenChanged()
{
    try
    {
        // While local client edits or a table reset are pending, this reports "no change" so the
        // refresh timer does not overwrite unsaved edits with the server list.
        if (clientReset) {
            return false;
        }
        if (clientChanged) {
            return false;
        }
        if (!serverIsRunning) {
            return false;
        }
        if (!myServerControl.getServerRunning ()) {
            serverIsNotRunning ();
            return false;
        }

        int clientCount = myServerControl.getConnectedClientCount ();
        // A count mismatch counts as a change. Because only state-OK clients are listed, the
        // counts can differ without any real change, and the list is then reloaded on each refresh
        // tick.
        if (clientCount != clients.Items.Count)
        {
            return true;
        }
        // For each row, the server MAC at that row's server index is looked up among all row
        // texts, so a reordered list does not count as changed.
        for (int i = 0; i < clients.Items.Count; i++)
        {
            string mac = myServerControl.getConnectedClientMAC (Convert.ToInt32(clients.Items[i].Tag));
            int j;
            for (j = 0; j < clients.Items.Count; j++)
            {
                if (mac.Equals (clients.Items[j].Text))
                {
                    break;
                }
            }
            if (j >= clients.Items.Count)
            {
                return true;
            }
            // The enabled state is compared against row j, the row whose MAC matched, not against
            // row i.
            bool serverState = myServerControl.getConnectedClientEnabled (Convert.ToInt32(clients.Items[i].Tag));
            bool myState = false;
            if (clients.Items[j].ImageIndex == 0)
            {
                myState = true;
            }
            if (serverState != myState)
            {
                return true;
            }
        }
        return false;
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - check for new clients: " + ex);
      return false;
   }
}
// --------------------------------------------------------------------------------------------------
//   refresh client timer
// --------------------------------------------------------------------------------------------------
public void startRefreshClientTimer ()
{
    refreshClientTimer.Interval = 8000;
    refreshClientTimer.Start ();
}

/// <summary>
/// Stopping here ends the cycle, because the timer is only restarted from inside its own tick
/// handler.
/// </summary>
public void stopRefreshClientTimer ()
{
    refreshClientTimer.Stop();
}

/// <summary>
/// Refreshes the automatic sharing checkbox and the client list from the server's ini file, unless
/// edits are pending or a client dialog is visible. It restores the selected row position
/// afterwards.
/// </summary>
public void RefreshClientTimerEventProcessor(Object myObject, EventArgs myEventArgs)
{
    refreshClientTimer.Stop ();
    // The refresh is skipped while unsaved client changes exist, and the timer re-arms itself to
    // try again 8 seconds later.
    if ((clientChanged)||(clientReset)) { // server is applying changes / removal of client table
        refreshClientTimer.Start ();
        return;
    }
    if ((clientForm.Visible)||(clientEditForm.Visible)) { // is adding or editing
        refreshClientTimer.Start ();
        return;
    }
    // read ini file and check if client list has been updated
    myServerControl.rereadIniFile ();
    if (autoclientHasBeenChanged ()) {
        getAutoClient ();
    }
    if (clientsHasBeenChanged ()) {
        int selected = -1;
        if (clients.SelectedItems.Count > 0) {
            ListViewItem item = clients.SelectedItems[0];
            selected = item.Index;
        }
        getClients ();
        if ((selected >= 0)&&(selected < clients.Items.Count)) {
            // The previous row index is reselected after reloading, if the list still has it.
            clients.Items[selected].Selected = true;
            clients.TopItem = clients.Items[selected];
        }
    }
    refreshClientTimer.Start ();
}
//
// ------ troubleshooting
private void setTroubleshootingEvents ()
{
    tbutton1.Click += new EventHandler (this.tbutton1_Click);
    tbutton2.Click += new EventHandler (this.tbutton2_Click);
    tbutton3.Click += new EventHandler (this.tbutton3_Click);
    tbutton4.Click += new EventHandler (this.tbutton4_Click);
    statusTimer.Tick += new EventHandler (StatusTimerEventProcessor);
    resetTimer.Tick += new EventHandler (ResetTimerEventProcessor);
    sf6_port.TextChanged += new EventHandler (sf6_port_changed);
    resetDoneText.Visible = false;
    resetText.Visible = true;
}

/// <summary>
/// Fills the port box from the server without counting it as an edit. The flag is also restored on
/// failure.
/// </summary>
private void getHttpPort ()
{
    try
    {
        changedByUser = false;
        int port = myServerControl.getHTTPPort ();
        // INT_NULL (-99) is the value for "no port set" in both directions. It is shown as an empty
        // box, and savePort sends it back when the box is empty. If the text is not a number, port
        // 0 is saved instead.
        if (port.Equals (myServerControl.INT_NULL)){
            sf6_port.Text = "";
        }
        else {
            sf6_port.Text = Convert.ToString(port);
        }
        changedByUser = true;
    }
   catch(Exception ex)
   {
      logmessage (DateTime.Now + " Settings - getHttpPort " + ex);
      changedByUser = true;
   }
}
/// <summary>
/// TextChanged fires on every keystroke, so typing a port enables Apply as soon as the first
/// character changes.
/// </summary>
public void sf6_port_changed(Object myObject, EventArgs myEventArgs)
{
    try
    {
        if (changedByUser) {
            services.EnableSettingsApply();
            portChanged = true;
        }
        changedByUser = true;
    }
   catch(Exception ex)
   {
      logmessage (DateTime.Now + " Settings - port changed " + ex);
      changedByUser = true;
   }
}

/// <summary>
/// Toggles server logging and applies it at once. If the server is found to be down, the server
/// timer starts and the click does nothing.
/// </summary>
private void tbutton1_Click(object sender, EventArgs e)
{
    if (!serverIsRunning) {
        return;
    }
    if (!myServerControl.getServerRunning ()) {
        serverIsNotRunning ();
        return;
    }
    if (myServerControl.getLoggingEnabled())
    {
        myServerControl.setLoggingEnabled(false);
        // The logging toggle is applied to the server at once, outside the console's Apply button.
        // Turning logging on clears the old log first, so the viewed log covers only the new
        // session.
        myServerControl.applyChanges ();
        tbutton1.Text =myServerControl.getTranslatedDescription("createlog");
    }
    else
    {
        myServerControl.clearLogFile ();
        myServerControl.setLoggingEnabled(true);
        myServerControl.applyChanges ();
        tbutton1.Text = myServerControl.getTranslatedDescription("stoplog");
    }
}

private void tbutton2_Click(object sender, EventArgs e)
{
    if (!serverIsRunning) {
        return;
    }
    if (!myServerControl.getServerRunning ()) {
        serverIsNotRunning ();
        return;
    }
    // Logging is stopped before the log is opened, so the file served by /rpc/log_getfile is
    // complete. The button caption is reset to match.
    myServerControl.setLoggingEnabled(false);
    myServerControl.applyChanges ();
    tbutton1.Text = myServerControl.getTranslatedDescription("createlog");
    services.OpenUrl("http://"+getServerName()+":"+getServerPort()+"/rpc/log_getfile");
}

/// <summary>
/// Starts a database rebuild on the server, shows the spinner and disables the button. statusTimer
/// then polls every 5 seconds until the rebuild ends.
/// </summary>
private void tbutton3_Click(object sender, EventArgs e)
{
   try
   {
    if (!serverIsRunning) { return;}
    if (!myServerControl.getServerRunning ()) {
        serverIsNotRunning ();
        return;
    }
    myServerControl.resetDatabase ();
    workingIcon.Visible = true;
    tbutton3.Enabled = false;
    statusTimer.Interval = 5000;
    statusTimer.Start ();
    }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - Rebuild database: " + ex);
   }
}
/// <summary>
/// Disables the button for the duration of the reset. resetToDefaults enables it again when it
/// completes.
/// </summary>
private void tbutton4_Click (object sender, EventArgs e)
{
   try
   {
         tbutton4.Enabled = false;
        // A factory reset needs the server running. If it is stopped, it is started and
        // resetToDefaults runs only after StartServerTimerEventProcessor sees it running. Polling
        // every 2 seconds has no retry limit.
        if (!myServerControl.getServerRunning ()){
            myServerControl.startServer ();
            startServerTimer.Interval = 2000;
            startServerTimer.Start ();
            return;
        }
        resetToDefaults ();
   }
   catch (Exception ex)
   {
      logmessage (DateTime.Now + " Settings - Reset to defaults: " + ex);
   }
}

/// <summary>
/// Keeps polling every 2 seconds after a server start, and runs the reset as soon as the server is
/// running.
/// </summary>
public void StartServerTimerEventProcessor (Object myObject, EventArgs myEventArgs)
{
    startServerTimer.Stop ();
    if (myServerControl.getServerRunning ()) {
        resetToDefaults ();
        return;
    }
    startServerTimer.Interval = 2000;
    startServerTimer.Start ();
}

/// <summary>
/// Restores server defaults, writes the language default content and upload folders, applies
/// everything, then shows the done text and starts the 5-second reset timer.
/// </summary>
private void resetToDefaults ()
{
    // The order matters. The server defaults are restored first, then the language-specific
    // content and upload folders replace them, and only then is everything applied in a single
    // call.
    myServerControl.resetSettings ();
    setDefaultDirs ();
    setUploadDirs ();
    myServerControl.applyChanges ();
    resetText.Visible = false;
    resetDoneText.Visible = true;
    tbutton4.Enabled = true;
    resetTimer.Interval = 5000;
    resetTimer.Start ();
}

/// <summary>
/// The timer is stopped first, and GetStatus restarts it while the database is still updating.
/// </summary>
public void StatusTimerEventProcessor(Object myObject, EventArgs myEventArgs)
{
    statusTimer.Stop ();
    GetStatus();
}

/// <summary>
/// The timer is stopped first, so this follow-up runs once per reset.
/// </summary>
public void ResetTimerEventProcessor(Object myObject, EventArgs myEventArgs)
{
    resetTimer.Stop ();
    // Five seconds after a reset, the upload folders are written and applied again, and the UI is
    // reloaded from the server so every tab shows the post-reset state.
    setUploadDirs ();
    myServerControl.applyChanges ();
    reReadSettings ();
    resetDoneText.Visible = false;
    resetText.Visible = true;
}

/// <summary>
/// Hides every error label on the page and in the dialogs at once, whichever handler started the
/// timer.
/// </summary>
public void TextTimerEventProcessor(Object myObject, EventArgs myEventArgs)
{
    textTimer.Stop ();
    clientErrorText.Visible = false;
    clientAddErrorText.Visible = false;
    clientEditErrorText.Visible = false;
    folderErrorText.Visible = false;
    clientAddErrorText.Visible = false;
    uploadErrorText.Visible = false;
}

/// <summary>
/// Checks whether the server is still rebuilding its database. If it is, the spinner stays and the
/// timer is re-armed for 5 seconds; if not, the spinner hides and the rebuild button is enabled
/// again.
/// </summary>
private void GetStatus ()
{
    try
    {
        bool rebuildDatabase = myServerControl.getStatusDatabaseUpdating ();

        if (rebuildDatabase)
        {
            workingIcon.Visible = true;
            statusTimer.Interval = 5000;
            statusTimer.Start();
        }
        else
        {
            workingIcon.Visible = false;
            tbutton3.Enabled = true;
        }
    }
    catch(Exception ex)
   {
      logmessage (DateTime.Now + " Settings - get status in settings " + ex);
   }
}

// ------ save
public void save_ServerSettings ()
{
    try {
        if (folderChanged){ saveFolders ();}
        if (navigationChanged){ saveNavigation ();}
        if (radioChanged){ saveRadio ();}
        if (genreChanged){ saveGenres ();}
        if (uploadChanged){saveUpload ();}
        // The client table is reset before saveClients writes the auto-enable flag, so the flag is
        // not lost by the reset.
        if (clientReset){resetClients ();}
        if (clientChanged){saveClients ();}
        if (portChanged){savePort ();}
        // All staged setter calls are applied in one call. Radio and port changes also need a
        // server restart to take effect.
        if ((folderChanged || navigationChanged || radioChanged || genreChanged || uploadChanged ||
                clientChanged || clientReset || portChanged)) {
            myServerControl.applyChanges ();
        }
        if ((radioChanged || portChanged)) {
            myServerControl.restartServer ();
        }
        // The flags are cleared only after a save without exceptions. If something throws, they
        // stay set and the changes are retried on the next save.
        folderChanged = false;
        navigationChanged = false;
        radioChanged = false;
        genreChanged = false;
        uploadChanged = false;
        clientChanged = false;
        clientReset = false;
        portChanged = false;
    }
        catch(Exception ex)
        {
        logmessage(DateTime.Now + " Settings - save server settings " + ex);
        }
    }

/// <summary>
/// Replaces the server's content folder list with the rows of the folder list. For example, a row
/// with image 6 is saved as disabled (6 ≥ 4) with type V (6 % 4 = 2).
/// </summary>
private void saveFolders ()
{
    try {
        // Saving replaces the whole server folder list from the UI list. Each item's image index
        // gives the state (< 4 means enabled) and the content type (index % 4: 0=M, 1=P, 2=V,
        // 3=A).
        myServerControl.removeAllContentDirs ();
        for (int i = 0; i < folders.Items.Count;i++) {
            string folder = convertFromPathToFolderName (folders.Items[i].Tag.ToString());
            string path = folders.Items[i].Tag.ToString();
            bool selected = false;
            int img = folders.Items[i].ImageIndex;
            if (img < 4) {
                selected = true;
            }
            string type = "A";
            if (img%4 == 0) type = "M";
            if (img%4 == 1) type = "P";
            if (img%4 == 2) type = "V";
            myServerControl.addContentDir (path, type, selected);
        }
    }
   catch(Exception ex)
   {
      logmessage (DateTime.Now + " Settings - save folders " + ex);
   }
}

/// <summary>
/// Writes the combo box index plus 1 as the server tree mode. For example, "Advanced navigation" at
/// index 2 is saved as 3.
/// </summary>
private void saveNavigation()
{
    try {
        myServerControl.setAutotree (navigation.SelectedIndex + 1);
    }
    catch(Exception ex)
    {
    logmessage(DateTime.Now + " Settings - save navigation " + ex);
    }
}

/// <summary>
/// The radio state is read from CheckState, so only a fully checked box counts as enabled.
/// </summary>
private void saveRadio()
{
    try {
        // Only the Shoutcast setting changes here. The vTuner flag is read back from the server
        // and passed through unchanged.
        if (radio.CheckState == CheckState.Checked) {
            myServerControl.setInternetRadioEnabled (true, myServerControl.getInternetRadiovTunerEnabled ());
        }
        else {
            myServerControl.setInternetRadioEnabled (false, myServerControl.getInternetRadiovTunerEnabled ());
        }
    }
    catch(Exception ex)
    {
    logmessage (DateTime.Now + " Settings - save radio " + ex);
    }
}

/// <summary>
/// Sets the enabled state of every server genre that has a matching checkbox. The server genre
/// names are fetched once, and each checkbox is matched to the first server genre whose name equals
/// its Tag.
/// </summary>
private void saveGenres()
{
    try
    {
        int count = myServerControl.getShoutcastGenreCount();
        string[] genre = new string[count];
        for (int i = 0; i < count; i++)
        {
            genre[i] = myServerControl.getShoutcastGenreName(i);
        }
        Control control;
       for (int i = genreboxStartIndex; i < (genrebox.Controls.Count - 1); i++)
       {
            for (int j = 0; j < count; j++)
            {
                // Each checkbox is matched to the server genre with the same name, and that server
                // index is enabled or disabled. Server genres with no checkbox are left untouched.
                if (genrebox.Controls[i].Tag.Equals(genre[j]))
                {
                    control = genrebox.Controls[i];
                    if (((CheckBox) control).Checked)
                    {
                        myServerControl.setShoutcastGenreEnabled(j, true);
                        break;
                    }
                    myServerControl.setShoutcastGenreEnabled(j, false);
                    break;
                }
            }
        }
    }
   catch (Exception ex)
    {
        logmessage (DateTime.Now + " Settings - save genres " + ex);
      }
}

/// <summary>
/// Writes the upload enabled flag and the path in each row's Tag to the matching server setting.
/// </summary>
private void saveUpload()
{
    try {
        if (upload1.CheckState == CheckState.Checked) {
            myServerControl.setUploadEnabled (true);
        }
        else {
            myServerControl.setUploadEnabled (false);
        }
        // This assumes exactly the three items Music, Photos and Videos from getUploadDirs. It
        // matches on item Name, which is not translated, because the visible text is localized.
        for (int i = 0; i<3; i++) {
            string path = uploads.Items[i].Tag.ToString ();
            string item = uploads.Items[i].Name;
            if (item.Equals ("Music")) {
                myServerControl.setUploadMusicDir (path);
            }
            if (item.Equals ("Photos")) {
                myServerControl.setUploadPictureDir (path);
            }
            if (item.Equals ("Videos")) {
                myServerControl.setUploadVideoDir (path);
            }
        }
    }
   catch(Exception ex)
   {
      logmessage (DateTime.Now + " Settings - save upload " + ex);
   }
}

/// <summary>
/// This clears the server's client table. Its effect on the server depends on the applyChanges call
/// that save_ServerSettings makes after it.
/// </summary>
private void resetClients()
{
    myServerControl.resetConnectedClientTable ();
}

/// <summary>
/// Only the automatic sharing flag is written here. Client additions, edits, removals and toggles
/// were already sent to the server by their handlers.
/// </summary>
private void saveClients()
{
    try
    {
        if (auto.CheckState == CheckState.Checked) {
            myServerControl.setClientAutoenable (true);
        }
        else {
            myServerControl.setClientAutoenable (false);
        }
    }
    catch(Exception ex)
    {
    logmessage (DateTime.Now + " Settings - save clients " + ex);
    }
}

/// <summary>
/// Saves the port box as a number. For example, "8080" is saved as 8080, an empty box as INT_NULL,
/// and "abc" as 0.
/// </summary>
private void savePort()
{
    try
    {
        // An empty box is saved as INT_NULL (-99), meaning unset, and 0 means dynamic port
        // allocation. If the text is not a number, the exception path stores 0 instead.
        int port = myServerControl.INT_NULL;
        if (sf6_port.Text.Length > 0) {
            port = Convert.ToInt32 (sf6_port.Text);
        }
        myServerControl.setHTTPPort (port);
    }
    catch(Exception ex)
    {
    logmessage (DateTime.Now + " Settings - save http port " + ex);
    myServerControl.setHTTPPort (0);
    }
}

/// <summary>
/// This returns the server IP from the server configuration as a string.
/// </summary>
public string getServerIP()
{
    return myServerControl.getConfigServerIP();
}

/// <summary>
/// For example, contentServer "\\HOMESERVER" gives "HOMESERVER".
/// </summary>
public string getServerName()
{
    // This drops the two leading backslashes of the UNC prefix built in the constructor.
    return contentServer.Substring (2);
}

/// <summary>
/// The port comes from the server configuration as a string, and tbutton2_Click uses it in the log
/// URL.
/// </summary>
public string getServerPort()
{
    return myServerControl.getConfigServerPort();
}

/// <summary>
/// Drops pending server-side changes, re-reads the ini file and reloads every page from the server.
/// The change flags are not cleared here, so a following save still writes the areas that were
/// flagged.
/// </summary>
public void reReadSettings()
{
    try
    {
        myServerControl.discardChanges ();
        myServerControl.rereadIniFile ();

        getAutoClient ();
        getClients ();
       // Folders are reloaded before updateFolderTree, because the tree icons are computed from
       // the folder list.
       getFolders ();
       updateFolderTree();
       // Each optional page is reloaded only when its feature switch is on, matching which pages
       // the constructor built.
       if (whsCustom.navigationTreeC ()) {
         getNavigation ();
       }
       if (whsCustom.internetRadioC ()) {
         getRadio();
         getGenres ();
       }
        if (whsCustom.uploadC())
        {
             getUpload ();
             getUploadDirs ();
        }
    }
      catch (Exception ex)
      {
      logmessage (DateTime.Now + " Settings - reread settings: " + ex);
    }
}

////////////////////////////////////////////////////////////////////////////////////////////
//
//  Helpers
//
////////////////////////////////////////////////////////////////////////////////////////////
private bool setLanguage()
{
    try
    {
        return false;
    }                   
    catch(Exception ex)
    {
    logmessage (DateTime.Now + " Settings - language: " + ex);
    return false;
   }
}

public void checkForNewLanguage()
{
   if (setLanguage()) {
        myServerControl.applyChanges ();
    }
}

/// <summary>
/// Returns the localized music folder name for a two-letter language code, in any case. Codes other
/// than ES, FR and DE get "Music".
/// </summary>
private string getMusicDir(string lg)
{
   switch(lg.ToUpper())
   {
      case "ES":
         return "Música";
      case "FR":
         return "Musique";
      case "DE":
         return "Musik";
      default:
    return "Music";
   }
}

/// <summary>
/// Returns the localized pictures folder name. French and English both use "Photos".
/// </summary>
private string getPictureDir(string lg)
{
   switch(lg.ToUpper())
   {
      case "ES":
         return "Fotografías";
      case "FR":
         return "Photos";
      case "DE":
         return "Fotos";
      default:
    return "Photos";
   }
}

/// <summary>
/// Returns the localized video folder name. German and English both use "Videos".
/// </summary>
private string getVideoDir(string lg)
{
   switch(lg.ToUpper())
   {
      case "ES":
         return "Vídeos";
      case "FR":
         return "Vidéos";
      case "DE":
         return "Videos";
      default:
    return "Videos";
   }
}

/// <summary>
/// Clears the server's content folders and adds the language default folders under contentBase. For
/// French, these are Musique as M, Photos as A or P, and Vidéos as V. The changes are not applied
/// here, and true is returned when all calls succeed.
/// </summary>
private bool setDefaultDirs()
{
    try
    {
        myServerControl.removeAllContentDirs ();
        // For Japanese, the server's content folder is written back unchanged instead of adding
        // the localized Music, Photos and Videos folders, and true is returned so callers apply
        // the change.
        if (installedLanguage.ToUpper() == "JA") {
            logmessage ("setting JA path to content dir");
            string contentDir = myServerControl.getContentDir ();
            logmessage (contentDir);
            myServerControl.setContentDir (contentDir);
            return true;
        }

       string path = contentBase+"\\"+getMusicDir(installedLanguage);
        myServerControl.addContentDir (path,"M");
        path = contentBase+"\\"+getPictureDir(installedLanguage);
        // contentDirPhotoC decides whether the pictures folder is shared as all media (A) or
        // photos only (P).
        if (whsCustom.contentDirPhotoC ()) {
           myServerControl.addContentDir (path,"A");
        }
        else {
           myServerControl.addContentDir (path,"P");
        }
        path = contentBase+"\\"+getVideoDir(installedLanguage);
       myServerControl.addContentDir (path,"V");
       return true;
    }
    catch(Exception ex)
    {
    logmessage (DateTime.Now + " Settings - SetDefaultDirs: " + ex);
    return false;
   }
}

/// <summary>
/// Writes the language default folders and applies them when the server has exactly one content
/// folder whose rebased path equals contentBase.
/// </summary>
private void checkContentDirs()
{
   try
   {
        int count = myServerControl.getContentDirCount ();
        // A single content folder equal to contentBase is treated as an unconfigured server and
        // replaced with the language defaults. Any other layout is left alone.
        if (count != 1) {
            return;
        }
        // The path is rebased first, so a folder reported under "D:\Shares\" is compared in
        // contentBase form.
        string path = convertShares (myServerControl.getContentDirPath( 0));
        logmessage (path);
        if (path.Equals (contentBase)) {
            // default
            bool changed = setDefaultDirs ();
            if (changed) {
                myServerControl.applyChanges ();
                myServerControl.rereadIniFile ();
            }
        }

    }
    catch(Exception ex)
    {
    logmessage (DateTime.Now + " Settings - checkContentDirs: " + ex);
    }
}

private bool setDefaultUploadDirs()
{
    try
    {
       string path = "C:\\\\TwonkyMedia";
       string upath = myServerControl.getUploadMusicDir ();
       bool isOutside = false;
       // Upload folders are reset to defaults when the music upload folder is unset, equals the
       // literal value in path, or lies outside drive D:. Only the music folder is checked.
       if (upath.Length > 1 && !upath.Substring(0,2).Equals ("D:")) {
            isOutside = true;
       }
       if ((upath.Equals (""))||(upath.Equals (path))||isOutside) {
            setUploadDirs ();
            return true;
       }
       return false;
    }               
    catch(Exception ex)
    {
    logmessage (DateTime.Now + " Settings - SetDefaultUploadDirs: " + ex);
    return false;
   }
}

/// <summary>
/// Writes default upload folders for the installed language. Nothing is applied here, so callers
/// apply afterwards.
/// </summary>
private void setUploadDirs ()
{
    try
    {                                               
       string lang = installedLanguage;
       // Each default upload target is a TwonkyMedia subfolder inside that media type's localized
       // share folder, for example "D:\shares\Musik\TwonkyMedia" for German.
       string path = contentBase+"\\"+getMusicDir(lang)+"\\TwonkyMedia";
       myServerControl.setUploadMusicDir (path);
       path = contentBase+"\\"+getPictureDir(lang)+"\\TwonkyMedia";
       myServerControl.setUploadPictureDir (path);
       path = contentBase+"\\"+getVideoDir(lang)+"\\TwonkyMedia";
       myServerControl.setUploadVideoDir (path);
    }
   catch (Exception ex)
        {
        logmessage (DateTime.Now + " Settings - SetUploadDirs: " + ex);
   }
}

/// <summary>
/// This is true only while the first-run marker file exists in the application folder.
/// </summary>
public bool firstCall ()
{
    if (File.Exists(initialPath)) {
        return true;
    }
    return false;
}


//
// Set texts
//
public void setText()
{
      //
      // shared folders
      //
      tabPage3.Text = myServerControl.getTranslatedDescription("sharingfolders");
      // Column headers and button captions are translated through the server's description table
      // by key.
      folders.Columns[0].Text = myServerControl.getTranslatedDescription("folder");
      folderAdd.Text = myServerControl.getTranslatedDescription("add");
      folderRemove.Text = myServerControl.getTranslatedDescription("remove");
      folderEdit.Text = myServerControl.getTranslatedDescription("edit");
      folderText1.Text = myServerControl.getTranslatedDescription("foldertoggle");
      folderErrorText.Text = myServerControl.getTranslatedDescription("foldererror");
      // The navigation label is translated even when its box was not added to the page.
      navigationLabel.Text = myServerControl.getTranslatedDescription("navigationtree");

      panel3.Refresh();
      tabPage3.Refresh();

      //    shared folder dialogs
      folderForm.Text = myServerControl.getTranslatedDescription("addfolder");
      sf1_contentlabel.Text = myServerControl.getTranslatedDescription("contenttype");
      sf1_content1.Text = myServerControl.getTranslatedDescription("music");
      sf1_content2.Text = myServerControl.getTranslatedDescription("pictures");
      sf1_content3.Text = myServerControl.getTranslatedDescription("videos");
      sf1_content4.Text = myServerControl.getTranslatedDescription("all");
      sf1_folderlabel.Text = myServerControl.getTranslatedDescription("selectfolder");
      sf1_ok.Text = myServerControl.getTranslatedDescription("ok");
      sf1_cancel.Text = myServerControl.getTranslatedDescription("cancel");
      // Long descriptions use the same keys as the short captions but come from the long-text
      // table.
      sf1_Text1.Text = myServerControl.getTranslatedLongDescription("contenttype");
      sf1_Text2.Text = myServerControl.getTranslatedLongDescription("selectfolder");
      folderAddErrorText.Text = myServerControl.getTranslatedDescription("folderadderrortext");
      folderForm.Refresh();

      folderEditForm.Text = myServerControl.getTranslatedDescription("editfolder");
      sf5_contentlabel.Text = myServerControl.getTranslatedDescription("contenttype");
      sf5_content1.Text = myServerControl.getTranslatedDescription("music");
      sf5_content2.Text = myServerControl.getTranslatedDescription("pictures");
      sf5_content3.Text = myServerControl.getTranslatedDescription("videos");
      sf5_content4.Text = myServerControl.getTranslatedDescription("all");
      sf5_folderlabel.Text = myServerControl.getTranslatedDescription("selectedfolder");
      sf5_ok.Text = myServerControl.getTranslatedDescription("ok");
      sf5_cancel.Text = myServerControl.getTranslatedDescription("cancel");
      sf5_Text1.Text = myServerControl.getTranslatedLongDescription("contenttypeedit");

      folderEditForm.Refresh();
      //
      // clients
      //
      tabPage4.Text = myServerControl.getTranslatedDescription("clients");
      clients.Columns[0].Text = myServerControl.getTranslatedDescription("mactext");
      clients.Columns[1].Text = myServerControl.getTranslatedDescription("text");
      clientAdd.Text = myServerControl.getTranslatedDescription("add");
      clientEdit.Text = myServerControl.getTranslatedDescription("edit");
      clientText1.Text = myServerControl.getTranslatedDescription("clienttoggle");
      clientErrorText.Text = myServerControl.getTranslatedDescription("clienterror");
      autolabel.Text = myServerControl.getTranslatedDescription("sharingclients");
      auto.Text = myServerControl.getTranslatedDescription("clientautoenable");
      reset.Text = myServerControl.getTranslatedDescription("remove");
      panel4.Refresh();
      tabPage4.Refresh();

      //    client dialogs
      clientForm.Text = myServerControl.getTranslatedDescription("client");
      sf2_clientlabel.Text = myServerControl.getTranslatedDescription("newclient");
      sf2_macText.Text = myServerControl.getTranslatedDescription("mactext");
      sf2_nameText.Text = myServerControl.getTranslatedDescription("text");
      sf2_ok.Text = myServerControl.getTranslatedDescription("ok");
      sf2_cancel.Text = myServerControl.getTranslatedDescription("cancel");
      sf2_Text1.Text = myServerControl.getTranslatedLongDescription("newclient");
      // The add dialog's error label defaults to the MAC error text, and formClientAdd_Click
      // switches it to the name error text when needed.
      clientAddErrorText.Text = myServerControl.getTranslatedDescription("clientmacerror");

      clientForm.Refresh();

      clientEditForm.Text = myServerControl.getTranslatedDescription("client");
      sf3_clientlabel.Text = myServerControl.getTranslatedDescription("editclient");
      sf3_macText.Text = myServerControl.getTranslatedDescription("mactext");
      sf3_nameText.Text = myServerControl.getTranslatedDescription("text");
      sf3_save.Text = myServerControl.getTranslatedDescription("ok");
      sf3_cancel.Text = myServerControl.getTranslatedDescription("cancel");
      sf3_Text1.Text = myServerControl.getTranslatedLongDescription("editclient");
      clientEditErrorText.Text = myServerControl.getTranslatedDescription("clientmacerror");

      clientEditForm.Refresh();
      //
      // trouble shooting
      //
      tabPage5.Text = myServerControl.getTranslatedDescription("troubleshooting");
      rebuildLabel.Text = myServerControl.getTranslatedDescription("databasemanagement");
      resetLabel.Text = myServerControl.getTranslatedDescription("serverdefaults");
      logLabel.Text = myServerControl.getTranslatedDescription("logging");
      // The logging button's caption follows the server's current logging state, so it reads
      // correctly after a restart of the console.
      if (myServerControl.getLoggingEnabled())
      {
         tbutton1.Text = myServerControl.getTranslatedDescription("stoplog");
    }
    else
    {
         tbutton1.Text = myServerControl.getTranslatedDescription("createlog");
    }
      tbutton2.Text = myServerControl.getTranslatedDescription("getlog");
      tbutton3.Text = myServerControl.getTranslatedDescription("rebuiltdb");
      tbutton4.Text = myServerControl.getTranslatedDescription("resetdefaults");
      logText.Text = myServerControl.getTranslatedLongDescription("loglevelwhs");
      rebuildText.Text = myServerControl.getTranslatedLongDescription("rebuilddb");
      resetText.Text = myServerControl.getTranslatedLongDescription("resetdefaults");
      resetDoneText.Text = myServerControl.getTranslatedLongDescription("resetdone");
      portLabel.Text = myServerControl.getTranslatedDescription ("httpport");
      sf6_portText.Text = myServerControl.getTranslatedDescription ("httpport");
      portText.Text = myServerControl.getTranslatedLongDescription ("httpport");
      panel5.Refresh();
      tabPage5.Refresh();
      //
      // folders lower-right
      //
      folderRemove.Refresh ();
      folderEdit.Refresh ();
      folderAdd.Refresh ();
      // The translated captions change the button widths, so the buttons are re-anchored from the
      // right edge of their container, right to left with a 10-pixel gap.
      int xPos = folders.Left + folders.Width;
      folderRemove.Left = xPos - folderRemove.Width;
      xPos = xPos - folderRemove.Width - 10;
      folderEdit.Left = xPos - folderEdit.Width;
      xPos = xPos - folderEdit.Width - 10;
      folderAdd.Left = xPos - folderAdd.Width;

      folderRemove.Refresh ();
      folderEdit.Refresh ();
      folderAdd.Refresh ();
      //
      // folder dialog lower-right
      //
      sf1_cancel.Refresh ();
      sf1_ok.Refresh ();
      xPos = sf1_contentbox.Left + sf1_contentbox.Width;
      sf1_cancel.Left = xPos - sf1_cancel.Width;
      xPos = xPos - sf1_cancel.Width - 10;
      sf1_ok.Left = xPos - sf1_ok.Width;

      sf1_cancel.Refresh ();
      sf1_ok.Refresh ();

      sf5_cancel.Refresh ();
      sf5_ok.Refresh ();
      xPos = sf5_folderbox.Left + sf5_folderbox.Width;
      sf5_cancel.Left = xPos - sf5_cancel.Width;
      xPos = xPos - sf5_cancel.Width - 10;
      sf5_ok.Left = xPos - sf5_ok.Width;

      sf5_cancel.Refresh ();
      sf5_ok.Refresh ();
      //
      // clients lower-right
      //
      reset.Refresh ();
      clientEdit.Refresh ();
      xPos = clients.Left + clients.Width;
      reset.Left = xPos - reset.Width;
      xPos = xPos - reset.Width - 10;
      clientEdit.Left = xPos - clientEdit.Width;
      xPos = xPos - clientEdit.Width - 10;
      clientAdd.Left = xPos - clientAdd.Width;

      reset.Refresh ();
      clientEdit.Refresh ();
      //
      // client dialog lower-right
      //

      sf2_cancel.Refresh ();
      sf2_ok.Refresh ();
      xPos = sf2_clientbox.Left + sf2_clientbox.Width;
      sf2_cancel.Left = xPos - sf2_cancel.Width;
      xPos = xPos - sf2_cancel.Width - 10;
      sf2_ok.Left = xPos - sf2_ok.Width;

      sf2_cancel.Refresh ();
      sf2_ok.Refresh ();

      sf3_cancel.Refresh ();
      sf3_save.Refresh ();
      xPos = sf3_clientbox.Left + sf3_clientbox.Width;
      sf3_cancel.Left = xPos - sf3_cancel.Width;
      xPos = xPos - sf3_cancel.Width - 10;
      sf3_save.Left = xPos - sf3_save.Width;

      sf3_cancel.Refresh ();
      sf3_save.Refresh ();
      //
      // trouble shooting lower-right
      //
      tbutton1.Refresh();
      tbutton2.Refresh();
      tbutton3.Refresh();
      tbutton4.Refresh();
      // Each troubleshooting button is right-aligned to its own box's width, because the buttons
      // are children of those boxes.
      xPos = rebuildBox.Width;
      tbutton3.Left = xPos - tbutton3.Width;
      xPos = resetBox.Width;
      tbutton4.Left = xPos - tbutton4.Width;
      xPos = logBox.Width;
      tbutton2.Left = xPos - tbutton2.Width;
      xPos = xPos - tbutton2.Width - 10;
      tbutton1.Left = xPos - tbutton1.Width;

      tbutton1.Refresh();
      tbutton2.Refresh();
      tbutton3.Refresh();
      tbutton4.Refresh();

      panel3.Refresh();
      tabPage3.Refresh();
      panel4.Refresh();
      tabPage4.Refresh();
      panel5.Refresh();
      tabPage5.Refresh();

      // The optional pages are translated only when they exist, and setTextIRadio and
      // setTextUpload also re-anchor their own buttons.
      if (whsCustom.internetRadioC ()){
            setTextIRadio();
            tabPage2.Refresh();
        }
     if (whsCustom.uploadC()){
        setTextUpload();
        tabPage1.Refresh();
    }


 }

/// <summary>
/// Translates the radio page's captions and help texts. The genre checkbox texts stay as they were
/// defined.
/// </summary>
public void setTextIRadio()
{
      tabPage2.Text = myServerControl.getTranslatedDescription("internetradio");
      radiolabel.Text = myServerControl.getTranslatedDescription("internetradio");
      radio.Text = myServerControl.getTranslatedDescription("enabled");
      iradioText1.Text = myServerControl.getTranslatedLongDescription("radio");
      genrelabel.Text = myServerControl.getTranslatedDescription("genre");
      iradioText2.Text = myServerControl.getTranslatedLongDescription("radiogenre");
 }

/// <summary>
/// Translates the upload page and its dialog, then re-anchors the Edit button and the dialog's OK
/// and Cancel buttons to their translated widths.
/// </summary>
public void setTextUpload()
{
      tabPage1.Text = myServerControl.getTranslatedDescription("upload");
      uploadlabel.Text = myServerControl.getTranslatedDescription("upload");
      upload1.Text = myServerControl.getTranslatedDescription("uploadenabled");
      uploadText1.Text = myServerControl.getTranslatedLongDescription("uploadenabled");
      uploaddirlabel.Text = myServerControl.getTranslatedDescription("uploaddir");
      uploads.Columns[0].Text = myServerControl.getTranslatedDescription("contenttype");
      uploads.Columns[1].Text = myServerControl.getTranslatedDescription("folder");
      uploadEdit.Text = myServerControl.getTranslatedDescription("edit");
      uploadText2.Text = myServerControl.getTranslatedLongDescription("uploaddir");
      uploadErrorText.Text = myServerControl.getTranslatedDescription("uploaderror");
      uploadForm.Text = myServerControl.getTranslatedDescription("upload");
      sf4_contentlabel.Text = myServerControl.getTranslatedDescription("contenttype");
      // Only the label's visible text changes. Its Tag, set by uploadEdit_Click, is still the key
      // used to find the row.
      sf4_folderlabel.Text = myServerControl.getTranslatedDescription("folder");
      sf4_Text1.Text = myServerControl.getTranslatedLongDescription("uploadeditdir");
      sf4_ok.Text = myServerControl.getTranslatedDescription("ok");
      sf4_cancel.Text = myServerControl.getTranslatedDescription("cancel");

      uploadEdit.Refresh ();
      // The Edit button is right-aligned to the directory box's width, because it is a child of
      // that box.
      int xPos = uploaddirbox.Width;
      uploadEdit.Left = xPos - uploadEdit.Width;
      uploadEdit.Refresh ();

    sf4_cancel.Refresh ();
    sf4_ok.Refresh ();
    xPos = sf4_folderbox.Left + sf4_folderbox.Width;
    sf4_cancel.Left = xPos - sf4_cancel.Width;
    xPos = xPos - sf4_cancel.Width - 10;
    sf4_ok.Left = xPos - sf4_ok.Width;

    sf4_cancel.Refresh ();
    sf4_ok.Refresh ();
}

/// <summary>
/// Marks the server as down and starts 5-second polling. A call while polling is already running
/// starts the same timer again with the same interval.
/// </summary>
public void serverIsNotRunning ()
{
    serverIsRunning = false;
    serverTimer.Interval = 5000;
    serverTimer.Start ();
}

/// <summary>
/// This returns the two-letter UI language code read in the constructor.
/// </summary>
public string getInstalledLanguage()
{
    return installedLanguage;
}

public void logmessage(string message)
{
    try
    {
        // Each message appends to a fixed log file, opening and closing it every time. Any failure
        // is ignored on purpose so logging never breaks the UI.
        StreamWriter log = new StreamWriter(@"c:\whsap-log.txt", true);
        log.WriteLine(message);
        log.Close();
    }
    catch
    {
    }
}

//*********************************************************************************************
}

}
