// Stand-in for GpsViewNET's MapShape: a GpsShapeNET shape drawn as a filled polygon, with a
// marker (NodeTemplate) at each node.
using System.Drawing;
using GpsShapeNET;

namespace GpsViewNET
{
	public class MapShape : DrawObject
	{
		public Shape Shape;
		public Brush Background;
		public Pen Border;
		public Ellipse NodeTemplate;

		private System.Drawing.Point[] Points()
		{
			System.Drawing.Point[] points = new System.Drawing.Point[Shape.NodeCount];
			for (int i = 0; i < points.Length; i++)
			{
				Shape.NodeIndex = i;
				Point p = _map.Position2Point(Shape.Position);
				points[i] = new System.Drawing.Point(p.X, p.Y);
			}
			return points;
		}

		internal override bool Contains(Point p)
		{
			System.Drawing.Point[] points = Points();
			if (points.Length < 3)
				return false;
			using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
			{
				path.AddPolygon(points);
				return path.IsVisible(p.X, p.Y);
			}
		}

		internal override void Draw(Graphics g)
		{
			System.Drawing.Point[] points = Points();
			if (points.Length > 2)
			{
				Brush = Background;
				Pen = Border;
				using (System.Drawing.Brush b = Background == null ? null : Background.Make())
					if (b != null) g.FillPolygon(b, points);
				if (Border != null)
					using (System.Drawing.Pen pen = Border.Make()) g.DrawPolygon(pen, points);
			}
			if (NodeTemplate != null)
				foreach (System.Drawing.Point p in points)
				{
					System.Drawing.Rectangle r = new System.Drawing.Rectangle(p.X - NodeTemplate.Width / 2, p.Y - NodeTemplate.Height / 2, NodeTemplate.Width, NodeTemplate.Height);
					using (System.Drawing.Brush b = NodeTemplate.Brush == null ? null : NodeTemplate.Brush.Make())
						if (b != null) g.FillEllipse(b, r);
				}
		}
	}

	public partial class Map
	{
		public MapShape NewMapShape(Shape shape)
		{
			MapShape ms = new MapShape();
			ms.Shape = shape;
			return Add(ms);
		}
	}
}
