using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.EditorLib.Tooltip
{
	/// <summary>
	/// The tooltip window of MenuTooltipper: a borderless window that shows its Text and sizes
	/// itself to it. It is shown and hidden by its handle, without taking the focus from the menu.
	/// </summary>
	public class MenuTooltip : Form
	{
		private const int _padding = 4;

		public MenuTooltip()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
			TopMost = true;
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Size size = TextRenderer.MeasureText(Text, Font);
			ClientSize = new Size(size.Width + 2 * _padding, size.Height + 2 * _padding);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawRectangle(SystemPens.InfoText, 0, 0, Width - 1, Height - 1);
			TextRenderer.DrawText(e.Graphics, Text, Font, new Point(_padding, _padding), ForeColor);
		}
	}
}
