using System;
using System.IO;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;
using GartaFen.Core;
using GartaFen.Core.Utils;

namespace GartaFen.EditorLib
{
    /// <summary>
    /// Base of a program's configuration files. Read-only files (settings that ship with the
    /// program) are read from the program directory; writable files (state kept between runs)
    /// live in the user's application data folder under "mscape". Both are plain XML of the
    /// class they hold. A relative name is resolved against those folders, an absolute one is
    /// used as it is.
    /// </summary>
    public abstract class ConfigFiles
    {
        public abstract void Load();

        public abstract void Save();

        /// <summary>The folder of the writable files.</summary>
        public static string WritableDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "mscape"); }
        }

        /// <summary>Reads a settings file; a missing file throws FileNotFoundException (an IOException).</summary>
        protected object LoadReadOnlyConfigFile(string filename, Type type)
        {
            return Read(Path.Combine(FileUtils.ProgramDirectory, filename), type);
        }

        /// <summary>Reads a state file; a missing file throws FileNotFoundException (an IOException).</summary>
        protected object LoadWritableConfigFile(string filename, Type type)
        {
            return Read(Path.Combine(WritableDirectory, filename), type);
        }

        protected void SaveWritableConfigFile(string filename, object configFile)
        {
            string path = Path.Combine(WritableDirectory, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
                new XmlSerializer(configFile.GetType()).Serialize(writer, configFile);
        }

        /// <summary>A new instance holding the class's own defaults.</summary>
        protected object CreateDefaultConfigFile(Type type)
        {
            return Activator.CreateInstance(type);
        }

        private static object Read(string path, Type type)
        {
            using (StreamReader reader = new StreamReader(path))
                return new XmlSerializer(type).Deserialize(reader);
        }
    }
}
