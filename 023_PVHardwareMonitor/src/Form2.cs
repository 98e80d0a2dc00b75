using System.Drawing;
using System.Windows.Forms;

namespace PVHardwareMonitor {
	/// <summary>
	/// The event details window: shows ShowText, read-only, until closed.
	/// </summary>
	public class Form2 : Form {
		TextBox textBox = new TextBox();

		public Form2() {
			Text = "Event Details";
			ClientSize = new Size(360, 240);
			StartPosition = FormStartPosition.CenterParent;
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			textBox.ScrollBars = ScrollBars.Vertical;
			textBox.Dock = DockStyle.Fill;
			Controls.Add(textBox);
		}

		public string ShowText {
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}
	}
}
