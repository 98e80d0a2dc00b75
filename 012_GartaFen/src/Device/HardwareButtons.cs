/*
 * Gives the application one shared CaptureHButtons, created on the first access to Capture and
 * reused on every later access.
 */
namespace GartaFen.Device
{
    using System.Windows.Forms;
    using OpenNETCF;
    using Microsoft.WindowsCE.Forms;
    using OpenNETCF.Win32;
    using GartaFen.Core;

    public class HardwareButtons
    {
        private static CaptureHButtons _hbuttons;

        public static CaptureHButtons Capture
        {
            get
            {
                if(_hbuttons == null)
                    _hbuttons = new CaptureHButtons();
                return _hbuttons;
            }
        }

    }
}
