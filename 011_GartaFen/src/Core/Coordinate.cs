using System.Xml.Serialization;

namespace GartaFen.Core
{
	/// <summary>
	/// A point on a place: grid easting and northing, or longitude and latitude, as X and Y.
	/// </summary>
	public class Coordinate
	{
		public delegate void CoordinateEventHandler(Coordinate point);

		private double _x;
		private double _y;

		public Coordinate()
		{
		}

		public Coordinate(double x, double y)
		{
			_x = x;
			_y = y;
		}

		public Coordinate(Coordinate other) : this(other.X, other.Y)
		{
		}

		[XmlAttribute]
		public double X
		{
			get { return _x; }
			set { _x = value; }
		}

		[XmlAttribute]
		public double Y
		{
			get { return _y; }
			set { _y = value; }
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", _x, _y);
		}
	}
}
