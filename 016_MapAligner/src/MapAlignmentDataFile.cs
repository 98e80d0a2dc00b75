using System.Collections;
using GpsToolsNET;

namespace MapAligner
{
	/// <summary>
	/// The .MAD file saved beside a map image: its aligned points, grid and country, and where the
	/// image's four corners lie in the grid.
	/// </summary>
	public class MapAlignmentDataFile
	{
		private ArrayList _dataPoints = new ArrayList();
		private string _mapFileName = "";
		private Grid _mapGrid;
		private string _country = "";
		private PointFWithErrors _topLeft, _topRight, _bottomLeft, _bottomRight;

		public ArrayList DataPoints
		{
			get { return _dataPoints; }
			set { _dataPoints = value; }
		}

		public string MapFileName
		{
			get { return _mapFileName; }
			set { _mapFileName = value; }
		}

		public Grid MapGrid
		{
			get { return _mapGrid; }
			set { _mapGrid = value; }
		}

		public string Country
		{
			get { return _country; }
			set { _country = value; }
		}

		public PointFWithErrors TopLeftOfImageInGridSpace
		{
			get { return _topLeft; }
			set { _topLeft = value; }
		}

		public PointFWithErrors TopRightOfImageInGridSpace
		{
			get { return _topRight; }
			set { _topRight = value; }
		}

		public PointFWithErrors BottomLeftOfImageInGridSpace
		{
			get { return _bottomLeft; }
			set { _bottomLeft = value; }
		}

		public PointFWithErrors BottomRightOfImageInGridSpace
		{
			get { return _bottomRight; }
			set { _bottomRight = value; }
		}
	}
}
