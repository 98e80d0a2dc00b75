using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.EditorLib.Controls
{
	/// <summary>
	/// A label of fixed width that grows or shrinks in height to show all its text, wrapped.
	/// </summary>
	public class VerticalResizeLabel : Label
	{
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			FitHeight();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			FitHeight();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			FitHeight();
		}

		private void FitHeight()
		{
			int width = Math.Max(Width - Padding.Horizontal, 1);
			Size text = TextRenderer.MeasureText(Text, Font, new Size(width, int.MaxValue), TextFormatFlags.WordBreak);
			int height = text.Height + Padding.Vertical;
			if (Height != height)
				Height = height;
		}
	}
}
