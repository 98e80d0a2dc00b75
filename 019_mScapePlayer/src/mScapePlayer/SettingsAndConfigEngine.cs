/*
 * Owns the player's Settings object. The constructor loads settings.xml, rebuilds the culture list
 * from subfolders of the program directory, and reads the GPS port from the registry, in that
 * order. The later steps overwrite what the file supplied: the registry port replaces any stored
 * GPS entry, and the file's culture list is discarded. Properties read and edit the loaded object,
 * and saveSettings writes it back to the same path. Ports live in StoredPorts under name keys,
 * with GpsPort using the GPS key.
 */
using System;
using System.Collections;
using System.IO;

using GartaFen.Core;
using Microsoft.Win32;
using GartaFen.Core.Utils;

namespace mScapePlayer
{
    public class SettingsAndConfigEngine
    {
        // Settings Configuration
        private Settings _settings = new Settings();
		/// <summary>
		/// Stays empty until LoadSettings sets it, even when the file is missing, so saveSettings
		/// targets that path from then on.
		/// </summary>
		private string _settingsFilename = "";
        private static readonly string _gpsPortSettingName = "GPS";

        public SettingsAndConfigEngine()
        {
            LoadSettings();
            LoadCulturesFromDir();
            ReadGPSPortFromReg();
        }

        #region Settings functionality
        private void LoadSettings()
        {
            // Settings:
			_settingsFilename = Path.Combine(FileUtils.ProgramDirectory, "settings.xml");
	        // A missing file silently keeps the default Settings; any load exception is logged and
	        // replaced by defaults, leaving the tracer settings untouched.
	        if (File.Exists(_settingsFilename))
	        {
		        try
	            {
		            // Load the configuration properties:
					this._settings = (Settings) Persistence.Load(_settingsFilename, typeof(Settings));
					// Tracer settings are applied only from a successfully loaded file.
					Tracer.Level = this._settings.TraceLevel;
					Tracer.LogToFile = this._settings.TraceToFile;
	            }
	            catch (Exception)
	            {
		            Tracer.Error("Could not load the settings data for the player: " + this._settingsFilename);
		            this._settings = new Settings();
	            }
	        }	
        }

        /// <summary>
        /// Reads the GPS Intermediate Driver keys under HKLM; a missing key or IsEnabled value
        /// returns early, and a zero IsEnabled only logs. Any exception, including a non-integer
        /// IsEnabled, is logged at verbose level and the key is closed.
        /// </summary>
        private void ReadGPSPortFromReg()
        {
            //---------------------------------------------------------------
            // GPS Intermediate Driver Reader from easel menu code snippet
                RegistryKey rKey = null;
                try
                {
                    rKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\GPS Intermediate Driver");
                    if (rKey == null)
                    {
                        Tracer.VerboseDebug("This device does not have the GPS intermediate driver.");
                        return;
                    }
                    object isEnabled = rKey.GetValue("IsEnabled");
                    if (isEnabled == null)
                    {
                        Tracer.VerboseDebug("GPS intermediate not setup or installed");
                        return;
                    }
                    if ((int)isEnabled != 0)
                    {
                        //Read GPS port from registry.
                        rKey = rKey.OpenSubKey("Multiplexer");
                        object driverInterface = rKey.GetValue("DriverInterface");
                        if (driverInterface != null)
                        {
                            string port = driverInterface.ToString();
                            // "COM5:" becomes "COM5"; Remove(0, 3) then drops the first three
                            // characters, giving 5. Text that Int32.Parse rejects ends in the
                            // catch block below.
                            port = port.Replace(":", ""); //remove ':' from the raw port string. ie. COM5:

                            if (port.IndexOf("COM") >= 0)
                            {
                                this.GpsPort = Int32.Parse(port.Remove(0, 3));
                                Tracer.VerboseDebug("Got a GPS port from the intermediate driver: " + this.GpsPort);
                            }

                        }
                        else
                        {
                            Tracer.VerboseDebug("No multiplex port.");
                        }
                    }
                    else
                    {
                        Tracer.VerboseDebug("GPS intermediate not enabled.");
                    }
                    rKey.Close();
                }
                catch (Exception ex)
                {
                    Tracer.VerboseDebug(ex.Message);
                    if (rKey != null) rKey.Close();
                }
                //---------------------------------------------------------------
        }
        
        /// <summary>
        /// Each program subfolder holding at least one *.resources.dll counts as a culture named
        /// after the folder, added once per matching file. The lowercase Contains check then
        /// collapses repeats, so "EN" and "en" give one "en" entry. The list is cleared first, so
        /// values loaded from the file are replaced.
        /// </summary>
        private  void LoadCulturesFromDir()
        {

            ArrayList al = new ArrayList();

            // Get all the culture directories
            string cultureDir = FileUtils.ProgramDirectory;
            DirectoryInfo di = new DirectoryInfo(cultureDir);
            this._settings.SupportedCultures.Clear();
            foreach (DirectoryInfo directory in di.GetDirectories())
            {
                foreach (FileInfo file in directory.GetFiles("*.resources.dll"))
                {
                    // adding the folder name (culture)
                    al.Add(directory.Name);
                }
            }

            // if no culture is defined, we'll set a default one so we can move forward
            if (this._settings.DefaultCulture == "" || this._settings.DefaultCulture == null)
            {
                // Falls back to "en" whenever no default culture is set, whether or not an "en"
                // folder was found.
                this._settings.DefaultCulture = "en";                
            }

            foreach (string pack in al)
            {
                if(!this._settings.SupportedCultures.Contains(pack.ToString().ToLower()))
                {
                    this._settings.SupportedCultures.Add(pack.ToString().ToLower());
                }
                
            }
        }
        public void saveSettings()
        {
			Persistence.Save(_settingsFilename, _settings);
		}
		#endregion
        
        /// <summary>
        /// An unknown name is registered with port 0 and returns 0, so the next saveSettings
        /// persists that entry.
        /// </summary>
        public int  getStoredPort(string name)
        {
            if (this._settings.StoredPorts.ContainsKey(name))
            {
                return (int)(this._settings.StoredPorts[name]);
            }
            else
            {
                this.addStoredPort(name, 0);
                return 0;
            }
        }

        /// <summary>
        /// Overwrites an existing entry instead of letting Hashtable.Add throw on a duplicate key.
        /// </summary>
        public void addStoredPort(string name, int port)
        {
            if (this._settings.StoredPorts.ContainsKey(name))
            {
                this._settings.StoredPorts[name] = port;
             return;
            }
            this._settings.StoredPorts.Add(name, port);            
        }

        /// <summary>
        /// The port that the configured GPS is using.  -1 if none are configured.
        /// </summary>
        public int GpsPort
        {
            // Unlike getStoredPort, a missing entry returns -1 and nothing is added.
            get
            {                
                if (this._settings.StoredPorts.Contains(_gpsPortSettingName))
                {
                    return (int)(this._settings.StoredPorts[_gpsPortSettingName]);

                }
                else return -1;
            }
            // Adds the entry or overwrites it, as addStoredPort does.
            set
            {             
                if (!this._settings.StoredPorts.ContainsKey(_gpsPortSettingName))
                    this._settings.StoredPorts.Add(_gpsPortSettingName, value);
                else
                    this._settings.StoredPorts[_gpsPortSettingName] = value;

            }
        }

        public bool PreventSuspend
        {
            get { return this._settings.PreventSuspend; }
            set { this._settings.PreventSuspend = value; }
        }

        public bool DesignerTools
        {
            get { return this._settings.DesignerTools; }
            set { this._settings.DesignerTools = value; }
        }

        public ArrayList SupportedCultures
        {
            get { return this._settings.SupportedCultures; }
            set { this._settings.SupportedCultures = value; }
        }

        public string DefaultCulture
        {
            get { return this._settings.DefaultCulture; }
            set { this._settings.DefaultCulture = value; }
        }

        public KioskSettings SavedKioskSettings
        {
            get 
            { 
                // Created on first read and stored in the settings, so callers never get null and
                // their edits are saved.
                if (this._settings.kioskSettings == null)
                {
                    this._settings.kioskSettings = new KioskSettings();
                }
                return this._settings.kioskSettings; 
            }
            set { this._settings.kioskSettings = value; }
        }
        public bool LockAllButtons
        {
            get { return this._settings.LockButtons; }
            set { this._settings.LockButtons = value; }
        }

        
    }
}
