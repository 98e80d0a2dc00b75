/*
 * Runs a step-by-step form that has the user pick a map image, choose settings, open a GPS port,
 * and then record alignment points by marking a spot on the map and averaging the GPS fixes taken
 * there. StateMachine, driven by _currentState, runs the blocking dialogs of the first three steps
 * in a loop and stops once it reaches point placing (Screen4) or fix collection (Screen5). After
 * that, the button handlers set the state and call StateMachine again. Finished points build up in
 * the shared coordtransform, and Save & Exit writes them, with the image's corner coordinates, to
 * a .MAD XML file beside the image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using System.IO;

using System.Runtime.InteropServices;
using GpsToolsNET;
using GartaFen.Core;

namespace MapAligner
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class MapAligner : System.Windows.Forms.Form
	{
		/// <summary>
		/// The filter offers images or .MAD data files, and LoadNewMap branches on which of the two
		/// extensions was picked.
		/// </summary>
		private System.Windows.Forms.OpenFileDialog _openFileDialog;

		/// <summary>
		/// Null until LoadMapImage succeeds; it is handed to MapControl, and its Width and Height
		/// fix the corners converted when saving.
		/// </summary>
		private System.Drawing.Bitmap _mainMap;
		/// <summary>
		/// Set either from the chosen image or from the MapFileName stored in a .MAD file; the save
		/// target is this path with its extension changed to .MAD.
		/// </summary>
		private string _mapFileName = "";
		/// <summary>
		/// Holds the port, country and grid; ShowSettings replaces it with the object read back
		/// from SettingsForm.
		/// </summary>
		private Settings _settings = new Settings();
		/// <summary>
		/// True only after a save the user confirms with OK; while it is false, OnClosing asks
		/// before exiting, and adding or deleting a point sets it back to false.
		/// </summary>
		private bool _saved = false;

		private MapControl _zoomedMap;
		/// <summary>
		/// One parser for the whole form: OnComStatus is handled for the form's lifetime, OnGpsFix
		/// by this form only while in Screen5.
		/// </summary>
		private NmeaParser _GpsParser;
		private System.Windows.Forms.Button _UIBack;
		private System.Windows.Forms.Button _UIAddPoint;
		private System.Windows.Forms.Button _UISaveAndExit;

		/// <summary>
		/// Accumulates the accepted points; DataPoints.Count + 1 is the number of the next point
		/// shown to the user, and enoughPoints gates Save &amp; Exit.
		/// </summary>
		private coordtransform _coordTran = new coordtransform();

		/// <summary>
		/// The point being placed and then measured; while it is null, Add Point is kept disabled.
		/// </summary>
		private AlignPoint _currentPoint = null;
		/// <summary>
		/// Keep track of which form is being displayed through these 7 states.
		/// </summary>
		private enum States
		{
			Screen1,
			Screen2,
			Screen3,
			Screen4,
			Screen5,
			Screen6,
			Screen7
		};

		private States _currentState = States.Screen1;

		private System.Windows.Forms.Panel _uiMapPanel;
		private System.Windows.Forms.TextBox _UIInfo;

		/// <summary>
		/// Both the northing and easting standard deviations must be strictly below this before a
		/// point can be accepted; the messages label the values as metres.
		/// </summary>
		private int _possibleSDev = 10;
		/// <summary>
		/// Readings needed before the spread check is applied at all.
		/// </summary>
		private int _minNumberOfPoints = 60;
		/// <summary>
		/// The next point number is appended, so with 2 points stored the prompt ends "point number
		/// 3".
		/// </summary>
		private string _addPointsMessage = "Scroll the map to your location and then click and drag to set the exact location of point number ";

		public coordtransform CoordTran
		{
			get
			{
				return _coordTran;
			}
		}

		/// <summary>
		/// Reads and writes straight through to _settings, so a new grid is used for later fixes in
		/// _theGPS_OnGpsFix and in the saved file.
		/// </summary>
		public Grid MapGrid
		{
			get
			{
				return _settings.MapGrid;
			}
			set
			{
				_settings.MapGrid = value;
			}
		}

		public AlignPoint CurrentPoint
		{
			get
			{
				return _currentPoint;
			}
			set
			{

				// Add Point is only enabled here while placing a point; setting null does not
				// disable it, which the other handlers do themselves.
				if(_currentState == States.Screen4 && value != null)
					_UIAddPoint.Enabled = true;
				_currentPoint = value;
			}
		}


		protected override void  OnLoad(EventArgs e)
		{
			// base.OnLoad raises the Load event first, so MapAligner_Load has run before the first
			// dialog of the state machine appears.
			base.OnLoad(e);
			this.StateMachine();
		}


		public MapAligner()
		{
			// Licence registration runs before the NMEA parser is constructed below.
			GartaFen.Core.GpsToolsLicence.LicenceSoftware();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_GpsParser = new NmeaParser();
			_GpsParser.Parent = this;
			// Attached once here and detached in Dispose.
			_GpsParser.OnComStatus += new GpsToolsNET.OnComStatus(this._theGPS_OnComStatus);

			// Registers this assembly's types with the XmlSerializer used below for Settings and
			// MapAlignmentDataFile.
			XmlSerializer.AddAssemblyTypes(Assembly.GetExecutingAssembly());
			
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._UIBack = new System.Windows.Forms.Button();
			this._UIAddPoint = new System.Windows.Forms.Button();
			this._UISaveAndExit = new System.Windows.Forms.Button();
			this._uiMapPanel = new System.Windows.Forms.Panel();
			this._UIInfo = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// _openFileDialog
			// 
			this._openFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|MapAlign Data(*.MAD)|*.MAD|All files (*.*)|*.*";
			// 
			// _UIBack
			// 
			this._UIBack.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._UIBack.Location = new System.Drawing.Point(1, 269);
			this._UIBack.Name = "_UIBack";
			this._UIBack.Size = new System.Drawing.Size(80, 24);
			this._UIBack.TabIndex = 3;
			this._UIBack.Text = "Back";
			this._UIBack.Visible = false;
			this._UIBack.Click += new System.EventHandler(this._UIBack_Click);
			// 
			// _UIAddPoint
			// 
			this._UIAddPoint.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._UIAddPoint.Location = new System.Drawing.Point(161, 269);
			this._UIAddPoint.Name = "_UIAddPoint";
			this._UIAddPoint.Size = new System.Drawing.Size(79, 24);
			this._UIAddPoint.TabIndex = 2;
			this._UIAddPoint.Text = "Add Point";
			this._UIAddPoint.Visible = false;
			this._UIAddPoint.Click += new System.EventHandler(this._UIAddPoint_Click);
			// 
			// _UISaveAndExit
			// 
			this._UISaveAndExit.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._UISaveAndExit.Location = new System.Drawing.Point(81, 269);
			this._UISaveAndExit.Name = "_UISaveAndExit";
			this._UISaveAndExit.Size = new System.Drawing.Size(80, 24);
			this._UISaveAndExit.TabIndex = 1;
			this._UISaveAndExit.Text = "Save && Exit";
			this._UISaveAndExit.Visible = false;
			this._UISaveAndExit.Click += new System.EventHandler(this._UISaveAndExit_Click);
			// 
			// _uiMapPanel
			// 
			this._uiMapPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._uiMapPanel.Location = new System.Drawing.Point(0, 0);
			this._uiMapPanel.Name = "_uiMapPanel";
			this._uiMapPanel.Size = new System.Drawing.Size(240, 215);
			// 
			// _UIInfo
			// 
			this._UIInfo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._UIInfo.Location = new System.Drawing.Point(1, 217);
			this._UIInfo.Multiline = true;
			this._UIInfo.Name = "_UIInfo";
			this._UIInfo.ReadOnly = true;
			this._UIInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._UIInfo.Size = new System.Drawing.Size(239, 50);
			this._UIInfo.TabIndex = 4;
			// 
			// MapAligner
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this._UIInfo);
			this.Controls.Add(this._uiMapPanel);
			this.Controls.Add(this._UISaveAndExit);
			this.Controls.Add(this._UIAddPoint);
			this.Controls.Add(this._UIBack);
			this.Font = new System.Drawing.Font("Tahoma", 5F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MapAligner";
			this.Text = "mscape Map Aligner";
			this.Activated += new System.EventHandler(this.MapAligner_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MapAligner_Closing);
			this.Load += new System.EventHandler(this.MapAligner_Load);
			this.ResumeLayout(false);

		}
		#endregion

		[STAThread]
		static void Main() 
		{
			Application.Run(new MapAligner());
		}

		private void MapAligner_Load(object sender, System.EventArgs e)
		{
			// Hidden on load and again on every activation, for example when the form regains
			// focus after one of the modal dialogs closes.
			GartaFen.Player.FullScreenHelper.ShowSIPButton(this, false);
		}

		private void MapAligner_Activated(object sender, System.EventArgs e)
		{
			GartaFen.Player.FullScreenHelper.ShowSIPButton(this, false);
		}

		private void MapAligner_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
	
			// Dispose is also called from StateMachine and the save handler; the _disposed flag
			// keeps the cleanup from running twice.
			Dispose(true);
		}

		/// <summary>
		/// base.OnClosing raises the Closing event, so when the user cancels, MapAligner_Closing
		/// and its Dispose call are skipped and the form stays usable.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if(_saved)
			{
				base.OnClosing(e);
			}
			else
			{

				string message = string.Format("Are you sure you want to exit the application before you have saved your data? Press \"OK\" to exit without saving or \"Cancel\" to return to the application.");
				// Create caption for messagebox  
				String caption = "Exit application?";
				// Create buttons for messagebox  
				MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

				if(MessageBox.Show(message, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
				{
					base.OnClosing(e);
				}
				else
				{
					e.Cancel = true;
				}
			}
		}

		private bool _disposed = false;
		/// <summary>
		/// Cleanup runs once, guarded by _disposed; the new delegates passed to -= match the
		/// attached ones because delegate equality compares target and method.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(!_disposed)
				{
					_disposed = true;
					if(_GpsParser != null) //make sure our objects are cleaned up. They need to be for the CF.
					{
						// Without the toolkit's licence the parser refuses this too.
						try { _GpsParser.PortEnabled = false; } catch(Exception) { }
						_GpsParser.OnComStatus -= new GpsToolsNET.OnComStatus(this._theGPS_OnComStatus);
						_GpsParser.OnGpsFix -= new OnGpsFix(this._theGPS_OnGpsFix);
						_GpsParser.Dispose();
						_GpsParser = null;
					}

					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					System.Threading.Thread.Sleep(1000);
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Screens 1 to 3 move from one to another inside the loop; Screen4 and Screen5 only set up
		/// the UI and end the loop, returning control to the message loop until a button click
		/// changes _currentState and calls back in. Example: Retry in ConnectGps goes to Screen2,
		/// shows settings again, then returns to Screen3.
		/// </summary>
		private void StateMachine()
		{
			System.Windows.Forms.DialogResult temp;
			bool exitFlag = false;

			while(!exitFlag)
			{
				switch(_currentState)
				{
					// Find and load the image
					case States.Screen1:
                        temp = LoadNewMap();
						// Retry comes from the user's own Retry answer or from Cancel on the
						// existing-data prompt, and shows the open dialog again.
						if(temp == DialogResult.Retry)
						{
							_currentState = States.Screen1;
						}
						else
						{
							// Any result other than OK or Retry disposes and closes the form, and
							// exitFlag ends the loop.
							if(temp != DialogResult.OK)
							{
								this.Dispose(true);
								this.Close();
								exitFlag = true;
							}
   							_currentState = States.Screen2;
						}

						break;

					// Show the settings forms
					case States.Screen2:
						this.ShowSettings();
						// Moves on to the GPS check whatever way the settings dialog was closed.
						_currentState = States.Screen3;

						break;

					// Check for good gps comms
					case States.Screen3:
                        temp = this.ConnectGps();

						// OK goes to point placing, Abort or Cancel shuts down, Retry returns to
						// settings to pick another port, and any other result also goes to point
						// placing.
						switch(temp)
						{
							case DialogResult.OK:
								_currentState = States.Screen4;
								break;

							case DialogResult.Abort:
							case DialogResult.Cancel:
								exitFlag = true;
								this.Dispose(true);
								this.Close();
								exitFlag = true;

								break;

							case DialogResult.Retry:
								_currentState = States.Screen2;
								break;

							default:
								_currentState = States.Screen4;
								break;
						}


						
						break;

					//Allow the user to select points
					case States.Screen4:
						this.showScreen4();
						exitFlag = true;
						break;

					// Calculate the point
					case States.Screen5:
						this.ShowScreen5();
						exitFlag = true;
						break;

					default:

						break;

				}
			}
			
		}


		//handle the load button

		/// <summary>
		/// Load the new map
		/// </summary>
		private System.Windows.Forms.DialogResult LoadNewMap()
		{
			// Returns OK when an image was loaded, Retry to show the open dialog again, and Cancel
			// or another answer to quit. A chosen .MAD file supplies the image path; a chosen
			// image with a .MAD beside it asks whether to load those points too.
			System.Windows.Forms.DialogResult d = System.Windows.Forms.DialogResult.Cancel;
			if(_openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// ToUpper makes the check ignore case, so "town.mad" also matches.
				if(Path.GetExtension(_openFileDialog.FileName).ToUpper() == ".MAD")
				{
					LoadDataFromMADFile(_openFileDialog.FileName);
				}
				else
				{
					_mapFileName = _openFileDialog.FileName;

					// Looks for the image's sibling data file, for example town.jpg becomes
					// town.MAD.
					if(File.Exists(Path.ChangeExtension(_openFileDialog.FileName, ".MAD")))
					{

						string uiText = "There already is a data file for this image. Do you want to load the data file and add more points to it?\r\n- \"Yes\" will load the image and the points from the file.\r\n- \"No\" will load only the image and any subsequent save will overwrite the old data file.\r\n- \"Cancel\" will allow you to choose a different image.";
						string caption = "Data file already exists.";
						MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;

						d = MessageBox.Show(uiText, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);

						switch(d)
						{
							case System.Windows.Forms.DialogResult.Yes:
								// After Yes, _mapFileName is whatever image name the data file
								// stored.
								LoadDataFromMADFile(Path.ChangeExtension(_openFileDialog.FileName, ".MAD"));
								break;
							case System.Windows.Forms.DialogResult.No:
								_mapFileName = _openFileDialog.FileName;
								break;
							case System.Windows.Forms.DialogResult.Cancel:
								return System.Windows.Forms.DialogResult.Retry;
						}
					}

				}
				// The Yes or No answer kept in d is replaced by the image load result, so only
				// that result decides the next state.
				d = LoadMapImage(_mapFileName);

			}
			else
			{
				// Create message string  
				string message = "Do you want to retry loading an image? Cancel will quit this application.";
				
				// Create caption for messagebox  
				String caption = "You did not load an image";
				
				// Create buttons for messagebox  
				MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
				
				// Show messagebox  
				d = MessageBox.Show(message, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			}

			return d;
		}


		/// <summary>
		/// Load the settings from the MAD file.
		/// </summary>
		/// <param name="filename"></param>
		private void LoadDataFromMADFile(string filename)
		{
			// Copies the image name, grid, country and points out of the file and sets fromMad so
			// ShowSettings won't overwrite country and grid from Settings.xml. Any exception is
			// swallowed, leaving whatever had been set before it; if the file can't be read,
			// _mapFileName is unchanged.
			XmlSerializer ser = new XmlSerializer(typeof(MapAlignmentDataFile));
			
			try
			{
				XmlTextReader  reader = new XmlTextReader(filename);
				// Keeps the reader from fetching external resources the document refers to.
				reader.XmlResolver = null;
				MapAlignmentDataFile loadedSettings = (MapAlignmentDataFile)ser.Deserialize(reader, typeof(MapAlignmentDataFile));
				// Each serializer error gets its own message box, and loading carries on
				// afterwards.
				foreach (XmlSerializer.XmlError e in ser.Errors)
				{
					MessageBox.Show(e.Message);
				}
				
				reader.Close();
				_mapFileName = loadedSettings.MapFileName;
				_settings.MapGrid = loadedSettings.MapGrid;
				_settings.Country = loadedSettings.Country;
				_settings.fromMad = true;
				foreach(AlignPoint a in loadedSettings.DataPoints)
				{
					_coordTran.addAlignPoint(a);
				}
				// Called once after all loaded points are in, as _UIAddPoint_Click does after each
				// new point.
				_coordTran.RemoveWorstPoint();
			}

			catch(Exception e)
			{

			}
		}


		/// <summary>
		/// Load the image into bitmap
		/// </summary>
		private DialogResult LoadMapImage(string mapFileName)
		{
			// Returns OK on success; otherwise it returns the user's Retry or Cancel answer from a
			// message chosen by exception type: out of memory, file not found, or anything else.
			DialogResult d = DialogResult.Cancel;
			// OK to load
			try
			{   
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				_mainMap = new Bitmap(mapFileName);

				d = DialogResult.OK;
			}
			catch(System.OutOfMemoryException ex)
			{
				// Create message string  
				string message = "There was not enough memory to load this image.\r\nPress retry to choose a smaller image or quit and free some memory before trying again. Do you want to try loading a new (smaller) image? Cancel will quit this application.";
				
				// Create caption for messagebox  
				String caption = "Not enough memory.";
				
				// Create buttons for messagebox  
				MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
				
				// Show messagebox  
				d =  MessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

			}
			catch(System.IO.FileNotFoundException ex)
			{
				// Create message string  
				string message = "The file you selected could not be found. Do you want to try loading a new image? Cancel will quit this application.";
				
				// Create caption for messagebox  
				String caption = "File not found.";
				
				// Create buttons for messagebox  
				MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
				
				// Show messagebox  
				d =  MessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

			}
			catch(Exception ex)
			{
				// Create message string  
				string message = "The file you selected could not be loaded. I'm not sure why. Do you want to try loading a new image? Cancel will quit this application.";
				
				// Create caption for messagebox  
				String caption = "Unable to load image.";
				
				// Create buttons for messagebox  
				MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
				
				// Show messagebox  
				d =  MessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

			}

			finally
			{
				// Restores the cursor on every path, including the failing ones.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}

			return d;
		}


		/// <summary>
		/// Reads Settings.xml from the program directory: the port is always taken, while country
		/// and grid are taken only when they did not come from a .MAD file. A missing or unreadable
		/// file is ignored, keeping the current values. The edited settings are then written back,
		/// and save errors are ignored too.
		/// </summary>
		private void ShowSettings()
		{
			// Set the path for the settings file.
			string path = Path.Combine(GartaFen.Core.Utils.FileUtils.ProgramDirectory, "Settings.xml");
			//Create the serializer.
			XmlSerializer ser = new XmlSerializer(typeof(Settings));

			XmlTextReader reader;
			try
			{
				// Set up the reader and get the file.
				reader = new XmlTextReader(path);
				reader.XmlResolver = null;
				Settings loadedSettings = (Settings)ser.Deserialize(reader, typeof(Settings));

				// Get the relevant settings.
				_settings.PortNumber = loadedSettings.PortNumber;
				if(!_settings.fromMad)
				{
					_settings.Country = loadedSettings.Country;
					_settings.MapGrid = loadedSettings.MapGrid;
				}
				reader.Close();

			}
			catch(Exception e)
			{
			}

			// Show the form and get the user input.
			SettingsForm setFormPopup = new SettingsForm();
			// The dialog's settings property is read back after it closes, whatever button closed
			// it.
			setFormPopup.settings = _settings;
			setFormPopup.ShowDialog();
			
			// Copy the settings back to our internal settings object.
			_settings = setFormPopup.settings;

			// Try to save the file.
			try
			{
				ser.Serialize(path, _settings);
			}
			catch(Exception e)
			{
			}

		}



		/// <summary>
		/// Connect to the GPS port and make sure we have comms.
		/// </summary>
		private DialogResult ConnectGps()
		{
			// We want to keep retrying if things are going badly, and quit if the user hits escape.
			DialogResult retVal = DialogResult.Retry;
			
			WaitingForGps temp = new WaitingForGps();

			// Enable the port, and listen to the status. If the port doesn't open, ask the user if they want to retry.
			// We can't bind the listner straight away here because if we did, we'd have to catch the errors to retry, 
			// and then the binding from the set would be activated again.
			try
			{
				// Make sure the port is de-activated before we go and change the port number.
				_GpsParser.PortEnabled = false;

				// Set the new port, and get the new status messages.
				_GpsParser.ComPort = (short)_settings.PortNumber;

				_GpsParser.PortEnabled = true;
			}
			catch(Exception e)
			{
				// Create message string (the toolkit's reason first)
				string message = e.Message + "\r\nThe port you specified in settings could not be opened. Press \"Retry\" to set a new port or \"Cancel\" to quit the application completely.";
				
				// Create caption for messagebox  
				String caption = "Could not open COM port.";
				
				// Create buttons for messagebox  
				MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
				
				// Show messagebox  
				retVal =  MessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

				return retVal;
				
			}
			_GpsParser.OnComStatus += new GpsToolsNET.OnComStatus(temp._theGPS_OnComStatus);
			retVal = temp.ShowDialog();
			// Detached straight after the dialog closes, so later status events go only to this
			// form's handler.
			_GpsParser.OnComStatus -= new GpsToolsNET.OnComStatus(temp._theGPS_OnComStatus);

			return retVal;
		}

		/// <summary>
		/// The NMEA check and the fix check run one after the other, and the second one's message
		/// wins. Example: valid NMEA but no fix first writes the prompt, then replaces it with the
		/// lost-fix text and disables Add Point. Add Point is re-enabled only in Screen4 with both
		/// checks passing and a point chosen, while a failure of either check disables it in any
		/// state, Screen5 included.
		/// </summary>
		private void _theGPS_OnComStatus(ComStatus objComStatus)
		{
			if(objComStatus.ValidNmea)
			{
				if(_UIInfo.Visible && _currentState == States.Screen4)
				{
					_UIInfo.Text = _addPointsMessage + (_coordTran.DataPoints.Count + 1).ToString();
					if(this._currentPoint != null)
					{
						_UIAddPoint.Enabled = true;
					}
				}
			} // comport fail
			else
			{
				if(_UIInfo.Visible)
				{
					_UIInfo.Text = "You have lost your GPS connection. Please make re-establish your connection.";
				}
				_UIAddPoint.Enabled = false;
			}
			
			if(objComStatus.ValidFix)
			{
				if(_UIInfo.Visible && _currentState == States.Screen4)
				{
					_UIInfo.Text = _addPointsMessage + (_coordTran.DataPoints.Count + 1).ToString();
					if(this._currentPoint != null)
					{
					_UIAddPoint.Enabled = true;
					}
				}
			}
			else // unvalid fix
			{
				if(_UIInfo.Visible)
				{
					_UIInfo.Text = "You have lost your GPS fix. Please make sure the GPS has a clear view of the sky.";
				}
				_UIAddPoint.Enabled = false;

			}

		}


		// mapFormHandler
		private void showScreen4()
		{
			// The map control is built and subscribed to fixes only on the first visit; later
			// visits reuse it.
			if(_zoomedMap == null)
			{
				_zoomedMap = new MapControl(_mainMap, this);
				_zoomedMap.Dock = DockStyle.Fill;
				_GpsParser.OnGpsFix += new OnGpsFix(_zoomedMap.OnGpsFix);
				this._uiMapPanel.Controls.Add(_zoomedMap);
			}

			// Editing is turned on here and turned off again in ShowScreen5 while fixes are
			// collected.
			_zoomedMap.Editable = true;
			this._UISaveAndExit.Enabled = false;
			// Starts disabled; the CurrentPoint setter or the status handler turns it on once a
			// location is marked and the GPS is good.
			this._UIAddPoint.Enabled = false;
			this._UIAddPoint.Text = "Add point";
			this._UIAddPoint.Visible = true;
			this._UIBack.Visible = true;
			this._UISaveAndExit.Visible = true;
			this._UIInfo.Visible = true;
			this._UIInfo.Text = this._addPointsMessage + (_coordTran.DataPoints.Count + 1).ToString();
			// Save & Exit stays disabled until coordtransform reports enough points.
			this._UISaveAndExit.Enabled = _coordTran.enoughPoints;




		}

		public void ShowScreen5()
		{
			_UIInfo.Text = "Stand Still! Collecting data. No GPS fix: Please wait for the GPS to get a fix.";
			// Detached again by both the Screen5 branch of _UIAddPoint_Click and the Screen5
			// branch of _UIBack_Click.
			_GpsParser.OnGpsFix += new OnGpsFix(this._theGPS_OnGpsFix);
			_zoomedMap.Editable = false;

		}

		/// <summary>
		/// For each fix, the position is put into the map's grid and its northing and easting are
		/// appended, then the mean and standard deviation are recomputed over all readings. Below
		/// 60 readings only the running figures are shown; from 60 on, Add Point is enabled only if
		/// both deviations are under 10. Example: 60 readings with SDevY 4.2 and SDevX 12.5 gives
		/// the east-west message and disables the button.
		/// </summary>
		private void _theGPS_OnGpsFix(GpsFix objGpsFix)
		{
			// Sometimes the gps fix return events go off after we have fininshed collecting values. 
			// The best way to deal with this is just to ignore them
			if(_currentPoint == null || _currentState != States.Screen5)
			{
				return;
			}
			Position gps_point = objGpsFix.Position.Copy();
			gps_point.Grid = _settings.MapGrid;
			this._currentPoint.Northings.Add(gps_point.Northing);
			this._currentPoint.Eastings.Add(gps_point.Easting);
			// Kept equal to the number of readings appended so far.
			this._currentPoint.noOfReadings = this._currentPoint.Northings.Count;
			this._currentPoint.GridSpace_point.SDevY = MathsAndStats.GetStandardDeviation(_currentPoint.Northings);
			this._currentPoint.GridSpace_point.SDevX = MathsAndStats.GetStandardDeviation(_currentPoint.Eastings);
			this._currentPoint.GridSpace_point.Y = MathsAndStats.Average(_currentPoint.Northings);
			this._currentPoint.GridSpace_point.X = MathsAndStats.Average(_currentPoint.Eastings);

			// Before this count is reached the button is left as it was, which after the Screen4
			// click is disabled.
			if(this._currentPoint.noOfReadings >= _minNumberOfPoints)
			{
				if(this._currentPoint.GridSpace_point.SDevY < _possibleSDev && this._currentPoint.GridSpace_point.SDevX < _possibleSDev)
				{
					this._UIAddPoint.Enabled = true;
					this._UIInfo.Text = string.Format("Stand Still! Collected {0} readings so far.\r\nNorth:{1:.00} Movement:{2:.00}\r\nEast:{3:.00} Movement:{4:.00}\r\nClick \"Next Point\" to add another point.", _currentPoint.Eastings.Count, _currentPoint.GridSpace_point.Y, _currentPoint.GridSpace_point.SDevY, _currentPoint.GridSpace_point.X, _currentPoint.GridSpace_point.SDevX);
				}
				else
				{
					// Both axes failing gets a combined message; otherwise only the failing axis
					// is named.
					if(this._currentPoint.GridSpace_point.SDevY >= _possibleSDev && this._currentPoint.GridSpace_point.SDevX >= _possibleSDev)
					{
						this._UIInfo.Text = string.Format("Stand Still! Collected {0} readings so far.\r\nToo much movement in both directions:\r\nNorthing Movement:{1:0.00} M\r\nEasting Movement:{2:0.00} M", _currentPoint.Eastings.Count,  _currentPoint.GridSpace_point.SDevY, _currentPoint.GridSpace_point.SDevX);
					}
					else if(this._currentPoint.GridSpace_point.SDevX >= _possibleSDev)
					{
						this._UIInfo.Text = string.Format("Stand Still! Collected {0} readings so far.\r\nToo much movement in east-west direction:\r\nEasting Movement:{1:0.00} M", _currentPoint.Eastings.Count,   _currentPoint.GridSpace_point.SDevX);
					}
					else
					{
						this._UIInfo.Text = string.Format("Stand Still! Collected {0} readings so far.\r\nToo much movement in north-south direction:\r\nNorthing Movement:{1:0.00} M", _currentPoint.Eastings.Count,    _currentPoint.GridSpace_point.SDevY);
					}
					this._UIAddPoint.Enabled = false;


				}
			}
			else
			{
				this._UIInfo.Text = string.Format("Stand Still! Collected {0} readings so far.\r\nNorth:{1:.00} Movement:{2:0.00} M\r\nEast:{3:0.00} Movement:{4:0.00} M", _currentPoint.Eastings.Count, _currentPoint.GridSpace_point.Y,  _currentPoint.GridSpace_point.SDevY, _currentPoint.GridSpace_point.X,    _currentPoint.GridSpace_point.SDevX);
			}

		}

		// handles the addpoint click.
		private void _UIAddPoint_Click(object sender, System.EventArgs e)
		{
			// Screen4 starts collection: the state is set first because StateMachine reads it, and
			// the relabel after ShowScreen5 turns the button into the accept action. In Screen5,
			// only _theGPS_OnGpsFix can have enabled it, so accepting requires the readings to
			// have passed both checks.
			if(_currentState == States.Screen4)
			{
				_currentState = States.Screen5;
				StateMachine();
				this._UIAddPoint.Enabled = false;
				this._UIAddPoint.Text = "Next point";
			}
			else if(_currentState == States.Screen5) // i.e, we have come back from the screen where we collected coordinates for the bitmap
			{
				this._coordTran.addAlignPoint(_currentPoint);
				// The point is stored and the worst one is dropped before the next prompt is
				// numbered from DataPoints.Count.
				_coordTran.RemoveWorstPoint();
				_currentPoint = null;
				_currentState = States.Screen4;
				// Collection stops before Screen4 is rebuilt; the fix handler also ignores late
				// fixes because _currentPoint is now null.
				this._GpsParser.OnGpsFix -= new OnGpsFix(this._theGPS_OnGpsFix);
				_zoomedMap.Invalidate();
				// showScreen4 resets the label to "Add point" and re-evaluates Save & Exit.
				StateMachine();
				this._saved = false;
				
			}

		}

		// handles the Backbutton Click.
		private void _UIBack_Click(object sender, System.EventArgs e)
		{
			// In Screen4 with stored points, Back offers to delete the most recent one; with none
			// stored it goes back to settings, then the GPS check, then Screen4 again.
			if(_currentState == States.Screen4)
			{
				if(this._coordTran.DataPoints.Count > 0)
				{
					// With 3 stored points the prompt names point 3, the last one added.
					string message = string.Format("You are about to delete point number {0}. Are you sure?", this._coordTran.DataPoints.Count);
					// Create caption for messagebox  
					String caption = "Delete Point?";
					// Create buttons for messagebox  
					MessageBoxButtons buttons = MessageBoxButtons.YesNo;

					if(MessageBox.Show(message, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
					{
						this._coordTran.removeAlignPoint();
						this._saved = false;
						this._UISaveAndExit.Enabled = _coordTran.enoughPoints;
						_currentPoint = null;
					}
					_currentState = States.Screen4;
				}
				else
				{
					_currentPoint = null;
					_currentState = States.Screen2;
				}

				StateMachine();
			}
			if(_currentState == States.Screen5)
			{
				// Discarding clears the point and all its readings, stops fix collection and
				// returns to placing.
				string message = string.Format("You are about to delete all your GPS records for this point. Are you sure?");
				// Create caption for messagebox  
				String caption = "Stop collecting data?";
				// Create buttons for messagebox  
				MessageBoxButtons buttons = MessageBoxButtons.YesNo;

				if(MessageBox.Show(message, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					_currentPoint = null;
					this._currentState = States.Screen4;

					this._zoomedMap.Invalidate();
					this._GpsParser.OnGpsFix -= new OnGpsFix(this._theGPS_OnGpsFix);
					StateMachine();
				}
			}
		}


		private void _UISaveAndExit_Click(object sender, System.EventArgs e)
		{
			// For example town.jpg gives town.MAD; after loading from a .MAD, this is the image
			// path stored in it, so the file is written beside that image.
			string saveFile = System.IO.Path.ChangeExtension(this._mapFileName, ".MAD");
			MapAlignmentDataFile _settingsToSave = new MapAlignmentDataFile();

			// Add the new information to the datafile - the location of the datapoints on the image
			// and the location of the top left & bottom right hand corners of the image.
			_settingsToSave.DataPoints = _coordTran.DataPoints;
			_settingsToSave.MapFileName = _mapFileName;
			_settingsToSave.MapGrid = _settings.MapGrid;
			_settingsToSave.Country = _settings.Country;
			// Pixel y grows downward, so the bottom corners use the image height and the top
			// corners use 0.
			_settingsToSave.BottomLeftOfImageInGridSpace = _coordTran.PixelsToGrid(new PointI(0, _mainMap.Height));
			_settingsToSave.BottomRightOfImageInGridSpace = _coordTran.PixelsToGrid(new PointI(_mainMap.Width, _mainMap.Height));
			_settingsToSave.TopLeftOfImageInGridSpace = _coordTran.PixelsToGrid(new PointI( 0, 0));
			_settingsToSave.TopRightOfImageInGridSpace = _coordTran.PixelsToGrid(new PointI( _mainMap.Width, 0));


			//save our settings out.
			XmlSerializer ser = new XmlSerializer(typeof(MapAlignmentDataFile));
			try
			{
				// A failure shows the reason and returns with _saved still false, so nothing is
				// lost and the user can try again.
				ser.Serialize(saveFile, _settingsToSave);
			}
			catch(Exception ex)
			{
				MessageBox.Show(string.Format("Your data could not be saved to \"{0}\".\r\n{1}", saveFile, ex.Message), "Unable to save data.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return;
			}
			foreach (XmlSerializer.XmlError err in ser.Errors)
			{
				MessageBox.Show(err.Message);
			}
			// Any serializer error also stops here, before the saved confirmation is shown.
			if (ser.Errors.Length > 0)
			{
				return;
			}

			// Ask the user if they have more points to add.
			// Create message string  
			string message = string.Format("Your data has been saved to \"{0}\". Press \"OK\" to exit this application or \"Cancel\" to add more points.", saveFile);
			
			// Create caption for messagebox  
			String caption = "Your data has been saved.";
			
			// Create buttons for messagebox  
			MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

			// OK marks the data as saved so OnClosing won't ask again, then closes; Cancel keeps
			// the form open for more points.
			if(MessageBox.Show(message, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
			{
				this._saved = true;
				this.Dispose();
				this.Close();
			}

		}

	}
}

