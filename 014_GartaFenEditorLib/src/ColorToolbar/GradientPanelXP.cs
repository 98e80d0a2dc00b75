using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GartaFen.EditorLib.ColorToolbar
{
	/// <summary>
	/// A panel whose background is a gradient from BackColor1 to BackColor2 in the Gradient
	/// direction.
	/// </summary>
	public class GradientPanelXP : Panel
	{
		private Color _backColor1 = SystemColors.ControlLightLight;
		private Color _backColor2 = SystemColors.Control;
		private LinearGradientMode _gradient = LinearGradientMode.Vertical;

		public GradientPanelXP()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public Color BackColor1
		{
			get { return _backColor1; }
			set { _backColor1 = value; Invalidate(); }
		}

		public Color BackColor2
		{
			get { return _backColor2; }
			set { _backColor2 = value; Invalidate(); }
		}

		public LinearGradientMode Gradient
		{
			get { return _gradient; }
			set { _gradient = value; Invalidate(); }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			if (r.Width <= 0 || r.Height <= 0)
			{
				base.OnPaintBackground(e);
				return;
			}
			using (LinearGradientBrush brush = new LinearGradientBrush(r, _backColor1, _backColor2, _gradient))
			{
				e.Graphics.FillRectangle(brush, r);
			}
		}
	}
}
