using System.IO;

using GartaFen.EditorLib;
using GartaFen.Core;

namespace EaselEditor
{
    /// <summary>
    /// Holds the read-only editor settings and the writable editor state; Load must run before the
    /// properties return anything but null.
    /// </summary>
    public class EditorConfigFiles : ConfigFiles
    {
        #region LOCAL VARS

        /// <summary>
        /// Editor Settings class.
        /// </summary>
        private EditorSettings _editorSettings;

        /// <summary>
        /// Editor State class.
        /// </summary>
        private EditorState _editorState;

        /// <summary>
        /// EditorSettings Filename.
        /// </summary>
        private string _settingsFilename = "";

        /// <summary>
        /// Editor State XML file.
        /// </summary>
        private string _stateFilename = "EditorState.xml";

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EditorConfigFiles()
        {
        }

        #region ABSTRACT BASE OVERRIDES

        /// <summary>
        /// Load the XML configuration files.
        /// Loads both read-only and writable XML configuration files.
        /// </summary>
        public override void Load()
        {
            try
            {
                // Uses whatever SettingsFilename holds when Load runs, so set it first; it starts
                // empty.
                _editorSettings = LoadReadOnlyConfigFile(_settingsFilename, typeof(EditorSettings)) as EditorSettings;
            }
            catch (IOException ex)
            {
                // Only IOException is caught here; any other exception leaves Load and the state
                // file is not read.
                Tracer.Warning("Can't load EditorSettings. " + ex.Message);
                _editorSettings = (EditorSettings)CreateDefaultConfigFile(typeof(EditorSettings));
            }
			
            // Separate try block, so a failed settings load still lets the state file load.
            try
            {
                // The "as" cast yields null rather than throwing if the loaded object is not an
                // EditorState.
                _editorState = LoadWritableConfigFile(_stateFilename, typeof(EditorState)) as EditorState;
            }
            catch (IOException ex)
            {
                Tracer.Warning("Can't load EditorState. " + ex.Message);
                _editorState = (EditorState)CreateDefaultConfigFile(typeof(EditorState));
            }
        }
		
        /// <summary>
        /// Save the XML configuration files.
        /// </summary>
        public override void Save()
        {
            // Settings are read-only and never written back.
            SaveWritableConfigFile(_stateFilename, _editorState);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Returns the Editor State class.
        /// </summary>
        public EditorState EditorState
        {
            get { return _editorState; }
        }

        /// <summary>
        /// Gets or sets the Editor Settings filename.
        /// </summary>
        public string SettingsFilename
        {
            get { return _settingsFilename; }
            set { _settingsFilename = value; }
        }

        /// <summary>
        /// Returns the Editor Settings class.
        /// </summary>
        public EditorSettings EditorSettings
        {
            get { return _editorSettings; }
        }

        #endregion
    }
}
