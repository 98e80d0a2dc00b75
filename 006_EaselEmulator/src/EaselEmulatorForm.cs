using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Threading;
using ControlVault.MenuSuite;
using GartaFen;
using GartaFen.Core;
using GartaFen.EditorLib;
using GartaFen.EditorLib.UserControls;
using GartaFen.EditorLib.Controls;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using EaselEmulator.UserControls;
using EaselEmulator.Scripting;
using EaselEmulator.Forms;
using Dotnetrix.Controls;
using Utils = GartaFen.Core.Utils;

namespace EaselEmulator
{
	public class EaselEmulatorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList _imageList;
		private GartaFen.EditorLib.CollapsablePanel _uiUserInterfaceCollapsablePanel;
		private EmulatorConfigFiles _configFiles = new EmulatorConfigFiles();

		private System.Collections.ArrayList _emulatorViews = new ArrayList();
		private String _title = "mscape tester ";
		private EaselEmulator.UserControls.DebugWindow _uiDebugWindow;
		private Dotnetrix.Controls.TabControlEX _uiTabControl;
		private Dotnetrix.Controls.TabPageEX _uiDebugTabPage;
		private EaselEmulator.UserControls.GadgetWindow _uiGadgetPanel;
		private GartaFen.EditorLib.Controls.ShadedSplitter _uiSplitterBottom;
		private GartaFen.EditorLib.Controls.ShadedSplitter _uiSplitterLeft;
		private System.Windows.Forms.Label _uiFiller2;
		private EaselEmulator.User_Controls.UserInterface _uiUserInterface;
		private CodeViewer _uiCodeViewer;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		// Startup Options parsed from Command Line
		StartupOptions _startupOptions;
		private GartaFen.Core.MediascapeManager _scriptManager;
		private GartaFen.Core.SystemLoader _systemLoader;
		private System.Windows.Forms.Panel panel1;
		private MenuEx _menuEx;
		private SkinMenuPainter _skinMenuPainter;
		private System.Windows.Forms.MainMenu _uiMainMenu;
		private System.Windows.Forms.ImageList _largeImageList;
		private UserInterfaceSelectSizeForm _screenSizeForm;
		private EaselEmulator.Forms.FullScreenUserInterface _uiFullScreenUserInterface;
		private GartaFen.EditorLib.UserControls.OutputWindow _uiOutput;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _menuItemShowPax;
		private System.Windows.Forms.ToolStripMenuItem _menuItemScreenSize;
		private System.Windows.Forms.ToolStripMenuItem _menuItemExit;
		private System.Windows.Forms.ToolStripMenuItem _menuItemUnload;
		private System.Windows.Forms.ToolStripMenuItem _menuItemAlive;
		private System.Windows.Forms.ToolStripMenuItem _menuItemLoad;
		private System.Windows.Forms.ToolStripMenuItem _menuItemShowControls;
		private string _mediascapeFilename = "";
		private void SetTitle()
		{
			string filenameWithoutExtension = Path.GetFileNameWithoutExtension(_mediascapeFilename);
			// A temporary file is shown under a generic name rather than its own file name.
			if (filenameWithoutExtension == "__temp")
			{
				filenameWithoutExtension = "mediascape";
			}
			// Title reads file name, then the tester title, then the assembly version.
			Text = string.Format("{2} - {0} {1}", _title,
				Utils.TypeUtils.GetAssemblyVersionAndType(Assembly.GetExecutingAssembly(), true), filenameWithoutExtension);
		}

		public EaselEmulatorForm(StartupOptions options)
		{
			Utils.GuiUtils.MainForm = this;
			_startupOptions = options;
			ColorTheme.Theme = ColorTheme.Themes.Green;
			System.Threading.Thread.CurrentThread.Name = "GUI Thread";
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Assembly assembly = Assembly.GetExecutingAssembly();

			//
			// See if embedded icon is available
			//
			try
			{
				this.Icon = Utils.GuiUtils.LoadEmbeddedIcon("Embedded.Emulator_Minimal.ico", assembly);
			}
			catch (System.Exception)
			{
				Tracer.Error("Can't load Minimal Icon");
			}
			// The image lists must be handed over before the editor images are loaded and before
			// any icon lookup below.
			ProjectIcons.Instance.ImageList = _imageList;
			ProjectIcons.Instance.LargeImageList = _largeImageList;
			ProjectIcons.Instance.LoadEditorLibImages();
			_menuEx.ImageList = ProjectIcons.Instance.ImageList;
			
			_uiUserInterfaceCollapsablePanel.HeaderIconNormal = _uiUserInterfaceCollapsablePanel.HeaderIconOver = ProjectIcons.Instance.GetBitmapFromFilename("ipaq.gif");
			//
			// Script Management contains both the Pax Parser and the Script Loader
			//			
			_scriptManager = new GartaFen.Core.MediascapeManager(this, ToolkitMode.Emulator, new PaxScriptingEngine());
			GartaFen.Core.EaselEvents.FatalError += new EaselEvents.FatalErrorEventHandler(EaselEvents_FatalError);
			_scriptManager.BeforeLoadingCompletes += new EventHandler(ScriptManager_BeforeScriptLoadCompletes);

			SetTitle();

			//
			// Create debugging Window - it is a console like window
			//
			_uiDebugWindow = new EaselEmulator.UserControls.DebugWindow();
			_uiDebugWindow.Dock = DockStyle.Fill;
			_uiDebugTabPage.Controls.Add(_uiDebugWindow);
			_uiDebugTabPage.ImageIndex = ProjectIcons.Instance.GetImageIndexFromFilename("options.gif");

			//
			// Create User Interface Window
			//				
			EaselEmulator.User_Controls.TabShadedPanel paddingPanel = new EaselEmulator.User_Controls.TabShadedPanel();
			paddingPanel.Dock = DockStyle.Fill;
			_uiUserInterfaceCollapsablePanel.Controls.Add(paddingPanel);

			_uiUserInterface = new EaselEmulator.User_Controls.UserInterface();
			_uiUserInterfaceCollapsablePanel.Controls.Add(_uiUserInterface);
			// The user interface goes above the fill-docked padding panel, which is added first.
			_uiUserInterface.BringToFront();

			ScreenSizeForm_ScreenSizeChanged(240, 320);
			_uiTabControl.ImageList = ProjectIcons.Instance.ImageList;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this._uiMainMenu = new System.Windows.Forms.MainMenu(this.components);
			this._menuEx = new ControlVault.MenuSuite.MenuEx(this.components);
			this._skinMenuPainter = new ControlVault.MenuSuite.SkinMenuPainter(this.components);
			this._uiUserInterfaceCollapsablePanel = new GartaFen.EditorLib.CollapsablePanel();
			this._uiFiller2 = new System.Windows.Forms.Label();
			this._uiGadgetPanel = new EaselEmulator.UserControls.GadgetWindow();
			this._uiTabControl = new Dotnetrix.Controls.TabControlEX();
			this._uiDebugTabPage = new Dotnetrix.Controls.TabPageEX();
			this.panel1 = new System.Windows.Forms.Panel();
			this._uiSplitterLeft = new GartaFen.EditorLib.Controls.ShadedSplitter();
			this._largeImageList = new System.Windows.Forms.ImageList(this.components);
			this._uiOutput = new GartaFen.EditorLib.UserControls.OutputWindow();
			this._uiSplitterBottom = new GartaFen.EditorLib.Controls.ShadedSplitter();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._menuItemShowPax = new System.Windows.Forms.ToolStripMenuItem();
			this._menuItemScreenSize = new System.Windows.Forms.ToolStripMenuItem();
			this._menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
			this._menuItemUnload = new System.Windows.Forms.ToolStripMenuItem();
			this._menuItemAlive = new System.Windows.Forms.ToolStripMenuItem();
			this._menuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
			this._menuItemShowControls = new System.Windows.Forms.ToolStripMenuItem();
			this._uiUserInterfaceCollapsablePanel.SuspendLayout();
			this._uiTabControl.SuspendLayout();
			this.panel1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _imageList
			// 
			this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._imageList.ImageSize = new System.Drawing.Size(16, 16);
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _menuEx
			// 
			this._menuEx.ImageList = this._imageList;
			this._menuEx.MenuPainter = this._skinMenuPainter;
			// 
			// _skinMenuPainter
			// 
			this._skinMenuPainter.Skin = ControlVault.MenuSuite.Skin.GraniteBlueGlass;
			// 
			// _uiUserInterfaceCollapsablePanel
			// 
			this._uiUserInterfaceCollapsablePanel.Controls.Add(this._uiFiller2);
			this._uiUserInterfaceCollapsablePanel.Dock = System.Windows.Forms.DockStyle.Left;
			this._uiUserInterfaceCollapsablePanel.Expandable = false;
			this._uiUserInterfaceCollapsablePanel.Expanded = true;
			this._uiUserInterfaceCollapsablePanel.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._uiUserInterfaceCollapsablePanel.HeaderHeight = 20;
			this._uiUserInterfaceCollapsablePanel.HeaderIconNormal = null;
			this._uiUserInterfaceCollapsablePanel.HeaderIconOver = null;
			this._uiUserInterfaceCollapsablePanel.HeaderText = "Device Screen";
			this._uiUserInterfaceCollapsablePanel.HomeLocation = new System.Drawing.Point(0, 0);
			this._uiUserInterfaceCollapsablePanel.HotTrackStyle = GartaFen.EditorLib.CollapsablePanel.HotTrackStyles.Underlined;
			this._uiUserInterfaceCollapsablePanel.Location = new System.Drawing.Point(0, 0);
			this._uiUserInterfaceCollapsablePanel.ManageControls = false;
			this._uiUserInterfaceCollapsablePanel.Name = "_uiUserInterfaceCollapsablePanel";
			this._uiUserInterfaceCollapsablePanel.RoundedCorners = true;
			this._uiUserInterfaceCollapsablePanel.Size = new System.Drawing.Size(280, 454);
			this._uiUserInterfaceCollapsablePanel.TabIndex = 12;
			// 
			// _uiFiller2
			// 
			this._uiFiller2.Dock = System.Windows.Forms.DockStyle.Top;
			this._uiFiller2.Location = new System.Drawing.Point(0, 0);
			this._uiFiller2.Name = "_uiFiller2";
			this._uiFiller2.Size = new System.Drawing.Size(280, 20);
			this._uiFiller2.TabIndex = 1;
			this._uiFiller2.Text = "label1";
			// 
			// _uiGadgetPanel
			// 
			this._uiGadgetPanel.AutoScroll = true;
			this._uiGadgetPanel.BackColor = System.Drawing.SystemColors.ControlDark;
			this._uiGadgetPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this._uiGadgetPanel.Location = new System.Drawing.Point(744, 24);
			this._uiGadgetPanel.Name = "_uiGadgetPanel";
			this._uiGadgetPanel.Size = new System.Drawing.Size(150, 556);
			this._uiGadgetPanel.TabIndex = 12;
			// 
			// _uiTabControl
			// 
			this._uiTabControl.Appearance = Dotnetrix.Controls.TabAppearanceEX.Gray;
			this._uiTabControl.Controls.Add(this._uiDebugTabPage);
			this._uiTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiTabControl.Location = new System.Drawing.Point(280, 0);
			this._uiTabControl.Name = "_uiTabControl";
			this._uiTabControl.SelectedIndex = 0;
			this._uiTabControl.SelectedTabColor = System.Drawing.SystemColors.Window;
			this._uiTabControl.SelectedTabFontStyle = System.Drawing.FontStyle.Bold;
			this._uiTabControl.Size = new System.Drawing.Size(464, 454);
			this._uiTabControl.TabColor = System.Drawing.SystemColors.Control;
			this._uiTabControl.TabIndex = 15;
			this._uiTabControl.UseVisualStyles = false;
			// 
			// _uiDebugTabPage
			// 
			this._uiDebugTabPage.Location = new System.Drawing.Point(4, 25);
			this._uiDebugTabPage.Name = "_uiDebugTabPage";
			this._uiDebugTabPage.Size = new System.Drawing.Size(456, 425);
			this._uiDebugTabPage.TabIndex = 1;
			this._uiDebugTabPage.Text = "Debug";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._uiSplitterLeft);
			this.panel1.Controls.Add(this._uiTabControl);
			this.panel1.Controls.Add(this._uiUserInterfaceCollapsablePanel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(744, 454);
			this.panel1.TabIndex = 16;
			// 
			// _uiSplitterLeft
			// 
			this._uiSplitterLeft.BackColor = System.Drawing.SystemColors.ControlDark;
			this._uiSplitterLeft.Icon = null;
			this._uiSplitterLeft.IconPadding = 3;
			this._uiSplitterLeft.Location = new System.Drawing.Point(280, 0);
			this._uiSplitterLeft.Name = "_uiSplitterLeft";
			this._uiSplitterLeft.Size = new System.Drawing.Size(5, 454);
			this._uiSplitterLeft.TabIndex = 16;
			this._uiSplitterLeft.TabStop = false;
			this._uiSplitterLeft.TitleText = "";
			// 
			// _largeImageList
			// 
			this._largeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._largeImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._largeImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _uiOutput
			// 
			this._uiOutput.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._uiOutput.Location = new System.Drawing.Point(0, 500);
			this._uiOutput.Name = "_uiOutput";
			this._uiOutput.Size = new System.Drawing.Size(744, 80);
			this._uiOutput.TabIndex = 17;
			this._uiOutput.TraceLevel = GartaFen.EditorLib.UserControls.OutputWindow.OutputDetail.trace;
			// 
			// _uiSplitterBottom
			// 
			this._uiSplitterBottom.BackColor = System.Drawing.SystemColors.ControlDark;
			this._uiSplitterBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._uiSplitterBottom.Icon = global::EaselEmulator.Properties.Resources.application_view_list;
			this._uiSplitterBottom.IconPadding = 3;
			this._uiSplitterBottom.Location = new System.Drawing.Point(0, 478);
			this._uiSplitterBottom.Name = "_uiSplitterBottom";
			this._uiSplitterBottom.Size = new System.Drawing.Size(744, 22);
			this._uiSplitterBottom.TabIndex = 9;
			this._uiSplitterBottom.TabStop = false;
			this._uiSplitterBottom.TitleText = "Output";
			// 
			// menuStrip1
			// 
			this.menuStrip1.BackgroundImage = global::EaselEmulator.Properties.Resources.MenuBackground;
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(894, 24);
			this.menuStrip1.TabIndex = 18;
			this.menuStrip1.Text = "_uiMenuStrip";
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemShowPax,
            this._menuItemScreenSize,
            this._menuItemExit,
            this._menuItemUnload,
            this._menuItemAlive,
            this._menuItemLoad,
            this._menuItemShowControls});
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
			this.optionsToolStripMenuItem.Text = "&Options";
			// 
			// _menuItemShowPax
			// 
			this._menuItemShowPax.Name = "_menuItemShowPax";
			this._menuItemShowPax.Size = new System.Drawing.Size(189, 22);
			this._menuItemShowPax.Text = "Show Paxscript Code";
			this._menuItemShowPax.Visible = false;
			this._menuItemShowPax.Click += new System.EventHandler(this.Menu_ShowPaxscript);
			// 
			// _menuItemScreenSize
			// 
			this._menuItemScreenSize.Name = "_menuItemScreenSize";
			this._menuItemScreenSize.Size = new System.Drawing.Size(189, 22);
			this._menuItemScreenSize.Text = "Set Device &Screen Size";
			this._menuItemScreenSize.Click += new System.EventHandler(this.Menu_ScreenSize);
			// 
			// _menuItemExit
			// 
			this._menuItemExit.Name = "_menuItemExit";
			this._menuItemExit.Size = new System.Drawing.Size(189, 22);
			this._menuItemExit.Text = "E&xit";
			this._menuItemExit.Click += new System.EventHandler(this.Menu_Exit);
			// 
			// _menuItemUnload
			// 
			this._menuItemUnload.Name = "_menuItemUnload";
			this._menuItemUnload.Size = new System.Drawing.Size(189, 22);
			this._menuItemUnload.Text = "Unload";
			this._menuItemUnload.Visible = false;
			this._menuItemUnload.Click += new System.EventHandler(this.Menu_Unload);
			// 
			// _menuItemAlive
			// 
			this._menuItemAlive.Name = "_menuItemAlive";
			this._menuItemAlive.Size = new System.Drawing.Size(189, 22);
			this._menuItemAlive.Text = "Alive";
			this._menuItemAlive.Visible = false;
			this._menuItemAlive.Click += new System.EventHandler(this.Menu_Alive);
			// 
			// _menuItemLoad
			// 
			this._menuItemLoad.Name = "_menuItemLoad";
			this._menuItemLoad.Size = new System.Drawing.Size(189, 22);
			this._menuItemLoad.Text = "Load";
			this._menuItemLoad.Visible = false;
			this._menuItemLoad.Click += new System.EventHandler(this.Menu_Load);
			// 
			// _menuItemShowControls
			// 
			this._menuItemShowControls.Name = "_menuItemShowControls";
			this._menuItemShowControls.Size = new System.Drawing.Size(189, 22);
			this._menuItemShowControls.Text = "Show Controls";
			this._menuItemShowControls.Visible = false;
			this._menuItemShowControls.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// EaselEmulatorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(894, 580);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this._uiSplitterBottom);
			this.Controls.Add(this._uiOutput);
			this.Controls.Add(this._uiGadgetPanel);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
            this.Menu = this._uiMainMenu;
			this.Name = "EaselEmulatorForm";
			this.Text = "mscape tester";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
			this.Load += new System.EventHandler(this.Form_Load);
			this._uiUserInterfaceCollapsablePanel.ResumeLayout(false);
			this._uiTabControl.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
        [STAThread]
        static void Main(string[] args)
        {
			// Registered before the first form exists, so any unhandled exception on the GUI
			// thread shows the exception dialog.
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_UnhandledException);
			Application.EnableVisualStyles();
			Application.DoEvents();
			try
			{
				AppMutex.Create("mscape");
				// Process our command line arguments
				StartupOptions options = new StartupOptions();

				if (args.Length > 0)
				{
					options.FileToLoad = args[0];
				}

				if (args.Length > 1)
				{
					// The second argument is compared in lower case; a settings file path is
					// stored as given.
					String optionalArgument2 = args[1].Trim().ToLowerInvariant();
					// Any second argument containing ".xml" is taken as the settings file;
					// "fullscreen" sets fullscreen mode instead.
					if (optionalArgument2.Contains(".xml"))
					{
						options.SettingsFile = args[1].Trim();
					}
					if (optionalArgument2 == "fullscreen")
					{
						options.Fullscreen = true;
					}

				}

				if (args.Length > 2)
				{
					String optionalArgument3 = args[2].Trim().ToLower();
					// Only the exact word "temporaryfile" marks the loaded file for deletion after
					// loading.
					options.TemporaryProjectFile = (optionalArgument3 == "temporaryfile");
				}


				// Set before the form is created so everything on the GUI thread formats with
				// en-US rules.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				Application.Run(new EaselEmulatorForm(options));
			}
			finally
			{
				// Released even when the form throws out of Application.Run.
				AppMutex.Release();
			}
        }

		public class StartupOptions
		{
			string _fileToLoad = "";
			/// <summary>
			/// Used when no settings file is given on the command line.
			/// </summary>
			string _settingsFile = "EmulatorSettings.xml";
			bool _temporaryProjectFile = false;
			bool _fullscreen = false;

			public string FileToLoad
			{
				get
				{
					return _fileToLoad;
				}
				set
				{
					_fileToLoad = value;
				}
			}

			public string SettingsFile
			{
				get
				{
					return _settingsFile;
				}
				set
				{
					_settingsFile = value;
				}
			}
			public bool TemporaryProjectFile
			{
				get
				{
					return _temporaryProjectFile;
				}
				set
				{
					_temporaryProjectFile = value;
				}
			}
			/// <summary>
			/// if set, the app starts fullscreen
			/// </summary>
			public bool Fullscreen
			{
				get
				{
					return _fullscreen;
				}
				set
				{
					_fullscreen = value;
				}
			}
		}

		#region Load & Unload Project methods
		private void LoadProject(String name)
		{

			_systemLoader = new SystemLoader();
			string extensionsDirectory = _configFiles.EmulatorSettings.ExtensionsDirectory;
			_systemLoader.LoadExtensionModules(extensionsDirectory);
			_systemLoader.AddTypesFromAllAssemblies();

			ProjectIcons.Instance.LoadScriptObjectIcons();
			Tracer.Debug("Loaded {0} icons", ProjectIcons.Instance.IconsLoaded);
			//
			// Load file and build all script objects
			//
			_scriptManager.Load(name, false);
			// Stored after loading so SetTitle shows the new file name.
			_mediascapeFilename = name;
			//
			// Display Software Buttons for this mediascape
			//
			_uiGadgetPanel.SetupGadgets();
			//
			// Update Script Window
			// Other UI screens are updated in ScriptManager_BeforeScriptLoadCompletes;
			//
			this._uiDebugWindow.FillScriptWindow();

			// Sets the device screen from the file's orientation: 240x320 portrait, 320x240
			// landscape, 240x240 square. Any other value keeps the current size. The panel width
			// follows the screen width.
			switch (MediascapeManager.Mediascape.Header.ScreenOrientation)
			{
				case Mediascape.ScreenOrientations.Portrait:
					_uiUserInterface.Size = new Size(240, 320);
					_uiUserInterfaceCollapsablePanel.Width = 240;
					break;
				case Mediascape.ScreenOrientations.Landscape:
					_uiUserInterface.Size = new Size(320, 240);
					_uiUserInterfaceCollapsablePanel.Width = 320;
					break;
				case Mediascape.ScreenOrientations.Square:
					_uiUserInterface.Size = new Size(240, 240);
					_uiUserInterfaceCollapsablePanel.Width = 240;
					break;
			}
			EaselEvents.NewDeviceResolution(_uiUserInterface.Width, _uiUserInterface.Height);

		}

		private void UnloadProject()
		{
			//
			// Shutdown and Delete all script objects
			//
			_scriptManager.Unload();
			//
			// Remove application menu entries
			//
			_uiGadgetPanel.ClearGadgets();
			//
			// Remove user interface objects
			//
			_uiDebugWindow.ClearScriptWindow();
			// The array has one element, left null.
			GartaFen.Core.Interfaces.IScriptObject[] emptyScriptObjects = new GartaFen.Core.Interfaces.IScriptObject[1];
			GartaFen.Core.EaselEvents.SelectScriptObjects(emptyScriptObjects);
			_uiUserInterface.ClearGUIDisplayers();
			// View controls are detached from their pages before the pages are cleared, and
			// _emulatorViews is emptied, so a later load can tab the same controls again.
			foreach(TabPage tabPage in _uiTabControl.TabPages)
			{
				tabPage.Controls.Clear();
			}
			_uiTabControl.TabPages.Clear();
			_emulatorViews.Clear();
		}

		/// <summary>
		/// Runs from inside _scriptManager.Load, through the handler attached in the constructor,
		/// so the tabs and device screen are filled before LoadProject goes on to the gadgets and
		/// the script window.
		/// </summary>
		private void ScriptManager_BeforeScriptLoadCompletes(object sender, EventArgs e)
		{
			//
			// User Interfaces - this populates the User Interface device screen with all the IUserInterface objects
			//
			this.SuspendLayout();
			IUserInterface[] userInterfaceObjects = _scriptManager.UserInterfaceObjects;
			_uiUserInterface.AddGUIDisplayers(userInterfaceObjects);
			//
			// Views - this populates the View tabs with all the IViewables
			//
			_uiTabControl.SuspendLayout();

			/* Add Tabs */
			foreach(GartaFen.Core.Interfaces.IViewable viewable in _scriptManager.ViewableObjects)
			{
				System.Windows.Forms.Control viewControl = viewable.EmulatorControl;

				if (viewControl != null)
				{
					Tracer.Debug("Added '{0}' view control for object '{1}' to form", viewControl.GetType().FullName, viewControl.Name);
					viewControl.Dock = System.Windows.Forms.DockStyle.Fill;
					
					// The same control is tabbed once even if several viewables return it, or a
					// later load returns it again while _emulatorViews still holds it.
					if (!_emulatorViews.Contains(viewControl))
					{
						viewControl.Dock = System.Windows.Forms.DockStyle.Fill;
						_emulatorViews.Add(viewControl);
					
						Type type	= viewable.GetType();
						string name = type.Name;

						// Tab text comes from the viewable's type name, so two viewables of one
						// type get tabs with the same text.
						TabPageEX newTabPage = new TabPageEX(Utils.TypeUtils.MakeFriendlyName(name));
						newTabPage.BackColor	 = System.Drawing.SystemColors.Control;
						newTabPage.BorderStyle	 = System.Windows.Forms.BorderStyle.None;
						
						newTabPage.DockPadding.All = 0;

						newTabPage.ImageIndex = ProjectIcons.Instance.GetImageIndexForType(type);
						
						_uiTabControl.TabPages.Add(newTabPage);
						newTabPage.Controls.Add(viewControl);

						// Lets each new tab paint while the rest are still being built.
						System.Windows.Forms.Application.DoEvents();
					}
				}
			}

			if (_uiTabControl.TabPages.Count > 0)
			{
				// Selects the most recently added tab.
				_uiTabControl.SelectedIndex = _uiTabControl.TabPages.Count - 1;
			}
			_uiTabControl.ResumeLayout();
			this.ResumeLayout();
		}
		#endregion



		/// <summary>
		/// State is read from the live controls before the scripts are unloaded. This also runs
		/// when a cancelled open dialog closes the form.
		/// </summary>
		private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			_configFiles.EmulatorState.ScreenHeight		= _uiUserInterface.Height;
			_configFiles.EmulatorState.ScreenWidth		= _uiUserInterface.Width;
			_configFiles.EmulatorState.DividerWidth		= _uiUserInterfaceCollapsablePanel.Width;
			_configFiles.EmulatorState.OutputWindowSize = _uiOutput.Height;
			_configFiles.EmulatorState.TraceLevel		= Tracer.Level;
			_configFiles.EmulatorState.WindowState.StoreWindowState(this);
			_configFiles.Save();
			_scriptManager.Unload();
		}

		private void Form_Load(object sender, System.EventArgs e)
		{

			//
			// Load Global State
			//
			_configFiles.SettingsFilename = this._startupOptions.SettingsFile;

			_configFiles.Load();
			// Replaces the 240x320 default set in the constructor with the saved size.
			_uiUserInterface.Size = new System.Drawing.Size(_configFiles.EmulatorState.ScreenWidth, _configFiles.EmulatorState.ScreenHeight);
			int dividerwidth = _configFiles.EmulatorState.DividerWidth;
			// A saved divider width is used only if it is from 101 to 640 pixels; otherwise the
			// designer width stays.
			if (dividerwidth > 100 && dividerwidth <= 640)
			{
				_uiUserInterfaceCollapsablePanel.Width = dividerwidth;
			}
			else
			{
				Tracer.Warning("Invalid LeftBar divider size");
			}
			_configFiles.EmulatorState.WindowState.RestoreWindowState(this);
			int outputWindowSize = _configFiles.EmulatorState.OutputWindowSize;

			// Checked after RestoreWindowState, so the limit is the restored window height; only
			// heights from 71 up to that are kept.
			if (outputWindowSize <= _uiOutput.Parent.Height
				&& outputWindowSize > 70)
			{
				_uiOutput.Height = outputWindowSize ;
			}
			else
			{
				Tracer.Debug("Invalid output window size");
			}

			GartaFen.Core.Tracer.Level = _configFiles.EmulatorState.TraceLevel;
			
			//
			// Load Current Project
			//
			string fileToLoad = this._startupOptions.FileToLoad;
			if (fileToLoad != "")
			{
				LoadProject(fileToLoad);
				// The file has already been read by LoadProject, so it can be removed; a failed
				// delete is only traced.
				if (this._startupOptions.TemporaryProjectFile && File.Exists(fileToLoad))
				{
					try
					{
						File.Delete(fileToLoad);
					}
					catch (IOException)
					{
						Tracer.Error("Can't delete temporary file - " + fileToLoad);
					}
					catch (UnauthorizedAccessException)
					{
						Tracer.Error("Can't delete temporary file - " + fileToLoad);
					}
				}
			}
			else
			{
				// A file picked in the dialog is never treated as temporary.
				_startupOptions.TemporaryProjectFile = false;
				UILoadProject();
			}

			if (_startupOptions.Fullscreen)
			{
				ScreenSizeForm_GoFullScreen(this, EventArgs.Empty);
			}

			SetTitle();
		}

		private void UILoadProject()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Mediascape Files (*.msl)|*.msl";
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				LoadProject(dlg.FileName);
			}
			else
			{
				// Cancelling the dialog closes the main form, both at startup and from the Load
				// menu item; posted, as Mono's form can't be closed inside its own Load.
				BeginInvoke(new MethodInvoker(Close));
			}
		}
		private void ScreenSizeForm_ScreenSizeChanged(int x, int y)
		{
			// Closing the fullscreen window fires its Closed handler, which reattaches the GUI
			// view before the new size is applied.
			if (_uiFullScreenUserInterface != null)
			{
				_uiFullScreenUserInterface.Close();
				_uiFullScreenUserInterface.Dispose();
				_uiFullScreenUserInterface = null;
			}
			_uiUserInterface.Size = new Size(x, y);
			_uiUserInterfaceCollapsablePanel.Width = x;
			// Placed 20 pixels down, below the panel's 20-pixel header and the filler label.
			_uiUserInterface.Location = new Point(0, 20);
			EaselEvents.NewDeviceResolution(x, y);
		}



		#region UI Event Handlers
		private static void Application_UnhandledException(object sender, System.Threading.ThreadExceptionEventArgs e) 
		{
			UnhandledExceptionForm form = new UnhandledExceptionForm();
			form.Exception = e.Exception;
			form.AppName = "mscape tester";
			form.ShowDialog();
		}
		#endregion


		/// <summary>
		/// May be raised off the GUI thread, so the message box is posted to this form with
		/// BeginInvoke. If that fails, the error is still traced, and it is always logged as
		/// critical.
		/// </summary>
		private void EaselEvents_FatalError(string errorMessage, string line)
		{
			string message = "";
			message = errorMessage + ". " + line;
			try
			{
				ShowScriptErrorDelegate showErrorDelegate = new ShowScriptErrorDelegate(ShowScriptError);
				this.BeginInvoke(showErrorDelegate, new object[]{message});
			}
			catch (Exception ex)
			{
				Tracer.Error(string.Format("EaselEvents_FatalError: Can't show error message '{0}'. {1}", message, ex.Message));
			}
			Tracer.CriticalError(message);
		}

		public delegate void ShowScriptErrorDelegate(string message);
		public void ShowScriptError(string message)
		{
			MessageBoxEx.Show("Error in Script", message, MessageBoxEx.Images.Warning, this);
		}

		#region Menu Handlers
		private void Menu_ShowPaxscript(object sender, System.EventArgs e)
		{
			if (_scriptManager != null)
			{
				string code = _scriptManager.OutputCodeToString();
				// One viewer is reused, and its code is refreshed on every call.
				if (_uiCodeViewer == null)
				{
					_uiCodeViewer = new CodeViewer();
				}
				_uiCodeViewer.Code = code;

				_uiCodeViewer.Show();
			}
		}

		private void Menu_ScreenSize(object sender, System.EventArgs e)
		{
			// The size form is created once and reused; its starting size is taken only when it is
			// first created.
			if (_screenSizeForm == null)
			{
				_screenSizeForm = new UserInterfaceSelectSizeForm();
				_screenSizeForm.Owner = this;
				_screenSizeForm.SetScreenSize(new System.Drawing.Size(_uiUserInterface.Width, _uiUserInterface.Height));
				_screenSizeForm.ScreenSizeChanged    +=	new UserInterfaceSelectSizeForm.ScreenSizeChangedEventHandler(ScreenSizeForm_ScreenSizeChanged);
				_screenSizeForm.GoFullScreen         += new EventHandler(ScreenSizeForm_GoFullScreen);

			}
			_screenSizeForm.ShowDialog();
		}

		private void ScreenSizeForm_GoFullScreen(object sender, System.EventArgs e)
		{
			//
			// Detach this UserInterface and it's associated views and place in a new Fullscreen frame
			//
			GUIView view = _uiUserInterface.DetachGUIView();
			_uiFullScreenUserInterface = new EaselEmulator.Forms.FullScreenUserInterface();
			_uiFullScreenUserInterface.SetUserInterface(view);
			_uiFullScreenUserInterface.Show();
			// The view goes back to the docked device screen only when the fullscreen window
			// closes.
			_uiFullScreenUserInterface.Closed += new EventHandler((s, f) => { _uiUserInterface.ReattachGUIView(); });
		}

		private void Menu_Exit(object sender, System.EventArgs e)
		{
			Close();
		}

		private void Menu_Unload(object sender, System.EventArgs e)
		{
			UnloadProject();
		}

		private void Menu_Alive(object sender, System.EventArgs e)
		{
		}

		private void Menu_Load(object sender, System.EventArgs e)
		{
			UILoadProject();
		}
		#endregion
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			Recurse(this, 0);
		}

		private void Recurse(Control c, int depth)
		{
			String s = "";
			for (int i = 0; i < depth ; i++)
			{
				s += "\t";
			}

			foreach (Control s2 in c.Controls)
			{
				Recurse(s2, depth + 1);
			}
		}

		private void _uiOutput_Load(object sender, EventArgs e)
		{

		}
	}
}
