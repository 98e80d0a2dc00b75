using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace GartaFen.EditorLib.ColorToolbar
{
	/// <summary>
	/// A toolbar button painted with its Style: its normal, hover, pressed and selected (focused)
	/// gradients, frames and text colour.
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
			bool selected = Focused;
			Color first = _style.BackColor1, second = _style.BackColor2;
			bool border = _style.BorderNormal;
			Color borderColor = _style.BorderNormalColor;
			if (pressed)
			{
				first = _style.ClickColor1;
				second = _style.ClickColor2;
			}
			else if (selected)
			{
				first = _hover ? _style.SelectedHoverColor1 : _style.SelectedColor1;
				second = _hover ? _style.SelectedHoverColor2 : _style.SelectedColor2;
			}
			else if (_hover)
			{
				first = _style.HoverColor1;
				second = _style.HoverColor2;
			}
			if (selected && _style.BorderSelected)
			{
				border = true;
				borderColor = _style.BorderSelectedColor;
			}
			else if (_hover && _style.BorderHover)
			{
				border = true;
				borderColor = _style.BorderHoverColor;
			}
			using (LinearGradientBrush brush = new LinearGradientBrush(r, first, second, _style.GradientMode))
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
			e.Graphics.TextRenderingHint = _style.TextQuality == Enums.TextRendering.Antialias ? TextRenderingHint.AntiAliasGridFit
				: _style.TextQuality == Enums.TextRendering.ClearType ? TextRenderingHint.ClearTypeGridFit : TextRenderingHint.SystemDefault;
			Color textColor = !Enabled ? ThemedSystemColors.GrayText : _hover ? _style.HoverForeColor : ForeColor;
			using (SolidBrush textBrush = new SolidBrush(textColor))
			using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far, FormatFlags = StringFormatFlags.NoWrap })
			{
				e.Graphics.DrawString(Text, Font, textBrush, r, format);
			}
			if (border)
			{
				using (Pen pen = new Pen(borderColor))
				{
					e.Graphics.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
				}
			}
		}
	}
}
