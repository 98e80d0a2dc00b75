using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.Device
{
	/// <summary>
	/// The emulator's gadget for the Buttons object: a cursor pad whose five buttons press the
	/// device's buttons (Buttons.Click).
	/// </summary>
	public class ButtonsEmulatorControl : UserControl
	{
		private Buttons _buttonsObject;

		public ButtonsEmulatorControl()
		{
			Size = new Size(90, 90);
			AddButton("^", 30, 0, PlayerObjectAccess.ButtonPosition.Up);
			AddButton("<", 0, 30, PlayerObjectAccess.ButtonPosition.Left);
			AddButton("o", 30, 30, PlayerObjectAccess.ButtonPosition.Centre);
			AddButton(">", 60, 30, PlayerObjectAccess.ButtonPosition.Right);
			AddButton("v", 30, 60, PlayerObjectAccess.ButtonPosition.Down);
		}

		public Buttons ButtonsObject
		{
			get { return _buttonsObject; }
			set { _buttonsObject = value; }
		}

		private void AddButton(string text, int x, int y, PlayerObjectAccess.ButtonPosition position)
		{
			Button button = new Button();
			button.Text = text;
			button.Bounds = new Rectangle(x, y, 30, 30);
			button.Click += delegate(object sender, EventArgs e)
			{
				if (_buttonsObject != null)
					_buttonsObject.Click(position);
			};
			Controls.Add(button);
		}
	}
}
