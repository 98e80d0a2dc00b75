/*
 * Builds and drives a small-screen menu form with a top bar, a paged middle list and a bottom
 * button bar, switching content among the mediascape chooser, the main settings menu, the sensor
 * port setup list and full-screen info screens. Keys, soft keys and bottom-bar buttons all funnel
 * into handlers that either forward input to the open info screen or page and select within the
 * middle list, then refresh the page arrows and "n of m" text. The mediascape list is kept current
 * by a thread-pool scan of the disk, whose findings are marshalled back with Invoke and merged
 * into a header table owned by the UI thread. The player's state stack decides which menu is
 * active, so most actions push or pop a PlayerStateEnum value rather than changing controls
 * directly.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.Core.Interfaces;
using mScapePlayer;

using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
	/// <summary>
	/// Summary description for MenuSystem.
	/// </summary>
	public class MenuSystem : System.Windows.Forms.Form
	{
        /// <summary>
        /// Container for designer-created components; only disposed in Dispose and never filled by
        /// InitializeComponent here.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private BottomBar _bottomBar;
        private MenuPanelMiddle _middlePanel;
        private TopBar _topBar;
        private System.Windows.Forms.Timer _updateTimer;
        /// <summary>
        /// The info screen currently filling the form, or null when a menu list is shown; while
        /// set, key and arrow input goes to it instead of the middle panel.
        /// </summary>
        private BaseInfoScreen currentBaseInfoScreen;
        /// <summary>
        /// Non-null only while a sensor port is being chosen; it lives on the player's form, not
        /// this one, and ChangePort refuses to open a second one.
        /// </summary>
        private PortChooserControl _portChooser;
        private SettingsAndConfigEngine _settings;
        private LanguageSettingsInfoScreen _langScreen;
        /// <summary>
        /// Tracks whether the soft key handlers are attached to the player, so Show and Hide
        /// subscribe and unsubscribe exactly once.
        /// </summary>
        private bool _softButtonsCaptured;
        /// <summary>
        /// The three selection fields remember the highlighted entry of each menu across hide and
        /// show, so returning to a menu restores where the user was.
        /// </summary>
        private int _selectedChooseMscape;
        private int _selectedMainMenu;
        private int _selectedPortConfig;

        /// <summary>
        /// Deepest folder level searched below each content folder: the folder itself is depth 0,
        /// so files up to two levels beneath it are found, e.g. Docs\A\B\x.msl is found but
        /// Docs\A\B\C\y.msl is not.
        /// </summary>
        private const int MAX_SCAN_DEPTH = 2;

		// Hashtable of the header information of mediascapes found 
		private Hashtable _headers = new Hashtable();
		/// <summary>
		/// Filenames reported missing by a scan; they are dropped from _headers only in
		/// DoneCheckingMediascapes, once the whole scan has reported.
		/// </summary>
		private List<string> _headersToRemove = new List<string>();
		/// <summary>
		/// Compared with a lowercased file extension, so it has to stay lowercase and include the
		/// leading dot.
		/// </summary>
		private string _fileNameExtension = ".msl";

        /// <summary>
        /// Standard form disposal: managed components go only when disposing is true, then the base
        /// form releases its handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designed for a 240 by 320 client area with DPI scaling, but the window is maximised, so
        /// the real size comes from the screen.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = System.Drawing.Color.Black;
            ClientSize = new System.Drawing.Size(240, 320);
            ControlBox = false;
            Location = new System.Drawing.Point(0, 0);
            Name = "ListMenu";
            Text = "ListMenu";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ResumeLayout(false);
        }

        public MenuSystem()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public TopBar TopBar
        {
            get { return _topBar; }
        }

        /// <summary>
        /// Creates the three child controls the first time and docks them; the handlers further
        /// down are attached on every call, so call this once per form before any Show method.
        /// </summary>
        public void PreloadForm()
        {
            if (_bottomBar == null)
            {
                _bottomBar = new BottomBar();
                // The bottom bar's buttons are routed to the same logic as hardware keys, so touch
                // and key input behave alike.
                _bottomBar.onBackButton += _bottomBar_onBackButton;
                _bottomBar.onDownButton += _bottomBar_onDownButton;
                _bottomBar.onUpButton += _bottomBar_onUpButton;
                _bottomBar.onOkButton += _bottomBar_onOkButton;
                _bottomBar.onCustomButton += _bottomBar_onCustomButton;
                Controls.Add(_bottomBar);
            }
            if (_middlePanel == null)
            {
                _middlePanel = new MenuPanelMiddle();
                Controls.Add(_middlePanel);
            }
            if (_topBar == null)
            {
                _topBar = new TopBar();
                _topBar.showX = false;
                Controls.Add(_topBar);
            }
            
            _middlePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _bottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            _topBar.Dock = System.Windows.Forms.DockStyle.Top;

            // In WinForms docking, controls at the front of the z-order dock last, so bringing the
            // fill panel forward lets it take only the space left between the top and bottom bars.
            _middlePanel.BringToFront();

            KeyDown += new KeyEventHandler(MenuSystem_KeyDown);
            // Every child gets the key handler too, because key events go to the focused child
            // rather than the form.
            foreach (Control c in Controls)
            {
                c.KeyDown += new KeyEventHandler(MenuSystem_KeyDown);
            }

            // A static event: any port row in the sensor setup list raises it to open the port
            // chooser through ChangePort.
            MenuBarChangePortSettings.ChangePort += new ChangeThisPortEventDelegate(ChangePort);

            _middlePanel.Resize += new EventHandler(_middlePanel_Resize);
        }

		/// <summary>
		/// Attaches the player's soft key events to the key handler before showing; the flag keeps
		/// repeated Show calls from stacking extra subscriptions.
		/// </summary>
		public void Show()
		{
            if (!_softButtonsCaptured)
            {
                mScapePlayer.ThePlayer.SoftOnePressed += MenuSystem_KeyDown;
                mScapePlayer.ThePlayer.SoftTwoPressed += MenuSystem_KeyDown;
                _softButtonsCaptured = true;
            }
			base.Show();
		}

        /// <summary>
        /// Mirror of Show: detaches the soft key handlers so a hidden menu no longer reacts to
        /// them.
        /// </summary>
        public void Hide()
        {
            if (_softButtonsCaptured)
            {
                mScapePlayer.ThePlayer.SoftOnePressed -= MenuSystem_KeyDown;
                mScapePlayer.ThePlayer.SoftTwoPressed -= MenuSystem_KeyDown;
                _softButtonsCaptured = false;
            }
            base.Hide();
        }

        /// <summary>
        /// Central key router. Key codes follow System.Windows.Forms.Keys: 37/39 Left/Right page,
        /// 38/40 Up/Down move the selection, 27 Escape and 13 Enter, 112/113 F1/F2 are the soft
        /// keys. The order of checks matters: touch filtering first, then the open info screen,
        /// then menu navigation, then the soft keys.
        /// </summary>
        private void MenuSystem_KeyDown(object sender, KeyEventArgs e)
        {
            // On a touch screen only F1 and F2 get through; every other key is ignored without
            // being marked handled.
            if (mScapePlayer.ThePlayer.IsTouchScreen)
            {
                // no soft buttons for touch screens
                if (e.KeyValue != 112 && e.KeyValue != 113)
                {
                    return;
                }
            }

            // An open info screen takes every key that got past the touch filter, including
            // Escape, and nothing else runs.
            if (currentBaseInfoScreen != null)
            {
                currentBaseInfoScreen.InfoScreen_KeyDown(sender, e);
                return;
            }
            bool isMenuDisplaying = false;
            // Paging and moving the selection are allowed only in the three list menu states; in
            // other states the keys are still swallowed.
            switch (mScapePlayer.ThePlayer.CurrentState)
            {
                case PlayerStateEnum.LoadingMenu:
                case PlayerStateEnum.SettingsMenu:
                case PlayerStateEnum.InSensorSetupMenu:
                    isMenuDisplaying = true;
                    break;
            }
            if(e.KeyValue == 37)
            {
                // Left never pages below 0 and Right never beyond TotalPages - 1; with 3 pages,
                // Right from page 2 does nothing.
                if(isMenuDisplaying && _middlePanel.PageNumber > 0)
                {
                    _middlePanel.PageNumber--;
                    calcUpAndDownArrows();
                }
                e.Handled = true;
                return;
            }
            if(e.KeyValue == 39)
            {
                if(isMenuDisplaying && _middlePanel.PageNumber < _middlePanel.TotalPages - 1)
                {
                    _middlePanel.PageNumber++;
                    calcUpAndDownArrows();
                }
                e.Handled = true;
                return;
            }
            if(e.KeyValue == 27)
            {
                // Escape always steps back one state on the player's state stack, whatever is
                // displayed.
                mScapePlayer.ThePlayer.PopLastState();
                e.Handled = true;
                return;
            }
            if(e.KeyValue == 38)
            {
                if(isMenuDisplaying)
                {
                    // SelectedEntry is stepped by one with no range check here, so the middle
                    // panel's setter decides what happens at either end.
                    _middlePanel.SelectedEntry--;
                    calcUpAndDownArrows();
                }
                e.Handled = true;
                return;
            }
            if(e.KeyValue == 40)
            {
                if(isMenuDisplaying)
                {
                    _middlePanel.SelectedEntry++;
                    calcUpAndDownArrows();
                }
                e.Handled = true;
                return;
            }
            if(e.KeyValue == 13)
            {
                // In the mediascape description state Enter acts as a right click on the selected
                // entry; everywhere else it is a normal click.
                if (mScapePlayer.ThePlayer.CurrentState == PlayerStateEnum.InDescScreen)
                {
                    _middlePanel.RightClickSelected();
                }
                else
                {
                    _middlePanel.ClickSelected();
                }
                e.Handled = true;
                return;
            }
            // While the port chooser is open the soft keys belong to it, and the checks below are
            // not reached.
            if (e.KeyValue == 112 && _portChooser != null)
            {
                // soft 1
                _portChooser.SoftOnePressed();
                e.Handled = true;
                return;
            }
            if (e.KeyValue == 113 && _portChooser != null)
            {
                // soft 2
                _portChooser.SoftTwoPressed();
                e.Handled = true;
                return;
            }
            // F1 steps back one state, except in the settings menu with no mediascape loaded,
            // where it is only swallowed.
            if (e.KeyValue == 112)
            {
                e.Handled = true;
                if (mScapePlayer.ThePlayer.CurrentState == PlayerStateEnum.SettingsMenu && MediascapeManager.Mediascape == null)
                {
                    return;
                }
                mScapePlayer.ThePlayer.PopLastState();
            }
            // F2 has no menu action and is only marked handled.
            if (e.KeyValue == 113)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// The bottom bar's up button pages back a whole page, unlike the Up key, which moves the
        /// selection; an open info screen gets it as an Up key instead.
        /// </summary>
        private void _bottomBar_onUpButton(Object sender, EventArgs e)
        {
            if (currentBaseInfoScreen != null)
            {
                currentBaseInfoScreen.InfoScreen_KeyDown(sender, new KeyEventArgs((Keys)38));
                return;
            }
            // Paging only applies while the middle panel is a child of this form.
            if (_middlePanel != null && Controls.Contains(_middlePanel))
            {
                if (_middlePanel.PageNumber > 0)
                {
                    _middlePanel.PageNumber--;
                }
                calcUpAndDownArrows();
            }
        }

        /// <summary>
        /// Pages forward while another page exists: with TotalPages 3, PageNumber 1 becomes 2, and
        /// at 2 it stays because 3 is not below 3.
        /// </summary>
        private void _bottomBar_onDownButton(Object sender, EventArgs e)
        {
            if (currentBaseInfoScreen != null)
            {
                currentBaseInfoScreen.InfoScreen_KeyDown(sender, new KeyEventArgs((Keys)40));
                return;
            }
            if (_middlePanel != null && Controls.Contains(_middlePanel))
            {
                if (_middlePanel.PageNumber + 1 < _middlePanel.TotalPages)
                {
                    _middlePanel.PageNumber++;
                }
                calcUpAndDownArrows();
            }
        }

        /// <summary>
        /// Recomputes the bottom bar from the middle panel's paging: up is off on page 0, down is
        /// off on the last page, and the top line shows the page as "n of m". Info screens manage
        /// their own buttons, so it does nothing while one is open.
        /// </summary>
        private void calcUpAndDownArrows()
        {
            if (currentBaseInfoScreen != null)
            {
                return;
            }
            if (_middlePanel != null && Controls.Contains(_middlePanel)
                && _bottomBar != null && Controls.Contains(_bottomBar))
            {
                if (_middlePanel.PageNumber == 0)
                {
                    _bottomBar.UpEnabled = false;
                }
                else
                {
                    _bottomBar.UpEnabled = true;
                }
                // Uses >= so an empty list whose TotalPages is 0 also disables down, since 0 >=
                // -1.
                if (_middlePanel.PageNumber >= _middlePanel.TotalPages - 1)
                {
                    _bottomBar.DownEnabled = false;
                }
                else
                {
                    _bottomBar.DownEnabled = true;
                }
                // A single page gets no page text: page 0 of 1 clears the line instead of showing
                // "1 of 1".
                if (_middlePanel.PageNumber == 0 && _middlePanel.TotalPages == 1)
                {
                    _bottomBar.TopLine = "";
                    return;
                }
                StringBuilder info = new StringBuilder();
                // PageNumber is zero based, so page index 1 of 3 pages is shown as "2 of 3" with
                // the localised word between.
                info.Append(_middlePanel.PageNumber + 1);
                info.Append(" ");
                info.Append(LanguageEngine.GetString("of"));
                info.Append(" ");
                info.Append(_middlePanel.TotalPages);

                _bottomBar.TopLine = info.ToString();
            }
        }

        /// <summary>
        /// The device settings screen gets a chance to handle Back itself; for every other case
        /// Back pops one player state.
        /// </summary>
        private void _bottomBar_onBackButton(Object sender, EventArgs e)
        {
            if (currentBaseInfoScreen != null && currentBaseInfoScreen is DeviceSettingsInfoScreen)
            {
                ((DeviceSettingsInfoScreen)currentBaseInfoScreen).BackPressed();
                return;
            }
            mScapePlayer.ThePlayer.PopLastState();

        }

        /// <summary>
        /// OK only has a meaning on the language screen, where it is passed to that screen's own OK
        /// handler.
        /// </summary>
        private void _bottomBar_onOkButton(Object sender, EventArgs e)
        {
            // ok button pressed in language
            if (currentBaseInfoScreen is LanguageSettingsInfoScreen)
            {
                // Goes to _langScreen, the screen LanguageSettings stored, rather than through
                // currentBaseInfoScreen.
                _langScreen._langScreen_onOkButton(this, e);
            }
        }

        /// <summary>
        /// The custom button (Play, Retry) does what the second soft key does on the open screen.
        /// </summary>
        private void _bottomBar_onCustomButton(Object sender, EventArgs e)
        {
            if (currentBaseInfoScreen != null)
            {
                // F2 is the second soft key, so the custom button reaches the info screen through
                // the same key path.
                currentBaseInfoScreen.InfoScreen_KeyDown(sender, new KeyEventArgs(Keys.F2));
            }
        }

        #region Select Mediascape Screen Section

        /// <summary>
        /// Fills the list with the headers already known, restores the remembered selection, starts
        /// a fresh disk scan and titles the screen with the loaded mediascape or a prompt.
        /// </summary>
        public void ShowSelectScapeMenu()
        {
            _bottomBar.BarState = BottomBar.BottomBarStates.BackAndArrows;
            _bottomBar.Invalidate();

            LoadMediaScapeMenue();
            _middlePanel.SelectedEntry = _selectedChooseMscape;
            _middlePanel.redrawMenus();
            calcUpAndDownArrows();
            // Assigns the selection back through the setter once the entries are redrawn.
            _middlePanel.SelectedEntry = _middlePanel.SelectedEntry;

            if (MediascapeManager.Mediascape == null)
            {
                _topBar.Headline = LanguageEngine.GetString("Please Choose Mediascape");
            }
            else
            {
                _topBar.Headline = MediascapeManager.Mediascape.Header.Title;
            }
            Show();
        }

        /// <summary>
        /// Stops the periodic rescans by disposing the timer; a scan still running can later create
        /// a new timer only if the loading menu is showing again.
        /// </summary>
        public void HideSelectScapeMenu()
        {
            if (_updateTimer != null)
            {
                _updateTimer.Enabled = false;
                _updateTimer.Tick -= new EventHandler(_updateTimer_Tick);
                _updateTimer.Dispose();
                _updateTimer = null;
            }
            _selectedChooseMscape = _middlePanel.SelectedEntry;
        }

        /// <summary>
        /// Shows cached results at once, then starts a background scan that adds and removes
        /// entries as it finds changes.
        /// </summary>
        private void LoadMediaScapeMenue()
        {
            _middlePanel.ClearMenus();

            // A copy: a scan's result can be added while the entries are made (Mono runs a
            // pending Invoke when a control is made).
            foreach (DictionaryEntry de in (Hashtable)_headers.Clone())
            {
                // The table's keys are full file paths and its values are the parsed script
                // headers.
                _middlePanel.AddMenuBarInfo(new MenuBarInfoLoadmScape((String)de.Key, (GartaFen.Core.Mediascape.ScriptHeader)de.Value));
            }
            
            // The scan starts after the list is built, so new findings arrive as extra entries
            // through FoundNewMediascape.
            UpdateHeaderListAsync();
            
        }
        
        
        /// <summary>
        /// The worker gets a snapshot of the known headers and compares it with the files on disk;
        /// only the UI thread reads or changes _headers itself.
        /// </summary>
        public void UpdateHeaderListAsync()
        {
            // clone hashtable for thread safety
            Hashtable clone = (Hashtable)_headers.Clone();

            // Runs PopulateHeaderList on a thread-pool thread with the snapshot as its state
            // argument.
            ThreadPool.QueueUserWorkItem(new WaitCallback(PopulateHeaderList), clone);
        }

        // callback from PopulateHeaderList for each time we find an mScape
        private delegate void FoundNewMediascapeDelegate(String filename, GartaFen.Core.Mediascape.ScriptHeader header);
        /// <summary>
        /// Runs on the UI thread through Invoke. Findings are kept only while the loading menu is
        /// showing; otherwise they are dropped and not added to _headers, so a later scan reports
        /// them again.
        /// </summary>
        private void FoundNewMediascape(String filename, GartaFen.Core.Mediascape.ScriptHeader header)
        {
            if (filename == null || header == null)
            {
                return;
            }
            if (mScapePlayer.ThePlayer.CurrentState == PlayerStateEnum.LoadingMenu)
            {
                // The key check stops a file from being listed twice if it was added since the
                // scan's snapshot was taken.
                if (!_headers.ContainsKey(filename))
                {
                    _middlePanel.AddMenuBarInfo(new MenuBarInfoLoadmScape(filename, header));
                    _headers.Add(filename, header);
                    _middlePanel.redrawMenus();
                    calcUpAndDownArrows();
                }
            }
        }

        private delegate void LostOldMediascapeDelegate(String filename);
        /// <summary>
        /// Runs on the UI thread through Invoke; removes the row now but leaves the _headers entry
        /// until the scan finishes.
        /// </summary>
        private void LostOldMediascape(String filename)
        {
            if (mScapePlayer.ThePlayer.CurrentState == PlayerStateEnum.LoadingMenu)
            {
                _middlePanel.RemoveMenuBar(filename);
                _headersToRemove.Add(filename);
                _middlePanel.redrawMenus();
                calcUpAndDownArrows();
                // If removing rows shrank the list, the page is moved back onto the last page:
                // PageNumber 2 with TotalPages now 2 becomes 1.
                if (_middlePanel.PageNumber + 1 > _middlePanel.TotalPages)
                {
                    _middlePanel.PageNumber = _middlePanel.TotalPages - 1;
                }
            }
        }

        private delegate void DoneCheckingMediascapesDelegate();
        /// <summary>
        /// Ends each scan on the UI thread: applies the deferred removals and arms a one-shot timer
        /// so another scan starts five seconds later.
        /// </summary>
        private void DoneCheckingMediascapes()
        {
            if (mScapePlayer.ThePlayer.CurrentState == PlayerStateEnum.LoadingMenu)
            {
                calcUpAndDownArrows();
                foreach (string s in _headersToRemove)
                {
                    _headers.Remove(s);
                }
                _headersToRemove.Clear();
                if (_updateTimer == null)
                {
                    _updateTimer = new System.Windows.Forms.Timer();
                    // 5000 ms between the end of one scan and the start of the next.
                    _updateTimer.Interval = 5000;
                    _updateTimer.Tick += new EventHandler(_updateTimer_Tick);
                }
                _updateTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Disables the timer before scanning, so only one scan runs at a time;
        /// DoneCheckingMediascapes turns it back on when that scan ends.
        /// </summary>
        void _updateTimer_Tick(object sender, EventArgs e)
        {
            _updateTimer.Enabled = false;
            UpdateHeaderListAsync();
        }


        // runs in its own thread everytime we need to update it.
        private void PopulateHeaderList(Object state)
        {
            if (state == null)
            {
                return;
            }
            Hashtable threadSafeTable = (Hashtable)state;

            // One pass over all content folders; the result can hold the same path twice if
            // content folders overlap.
            String[] filenames = findAllMediascapeFiles();

            for (int i = 0; i < filenames.Length; i++)
            {
                // Only files missing from the snapshot are parsed, so known mediascapes are not
                // reloaded on each scan.
                if (!threadSafeTable.ContainsKey(filenames[i]))
                {
                    // must be a new file, check if its actually an mScape file
                    GartaFen.Core.Mediascape.ScriptHeader header = GartaFen.Core.Mediascape.LoadScriptHeader(filenames[i]);
                    // A null header means the file could not be read as a mediascape, and it is
                    // left out of the list.
                    if (header != null)
                    {
                        // it is an mscape file
                        if (header.Title == "")
                        {
                            // no title, use the filename instead.
                            header.Title = Path.GetFileNameWithoutExtension(filenames[i]);
                        }
                    

                        FoundNewMediascapeDelegate nm = new FoundNewMediascapeDelegate(FoundNewMediascape);
                        Object[] args = new Object[2];
                        args[0] = filenames[i];
                        args[1] = header;
                        // Must go through Invoke because the middle panel and _headers belong to
                        // the UI thread.
                        base.Invoke(nm, args);
                    }
                }
            }

            // Each known path is compared with every found path, so with 20 known and 20 found
            // files this does 400 string comparisons per scan.
            foreach (DictionaryEntry de in threadSafeTable)
            {
                bool isFound = false;
                foreach (String s in filenames)
                {
                    if ((String)de.Key == s)
                    {
                        isFound = true;
                    }
                }

                if (!isFound)
                {
                    LostOldMediascapeDelegate nm = new LostOldMediascapeDelegate(LostOldMediascape);
                    Object[] args = new Object[1];
                    args[0] = de.Key.ToString();
                    base.Invoke(nm, args);
                }
            }

            // Reported even when nothing changed, because this call re-arms the timer for the next
            // scan.
            base.Invoke(new DoneCheckingMediascapesDelegate(DoneCheckingMediascapes));
        }

        // returns an array of all the filenames to scan
        private string[] findAllMediascapeFiles()
        {
            // find the content folders of all the storage cards
            string[] contentFolders = findContentDirectories();
            ArrayList filenames = new ArrayList();


            foreach (string path in contentFolders)
            {
                findMediascapesInThisDirectory(filenames, path, 0);
            }

            return (string[])filenames.ToArray(typeof(string));
        }

        // returns the list of folders that should be scanned
        private string[] findContentDirectories()
        {
            ArrayList contentDirectories = new ArrayList();

            contentDirectories.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));

            // The root of the file system, written as a single backslash.
            DirectoryInfo root = new DirectoryInfo("\\");
            FileAttributes attributes = FileAttributes.Directory | FileAttributes.Temporary;

            // get all the sub directories of the root file system.
            foreach (FileSystemInfo info in root.GetFileSystemInfos())
            {
                // is is a temp direcotory? there is probably a better way to tell traditional directories and temporary 
                // (probably storage card) directories, but I can't find one.
                if ((info.Attributes & attributes) == attributes)
                {
                    contentDirectories.Add(info.FullName);
                }
            }

            return (string[])contentDirectories.ToArray(typeof(string));
        }


        // recursive function to find the directories, found names are added to filenames
        private void findMediascapesInThisDirectory(ArrayList filenames, string directory, int depth)
        {
            DirectoryInfo d = new DirectoryInfo(directory);

            // directories without read permissions will throw an exeption.
            // They will just be ignored, they aren't the directories we are looking for anyway...
            try
            {
                // If listing this folder throws, the whole folder is skipped, including any files
                // and subfolders not yet visited, and the error is traced.
                foreach (FileSystemInfo info in d.GetFileSystemInfos())
                {
                    if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        if (depth < MAX_SCAN_DEPTH)
                        {
                            findMediascapesInThisDirectory(filenames, info.FullName, depth + 1);
                        }
                    }
                    else
                    {
                        // The extension is lowercased first, so "Tour.MSL" matches as well as
                        // "tour.msl".
                        if (info.Extension.ToLower() == _fileNameExtension)
                        {
                            filenames.Add(info.FullName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // this exception is thrown if we cannot read the file or directory contents for some reason
                Tracer.Error("Failed to read folder info");
            }
        }
        #endregion

        /// <summary>
        /// Description screens are shown through the same path as other info screens;
        /// ShowInfoScreen pushes InDescScreen for them.
        /// </summary>
        public void ShowDescScreen(BaseInfoScreen screen)
        {
            ShowInfoScreen(screen);
        }

        #region Main Menu Section

        /// <summary>
        /// Subscribes to GPS changes so the GPS row stays current, rebuilds the menu, restores the
        /// selection and sets the headline and bottom bar by whether a mediascape is loaded.
        /// </summary>
        public void ShowMainMenu()
        {
            if (mScapePlayer.ThePlayer.GpsCore != null)
            {
                // Each call adds a subscription, so each ShowMainMenu needs a matching
                // HideMainMenu to keep a single one.
                mScapePlayer.ThePlayer.GpsCore.OnStateChanged += new EventHandler(GpsCore_OnStateChanged);
                mScapePlayer.ThePlayer.GpsCore.OnNumberOfSatellitesChanged += new EventHandler(GpsCore_OnNumberOfSatellitesChanged);
            }

            BuildSettingsMenu();
            _middlePanel.SelectedEntry = _selectedMainMenu;
            _middlePanel.redrawMenus();
            _middlePanel.SelectedEntry = _middlePanel.SelectedEntry;
            

            if (MediascapeManager.Mediascape != null)
            {
                _topBar.Headline = MediascapeManager.Mediascape.Header.Title;
                _bottomBar.BarState = BottomBar.BottomBarStates.BackAndArrows;
            }
            else
            {
                _topBar.Headline = LanguageEngine.GetString("Not loaded");
                // With nothing loaded the bar shows no back button, so there is no earlier state
                // offered to return to from here.
                _bottomBar.BarState = BottomBar.BottomBarStates.ArrowsOnly;
            }



            calcUpAndDownArrows();
            UpdateGpsInfoOnMenu();

            // After a rebuild with fewer entries the remembered page can lie past the end, so it
            // is moved onto the last page.
            if (_middlePanel.PageNumber + 1 > _middlePanel.TotalPages)
            {

                _middlePanel.PageNumber = _middlePanel.TotalPages - 1;
            }
            Show();
        }

        /// <summary>
        /// Like ShowMainMenu, this checks that GpsCore is not null first.
        /// </summary>
        public void HideMainMenu()
        {
            if (mScapePlayer.ThePlayer.GpsCore != null)
            {
                // Removing a newly created delegate works because delegates with the same target
                // and method compare equal.
                mScapePlayer.ThePlayer.GpsCore.OnStateChanged -= new EventHandler(GpsCore_OnStateChanged);
                mScapePlayer.ThePlayer.GpsCore.OnNumberOfSatellitesChanged -= new EventHandler(GpsCore_OnNumberOfSatellitesChanged);
            }

            // Saved so the next ShowMainMenu can restore the highlighted entry.
            _selectedMainMenu = _middlePanel.SelectedEntry;
        }

        /// <summary>
        /// Rebuilds the main menu from scratch. Kiosk mode with a limited menu hides the load,
        /// sensor, language, minimise and exit rows; the button help and designer rows appear only
        /// when a mediascape is loaded.
        /// </summary>
        private void BuildSettingsMenu()
        {
            _middlePanel.ClearMenus();

            // load mediascape entry
            if (!mScapePlayer.ThePlayer.KioskMode.CurrentlyLimitMenu)
            {
                MenuBarInfoMainMenu menuBar;
                menuBar = new MenuBarInfoMainMenu(LanguageEngine.GetString("Load mediascape"), "",
                                                  SkinEngine.LoadFileIcon);
                menuBar.clicked += loadNewScape;
                _middlePanel.AddMenuBarInfo(menuBar);
            }

            // edit mediascape settings entry
            MenuBarInfoMainMenu menuBar1;
            menuBar1 = new MenuBarInfoMainMenu(LanguageEngine.GetString("Device Settings"),
                                               LanguageEngine.GetString("Change device settings"), SkinEngine.SettingsIcon);
            menuBar1.clicked += DeviceSettings;
            _middlePanel.AddMenuBarInfo(menuBar1);

            // buttons help entry
            if (MediascapeManager.Mediascape != null)
            {
                // With registered buttons the row's text lists each button as "position:
                // description", one per line, the position text run through the language lookup.
                if (PlayerObjectAccess.ButtonsRegistered)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (PlayerObjectAccess.ButtonDescription bd in mScapePlayer.ThePlayer.ButtonDescriptions)
                    {
                        sb.Append(LanguageEngine.GetString(bd.Position.ToString()));
                        sb.Append(": ");
                        sb.Append(bd.Description);
                        sb.Append("\r\n");
                    }

                    MenuBarInfoMainMenu menuBar2;
                    menuBar2 = new MenuBarInfoMainMenu(LanguageEngine.GetString("Button Help"),
                                                       sb.ToString(), SkinEngine.ButtonHelpOnIcon);
                    menuBar2.clicked += ShowButtonHelp;
                    _middlePanel.AddMenuBarInfo(menuBar2);
                }
                else
                {
                    _middlePanel.AddMenuBarInfo(new MenuBarInfoMainMenu(LanguageEngine.GetString("Buttons not used"),
                                                                        LanguageEngine.GetString(
                                                                            "This mediascape does not use buttons"),
                                                                        SkinEngine.ButtonHelpOffIcon));
                }
            }


            // gps entry
            MenuBarInfoMainMenu menuBar3;
            // Added with placeholder "not connected" text; UpdateGpsInfoOnMenu just below then
            // passes the current GPS state for the "GPS" row to the middle panel.
            menuBar3 = new MenuBarInfoMainMenu(LanguageEngine.GetString("GPS"),
                                               LanguageEngine.GetString("You are not connected"), SkinEngine.GPSNotConnected);
            menuBar3.clicked += ShowGpsScreen;
            _middlePanel.AddMenuBarInfo(menuBar3);


            UpdateGpsInfoOnMenu();


            // debug mode entry
            if (MediascapeManager.Mediascape != null && mScapePlayer.ThePlayer.IsTouchScreen && !mScapePlayer.ThePlayer.KioskMode.Enabled && MediascapeManager.Mediascape.Header.AllowDebugging)
            {
                MenuBarInfoMainMenu menuBar4;
                menuBar4 = new MenuBarInfoMainMenu(LanguageEngine.GetString("Designer Tools"), "", null);
                menuBar4.clicked += showDebugForm;
                _middlePanel.AddMenuBarInfo(menuBar4);


                // Passes the row's on or off text and icon to the middle panel straight after it
                // is added.
                UpdateDebugEntry();
            }

            // about entry
            MenuBarInfoMainMenu menuBar6;
            menuBar6 = new MenuBarInfoMainMenu(LanguageEngine.GetString("About Player"),
                                               LanguageEngine.GetString("Information on this program"), SkinEngine.AboutIcon);
            menuBar6.clicked += AboutPlayer;
            _middlePanel.AddMenuBarInfo(menuBar6);

            if (!mScapePlayer.ThePlayer.KioskMode.CurrentlyLimitMenu)
            {
                //sensor setup
                if (TypeUtils.GetTypesWithInterface(typeof (IComPort), false, true).Length > 1)
                {
                    MenuBarInfoMainMenu menuBar7;
                    menuBar7 = new MenuBarInfoMainMenu(LanguageEngine.GetString("Sensor setup"),
                                                       LanguageEngine.GetString("Change the way sensors are attached to your device"),
                                                       SkinEngine.SensorIcon);
                    menuBar7.clicked += sensorSetup;
                    _middlePanel.AddMenuBarInfo(menuBar7);
                }

                // language entry
                _settings = SettingsManager.GetSettings();
                // Shown when at least one culture is supported.
                if (_settings.SupportedCultures.Count >= 1)
                {
                    MenuBarInfoMainMenu menuBar8;
                    menuBar8 = new MenuBarInfoMainMenu(LanguageEngine.GetString("Language Settings"),
                                                       LanguageEngine.GetString("Change language settings"), SkinEngine.SettingsIcon);
                    menuBar8.clicked += LanguageSettings;
                    _middlePanel.AddMenuBarInfo(menuBar8);
                }

                // minimise entry
                MenuBarInfoMainMenu menuBarMin;
                menuBarMin = new MenuBarInfoMainMenu(LanguageEngine.GetString("Minimise"), "", SkinEngine.MinimizeIcon);
                menuBarMin.clicked += minimisePlayer;
                _middlePanel.AddMenuBarInfo(menuBarMin);

                // exit entry
                MenuBarInfoMainMenu menuBar9;
                menuBar9 = new MenuBarInfoMainMenu(LanguageEngine.GetString("Exit"), "", SkinEngine.ExitIcon);
                menuBar9.clicked += exitPlayer;
                _middlePanel.AddMenuBarInfo(menuBar9);
            }
            _middlePanel.Invalidate();
            
        }

        /// <summary>
        /// Pushing the state hands control to the state handling, which is expected to call
        /// ShowSensorSetup.
        /// </summary>
        private void sensorSetup(Object sender, EventArgs e)
        {
            mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.InSensorSetupMenu);
        }



        /// <summary>
        /// Sends the "Designer Tools" row text and icon matching the player's current DebugEnabled
        /// value.
        /// </summary>
        private void UpdateDebugEntry()
        {
            if (mScapePlayer.ThePlayer.DebugEnabled)
            {
                _middlePanel.UpDateInfo(LanguageEngine.GetString("Designer Tools"), LanguageEngine.GetString("Designer Tools enabled") + "\r\n" + LanguageEngine.GetString("Currently enabled"), SkinEngine.AuthorModeOnIcon);
            }
            else
            {
                _middlePanel.UpDateInfo(LanguageEngine.GetString("Designer Tools"), LanguageEngine.GetString("Designer Tools disabled") + "\r\n" + LanguageEngine.GetString("Currently disabled"), SkinEngine.AuthorModeOffIcon);
            }
        }

        private void loadNewScape(Object sender, EventArgs e)
        {
            mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.LoadingMenu);
        }

        private void minimisePlayer(Object sender, EventArgs e)
        {
            mScapePlayer.ThePlayer.MinimizePlayer();
        }

        private void exitPlayer(Object sender, EventArgs args)
        {
            mScapePlayer.ThePlayer.exitPlayer(sender, args);
        }

        private void showDebugForm(Object sender, EventArgs e)
        {
            // Clicking the row toggles designer mode and then updates the row to match.
            mScapePlayer.ThePlayer.DebugEnabled = !mScapePlayer.ThePlayer.DebugEnabled;
            UpdateDebugEntry();
        }

        private void findScapes(Object sender, EventArgs e)
        {
            _middlePanel.UpDateInfo(LanguageEngine.GetString("Find mediascapes"), LanguageEngine.GetString("This is currently disabled"), SkinEngine.AboutIcon);
        }

        #region gps info sceen change

        /// <summary>
        /// Maps the GPS state to an icon and two-line text for the "GPS" row; nothing happens
        /// without a GPS core, and a state outside the three cases sends a null icon and empty
        /// text.
        /// </summary>
        public void UpdateGpsInfoOnMenu()
        {
            Bitmap icon = null;
            String info = "";
            if (mScapePlayer.ThePlayer.GpsCore == null)
            {
                return;
            }
            switch (mScapePlayer.ThePlayer.GpsCore.State)
            {
                case GpsState.HasFix:
                    icon = SkinEngine.GPSFix;
                    // The localised pattern is filled with SatsInUse through String.Format.
                    info = LanguageEngine.GetString("You have a fix") + "\r\n" + String.Format(LanguageEngine.GetString("Satellites in use."),
                                                                                                mScapePlayer.ThePlayer.GpsCore.
                                                                                                    SatsInUse);
                    break;
                case GpsState.NoFix:
                    icon = SkinEngine.GPSNoFix;
                    info = LanguageEngine.GetString("You don't have a fix") + "\r\n" +
                           String.Format(LanguageEngine.GetString("Satellites found."), mScapePlayer.ThePlayer.GpsCore.SatsInUse);
                    break;
                case GpsState.NotConnected:
                    icon = SkinEngine.GPSNotConnected;
                    info = LanguageEngine.GetString("You are not connected to GPS");
                    break;
            }
            _middlePanel.UpDateInfo(LanguageEngine.GetString("GPS"), info, icon);
        }

        /// <summary>
        /// Both GPS events come from the GPS core's side, so they may arrive off the UI thread.
        /// </summary>
        private void GpsCore_OnNumberOfSatellitesChanged(object sender, EventArgs e)
        {
            UpdateGpsInfoOnMenu();
        }

        private void GpsCore_OnStateChanged(object sender, EventArgs e)
        {
            UpdateGpsInfoOnMenu();
        }
        #endregion
        #endregion Main Menu

        #region Sensor Setup Section
        /// <summary>
        /// Display the sensor port setup menu. 
        /// </summary>
        public void ShowSensorSetup()
        {
            // Builds one port row per IComPort type found; each row takes its port from the stored
            // settings, except GPS, which takes it from the GPS core.
            _middlePanel.ClearMenus();
            Type[] sensorList = TypeUtils.GetTypesWithInterface(typeof(IComPort), false, true);

            //the GPS MenuBarInfo is diffrent from the others because it doesn't get ports from setting
            //file, but from ThePlayer.GpsCore.Port instead

            foreach (Type t in sensorList)
            {
                // Matched by the type's short name, so only a type named exactly "GPS" gets this
                // treatment.
                if (t.Name == "GPS")
                {
                    // Without a GPS core there is no GPS port to change, so no row is shown.
                    if (mScapePlayer.ThePlayer.GpsCore == null)
                        continue;
                    MenuBarChangePortSettings gpsPort = new MenuBarChangePortSettings(t.Name, mScapePlayer.ThePlayer.GpsCore.Port);
                    _middlePanel.AddMenuBarInfo(gpsPort);
                }
                else
                {
                    // Other sensors read their port from the settings engine by type name, the
                    // same key portChooser_OnOK stores under.
                    MenuBarChangePortSettings GenericMenuBar = new MenuBarChangePortSettings
                                                        (t.Name, mScapePlayer.ThePlayer.settingsAndConf.getStoredPort(t.Name));
                    _middlePanel.AddMenuBarInfo(GenericMenuBar);
                }
            }
                // Restores the remembered row, then assigns the selection back through the setter
                // after the redraw.
                _middlePanel.SelectedEntry = _selectedPortConfig;
                _middlePanel.redrawMenus();
                _middlePanel.SelectedEntry = _middlePanel.SelectedEntry;


            // The bar state is set before calcUpAndDownArrows so the arrows it sets apply to the
            // current layout.
            _bottomBar.BarState = BottomBar.BottomBarStates.BackAndArrows;
            calcUpAndDownArrows();

            Show();

            // The headline is set after Show.
            _topBar.Headline = LanguageEngine.GetString("Sensor setup");
        }
        /// <summary>
        /// Hide sensor port setup menu
        /// </summary>
        public void HideSensorSetup()
        {
            // Remembers the selected row and saves the port settings, so port changes made in this
            // menu are written when it is left.
            _selectedPortConfig = _middlePanel.SelectedEntry;
            mScapePlayer.ThePlayer.settingsAndConf.saveSettings();
        }
        /// <summary>
        /// change a sensor port number
        /// </summary>
        /// <param name="name">name of sensor</param>
        /// <param name="port">current port number</param>
        private void ChangePort(String name, int port)
        { 
            // GPS ports are not edited here: with no connection the player moves to GPS search,
            // and with a connection a message box is shown instead.
            if (name == "GPS")  //GPS has it's own settings class       
            {       
                if (mScapePlayer.ThePlayer.GpsCore.State == GpsState.NotConnected)
                {
                    mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.FindingGPS);	
                }
                else
                {
                    PopUpBox popUpbox = new PopUpBox(true);
                    popUpbox.Info = LanguageEngine.GetString("cannot change GPS");
                    popUpbox.ShowDialog();
                }
                return;
            }
            
            // Only one port chooser at a time; a second request while one is open is ignored.
            if (_portChooser != null)
            {
                return;
            }

            _portChooser = new PortChooserControl();
            _portChooser.SelectedPortNumber = port;
            _portChooser.SensorName = name;
            _portChooser.IgnoreInputs = false;
            _portChooser.OnOK += new EventHandler(portChooser_OnOK);
            // The chooser goes on the player's own form and fills it, covering this menu until
            // portChooser_OnOK removes it.
            mScapePlayer.ThePlayer.Controls.Add(_portChooser);
            mScapePlayer.DontHideTaskBar();
            _portChooser.Show();
            _portChooser.BringToFront();
            _portChooser.Dock = DockStyle.Fill;
            _portChooser.Focus();

            // Pushed last so the state stack knows a port is being chosen; portChooser_OnOK pops
            // it again.
            mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.ChoosingASensorPort);

        }

        /// <summary>
        /// _portChooser is done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void portChooser_OnOK(Object sender, EventArgs e)
        {
            if (_portChooser == null)
            {
                return;
            }
            // Stored under the sensor's type name, the same key ShowSensorSetup reads with
            // getStoredPort.
            mScapePlayer.ThePlayer.settingsAndConf.addStoredPort(_portChooser.SensorName, _portChooser.SelectedPort);

            // disconnect current if there are any
            if (MediascapeManager.Mediascape != null)
            {
                // The mediascape's objects of that sensor type; only those that implement IComPort
                // are moved.
                IScriptObject[] sensors = MediascapeManager.Mediascape.GetScriptObjectsOfType(_portChooser.SensorName);
                if (sensors.Length > 0)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    foreach (IScriptObject iso in sensors)
                    {
                        IComPort ic = iso as IComPort;
                        if (ic != null)
                        {
                            ic.Disconnect();
                            // Each sensor is disconnected before its port changes and reconnected
                            // only for a port above 0; a port of 0 or less leaves it disconnected.
                            ic.Port = _portChooser.SelectedPort;
                            if (_portChooser.SelectedPort > 0)
                            {
                                ic.Connect();
                            }
                        }
                    }
                }
            }
            // Resets the cursor on every path, including when no sensors were changed.
            Cursor.Current = Cursors.Default;

            if (_portChooser.SelectedPort > 0)
            {
                // A positive port is shown through the localised pattern, e.g. port 3 fills it
                // with 3; otherwise the row shows a warning icon.
                _middlePanel.UpDateInfo(_portChooser.SensorName, string.Format(LanguageEngine.GetString("Currently assigned to"), _portChooser.SelectedPort), SkinEngine.SensorIcon);
            }
            else
            {
                _middlePanel.UpDateInfo(_portChooser.SensorName, LanguageEngine.GetString("Not assigned to a port"), SkinEngine.WarningButton);
            }

            // Hidden, removed from the player's form and disposed, then nulled so ChangePort can
            // open a new chooser.
            _portChooser.Hide();
            mScapePlayer.ThePlayer.Controls.Remove(_portChooser);
            _portChooser.Dispose();
            _portChooser = null;

            mScapePlayer.ThePlayer.PopLastState();
        }
        #endregion Sensor Setup

        /// <summary>
        /// Finds an info screen among this form's controls and tears it down, clearing
        /// currentBaseInfoScreen so input goes back to the menus.
        /// </summary>
        public void RemoveInfoScreen()
        {
            BaseInfoScreen biscreen = null;
            foreach (Control u in Controls)
            {
                // Matches only controls whose immediate base type is BaseInfoScreen, and if
                // several match, the last one found is removed.
                if (u.GetType().BaseType == typeof(BaseInfoScreen))
                {
                    biscreen = (BaseInfoScreen)u;
                }
            }
            if (biscreen != null)
            {
                biscreen.Hide();
                biscreen.InUse = false;
                Controls.Remove(biscreen);
                biscreen.Dispose();
                currentBaseInfoScreen = null;
            }
        }
        /// <summary>
        /// Adds the screen over the menu, routes input to it, and sets the player state and bottom
        /// bar from the screen's type and whether the device has a touch screen.
        /// </summary>
        private void ShowInfoScreen(BaseInfoScreen screen)
        {
            Controls.Add(screen);
            screen.Dock = DockStyle.Fill;
            screen.BringToFront();
            screen.Show();
            screen.InUse = true;
            currentBaseInfoScreen = screen;
            // These events let the screen show or hide the arrows and enable each one; the
            // handlers act only on touch screens.
            currentBaseInfoScreen.DisplayButtons += BaseInfoScreen_DisplayButtons;
            currentBaseInfoScreen.EnableUpButton += BaseInfoScreen_EnableUpButton;
            currentBaseInfoScreen.EnableDownButton += BaseInfoScreen_EnableDownButton;

            // Description screens push InDescScreen, where Enter becomes a right click; every
            // other screen pushes InInfoScreen.
            if (screen is mediascapeDescInfoScreen)
            {
                mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.InDescScreen);
                if (mScapePlayer.ThePlayer.IsTouchScreen)
                {
                    if (screen.Scrolling)
                    {
                        _bottomBar.BarState = BottomBar.BottomBarStates.BackAndArrows;
                    }
                    else
                    {
                        _bottomBar.BarState = BottomBar.BottomBarStates.BackOnly;
                    }
                }
                else
                {
                    // Without a touch screen the custom button reads "Play" and sends F2 to the
                    // screen; arrows are added only when the screen scrolls.
                    _bottomBar.Custom = LanguageEngine.GetString("Play");
                    if (screen.Scrolling)
                    {
                        _bottomBar.BarState = BottomBar.BottomBarStates.BackAndCustomAndArrows;
                    }
                    else
                    {
                        _bottomBar.BarState = BottomBar.BottomBarStates.BackAndCustom;
                    }
                }
            }
            else if (screen is LanguageSettingsInfoScreen)
            {
                mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.InInfoScreen);
                if (mScapePlayer.ThePlayer.IsTouchScreen)
                {
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackArrowsAndLangOk;
                }
                else
                {
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackAndLangOk;
                }
                
            }
            else if (screen is GpsInfoScreen)
            {
                mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.InInfoScreen);
                if (mScapePlayer.ThePlayer.IsTouchScreen)
                {
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackOnly;
                }
                else
                {
                    // On key devices the GPS screen's custom button reads "Retry" and also sends
                    // F2.
                    _bottomBar.Custom = LanguageEngine.GetString("Retry");
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackAndCustom;
                }
            }
            else
            {
                mScapePlayer.ThePlayer.PushNewState(PlayerStateEnum.InInfoScreen);
                if (screen.Scrolling)
                {
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackAndArrows;
                }
                else
                {
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackOnly;
                }
            }
            // Info screens never show page text, and calcUpAndDownArrows leaves the bar alone
            // while one is open.
            _bottomBar.TopLine = "";
        }

        /// <summary>
        /// Called by the open info screen; on a touch screen it switches between back-with-arrows
        /// and back-only, and key devices ignore it.
        /// </summary>
        private void BaseInfoScreen_DisplayButtons(Boolean val)
        {
            if (mScapePlayer.ThePlayer.IsTouchScreen)
            {
                if (val)
                {
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackAndArrows;
                }
                else
                {
                    _bottomBar.BarState = BottomBar.BottomBarStates.BackOnly;
                }
            }
        }
        private void BaseInfoScreen_EnableUpButton(Boolean val)
        {
            if (mScapePlayer.ThePlayer.IsTouchScreen)
            {
                _bottomBar.UpEnabled = val;
            }
        }
        private void BaseInfoScreen_EnableDownButton(Boolean val)
        {
            if (mScapePlayer.ThePlayer.IsTouchScreen)
            {
                _bottomBar.DownEnabled = val;
            }
        }

        /// <summary>
        /// when user click device settings button
        /// </summary>
        private void DeviceSettings(Object sender, EventArgs e)
        {
            _topBar.Headline = LanguageEngine.GetString("Device Settings");
            // The screen gets this form, which DeviceSettingsInfoScreen can use; its Back is
            // handled by the screen itself in _bottomBar_onBackButton.
            ShowInfoScreen(new DeviceSettingsInfoScreen(this));
        }

        private void LanguageSettings(Object sender, EventArgs e)
        {
            // A new language screen each time, kept in _langScreen so the OK button can reach it.
            _langScreen = new LanguageSettingsInfoScreen();

            _bottomBar.TopLine = "";
            _topBar.Headline = LanguageEngine.GetString("Language Settings");
            ShowInfoScreen(_langScreen);
            
        }

        private void AboutPlayer(Object sender, EventArgs e)
        {
            _topBar.Headline = LanguageEngine.GetString("About Player");
            ShowInfoScreen(new AboutInfoScreen());
        }

        private void ShowButtonHelp(Object sender, EventArgs e)
        {
            // Checked again on click, so no screen opens if buttons are no longer registered.
            if (PlayerObjectAccess.ButtonsRegistered)
            {
                _topBar.Headline = LanguageEngine.GetString("Buttons");
                ShowInfoScreen(new ButtonsInfoScreen());
            }
        }

        private void ShowGpsScreen(Object sender, EventArgs e)
        {
            _topBar.Headline = LanguageEngine.GetString("GPS");
            ShowInfoScreen(new GpsInfoScreen());
        }

        /// <summary>
        /// Panel size can change the page count, so the arrows and page text are recalculated.
        /// </summary>
        private void _middlePanel_Resize(Object sender, EventArgs e)
        {
            if (_bottomBar != null)
            {
                calcUpAndDownArrows();
            }
        }

        /// <summary>
        /// Moves the selection back to the first entry and refreshes the arrows; the remembered
        /// per-menu selections are left unchanged.
        /// </summary>
        public void ResetSelected()
        {
            _middlePanel.SelectedEntry = 0;
            calcUpAndDownArrows();
        }


    }
}
