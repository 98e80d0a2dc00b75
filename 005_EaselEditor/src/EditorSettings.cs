using System.IO;
using EaselEditor.Code;
using GartaFen.Core.Utils;

namespace EaselEditor
{
    /// <summary>
    /// This class stores the settings models for the application - used in the Options dialog
    /// </summary>
    public class EditorSettings
    {
        /// <summary>
        /// Modes that the application can run in
        /// </summary>
        public enum EditorModes { Full, Educational };
        /// <summary>
        /// Paths are stored relative to the program directory and resolved by the matching
        /// non-Relative properties below.
        /// </summary>
        private string _defaultTemplatePath = "templates/New Script/New Script.msl";
        private string _templateDirectory = "templates";
        private string _emulatorPath = "EaselEmulator.exe";
        /// <summary>
        /// This path is returned as stored and is not combined with the program directory.
        /// </summary>
        private string _remoteClientExecutablePath = "/Program Files/mscape/mscape player.exe";
        private string _extensionsDirectoryRelative = "extensions";
        private string _emulatorConfigFile = "EmulatorSettings.xml";
        private string _mapServiceURL = "";
        private EditorModes _editorMode;

        /// <summary>
        /// These are never written to the registry, we always use relative path names in the registry. This allows users to cut and paste registry directory information
        /// while putting different environments on different machiens. A heterogenous environment can run off one registry because of this.
        /// </summary>
        public string TemplateDirectoryRelative
        {
            get { return _templateDirectory; }
            set { _templateDirectory = value; }
        }
        public string TemplateDirectory
        {
            get { return Path.Combine(FileUtils.ProgramDirectory, _templateDirectory); }
        }
        public string DefaultTemplatePathRelative
        {
            get { return _defaultTemplatePath; }
            set { _defaultTemplatePath = value; }
        }
        public string DefaultTemplatePath
        {
            get
            {
                // An empty value is kept empty rather than resolved to the program directory, so
                // LoadTemplate can report that no default template is set.
                if (_defaultTemplatePath != "")
                {
                    return Path.Combine(FileUtils.ProgramDirectory, _defaultTemplatePath);
                }
                return "";
            }
        }

        public string MapServiceURL
        {
            get { return _mapServiceURL; }
            set { _mapServiceURL = value; }
        }

        public EditorModes EditorMode
        {
            get { return _editorMode; }
            set { _editorMode = value; }
        }

        public string EmulatorPath
        {
            get { return Path.Combine(FileUtils.ProgramDirectory, _emulatorPath); }
        }
        public string EmulatorRelativePath
        {
            get { return _emulatorPath; }
            set { _emulatorPath = value; }
        }
        public string RemoteClientExecutablePath
        {
            get { return _remoteClientExecutablePath; }
            set { _remoteClientExecutablePath = value; }
        }
        public string ExtensionsDirectoryRelative
        {
            get { return _extensionsDirectoryRelative; }
            set { _extensionsDirectoryRelative = value; }
        }
        public string ExtensionsDirectory
        {
            get { return Path.Combine(FileUtils.ProgramDirectory, _extensionsDirectoryRelative); }
        }
        public string EmulatorConfigFile
        {
            get { return _emulatorConfigFile; }
            set { _emulatorConfigFile = value; }
        }
    }
}
