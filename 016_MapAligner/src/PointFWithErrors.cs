using System.Xml.Serialization;

namespace MapAligner
{
	/// <summary>
	/// A point (in grid space or pixels) with the standard deviation of each coordinate.
	/// </summary>
	public class PointFWithErrors
	{
		private double _x, _y, _sDevX, _sDevY;

		public PointFWithErrors()
		{
		}

		public PointFWithErrors(double x, double y, double sDevX, double sDevY)
		{
			_x = x;
			_y = y;
			_sDevX = sDevX;
			_sDevY = sDevY;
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

		[XmlAttribute]
		public double SDevX
		{
			get { return _sDevX; }
			set { _sDevX = value; }
		}

		[XmlAttribute]
		public double SDevY
		{
			get { return _sDevY; }
			set { _sDevY = value; }
		}
	}
}
