using System;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;

namespace PlayerInstaller {
    internal static class Program {
        [STAThread]
        static void Main() {
            // The connection object is made before any form exists and handed to the installer
            // form.
            RAPI rapi = new RAPI();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new PlayerInstallerForm(rapi));
        }
    }

}
