// Stand-in for Microsoft.WindowsCE.Forms' SystemSettings of the Windows Mobile device: the
// screen's rotation (the desktop framework's ScreenOrientation has the device's angles). The
// desktop's screen is never turned, so the angle set is only kept (starting at Angle0) and read
// back.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public static class SystemSettings
	{
		public static ScreenOrientation ScreenOrientation { get; set; }
	}
}
