/*
 * Main window of a library browser for mediascape files kept in folders on local disks and on a
 * Windows Mobile device reached through RAPI. Load wires the devices panel and library table,
 * creates LocalHeaders, and enables a timer whose first tick creates the RAPI connection and
 * RemoteHeaders. RAPI connect and disconnect callbacks are queued to the UI thread. While a device
 * is connected, a background thread polls its storage folders, and updateControl adds or removes
 * them in the devices panel. Device reads, deletes and copies take the static _rapiLock, and a
 * device copy holds it from copier setup until the copier's Finished event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using mscapelibrary.Forms;
using ICSharpCode.SharpZipLib.Zip;
using GartaFen.Core;
using GartaFen.Core.Hardware;
using GartaFen.Core.Utils;
using static GartaFen.Core.Mediascape;
using GartaFen.EditorLib;
using GartaFen.EditorLib.ActiveSync;
using GartaFen.EditorLib.FileManagement;
using GartaFen.EditorLib.UserControls;
using GartaFen.EditorLib.Win32;
using OpenNETCF.Desktop.Communication;
using EaselEditor.Forms;
using PlayerInstaller;

namespace mscapelibrary
{
    public partial class MscapeLibraryForm : GradientForm
    {
        /// <summary>
        /// Signature of the Message event; the constructor subscribes Thread_Message, which
        /// re-posts the text to the UI thread.
        /// </summary>
        public delegate void MessageEventHandler(string message);

        /// <summary>
        /// Signature of the static RefreshLibrary event, which LibraryRefreshed raises each time a
        /// device folder disappears.
        /// </summary>
        public delegate void RefreshLibraryEventHandler();

        /// <summary>
        /// The constructor subscribes Thread_Message to Message and Install_Completed to Completed.
        /// </summary>
        public event MessageEventHandler Message;
        public event EventHandler Completed;

        /// <summary>
        /// Created in Load and fed every window message by WndProc; WndProc skips it while it is
        /// still null.
        /// </summary>
        private DriveDetector _driveDetector;
        /// <summary>
        /// Set near the end of Load's wiring; ProcessParameters only acts on a file once this is
        /// true, and before that it just stores the arguments in _args.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Loop condition of the device poll thread: DeviceConnected sets it true before starting
        /// the thread, and DeviceDisconnected sets it false so the loop ends on its next check.
        /// </summary>
        private bool _isDeviceConnected;
        /// <summary>
        /// Null when StartRapi failed or after FormClosed has disposed it; callers check for null
        /// before using it.
        /// </summary>
        private RAPI _rapi;
        /// <summary>
        /// Null when no RAPI object could be created, in which case selecting a device library
        /// loads no headers.
        /// </summary>
        private RemoteHeaders _remoteHeaders;
        private LocalHeaders _localHeaders;
        /// <summary>
        /// The "cabs" folder under the install directory; MlpExtractorForm extracts language packs
        /// into it.
        /// </summary>
        private string _cabFolder;
        /// <summary>
        /// Language form and player installation helper are built in StartRapi only after Connect
        /// returns without an exception.
        /// </summary>
        private LanguageForm _uiLanguageForm;
        private PlayerInstallation _playerInstallation;

        /// <summary>
        /// Exposes the static lock so other classes can serialize their RAPI calls with the ones
        /// this form makes.
        /// </summary>
        public static object RapiLock
        {
            get { return _rapiLock; }
        }

        /// <summary>
        /// paths holds the device folders read on connect; deviceList holds the latest poll result;
        /// temppaths holds the list last applied to the devices panel and is what updateControl
        /// diffs deviceList against.
        /// </summary>
        private string[] paths = new string[0];
        private string[] deviceList = new string[0];
        private string[] temppaths = new string[0];
        /// <summary>
        /// Read from the registry; a disk path equal to it, ignoring case through ToLower, is
        /// treated as the main library rather than an import folder.
        /// </summary>
        private string _libraryFolder = String.Empty;
        /// <summary>
        /// Registers this form as GuiUtils.MainForm and as the main-thread control before the
        /// designer code runs; AutoUpdate later receives GuiUtils.MainForm as its owner.
        /// </summary>
        public MscapeLibraryForm()
        {
            GuiUtils.MainForm = this;
            MainThreadControl.Instance.Control = this;
            this._libraryFolder = MscapeRegistry.LibraryFolder;
            InitializeComponent();
            this._cabFolder = Path.Combine(MscapeRegistry.InstallDirectory, "cabs");
            this.Message += new MessageEventHandler(Thread_Message);
            this.Completed += new EventHandler(Install_Completed);
        }

        private string _title;
        /// <summary>
        /// Runs once when the form first loads. Steps: set the title, hook panel, table and drive
        /// events, localize text, create LocalHeaders, add existing removable drives, arm the
        /// device timer, then queue the first-time form and start the update check.
        /// </summary>
        private void MscapeLibraryForm2_Load(object sender, EventArgs e)
        {
            this._title = String.Format("{0} {1}", Properties.Strings.AppName, Assembly.GetExecutingAssembly().GetName().Version.ToString(2));
            this.Text = this._title;

            // Setup events
            this._uiDevicesPanel.SetLibraryFolder(_libraryFolder);
            this._uiDevicesPanel.InstallPlayer += new EventHandler(Menu_InstallPlayer);
            this._uiDevicesPanel.InstallActiveSync += new EventHandler(Menu_InstallActiveSync);
            this._uiDevicesPanel.LibrarySelected += new User_Controls.DevicesPanel.LibrarySelectedEventHandler(DevicesPanel_LibrarySelected);
            this._uiDevicesPanel.ImportOldScapes += new EventHandler(DevicesPanel_ImportOldScapes);
            // Setting the selection background to the window colour makes selected rows keep the
            // normal background.
            this._uiLibraryTable.XPTable.SelectionBackColor = System.Drawing.SystemColors.Window;
            this._uiLibraryTable.XPTable.SelectionChanged += new XPTable.Events.SelectionEventHandler(XPTable_SelectionChanged);
            this._uiLibraryTable.DeletePressed += new LibraryTable.HeadersEventHandler(LibraryTable_DeletePressed);
            this._uiLibraryTable.FillCopyOptions += new LibraryTable.FillCopyOptionsEventHandler(LibraryTable_FillCopyOptions);

            // Hide this until an item is selected
            this._uiDescriptionPanel.Visible = false;

            // Description panel
            this._uiDescriptionCreators.Text = Properties.Strings.CreatedBy;

            // Toolbar
            this._uiExport.Text = Properties.Strings.ExportButton;
            this._uiTest.Text = Properties.Strings.TestButton;
            this._uiEdit.Text = Properties.Strings.EditButton;

            // Only show buttons that we can use
            if (CanFindMaker())
                this._uiEdit.Visible = true;
            // The Edit and Test buttons appear only when "mscape maker.exe" or "mscape tester.exe"
            // exists in the program directory.
            if (CanFindTester())
                this._uiTest.Visible = true;

            // Build the UI
            Internationalize();

            // Setup Removeable drive detection
            this._driveDetector = new DriveDetector(this);

            // Drive arrival and removal are passed to the devices panel, which keeps the list of
            // local libraries.
            this._driveDetector.DeviceArrived += new DriveDetectorEventHandler(
                delegate(object sender_, DriveDetectorEventArgs args)
                {
                    this._uiDevicesPanel.DriveAdded(args.Drive);
                });

            this._driveDetector.DeviceRemoved += new DriveDetectorEventHandler(
                delegate(object sender_, DriveDetectorEventArgs args)
                {
                    this._uiDevicesPanel.DriveRemoved(args.Drive);
                });

            // From here on ProcessParameters handles files directly; arguments stored earlier are
            // replayed from the timer tick hooked just below.
            this._loaded = true;
            if (this._args != null)
            {
                // The command-line file is processed through a call queued on the device timer's
                // first tick, so its dialogs open after Load returns and after the device was looked
                // for (a language pack's install window needs it). By then _localHeaders, created
                // below, exists for the refresh that ProcessParameters does.
                this._rapiTimer.Tick += delegate { this.BeginInvoke((MethodInvoker)delegate { this.ProcessParameters(this, this._args); }); };
            }

            // LocalHeaders reports results through HeadersUpdated and Finished;
            // LocalHeaders_Updated only shows them while a disk library is selected.
            this._localHeaders = new LocalHeaders(this);
            this._localHeaders.HeadersUpdated += new LocalHeaders.HeadersUpdatedEventHandler(LocalHeaders_Updated);

            this._localHeaders.Finished += new EventHandler(Headers_Finished);

            // Drives already present at start-up are added once here; later changes come from the
            // DriveDetector events.
            var removableDrives = FileUtils.GetRemovableDrivesDesktop();
            foreach (var drive in removableDrives)
            {
                // Load the devices
                this._uiDevicesPanel.DriveAdded(drive);
            }

            // StartRapi disables the timer as its first step, so this handler does its work on the
            // first tick only. If no RAPI object could be made, _remoteHeaders stays null and
            // device libraries load nothing.
            this._rapiTimer.Tick += delegate
            {
                StartRapi();

                if (this._rapi == null)
                {
                    this._remoteHeaders = null;
                }
                else
                {
                    this._remoteHeaders = new RemoteHeaders(this._rapi, _rapiLock, this);
                    this._remoteHeaders.NewHeader += new RemoteHeaders.NewHeaderEventHandler(RemoteHeader_NewHeader);
                    this._remoteHeaders.HeadersCleared += new EventHandler(RemoteHeaders_HeadersCleared);
                    this._remoteHeaders.Finished += new EventHandler(Headers_Finished);
                }
            };
            // The device connection starts from the timer rather than inline, so Load can return
            // without waiting for RAPI.
            this._rapiTimer.Enabled = true;

            // Show the first time form after the form is loaded
            // Make sure the owner of the FTF is this
            this.BeginInvoke((MethodInvoker)delegate
            {
                // Queued with BeginInvoke so the form opens after Load, owned by this window. Its
                // checkbox value is copied into the settings when it closes, and FormClosed saves
                // the settings.
                if (Properties.Settings.Default.ShowFirstTimeForm)
                {
                    var f = new FirstTimeForm();
                    f.Owner = this;
                    mscapelibrary.Forms.MessageBox.CenterForm(f);
                    f.Show();

                    f.Closed += delegate
                               {
                                   Properties.Settings.Default.ShowFirstTimeForm = f.ShowFirstTimeForm;
                                   this.Show();
                               };
                }
            });
            {
                // Delegate.BeginInvoke runs the update check on a thread-pool thread, so Load does
                // not wait for it.
                var invoker = new MethodInvoker(() =>
                {
                    var update = new AutoUpdate(GuiUtils.MainForm);
                    update.CheckForUpdates();
                });
                // Nothing waits on this call or calls EndInvoke for it.
                invoker.BeginInvoke(null, null);

                // The import button appears only when ImportOldScapes reports old mediascapes to
                // bring in.
                this._uiDevicesPanel.ImportOldScapesButtonVisible = ImportOldScapes.OldMediascapesExist;
            }
        }

        /// <summary>
        /// Hides the import button and lets the window repaint with DoEvents before the copy, which
        /// runs on the UI thread. Afterwards the button is shown again if old mediascapes still
        /// remain, and the local headers are reloaded so copied files appear in the table.
        /// </summary>
        private void DevicesPanel_ImportOldScapes(object sender, EventArgs e)
        {
            _uiDevicesPanel.ImportOldScapesButtonVisible = false;
            Application.DoEvents();

            ImportOldScapes.CopyOldScapes(this);

            _uiDevicesPanel.ImportOldScapesButtonVisible = ImportOldScapes.OldMediascapesExist;

            _localHeaders.Update();
        }

        /// <summary>
        /// Shows the ActiveSync installer chooser as a centred modal dialog and disposes it when it
        /// closes.
        /// </summary>
        private void Menu_InstallActiveSync(object sender, EventArgs e)
        {
            ActiveSyncInstallForm programSyncChooser = new ActiveSyncInstallForm();

            mscapelibrary.Forms.MessageBox.CenterForm(programSyncChooser);

            programSyncChooser.ShowDialog();
            programSyncChooser.Dispose();
        }

        #region -- Private Methods --

        /// <summary>
        /// Applies the localized strings to the menus, the link label and the toolbar tooltips; the
        /// toolbar button texts themselves are set in Load.
        /// </summary>
        private void Internationalize()
        {
            // Menu
            this._uiMenuFile.Text = Properties.Strings.MenuFile;
            this._uiMenuTools.Text = Properties.Strings.Tools;
            this._uiMenuInstallLangPack.Text = Properties.Strings.InstallLanguagePack;
            this._uiMenuDownloadLangPack.Text = Properties.Strings.DownloadLanguagePack;
            this._uiMenuHelp.Text = Properties.Strings.HelpMenu;
            this._uiMenuImport.Text = Properties.Strings.MenuImport;
            this._uiMenuExit.Text = Properties.Strings.MenuExit;
            this._uiMenuAbout.Text = Properties.Strings.MenuAbout;
            this._uiMenuInstallPlayer.Text = Properties.Strings.InstallMscapePlayer;
            this._uiMenuGettingStarted.Text = Properties.Strings.MenuGettingStarted;
            this._uiMenuHelpContent.Text = Properties.Strings.MenuHelpContents;
            this._uiMenuCreateNewMediascape.Text = Properties.Strings.CreateNewMediascape;
            this._menuRefresh.Text = Properties.Strings.MenuRefresh;

            this._uiGetMediascapes.Text = Properties.Strings.GetMoreMediascapes;

            // Toolbar
            this._uiEdit.ToolTipText = Properties.Strings.EditTooltip;
            this._uiExport.ToolTipText = Properties.Strings.ExportTooltip;
            this._uiTest.ToolTipText = Properties.Strings.TestTooltip;
        }

        /// <summary>
        /// Both LocalHeaders and RemoteHeaders raise this when they finish loading. The "no
        /// mediascapes" placeholder is shown only when the table is still empty at that point.
        /// </summary>
        private void Headers_Finished(object sender, EventArgs e)
        {
            if (this._uiLibraryTable.Count == 0)
            {
                this._uiLibraryTable.XPTable.NoItemsText = Properties.Strings.NoMediascapes;
            }
            else
            {
                this._uiLibraryTable.XPTable.NoItemsText = string.Empty;
            }
        }

        private MscapeInfo _selectedMscapeInfo;
        /// <summary>
        /// Remembers the selected entry for Export, Edit and Test and fills the description panel
        /// from its header. Passing null hides both the panel and its toolbar, which clears the
        /// selection those buttons depend on.
        /// </summary>
        private void SetDescriptionText(MscapeInfo info)
        {
            this._selectedMscapeInfo = info;
            
            if (info != null)
            {
                ScriptHeader header = info.Header;

                User_Controls.LibraryTypes libraryType;
                string libraryPath;
                // The library type is read from the devices panel here, and the toolbar is shown
                // only for Disk libraries, so entries on the device get no Export, Edit or Test
                // buttons.
                this._uiDevicesPanel.GetSelectedLibrary(out libraryPath, out libraryType);

                // Hide the export button for remote libraries
                if (libraryType == User_Controls.LibraryTypes.Disk)
                    this._uiDescriptionToolbar.Visible = true;
                else
                    this._uiDescriptionToolbar.Visible = false;

                // Layout is suspended while the four fields change, so the panel re-lays out once
                // on ResumeLayout.
                this._uiDescriptionPanel.SuspendLayout();
                this._uiDescriptionPanel.Visible = true;
                this._uiDescriptionTitle.Text = header.Title;
                this._uiDescriptionText.Text = header.Description;

                this._uiDescriptionCreators2.Text = header.Authors;
                this._uiDescriptionTags.Text = header.Tags;
                // The "created by" label is hidden only when Authors is exactly the empty string.
                this._uiDescriptionCreators.Visible = header.Authors != String.Empty;
                this._uiDescriptionPanel.ResumeLayout();
            }
            else
            {
                this._uiDescriptionPanel.Visible = false;
                this._uiDescriptionToolbar.Visible = false;
            }
        }

        /// <summary>
        /// The connection is closed inside _rapiLock so the poll thread cannot be using it at the
        /// same moment. Any exception from that is ignored, so the settings are still saved
        /// afterwards.
        /// </summary>
        private void MscapeLibraryForm2_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this._rapi != null)
            {
                try
                {
                    lock (_rapiLock)
                    {
                        this._rapi.Disconnect();
                        this._rapi.Dispose();
                        this._rapi = null;
                    }
                }
                catch (Exception)
                {
                    // do nothing
                }
            }

            // Save and dispose
            Properties.Settings.Default.Save();
        }

        private string[] _args;
        /// <summary>
        /// Opens a mediascape or language-pack file given on the command line or picked through
        /// Menu_Import. The arguments are always stored; a file is handled only when the form has
        /// loaded and at least one argument exists. Only the first argument is used. The extension
        /// test is case-sensitive, so "walk.MSZ" matches neither branch.
        /// </summary>
        public void ProcessParameters(object form, string[] args)
        {
            this._args = args;

            if (this._loaded && args.Length > 0)
            {
                string fileName = args[0];

                // A .msz file is unpacked into the library folder by a modal extractor, then the
                // local headers are reloaded so the new entries show.
                if (File.Exists(fileName) && Path.GetExtension(fileName) == ".msz")
                {
                    Form extractor = new MszExtractorForm(fileName, this._libraryFolder);
                    extractor.Owner = this;
                    extractor.ShowDialog();

                    this._localHeaders.Update();
                }
                try
                {
                    // A .mlp language pack is unpacked into the cabs folder. The language form
                    // then rescans its cabs, and the install flow starts, which needs a connected
                    // device that has the player. Errors in this branch are only traced.
                    if (File.Exists(fileName) && Path.GetExtension(fileName) == ".mlp")
                    {
                        // Import a Language Pack
                        Form extractor = new MlpExtractorForm(fileName, this._cabFolder);
                        extractor.Owner = this;
                        extractor.ShowDialog();

                        // Check for new language packs
                        if (this._uiLanguageForm != null)
                        {
                            this._uiLanguageForm.GetLanguageCabs();
                        }
                        Menu_InstallLangPack(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Error("Error Occured : " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Every window message goes to the drive detector before the base handling, so it can see
        /// device-change broadcasts.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (this._driveDetector != null)
            {
                this._driveDetector.WndProc(ref m);
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Begins Rapi thread
        /// </summary>
        private void StartRapi()
        {
            // Runs on the UI thread from the first timer tick. The timer is switched off first, so
            // a failure here is not retried.
            this._rapiTimer.Enabled = false;
            try
            {
                this._rapi = new RAPI();
                // Connect and disconnect callbacks are queued with BeginInvoke, so DeviceConnected
                // and DeviceDisconnected always run on the UI thread.
                this._rapi.RAPIConnected += new RAPIConnectedHandler(delegate { this.BeginInvoke((MethodInvoker)this.DeviceConnected); });
                this._rapi.RAPIDisconnected += new RAPIConnectedHandler(delegate { this.BeginInvoke((MethodInvoker)this.DeviceDisconnected); });
                this._rapi.Connect(false, -1);

                // Create the player installation helper
                this._playerInstallation = new PlayerInstallation(this._rapi, _rapiLock);

                // Create the Language Form
                this._uiLanguageForm = new LanguageForm(this._rapi);

                // Enable the menu items
                this._uiMenuInstallLangPack.Enabled = true;
                this._uiMenuDownloadLangPack.Enabled = true;

                // The language cabs are scanned for the Tools menu only when no arguments were
                // stored; otherwise the .mlp branch of ProcessParameters rescans them.
                if (this._args.Length <= 0)
                {
                    LoadToolsMenu();
                }
            }
            catch (Exception)
            {
                // Any failure here leaves _rapi null and shows the button that offers to install
                // ActiveSync.
                this._uiDevicesPanel.InstallActiveSyncButtonVisible = true;
                this._rapi = null;
            }
        }

        /// <summary>
        /// Rescans the language cabs and disables the install-language-pack menu item when there
        /// are none to show; Menu_Tools turns it back on once some exist.
        /// </summary>
        private void LoadToolsMenu()
        {
            if (this._uiLanguageForm != null)
            {
                this._uiLanguageForm.GetLanguageCabs();
                if (this._uiLanguageForm.LanguagesToDisplay.Count == 0)
                {
                    this._uiMenuInstallLangPack.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Method is invoked when device gets connected with desktop.
        /// </summary>
        private void DeviceConnected()
        {
            // Runs on the UI thread when the device connects. The storage folders are read under
            // the lock, and temppaths is set to the same list, so the poll thread starts from the
            // folders already added below.
            if (this._rapi != null)
            {
                lock (_rapiLock)
                {
                    try
                    {
                        // Get the paths to the connected Windows Mobile device file systems.
                        this.paths = ActiveSyncUtils.FindStorageCardsAndMyDocuments(this._rapi);
                        // temppaths and paths now refer to the same array, the baseline
                        // updateControl compares against.
                        temppaths = paths;
                    }
                    catch(Exception ex)
                    {
                        Tracer.Error(string.Format("Can't read storage cards and my documents from device. {0}", ex.Message));
                    }
                }
            }

            this._uiDevicesPanel.DeviceConnected();

            this._isDeviceConnected = true;
            // The poll thread is started through BeginInvoke, so it begins only after this method
            // has finished adding the folders.
            this.BeginInvoke((MethodInvoker)delegate { MoniterRemoviableDriveOnDevice(); });
            
            // Add the device paths to the devices panel
            foreach (string path in this.paths)
            {
                this._uiDevicesPanel.DeviceFolderAdded(path);
            }

            // Update the install player status
            UpdatePlayerInstallStatus();
        }

        /// <summary>
        /// Starts the device folder poll on a background thread at lowest priority; being a
        /// background thread, it does not keep the process alive at exit.
        /// </summary>
        private void MoniterRemoviableDriveOnDevice()
        {
            // Each connection starts a new thread, and each thread runs until it sees
            // _isDeviceConnected false.
            var t = new Thread(updateLib) { IsBackground = true, Priority = ThreadPriority.Lowest };
            t.Start();
        }

        /// <summary>
        /// Poll loop: read the device folder list under the lock when the device reports a
        /// connection, wait 10 ms, then apply the result on the UI thread. A failed read is traced
        /// and the previous deviceList is kept.
        /// </summary>
        private void updateLib()
        {
            while (this._isDeviceConnected)
            {

                if (this._rapi != null)
                {
                    lock (_rapiLock)
                    {
                        try
                        {
                            if (this._rapi.Connected)
                                deviceList = ActiveSyncUtils.FindStorageCardsAndMyDocuments(this._rapi);
                        }
                        catch (Exception ex)
                        {
                            Tracer.Error(string.Format("Can't read storage cards and my documents from device. {0}", ex.Message));
                        }
                    }
                }

                Thread.Sleep(10);
                // updateControl marshals itself with Invoke, which blocks this thread until the UI
                // thread has applied the change.
                updateControl();
            }
        }

        /// <summary>
        /// Applies the latest folder poll to the devices panel. It compares only list lengths to
        /// pick a direction: fewer folders than temppaths removes every missing one, more adds
        /// every new one, and equal lengths change nothing even if names differ. Example: temppaths
        /// {A, B} and deviceList {A} removes B; then deviceList {A, C} adds C.
        /// </summary>
        private void updateControl()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)updateControl);
                }
                else
                {

                    // Removal pass: each folder in temppaths that is not found in deviceList is
                    // removed from the panel.
                    if (temppaths.Length > deviceList.Length)//to delete the device path
                    {
                        for (int i = 0; i < temppaths.Length; i++)
                        {
                            bool match = false;
                            string item = temppaths[i];

                            for (int j = 0; j < deviceList.Length; j++)
                            {
                                if (item == deviceList[j])
                                {
                                    match = true;
                                    break;
                                }
                            }
                            
                            if (match == false)
                            {
                                this._uiDevicesPanel.DeviceFolderRemoved(item);
                                // RefreshLibrary is raised once for each folder that disappears.
                                LibraryRefreshed();
                                match = false;
                            }
                        }
                        // Updating the baseline here makes the lengths equal, so the add pass
                        // below does not run on the same call.
                        temppaths = deviceList;
                    }

                    // Add pass: each folder in deviceList that is not found in temppaths is added
                    // to the panel.
                    if (temppaths.Length < deviceList.Length)// to add the device path
                    {
                        for (int i = 0; i < deviceList.Length; i++)
                        {
                            bool match = false;
                            string item = deviceList[i];

                            for (int j = 0; j < temppaths.Length; j++)
                            {
                                if (item == temppaths[j])
                                {
                                    match = true;
                                    break;
                                }
                            }

                            if (match == false)
                            {
                                this._uiDevicesPanel.DeviceFolderAdded(item);
                                match = false;
                            }
                        }
                        temppaths = deviceList;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error("Error Occured : " + ex.Message);
            }
        }

        /// <summary>
        /// Static, so subscribers are shared across every instance of the form.
        /// </summary>
        public static event RefreshLibraryEventHandler RefreshLibrary;

        /// <summary>
        /// Raises RefreshLibrary when it has at least one subscriber.
        /// </summary>
        private void LibraryRefreshed()
        {
            if (RefreshLibrary != null)
            {
                RefreshLibrary();
            }
        }

        /// <summary>
        /// Shows or hides the "player not installed" and "player out of date" notices. Both are
        /// hidden when no device is connected. Errors are traced and leave the notices as they
        /// were.
        /// </summary>
        private void UpdatePlayerInstallStatus()
        {
            try
            {
                if (this._rapi != null && this._rapi.Connected)
                {
                    bool playerInstalled = this._playerInstallation.PlayerInstalled;
                    this._uiDevicesPanel.PlayerNotInstalledPanelVisible = !playerInstalled;
                    if (playerInstalled)
                    {
                        VersionType desktopVersion = VersionChecking.GetMscapeVersionFromRegistry();
                        VersionType devicePlayerVersion = VersionChecking.GetMscapePlayerVersionFromDevice();
                        if (desktopVersion != null && devicePlayerVersion != null)
                        {
                            // Only major and minor are compared. Desktop 2.3 against device 2.1 is
                            // out of date, and so is 3.0 against 2.9; 2.1 against 2.1 or 2.1
                            // against 2.4 is not. If either version could not be read, the notice
                            // is hidden.
                            if ((desktopVersion.MajorVersion == devicePlayerVersion.MajorVersion &&
                                  desktopVersion.MinorVersion > devicePlayerVersion.MinorVersion) ||
                                (desktopVersion.MajorVersion > devicePlayerVersion.MajorVersion))
                            {
                                this._uiDevicesPanel.PlayerOutOfDatePanelVisible = true;
                            }
                            else
                            {
                                this._uiDevicesPanel.PlayerOutOfDatePanelVisible = false;
                            }
                        }
                        else
                        {
                            this._uiDevicesPanel.PlayerOutOfDatePanelVisible = false;
                        }
                    }
                    else
                    {
                        this._uiDevicesPanel.PlayerOutOfDatePanelVisible = false;
                    }
                }
                else
                {
                    this._uiDevicesPanel.PlayerNotInstalledPanelVisible = false;
                    this._uiDevicesPanel.PlayerOutOfDatePanelVisible = false;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(MethodBase.GetCurrentMethod().Name + ": error " + ex.Message);
            }
        }

        /// <summary>
        /// Method is invoked when device gets Disconnected with desktop.
        /// </summary>
        private void DeviceDisconnected()
        {
            // Ends the poll thread; the next DeviceConnected starts a new one.
            this._isDeviceConnected = false;
            this._uiDevicesPanel.DeviceDisconnected();
            // After telling the panel, the same RAPI object is asked to connect again; a failure
            // is only traced.
            try
            {
                if (this._rapi != null)
                {
                    this._rapi.Connect(false, -1);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error("Can't reconnect to device. " + ex.Message);
            }
        }

        #region -- Menu Events --

        private void Menu_About(object sender, EventArgs e)
        {
            AboutBox ab = new AboutBox();
            ab.CopyrightText =
                String.Format("{0} {1}", Properties.Strings.AppName,
                              Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
            ab.ShowDialog();
            ab.Dispose();
        }

        /// <summary>
        /// The status is refreshed and the window repainted before the install, which runs on the
        /// UI thread, and refreshed again afterwards so the notices reflect the result.
        /// </summary>
        private void Menu_InstallPlayer(object sender, EventArgs e)
        {
            this.UpdatePlayerInstallStatus();
            Application.DoEvents();

            this._playerInstallation.Install();

            this.UpdatePlayerInstallStatus();
        }

        /// <summary>
        /// The chosen file goes through ProcessParameters, exactly as a command-line argument
        /// would, and replaces the stored _args.
        /// </summary>
        private void Menu_Import(object sender, EventArgs e)
        {
            if (this._openFileDialog.ShowDialog() == DialogResult.OK)
            {
                ProcessParameters(this, new string[] { this._openFileDialog.FileName });
            }
        }

        private void Menu_Exit(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the getting-started address from the resources with the system's default handler;
        /// failures are only traced.
        /// </summary>
        private void Menu_GettingStarted(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Properties.Resources.MscapersGettingStartedURL);
            }
            catch (Exception ex)
            {
                Tracer.Error(String.Format("Can't open link. {0}", ex.Message));
            }
        }

        private void Menu_HelpContent(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Properties.Resources.MscapersHelpURL);
            }
            catch (Exception ex)
            {
                Tracer.Error(String.Format("Can't open link. {0}", ex.Message));
            }
        }

        /// <summary>
        /// Re-enables the install-language-pack item when the Tools menu is used and languages are
        /// available; this is the counterpart of LoadToolsMenu disabling it.
        /// </summary>
        private void Menu_Tools(object sender, EventArgs e)
        {
            if (this._uiLanguageForm != null)
            {
                if (this._uiLanguageForm.LanguagesToDisplay.Count != 0)
                {
                    this._uiMenuInstallLangPack.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Downloads language packs. If CopyForm has not yet marked packs as available, its dialog
        /// is shown first. Only when packs are available afterwards does the language form download
        /// and open. Any exception ends the action with no message.
        /// </summary>
        private void Menu_DownloadLangPack(object sender, EventArgs e)
        {
            if (this._uiLanguageForm != null)
            {
                try
                {
                    CopyForm copyForm = new CopyForm(true);
                    if (!CopyForm.LangPacksAvailable)
                    {
                        copyForm.Owner = this;
                        copyForm.ShowDialog();
                    }

                    if (CopyForm.LangPacksAvailable)
                    {
                        this._uiLanguageForm.Download();
                        this._uiLanguageForm.ShowDialog();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Installs a language pack on the device. It needs the language form, a connected device
        /// and an installed player; each missing condition except the first shows a message
        /// instead.
        /// </summary>
        private void Menu_InstallLangPack(object sender, EventArgs e)
        {
            if (this._uiLanguageForm != null)
            {
                if (this._rapi != null && this._rapi.Connected)
                {
                    bool found = this._playerInstallation.PlayerInstalled;
                    if (!found)
                    {
                        mscapelibrary.Forms.MessageBox.Show(Properties.Strings.InstallMscape);
                        return;
                    }

                    this._uiLanguageForm.Install();
                    this._uiLanguageForm.ShowDialog();
                }
                else
                {
                    mscapelibrary.Forms.MessageBox.Show(Properties.Strings.DeviceNotConnected);
                }
            }
        }

        /// <summary>
        /// Replaces the whole table with the local headers, but only while a disk library is
        /// selected. Both branches write through Tracer.Error, including the normal case.
        /// </summary>
        private void LocalHeaders_Updated(Dictionary<string, MscapeInfo> headers)
        {
            if (this._currentLibraryType == User_Controls.LibraryTypes.Disk)
            {
                Tracer.Error("Got LocalHeaders_Updated event - there are {0} 'scapes", headers.Count);
                this._uiLibraryTable.ReplaceMscapes(headers);
            }
            else
            {
                Tracer.Error("Got LocalHeaders_Updated event, but we're not currently using a Disk library type");
            }
        }

        /// <summary>
        /// Remote headers arrive one at a time and are added as rows while a device folder is
        /// selected; HeadersCleared empties the table first.
        /// </summary>
        private void RemoteHeader_NewHeader(string path, MscapeInfo info)
        {
            if (this._currentLibraryType == User_Controls.LibraryTypes.RemoteFolder)
            {
                this._uiLibraryTable.AddMscape(info, path);
            }
        }

        private void RemoteHeaders_HeadersCleared(object sender, EventArgs e)
        {
            if (this._currentLibraryType == User_Controls.LibraryTypes.RemoteFolder)
            {
                this._uiLibraryTable.ClearMscapes();
            }
        }

        /// <summary>
        /// The last library chosen in the devices panel. The header event handlers filter on the
        /// type, and Menu_Refresh replays both values.
        /// </summary>
        private string _currentLibraryPath;
        private User_Controls.LibraryTypes _currentLibraryType;
        /// <summary>
        /// Switches the table to a library. It clears the description, records the path and type
        /// before starting the load, so header events raised by that load pass the type check, and
        /// then starts the header load and updates the free-space figure.
        /// </summary>
        private void DevicesPanel_LibrarySelected(string libraryPath, User_Controls.LibraryTypes type)
        {
            this.SetDescriptionText(null);

            this._currentLibraryType = type;
            this._currentLibraryPath = libraryPath;

            // Cleanup
            this._uiLibraryTable.XPTable.NoItemsText = string.Empty;
            this._uiLibraryTable.ClearSelection();

            if (type == User_Controls.LibraryTypes.Disk)
            {
                // Local library could be library mscapes or import mscapes . The file copy operation would be different for both. so setting this path to local headers class.
                this._localHeaders.SetLocalFolder(libraryPath, libraryPath.ToLower() == this._libraryFolder.ToLower());
                this._localHeaders.Update();

                // Show the path
                try
                {
                    // Column 4 shows the file path and makes sense only for local libraries. If
                    // the table has fewer columns, the exception is ignored.
                    this._uiLibraryTable.XPTable.ColumnModel.Columns[4].Visible = true;
                }
                catch (Exception) { }
            }
            else if (this._remoteHeaders != null)
            {
                this._remoteHeaders.SetRemoteFolder(libraryPath);
                this._remoteHeaders.Update();

                // Hide the path
                try
                {
                    this._uiLibraryTable.XPTable.ColumnModel.Columns[4].Visible = false;
                }
                catch (Exception) { }
            }

            // Free space is refreshed for disk and device libraries alike.
            UpdateFreeSpace(libraryPath, type);
        }

        /// <summary>
        /// Shows the free space of the library's storage in whole megabytes, rounded down by
        /// integer division. For example, 5,368,709,120 bytes gives 5120. A failed query shows -1.
        /// For a device with no RAPI object, the previous value is kept.
        /// </summary>
        private void UpdateFreeSpace(string libraryPath, User_Controls.LibraryTypes type)
        {
            if (type == User_Controls.LibraryTypes.RemoteFolder)
            {
                try
                {
                    if (this._rapi != null)
                    {
                        lock (_rapiLock)
                        {
                            var bytesFree = MscapeRapi.GetStorageCardBytesFree(libraryPath, this._rapi);
                            // The device query holds _rapiLock so it does not overlap the poll
                            // thread's calls.
                            this._uiLibraryTable.MBFreeSpace = (int)(bytesFree / (1024 * 1024));
                        }
                    }         
                }
                catch (Exception)
                {
                    this._uiLibraryTable.MBFreeSpace = -1;
                }
            }
            else if (type == User_Controls.LibraryTypes.Disk)
            {
                try
                {
                    // For a disk library the drive root of the path is used, so C:\Library\Scapes
                    // is measured on C:\.
                    string driveRoot = Path.GetPathRoot(libraryPath);
                    DriveInfo info = new DriveInfo(driveRoot);

                    this._uiLibraryTable.MBFreeSpace = (int)(info.AvailableFreeSpace / (1024 * 1024));
                }
                catch (Exception)
                {
                    this._uiLibraryTable.MBFreeSpace = -1;
                }
            }
        }

        /// <summary>
        /// Deletes the given entries after a Yes/No confirmation that states the count when there
        /// is more than one. For each entry the .msl file and its content folder are deleted
        /// separately, and a failure in either shows a message and moves on. The library is then
        /// reloaded, free space recounted, and the description cleared.
        /// </summary>
        private void DeleteMediascapes(Dictionary<string, MscapeInfo> scapes, User_Controls.LibraryTypes type)
        {
            // Send a confirmation
            string msg = scapes.Count > 1 ?
                         string.Format(Properties.Strings.DeletingNMediascapes, scapes.Count) :
                         Properties.Strings.DeletingMediascape;

            if (mscapelibrary.Forms.MessageBox.Show(Properties.Strings.SureYouWantToDelete,
                                 msg, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                foreach (var mscape in scapes)
                {
                    string mslFileName = string.Empty;

                    // Delete the file
                    try
                    {
                        // The key is the local path; for device libraries it is replaced by the
                        // entry's RemotePath below.
                        mslFileName = mscape.Key;
                        if (type == User_Controls.LibraryTypes.Disk)
                        {
                            if (File.Exists(mslFileName))
                            {
                                File.Delete(mslFileName);
                            }
                        }
                        else    // Device library
                        {
                            mslFileName = mscape.Value.RemotePath;
                            // Under the shared lock, so the poll thread doesn't use the connection meanwhile.
                            lock (_rapiLock)
                            {
                                if (this._rapi != null && this._rapi.DeviceFileExists(mslFileName))
                                {
                                    this._rapi.DeleteDeviceFile(mslFileName);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mscapelibrary.Forms.MessageBox.Show(Properties.Strings.DeleteMslFileFailed + ex.Message);
                    }

                    // Delete the associated content folders; an empty ContentFolder names none.
                    if (string.IsNullOrEmpty(mscape.Value.Header.ContentFolder))
                        continue;
                    // The content folder sits beside the .msl file: C:\Lib\walk.msl with
                    // ContentFolder "walk_files" gives C:\Lib\walk_files. The folder is removed
                    // even if the file delete above failed.
                    string directoryName = Path.Combine(Path.GetDirectoryName(mslFileName), mscape.Value.Header.ContentFolder);

                    try
                    {
                        if (type == User_Controls.LibraryTypes.Disk)
                        {
                            if (Directory.Exists(directoryName))
                            {
                                Directory.Delete(directoryName, true);
                            }
                        }
                        else    // Device library
                        {
                            lock (_rapiLock)
                            {
                                if (this._rapi != null && this._rapi.DeviceFileExists(directoryName))
                                {
                                    this._rapi.RemoveDeviceDirectory(directoryName, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mscapelibrary.Forms.MessageBox.Show(Properties.Strings.DeleteDeviceDirectoryFailed + ex.Message);
                    }

                }

                // Refresh the library
                if (type == User_Controls.LibraryTypes.Disk)
                    this._localHeaders.Update();
                else
                    this._remoteHeaders.Update();

                // Update free space
                string libraryPath;
                User_Controls.LibraryTypes libraryType;

                // The currently selected library path from the panel is used for the free-space
                // update.
                this._uiDevicesPanel.GetSelectedLibrary(out libraryPath, out libraryType);

                UpdateFreeSpace(libraryPath, type);

                // Show a complete message and remove the description
                mscapelibrary.Forms.MessageBox.Show(Properties.Strings.DeleteComplete, Properties.Strings.AppName);

                // The deleted entry may have been the one described, so the panel is cleared.
                this.SetDescriptionText(null);
            }
        }

        #endregion

        #endregion

        #region -- Description panel methods --

        /// <summary>
        /// Only a single-row selection updates the description; selecting several rows or none
        /// leaves the panel as it was. Each row's Tag holds its MscapeInfo.
        /// </summary>
        private void XPTable_SelectionChanged(object sender, XPTable.Events.SelectionEventArgs e)
        {
            if (e.NewSelectedIndicies.Length == 1)
            {
                XPTable.Models.Row row = this._uiLibraryTable.XPTable.TableModel.Rows[e.NewSelectedIndicies[0]];
                var info = (MscapeInfo)row.Tag;
                ScriptHeader header = info.Header;

                this.SetDescriptionText(info);
                this._uiDescriptionPanel.Visible = true;
            }
        }

        #endregion

        #region -- Library Table events  --

        /// <summary>
        /// The library type comes from the devices panel, which decides whether DeleteMediascapes
        /// uses File and Directory calls or RAPI calls.
        /// </summary>
        private void LibraryTable_DeletePressed(Dictionary<string, MscapeInfo> scapes)
        {
            // Get the current library and whether it's local or remote
            string libraryPath;
            User_Controls.LibraryTypes type;

            this._uiDevicesPanel.GetSelectedLibrary(out libraryPath, out type);

            // Delete them
            DeleteMediascapes(scapes, type);
        }

        /// <summary>
        /// Builds the "copy to" menu with one item per destination from the devices panel. Each
        /// item's Tag holds its library info, which Copy_Clicked reads back.
        /// </summary>
        private ToolStripItem[] LibraryTable_FillCopyOptions()
        {
            var items = new List<ToolStripItem>();

            var libs = this._uiDevicesPanel.GetCopyDestinations();

            foreach (var lib in libs)
            {
                var menu = new ToolStripMenuItem();

                // The main library is labelled with the localized "Library" name and icon; other
                // destinations show their path without backslashes, so "E:\" becomes "E:".
                var isLibrary = lib.Path.ToLower() == this._libraryFolder.ToLower();

                menu.Text = isLibrary ? Properties.Strings.Library : lib.Path.Replace("\\", string.Empty);
                if (isLibrary)
                    menu.Image = Properties.Resources.mediascape;
                else
                    menu.Image = (lib.LibraryType == User_Controls.LibraryTypes.Disk) ?
                        Properties.Resources.drive : Properties.Resources.device;

                menu.Click += new EventHandler(Copy_Clicked);
                menu.Tag = lib;
                items.Add(menu);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Copies the selected entries to the clicked destination. The source type is taken from
        /// the first selected entry, since all entries come from one library, and the copier is
        /// chosen from the source and destination pair: disk to disk, disk to device, or device to
        /// disk. Device to device is refused with a message.
        /// </summary>
        private void Copy_Clicked(object sender, EventArgs e)
        {
            var lib = (User_Controls.MediascapeLibraryInfo)((ToolStripMenuItem)sender).Tag;
            var items = this._uiLibraryTable.GetSelectedMscapes();
            User_Controls.LibraryTypes sourceLibraryType = User_Controls.LibraryTypes.Disk;

            // It doesn't really matter what file is selected to determine the location - they all need to be the same.
            foreach (var item in items)
            {
                // With nothing selected the loop does not run and the source is treated as Disk.
                sourceLibraryType = (item.Value.IsLocal) ? User_Controls.LibraryTypes.Disk : User_Controls.LibraryTypes.RemoteFolder;
                break;
            }

            BaseScriptCopier copier;

            if (lib.LibraryType == User_Controls.LibraryTypes.Disk &&
                sourceLibraryType == User_Controls.LibraryTypes.Disk)
            {
                var localCopier = new LocalFileSyncer(this);
                copier = localCopier;
            }
            else if (lib.LibraryType == User_Controls.LibraryTypes.RemoteFolder &&
                    sourceLibraryType == User_Controls.LibraryTypes.Disk)
            {
                if (this._rapi != null && this._rapi.Connected)
                {
                    var toCopier = new ToActiveSyncCopier(this);
                    toCopier.Rapi = this._rapi;
                    // Monitor is owned by the thread that entered it, so the exit is queued back
                    // to the UI thread, which took the lock below. Until then the poll thread
                    // waits on the lock, while the UI thread's own lock statements still pass
                    // because Monitor is re-entrant.
                    toCopier.Finished += delegate {this.BeginInvoke((MethodInvoker)delegate {System.Threading.Monitor.Exit(_rapiLock);});};
                    System.Threading.Monitor.Enter(_rapiLock);
                    copier = toCopier;
                }
                else
                {
                    mscapelibrary.Forms.MessageBox.Show(Properties.Strings.PleaseConnect, Properties.Strings.AppName);
                    return;
                }
            }
            else if (lib.LibraryType == User_Controls.LibraryTypes.Disk &&
                    sourceLibraryType == User_Controls.LibraryTypes.RemoteFolder)
            {
                if (this._rapi != null && this._rapi.Connected)
                {
                    var fromCopier = new FromActiveSyncCopier(this);
                    fromCopier.Rapi = this._rapi;
                    fromCopier.Finished += delegate { this.BeginInvoke((MethodInvoker)delegate { System.Threading.Monitor.Exit(_rapiLock); }); };
                    System.Threading.Monitor.Enter(_rapiLock);
                    copier = fromCopier;
                }
                else
                {
                    mscapelibrary.Forms.MessageBox.Show(Properties.Strings.PleaseConnect, Properties.Strings.AppName);
                    return;
                }
            }
            else
            {
                mscapelibrary.Forms.MessageBox.Show(Properties.Strings.ActiveSyncToActiveSyncNotSupported);
                return;
            }

            // Send the files
            string path = lib.Path;
            List<BaseScriptCopier.ProjectFile> ok;

            try
            {
                // The RAPI object is passed only when the source is the device, so the file list
                // can be read from there.
                ok = LibraryUtils.CreateFileCopyList(path, items,
                    (sourceLibraryType == User_Controls.LibraryTypes.RemoteFolder) ? this._rapi : null);
            }
            catch (Exception ex)
            {
                // No copier runs, so the lock taken for a device copy is released here.
                if (System.Threading.Monitor.IsEntered(_rapiLock))
                    System.Threading.Monitor.Exit(_rapiLock);
                mscapelibrary.Forms.MessageBox.Show(ex.Message, Properties.Strings.CopyErrors);
                return;
            }

            // The copy list and destination path are bundled for the progress form.
            BaseScriptCopier.ProjectFilesInfo projectFilesInfo = new BaseScriptCopier.ProjectFilesInfo(ok.ToArray(), path);

            if (copier != null)
            {
                // The modal progress form runs the copier; a device copier's Finished event then
                // releases the lock taken above.
                Form progress = new CopyingForm(copier, projectFilesInfo);
                progress.Owner = this;
                progress.ShowDialog();
            }
        }

        #endregion

        #region -- Export, Edit, and Test Button events --

        /// <summary>
        /// Exports the selected entry only when it is local and its file exists. The content folder
        /// is passed as null when the header names none; otherwise it is the folder beside the .msl
        /// file.
        /// </summary>
        private void Button_Export(object sender, EventArgs e)
        {
            if (this._selectedMscapeInfo != null && File.Exists(this._selectedMscapeInfo.LocalPath) && this._selectedMscapeInfo.IsLocal)
            {
                if (this._saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Prep the paths for ExportForm
                    string src = this._selectedMscapeInfo.LocalPath;
                    string content = string.IsNullOrEmpty(this._selectedMscapeInfo.Header.ContentFolder) ? null :
                                     Path.Combine(Path.GetDirectoryName(this._selectedMscapeInfo.LocalPath),
                                                  this._selectedMscapeInfo.Header.ContentFolder);
                    string dest = this._saveFileDialog.FileName;

                    ExportForm e_ = new ExportForm(src, content, dest);
                    e_.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Opens the selected local entry in "mscape maker.exe" from the program directory. Nothing
        /// happens if the maker is missing or no local file is selected; a start failure shows a
        /// message.
        /// </summary>
        private void Button_Edit(object sender, EventArgs e)
        {
            if (CanFindMaker())
            {
                try
                {
                    if (this._selectedMscapeInfo != null && File.Exists(this._selectedMscapeInfo.LocalPath) &&
                        this._selectedMscapeInfo.IsLocal)
                    {
                        // This is the same file CanFindMaker checks, so the launch matches the
                        // button's visibility.
                        string maker = Path.Combine(FileUtils.ProgramDirectory, "mscape maker.exe");

                        // The file path is quoted because it can contain spaces; the program's
                        // path is given as it is.
                        string filepath = "\"" + this._selectedMscapeInfo.LocalPath.ToString() + "\"";
                        Process.Start(maker, filepath);
                    }
                }
                catch (Exception ex)
                {
                    mscapelibrary.Forms.MessageBox.Show(String.Format(Properties.Strings.EditMediascapeFailed, ex.Message));
                }
            }
        }

        /// <summary>
        /// Opens the selected local entry in "mscape tester.exe", under the same conditions and
        /// error handling as Button_Edit.
        /// </summary>
        private void Button_Test(object sender, EventArgs e)
        {
            if (CanFindTester() && this._selectedMscapeInfo != null && File.Exists(this._selectedMscapeInfo.LocalPath) && this._selectedMscapeInfo.IsLocal)
            {
                try
                {
                    string tester = Path.Combine(FileUtils.ProgramDirectory, "mscape tester.exe");
                    var file = string.Format("\"{0}\"", this._selectedMscapeInfo.LocalPath);

                    // The path is quoted so one containing spaces reaches the tester as a single
                    // argument.
                    Process.Start(tester, file);
                }
                catch (Exception ex)
                {
                    mscapelibrary.Forms.MessageBox.Show(String.Format(Properties.Strings.TestMediascapeFailed, ex.Message));
                }
            }
        }

        /// <summary>
        /// Opens the site address from the resources; failures are only traced.
        /// </summary>
        private void Button_MscapersDotCom(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(Properties.Resources.MscapersURL);
            }
            catch (Exception ex)
            {
                Tracer.Error(String.Format("Can't open link. {0}", ex.Message));
            }
        }

        #endregion

        #region -- Helper Begin Routines --

        /// <summary>
        /// True when "mscape tester.exe" exists in the program directory; Load uses it for the Test
        /// button's visibility and Button_Test checks it again before launching.
        /// </summary>
        private bool CanFindTester()
        {
            var tester = Path.Combine(FileUtils.ProgramDirectory, "mscape tester.exe");
            if (File.Exists(tester))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when "mscape maker.exe" exists in the program directory; it controls the Edit
        /// button and is checked again by Button_Edit.
        /// </summary>
        private bool CanFindMaker()
        {
            var maker = Path.Combine(FileUtils.ProgramDirectory, "mscape maker.exe");
            if (File.Exists(maker))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// One lock object shared by every instance of the form and exposed through RapiLock; it
        /// serializes use of the RAPI connection across the UI thread, the poll thread and other
        /// classes.
        /// </summary>
        static object _rapiLock = new object();

        #endregion

        /// <summary>
        /// Posts the message to the UI thread with BeginInvoke; an exception from that call, as
        /// when the window handle does not exist, is ignored.
        /// </summary>
        private void Thread_Message(string message)
        {
            try
            {
                // The message is delivered to ReceivedMessage on the UI thread.
                this.BeginInvoke(new MessageEventHandler(ReceivedMessage), message);
            }
            catch (Exception)
            {
                // Eat it
            }
        }

        private void ReceivedMessage(string message)
        {
        }

        /// <summary>
        /// Completed events are answered by queuing a delegate on the UI thread.
        /// </summary>
        private void Install_Completed(object sender, EventArgs e)
        {
            this.BeginInvoke((MethodInvoker)delegate
                {
                });
        }

        /// <summary>
        /// Starts the maker with no file, so it opens with a new mediascape. Nothing happens when
        /// the maker is missing, and a start failure shows a message.
        /// </summary>
        private void Menu_CreateNewMediascape(object sender, EventArgs e)
        {
            var maker = Path.Combine(FileUtils.ProgramDirectory, "mscape maker.exe");
            if (File.Exists(maker))
            {
                try
                {
                    Process.Start(maker);
                }
                catch (Exception ex)
                {
                    mscapelibrary.Forms.MessageBox.Show(string.Format("{0}. {1}",
                        Properties.Strings.ErrorCantStartMscapeMaker, ex.Message));
                }
            }
        }

        /// <summary>
        /// Reloads the current library by replaying the last selection with the stored path and
        /// type; any exception is written to the console and the view is left as it is.
        /// </summary>
        private void Menu_Refresh(object sender, EventArgs e)
        {
            try
            {
                this.DevicesPanel_LibrarySelected(this._currentLibraryPath, this._currentLibraryType);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
