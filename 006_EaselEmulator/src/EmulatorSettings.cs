/*
 * Holds emulator options: an extensions folder stored as a relative path and resolved against the
 * program directory, plus the emulator mode.
 */
using System.IO;

namespace EaselEmulator
{
    /// <summary>
    /// EmulatorSettings
    /// </summary>
    public class EmulatorSettings
    {
        string _extensionsDirectoryRelative = "extensions";
        /// <summary>
        /// Directory where extensions are located (Relative Path)
        /// </summary>
        public string ExtensionsDirectoryRelative
        {
            get { return _extensionsDirectoryRelative; }
            set { _extensionsDirectoryRelative = value; }
        }
        public string ExtensionsDirectory
        {
            // With the default "extensions", this gives the program directory plus "extensions". A
            // rooted relative value replaces the program directory entirely, as Path.Combine does.
            get { return Path.Combine(GartaFen.Core.Utils.FileUtils.ProgramDirectory, _extensionsDirectoryRelative); }
        }

        /// <summary>
        /// Never initialised, so it starts as Full, the enum's zero value.
        /// </summary>
        private EmulatorModes _emulatorMode;
        public EmulatorModes EmulatorMode { get { return _emulatorMode; } set { _emulatorMode = value; } }
        public enum EmulatorModes
        {
            Full,
            Educational
        }
    }
}
