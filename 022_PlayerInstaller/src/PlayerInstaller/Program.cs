using System;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;

namespace PlayerInstaller {
    internal static class Program {
        [STAThread]
        static void Main() {
            // The connection object is made before any form exists and handed to the installer
            // form. Connect without waiting: RAPIConnected comes when the device is there.
            RAPI rapi = new RAPI();
            rapi.Connect(false, -1);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new PlayerInstallerForm(rapi));
        }
    }

}
