using System;

namespace GpsToolsNET
{
	/// <summary>
	/// An ellipsoid: semi-major axis in metres and squared eccentricity.
	/// </summary>
	internal struct gtEllipsoid
	{
		public double semiMajorAxis, e2;
	}

	/// <summary>
	/// A datum: its ellipsoid and the seven-parameter shift from it to WGS 84 (position vector
	/// rotations in radians, scale in parts per million).
	/// </summary>
	internal struct gtDatum
	{
		public double deltaX, deltaY, deltaZ, rotX, rotY, rotZ, scaleFactor;
	}

	/// <summary>
	/// A grid: its projection (the Algorithm enum), datum index and parameters, angles in radians.
	/// </summary>
	internal struct gtGrid
	{
		public short algorithm, datum_inx;
		public double false_easting, false_northing, latitude_sp1, latitude_sp2, latitude_of_origin, longitude_of_origin, scaleFactor;
	}

	internal partial class gtDatumCalc
	{
		const double DEG = Math.PI / 180.0, SEC = DEG / 3600.0, FT = 0.3048006096012192;

		// a and 1/f of the ellipsoids the datums use.
		static readonly double[,] s_ellipsoids = {
			{ 6378137, 298.257223563 }, { 6378137, 298.257222101 }, { 6377563.396, 299.3249646 },
			{ 6377340.189, 299.3249646 }, { 6377397.155, 299.1528128 }, { 6378388, 297 },
			{ 6378135, 298.26 }, { 6378160, 298.25 }, { 6378249.2, 293.4660212936269 },
			{ 6378206.4, 294.978698214 }, { 6377492.018, 299.1528128 } };

		// Per Datum value 1..27: ellipsoid, dX, dY, dZ (m), rX, rY, rZ (arc seconds), scale (ppm),
		// the published shifts to WGS 84.
		static readonly double[,] s_datums = {
			{ 0, 0, 0, 0, 0, 0, 0, 0 },											// WGS 84
			{ 1, 0, 0, 0, 0, 0, 0, 0 },											// ETRS 89
			{ 2, 446.448, -125.157, 542.06, 0.15, 0.247, 0.842, -20.489 },		// OSGB 36
			{ 4, 674.374, 15.056, 405.346, 0, 0, 0, 0 },						// CH 1903+
			{ 4, 414.1, 41.3, 603.1, -0.855, 2.141, -7.023, 0 },				// RT 90
			{ 3, 482.5, -130.6, 564.6, -1.042, -0.214, -0.631, 8.15 },			// Ireland 65
			{ 5, -96.062, -82.428, -121.753, 4.801, 0.345, -1.376, 1.496 },		// KKJ (Finland, Hayford)
			{ 5, -189.681, 18.3463, -42.7695, -0.33746, -3.09264, 2.53861, 0.4598 },	// LUREF
			{ 6, 0, 0, 4.5, 0, 0, 0.554, 0.2263 },								// WGS 72
			{ 7, -117.763, -51.51, 139.061, 0.292, 0.443, 0.277, -0.191 },		// AGD 84
			{ 1, 0, 0, 0, 0, 0, 0, 0 },											// GDA 94
			{ 4, 577.326, 90.129, 463.919, 5.137, 1.474, 5.297, 2.4232 },		// MGI
			{ 5, 59.47, -5.04, 187.44, 0.47, -0.1, 1.024, -4.5993 },			// NZGD 49
			{ 1, 0, 0, 0, 0, 0, 0, 0 },											// NZGD 2000
			{ 8, -168, -60, 320, 0, 0, 0, 0 },									// NTF
			{ 5, -106.869, 52.2978, -103.724, 0.3366, -0.457, 1.8422, -1.2747 },	// BD 72
			{ 5, -87, -98, -121, 0, 0, 0, 0 },									// ED 50
			{ 4, 598.1, 73.7, 418.2, 0.202, 0.045, -2.455, 6.7 },				// DHDN (Rauenberg)
			{ 1, 0, 0, 0, 0, 0, 0, 0 },											// NAD 83
			{ 9, -5, 135, 172, 0, 0, 0, 0 },									// NAD 27 Alaska
			{ 9, -9, 161, 179, 0, 0, 0, 0 },									// NAD 27 East
			{ 9, -8, 160, 176, 0, 0, 0, 0 },									// NAD 27 CONUS
			{ 9, -8, 159, 175, 0, 0, 0, 0 },									// NAD 27 West
			{ 4, 565.417, 50.3319, 465.552, -0.398957, 0.343988, -1.8774, 4.0725 },	// Amersfoort
			{ 5, -104.1, -49.1, -9.9, 0.971, -2.917, 0.714, -11.68 },			// Rome 40
			{ 10, 278.3, 93, 474.5, 7.889, 0.05, -6.61, 6.21 },					// NGO 48
			{ 5, -81.0703, -89.3603, -115.7526, 0.48488, 0.02436, 0.41321, -0.540645 } };	// ED 50 Denmark

		// Per Grid value 1..51: algorithm, datum, latitude and longitude of origin (degrees), scale,
		// false easting and northing (m), standard parallels (degrees). Algorithm 0 marks the grids
		// worked out in code: UTM (a zone per 6 degrees), DHDN (3 degrees), State Plane (a table),
		// NZMG (a series) and the Danish and Linköping systems (none published; not converted).
		static readonly double[,] s_grids = {
			{ 0, 1, 0, 0, 0.9996, 500000, 0, 0, 0 },							// UTM north
			{ 0, 1, 0, 0, 0.9996, 500000, 10000000, 0, 0 },						// UTM south
			{ 3, 3, 49, -2, 0.9996012717, 400000, -100000, 0, 0 },				// British grid
			{ 3, 6, 53.5, -8, 1.000035, 200000, 250000, 0, 0 },					// Irish grid
			{ 3, 2, 53.5, -8, 0.99982, 600000, 750000, 0, 0 },					// Irish ITM
			{ 1, 5, 0, 15.808277777778, 1, 1500000, 0, 0, 0 },					// RT 90 2.5 gon V
			{ 2, 4, 46.952405555556, 7.439583333333, 1, 600000, 200000, 0, 0 },	// Swiss LV03
			{ 2, 4, 46.952405555556, 7.439583333333, 1, 2600000, 1200000, 0, 0 },	// Swiss LV95
			{ 1, 7, 0, 21, 1, 1500000, 0, 0, 0 },								// KKJ zone 1
			{ 1, 7, 0, 24, 1, 2500000, 0, 0, 0 },								// KKJ zone 2
			{ 1, 7, 0, 27, 1, 3500000, 0, 0, 0 },								// KKJ zone 3
			{ 1, 7, 0, 30, 1, 4500000, 0, 0, 0 },								// KKJ zone 4
			{ 0, 2, 0, 0, 0.9996, 500000, 0, 0, 0 },							// UTM ETRS 89
			{ 3, 8, 49.833333333333, 6.166666666667, 1, 80000, 100000, 0, 0 },	// Luxembourg
			{ 0, 10, 0, 0, 0.9996, 500000, 10000000, 0, 0 },					// UTM AMG 84
			{ 0, 11, 0, 0, 0.9996, 500000, 10000000, 0, 0 },					// UTM MGA 94
			{ 3, 12, 0, 10.333333333333, 1, 150000, -5000000, 0, 0 },			// Austria M28
			{ 3, 12, 0, 13.333333333333, 1, 450000, -5000000, 0, 0 },			// Austria M31
			{ 3, 12, 0, 16.333333333333, 1, 750000, -5000000, 0, 0 },			// Austria M34
			{ 3, 14, 0, 173, 0.9996, 1600000, 10000000, 0, 0 },					// NZTM
			{ 0, 13, -41, 173, 1, 2510000, 6023150, 0, 0 },						// NZMG
			{ 5, 16, 90, 4.367486666667, 1, 150000.013, 5400088.438, 51.166667233333, 49.833333900000 },	// Belgian Lambert 72
			{ 7, 15, 49.5, 2.337229166667, 0.99987734, 600000, 200000, 0, 0 },	// Lambert I
			{ 7, 15, 46.8, 2.337229166667, 0.99987742, 600000, 200000, 0, 0 },	// Lambert II
			{ 7, 15, 44.1, 2.337229166667, 0.9998775, 600000, 200000, 0, 0 },	// Lambert III
			{ 7, 15, 42.165, 2.337229166667, 0.99994471, 234.358, 185861.369, 0, 0 },	// Lambert IV
			{ 5, 2, 46.5, 3, 1, 700000, 6600000, 49, 44 },						// Lambert 93 (RGF 93)
			{ 0, 17, 0, 0, 0.9996, 500000, 0, 0, 0 },							// UTM ED 50
			{ 0, 18, 0, 0, 1, 500000, 0, 0, 0 },								// DHDN Gauss-Krüger
			{ 0, 22, 0, 0, 0, 0, 0, 0, 0 },										// State Plane 1927
			{ 0, 19, 0, 0, 0, 0, 0, 0, 0 },										// State Plane 1983
			{ 0, 22, 0, 0, 0.9996, 500000, 0, 0, 0 },							// UTM NAD 27
			{ 0, 19, 0, 0, 0.9996, 500000, 0, 0, 0 },							// UTM NAD 83
			{ 8, 24, 52.156160555556, 5.387638888889, 0.9999079, 155000, 463000, 0, 0 },	// Dutch RD
			{ 3, 25, 0, 9, 0.9996, 1500000, 0, 0, 0 },							// Gauss-Boaga west
			{ 3, 25, 0, 15, 0.9996, 2520000, 0, 0, 0 },							// Gauss-Boaga east
			{ 3, 26, 58, 6.05625, 1, 0, 0, 0, 0 },								// NGO 48 zone I
			{ 3, 26, 58, 8.389583333333, 1, 0, 0, 0, 0 },						// NGO 48 zone II
			{ 3, 26, 58, 10.722916666667, 1, 0, 0, 0, 0 },						// NGO 48 zone III
			{ 3, 26, 58, 13.222916666667, 1, 0, 0, 0, 0 },						// NGO 48 zone IV
			{ 3, 26, 58, 16.889583333333, 1, 0, 0, 0, 0 },						// NGO 48 zone V
			{ 3, 26, 58, 20.889583333333, 1, 0, 0, 0, 0 },						// NGO 48 zone VI
			{ 3, 26, 58, 24.889583333333, 1, 0, 0, 0, 0 },						// NGO 48 zone VII
			{ 3, 26, 58, 29.05625, 1, 0, 0, 0, 0 },								// NGO 48 zone VIII
			{ 7, 15, 46.8, 2.337229166667, 0.99987742, 600000, 2200000, 0, 0 },	// Lambert II étendu
			{ 5, 2, 46.5, 3, 1, 600000, 600000, 45.898918964419, 47.696014502038 },	// Lambert grand champ
			{ 0, 27, 0, 0, 0.9996, 500000, 0, 0, 0 },							// UTM ED 50 Denmark
			{ 0, 27, 0, 0, 0, 0, 0, 0, 0 },										// System 34
			{ 0, 27, 0, 0, 0, 0, 0, 0, 0 },										// System 45
			{ 0, 5, 0, 0, 0, 0, 0, 0, 0 },										// Linköping
			{ 1, 5, 0, 13.558277777778, 1, 1500000, 0, 0, 0 } };				// RT 90 5 gon V

		// State Plane zones: code, algorithm, latitude and longitude of origin, scale, false easting
		// and northing (metres), standard parallels.
		static readonly double[,] s_spcs83 = {
			{ 101, 3, 30.5, -85.833333333333, 0.99996, 200000, 0, 0, 0 },							// Alabama East
			{ 403, 5, 36.5, -120.5, 1, 2000000, 500000, 38.433333333333, 37.066666666667 },			// California III
			{ 502, 5, 37.833333333333, -105.5, 1, 914401.8289, 304800.6096, 39.75, 38.45 },			// Colorado Central
			{ 3104, 5, 40.166666666667, -74, 1, 300000, 0, 41.033333333333, 40.666666666667 },		// New York Long Island
			{ 4203, 5, 29.666666666667, -100.333333333333, 1, 700000, 3000000, 31.883333333333, 30.116666666667 } };	// Texas Central
		static readonly double[,] s_spcs27 = {
			{ 101, 3, 30.5, -85.833333333333, 0.99996, 500000 * FT, 0, 0, 0 },
			{ 403, 5, 36.5, -120.5, 1, 2000000 * FT, 0, 38.433333333333, 37.066666666667 },
			{ 502, 5, 37.833333333333, -105.5, 1, 2000000 * FT, 0, 39.75, 38.45 },
			{ 3104, 5, 40.5, -74, 1, 2000000 * FT, 100000 * FT, 41.033333333333, 40.666666666667 },
			{ 4203, 5, 29.666666666667, -100.333333333333, 1, 2000000 * FT, 0, 31.883333333333, 30.116666666667 } };

		public gtDatumCalc()
		{
			datumInx = (short)Datum.WGS_84;
			m_last_zone_num = -1;
		}

		/// <summary>
		/// Converts latitude, longitude and altitude from datum from into datum to, which becomes
		/// this calculation's datum.
		/// </summary>
		public void ShiftDatum(short from, short to)
		{
			m_shift(from, to, ref latitude, ref longitude, ref altitude);
			datumInx = to;
		}

		public short GetSpcs83Inx(short zone) => m_find_zone(s_spcs83, zone);

		public short GetSpcs27Inx(short zone) => m_find_zone(s_spcs27, zone);

		private static short m_find_zone(double[,] table, short zone)
		{
			for (short i = 0; i < table.GetLength(0); i++)
				if (table[i, 0] == zone)
					return i;
			return -1;
		}

		/// <summary>
		/// The zone as text: the UTM zone with its latitude band, e.g. "32U", or the zone number;
		/// empty for grids without zones. The caller releases it.
		/// </summary>
		public gtString GetZoneStr()
		{
			if (m_zone_str == null || m_last_zone_num != zoneNum)
			{
				if (m_zone_str != null && m_zone_str.ReleaseObject() == 0)
					m_zone_str.__dtor();
				string z = zoneNum == 0 ? "" : zoneNum.ToString();
				if (zoneNum != 0 && m_is_utm() && Math.Abs(latitude) <= 84 * DEG)
					z += "CDEFGHJKLMNPQRSTUVWXX"[(int)((latitude / DEG + 80) / 8)];
				m_zone_str = new gtString(z);
				m_last_zone_num = zoneNum;
			}
			m_zone_str.AddReference();
			return m_zone_str;
		}

		/// <summary>
		/// Easting and northing from latitude, longitude and altitude, through the grid's datum.
		/// </summary>
		public unsafe void CalcGrid()
		{
			if (m_err_num != 0)
				m_clear_err0();
			gtGrid g;
			if (!m_get_grid(true, &g))
				return;
			double lat = latitude, lon = longitude, h = altitude;
			m_shift(datumInx, g.datum_inx, ref lat, ref lon, ref h);
			gtEllipsoid el;
			gtDatum d;
			m_get_datum(g.datum_inx, &el, &d);
			if (gridInx == (short)Grid.NZMG)
				gtNzmg.Forward(lat, lon, out northing, out easting);
			else
				m_project(&g, &el, lat, lon, out easting, out northing);
		}

		/// <summary>
		/// Latitude and longitude in this datum from easting and northing.
		/// </summary>
		public unsafe void CalcLongLat()
		{
			if (m_err_num != 0)
				m_clear_err0();
			gtGrid g;
			if (!m_get_grid(false, &g))
				return;
			gtEllipsoid el;
			gtDatum d;
			m_get_datum(g.datum_inx, &el, &d);
			double lat, lon, h = altitude;
			if (gridInx == (short)Grid.NZMG)
				gtNzmg.Inverse(northing, easting, out lat, out lon);
			else
				m_unproject(&g, &el, easting, northing, out lat, out lon);
			m_shift(g.datum_inx, datumInx, ref lat, ref lon, ref h);
			latitude = lat;
			longitude = lon;
		}

		private bool m_is_utm()
		{
			return gridInx > 0 && gridInx < 52 && s_grids[gridInx - 1, 0] == 0 && s_grids[gridInx - 1, 4] == 0.9996;
		}

		/// <summary>
		/// Fills g for the current grid and zone. from_lonlat picks the zone from the longitude when
		/// the grid has zones and none is fixed.
		/// </summary>
		private unsafe bool m_get_grid(bool from_lonlat, gtGrid* g)
		{
			if (gridInx == (short)Grid.CUSTOM_GRID)
			{
				gtCustomGrid cg = GetCustomGrid();
				m_from_custom_grid(cg, g);
				if (cg.ReleaseObject() == 0)
					cg.__dtor();
				// A custom grid on the custom datum uses its own one, here index 29.
				if (g->datum_inx == (short)Datum.CUSTOM_DATUM)
					g->datum_inx = 29;
				return true;
			}
			if (gridInx < 1 || gridInx > 51 || gridInx == (short)Grid.SYSTEM_34 || gridInx == (short)Grid.SYSTEM_45 || gridInx == (short)Grid.SWEDEN_LINKOPING)
			{
				m_set_err(10003, Module.ERRMSG_UNKNOWN_GRID);
				return false;
			}
			double[,] t = s_grids;
			int row = gridInx - 1;
			if (gridInx == (short)Grid.SPCS_27 || gridInx == (short)Grid.SPCS_83)
			{
				t = gridInx == (short)Grid.SPCS_27 ? s_spcs27 : s_spcs83;
				row = m_find_zone(t, zoneNum);
				if (row < 0)
				{
					m_set_err(10003, Module.ERRMSG_INVALID_ZONE);
					return false;
				}
			}
			g->algorithm = (short)t[row, 1 - (t == s_grids ? 1 : 0)];
			g->datum_inx = (short)s_grids[gridInx - 1, 1];
			g->latitude_of_origin = t[row, 2] * DEG;
			g->longitude_of_origin = t[row, 3] * DEG;
			g->scaleFactor = t[row, 4];
			g->false_easting = t[row, 5];
			g->false_northing = t[row, 6];
			g->latitude_sp1 = t[row, 7] * DEG;
			g->latitude_sp2 = t[row, 8] * DEG;
			if (g->algorithm == 0 && gridInx != (short)Grid.NZMG)
			{
				// UTM and Gauss-Krüger: the zone follows the longitude unless one is fixed.
				bool gk = gridInx == (short)Grid.DHDN;
				double lon = longitude / DEG;
				if (fixed_utm_zone != 0)
					zoneNum = fixed_utm_zone;
				else if (from_lonlat || zoneNum == 0)
					zoneNum = (short)(gk ? Math.Floor(lon / 3.0 + 0.5) : Math.Floor((lon + 180.0) / 6.0) % 60 + 1);
				g->algorithm = (short)Algorithm.TRANSVERSE_MERCATOR;
				g->longitude_of_origin = (gk ? zoneNum * 3.0 : zoneNum * 6.0 - 183.0) * DEG;
				if (gk)
					g->false_easting = zoneNum * 1000000.0 + 500000.0;
			}
			return true;
		}

		private unsafe void m_get_datum(short inx, gtEllipsoid* el, gtDatum* d)
		{
			if (inx >= (short)Datum.CUSTOM_DATUM)
			{
				gtCustomGrid cg = inx > (short)Datum.CUSTOM_DATUM ? GetCustomGrid() : null;
				gtCustomDatum cd = cg != null ? cg.GetCustomDatum() : GetCustomDatum();
				m_from_custom_datum(cd, el, d);
				if (cd.ReleaseObject() == 0)
					cd.__dtor();
				if (cg != null && cg.ReleaseObject() == 0)
					cg.__dtor();
				return;
			}
			if (inx < 1 || inx > 27)
				inx = 1;
			int e = (int)s_datums[inx - 1, 0];
			double f = 1.0 / s_ellipsoids[e, 1];
			el->semiMajorAxis = s_ellipsoids[e, 0];
			el->e2 = f * (2.0 - f);
			d->deltaX = s_datums[inx - 1, 1];
			d->deltaY = s_datums[inx - 1, 2];
			d->deltaZ = s_datums[inx - 1, 3];
			d->rotX = s_datums[inx - 1, 4] * SEC;
			d->rotY = s_datums[inx - 1, 5] * SEC;
			d->rotZ = s_datums[inx - 1, 6] * SEC;
			d->scaleFactor = s_datums[inx - 1, 7];
		}

		/// <summary>
		/// Moves a point from one datum to another through WGS 84 (geocentric Helmert shifts).
		/// </summary>
		private unsafe void m_shift(short from, short to, ref double lat, ref double lon, ref double h)
		{
			if (from == to && from < (short)Datum.CUSTOM_DATUM)
				return;
			gtEllipsoid el;
			gtDatum d;
			m_get_datum(from, &el, &d);
			double x, y, z;
			m_to_xyz(&el, lat, lon, h, out x, out y, out z);
			m_helmert(&d, 1, ref x, ref y, ref z);
			m_get_datum(to, &el, &d);
			m_helmert(&d, -1, ref x, ref y, ref z);
			m_from_xyz(&el, x, y, z, out lat, out lon, out h);
		}

		/// <summary>
		/// sign 1 applies the shift to WGS 84; sign -1 undoes it exactly.
		/// </summary>
		private static unsafe void m_helmert(gtDatum* d, int sign, ref double x, ref double y, ref double z)
		{
			double s = 1.0 + d->scaleFactor * 1e-6, rx = d->rotX, ry = d->rotY, rz = d->rotZ;
			double[,] m = { { s, -s * rz, s * ry }, { s * rz, s, -s * rx }, { -s * ry, s * rx, s } };
			if (sign > 0)
			{
				double x1 = d->deltaX + m[0, 0] * x + m[0, 1] * y + m[0, 2] * z;
				double y1 = d->deltaY + m[1, 0] * x + m[1, 1] * y + m[1, 2] * z;
				z = d->deltaZ + m[2, 0] * x + m[2, 1] * y + m[2, 2] * z;
				x = x1; y = y1;
				return;
			}
			// Cramer's rule on m v = p - delta.
			double[] p = { x - d->deltaX, y - d->deltaY, z - d->deltaZ }, v = new double[3];
			double det = m_det(m, null, -1);
			for (int i = 0; i < 3; i++)
				v[i] = m_det(m, p, i) / det;
			x = v[0]; y = v[1]; z = v[2];
		}

		private static double m_det(double[,] m, double[] col, int c)
		{
			Func<int, int, double> a = (r, k) => k == c ? col[r] : m[r, k];
			return a(0, 0) * (a(1, 1) * a(2, 2) - a(1, 2) * a(2, 1)) - a(0, 1) * (a(1, 0) * a(2, 2) - a(1, 2) * a(2, 0)) + a(0, 2) * (a(1, 0) * a(2, 1) - a(1, 1) * a(2, 0));
		}

		private static unsafe void m_to_xyz(gtEllipsoid* el, double lat, double lon, double h, out double x, out double y, out double z)
		{
			double sin = Math.Sin(lat), n = el->semiMajorAxis / Math.Sqrt(1.0 - el->e2 * sin * sin);
			x = (n + h) * Math.Cos(lat) * Math.Cos(lon);
			y = (n + h) * Math.Cos(lat) * Math.Sin(lon);
			z = (n * (1.0 - el->e2) + h) * sin;
		}

		private static unsafe void m_from_xyz(gtEllipsoid* el, double x, double y, double z, out double lat, out double lon, out double h)
		{
			double p = Math.Sqrt(x * x + y * y), e2 = el->e2, n = el->semiMajorAxis;
			lon = Math.Atan2(y, x);
			lat = Math.Atan2(z, p * (1.0 - e2));
			h = 0;
			for (int i = 0; i < 10; i++)
			{
				double sin = Math.Sin(lat);
				n = el->semiMajorAxis / Math.Sqrt(1.0 - e2 * sin * sin);
				h = p / Math.Cos(lat) - n;
				lat = Math.Atan2(z, p * (1.0 - e2 * n / (n + h)));
			}
		}

		private unsafe void m_project(gtGrid* g, gtEllipsoid* el, double lat, double lon, out double e, out double n)
		{
			double a = el->semiMajorAxis, e2 = el->e2, ecc = Math.Sqrt(e2), k0 = g->scaleFactor;
			double lat0 = g->latitude_of_origin, dlon = lon - g->longitude_of_origin;
			switch (g->algorithm)
			{
				case (short)Algorithm.LAMBERT_1SP:
				case (short)Algorithm.LAMBERT_2SP:
				{
					double nn, f, rho0;
					m_lambert_consts(g, el, out nn, out f, out rho0);
					double rho = a * f * Math.Pow(m_lambert_t(lat, ecc), nn), th = nn * dlon;
					e = g->false_easting + rho * Math.Sin(th);
					n = g->false_northing + rho0 - rho * Math.Cos(th);
					return;
				}
				case (short)Algorithm.STEREOGRAPHIC:
				{
					double r, nn, c, chi0;
					m_stereo_consts(g, el, out r, out nn, out c, out chi0);
					double sin = Math.Sin(lat), w = c * Math.Pow((1 + sin) / (1 - sin) * Math.Pow((1 - ecc * sin) / (1 + ecc * sin), ecc), nn);
					double chi = Math.Asin((w - 1) / (w + 1)), l = nn * dlon;
					double b = 1 + Math.Sin(chi) * Math.Sin(chi0) + Math.Cos(chi) * Math.Cos(chi0) * Math.Cos(l);
					e = g->false_easting + 2 * r * k0 * Math.Cos(chi) * Math.Sin(l) / b;
					n = g->false_northing + 2 * r * k0 * (Math.Sin(chi) * Math.Cos(chi0) - Math.Cos(chi) * Math.Sin(chi0) * Math.Cos(l)) / b;
					return;
				}
				case (short)Algorithm.OBLIQUE_MERCATOR:
				{
					double r, alpha, b0, k;
					m_oblique_consts(g, el, out r, out alpha, out b0, out k);
					double sin = Math.Sin(lat);
					double s = alpha * Math.Log(Math.Tan(Math.PI / 4 + lat / 2)) - alpha * ecc / 2 * Math.Log((1 + ecc * sin) / (1 - ecc * sin)) + k;
					double b = 2 * (Math.Atan(Math.Exp(s)) - Math.PI / 4), l = alpha * dlon;
					double l1 = Math.Atan(Math.Sin(l) / (Math.Sin(b0) * Math.Tan(b) + Math.Cos(b0) * Math.Cos(l)));
					double b1 = Math.Asin(Math.Cos(b0) * Math.Sin(b) - Math.Sin(b0) * Math.Cos(b) * Math.Cos(l));
					e = g->false_easting + r * k0 * l1;
					n = g->false_northing + r * k0 / 2 * Math.Log((1 + Math.Sin(b1)) / (1 - Math.Sin(b1)));
					return;
				}
				default:
				{
					// Transverse Mercator (also Gauss-Krüger), Snyder's series.
					double ep2 = e2 / (1 - e2), sin = Math.Sin(lat), cos = Math.Cos(lat);
					double nu = a / Math.Sqrt(1 - e2 * sin * sin), t = Math.Tan(lat) * Math.Tan(lat), c = ep2 * cos * cos, aa = dlon * cos;
					double m = m_transverse_M(lat, e2, a) - m_transverse_M(lat0, e2, a);
					e = g->false_easting + k0 * nu * (aa + (1 - t + c) * aa * aa * aa / 6 + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(aa, 5) / 120);
					n = g->false_northing + k0 * (m + nu * Math.Tan(lat) * (aa * aa / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(aa, 4) / 24 + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(aa, 6) / 720));
					return;
				}
			}
		}

		private unsafe void m_unproject(gtGrid* g, gtEllipsoid* el, double e, double n, out double lat, out double lon)
		{
			double a = el->semiMajorAxis, e2 = el->e2, ecc = Math.Sqrt(e2), k0 = g->scaleFactor;
			double x = e - g->false_easting, y = n - g->false_northing, lon0 = g->longitude_of_origin;
			switch (g->algorithm)
			{
				case (short)Algorithm.LAMBERT_1SP:
				case (short)Algorithm.LAMBERT_2SP:
				{
					double nn, f, rho0;
					m_lambert_consts(g, el, out nn, out f, out rho0);
					double sg = Math.Sign(nn), rho = sg * Math.Sqrt(x * x + (rho0 - y) * (rho0 - y));
					double t = Math.Pow(rho / (a * f), 1 / nn), th = Math.Atan2(sg * x, sg * (rho0 - y));
					lon = th / nn + lon0;
					lat = Math.PI / 2 - 2 * Math.Atan(t);
					for (int i = 0; i < 10; i++)
						lat = Math.PI / 2 - 2 * Math.Atan(t * Math.Pow((1 - ecc * Math.Sin(lat)) / (1 + ecc * Math.Sin(lat)), ecc / 2));
					return;
				}
				case (short)Algorithm.STEREOGRAPHIC:
				{
					double r, nn, c, chi0;
					m_stereo_consts(g, el, out r, out nn, out c, out chi0);
					double gg = 2 * r * k0 * Math.Tan(Math.PI / 4 - chi0 / 2), h = 4 * r * k0 * Math.Tan(chi0) + gg;
					double i1 = Math.Atan(x / (h + y)), j = Math.Atan(x / (gg - y)) - i1;
					double chi = chi0 + 2 * Math.Atan((y - x * Math.Tan(j / 2)) / (2 * r * k0));
					lon = (j + 2 * i1) / nn + lon0;
					double psi = 0.5 * Math.Log((1 + Math.Sin(chi)) / (c * (1 - Math.Sin(chi)))) / nn;
					lat = 2 * Math.Atan(Math.Exp(psi)) - Math.PI / 2;
					for (int i = 0; i < 10; i++)
					{
						double sin = Math.Sin(lat);
						double psi_i = Math.Log(Math.Tan(lat / 2 + Math.PI / 4) * Math.Pow((1 - ecc * sin) / (1 + ecc * sin), ecc / 2));
						lat = lat - (psi_i - psi) * Math.Cos(lat) * (1 - e2 * sin * sin) / (1 - e2);
					}
					return;
				}
				case (short)Algorithm.OBLIQUE_MERCATOR:
				{
					double r, alpha, b0, k;
					m_oblique_consts(g, el, out r, out alpha, out b0, out k);
					double l1 = x / (r * k0), b1 = 2 * (Math.Atan(Math.Exp(y / (r * k0))) - Math.PI / 4);
					double b = Math.Asin(Math.Cos(b0) * Math.Sin(b1) + Math.Sin(b0) * Math.Cos(b1) * Math.Cos(l1));
					double l = Math.Atan(Math.Sin(l1) / (Math.Cos(b0) * Math.Cos(l1) - Math.Sin(b0) * Math.Tan(b1)));
					lon = lon0 + l / alpha;
					lat = b;
					for (int i = 0; i < 10; i++)
					{
						double s = (Math.Log(Math.Tan(Math.PI / 4 + b / 2)) - k) / alpha + ecc * Math.Log(Math.Tan(Math.PI / 4 + Math.Asin(ecc * Math.Sin(lat)) / 2));
						lat = 2 * Math.Atan(Math.Exp(s)) - Math.PI / 2;
					}
					return;
				}
				default:
				{
					double ep2 = e2 / (1 - e2), sq = Math.Sqrt(1 - e2), e1 = (1 - sq) / (1 + sq);
					double m = m_transverse_M(g->latitude_of_origin, e2, a) + y / k0;
					double mu = m / (a * (1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256));
					double p = mu + (3 * e1 / 2 - 27 * Math.Pow(e1, 3) / 32) * Math.Sin(2 * mu) + (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
						+ 151 * Math.Pow(e1, 3) / 96 * Math.Sin(6 * mu) + 1097 * Math.Pow(e1, 4) / 512 * Math.Sin(8 * mu);
					double sin = Math.Sin(p), cos = Math.Cos(p), c1 = ep2 * cos * cos, t1 = Math.Tan(p) * Math.Tan(p);
					double n1 = a / Math.Sqrt(1 - e2 * sin * sin), r1 = a * (1 - e2) / Math.Pow(1 - e2 * sin * sin, 1.5), d = x / (n1 * k0);
					lat = p - n1 * Math.Tan(p) / r1 * (d * d / 2 - (5 + 3 * t1 + 10 * c1 - 4 * c1 * c1 - 9 * ep2) * Math.Pow(d, 4) / 24
						+ (61 + 90 * t1 + 298 * c1 + 45 * t1 * t1 - 252 * ep2 - 3 * c1 * c1) * Math.Pow(d, 6) / 720);
					lon = lon0 + (d - (1 + 2 * t1 + c1) * d * d * d / 6 + (5 - 2 * c1 + 28 * t1 - 3 * c1 * c1 + 8 * ep2 + 24 * t1 * t1) * Math.Pow(d, 5) / 120) / cos;
					return;
				}
			}
		}

		private unsafe void m_lambert_consts(gtGrid* g, gtEllipsoid* el, out double n, out double f, out double rho0)
		{
			double ecc = Math.Sqrt(el->e2), lat0 = g->latitude_of_origin, t0 = m_lambert_t(lat0, ecc), k = 1;
			if (g->algorithm == (short)Algorithm.LAMBERT_1SP)
			{
				n = Math.Sin(lat0);
				f = m_lambert_m(lat0, el->e2) / (n * Math.Pow(t0, n));
				k = g->scaleFactor;
			}
			else
			{
				double m1 = m_lambert_m(g->latitude_sp1, el->e2), m2 = m_lambert_m(g->latitude_sp2, el->e2);
				double t1 = m_lambert_t(g->latitude_sp1, ecc), t2 = m_lambert_t(g->latitude_sp2, ecc);
				n = (Math.Log(m1) - Math.Log(m2)) / (Math.Log(t1) - Math.Log(t2));
				f = m1 / (n * Math.Pow(t1, n));
			}
			f *= k;
			rho0 = el->semiMajorAxis * f * Math.Pow(t0, n);
		}

		private unsafe void m_stereo_consts(gtGrid* g, gtEllipsoid* el, out double r, out double n, out double c, out double chi0)
		{
			double e2 = el->e2, ecc = Math.Sqrt(e2), lat0 = g->latitude_of_origin, sin0 = Math.Sin(lat0);
			double rho0 = el->semiMajorAxis * (1 - e2) / Math.Pow(1 - e2 * sin0 * sin0, 1.5), nu0 = el->semiMajorAxis / Math.Sqrt(1 - e2 * sin0 * sin0);
			r = Math.Sqrt(rho0 * nu0);
			n = Math.Sqrt(1 + e2 * Math.Pow(Math.Cos(lat0), 4) / (1 - e2));
			double w1 = Math.Pow((1 + sin0) / (1 - sin0) * Math.Pow((1 - ecc * sin0) / (1 + ecc * sin0), ecc), n), sinchi = (w1 - 1) / (w1 + 1);
			c = (n + sin0) * (1 - sinchi) / ((n - sin0) * (1 + sinchi));
			double w2 = c * w1;
			chi0 = Math.Asin((w2 - 1) / (w2 + 1));
		}

		private unsafe void m_oblique_consts(gtGrid* g, gtEllipsoid* el, out double r, out double alpha, out double b0, out double k)
		{
			double e2 = el->e2, ecc = Math.Sqrt(e2), lat0 = g->latitude_of_origin, sin0 = Math.Sin(lat0);
			r = el->semiMajorAxis * Math.Sqrt(1 - e2) / (1 - e2 * sin0 * sin0);
			alpha = Math.Sqrt(1 + e2 / (1 - e2) * Math.Pow(Math.Cos(lat0), 4));
			b0 = Math.Asin(sin0 / alpha);
			k = Math.Log(Math.Tan(Math.PI / 4 + b0 / 2)) - alpha * Math.Log(Math.Tan(Math.PI / 4 + lat0 / 2)) + alpha * ecc / 2 * Math.Log((1 + ecc * sin0) / (1 - ecc * sin0));
		}
	}
}
