// Stand-in for the Windows Mobile device that ActiveSync connects: its file system is the local
// folder that the environment variable RAPI_DEVICE names (the device is connected while that
// folder exists), and its registry is the folder ".registry" in it, one folder per key (hive
// folders HKEY_LOCAL_MACHINE, HKEY_CLASSES_ROOT) and one file per value holding its text.
// Device names are matched without regard to case, as Windows CE does. A root folder whose name
// holds "Card" is a storage card, a store of its own; a store's file ".size" gives its size in bytes.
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

        internal static bool IsCard(string rootFolderName)
        {
            return rootFolderName.IndexOf("Card", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The size and free bytes of the store that holds a local path under the device folder: its
        /// storage card, else the device's own store (the rest of the folder). Used is what the store's
        /// files take; a store without ".size" has the size and free space of the disk under it.
        /// </summary>
        internal static void Space(string localPath, out long size, out long free)
        {
            string root = Path.GetFullPath(Root).TrimEnd('/');
            string[] parts = Path.GetFullPath(localPath).Substring(root.Length).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string store = parts.Length > 0 && IsCard(parts[0]) && Directory.Exists(Path.Combine(root, parts[0])) ? Path.Combine(root, parts[0]) : root;
            string sizeFile = Path.Combine(store, ".size");
            if (File.Exists(sizeFile))
            {
                size = long.Parse(File.ReadAllText(sizeFile).Trim());
                free = Math.Max(0, size - Used(new DirectoryInfo(store), store == root));
                return;
            }
            DriveInfo best = null;
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (d.IsReady && store.StartsWith(d.Name) && (best == null || d.Name.Length > best.Name.Length))
                    best = d;
            }
            size = best == null ? 0 : best.TotalSize;
            free = best == null ? 0 : best.AvailableFreeSpace;
        }

        private static long Used(DirectoryInfo folder, bool root)
        {
            long used = 0;
            foreach (FileInfo file in folder.GetFiles())
                used += file.Length;
            foreach (DirectoryInfo sub in folder.GetDirectories())
            {
                if (!(root && IsCard(sub.Name)))
                    used += Used(sub, false);
            }
            return used;
        }
    }
}
