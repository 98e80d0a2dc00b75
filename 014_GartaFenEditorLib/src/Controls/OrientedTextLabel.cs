using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.EditorLib.Controls
{
	/// <summary>
	/// A label whose text is turned by RotationAngle degrees about its centre (-90 reads bottom to
	/// top). TextAlign places the turned text along the label's length.
	/// </summary>
	public class OrientedTextLabel : Label
	{
		private float _rotationAngle;

		public float RotationAngle
		{
			get { return _rotationAngle; }
			set { _rotationAngle = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			SizeF size = g.MeasureString(Text, Font);
			double radians = _rotationAngle * Math.PI / 180;
			// Length of the label along the text's direction, so alignment works when turned.
			float length = (float)Math.Abs(Width * Math.Cos(radians) + Height * Math.Sin(radians));
			float x;
			switch (TextAlign)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					x = -length / 2;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x = length / 2 - size.Width;
					break;
				default:
					x = -size.Width / 2;
					break;
			}
			g.TranslateTransform(Width / 2f, Height / 2f);
			g.RotateTransform(_rotationAngle);
			using (SolidBrush brush = new SolidBrush(ForeColor))
			{
				g.DrawString(Text, Font, brush, x, -size.Height / 2);
			}
			g.ResetTransform();
		}
	}
}
