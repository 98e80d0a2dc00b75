using System.Windows.Forms;

namespace PVHardwareMonitor {
	static class Program {
		static void Main() {
			Application.Run(new Form1());
		}
	}
}
