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
			{ 101, 3, 30.5, -85.833333333333, 0.99996, 200000, 0, 0, 0 },	// Alabama East
			{ 102, 3, 30, -87.5, 0.999933333, 600000, 0, 0, 0 },	// Alabama West
			{ 201, 3, 31, -110.166666666667, 0.9999, 213360, 0, 0, 0 },	// Arizona East
			{ 202, 3, 31, -111.916666666667, 0.9999, 213360, 0, 0, 0 },	// Arizona Central
			{ 203, 3, 31, -113.75, 0.999933333, 213360, 0, 0, 0 },	// Arizona West
			{ 301, 5, 34.333333333333, -92, 1, 400000, 0, 36.233333333333, 34.933333333333 },	// Arkansas North
			{ 302, 5, 32.666666666667, -92, 1, 400000, 400000, 34.766666666667, 33.3 },	// Arkansas South
			{ 401, 5, 39.333333333333, -122, 1, 2000000, 500000, 41.666666666667, 40 },	// California 1
			{ 402, 5, 37.666666666667, -122, 1, 2000000, 500000, 39.833333333333, 38.333333333333 },	// California 2
			{ 403, 5, 36.5, -120.5, 1, 2000000, 500000, 38.433333333333, 37.066666666667 },	// California 3
			{ 404, 5, 35.333333333333, -119, 1, 2000000, 500000, 37.25, 36 },	// California 4
			{ 405, 5, 33.5, -118, 1, 2000000, 500000, 35.466666666667, 34.033333333333 },	// California 5
			{ 406, 5, 32.166666666667, -116.25, 1, 2000000, 500000, 33.883333333333, 32.783333333333 },	// California 6
			{ 501, 5, 39.333333333333, -105.5, 1, 914401.8289, 304800.6096, 40.783333333333, 39.716666666667 },	// Colorado North
			{ 502, 5, 37.833333333333, -105.5, 1, 914401.8289, 304800.6096, 39.75, 38.45 },	// Colorado Central
			{ 503, 5, 36.666666666667, -105.5, 1, 914401.8289, 304800.6096, 38.433333333333, 37.233333333333 },	// Colorado South
			{ 600, 5, 40.833333333333, -72.75, 1, 304800.6096, 152400.3048, 41.866666666667, 41.2 },	// Connecticut
			{ 700, 3, 38, -75.416666666667, 0.999995, 200000, 0, 0, 0 },	// Delaware
			{ 901, 3, 24.333333333333, -81, 0.999941177, 200000, 0, 0, 0 },	// Florida East
			{ 902, 3, 24.333333333333, -82, 0.999941177, 200000, 0, 0, 0 },	// Florida West
			{ 903, 5, 29, -84.5, 1, 600000, 0, 30.75, 29.583333333333 },	// Florida North
			{ 1001, 3, 30, -82.166666666667, 0.9999, 200000, 0, 0, 0 },	// Georgia East
			{ 1002, 3, 30, -84.166666666667, 0.9999, 700000, 0, 0, 0 },	// Georgia West
			{ 1101, 3, 41.666666666667, -112.166666666667, 0.999947368, 200000, 0, 0, 0 },	// Idaho East
			{ 1102, 3, 41.666666666667, -114, 0.999947368, 500000, 0, 0, 0 },	// Idaho Central
			{ 1103, 3, 41.666666666667, -115.75, 0.999933333, 800000, 0, 0, 0 },	// Idaho West
			{ 1201, 3, 36.666666666667, -88.333333333333, 0.999975, 300000, 0, 0, 0 },	// Illinois East
			{ 1202, 3, 36.666666666667, -90.166666666667, 0.999941177, 700000, 0, 0, 0 },	// Illinois West
			{ 1301, 3, 37.5, -85.666666666667, 0.999966667, 100000, 250000, 0, 0 },	// Indiana East
			{ 1302, 3, 37.5, -87.083333333333, 0.999966667, 900000, 250000, 0, 0 },	// Indiana West
			{ 1401, 5, 41.5, -93.5, 1, 1500000, 1000000, 43.266666666667, 42.066666666667 },	// Iowa North
			{ 1402, 5, 40, -93.5, 1, 500000, 0, 41.783333333333, 40.616666666667 },	// Iowa South
			{ 1501, 5, 38.333333333333, -98, 1, 400000, 0, 39.783333333333, 38.716666666667 },	// Kansas North
			{ 1502, 5, 36.666666666667, -98.5, 1, 400000, 400000, 38.566666666667, 37.266666666667 },	// Kansas South
			{ 1600, 5, 36.333333333333, -85.75, 1, 1500000, 1000000, 37.083333333333, 38.666666666667 },	// Kentucky Single
			{ 1601, 5, 37.5, -84.25, 1, 500000, 0, 37.966666666667, 38.966666666667 },	// Kentucky North
			{ 1602, 5, 36.333333333333, -85.75, 1, 500000, 500000, 37.933333333333, 36.733333333333 },	// Kentucky South
			{ 1701, 5, 30.5, -92.5, 1, 1000000, 0, 32.666666666667, 31.166666666667 },	// Louisiana North
			{ 1702, 5, 28.5, -91.333333333333, 1, 1000000, 0, 30.7, 29.3 },	// Louisiana South
			{ 1703, 5, 25.5, -91.333333333333, 1, 1000000, 0, 27.833333333333, 26.166666666667 },	// Louisiana Offshore
			{ 1801, 3, 43.666666666667, -68.5, 0.9999, 300000, 0, 0, 0 },	// Maine East
			{ 1802, 3, 42.833333333333, -70.166666666667, 0.999966667, 900000, 0, 0, 0 },	// Maine West
			{ 1900, 5, 37.666666666667, -77, 1, 400000, 0, 39.45, 38.3 },	// Maryland
			{ 2001, 5, 41, -71.5, 1, 200000, 750000, 42.683333333333, 41.716666666667 },	// Massachusetts Mainland
			{ 2002, 5, 41, -70.5, 1, 500000, 0, 41.483333333333, 41.283333333333 },	// Massachusetts Island
			{ 2111, 5, 44.783333333333, -87, 1, 8000000, 0, 47.083333333333, 45.483333333333 },	// Michigan North
			{ 2112, 5, 43.316666666667, -84.366666666667, 1, 6000000, 0, 45.7, 44.183333333333 },	// Michigan Central
			{ 2113, 5, 41.5, -84.366666666667, 1, 4000000, 0, 43.666666666667, 42.1 },	// Michigan South
			{ 2201, 5, 46.5, -93.1, 1, 800000, 100000, 48.633333333333, 47.033333333333 },	// Minnesota North
			{ 2202, 5, 45, -94.25, 1, 800000, 100000, 47.05, 45.616666666667 },	// Minnesota Central
			{ 2203, 5, 43, -94, 1, 800000, 100000, 45.216666666667, 43.783333333333 },	// Minnesota South
			{ 2301, 3, 29.5, -88.833333333333, 0.99995, 300000, 0, 0, 0 },	// Mississippi East
			{ 2302, 3, 29.5, -90.333333333333, 0.99995, 700000, 0, 0, 0 },	// Mississippi West
			{ 2401, 3, 35.833333333333, -90.5, 0.999933333, 250000, 0, 0, 0 },	// Missouri East
			{ 2402, 3, 35.833333333333, -92.5, 0.999933333, 500000, 0, 0, 0 },	// Missouri Central
			{ 2403, 3, 36.166666666667, -94.5, 0.999941177, 850000, 0, 0, 0 },	// Missouri West
			{ 2500, 5, 44.25, -109.5, 1, 600000, 0, 49, 45 },	// Montana
			{ 2600, 5, 39.833333333333, -100, 1, 500000, 0, 43, 40 },	// Nebraska
			{ 2701, 3, 34.75, -115.583333333333, 0.9999, 200000, 8000000, 0, 0 },	// Nevada East
			{ 2702, 3, 34.75, -116.666666666667, 0.9999, 500000, 6000000, 0, 0 },	// Nevada Central
			{ 2703, 3, 34.75, -118.583333333333, 0.9999, 800000, 4000000, 0, 0 },	// Nevada West
			{ 2800, 3, 42.5, -71.666666666667, 0.999966667, 300000, 0, 0, 0 },	// New Hampshire
			{ 2900, 3, 38.833333333333, -74.5, 0.9999, 150000, 0, 0, 0 },	// New Jersey
			{ 3001, 3, 31, -104.333333333333, 0.999909091, 165000, 0, 0, 0 },	// New Mexico East
			{ 3002, 3, 31, -106.25, 0.9999, 500000, 0, 0, 0 },	// New Mexico Central
			{ 3003, 3, 31, -107.833333333333, 0.999916667, 830000, 0, 0, 0 },	// New Mexico West
			{ 3101, 3, 38.833333333333, -74.5, 0.9999, 150000, 0, 0, 0 },	// New York East
			{ 3102, 3, 40, -76.583333333333, 0.9999375, 250000, 0, 0, 0 },	// New York Central
			{ 3103, 3, 40, -78.583333333333, 0.9999375, 350000, 0, 0, 0 },	// New York West
			{ 3104, 5, 40.166666666667, -74, 1, 300000, 0, 41.033333333333, 40.666666666667 },	// New York Long Island
			{ 3200, 5, 33.75, -79, 1, 609601.22, 0, 36.166666666667, 34.333333333333 },	// North Carolina
			{ 3301, 5, 47, -100.5, 1, 600000, 0, 48.733333333333, 47.433333333333 },	// North Dakota North
			{ 3302, 5, 45.666666666667, -100.5, 1, 600000, 0, 47.483333333333, 46.183333333333 },	// North Dakota South
			{ 3401, 5, 39.666666666667, -82.5, 1, 600000, 0, 41.7, 40.433333333333 },	// Ohio North
			{ 3402, 5, 38, -82.5, 1, 600000, 0, 40.033333333333, 38.733333333333 },	// Ohio South
			{ 3501, 5, 35, -98, 1, 600000, 0, 36.766666666667, 35.566666666667 },	// Oklahoma North
			{ 3502, 5, 33.333333333333, -98, 1, 600000, 0, 35.233333333333, 33.933333333333 },	// Oklahoma South
			{ 3601, 5, 43.666666666667, -120.5, 1, 2500000, 0, 46, 44.333333333333 },	// Oregon North
			{ 3602, 5, 41.666666666667, -120.5, 1, 1500000, 0, 44, 42.333333333333 },	// Oregon South
			{ 3701, 5, 40.166666666667, -77.75, 1, 600000, 0, 41.95, 40.883333333333 },	// Pennsylvania North
			{ 3702, 5, 39.333333333333, -77.75, 1, 600000, 0, 40.966666666667, 39.933333333333 },	// Pennsylvania South
			{ 3800, 3, 41.083333333333, -71.5, 0.99999375, 100000, 0, 0, 0 },	// Rhode Island
			{ 3900, 5, 31.833333333333, -81, 1, 609600, 0, 34.833333333333, 32.5 },	// South Carolina
			{ 4001, 5, 43.833333333333, -100, 1, 600000, 0, 45.683333333333, 44.416666666667 },	// South Dakota North
			{ 4002, 5, 42.333333333333, -100.333333333333, 1, 600000, 0, 44.4, 42.833333333333 },	// South Dakota South
			{ 4100, 5, 34.333333333333, -86, 1, 600000, 0, 36.416666666667, 35.25 },	// Tennessee
			{ 4201, 5, 34, -101.5, 1, 200000, 1000000, 36.183333333333, 34.65 },	// Texas North
			{ 4202, 5, 31.666666666667, -98.5, 1, 600000, 2000000, 33.966666666667, 32.133333333333 },	// Texas North Central
			{ 4203, 5, 29.666666666667, -100.333333333333, 1, 700000, 3000000, 31.883333333333, 30.116666666667 },	// Texas Central
			{ 4204, 5, 27.833333333333, -99, 1, 600000, 4000000, 30.283333333333, 28.383333333333 },	// Texas South Central
			{ 4205, 5, 25.666666666667, -98.5, 1, 300000, 5000000, 27.833333333333, 26.166666666667 },	// Texas South
			{ 4301, 5, 40.333333333333, -111.5, 1, 500000, 1000000, 41.783333333333, 40.716666666667 },	// Utah North
			{ 4302, 5, 38.333333333333, -111.5, 1, 500000, 2000000, 40.65, 39.016666666667 },	// Utah Central
			{ 4303, 5, 36.666666666667, -111.5, 1, 500000, 3000000, 38.35, 37.216666666667 },	// Utah South
			{ 4400, 3, 42.5, -72.5, 0.999964286, 500000, 0, 0, 0 },	// Vermont
			{ 4501, 5, 37.666666666667, -78.5, 1, 3500000, 2000000, 39.2, 38.033333333333 },	// Virginia North
			{ 4502, 5, 36.333333333333, -78.5, 1, 3500000, 1000000, 37.966666666667, 36.766666666667 },	// Virginia South
			{ 4601, 5, 47, -120.833333333333, 1, 500000, 0, 48.733333333333, 47.5 },	// Washington North
			{ 4602, 5, 45.333333333333, -120.5, 1, 500000, 0, 47.333333333333, 45.833333333333 },	// Washington South
			{ 4701, 5, 38.5, -79.5, 1, 600000, 0, 40.25, 39 },	// West Virginia North
			{ 4702, 5, 37, -81, 1, 600000, 0, 38.883333333333, 37.483333333333 },	// West Virginia South
			{ 4801, 5, 45.166666666667, -90, 1, 600000, 0, 46.766666666667, 45.566666666667 },	// Wisconsin North
			{ 4802, 5, 43.833333333333, -90, 1, 600000, 0, 45.5, 44.25 },	// Wisconsin Central
			{ 4803, 5, 42, -90, 1, 600000, 0, 44.066666666667, 42.733333333333 },	// Wisconsin South
			{ 4901, 3, 40.5, -105.166666666667, 0.9999375, 200000, 0, 0, 0 },	// Wyoming East
			{ 4902, 3, 40.5, -107.333333333333, 0.9999375, 400000, 100000, 0, 0 },	// Wyoming East Central
			{ 4903, 3, 40.5, -108.75, 0.9999375, 600000, 0, 0, 0 },	// Wyoming West Central
			{ 4904, 3, 40.5, -110.083333333333, 0.9999375, 800000, 100000, 0, 0 },	// Wyoming West
			{ 5002, 3, 54, -142, 0.9999, 500000, 0, 0, 0 },	// Alaska 2
			{ 5003, 3, 54, -146, 0.9999, 500000, 0, 0, 0 },	// Alaska 3
			{ 5004, 3, 54, -150, 0.9999, 500000, 0, 0, 0 },	// Alaska 4
			{ 5005, 3, 54, -154, 0.9999, 500000, 0, 0, 0 },	// Alaska 5
			{ 5006, 3, 54, -158, 0.9999, 500000, 0, 0, 0 },	// Alaska 6
			{ 5007, 3, 54, -162, 0.9999, 500000, 0, 0, 0 },	// Alaska 7
			{ 5008, 3, 54, -166, 0.9999, 500000, 0, 0, 0 },	// Alaska 8
			{ 5009, 3, 54, -170, 0.9999, 500000, 0, 0, 0 },	// Alaska 9
			{ 5010, 5, 51, -176, 1, 1000000, 0, 53.833333333333, 51.833333333333 },	// Alaska 10
			{ 5101, 3, 18.833333333333, -155.5, 0.999966667, 500000, 0, 0, 0 },	// Hawaii 1
			{ 5102, 3, 20.333333333333, -156.666666666667, 0.999966667, 500000, 0, 0, 0 },	// Hawaii 2
			{ 5103, 3, 21.166666666667, -158, 0.99999, 500000, 0, 0, 0 },	// Hawaii 3
			{ 5104, 3, 21.833333333333, -159.5, 0.99999, 500000, 0, 0, 0 },	// Hawaii 4
			{ 5105, 3, 21.666666666667, -160.166666666667, 1, 500000, 0, 0, 0 },	// Hawaii 5
			{ 5200, 5, 17.833333333333, -66.433333333333, 1, 200000, 200000, 18.433333333333, 18.033333333333 } };	// Puerto Rico & Virgin Islands
		static readonly double[,] s_spcs27 = {
			{ 101, 3, 30.5, -85.833333333333, 0.99996, 500000 * FT, 0, 0, 0 },
			{ 102, 3, 30, -87.5, 0.999933333, 500000 * FT, 0, 0, 0 },
			{ 301, 5, 34.333333333333, -92, 1, 2000000 * FT, 0, 36.233333333333, 34.933333333333 },
			{ 302, 5, 32.666666666667, -92, 1, 2000000 * FT, 0, 34.766666666667, 33.3 },
			{ 401, 5, 39.333333333333, -122, 1, 2000000 * FT, 0, 41.666666666667, 40 },
			{ 402, 5, 37.666666666667, -122, 1, 2000000 * FT, 0, 39.833333333333, 38.333333333333 },
			{ 403, 5, 36.5, -120.5, 1, 2000000 * FT, 0, 38.433333333333, 37.066666666667 },
			{ 404, 5, 35.333333333333, -119, 1, 2000000 * FT, 0, 37.25, 36 },
			{ 405, 5, 33.5, -118, 1, 2000000 * FT, 0, 35.466666666667, 34.033333333333 },
			{ 406, 5, 32.166666666667, -116.25, 1, 2000000 * FT, 0, 33.883333333333, 32.783333333333 },
			{ 408, 5, 34.133333333333, -118.333333333333, 1, 4186692.58 * FT, 4160926.74 * FT, 34.416666666667, 33.866666666667 },
			{ 501, 5, 39.333333333333, -105.5, 1, 2000000 * FT, 0, 39.716666666667, 40.783333333333 },
			{ 502, 5, 37.833333333333, -105.5, 1, 2000000 * FT, 0, 39.75, 38.45 },
			{ 503, 5, 36.666666666667, -105.5, 1, 2000000 * FT, 0, 38.433333333333, 37.233333333333 },
			{ 600, 5, 40.833333333333, -72.75, 1, 600000 * FT, 0, 41.866666666667, 41.2 },
			{ 700, 3, 38, -75.416666666667, 0.999995, 500000 * FT, 0, 0, 0 },
			{ 901, 3, 24.333333333333, -81, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 902, 3, 24.333333333333, -82, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 903, 5, 29, -84.5, 1, 2000000 * FT, 0, 30.75, 29.583333333333 },
			{ 1001, 3, 30, -82.166666666667, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 1002, 3, 30, -84.166666666667, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 1101, 3, 41.666666666667, -112.166666666667, 0.999947368, 500000 * FT, 0, 0, 0 },
			{ 1102, 3, 41.666666666667, -114, 0.999947368, 500000 * FT, 0, 0, 0 },
			{ 1103, 3, 41.666666666667, -115.75, 0.999933333, 500000 * FT, 0, 0, 0 },
			{ 1201, 3, 36.666666666667, -88.333333333333, 0.999975, 500000 * FT, 0, 0, 0 },
			{ 1202, 3, 36.666666666667, -90.166666666667, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 1301, 3, 37.5, -85.666666666667, 0.999966667, 500000 * FT, 0, 0, 0 },
			{ 1302, 3, 37.5, -87.083333333333, 0.999966667, 500000 * FT, 0, 0, 0 },
			{ 1401, 5, 41.5, -93.5, 1, 2000000 * FT, 0, 43.266666666667, 42.066666666667 },
			{ 1402, 5, 40, -93.5, 1, 2000000 * FT, 0, 41.783333333333, 40.616666666667 },
			{ 1501, 5, 38.333333333333, -98, 1, 2000000 * FT, 0, 39.783333333333, 38.716666666667 },
			{ 1502, 5, 36.666666666667, -98.5, 1, 2000000 * FT, 0, 38.566666666667, 37.266666666667 },
			{ 1601, 5, 37.5, -84.25, 1, 2000000 * FT, 0, 37.966666666667, 38.966666666667 },
			{ 1602, 5, 36.333333333333, -85.75, 1, 2000000 * FT, 0, 36.733333333333, 37.933333333333 },
			{ 1701, 5, 30.666666666667, -92.5, 1, 2000000 * FT, 0, 31.166666666667, 32.666666666667 },
			{ 1702, 5, 28.666666666667, -91.333333333333, 1, 2000000 * FT, 0, 29.3, 30.7 },
			{ 1703, 5, 25.666666666667, -91.333333333333, 1, 2000000 * FT, 0, 27.833333333333, 26.166666666667 },
			{ 1801, 3, 43.833333333333, -68.5, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 1802, 3, 42.833333333333, -70.166666666667, 0.999966667, 500000 * FT, 0, 0, 0 },
			{ 1900, 5, 37.833333333333, -77, 1, 800000 * FT, 0, 38.3, 39.45 },
			{ 2001, 5, 41, -71.5, 1, 600000 * FT, 0, 41.716666666667, 42.683333333333 },
			{ 2002, 5, 41, -70.5, 1, 200000 * FT, 0, 41.283333333333, 41.483333333333 },
			{ 2101, 3, 41.5, -83.666666666667, 0.999942857, 500000 * FT, 0, 0, 0 },
			{ 2102, 3, 41.5, -85.75, 0.999909091, 500000 * FT, 0, 0, 0 },
			{ 2103, 3, 41.5, -88.75, 0.999909091, 500000 * FT, 0, 0, 0 },
			{ 2201, 5, 46.5, -93.1, 1, 2000000 * FT, 0, 47.033333333333, 48.633333333333 },
			{ 2202, 5, 45, -94.25, 1, 2000000 * FT, 0, 45.616666666667, 47.05 },
			{ 2203, 5, 43, -94, 1, 2000000 * FT, 0, 43.783333333333, 45.216666666667 },
			{ 2301, 3, 29.666666666667, -88.833333333333, 0.99996, 500000 * FT, 0, 0, 0 },
			{ 2302, 3, 30.5, -90.333333333333, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 2401, 3, 35.833333333333, -90.5, 0.999933333, 500000 * FT, 0, 0, 0 },
			{ 2402, 3, 35.833333333333, -92.5, 0.999933333, 500000 * FT, 0, 0, 0 },
			{ 2403, 3, 36.166666666667, -94.5, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 2501, 5, 47, -109.5, 1, 2000000 * FT, 0, 48.716666666667, 47.85 },
			{ 2502, 5, 45.833333333333, -109.5, 1, 2000000 * FT, 0, 47.883333333333, 46.45 },
			{ 2503, 5, 44, -109.5, 1, 2000000 * FT, 0, 46.4, 44.866666666667 },
			{ 2601, 5, 41.333333333333, -100, 1, 2000000 * FT, 0, 41.85, 42.816666666667 },
			{ 2602, 5, 39.666666666667, -99.5, 1, 2000000 * FT, 0, 40.283333333333, 41.716666666667 },
			{ 2701, 3, 34.75, -115.583333333333, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 2702, 3, 34.75, -116.666666666667, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 2703, 3, 34.75, -118.583333333333, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 2800, 3, 42.5, -71.666666666667, 0.999966667, 500000 * FT, 0, 0, 0 },
			{ 2900, 3, 38.833333333333, -74.666666666667, 0.999975, 2000000 * FT, 0, 0, 0 },
			{ 3001, 3, 31, -104.333333333333, 0.999909091, 500000 * FT, 0, 0, 0 },
			{ 3002, 3, 31, -106.25, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 3003, 3, 31, -107.833333333333, 0.999916667, 500000 * FT, 0, 0, 0 },
			{ 3101, 3, 40, -74.333333333333, 0.999966667, 500000 * FT, 0, 0, 0 },
			{ 3102, 3, 40, -76.583333333333, 0.9999375, 500000 * FT, 0, 0, 0 },
			{ 3103, 3, 40, -78.583333333333, 0.9999375, 500000 * FT, 0, 0, 0 },
			{ 3200, 5, 33.75, -79, 1, 2000000 * FT, 0, 34.333333333333, 36.166666666667 },
			{ 3301, 5, 47, -100.5, 1, 2000000 * FT, 0, 47.433333333333, 48.733333333333 },
			{ 3302, 5, 45.666666666667, -100.5, 1, 2000000 * FT, 0, 46.183333333333, 47.483333333333 },
			{ 3401, 5, 39.666666666667, -82.5, 1, 2000000 * FT, 0, 40.433333333333, 41.7 },
			{ 3402, 5, 38, -82.5, 1, 2000000 * FT, 0, 38.733333333333, 40.033333333333 },
			{ 3501, 5, 35, -98, 1, 2000000 * FT, 0, 35.566666666667, 36.766666666667 },
			{ 3502, 5, 33.333333333333, -98, 1, 2000000 * FT, 0, 33.933333333333, 35.233333333333 },
			{ 3601, 5, 43.666666666667, -120.5, 1, 2000000 * FT, 0, 44.333333333333, 46 },
			{ 3602, 5, 41.666666666667, -120.5, 1, 2000000 * FT, 0, 42.333333333333, 44 },
			{ 3701, 5, 40.166666666667, -77.75, 1, 2000000 * FT, 0, 40.883333333333, 41.95 },
			{ 3702, 5, 39.333333333333, -77.75, 1, 2000000 * FT, 0, 40.966666666667, 39.933333333333 },
			{ 3800, 3, 41.083333333333, -71.5, 0.9999938, 500000 * FT, 0, 0, 0 },
			{ 3901, 5, 33, -81, 1, 2000000 * FT, 0, 33.766666666667, 34.966666666667 },
			{ 3902, 5, 31.833333333333, -81, 1, 2000000 * FT, 0, 32.333333333333, 33.666666666667 },
			{ 4001, 5, 43.833333333333, -100, 1, 2000000 * FT, 0, 44.416666666667, 45.683333333333 },
			{ 4002, 5, 42.333333333333, -100.333333333333, 1, 2000000 * FT, 0, 42.833333333333, 44.4 },
			{ 4100, 5, 34.666666666667, -86, 1, 2000000 * FT, 100000 * FT, 35.25, 36.416666666667 },
			{ 4201, 5, 34, -101.5, 1, 2000000 * FT, 0, 34.65, 36.183333333333 },
			{ 4202, 5, 31.666666666667, -97.5, 1, 2000000 * FT, 0, 32.133333333333, 33.966666666667 },
			{ 4203, 5, 29.666666666667, -100.333333333333, 1, 2000000 * FT, 0, 30.116666666667, 31.883333333333 },
			{ 4204, 5, 27.833333333333, -99, 1, 2000000 * FT, 0, 28.383333333333, 30.283333333333 },
			{ 4205, 5, 25.666666666667, -98.5, 1, 2000000 * FT, 0, 26.166666666667, 27.833333333333 },
			{ 4301, 5, 40.333333333333, -111.5, 1, 2000000 * FT, 0, 40.716666666667, 41.783333333333 },
			{ 4302, 5, 38.333333333333, -111.5, 1, 2000000 * FT, 0, 39.016666666667, 40.65 },
			{ 4303, 5, 36.666666666667, -111.5, 1, 2000000 * FT, 0, 37.216666666667, 38.35 },
			{ 4400, 3, 42.5, -72.5, 0.999964286, 500000 * FT, 0, 0, 0 },
			{ 4501, 5, 37.666666666667, -78.5, 1, 2000000 * FT, 0, 38.033333333333, 39.2 },
			{ 4502, 5, 36.333333333333, -78.5, 1, 2000000 * FT, 0, 36.766666666667, 37.966666666667 },
			{ 4601, 5, 47, -120.833333333333, 1, 2000000 * FT, 0, 47.5, 48.733333333333 },
			{ 4602, 5, 45.333333333333, -120.5, 1, 2000000 * FT, 0, 45.833333333333, 47.333333333333 },
			{ 4701, 5, 38.5, -79.5, 1, 2000000 * FT, 0, 39, 40.25 },
			{ 4702, 5, 37, -81, 1, 2000000 * FT, 0, 37.483333333333, 38.883333333333 },
			{ 4801, 5, 45.166666666667, -90, 1, 2000000 * FT, 0, 45.566666666667, 46.766666666667 },
			{ 4802, 5, 43.833333333333, -90, 1, 2000000 * FT, 0, 44.25, 45.5 },
			{ 4803, 5, 42, -90, 1, 2000000 * FT, 0, 42.733333333333, 44.066666666667 },
			{ 4901, 3, 40.666666666667, -105.166666666667, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 4902, 3, 40.666666666667, -107.333333333333, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 4903, 3, 40.666666666667, -108.75, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 4904, 3, 40.666666666667, -110.083333333333, 0.999941177, 500000 * FT, 0, 0, 0 },
			{ 5002, 3, 54, -142, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 5003, 3, 54, -146, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 5004, 3, 54, -150, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 5005, 3, 54, -154, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 5006, 3, 54, -158, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 5007, 3, 54, -162, 0.9999, 700000 * FT, 0, 0, 0 },
			{ 5008, 3, 54, -166, 0.9999, 500000 * FT, 0, 0, 0 },
			{ 5009, 3, 54, -170, 0.9999, 600000 * FT, 0, 0, 0 },
			{ 5010, 5, 51, -176, 1, 3000000 * FT, 0, 53.833333333333, 51.833333333333 },
			{ 5101, 3, 18.833333333333, -155.5, 0.999966667, 500000 * FT, 0, 0, 0 },
			{ 5102, 3, 20.333333333333, -156.666666666667, 0.999966667, 500000 * FT, 0, 0, 0 },
			{ 5103, 3, 21.166666666667, -158, 0.99999, 500000 * FT, 0, 0, 0 },
			{ 5104, 3, 21.833333333333, -159.5, 0.99999, 500000 * FT, 0, 0, 0 },
			{ 5105, 3, 21.666666666667, -160.166666666667, 1, 500000 * FT, 0, 0, 0 },
			{ 5201, 5, 17.833333333333, -66.433333333333, 1, 500000 * FT, 0, 18.433333333333, 18.033333333333 },
			{ 5202, 5, 17.833333333333, -66.433333333333, 1, 500000 * FT, 100000 * FT, 18.433333333333, 18.033333333333 } };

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
