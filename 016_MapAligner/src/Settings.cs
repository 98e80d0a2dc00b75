using GpsToolsNET;

namespace MapAligner
{
	/// <summary>
	/// The map's grid and country and the GPS port, kept in Settings.xml beside the program.
	/// fromMad (not saved) tells that the grid and country came from a loaded data file.
	/// </summary>
	public class Settings
	{
		private Grid _mapGrid = Grid.UTM_NORTH;
		private string _country = "International";
		private int _portNumber;

		public bool fromMad;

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

		public int PortNumber
		{
			get { return _portNumber; }
			set { _portNumber = value; }
		}
	}
}
