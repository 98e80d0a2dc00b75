/*
 * Loads the emulator's settings as a read-only config file and its state as a writable one,
 * through the ConfigFiles base helpers. If reading either file throws an IOException, a warning is
 * traced and a default object is used instead. Save writes back only the state. The two getters
 * return null until Load has run.
 */
using System.IO;
using GartaFen.EditorLib;
using System.Windows.Forms;
using GartaFen.Core;

namespace EaselEmulator
{
    public class EmulatorConfigFiles : ConfigFiles
    {
        private EmulatorSettings _settings;
        private EmulatorState _state;

        private string _settingsFilename = "EmulatorSettings.xml";
        public string SettingsFilename
        {
            get { return _settingsFilename; }
            set { _settingsFilename = value; }
        }

        private string _stateFilename = "EmulatorState.xml";

        public EmulatorConfigFiles()
        {
        }

        override public void Load()
        {
            try
            {
                // Settings go through the read-only loader, and Save never writes them, so runtime
                // changes to them are not kept.
                _settings = LoadReadOnlyConfigFile(_settingsFilename, typeof(EmulatorSettings)) as EmulatorSettings;
            }
            catch (IOException e)
            {
                Tracer.Warning("Can't load EmulatorSettings. " + e.Message);
                // Only IOException falls back to defaults here, and any other exception leaves
                // Load.
                _settings = (EmulatorSettings)CreateDefaultConfigFile(typeof(EmulatorSettings));

            }
            try
            {
                _state = LoadWritableConfigFile(_stateFilename, typeof(EmulatorState)) as EmulatorState;
            }
            catch (IOException e)
            {
                Tracer.Warning("Can't load EmulatorState. " + e.Message);
                _state = (EmulatorState)CreateDefaultConfigFile(typeof(EmulatorState));
            }
        }

        override public void Save()
        {
            // Only the state file is written, while the settings file stays untouched.
            SaveWritableConfigFile(_stateFilename, _state);
        }

        public EmulatorState EmulatorState
        {
            get { return _state; ; }
        }

        public EmulatorSettings EmulatorSettings
        {
            get { return _settings; ; }
        }
    }
}
