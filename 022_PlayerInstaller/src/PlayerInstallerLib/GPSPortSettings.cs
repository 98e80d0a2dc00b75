using System;
using System.IO;
using System.Windows.Forms;
using Cf=OpenNETCF.Desktop.Communication;

namespace PlayerInstaller {
    internal class GPSPortSettings {
        static string _gpsPortRemotePath = Path.Combine(@"\Program Files\mscape", PlayerInstallerLib.Properties.Resources.GPSPortSettings);

        public static bool CopyGPSPortSettings(string mscapeFolder, Cf.RAPI rapi) {
            string mscapeGPSPortSettings = Path.Combine(mscapeFolder, PlayerInstallerLib.Properties.Resources.GPSPortSettings);
            if (File.Exists(mscapeGPSPortSettings)) {
                // the GPS port settings app is present locally, copy it over.
                string dir = Path.GetDirectoryName(_gpsPortRemotePath);
                try {
                    if (!rapi.DeviceFileExists(dir)) {
                        rapi.CreateDeviceDirectory(dir);
                    }
                } catch (Exception) {
                    // If the device folder can't be checked or created, the target becomes the device
                    // root and this static field keeps that value for every later call in the process.
                    _gpsPortRemotePath = "\\" + PlayerInstallerLib.Properties.Resources.GPSPortSettings;
                }

                // delete the old copy of the GPSPortSettings.exe
                try {
                    // A failed delete is ignored, because the copy below overwrites anyway.
                    if (rapi.DeviceFileExists(_gpsPortRemotePath)) {
                        rapi.DeleteDeviceFile(_gpsPortRemotePath);
                    }
                } catch (Exception) {
                }

                // copy the GPSPortSettings.exe over, overwriting as needed.
                try {
                    rapi.CopyFileToDevice(mscapeGPSPortSettings, _gpsPortRemotePath, true);
                } catch (Exception) {
                    // A copy exception counts as failure only when no file ends up at the target,
                    // so a leftover old copy still lets the tool run.
                    if (!rapi.DeviceFileExists(_gpsPortRemotePath)) {
                        throw new IOException("Copying GPSPortSettings.exe file to device failed");
                    }
                }

                // run the app
                try {
                    rapi.CreateProcess(_gpsPortRemotePath);
                } catch (Exception e) {
                    throw new IOException(string.Format("Can't run GPSPortSettings.exe.{0}", e.Message));
                }
            }
            // Returns true even when no local copy exists and nothing was copied or started.
            return true;
        }

    }
}
