// Stand-in for GpsViewNET's drawing objects (points, pens, brushes, fonts, ellipses, rectangles,
// labels and icons) as the map control draws them with System.Drawing.
using System;
using System.Drawing;
using System.Windows.Forms;
using GpsToolsNET;

namespace GpsViewNET
{
	public delegate void OnMouseDown(MouseButtons Button, short Shift, Position objPosition, Point objPoint);
	public delegate void OnMouseUp(MouseButtons Button, short Shift, Position objPosition, Point objPoint);
	public delegate void OnMouseMove(MouseButtons Button, short Shift, Position objPosition, Point objPoint);
	public delegate void OnObjectDown(MouseButtons Button, short Shift, Position objPosition, Point objPoint, IDrawObject objDrawObject);

	/// <summary>A pixel of the whole map at the current zoom.</summary>
	public class Point
	{
		public int X;
		public int Y;
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
	}

	public class Pen
	{
		public short Red, Green, Blue;
		public int Width = 1;
		internal System.Drawing.Pen Make() { return new System.Drawing.Pen(System.Drawing.Color.FromArgb(Red, Green, Blue), Width); }
	}

	public class Brush
	{
		public short Red, Green, Blue;
		public bool Transparent;
		public Brush() { }
		public Brush(short red, short green, short blue) { Red = red; Green = green; Blue = blue; }
		internal System.Drawing.Brush Make() { return Transparent ? null : new SolidBrush(System.Drawing.Color.FromArgb(Red, Green, Blue)); }
	}

	public class TextFont
	{
		public Pen Color = new Pen();
		public bool Bold;
		public string Face = "Arial";
		public int Size = 8;
	}

	public interface IDrawObject
	{
		int ID { get; }
		string ObjectType { get; }
	}

	/// <summary>An object drawn at a position of the map, shifted by OffsetX/OffsetY pixels.</summary>
	public abstract class DrawObject : IDrawObject
	{
		internal Map _map;
		internal int _id;
		public int ID { get { return _id; } }
		public string ObjectType { get { return GetType().Name; } }
		public Position Position;
		public int OffsetX, OffsetY;
		public Brush Brush;
		public Pen Pen;

		/// <summary>The bounds in pixels of the whole map.</summary>
		internal virtual System.Drawing.Rectangle Bounds()
		{
			Point p = _map.Position2Point(Position);
			return new System.Drawing.Rectangle(p.X + OffsetX, p.Y + OffsetY, 1, 1);
		}

		internal virtual bool Contains(Point p)
		{
			return Position != null && Bounds().Contains(p.X, p.Y);
		}

		internal abstract void Draw(Graphics g);

		protected void Fill(Graphics g, System.Drawing.Rectangle r, bool ellipse)
		{
			using (System.Drawing.Brush b = Brush == null ? null : Brush.Make())
				if (b != null) { if (ellipse) g.FillEllipse(b, r); else g.FillRectangle(b, r); }
			if (Pen != null)
				using (System.Drawing.Pen p = Pen.Make()) { if (ellipse) g.DrawEllipse(p, r); else g.DrawRectangle(p, r); }
		}
	}

	/// <summary>An ellipse of Width by Height pixels centred on Position.</summary>
	public class Ellipse : DrawObject
	{
		public int Width = 10, Height = 10;
		internal override System.Drawing.Rectangle Bounds()
		{
			Point p = _map.Position2Point(Position);
			return new System.Drawing.Rectangle(p.X + OffsetX - Width / 2, p.Y + OffsetY - Height / 2, Width, Height);
		}
		internal override void Draw(Graphics g) { if (Position != null) Fill(g, Bounds(), true); }
	}

	/// <summary>A rectangle between two corner positions.</summary>
	public class Rectangle : DrawObject
	{
		public Position Position1, Position2;
		internal override System.Drawing.Rectangle Bounds()
		{
			Point a = _map.Position2Point(Position1), b = _map.Position2Point(Position2);
			return System.Drawing.Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X) + 1, Math.Max(a.Y, b.Y) + 1);
		}
		internal override bool Contains(Point p) { return Position1 != null && Position2 != null && Bounds().Contains(p.X, p.Y); }
		internal override void Draw(Graphics g) { if (Position1 != null && Position2 != null) Fill(g, Bounds(), false); }
	}

	/// <summary>A text on a filled box, its top left corner at Position.</summary>
	public class Label : DrawObject
	{
		public string Text = "";
		public TextFont TextFont = new TextFont();
		private Font Font() { return new Font(TextFont.Face, TextFont.Size, TextFont.Bold ? FontStyle.Bold : FontStyle.Regular); }
		internal override System.Drawing.Rectangle Bounds()
		{
			Point p = _map.Position2Point(Position);
			using (Font f = Font())
			{
				Size s = TextRenderer.MeasureText(Text, f);
				return new System.Drawing.Rectangle(p.X + OffsetX, p.Y + OffsetY, s.Width, s.Height);
			}
		}
		internal override void Draw(Graphics g)
		{
			if (Position == null) return;
			System.Drawing.Rectangle r = Bounds();
			Fill(g, r, false);
			using (Font f = Font())
			using (SolidBrush b = new SolidBrush(System.Drawing.Color.FromArgb(TextFont.Color.Red, TextFont.Color.Green, TextFont.Color.Blue)))
				g.DrawString(Text, f, b, r.X, r.Y);
		}
	}

	/// <summary>An image of the map library, its top left corner at Position.</summary>
	public class Icon : DrawObject
	{
		internal Image Image;
		internal override System.Drawing.Rectangle Bounds()
		{
			Point p = _map.Position2Point(Position);
			return new System.Drawing.Rectangle(p.X + OffsetX, p.Y + OffsetY, Image.Width, Image.Height);
		}
		internal override void Draw(Graphics g) { if (Position != null) g.DrawImage(Image, Bounds()); }
	}

	/// <summary>A map image of the library and its georeference.</summary>
	public class MapData
	{
		public string Name;
		internal Image Image;
		internal Grid Grid;
		internal double X0, Y0, UnitsPerPixel;
		public Point Size { get { return new Point(Image.Width, Image.Height); } }
	}
}
