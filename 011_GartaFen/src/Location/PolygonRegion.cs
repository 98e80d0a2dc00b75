using System.ComponentModel;
using System.Xml.Serialization;
using GartaFen.Attributes.Type;
using GartaFen.Core;

namespace GartaFen.Location
{
	/// <summary>
	/// A region bounded by a polygon of grid coordinates.
	/// </summary>
	[ProjectIcon("polygonregion.gif", "polygonregion32.gif"), Description("A region with any number of corners")]
	public class PolygonRegion : BaseRegion, IRedrawOnZoom
	{
		private CoordinateCollection _points = new CoordinateCollection();

		public PolygonRegion()
		{
			_name = "PolygonRegion01";
		}

		[Browsable(false)]
		[XmlArrayItem(typeof(Coordinate))]
		public CoordinateCollection Points
		{
			get { return _points; }
			set { _points = value; Refresh(); UpdateLocation(_lastPosition); }
		}

		/// <summary>
		/// The mean of the corners.
		/// </summary>
		[Browsable(false)]
		public override Coordinate Center
		{
			get
			{
				if (_points.Count == 0)
					return _center;
				double x = 0, y = 0;
				foreach (Coordinate c in _points) { x += c.X; y += c.Y; }
				return new Coordinate(x / _points.Count, y / _points.Count);
			}
		}

		/// <summary>
		/// Bounding box first, then the even-odd rule: a ray from the point crosses the edges an
		/// odd number of times when the point is inside.
		/// </summary>
		public override void UpdateLocation(Coordinate point)
		{
			bool inside = BoundingBoxObject.IsPointInside(point);
			if (inside)
			{
				inside = false;
				for (int i = 0, j = _points.Count - 1; i < _points.Count; j = i++)
				{
					Coordinate a = _points[i], b = _points[j];
					if ((a.Y > point.Y) != (b.Y > point.Y)
						&& point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
						inside = !inside;
				}
			}
			base.UpdateLocation(point);
			this.Status = inside ? States.InsideRegion : States.OutsideRegion;
		}

		protected override void Refresh()
		{
			if (_points.Count > 0)
			{
				BoundingBoxObject.BottomLeft.X = BoundingBoxObject.TopRight.X = _points[0].X;
				BoundingBoxObject.BottomLeft.Y = BoundingBoxObject.TopRight.Y = _points[0].Y;
				foreach (Coordinate c in _points)
				{
					BoundingBoxObject.BottomLeft.X = System.Math.Min(BoundingBoxObject.BottomLeft.X, c.X);
					BoundingBoxObject.BottomLeft.Y = System.Math.Min(BoundingBoxObject.BottomLeft.Y, c.Y);
					BoundingBoxObject.TopRight.X = System.Math.Max(BoundingBoxObject.TopRight.X, c.X);
					BoundingBoxObject.TopRight.Y = System.Math.Max(BoundingBoxObject.TopRight.Y, c.Y);
				}
			}
			base.Refresh();
		}
	}
}
