// Stand-in for the Windows Mobile device that ActiveSync connects: its file system is the local
// folder that the environment variable RAPI_DEVICE names (the device is connected while that
// folder exists), and its registry is the folder ".registry" in it, one folder per key (hive
// folders HKEY_LOCAL_MACHINE, HKEY_CLASSES_ROOT) and one file per value holding its text.
// Device names are matched without regard to case, as Windows CE does.
using System;
using System.IO;

namespace OpenNETCF.Desktop.Communication
{
    internal static class Device
    {
        internal static string Root
        {
            get { return Environment.GetEnvironmentVariable("RAPI_DEVICE"); }
        }

        internal static bool Present
        {
            get { return !string.IsNullOrEmpty(Root) && Directory.Exists(Root); }
        }

        /// <summary>The local path of a device path such as \My Documents\a.msl.</summary>
        internal static string Local(string devicePath)
        {
            if (!Present)
                throw new RAPIException("No device connected");
            string path = Root;
            foreach (string part in devicePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(path, part);
                if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(path))
                {
                    foreach (string entry in Directory.GetFileSystemEntries(path))
                    {
                        if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
                            next = entry;
                    }
                }
                path = next;
            }
            return path;
        }
    }
}
