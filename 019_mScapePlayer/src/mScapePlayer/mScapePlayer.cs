/*
 * Main form of a Windows CE mediascape player. The constructor reads the saved settings, sets up
 * language, power and key handling, and may run a GPS firmware tool. Form Load builds the GUI and
 * menu child forms, the GPS object, the extension types and the MediascapeManager, then enters GPS
 * discovery. A stack of PlayerStateEnum values decides which child form is visible. PushNewState,
 * PopLastState and DropToRunning each call ChangePlayerState, which runs the exit step of the old
 * state and then the entry step of the new one. Activation, deactivation and resizing keep full
 * screen, the taskbar and screen orientation in step with the current state and the loaded
 * mediascape.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Collections.Generic;


using GartaFen.Player;
using GartaFen.Core;
using GartaFen.Core.Hardware;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Attributes.Assembly;
using GartaFen.ClientLib;
using GartaFen.Device;

using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;

namespace mScapePlayer
{
	public class mScapePlayer : Form
	{
		/// <summary>
		/// Show command passed to ShowWindow by MinimizePlayer.
		/// </summary>
		private const int SW_MINIMIZE = 6;

		private System.ComponentModel.IContainer components;
		private GUIForm _guiForm;
		private MenuSystem _menuForm;
		private MediascapeManager _mediaScapeManager;
		private SystemLoader _systemLoader;

		private SettingsAndConfigEngine _settingsAndConf;
		#region Declarations

		private BaseGPS _GPS;
		private PortChooserControl _chooseGPSPort;
        private KeepAlive _keepAlive = new KeepAlive();

		/// <summary>
		/// One-shot flag set by DontHideTaskBar. The next OnDeactivate then leaves the taskbar,
		/// orientation and full screen alone, and the next OnActivated (or
		/// HideAndDisposeGpsChooser) clears it.
		/// </summary>
		private static bool _dontHide;
		/// <summary>
		/// The orientation the device had outside the player. It is restored on deactivation and on
		/// closing, and re-read on each activation.
		/// </summary>
		private ScreenOrientation _defaultScreenOrientation;
		/// <summary>
		/// The orientation CheckSuitable last applied for a mediascape. OnActivated puts it back if
		/// the system orientation changed while the player was away.
		/// </summary>
		private ScreenOrientation _currentScreenOrientation;
		private bool _isTouch;
		/// <summary>
		/// Set after the first platform query, so IsTouchScreen calls SystemParametersInfo at most
		/// once.
		/// </summary>
		private bool _testedTouch;
		private DebugForm _debugForm;
		private bool _debugEnabled;
		private DebugView _debugView;
		/// <summary>
		/// Set in the constructor and cleared in the Closed handler; ThePlayer throws while it is
		/// null.
		/// </summary>
		private static mScapePlayer _self;
		/// <summary>
		/// Re-entrancy guard for the FullScreen setter. A set that arrives while another set is in
		/// progress is ignored.
		/// </summary>
		private static bool _changingFullScreen;
		private KeyLocker _locker;

		/// <summary>
		/// Holds PlayerStateEnum values with the current state on top. EmptyState sits at the
		/// bottom and is never popped, because PopLastState refuses to pop when fewer than two
		/// entries remain.
		/// </summary>
		private Stack _stateStack = new Stack();

		private KioskSettings _kioskMode = new KioskSettings();

		private bool _debugPossible = true;

		private string _region = string.Empty;
		/// <summary>
		/// A file passed on the command line. It is loaded on the first entry to LoadingMenu and
		/// then cleared, so later menu visits show the selection list instead.
		/// </summary>
		private string _fileNameToLoad = "";

		private List<RemoteMediascapes> _remoteHeaders = new List<RemoteMediascapes>();

		/// <summary>
		/// Replaced by PlayerObjectAccess_RegisterCursorButtons; starts as an empty array rather
		/// than null.
		/// </summary>
		private PlayerObjectAccess.ButtonDescription[] _buttonDescriptions = new PlayerObjectAccess.ButtonDescription[] { };

		[DllImport("CoreDll")]
		public static extern IntPtr FindWindow(string className, string WindowsName);
		[DllImport("CoreDll")]
		public static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);



		/// <summary>
		/// Used only by IsTouchScreen to read the platform type string.
		/// </summary>
		[DllImportAttribute("coredll.dll")]
		private static extern int SystemParametersInfo(
			 uint uiAction,
 
			uint uiParam,
 
			StringBuilder pvParam,
 
			uint fWiniIni);

		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null)
					components.Dispose();
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Name = "mscapeplayer";
			this.Text = LanguageEngine.GetString("mscape player");
			this.Load += new System.EventHandler(this.mScapePlayer_Load);
			this.Closed += new System.EventHandler(this.mScapePlayer_Closed);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Construction order matters. _locker must exist before LockAllButtons is assigned, and
		/// _settingsAndConf must be loaded before PreventSuspend, DebugEnabled and LockAllButtons
		/// are set, since their setters write through to it.
		/// </summary>
		public mScapePlayer(string filename, bool kiosk)
		{
			// Set first so that code reached through ThePlayer during construction already finds
			// this form.
			_self = this;

			_locker = new KeyLocker(this);

			InitializeComponent();
			MainThreadControl.Instance.Control = this;
			
			_settingsAndConf = SettingsManager.GetSettings();

			// The saved kiosk settings are kept, but Enabled is overridden by the constructor
			// argument.
			_kioskMode = settingsAndConf.SavedKioskSettings;
			_kioskMode.Enabled = kiosk;
			_fileNameToLoad = filename;

			StaticPowerNotifier.Instance = new PowerNotifier();
			StaticPowerNotifier.EventCatcher = new PowerEventCatcher();
			StaticPowerNotifier.EventCatcher.PowerSuspend += new EventHandler( recoverFromOff );

			// Goes through the property setter, so the keep-alive is started or stopped here as
			// well as recorded.
			this.PreventSuspend = _settingsAndConf.PreventSuspend;
			this._debugEnabled = _settingsAndConf.DesignerTools;
			this.LockAllButtons = _settingsAndConf.LockAllButtons;

			// Orientation is only tracked on touch (PocketPC) devices; elsewhere both fields keep
			// their default value.
			if (IsTouchScreen)
			{
				_defaultScreenOrientation = SystemSettings.ScreenOrientation;
				_currentScreenOrientation = _defaultScreenOrientation;
			}
			_region = _settingsAndConf.DefaultCulture;
			
			// If the saved culture cannot be set up, the invariant culture is tried. An exception
			// from that second attempt is not caught and ends construction.
			try
			{
				LanguageEngine.Setup(_region, System.Reflection.Assembly.GetExecutingAssembly(), "regions.region");
			}
			catch (Exception )
			{
				_region = System.Globalization.CultureInfo.InvariantCulture.ToString();
				LanguageEngine.Setup(_region, System.Reflection.Assembly.GetExecutingAssembly(), "regions.region");
			}

			// Bottom sentinel of the state stack; CurrentState also reports it when the stack is
			// empty.
			_stateStack.Push(PlayerStateEnum.EmptyState);
			
			this.KeyDown += new KeyEventHandler(mScapePlayer_Key);

			// A failure in the firmware step is logged and does not stop the player from starting.
			try
			{
				RXGpsUpgrade();
			}
			catch (Exception e)
			{
				Tracer.Error("Error upgrading firmware: " + e);
			}
		}

		/// <summary>
		/// Shuts down GPS, the key locker, settings, splash, the loaded mediascape and the power
		/// notifier before the base close runs. On a non-square touch screen it then restores the
		/// orientation the device had before the player changed it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if( _GPS != null)
			{
				_GPS.Disconnect();
				_GPS.Dispose();
			}
			if (_locker != null)
			{
				_locker.Dispose();
			}

			// save settings
			_settingsAndConf.saveSettings();
			SplashManager.KillSplash();
			_mediaScapeManager.Unload();
			StaticPowerNotifier.Instance.Stop();
			Application.DoEvents();

			//bad hack to let thread clean properly
			System.Threading.Thread.Sleep( 1000 );
			if (IsTouchScreen)
			{
				Rectangle rect = Screen.PrimaryScreen.Bounds;
				if (rect.Width != Screen.PrimaryScreen.Bounds.Height)
				{
					SystemSettings.ScreenOrientation = _defaultScreenOrientation;
				}
			}
			base.OnClosing(e);
		}

		#region Properties
		/// <summary>
		/// Static access to the single main form. It throws ArgumentNullException before
		/// construction and after the Closed handler has run.
		/// </summary>
		static public mScapePlayer ThePlayer
		{
			get 
			{
				if( _self == null )
					throw new ArgumentNullException( "ThePlayer", "Main form is null, is this is destructor error?" );
				return _self;
			}
		}
		/// <summary>
		///Returns a valid GPS object if available, or null
		/// </summary>
		public BaseGPS GpsCore
		{
			get
			{
				if( _GPS != null )
					return _GPS;
				else
					return null;
			}
		}

		public PlayerObjectAccess.ButtonDescription [] ButtonDescriptions
		{
			get {return _buttonDescriptions;}
			set {_buttonDescriptions = value;}
		}


		/// <summary>
		/// Peeks at the top of the stack without removing it; an empty stack reads as EmptyState.
		/// </summary>
		public PlayerStateEnum CurrentState
		{
			get 
			{
				if( _stateStack.Count > 0 )
					return (PlayerStateEnum)_stateStack.Peek();
				else
					return PlayerStateEnum.EmptyState;
			}
		}

		public KioskSettings KioskMode
		{
			get { return _kioskMode; }
			set { _kioskMode = value; }
		}

		/// <summary>
		/// The setter also writes DesignerTools into the settings, so the choice persists the next
		/// time settings are saved.
		/// </summary>
		public bool DebugEnabled
		{
			get {return _debugEnabled;}
			set 
			{
				_debugEnabled = value;
				_settingsAndConf.DesignerTools = value;
			}
		}

		/// <summary>
		/// Asks the OS for its platform type string. A failure or a zero return means not touch. A
		/// string containing "PocketPC" means touch, and one containing "SmartPhone" means not
		/// touch. Any other string leaves the default false.
		/// </summary>
		public bool IsTouchScreen
		{
			get
			{
				if (!_testedTouch)
				{
					try
					{
						StringBuilder sb = new StringBuilder(128);
						uint n = (uint)sb.Capacity;
						const uint SPI_GETPLATFORMTYPE = 257;
						int ret = SystemParametersInfo(
							SPI_GETPLATFORMTYPE, // indicates what system parameter to retrieve
							n,  // depends on what we ask for
							sb, // depends on what we ask for
							0); // always 0

						if (ret == 0)
						{
							_isTouch = false;
						}
						else
						{
							if (sb.ToString().IndexOf("SmartPhone") != -1)
								_isTouch = false;
							if (sb.ToString().IndexOf("PocketPC") != -1)
								_isTouch = true;
						}
					}
					catch (Exception )
					{
						_isTouch = false;
					}
					_testedTouch = true;
				}
				return _isTouch;
			}
		}

		public SettingsAndConfigEngine settingsAndConf
		{
			get { return _settingsAndConf; }
			set { _settingsAndConf = value; }
		}
		
		#endregion

		/// <summary>
		/// Runs only when Firmware\FWUpdate.exe exists under the program directory. A missing
		/// serial driver key deletes the firmware folder and returns. A missing FirmwareVersion
		/// value returns and leaves the folder in place. Otherwise the user may be prompted, and
		/// the folder is deleted afterwards whether or not the tool ran.
		/// </summary>
		private void RXGpsUpgrade()
		{
			string path = Path.Combine(FileUtils.ProgramDirectory, @"Firmware\FWUpdate.exe");
			if (File.Exists(path))
			{
				string model = iPAQUtil.ModelName;
				RegistryKey key = Registry.LocalMachine.OpenSubKey(
					@"Drivers\BuiltIn\Serial", true);
				if (key == null)
				{
					// there is no com port
					try
					{
						string fname = Path.GetDirectoryName(path);
						Directory.Delete(fname, true);
					}
					catch (Exception e)
					{
						Tracer.Error("Failed to delete firmware dir: " + e);
					}
					return;
				}
				// FirmwareVersion is read as a string and refusedUpgrade as an int; a value of
				// another type would make these casts throw, which the constructor logs.
				object ver = key.GetValue("FirmwareVersion");
				if (ver == null)
					return;
				bool newAsk = true;

				string gpsVer = (string)ver;
				int alreadyDenyed = 0;

				object reAsk = key.GetValue("refusedUpgrade");
				if (reAsk != null)
					alreadyDenyed = (int)reAsk;


				bool iPaq57 = false;
				if (model.IndexOf("iPAQ rx59") > -1 ||
					model.IndexOf("iPAQ rx57") > -1)
					iPaq57 = true;


				//there is new firmware
				if (gpsVer == "GSW3.2.1")
				{
					// Prompts only on models whose name contains "iPAQ rx59" or "iPAQ rx57", and
					// only when refusedUpgrade is not already 1.
					if (iPaq57 && alreadyDenyed != 1)
					{
						//7,5,3 give option to add pedestrian mode
					PopUpBox popUp = new PopUpBox(false);
					popUp.Button1 = LanguageEngine.GetString("Yes");
					popUp.Button2 = LanguageEngine.GetString("No");
					popUp.Info = LanguageEngine.GetString("GPS does not support pedestrian mode.") + "\r\n" +
						LanguageEngine.GetString("Do you want to add it?");
					popUp.ShowDialog();
					// Yes runs the firmware tool and waits for it to exit. No reuses the same
					// popup with a second question, and a Yes there runs the same tool. newAsk
					// becomes false only when a tool process was actually started.
					if (popUp.popUpResult == PopUpBox.PopUpResult.Button1)
					{
						System.Diagnostics.Process process =
							System.Diagnostics.Process.Start(path, "");

						if (process != null)
						{
							process.WaitForExit();
							newAsk = false;
						}
					}
					else
					{
						//6 unpgrade
						popUp.Info = LanguageEngine.GetString("Upgrade GPS.") + "\r\n" +
							LanguageEngine.GetString("Do your want to upgrade your GPS?");
						Application.DoEvents();
						popUp.ShowDialog();
						if (popUp.popUpResult == PopUpBox.PopUpResult.Button1)
						{
							//Launch upgrade
							System.Diagnostics.Process process =
								System.Diagnostics.Process.Start(path, "");

							if (process != null)
							{
								process.WaitForExit();
								newAsk = false;
							}
						}
					}
					// If no tool process ran, refusedUpgrade is set to 1, so these prompts are
					// skipped on later starts.
					if (newAsk == true)
					{
						key.SetValue("refusedUpgrade", 1);
					}
				}
				}
				try
				{
					//alway delete file
					string dir = Path.GetDirectoryName(path);
					Directory.Delete(dir, true);
				}
				catch (Exception err)
				{
					Tracer.Error("Failed to delete firmware dir: " + err);
				}
			}
		}

		private void mScapePlayer_Closed(object sender, EventArgs e)
		{
			_self = null;
		}

		/// <summary>
		/// Startup sequence: splash, child forms, GPS wiring, static hooks, state stack,
		/// extensions, mediascape manager, registry values, and finally GPS discovery. The last
		/// step comes after everything else because entering FindingGPS can pop states and load a
		/// mediascape.
		/// </summary>
		private void mScapePlayer_Load(object sender, EventArgs e)
		{
			this.Text = LanguageEngine.GetString("title");
			SplashManager.ShowSplash(false, Color.White, Color.Black, 5000, LanguageEngine.GetString("Loading"));
			Application.DoEvents();

			this.SuspendLayout();

			// The GUI and menu are embedded as non-top-level, borderless child forms; OnResize
			// keeps them the size of the player.
			_guiForm = new GUIForm();
			_guiForm.PreloadForm();
			_guiForm.TopLevel = false;
			_guiForm.FormBorderStyle = FormBorderStyle.None;
			this.Controls.Add(_guiForm);

			_menuForm = new MenuSystem();
			_menuForm.PreloadForm();
			_menuForm.TopLevel = false;
			_menuForm.FormBorderStyle = FormBorderStyle.None;
			this.Controls.Add(_menuForm);

			// GPS state changes and failed connection attempts drive the FindingGPS state; waiting
			// for a port force-hides the splash.
			_GPS = new BaseGPS();
			_GPS.OnStateChanged += 
				new EventHandler(this._GPS_OnStateChanged);

			_GPS.OnConnectionAttemptFailed += 
				new EventHandler(this.GpsConnectionAttemptFailed);

			_GPS.OnWaitingForPort_CrossThread += 
				new BaseGPS.MethodInvoker(SplashManager.ForceHideSplash);

			// Exposes the GPS object and the touch flag through PlayerObjectAccess's static
			// members.
			PlayerObjectAccess.BaseGPS = _GPS;
			PlayerObjectAccess.TouchScreen = IsTouchScreen;

			PlayerObjectAccess.RegisterCursorButtons +=
				new PlayerObjectAccess.RegisterButtonsEventHandler(PlayerObjectAccess_RegisterCursorButtons);
			PlayerObjectAccess.UnregisterCursorButtons +=
				new EventHandler(PlayerObjectAccess_UnregisterCursorButtons);

			PlayerObjectAccess.DontShowTaskBarEvent += new EventHandler(player_DontHideTaskBarEvent);

			MenuBarInfoLoadmScape.LoadMscapeEvent += new LoadMscapeEventHandler(LoadmScape);
			mediascapeDescInfoScreen.LoadMscapeEvent += new LoadMscapeEventHandler(LoadmScape);

			// Pushed directly, without ChangePlayerState, so none of their entry steps run. From
			// bottom to top the stack becomes EmptyState, Running, SettingsMenu, LoadingMenu;
			// popping later walks back through these.
			_stateStack.Push(PlayerStateEnum.Running);
			_stateStack.Push(PlayerStateEnum.SettingsMenu);
			_stateStack.Push(PlayerStateEnum.LoadingMenu);
			
			// The debug view exists only on touch devices; code that touches _debugView checks for
			// null or for IsTouchScreen.
			if (_debugPossible)
			{
				if (IsTouchScreen)
				{
					_debugView = new DebugView();
				}
			}
			
			FullScreenHelper.ShowSIPButton(this, false);

			SplashManager.SetText(LanguageEngine.GetString("Loading extensions"));
			
			// Extension assemblies are loaded and their types gathered before the
			// MediascapeManager is created.
			_systemLoader = new SystemLoader();
			_systemLoader.LoadExtensionModules(FileUtils.ProgramDirectory + @"\Extensions");
			
			_systemLoader.AddTypesFromAllAssemblies();
			
			_mediaScapeManager = new MediascapeManager(
				this, ToolkitMode.Client, new PaxScriptingEngine());

			MediascapeManager.Loaded += 
				new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);

			EaselEvents.FatalError += new EaselEvents.FatalErrorEventHandler(EaselEvents_FatalError);

			// Starts filling the mediascape list in the menu.
			_menuForm.UpdateHeaderListAsync();

			//Create registry entries for Dev Tools Launch
			RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\mscape", true);
			if (key == null)
			{
				Registry.LocalMachine.CreateSubKey(@"Software\mscape");
				key = Registry.LocalMachine.OpenSubKey(@"Software\mscape", true);
			}

			key.SetValue("PlatformVersion",
						 TypeUtils.GetAssemblyVersion(
						 System.Reflection.Assembly.GetExecutingAssembly(), 
						 true));

			// The executing assembly's CodeBase is stored as PlayerPath next to PlatformVersion.
			string path = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
			key.SetValue("PlayerPath", path);


			SplashManager.SetText(LanguageEngine.GetString("Connecting to GPS"));

			// The old state is LoadingMenu, so its exit step hides the select list and the menu
			// form, then DetermineGPSPort runs.
			PushNewState(PlayerStateEnum.FindingGPS);

			this.ResumeLayout();
			Cursor.Current = Cursors.Default;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			FullScreenHelper.ShowSIPButton(this,false);
			base.OnGotFocus(e);
		}

		/// <summary>
		/// The first report of any state other than NotConnected while FindingGPS is on top pops
		/// it. Its exit step then keeps the port, and the LoadingMenu entry step runs.
		/// </summary>
		private void _GPS_OnStateChanged(object sender, EventArgs e)
		{
			if( _GPS.State != GpsState.NotConnected &&
				CurrentState == PlayerStateEnum.FindingGPS )
			{
				SplashManager.HideSplash();
				PopLastState();
			}
			if( CurrentState == PlayerStateEnum.Running &&
				_guiForm != null)
			{
				_guiForm.UpdateMenuButton(_GPS.State);
			}
		}

		/// <summary>
		/// A saved port of zero or less, as on first run, opens the chooser; otherwise the saved
		/// port is tried directly.
		/// </summary>
		private void DetermineGPSPort()
		{
			if( _settingsAndConf.GpsPort <= 0 )
			{
				ShowGpsChooser();
			}
			else
			{
				TryToConnectToGps( _settingsAndConf.GpsPort );
			}
			Tracer.Debug("GPS port = " + _settingsAndConf.GpsPort);
		}

		/// <summary>
		/// Returns false only when Connect throws. A connection that fails later is reported
		/// through OnConnectionAttemptFailed. The state is popped only if a connection already
		/// exists and FindingGPS is still on top: a connection made at once pops it in
		/// _GPS_OnStateChanged.
		/// </summary>
		public bool TryToConnectToGps(int port)
		{
			// The port is set before connecting so that HideAndDisposeGpsChooser can later save it
			// on success or reset it to -1 on failure.
			_GPS.Port = port;

			try
			{
				_GPS.Connect();
			}
			catch (Exception e)
			{
				Tracer.Error("Error connecting to GPS on port {0}: {1}", new object[] { port, e.ToString() });
				BadGpsPortChosen();
				return false;
			}

			if( _GPS.State != GpsState.NotConnected &&
				CurrentState == PlayerStateEnum.FindingGPS )
				PopLastState();

			return true;
		}

		private void GpsConnectionAttemptFailed(object sender, EventArgs e)
		{
			BadGpsPortChosen();
		}

		private void ChooseGPSPort_OnOK(object sender, EventArgs e)
		{
			if (_chooseGPSPort == null)
				return;

			// Blocks further OK presses while a connection is being tried; ShowGpsChooser
			// re-enables input.
			_chooseGPSPort.IgnoreInputs = true;

			// Port 0 means going on without GPS. Popping FindingGPS runs its exit step with a
			// disconnected GPS, which sets the GPS port to -1.
			if (_chooseGPSPort.SelectedPort == 0)
			{
				_GPS.Disconnect();
				PopLastState();
				return;
			}

			Cursor.Current = Cursors.WaitCursor;

			//I know we might have the same port as before, but when state changes, a new port is set
			this.TryToConnectToGps(_chooseGPSPort.SelectedPort);
		}


		/// <summary>
		/// Creates the chooser once and reuses it until HideAndDisposeGpsChooser removes it. The
		/// player leaves full screen while the chooser is shown.
		/// </summary>
		public void ShowGpsChooser()
		{
			SplashManager.ForceHideSplash();
			this.ResumeLayout(true);

			if (_chooseGPSPort == null)
			{
				_chooseGPSPort = new PortChooserControl();
				_chooseGPSPort.SensorName = LanguageEngine.GetString("GPS");
				_chooseGPSPort.SelectedPortNumber = 0;
				_chooseGPSPort.Dock = DockStyle.Fill;
				_chooseGPSPort.OnOK +=
					new EventHandler(this.ChooseGPSPort_OnOK);
			}
			_chooseGPSPort.IgnoreInputs = false;
			this.FullScreen = false;
			this.Controls.Add(_chooseGPSPort);
			this.ResumeLayout(true);
		}

		/// <summary>
		/// Called from the FindingGPS exit step. success tells whether the GPS left NotConnected.
		/// </summary>
		private void HideAndDisposeGpsChooser( bool success )
		{
			Cursor.Current = Cursors.Default;
			if (success)
			{
				// The settings are saved only when the working port differs from the stored one.
				if (_settingsAndConf.GpsPort != _GPS.Port)
				{
					_settingsAndConf.GpsPort = _GPS.Port;
					_settingsAndConf.saveSettings();
				}
			}
			else
			{
				// -1 stops recoverFromOff from reconnecting after the user went on without GPS.
				_GPS.Port = -1;
			}
			if (_chooseGPSPort != null)
			{
				_chooseGPSPort.OnOK -=
					new EventHandler(this.ChooseGPSPort_OnOK);
				_chooseGPSPort.KeyDown -= new KeyEventHandler(mScapePlayer_Key);
				this.Controls.Remove(_chooseGPSPort);
				_chooseGPSPort = null;
			}
			_dontHide = false;
		}

		/// <summary>
		/// Reached when Connect throws or the GPS reports a failed attempt. It disconnects and asks
		/// whether to pick another port or continue without GPS.
		/// </summary>
		private void BadGpsPortChosen()
		{
			SplashManager.ForceHideSplash();
			Cursor.Current = Cursors.Default;

			//disconnect
			_GPS.Disconnect();

			// The message shows the port just chosen in the chooser if it is open, or the saved
			// port otherwise.
			int port = _settingsAndConf.GpsPort;
			if (_chooseGPSPort != null)
			{
				port = _chooseGPSPort.SelectedPort;
			}

			PopUpBox ask = new PopUpBox(false);
			ask.Info = string.Format(LanguageEngine.GetString("Failed to detect GPS device."), port);			
			ask.Button1 = LanguageEngine.GetString("Select different port");
			ask.Button2 = LanguageEngine.GetString("Continue without GPS");
			ask.ShowDialog();
			// Continuing without GPS pops the current state, which is FindingGPS during discovery.
			// Otherwise the chooser is shown and the state stays where it is.
			if (ask.popUpResult == PopUpBox.PopUpResult.Button2)
			{
				PopLastState();
				return;
			}

			this.ShowGpsChooser();
		}

		/// <summary>
		/// The state is on the stack before its entry step runs, so a step that pops (FindingGPS
		/// connecting at once, or going on without GPS) pops this state.
		/// </summary>
		public void PushNewState(PlayerStateEnum newState)
		{
			PlayerStateEnum oldState = this.CurrentState;
			_stateStack.Push(newState);
			ChangePlayerState(oldState, newState);
		}

		public void PopLastState()
		{
			// Keeps EmptyState at the bottom; with only the sentinel left, popping throws
			// IndexOutOfRangeException.
			if( _stateStack.Count < 2 )
				throw new System.IndexOutOfRangeException(
					"There are not enough states to pop a state" );
			PlayerStateEnum oldState = 
				this.CurrentState;
			_stateStack.Pop();
			ChangePlayerState(oldState, CurrentState);
		}

		/// <summary>
		/// Unwinds every state above Running. For each popped state it runs that state's exit step,
		/// but it runs Running's entry step only once and never runs the entry steps of the states
		/// in between.
		/// </summary>
		public void DropToRunning()
		{
			while( this.CurrentState != PlayerStateEnum.Running &&
				this.CurrentState != PlayerStateEnum.EmptyState )
			{
				// ToArray lists the stack top first, so index 1 is the state beneath the top.
				// Example, top first: LoadingMenu, SettingsMenu, Running, EmptyState. The first
				// pass exits LoadingMenu toward EmptyState. The second exits SettingsMenu, enters
				// Running and stops.
				if( (PlayerStateEnum)_stateStack.ToArray()[ 1 ] == PlayerStateEnum.Running )
					ChangePlayerState(this.CurrentState, PlayerStateEnum.Running);
				else
					ChangePlayerState(this.CurrentState, PlayerStateEnum.EmptyState);

				_stateStack.Pop();       
			}
		}

		/// <summary>
		/// States that show _menuForm; moving between two of them leaves the menu form visible.
		/// </summary>
		private bool InMenuSystem( PlayerStateEnum state )
		{
			if (state == PlayerStateEnum.InInfoScreen ||
				state == PlayerStateEnum.LoadingMenu ||
				state == PlayerStateEnum.SettingsMenu ||
				state == PlayerStateEnum.InDescScreen ||
				state == PlayerStateEnum.InSensorSetupMenu )
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// The first switch undoes the old state and the second sets up the new one. EmptyState and
		/// ChoosingASensorPort have no step in either switch.
		/// </summary>
		private void ChangePlayerState(PlayerStateEnum oldState, PlayerStateEnum newState)
		{
			switch( oldState )
			{
				// Leaving discovery closes the chooser. Whether the port is kept or reset to -1
				// depends on the GPS state at that moment.
				case PlayerStateEnum.FindingGPS:
					if (_GPS.State != GpsState.NotConnected)
					{
						HideAndDisposeGpsChooser(true);
					}
					else
					{
						HideAndDisposeGpsChooser(false);
					}
					break;
				case PlayerStateEnum.InDebugScreen:
					if (_debugForm != null)
						_debugForm.Hide();
					FullScreenHelper.ShowSIPButton(this,false);
					FullScreen = true;
					//Debug menu overrides normal menu. reset here after usage.
					this.Menu = null;
					break;
				case PlayerStateEnum.InInfoScreen:
				case PlayerStateEnum.InDescScreen:
					_menuForm.RemoveInfoScreen();
					if( ! InMenuSystem(newState) )
						_menuForm.Hide();
					break;
				case PlayerStateEnum.LoadingMenu:
					_menuForm.HideSelectScapeMenu();
					if( ! InMenuSystem(newState) )
						_menuForm.Hide();
					break;
				case PlayerStateEnum.Running:
					_guiForm.Hide();
					this.KeyPreview = false;
					break;
				case PlayerStateEnum.SettingsMenu:
					_menuForm.HideMainMenu();
					if( ! InMenuSystem(newState) )
						_menuForm.Hide();
					break;
				case PlayerStateEnum.InSensorSetupMenu:
					_menuForm.HideSensorSetup();
					if( ! InMenuSystem(newState) )
						_menuForm.Hide();
					break;
			}
			switch( newState )
			{
				case PlayerStateEnum.FindingGPS:
					this.DetermineGPSPort();
					if (_chooseGPSPort != null)
					{
						_chooseGPSPort.Focus();
					}
					break;
				// With a command-line file, the file is loaded instead of showing the list. A
				// successful load ends in DropToRunning from the Loaded handler.
				case PlayerStateEnum.LoadingMenu:
					if (_fileNameToLoad != "")
					{
						this.LoadmScape(_fileNameToLoad);
						_fileNameToLoad = "";
					}
					else
					{
						_menuForm.ShowSelectScapeMenu();
						_menuForm.Focus();
						FullScreen = true;
						if (oldState == PlayerStateEnum.SettingsMenu)
						{
							_menuForm.ResetSelected();
						}
					}
					break;
				case PlayerStateEnum.Running:
					UpdateDebugButton();
					_guiForm.Show();
					this.KeyPreview = true;
					FullScreen = true;
					break;
				case PlayerStateEnum.SettingsMenu:
					_menuForm.ShowMainMenu();
					_menuForm.Focus();
					if (oldState == PlayerStateEnum.Running)
					{
						_menuForm.ResetSelected();
					}
					FullScreen = true;
					break;
				case PlayerStateEnum.InDebugScreen:
					ShowDebugForm();
					break;
				case PlayerStateEnum.InInfoScreen:
				case PlayerStateEnum.InDescScreen:
					_menuForm.Focus();
					break;
				case PlayerStateEnum.InSensorSetupMenu:
					_menuForm.ShowSensorSetup();
					_menuForm.Focus();
					if (oldState == PlayerStateEnum.SettingsMenu)
					{
						_menuForm.ResetSelected();
					}
					FullScreen = true;
					break;
			}
		}
		
		/// <summary>
		/// Checks, confirms and loads a mediascape file. The Loaded event handler
		/// ScriptManager_ScriptLoaded then finishes setup and drops to Running.
		/// </summary>
		internal void LoadmScape(string filename)
		{
			// Trailing backslashes are removed, so "\Storage\x.mscape\\" becomes
			// "\Storage\x.mscape" before File.Exists.
			filename = filename.TrimEnd(new char[] { '\\' });
			Mediascape.ScriptHeader header = null;
			if (File.Exists(filename))
			{
				try
				{
					header = Mediascape.LoadScriptHeader(filename);
					if (header != null)
					{
						if (header.Title == "")
						{
							header.Title = Path.GetFileNameWithoutExtension(filename);
						}
					}
				}
				catch (Exception err)
				{
					Tracer.Error("Failed to load header: " + err);
					header = null;
				}
			}

			// A missing file, a null header and a header that failed to parse all end in the same
			// message, with nothing loaded or unloaded.
			if (header == null)
			{
				PopUpBox popUp;
				popUp = new PopUpBox(false);
				popUp.Info = string.Format(LanguageEngine.GetString("Mediascape filename does not exist"), filename);
				popUp.ShowDialog();
				return;
			}

			// If the user declines any check, the current mediascape stays loaded; orientation
			// changes CheckSuitable already made are not undone.
			if (CheckSuitable(header) == false)
				return;

			string showMessage = LanguageEngine.GetString("Loading");
			showMessage += string.Format(": {0}", header.Title);
			SplashManager.ShowSplash(true, Color.Black, Color.White, 0, showMessage);
			// The current mediascape is unloaded only after the checks pass and the splash is
			// shown. If the new load throws, the splash is hidden and the error message is shown.
			UnloadMscape();
			try
			{
				_mediaScapeManager.Load(filename, false);
			}
			catch (Exception err)
			{
				PopUpBox popUp;
				SplashManager.HideSplash();
				popUp = new PopUpBox(false);
				popUp.Info = string.Format(LanguageEngine.GetString("Unable to load script Message"), err.Message);
				popUp.ShowDialog();
			}
		}

		/// <summary>
		/// Determines the suitability of a given mediascape, which version of the SDK it was built with etc.
		/// </summary>
		/// <param name="header">the header to scan</param>
		/// <returns>true if the mediascape is suitable, false otherwise</returns>
		private bool CheckSuitable(Mediascape.ScriptHeader header)
		{
			// A newer major version is refused outright. A newer minor version may run after
			// the user confirms. All other results pass.
			TypeUtils.VersionComparison versionComparison = TypeUtils.DetmineVersionComparison (header.PlatformVersion);
			switch (versionComparison)
			{
				case (TypeUtils.VersionComparison.MuchOlderToolkit):
					{
						PopUpBox ask = new PopUpBox(false);
						ask.Info = string.Format(LanguageEngine.GetString("Mediascape unplayable"), LanguageEngine.GetString("Different version toolkit"));
						ask.Button1 = LanguageEngine.GetString("OK");
						ask.ShowDialog();
						return false;
					}
				case (TypeUtils.VersionComparison.SlightlyOlderToolkit):
					{
						PopUpBox ask = new PopUpBox(false);
						ask.Info = string.Format(LanguageEngine.GetString("Problem with Mediascape"), LanguageEngine.GetString("Newer toolkit."))
							+ "\r\n" + LanguageEngine.GetString("Do you want to run anyway?");
						ask.Button1 = LanguageEngine.GetString("Yes");
						ask.Button2 = LanguageEngine.GetString("No");
						ask.ShowDialog();
						if (ask.popUpResult == PopUpBox.PopUpResult.Button2)
						{
							return false;
						}
						break;
					}
			}


			// A player built as Public asks before running a header marked Experimental and goes
			// on only when Continue is chosen.
			PlatformTypes platformType = TypeUtils.GetAssemblyPlatformType(System.Reflection.Assembly.GetExecutingAssembly());
			if (platformType == PlatformTypes.Public && header.PlatformType == PlatformTypes.Experimental)
			{
				PopUpBox ask;

				ask = new PopUpBox(false);
				ask.Info = LanguageEngine.GetString("Cannot run experimental mediascapes");
				ask.Button1 = LanguageEngine.GetString("Continue");
				ask.Button2 = LanguageEngine.GetString("Cancel");
				ask.ShowDialog();
				if (ask.popUpResult != PopUpBox.PopUpResult.Button1)
					return false;
			}

			// When a mediascape is already loaded, the user must confirm replacing it; choosing No
			// returns false.
			if (MediascapeManager.Mediascape != null)
			{
				PopUpBox.PopUpResult answer = PopUpBox.PopUpResult.Button1;
				if (MediascapeManager.Mediascape != null)
				{
					PopUpBox ask;

					ask = new PopUpBox(false);
					ask.Info = LanguageEngine.GetString("Load new Mediascape");
					ask.Button1 = LanguageEngine.GetString("Yes");
					ask.Button2 = LanguageEngine.GetString("No");
					ask.ShowDialog();
					answer = ask.popUpResult;
				}
				if (answer == PopUpBox.PopUpResult.Button2)
					return false;
			}

			// set orientation
			switch (header.ScreenOrientation)
			{
				// Square screens are those whose width equals their height. There, Portrait and
				// Landscape ask whether to run anyway. On other touch screens the device is
				// rotated to match, and the chosen angle is recorded for OnActivated.
				case Mediascape.ScreenOrientations.Portrait:
					{
						Rectangle rect = Screen.PrimaryScreen.Bounds;
						if (rect.Width == Screen.PrimaryScreen.Bounds.Height)
						{
							PopUpBox ask = new PopUpBox(false);
							ask.Info =   LanguageEngine.GetString("Mediascape for rectangular screen") +
											"\r\n" +
											LanguageEngine.GetString("Do you want to run anyway?");
							ask.Button1 = LanguageEngine.GetString("Yes");
							ask.Button2 = LanguageEngine.GetString("No");
							ask.ShowDialog();
							if (ask.popUpResult == PopUpBox.PopUpResult.Button2)
								return false;
						}
						else
						if (this.IsTouchScreen &&
							(SystemSettings.ScreenOrientation == ScreenOrientation.Angle270 ||
							 SystemSettings.ScreenOrientation == ScreenOrientation.Angle90))
						{
							// Portrait turns a 90 or 270 degree screen back to 0 degrees.
							SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
							_currentScreenOrientation = ScreenOrientation.Angle0;
						}
					}
					break;
				case Mediascape.ScreenOrientations.Landscape:
					{
						Rectangle rect = Screen.PrimaryScreen.Bounds;
						if (rect.Width == Screen.PrimaryScreen.Bounds.Height)
						{
							PopUpBox ask = new PopUpBox(false);
							ask.Info = LanguageEngine.GetString("Mediascape for rectangular screen") +
											"\r\n" +
											LanguageEngine.GetString("Do you want to run anyway?");
							ask.Button1 = LanguageEngine.GetString("Yes");
							ask.Button2 = LanguageEngine.GetString("No");
							ask.ShowDialog();
							if (ask.popUpResult == PopUpBox.PopUpResult.Button2)
								return false;
						}
						else
						if (this.IsTouchScreen &&
							(SystemSettings.ScreenOrientation == ScreenOrientation.Angle0 ||
							SystemSettings.ScreenOrientation == ScreenOrientation.Angle180))
						{
							// Landscape turns a 0 or 180 degree screen to 90 degrees.
							SystemSettings.ScreenOrientation = ScreenOrientation.Angle90;
							_currentScreenOrientation = ScreenOrientation.Angle90;
						}
					}
					break;
				// A Square mediascape on a non-square screen asks first; no rotation is done. Any
				// other orientation value needs no check.
				case Mediascape.ScreenOrientations.Square:
					{
						Rectangle rect = Screen.PrimaryScreen.Bounds;
						if (rect.Width != Screen.PrimaryScreen.Bounds.Height)
						{
							PopUpBox ask = new PopUpBox(false);
							ask.Info = LanguageEngine.GetString("Mediascape for square screen") +
											   "\r\n" +
											   LanguageEngine.GetString("Do you want to run anyway?");
							ask.Button1 = LanguageEngine.GetString("Yes");
							ask.Button2 = LanguageEngine.GetString("No");
							ask.ShowDialog();
							if (ask.popUpResult == PopUpBox.PopUpResult.Button2)
								return false;
						}
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Clears the manager, the GUI displays and both debug views before a new mediascape is
		/// loaded.
		/// </summary>
		private void UnloadMscape()
		{
			_mediaScapeManager.Unload();
			_guiForm.UnloadMediascape();
			if (_debugForm != null)
			{
				_debugForm.ClearViews();
			}
			if (this.IsTouchScreen && (_debugView != null))
			{
				_debugView.UiTree.Nodes.Clear();
			}
		}

		/// <summary>
		/// Builds a tree of the script's objects, shows its displays, connects its COM port
		/// objects, and moves the player to Running.
		/// </summary>
		private void ScriptManager_ScriptLoaded(Mediascape script)
		{
			Application.DoEvents();

			TreeNode root;

			this.SuspendLayout();

			root = new TreeNode("Mediascape");
			root.Tag = script;
			// Only touch devices attach the tree to the debug view. Elsewhere the same walk runs
			// on a root node that is not shown.
			if (this.IsTouchScreen)
			{
				if (_debugView != null)
				{
					_debugView.UiTree.Nodes.Add(root);
				}
				this.WalkScript(script, root);
				if (_debugView != null)
				{
					_debugView.UiTree.ExpandAll();
				}
			}
			else
			{
				this.WalkScript(script, root);
			}

			// Displays are loaded before the screen resolution is announced.
			_guiForm.LoadNewDisplays(_mediaScapeManager.UserInterfaceObjects);
			EaselEvents.NewDeviceResolution(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);

			Application.DoEvents();

			// Each COM port object is connected on the port stored under its type name; a stored
			// value of 0 leaves it unconnected.
			IComPort[] ports = _mediaScapeManager.ComPortObjects;
			int port;
			foreach (IComPort p in ports)
			{
				port = _settingsAndConf.getStoredPort(p.GetType().Name);
				if (port != 0)
				{
					p.Port = port;
					p.Connect();
				}
			}
			_settingsAndConf.saveSettings();

			this.FullScreen = true;

			// A header without a title takes the file name, e.g. "walk" from
			// "\Storage\walk.mscape".
			if (script.Header.Title == "")
			{
				script.Header.Title = Path.GetFileNameWithoutExtension(
					MediascapeManager.ScriptFilename);
			}

			if (_debugForm != null)
			{
				PopulateDebugForm();
			}
			this.ResumeLayout(true);
			SplashManager.ForceHideSplash();
			this.FullScreen = true;
			FullScreenHelper.ShowSIPButton(this,false);
			
			// Unwinds whatever menu and discovery states remain and shows the GUI form.
			DropToRunning();

			Application.DoEvents();
		}

		/// <summary>
		/// Depth-first walk that adds one TreeNode per child of each IScriptCollection, tagged with
		/// that child. Other objects are leaves.
		/// </summary>
		private void WalkScript(IScriptObject root, TreeNode parent)
		{
			if (root == null)
				return;
			if (root is IScriptCollection)
			{
				var collection = (IScriptCollection)root;
				if (collection.Items != null)
				{
					// Items is cast to ArrayList, so a collection exposing any other type throws
					// InvalidCastException here.
					foreach (IScriptObject obj in (ArrayList)collection.Items)
					{
						var node = new TreeNode(obj.Name);
						node.Tag = obj;
						parent.Nodes.Add(node);
						WalkScript(obj, node);
					}
				}
			}
		}

		/// <summary>
		/// The debug button needs both the designer tools setting and the mediascape's
		/// AllowDebugging flag. With no mediascape loaded the button is left as it is.
		/// </summary>
		private void UpdateDebugButton()
		{
			if (MediascapeManager.Mediascape == null)
				return;
			if (_debugEnabled && MediascapeManager.Mediascape.Header.AllowDebugging)
				_guiForm.DebugMode = true;
			else
				_guiForm.DebugMode = false;
		}

		/// <summary>
		/// Creates the debug form once as an embedded borderless child; its Back pops
		/// InDebugScreen.
		/// </summary>
		private void ShowDebugForm()
		{
			if (_debugForm == null)
			{
				Cursor.Current = Cursors.WaitCursor;
				_debugForm = new DebugForm();
				_debugForm.OnBack += delegate { this.PopLastState(); };
				_debugForm.TopLevel = false;
				_debugForm.FormBorderStyle = FormBorderStyle.None;
				this.Controls.Add(_debugForm);
			}
			// Sets the one-shot flag so that deactivation caused by the debug form does not
			// restore the taskbar or orientation.
			PopulateDebugForm();
			DontHideTaskBar();
			_debugForm.Show();
			// The desktop draws no child form's menu (the device puts it in the soft-key bar): the
			// player's window shows it while the debug screen is up.
			this.Menu = _debugForm.Menu;
			_debugForm.BringToFront();
			_debugForm.Focus();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Adds a view for each viewable object of the mediascape, named from its type name, and
		/// then the debug view.
		/// </summary>
		private void PopulateDebugForm()
		{
			Control cont;
			string error;

			foreach (IViewable viewable in _mediaScapeManager.ViewableObjects)
			{
				cont = null;
				try
				{
					// A view whose control cannot be created is reported in a message box and
					// skipped; the rest are still added.
					cont = viewable.ClientControl;
				}
				catch (Exception e)
				{
					error = string.Format(LanguageEngine.GetString("Unable to create view control."),
											viewable.Name,
											e.Message);
					MessageBox.Show(error);
				}

				if (cont != null)
				{
					_debugForm.AddView(cont,
						TypeUtils.MakeFriendlyName(viewable.GetType().Name));
				}
			}

			_debugForm.AddView(_debugView, LanguageEngine.GetString("Debug"));
		}

		/// <summary>
		/// Keeps all embedded forms the size of the player. The taskbar follows the full screen
		/// state except while the debug screen is up.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (_guiForm != null)
				_guiForm.Size = this.Size;
			if (_menuForm != null)
				_menuForm.Size = this.Size;
			if (_debugForm != null)
			{
				_debugForm.Size = this.Size;
				_debugForm.Menu = _debugForm.Menu;
			}
			if( CurrentState != PlayerStateEnum.InDebugScreen )
				FullScreenHelper.HideTaskBar(this.FullScreen);
			base.OnResize(e);
		}

		/// <summary>
		/// Both paint overrides draw nothing; the embedded child forms, sized in OnResize, cover
		/// the client area.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Unless the one-shot flag is set, leaving the player shows the taskbar, restores the
		/// device orientation on non-square touch screens, and leaves full screen.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			if (!_dontHide)
			{
				FullScreenHelper.HideTaskBar(false);
				if (this.IsTouchScreen)
				{
					Rectangle rect = Screen.PrimaryScreen.Bounds;
					if (rect.Width != Screen.PrimaryScreen.Bounds.Height)
					{
						if (SystemSettings.ScreenOrientation != _defaultScreenOrientation)
						{
							SystemSettings.ScreenOrientation = _defaultScreenOrientation;
						}
					}
				}
				this.FullScreen = false;
			}
			base.OnDeactivate(e);
		}

		/// <summary>
		/// Static so that PlayerObjectAccess's DontShowTaskBarEvent can set the flag through
		/// player_DontHideTaskBarEvent.
		/// </summary>
		public static void DontHideTaskBar()
		{
			_dontHide = true;
		}

		/// <summary>
		/// Consumes the one-shot flag, or else on touch devices re-reads the user's orientation and
		/// reapplies the mediascape's one. It then focuses the form that belongs to the current
		/// state and returns to full screen.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			if (_dontHide)
			{
				_dontHide = false;
			}
			else if (this.IsTouchScreen)
			{
				try
				{
					// The orientation found on return becomes the one restored on the next
					// deactivation or close.
					_defaultScreenOrientation = SystemSettings.ScreenOrientation;
					if ((SystemSettings.ScreenOrientation != _currentScreenOrientation) &&  (MediascapeManager.Mediascape != null))
					{
						
						// A mediascape whose orientation is Any does not force its recorded angle
						// back.
						if( MediascapeManager.Mediascape.Header.ScreenOrientation !=
							GartaFen.Core.Mediascape.ScreenOrientations.Any )
							SystemSettings.ScreenOrientation = _currentScreenOrientation;
					}
				}
				catch (Exception)
				{
					Tracer.Error("Failed to set screen orientation.");
				}
			}
			base.OnActivated (e);

			// The soft input panel button is shown only for the debug screen. Menu states focus
			// the menu form; states outside the menu system focus nothing here.
			switch( CurrentState )
			{
				case PlayerStateEnum.Running :
					FullScreenHelper.ShowSIPButton(this,false);
					if (_guiForm != null)
					{
						_guiForm.Activate();
						_guiForm.Focus();
					}
					break;
				case PlayerStateEnum.InDebugScreen :
					FullScreenHelper.ShowSIPButton(this,true);
					if (_debugForm != null)
					{
						_debugForm.Activate();
						_debugForm.Focus();
					}
					break;
				default :
					FullScreenHelper.ShowSIPButton(this,false);
					if( this.InMenuSystem( CurrentState ) && _menuForm != null )
					{
						_menuForm.Activate();
						_menuForm.Focus();
					}
					break;
			}
			this.FullScreen = true;
		}

		/// <summary>
		/// Full screen means a maximised window. The setter moves only between Normal and
		/// Maximized, hiding the taskbar when maximising and showing it when leaving.
		/// </summary>
		private bool FullScreen
		{
			get
			{
				if( this.WindowState == FormWindowState.Maximized )
					return true;
				else
					return false;
			}
			set 
			{
				if( ! _changingFullScreen )
				{
					_changingFullScreen = true;
					// After this block the state is Normal and value is false, so the next block
					// does nothing.
					if (this.WindowState == FormWindowState.Maximized &&
						value == false)
					{
						this.WindowState = FormWindowState.Normal;
						FullScreenHelper.HideTaskBar(false);
						this.Invalidate();
					}
					// A minimised window, or one already maximised asked for true, is left
					// unchanged.
					if (this.WindowState == FormWindowState.Normal)
					{
						if (value)
						{
							this.WindowState = FormWindowState.Maximized;
							// Nothing maximises without a window manager: the screen's bounds.
							this.Bounds = Screen.PrimaryScreen.Bounds;
							FullScreenHelper.HideTaskBar(true);
							this.Invalidate();
						}
					}
					_changingFullScreen = false;
				}
			}
		}

		public void MinimizePlayer()
		{
			if (_debugForm != null)
				_debugForm.Hide();

			FullScreen = false;
			this.Focus();

			// The window is found by its current caption, so the caption set in Load must still
			// match.
			IntPtr hWnd = FindWindow(null, Text);
			ShowWindow(hWnd, SW_MINIMIZE);
		}

		/// <summary>
		/// After confirmation it pops every state down to EmptyState, running each exit step, and
		/// then closes through BeginInvoke.
		/// </summary>
		public void exitPlayer(object sender, EventArgs e)
		{
			PopUpBox popUp;

			popUp = new PopUpBox(true);
			popUp.Info = LanguageEngine.GetString("Are you sure you want to exit?");
			popUp.Button1 = LanguageEngine.GetString("Yes");
			popUp.Button2 = LanguageEngine.GetString("No");
			popUp.ShowDialog();

			if (popUp.popUpResult == PopUpBox.PopUpResult.Button1)
			{
				while (CurrentState != PlayerStateEnum.EmptyState)
				{
					PopLastState();
				}
				// Closing is queued so that it runs after this handler and the popup have
				// returned.
				BeginInvoke(new EventHandler(CloseAsync));
			}
		}

		private void CloseAsync(object sender, EventArgs args)
		{
			FullScreen = false;
			this.Close();
		}

		#region Descriptions

		public void ShowDescScreen(mediascapeDescInfoScreen descInfo)
		{
			_menuForm.ShowDescScreen( descInfo );
		}

		#endregion

		/// <summary>
		/// Runs on the PowerSuspend event. A GPS with a chosen port is reconnected; a failure is
		/// logged and shown to the user.
		/// </summary>
		private void recoverFromOff( object sender, EventArgs e )
		{
			try
			{
				// The port is -1 after going on without GPS and not yet chosen on first run, so
				// neither case reconnects.
				if (_GPS.Port > 0)
				{
					_GPS.Reconnect();
				}
			}
			catch (Exception err)
			{
				Tracer.Error("Could not reconnect to GPS: " + err);
				PopUpBox popUp;
				popUp = new PopUpBox(false);
				popUp.Info = LanguageEngine.GetString("Unable to reconnect to GPS");
				popUp.ShowDialog();
			}
		}

		#region Keep Alive
		/// <summary>
		/// The getter reads the settings; the setter starts or stops the keep-alive and then stores
		/// the value.
		/// </summary>
		public bool PreventSuspend
		{
			get { return _settingsAndConf.PreventSuspend; }
			set
			{
				if (value)
				{
					_keepAlive.Start();
				}
				else
				{
					_keepAlive.Stop();
				}
				_settingsAndConf.PreventSuspend = value;
			}
		}
		#endregion

        #region Soft Button 1 and 2 Events
        /// <summary>
        /// Raised from mScapePlayer_Key for F1; F2 raises SoftTwoPressed.
        /// </summary>
        public event KeyEventHandler SoftOnePressed;

        public event KeyEventHandler SoftTwoPressed;
        #endregion

		/// <summary>
		/// The device hands the arrows and Back (Escape) to the form's KeyDown (this form's handler
		/// and the key locker's) as key presses; the desktop takes them as dialog keys first. An
		/// open menu takes them before.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			if (base.ProcessCmdKey(ref msg, keyData))
				return true;
			KeyEventArgs e = new KeyEventArgs(keyData);
			if (keyData == Keys.Escape || (keyData >= Keys.Left && keyData <= Keys.Down))
				OnKeyDown(e);
			// Escape is consumed because mScapePlayer_Key marks it handled. Arrows pass on unless
			// some KeyDown handler sets Handled.
			return e.Handled;
		}

        /// <summary>
        /// Back pops one state, but never below Running, because at least three entries must be on
        /// the stack. It is ignored while the GPS chooser is visible.
        /// </summary>
        private void mScapePlayer_Key(object sender, KeyEventArgs ke)
		{
			bool dropKey = false;
			// During discovery with the chooser showing, Back is swallowed and leaves the state
			// unchanged.
			if (CurrentState == PlayerStateEnum.FindingGPS &&
				_chooseGPSPort != null && _chooseGPSPort.Visible)
			{
				dropKey = true;
			}

			switch (ke.KeyCode)
			{
				case Keys.Escape:
					Tracer.Information("Back button pressed");
					ke.Handled = true;
					if (!dropKey)
					{
						if (_stateStack.Count > 2)
						{
							PopLastState();
						}
					}
					break;

				case Keys.F1:
					Tracer.Information("Soft 1 pressed");
					ke.Handled = true;
                    if (SoftOnePressed != null)
					    SoftOnePressed(this, ke);
					break;
				case Keys.F2:
					Tracer.Information("Soft 2 pressed");
					ke.Handled = true;
					if (SoftTwoPressed != null)
						SoftTwoPressed(this, ke);
					break;
			}
		}

		#region MediaButtons

		/// <summary>
		/// Releases the keys registered by PlayerObjectAccess_RegisterCursorButtons for the same
		/// device type and detaches the press handler.
		/// </summary>
		private void PlayerObjectAccess_UnregisterCursorButtons(object sender, EventArgs e)
		{
			if (IsTouchScreen)
			{
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.Up);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.Down);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.Left);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.Right);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.Enter);
			}
			else
			{
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.D2);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.D8);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.D4);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.D6);
				HardwareButtons.Capture.UnregisterHardwareButton((int)Keys.D5);
			}
			HardwareButtons.Capture.RegisteredButtonPressed -=
				new CaptureHButtons.CapturedButtonEventHandler(
					this.Capture_RegisteredButtonPressed);
		}

		/// <summary>
		/// Stores the button descriptions and captures five hardware keys. Touch devices capture
		/// the arrows and Enter; other devices capture number keys 2, 8, 4, 6 and 5 with Modkeyup.
		/// </summary>
		private void PlayerObjectAccess_RegisterCursorButtons(PlayerObjectAccess.ButtonDescription[] buttons)
		{
			_buttonDescriptions = buttons;

			if (IsTouchScreen)
			{
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.Up,
					KeyModifiers.None);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.Down,
					KeyModifiers.None);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.Left,
					KeyModifiers.None);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.Right,
					KeyModifiers.None);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.Enter,
					KeyModifiers.None);
			}
			else
			{
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.D2,
					KeyModifiers.Modkeyup);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.D8,
					KeyModifiers.Modkeyup);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.D4,
					KeyModifiers.Modkeyup);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.D6,
					KeyModifiers.Modkeyup);
				HardwareButtons.Capture.RegisterHardwareButton((int)Keys.D5,
					KeyModifiers.Modkeyup);
			}
			// We want to deal with the buttons being pressed
			HardwareButtons.Capture.RegisteredButtonPressed +=
				new CaptureHButtons.CapturedButtonEventHandler(	Capture_RegisteredButtonPressed);
		}

		/// <summary>
		/// Maps a captured key to a button position and passes it on. A key that matches no case is
		/// passed as Ignore.
		/// </summary>
		private void Capture_RegisteredButtonPressed(int KeyCode)
		{
			PlayerObjectAccess.ButtonPosition pos = PlayerObjectAccess.ButtonPosition.Ignore;
			if (IsTouchScreen)
			{
				switch ((Keys)KeyCode)
				{
					case Keys.Up:
						pos = PlayerObjectAccess.ButtonPosition.Up;
						break;
					case Keys.Down:
						pos = PlayerObjectAccess.ButtonPosition.Down;
						break;
					case Keys.Left:
						pos = PlayerObjectAccess.ButtonPosition.Left;
						break;
					case Keys.Right:
						pos = PlayerObjectAccess.ButtonPosition.Right;
						break;
					case Keys.Enter:
						pos = PlayerObjectAccess.ButtonPosition.Centre;
						break;
				}
			}
			else
			{
				//Capture_KeyHook_KeyDown is wired in so inverse located.
				// D8 and D2 is inverted
				switch ((Keys)KeyCode)
				{
					case Keys.NumPad2:
					case Keys.D2:
						pos = PlayerObjectAccess.ButtonPosition.Up;
						break;
					case Keys.NumPad8:
					case Keys.D8:
						pos = PlayerObjectAccess.ButtonPosition.Down;
						break;
					case Keys.NumPad4:
					case Keys.D4:
						pos = PlayerObjectAccess.ButtonPosition.Left;
						break;
					case Keys.NumPad6:
					case Keys.D6:
						pos = PlayerObjectAccess.ButtonPosition.Right;
						break;
					case Keys.D5:
					case Keys.NumPad5:
						pos = PlayerObjectAccess.ButtonPosition.Centre;
						break;
				}
			}
			// Called for every captured key, including those mapped to Ignore.
			PlayerObjectAccess.ProcessKey(this, pos);
		}
		#endregion
		#region KeyRemap
		/// <summary>
		/// Stores the setting and applies it to the key locker, so _locker must already exist.
		/// </summary>
		public bool LockAllButtons
		{
			get	{ return _settingsAndConf.LockAllButtons; }
			set
			{
				_settingsAndConf.LockAllButtons = value;
				_locker.locked = value;
			}
		}
		#endregion


		/// <summary>
		/// Shows the fatal error's title and message in a popup; the player state is not changed.
		/// </summary>
		private void EaselEvents_FatalError( string title, string message )
		{
			PopUpBox popUp;
			popUp = new PopUpBox( false );
			popUp.Info = title + "\r\n" + string.Format(
				LanguageEngine.GetString("Fatal error"), message);
			popUp.ShowDialog();
		}

		/// <summary>
		/// Static handler for PlayerObjectAccess.DontShowTaskBarEvent.
		/// </summary>
		private static void player_DontHideTaskBarEvent( object sender, EventArgs e )
		{
			DontHideTaskBar();
		}

		/// <summary>
		/// EmptyState is the bottom sentinel of the state stack. ChoosingASensorPort has no entry
		/// or exit step in ChangePlayerState.
		/// </summary>
		public enum PlayerStateEnum
		{
			LoadingMenu,
			Running,
			SettingsMenu,
			FindingGPS,
			InInfoScreen,
			InDebugScreen,
			InDescScreen,
			InSensorSetupMenu,
			ChoosingASensorPort,
			EmptyState
		};
	}
}
