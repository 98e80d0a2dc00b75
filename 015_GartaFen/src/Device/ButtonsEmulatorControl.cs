/*
 * Builds a 90 by 90 cursor pad of five 30 by 30 buttons set as a cross on a three-by-three grid,
 * with the corners left empty. Each button's click passes its fixed position to whatever Buttons
 * object is assigned at that moment.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.Device
{
	/// <summary>
	/// The emulator's gadget for the Buttons object: a cursor pad whose five buttons press the
	/// device's buttons (Buttons.Click), drawn with the cursor images of GartaFen.Sections.Properties.Resources.
	/// </summary>
	public class ButtonsEmulatorControl : UserControl
	{
		private Buttons _buttonsObject;

		public ButtonsEmulatorControl()
		{
			Size = new Size(90, 90);
			AddButton(Sections.Properties.Resources.upCursor, 30, 0, PlayerObjectAccess.ButtonPosition.Up);
			AddButton(Sections.Properties.Resources.leftCursor, 0, 30, PlayerObjectAccess.ButtonPosition.Left);
			AddButton(Sections.Properties.Resources.centerCursor, 30, 30, PlayerObjectAccess.ButtonPosition.Centre);
			AddButton(Sections.Properties.Resources.rightCursor, 60, 30, PlayerObjectAccess.ButtonPosition.Right);
			AddButton(Sections.Properties.Resources.downCursor, 30, 60, PlayerObjectAccess.ButtonPosition.Down);
		}

		public Buttons ButtonsObject
		{
			get { return _buttonsObject; }
			set { _buttonsObject = value; }
		}

		private void AddButton(Image image, int x, int y, PlayerObjectAccess.ButtonPosition position)
		{
			Button button = new Button();
			button.Image = image;
			button.Bounds = new Rectangle(x, y, 30, 30);
			// The handler captures this call's position, so each button keeps its own. It reads
			// _buttonsObject at click time, so setting ButtonsObject later also works for buttons
			// already made, and clicks while it is null are ignored.
			button.Click += delegate(object sender, EventArgs e)
			{
				if (_buttonsObject != null)
					_buttonsObject.Click(position);
			};
			Controls.Add(button);
		}
	}
}
