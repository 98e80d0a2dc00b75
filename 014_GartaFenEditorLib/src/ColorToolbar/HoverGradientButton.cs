using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GartaFen.EditorLib.ColorToolbar
{
	/// <summary>
	/// A toolbar button painted with its Style's gradient; under the mouse the gradient turns
	/// over and a frame is drawn, and while pressed it is drawn darker.
	/// </summary>
	public class HoverGradientButton : Button
	{
		private Style _style = new Style();
		private bool _hover;

		public HoverGradientButton()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public Style Style
		{
			get { return _style; }
			set { _style = value; Invalidate(); }
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			_hover = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_hover = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			if (r.Width <= 0 || r.Height <= 0)
				return;
			bool pressed = _hover && (Control.MouseButtons & MouseButtons.Left) != 0;
			Color top = _hover ? _style.BackColor2 : _style.BackColor1;
			Color bottom = _hover ? _style.BackColor1 : _style.BackColor2;
			if (pressed)
			{
				top = ControlPaint.Dark(top);
			}
			using (LinearGradientBrush brush = new LinearGradientBrush(r, top, bottom, 90f))
			{
				e.Graphics.FillRectangle(brush, r);
			}
			if (Image != null)
			{
				Rectangle imageRect = new Rectangle(r.X + (r.Width - Image.Width) / 2, r.Y + 2, Image.Width, Image.Height);
				if (Enabled)
					e.Graphics.DrawImage(Image, imageRect);
				else
					ControlPaint.DrawImageDisabled(e.Graphics, Image, imageRect.X, imageRect.Y, BackColor);
			}
			TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? ForeColor : ThemedSystemColors.GrayText,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom | TextFormatFlags.SingleLine);
			if (_hover)
			{
				using (Pen pen = new Pen(ThemedSystemColors.ControlDark))
				{
					e.Graphics.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
				}
			}
		}
	}
}
