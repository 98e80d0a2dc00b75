namespace GartaFen.Core
{
	/// <summary>
	/// One satellite in view, as a GSV sentence reports it.
	/// </summary>
	public class GpsSatInfo
	{
		private readonly int _prn;
		private readonly double _snr;
		private readonly double _azimuth;
		private readonly double _elevation;

		public GpsSatInfo(int prn, double snr, double azimuth, double elevation)
		{
			_prn = prn;
			_snr = snr;
			_azimuth = azimuth;
			_elevation = elevation;
		}

		public int Prn { get { return _prn; } }
		public double Snr { get { return _snr; } }
		public double Azimuth { get { return _azimuth; } }
		public double Elevation { get { return _elevation; } }
	}
}
