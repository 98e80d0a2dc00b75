using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Base form of the editor's dialogs: its background is a linear gradient from Color1 to
	/// Color2 at ColorAngle degrees (90 runs top to bottom).
	/// </summary>
	public class GradientForm : Form
	{
		private Color _color1 = ThemedSystemColors.ControlLightLight;
		private Color _color2 = ThemedSystemColors.Control;
		private float _colorAngle = 90f;

		public GradientForm()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public Color Color1
		{
			get { return _color1; }
			set { _color1 = value; Invalidate(); }
		}

		public Color Color2
		{
			get { return _color2; }
			set { _color2 = value; Invalidate(); }
		}

		public float ColorAngle
		{
			get { return _colorAngle; }
			set { _colorAngle = value; Invalidate(); }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			if (r.Width <= 0 || r.Height <= 0)
			{
				base.OnPaintBackground(e);
				return;
			}
			using (LinearGradientBrush brush = new LinearGradientBrush(r, _color1, _color2, _colorAngle))
			{
				e.Graphics.FillRectangle(brush, r);
			}
		}
	}
}
