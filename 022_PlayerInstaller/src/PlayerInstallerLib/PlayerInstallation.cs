/*
 * Chooses which CABs to install from the local "cabs" folder and then installs them on the device
 * over RAPI. GetCabs picks the Compact Framework CAB by the device OS version and skips components
 * already present on the device. It returns an empty array when a required CAB is missing or the
 * OS is too old. Start checks the connection and free space, copies every CAB to one store,
 * relaxes security, and installs all CABs in a single call. In its finally block it restores
 * security, treats leftover CAB files as failed installs, and reports the result. The _failed flag
 * carries the outcome across all these steps.
 */
using System;
using System.Collections.Generic;
using OpenNETCF.Desktop.Communication;
using System.IO;
using PlayerInstallerLib.Properties;
using GartaFen.EditorLib;
using GartaFen.EditorLib.ActiveSync;

namespace PlayerInstaller
{
    /// <summary>
    /// Installs the chosen CABs on the connected device and reports progress through Message, then
    /// raises Completed once Start has finished, whether the run succeeded or failed. The installer
    /// and the library manager both install the player through it.
    /// </summary>
    public class PlayerInstallation
    {
        public delegate void MessageEventHandler(string message);
        /// <summary>
        /// Each progress or error text goes through DoMessage to this event; when no handler is
        /// attached, nothing is reported.
        /// </summary>
        public event MessageEventHandler Message;
        public event EventHandler Completed;

        private RAPI _rapi;

        private string _cabFolder;
        /// <summary>
        /// Reset at the start of each Start call and set by any failing step. The finally block
        /// reads it to choose the Completed or Failed message.
        /// </summary>
        private bool _failed;
        /// <summary>
        /// Defaults to a private object, so without the second constructor the lock only serializes
        /// calls made through this instance.
        /// </summary>
        private object _rapiLock = new object();

        public PlayerInstallation(RAPI _rapi)
        {
            // The CAB folder is fixed at construction as the "cabs" subfolder of the install
            // directory read from the registry.
            _cabFolder = Path.Combine(GartaFen.EditorLib.Win32.MscapeRegistry.InstallDirectory, "cabs");
            this._rapi = _rapi;
        }

        /// <summary>rapiLock is held while the installation uses the connection.</summary>
        public PlayerInstallation(RAPI _rapi, object rapiLock) : this(_rapi)
        {
            _rapiLock = rapiLock;
        }

        /// <summary>True when the player's CAB is installed on the device (its entry under Software\Apps).</summary>
        public bool PlayerInstalled
        {
            get
            {
                // The device key name is the player CAB file name without its extension; a missing
                // key means the player is not installed.
                lock (_rapiLock)
                    return CERegistry.LocalMachine.OpenSubKey(@"Software\Apps\" + Path.GetFileNameWithoutExtension(Resources.MscapePlayerCABName)) != null;
            }
        }

        /// <summary>Installs the CABs that GetCabs chooses.</summary>
        public void Install()
        {
            // GetCabs and Start both run inside the one lock, so the device checks and the copying
            // aren't interleaved with other holders of the same lock object.
            lock (_rapiLock)
                Start(GetCabs());
        }

        /// <summary>
        /// Checks a ClassesRoot path on the device; any exception while reading counts as not
        /// installed.
        /// </summary>
        private bool CompatibleFlashPlayerInstalled
        {
            get
            {
                try
                {
                    CERegistryKey regTest = CERegistry.ClassesRoot.OpenSubKey(Resources.Flash7RegistryPath);
                    if (regTest != null)
                        return true;
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        public bool FlashExists
        {
            get
            {
                // Only the local CAB folder is checked here, not the device.
                if (File.Exists(Path.Combine(_cabFolder, Strings.FlashCABFilename)))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// The returned order is player, map aligner, Compact Framework, then Flash. A missing
        /// required CAB or an OS that is too old returns an empty array after a message, and Start
        /// then fails with NoCABsFound. A missing Flash CAB is skipped without any message.
        /// </summary>
        public CABInfo[] GetCabs()
        {
            List<CABInfo> cabs = new List<CABInfo>();

            //Mscape player
            string fileToTest;
            fileToTest = Path.Combine(_cabFolder, Resources.MscapePlayerCABName);
            if (File.Exists(fileToTest))
                cabs.Add(new CABInfo(fileToTest, Strings.MscapePlayerAppName));
            else
            {
                DoMessage(string.Format(Strings.ErrorPlayerCABNotFound, Path.GetDirectoryName(fileToTest)));
                return new CABInfo[0];
            }

            //Mapaligner
            if (MscapeRapi.GetDeviceType(_rapi))
            {
                fileToTest = Path.Combine(_cabFolder, Resources.MapAlignerCABName);
                if (File.Exists(fileToTest))
                    cabs.Add(new CABInfo(fileToTest, Strings.MapAlignerApplicationName));
                else
                {
                    DoMessage(string.Format(Strings.ErrorMapAlignerCABNotFound, Path.GetDirectoryName(fileToTest)));
                    return new CABInfo[0];
                }
            }

            //Compact Framework
            if (VersionChecking.IsCompatibleCompactFrameworkInstalled())
                DoMessage(Strings.CompactFrameworkCABName + Strings.AlreadyInstalled);
            else
            {
                CEOSVERSIONINFO osVersionInfo;
                _rapi.GetDeviceVersion(out osVersionInfo);

                // OS versions below 4.2 are rejected. For example, 4.1 has major 4 and minor 1 <
                // 2, so it is rejected, while 4.2 and 5.0 pass.
                if ((osVersionInfo.dwMajorVersion < 4) ||
                    (osVersionInfo.dwMajorVersion == 4 && osVersionInfo.dwMinorVersion < 2))
                {
                    DoMessage(string.Format(Strings.ErrorOSTooOld, osVersionInfo.dwMajorVersion, osVersionInfo.dwMinorVersion));
                    return new CABInfo[0];
                }
                // Major version 4 gets the 2003 CAB; version 5 and above get the WM5 CAB.
                if (osVersionInfo.dwMajorVersion < 5)
                    fileToTest = Path.Combine(_cabFolder, Resources.NetCF2003CABName);
                else
                    fileToTest = Path.Combine(_cabFolder, Resources.NetCFWM5CABName);

                if (File.Exists(fileToTest))
                    cabs.Add(new CABInfo(fileToTest, Strings.CompactFrameworkCABName));
                else
                {
                    DoMessage(string.Format(Strings.ErrorCFCABNotFound, Strings.CompactFrameworkCABName, Path.GetFileName(fileToTest)));
                    return new CABInfo[0];
                }
            }

            //Flash
            if (CompatibleFlashPlayerInstalled)
                DoMessage(Strings.FlashCABName + Strings.AlreadyInstalled);
            else
            {
                string localPath = Path.Combine(_cabFolder, Strings.FlashCABFilename);
                if (FlashExists)
                    cabs.Add(new CABInfo(localPath, Strings.FlashCABName));
            }

            return cabs.ToArray();
        }

        /// <summary>
        /// cabs must not be null, because the finally block iterates it on every path. Early
        /// returns still go through the finally block, so messages and Completed are always
        /// delivered.
        /// </summary>
        public void Start(CABInfo[] cabs)
        {
            bool secRelaxed = false;
            _failed = false;

            try
            {

                if (!_rapi.Connected)
                {
                    DoMessage(Strings.NotConnectedMessage);
                    _failed = true;
                    return;
                }

                if (cabs.Length == 0)
                {
                    _failed = true;
                    DoMessage(Strings.NoCABsFound);
                    return;
                }

                // Sums the local CAB sizes; a file that can't be read adds nothing to the total.
                long bytesNeeded = 0;
                foreach (CABInfo currentFileInfo in cabs)
                {
                    try
                    {
                        FileInfo f = new FileInfo(currentFileInfo.LocalPath);
                        bytesNeeded += f.Length;
                    }
                    catch (Exception)
                    {
                    }
                }

                // The destination defaults to the device root "\".
                string destDir = Path.DirectorySeparatorChar + string.Empty;

                bool foundStore = false;
                long mostFree;

                STORE_INFORMATION storeInfo;
                _rapi.GetDeviceStoreInformation(out storeInfo);

                // mostFree keeps the largest free space seen for the error message. For example,
                // if 3 MB is needed, the main store has 2 MB, and the cards have 1 MB and 2.5 MB,
                // the message shows 3072 KB needed and 2560 KB free. If a card had 5 MB, it would
                // become destDir.
                mostFree = storeInfo.dwFreeSize;
                if (storeInfo.dwFreeSize >= bytesNeeded)
                    foundStore = true;
                else
                {
                    List<string> storageCards = ActiveSyncUtils.FindStorageCards(_rapi);
                    foreach (string storage in storageCards)
                    {
                        long cardFree = MscapeRapi.GetStorageCardBytesFree(storage, _rapi);
                        mostFree = Math.Max(mostFree, cardFree);
                        if (cardFree >= bytesNeeded)
                        {
                            destDir = storage;
                            foundStore = true;
                            break;
                        }
                    }
                }

                if (!foundStore)
                {
                    DoMessage(string.Format(Strings.ErrorNotEnoughSpace, bytesNeeded / 1024, mostFree / 1024));
                    _failed = true;
                    return;
                }

                foreach (CABInfo currentFileInfo in cabs)
                {
                    // All CABs go to the same store under their own file names. The finally block
                    // uses these RemotePath values to find leftovers.
                    currentFileInfo.RemotePath = Path.Combine(destDir, Path.GetFileName(currentFileInfo.LocalPath));
                }

                foreach (CABInfo currentFileInfo in cabs)
                {
                    DoMessage(string.Format(Strings.Copying, currentFileInfo.Description));
                    string remote = currentFileInfo.RemotePath;
                    // An existing remote file is deleted before copying. A failure marks the run
                    // as failed, but the loop still continues with the next CAB.
                    if (_rapi.DeviceFileExists(remote))
                    {
                        try
                        {
                            _rapi.DeleteDeviceFile(remote);
                            _rapi.CopyFileToDevice(currentFileInfo.LocalPath, remote);
                            DoMessage(Strings.Done);
                        }
                        catch (Exception exception)
                        {
                            DoMessage(string.Format(Strings.ErrorCantOverwriteFile, Path.GetFileName(remote), exception.Message));
                            _failed = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            _rapi.CopyFileToDevice(currentFileInfo.LocalPath, remote);
                            DoMessage(Strings.Done);
                        }
                        catch (Exception exception)
                        {
                            DoMessage(string.Format(Strings.ErrorCantCopyFile, Path.GetFileName(remote), exception.Message));
                            _failed = true;
                        }
                    }
                }

                // deactivate security on PPC2003SE devices
                MscapeRapi.DeactivateSecurity(_rapi, ref secRelaxed);

                DoMessage(Strings.InstallingCABs);

                string[] allFilePaths = new string[cabs.Length];
                for (int i = 0; i < cabs.Length; i++)
                    allFilePaths[i] = Path.Combine(destDir, Path.GetFileName(cabs[i].LocalPath));

                // All paths are passed in a single call; a false result marks failure, but the GPS
                // step still runs.
                if (!MscapeRapi.InstallCABS(_rapi, allFilePaths))
                    _failed = true;

                try
                {
                    // GPS port settings are copied only when GetDeviceType returns false, the
                    // opposite case from the map aligner. An IOException here is reported as a
                    // message and does not mark failure.
                    if (!MscapeRapi.GetDeviceType(_rapi))
                        GPSPortSettings.CopyGPSPortSettings(System.Windows.Forms.Application.StartupPath, _rapi);
                }
                catch (IOException e)
                {
                    DoMessage(e.Message);
                }
            }
            finally
            {
                if (secRelaxed)
                    MscapeRapi.ReactivateSecurity(_rapi);


                // A CAB file still present on the device is taken as not installed: it is deleted
                // and the run counts as failed. If the delete throws, only a message is shown and
                // _failed is left as it was.
                foreach (CABInfo cab in cabs)
                {
                    if (_rapi.DeviceFileExists(cab.RemotePath))
                    {
                        try
                        {
                            _rapi.DeleteDeviceFile(cab.RemotePath);
                            DoMessage(string.Format(Strings.CABDidNotInstall, cab.Description));
                            _failed = true;
                        }
                        catch (Exception)
                        {
                            DoMessage(string.Format(Strings.FailedToDeleteCAB, cab.Description));
                        }
                    }
                }


                if (!_failed)
                    DoMessage(Strings.Completed);
                else
                    DoMessage(Strings.Failed);

                // Raised after the final Completed or Failed message, on every path through Start.
                if (Completed != null)
                    Completed(this, EventArgs.Empty);
            }
        }

        public void DoMessage(string text)
        {
            if (Message != null)
                Message(text);
        }
    }

    /// <summary>
    /// Pairs a local CAB path with its display name. RemotePath stays empty until Start assigns it.
    /// </summary>
    public class CABInfo
    {
        string _localPath = string.Empty;
        string _remotePath = string.Empty;
        string _description = string.Empty;

        /// <summary>
        /// The name argument is stored as LocalPath; GetCabs passes a full local path here.
        /// </summary>
        public CABInfo(string name, string description)
        {
            _localPath = name;
            _description = description;
        }

        public string LocalPath
        {
            get { return _localPath; }
            set { _localPath = value; }
        }

        public string RemotePath
        {
            get { return _remotePath; }
            set { _remotePath = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
