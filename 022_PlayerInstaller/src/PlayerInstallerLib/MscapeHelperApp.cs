/*
 * Copies a helper executable from a local folder to the connected device over RAPI and starts it
 * there. When the local file is absent nothing is done. Errors while preparing the remote folder
 * or removing an older copy are ignored. Failing to get the file onto the device, or to start it,
 * is raised as an IOException.
 */
using System;
using OpenNETCF.Desktop.Communication;
using System.IO;
using PlayerInstallerLib.Properties;
using GartaFen.EditorLib.Win32;
using GartaFen.EditorLib.ActiveSync;

namespace PlayerInstaller
{
    class MscapeHelperApp
    {
        /// <summary>
        /// The remote target starts under \Program Files\mscape. Because the field is static, the
        /// root-folder fallback set in AllowMscapeRapi stays in effect for later calls in the same
        /// process.
        /// </summary>
        static private string _helperAppRemotePath = Path.Combine("\\Program Files\\mscape", Resources.InstallHelperAppName);

        static public bool AllowMscapeRapi(string mscapeFolder, RAPI rapi)
        {
            // The local file is looked up under mscapeFolder by the resource name with its
            // extension removed, while the remote copy keeps the full resource name.
            string mscapeHelperLocalFile = Path.Combine(mscapeFolder, Path.GetFileNameWithoutExtension(Resources.InstallHelperAppName));
            if (File.Exists(mscapeHelperLocalFile))
            {
                string helperAppRemoteDir = Path.GetDirectoryName(_helperAppRemotePath);

                // Create the directory if needed
                try
                {
                    if (!rapi.DeviceFileExists(helperAppRemoteDir))
                        rapi.CreateDeviceDirectory(helperAppRemoteDir);
                }
                catch (Exception)
                {
                    // If the remote directory can't be checked or created, the helper is placed in
                    // the device root instead.
                    _helperAppRemotePath = "\\" + Resources.InstallHelperAppName;
                }

                // Delete any previous file
                try
                {
                    if (rapi.DeviceFileExists(_helperAppRemotePath))
                        rapi.DeleteDeviceFile(_helperAppRemotePath);
                }
                catch (Exception)
                {
                }

                // Copy to the device
                try
                {
                    rapi.CopyFileToDevice(mscapeHelperLocalFile, _helperAppRemotePath, true);
                }
                catch (Exception)
                {
                    // A copy exception is tolerated as long as the file exists on the device
                    // afterwards.
                    if (!rapi.DeviceFileExists(_helperAppRemotePath))
                        throw new IOException("Copying mscapehelper.exe file to device failed");
                }

                // Run the helper app
                try
                {
                    rapi.CreateProcess(_helperAppRemotePath);
                }
                catch (Exception e)
                {
                    throw new IOException("Can't run mscapehelper.exe." + e.Message);
                }

            }
            // Every path that does not throw returns true, including the one where no local helper
            // file exists.
            return true;
        }
    }
}
