// Stand-in for OpenNETCF.Desktop.Communication's CERegistry and CERegistryKey, the device's
// registry read and written over RAPI: keys are folders under ".registry" in the device folder (Device.cs),
// values are files whose text is the value.
using System;
using System.Collections.Generic;
using System.IO;

namespace OpenNETCF.Desktop.Communication
{
    public static class CERegistry
    {
        public static CERegistryKey LocalMachine
        {
            get { return new CERegistryKey("\\.registry\\HKEY_LOCAL_MACHINE"); }
        }

        public static CERegistryKey ClassesRoot
        {
            get { return new CERegistryKey("\\.registry\\HKEY_CLASSES_ROOT"); }
        }
    }

    public class CERegistryKey : IDisposable
    {
        private readonly string _devicePath;

        internal CERegistryKey(string devicePath)
        {
            _devicePath = devicePath;
        }

        /// <summary>Null when the key doesn't exist.</summary>
        public CERegistryKey OpenSubKey(string name)
        {
            string path = _devicePath + "\\" + name;
            return Directory.Exists(Device.Local(path)) ? new CERegistryKey(path) : null;
        }

        public object GetValue(string name)
        {
            string file = Device.Local(_devicePath + "\\" + name);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        public void SetValue(string name, object value)
        {
            File.WriteAllText(Device.Local(_devicePath + "\\" + name), value.ToString());
        }

        public string[] GetValueNames()
        {
            List<string> names = new List<string>();
            foreach (string file in Directory.GetFiles(Device.Local(_devicePath)))
                names.Add(Path.GetFileName(file));
            return names.ToArray();
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
