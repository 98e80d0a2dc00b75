using System.Collections;
using GartaFen.Attributes.Type;

namespace MapAligner
{
	/// <summary>
	/// A point marked on the map (PixelSpace_point) and where the GPS put it (GridSpace_point: the
	/// average of the readings in the map's grid, with their deviations). ScriptTerm lets GartaFen's
	/// XmlSerializer read it back by its short name from the data file's point list; the readings
	/// themselves are not saved.
	/// </summary>
	[ScriptTerm]
	public class AlignPoint
	{
		private PointI _pixelSpace_point = new PointI();
		private PointFWithErrors _gridSpace_point = new PointFWithErrors();
		private ArrayList _northings = new ArrayList();
		private ArrayList _eastings = new ArrayList();
		private int _noOfReadings;

		public PointI PixelSpace_point
		{
			get { return _pixelSpace_point; }
			set { _pixelSpace_point = value; }
		}

		public PointFWithErrors GridSpace_point
		{
			get { return _gridSpace_point; }
			set { _gridSpace_point = value; }
		}

		public ArrayList Northings
		{
			get { return _northings; }
		}

		public ArrayList Eastings
		{
			get { return _eastings; }
		}

		public int noOfReadings
		{
			get { return _noOfReadings; }
			set { _noOfReadings = value; }
		}
	}
}
