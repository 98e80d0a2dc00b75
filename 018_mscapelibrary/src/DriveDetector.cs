using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core.Utils;

namespace mscapelibrary
{
    /// <summary>
    /// Signature for handlers of removable drive events.
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    public class DriveDetectorEventArgs : EventArgs
    {
        public DriveDetectorEventArgs(string drive)
        {
            Drive = drive;
        }

        /// <summary>
        /// The drive's root, e.g. "E:\".
        /// </summary>
        public string Drive { get; private set; }
    }

    /// <summary>
    /// Raises DeviceArrived and DeviceRemoved when a removable drive appears or goes. The drives
    /// are looked at every second (Mono sends no WM_DEVICECHANGE) and at once when the window gets
    /// that message. The drives known when it is made are those the form lists at its start.
    /// </summary>
    public class DriveDetector
    {
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Stand-in for the host's removable drives where none can be plugged in: the existing
        /// folders of this path list count as removable drives too.
        /// </summary>
        private const string DrivesVariable = "REMOVABLE_DRIVES";

        private List<string> _drives;
        private Timer _timer = new Timer();

        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;

        public DriveDetector(Control control)
        {
            _drives = new List<string>(FileUtils.GetRemovableDrivesDesktop());
            _timer.Interval = 1000;
            _timer.Tick += delegate { CheckDrives(); };
            _timer.Start();
            control.Disposed += delegate { _timer.Dispose(); };
        }

        public void WndProc(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
                CheckDrives();
        }

        private static List<string> CurrentDrives()
        {
            List<string> drives = new List<string>(FileUtils.GetRemovableDrivesDesktop());
            string standIn = Environment.GetEnvironmentVariable(DrivesVariable);
            if (standIn != null)
            {
                foreach (string folder in standIn.Split(Path.PathSeparator))
                {
                    if (folder.Length > 0 && Directory.Exists(folder))
                        drives.Add(folder);
                }
            }
            return drives;
        }

        private void CheckDrives()
        {
            List<string> drives = CurrentDrives();
            List<string> old = _drives;
            _drives = drives;
            foreach (string drive in old)
            {
                if (!drives.Contains(drive) && DeviceRemoved != null)
                    DeviceRemoved(this, new DriveDetectorEventArgs(drive));
            }
            foreach (string drive in drives)
            {
                if (!old.Contains(drive) && DeviceArrived != null)
                    DeviceArrived(this, new DriveDetectorEventArgs(drive));
            }
        }
    }
}
