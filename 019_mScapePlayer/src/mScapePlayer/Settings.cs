/*
 * Plain property bag of player preferences that SettingsAndConfigEngine loads from and saves to
 * settings.xml through Persistence. The field initializers are the defaults used when no file
 * exists or loading fails: suspend prevention on, trace level Information, empty default culture
 * and no kiosk settings.
 */
using System.Collections;
using System.Windows.Forms;
using GartaFen.Core;

namespace mScapePlayer
{
    public class Settings
    {
        /// <summary>
        /// Maps a port name, such as the GPS entry, to a boxed int port number; callers cast the
        /// values back to int.
        /// </summary>
        private Hashtable _storedPorts = new Hashtable(9);
        private bool _traceToFile;
        private bool _preventSuspend = true;
        private bool _designerTools;
        private bool _lockButtons;
        private Tracer.Levels _traceLevel = Tracer.Levels.Information;
        /// <summary>
        /// Empty until LoadCulturesFromDir replaces an empty or null value with "en".
        /// </summary>
        private string _defaultCulture = string.Empty;
        /// <summary>
        /// Null until SettingsAndConfigEngine.SavedKioskSettings first creates one.
        /// </summary>
        private KioskSettings _kioskSettings;

        public bool TraceToFile
        {
            get { return this._traceToFile;}
            set { this._traceToFile = value; }
        }

        public Tracer.Levels TraceLevel
        {
            get { return this._traceLevel; }
            set { this._traceLevel = value; }
        }

        public bool PreventSuspend
        {
            get { return this._preventSuspend; }
            set { this._preventSuspend = value; }
        }

        public Hashtable StoredPorts
        {
            get { return this._storedPorts; }
            set { this._storedPorts = value; }
        }

        public ArrayList _supportedCultures = new ArrayList();
        public ArrayList SupportedCultures
        {
            get { return this._supportedCultures; }
            set { this._supportedCultures = value;}
        }
        public bool DesignerTools
        {
            get
            { return this._designerTools; }
            set { this._designerTools = value; }
        }

        public string DefaultCulture
        {
            get { return this._defaultCulture; }
            set { this._defaultCulture = value; }
        }

        public KioskSettings kioskSettings
        {
            get { return this._kioskSettings; }
            set { this._kioskSettings = value; }
        }

        public bool LockButtons
        {
            get { return this._lockButtons; }
            set { this._lockButtons = value; }
        }
    }
    
}
