// Stand-in for OpenNETCF.Desktop.Communication.RAPI, the desktop's Remote API connection to a
// Windows Mobile device over ActiveSync; the device is the folder of Device.cs. Once Connect has
// been called, a device folder that appears or goes raises RAPIConnected or RAPIDisconnected (on a
// pool thread, as ActiveSync does), until Disconnect.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace OpenNETCF.Desktop.Communication
{
    public delegate void RAPIConnectedHandler();

    public class RAPIException : Exception
    {
        public RAPIException(string message) : base(message)
        {
        }
    }

    public struct CEOSVERSIONINFO
    {
        public int dwOSVersionInfoSize;
        public int dwMajorVersion;
        public int dwMinorVersion;
        public int dwBuildNumber;
        public int dwPlatformId;
    }

    public struct STORE_INFORMATION
    {
        public int dwStoreSize;
        public int dwFreeSize;
    }

    public class FileInformation
    {
        public string FileName;
        public int FileAttributes;
        public long FileSize;
    }

    public class RAPI : IDisposable
    {
        public enum RAPIFileTime { CreationTime, LastAccessTime, LastWriteTime }

        public class RAPIFileCopyProgressEventArgs : EventArgs
        {
            public long TotalSize;
            public long Copied;
        }

        public delegate void RAPIFileCopyProgressHandler(object sender, RAPIFileCopyProgressEventArgs e);

        public event RAPIConnectedHandler RAPIConnected;
        public event RAPIConnectedHandler RAPIDisconnected;
        public event RAPIFileCopyProgressHandler OnRAPIFileCopyProgress;

        private bool _connected;
        private Timer _watch;

        /// <summary>Without the synchronisation software (RAPI_ACTIVESYNC=none) its Remote API library can't be loaded.</summary>
        public RAPI()
        {
            if (Environment.GetEnvironmentVariable("RAPI_ACTIVESYNC") == "none")
                throw new DllNotFoundException("rapi.dll");
        }

        public bool Connected
        {
            get { return _connected && Device.Present; }
        }

        public void Connect()
        {
            Connect(true, -1);
        }

        /// <summary>Connects when the device is there; without it nothing happens.</summary>
        public void Connect(bool waitForConnect, int timeoutSeconds)
        {
            if (!Device.Present)
            {
                if (waitForConnect)
                    throw new RAPIException("Timeout waiting for device connection");
            }
            else
            {
                _connected = true;
                if (RAPIConnected != null)
                    RAPIConnected();
            }
            if (_watch == null)
                _watch = new Timer(Watch, null, 500, 500);
        }

        /// <summary>Raises the events of a device connected or removed since the last look.</summary>
        private void Watch(object state)
        {
            bool present = Device.Present;
            if (present == _connected)
                return;
            _connected = present;
            RAPIConnectedHandler handler = present ? RAPIConnected : RAPIDisconnected;
            if (handler != null)
                handler();
        }

        public void Disconnect()
        {
            bool connected = _connected;
            Dispose();
            if (connected && RAPIDisconnected != null)
                RAPIDisconnected();
        }

        public void Dispose()
        {
            if (_watch != null)
                _watch.Dispose();
            _watch = null;
            _connected = false;
        }

        private string Local(string devicePath)
        {
            if (!Connected)
                throw new RAPIException("Not connected to a device");
            return Device.Local(devicePath);
        }

        /// <summary>An empty name names no file.</summary>
        public bool DeviceFileExists(string remoteFileName)
        {
            string local = Local(remoteFileName);
            return remoteFileName.Length > 0 && (File.Exists(local) || Directory.Exists(local));
        }

        public void CopyFileToDevice(string localFileName, string remoteFileName)
        {
            CopyFileToDevice(localFileName, remoteFileName, false);
        }

        public void CopyFileToDevice(string localFileName, string remoteFileName, bool overwrite)
        {
            string remote = Local(remoteFileName);
            if (!overwrite && File.Exists(remote))
                throw new RAPIException("Remote file already exists");
            try
            {
                using (FileStream src = File.OpenRead(localFileName))
                using (FileStream dst = File.Create(remote))
                {
                    RAPIFileCopyProgressEventArgs e = new RAPIFileCopyProgressEventArgs();
                    e.TotalSize = src.Length;
                    byte[] buffer = new byte[0x10000];
                    int n;
                    while ((n = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dst.Write(buffer, 0, n);
                        e.Copied += n;
                        if (OnRAPIFileCopyProgress != null)
                            OnRAPIFileCopyProgress(this, e);
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                throw new RAPIException("Could not create remote file");
            }
        }

        public void CopyFileFromDevice(string localFileName, string remoteFileName)
        {
            CopyFileFromDevice(localFileName, remoteFileName, false);
        }

        public void CopyFileFromDevice(string localFileName, string remoteFileName, bool overwrite)
        {
            string remote = Local(remoteFileName);
            if (!File.Exists(remote))
                throw new RAPIException("Could not open remote file");
            File.Copy(remote, localFileName, overwrite);
        }

        public void CreateDeviceDirectory(string path)
        {
            string local = Local(path);
            if (File.Exists(local) || Directory.Exists(local) || !Directory.Exists(Path.GetDirectoryName(local)))
                throw new RAPIException("Cannot create directory");
            Directory.CreateDirectory(local);
        }

        public void DeleteDeviceFile(string fileName)
        {
            string local = Local(fileName);
            if (!File.Exists(local))
                throw new RAPIException("Could not delete file");
            File.Delete(local);
        }

        public void RemoveDeviceDirectory(string path, bool recurse)
        {
            string local = Local(path);
            if (!Directory.Exists(local))
                throw new RAPIException("Could not remove directory");
            Directory.Delete(local, recurse);
        }

        public void CreateProcess(string fileName)
        {
            CreateProcess(fileName, "");
        }

        /// <summary>
        /// The device's programs can't run here: the program must exist, and its start is recorded,
        /// not made, as a line "program command line" added to the file ".processes" in the device
        /// folder. The CAB installer (wceload.exe) does its work: the CAB its command line names is
        /// installed by its name (the key HKLM\Software\Apps\&lt;CAB name&gt; with Instl = 1 in the
        /// device's registry) and then deleted, unless /nodelete is given.
        /// </summary>
        public void CreateProcess(string fileName, string commandLine)
        {
            if (!File.Exists(Local(fileName)))
                throw new RAPIException("Could not create process");
            File.AppendAllText(Path.Combine(Device.Root, ".processes"), (fileName + " " + commandLine).Trim() + Environment.NewLine);
            if (!string.Equals(Path.GetFileName(fileName.Replace('\\', '/')), "wceload.exe", StringComparison.OrdinalIgnoreCase))
                return;
            string cab = null;
            bool keep = false;
            foreach (Match m in Regex.Matches(commandLine ?? string.Empty, "\"([^\"]*)\"|(\\S+)"))
            {
                if (m.Value.StartsWith("/"))
                    keep |= string.Equals(m.Value, "/nodelete", StringComparison.OrdinalIgnoreCase);
                else
                    cab = m.Groups[1].Success ? m.Groups[1].Value : m.Value;
            }
            if (cab == null || !File.Exists(Local(cab)))
                return;
            string app = Local("\\.registry\\HKEY_LOCAL_MACHINE\\Software\\Apps\\" + Path.GetFileNameWithoutExtension(cab.Replace('\\', '/')));
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(app, "Instl"), "1");
            if (!keep)
                File.Delete(Local(cab));
        }

        public void SetDeviceFileTime(string fileName, RAPIFileTime desiredTime, DateTime newTime)
        {
            string local = Local(fileName);
            if (!File.Exists(local))
                throw new RAPIException("Could not open remote file");
            switch (desiredTime)
            {
                case RAPIFileTime.CreationTime: File.SetCreationTime(local, newTime); break;
                case RAPIFileTime.LastAccessTime: File.SetLastAccessTime(local, newTime); break;
                default: File.SetLastWriteTime(local, newTime); break;
            }
        }

        /// <summary>
        /// Lists the files and folders that match a device path whose last part may hold wildcards.
        /// A folder at the root whose name holds "Card" is a storage card (marked temporary, as
        /// Windows CE marks them).
        /// </summary>
        public FileInformation[] EnumFiles(string fileName)
        {
            string folder = Local(Path.GetDirectoryName(fileName.Replace('\\', '/')) ?? "/");
            if (!Directory.Exists(folder))
                return new FileInformation[0];
            bool root = Path.GetFullPath(folder).TrimEnd('/') == Path.GetFullPath(Device.Root).TrimEnd('/');
            System.Collections.Generic.List<FileInformation> list = new System.Collections.Generic.List<FileInformation>();
            foreach (FileSystemInfo entry in new DirectoryInfo(folder).GetFileSystemInfos(Path.GetFileName(fileName.Replace('\\', '/'))))
            {
                FileInformation info = new FileInformation();
                info.FileName = entry.Name;
                info.FileAttributes = (int)entry.Attributes;
                if (root && entry is DirectoryInfo && Device.IsCard(entry.Name))
                    info.FileAttributes |= (int)FileAttributes.Temporary;
                info.FileSize = entry is FileInfo ? ((FileInfo)entry).Length : 0;
                list.Add(info);
            }
            return list.ToArray();
        }

        /// <summary>The device's OS version: RAPI_DEVICE_OS (major.minor.build), else Windows Mobile 6 (5.2).</summary>
        public void GetDeviceVersion(out CEOSVERSIONINFO version)
        {
            Local("\\");
            string[] v = (Environment.GetEnvironmentVariable("RAPI_DEVICE_OS") ?? "5.2.1235").Split('.');
            version = new CEOSVERSIONINFO();
            version.dwMajorVersion = int.Parse(v[0]);
            version.dwMinorVersion = v.Length > 1 ? int.Parse(v[1]) : 0;
            version.dwBuildNumber = v.Length > 2 ? int.Parse(v[2]) : 0;
            version.dwPlatformId = 3;
        }

        /// <summary>The size and free space of the device's own store (Device.Space).</summary>
        public void GetDeviceStoreInformation(out STORE_INFORMATION store)
        {
            long size, free;
            Device.Space(Local("\\"), out size, out free);
            store = new STORE_INFORMATION();
            store.dwStoreSize = (int)Math.Min(int.MaxValue, size);
            store.dwFreeSize = (int)Math.Min(int.MaxValue, free);
        }

        /// <summary>The free bytes of the store that holds a device path: its storage card, else the device's own store.</summary>
        public long GetDeviceDiskFreeSpace(string path)
        {
            long size, free;
            Device.Space(Local(path), out size, out free);
            return free;
        }

        /// <summary>The device's platform type, as the device's SystemParametersInfo gives it: RAPI_DEVICE_PLATFORM, else PocketPC.</summary>
        public string GetDevicePlatformType()
        {
            Local("\\");
            return Environment.GetEnvironmentVariable("RAPI_DEVICE_PLATFORM") ?? "PocketPC";
        }
    }
}
