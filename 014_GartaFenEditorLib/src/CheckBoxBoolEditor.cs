using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Property grid converter of the script objects' bool properties: True and False, offered as
	/// a fixed list (the framework's boolean conversion).
	/// </summary>
	public class BoolConverter : BooleanConverter
	{
	}

	/// <summary>
	/// Property grid editor that draws a bool property as a check box beside its value.
	/// </summary>
	public class CheckBoxBoolEditor : UITypeEditor
	{
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			ButtonState state = ButtonState.Flat;
			if (e.Value is bool && (bool)e.Value)
			{
				state |= ButtonState.Checked;
			}
			ControlPaint.DrawCheckBox(e.Graphics, e.Bounds, state);
		}
	}
}
