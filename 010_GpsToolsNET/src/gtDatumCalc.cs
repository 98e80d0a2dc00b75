/*
 * Keeps the inputs and results of one datum or grid conversion in public fields, together with an
 * optional custom grid and custom datum that are reference counted in the same way as in
 * gtCustomGrid. Setting a custom grid sets gridInx to 52, and setting a custom datum sets datumInx
 * to 28. The private helpers compute projection terms for latitudes in radians and copy custom
 * settings into the gtEllipsoid, gtDatum and gtGrid structs.
 */
using System;

namespace GpsToolsNET
{
	/// <summary>
	/// Datum and Grid calculations
	/// </summary>
	internal partial class gtDatumCalc : gtObject
	{		
		public double longitude, latitude, altitude;
		public double easting, northing;

		public short datumInx, gridInx;
		public short zoneNum;
		public short fixed_utm_zone;

		short m_last_zone_num;
        gtString m_zone_str;
		gtCustomGrid m_custom_grid;
		gtCustomDatum m_custom_datum;

		/// <summary>
		/// Plain fields are copied, while the custom grid and datum are duplicated rather than
		/// shared. The zone string and last zone number are reset instead of copied.
		/// </summary>
		public void CopyData(gtDatumCalc p_datum_calc)
		{
			this.altitude = p_datum_calc.altitude;
			this.datumInx = p_datum_calc.datumInx;
			this.gridInx = p_datum_calc.gridInx;
			this.latitude = p_datum_calc.latitude;
			this.longitude = p_datum_calc.longitude;
			this.zoneNum = p_datum_calc.zoneNum;
			this.northing = p_datum_calc.northing;
			this.easting = p_datum_calc.easting;
            this.fixed_utm_zone = p_datum_calc.fixed_utm_zone;
            this.m_zone_str = null;
            this.m_last_zone_num = -1;

            gtCustomDatum cd;
            if (p_datum_calc.m_custom_datum != null)
                cd = new gtCustomDatum(p_datum_calc.m_custom_datum);
            else
                cd = null;
            this.m_custom_datum = cd;

            gtCustomGrid cg;
            if (p_datum_calc.m_custom_grid != null)
                cg = new gtCustomGrid(p_datum_calc.m_custom_grid);
            else
                cg = null;
            this.m_custom_grid = cg;
        }

        public gtCustomGrid GetCustomGrid()
        {
            if (m_custom_grid == null)
                m_custom_grid = new gtCustomGrid();

            if (m_custom_grid != null)
                m_custom_grid.AddReference();

            return m_custom_grid;
        }

        public void SetCustomGrid(gtCustomGrid v)
        {
            // References follow the same order as in gtCustomGrid.SetCustomDatum: the new object
            // is retained before the old one may be destroyed.
            if (v != null)
                v.AddReference();

            if (m_custom_grid != null)
            {
                if (m_custom_grid.ReleaseObject() == 0)
                    m_custom_grid.__dtor();

                m_custom_grid = null;
            }

            m_custom_grid = v;
            gridInx = 52;
        }

        public gtCustomDatum GetCustomDatum()
        {
            if (m_custom_datum == null)
                m_custom_datum = new gtCustomDatum();

            if (m_custom_datum != null)
                m_custom_datum.AddReference();

            return m_custom_datum;
        }

        public void SetCustomDatum(gtCustomDatum v)
        {
            if (v != null)
                v.AddReference();

            if (m_custom_datum != null)
            {
                if (m_custom_datum.ReleaseObject() == 0)
                    m_custom_datum.__dtor();

                m_custom_datum = null;
            }

            m_custom_datum = v; 

            datumInx = 28;
        }

        // returns t for the given latitude
		private double m_lambert_t(double lat, double e)
		{
			// Computes tan(π/4 − lat/2) divided by ((1 − e·sin lat)/(1 + e·sin lat))^(e/2). At lat
			// = 0 both parts are 1, so t = 1, and with e = 0 the result reduces to tan(π/4 −
			// lat/2).
			double top,bot;
			double s = Math.Sin(lat);

			bot = Math.Sin (lat);
			top = Math.Pow((1.0 - s*e) / (bot*e+1),e*0.5);

			return Math.Tan (Math.PI/4.0-lat*0.5) / top;
		}

		/// <summary>
		/// Evaluates a·[(1 − e2/4 − 3e2²/64 − 5e2³/256)·lat − (3e2/8 + 3e2²/32 + 45e2³/1024)·sin
		/// 2lat + (15e2²/256 + 45e2³/1024)·sin 4lat − (35e2³/3072)·sin 6lat], the meridian arc
		/// series; lat = 0 gives 0.
		/// </summary>
		private double m_transverse_M(double lat, double e2, double a)
		{
			double e4=e2*e2, e6=e4*e2,et6,et8,sn4l,sn6l;
			double s2l,e4n30;

			sn4l = Math.Sin (lat*4);
			sn6l = Math.Sin (lat*6);
			et8 = e6*0.0439453125;  // (e6*45)/1024
			et6 = e4*0.05859375;	    // (e4*30)/512
			e4n30 = e4*0.09375;
			s2l = Math.Sin (lat*2);

			return ( ( 1.0 - e2*0.25 - e4*0.046875 - e6*0.01953125 ) * lat - 
						s2l * (e4n30 + e2*0.375 + et8) +
						(et6 + et8)*sn4l - 
						e6*0.011393229166666666 * sn6l) * a;
		}
        
        /// <summary>
        /// Returns cos lat / sqrt(1 − e2·sin² lat); lat = 0 gives 1, and e2 = 0 gives cos lat.
        /// </summary>
        private double m_lambert_m(double lat, double e2)
		{
			double sin_lat = Math.Sin(lat);
			double d = Math.Sqrt(1.0 - sin_lat*sin_lat*e2);

			return Math.Cos(lat) / d;
		}
        
        /// <summary>
        /// Both pointers must address writable structs. Rotations are taken in radians, and only e2
        /// and the semi-major axis of the ellipsoid are filled.
        /// </summary>
        private unsafe void m_from_custom_datum (gtCustomDatum custom_datum, gtEllipsoid *ellipsoid, gtDatum *datum)
		{
			datum->deltaX = custom_datum.GetDeltaX ();
			datum->deltaY = custom_datum.GetDeltaY ();
			datum->deltaZ = custom_datum.GetDeltaZ ();

			datum->rotX = custom_datum.GetRotXRads ();
			datum->rotY = custom_datum.GetRotYRads ();
			datum->rotZ = custom_datum.GetRotZRads ();

            datum->scaleFactor = custom_datum.GetScaleFactor();

			ellipsoid->e2 = custom_datum.GetE2 ();
			ellipsoid->semiMajorAxis = custom_datum.GetSemiMajorAxis ();
		}
        
        /// <summary>
        /// Angles pass through in radians as the grid stores them, and the int algorithm number is
        /// narrowed to short.
        /// </summary>
        private unsafe void m_from_custom_grid (gtCustomGrid custom_grid, gtGrid *grid)
		{
			grid->algorithm = (short)custom_grid.GetAlgorithm ();
			grid->datum_inx = (short)custom_grid.GetDatumInx ();
			grid->false_easting = custom_grid.GetFalseEasting ();
			grid->false_northing = custom_grid.GetFalseNorthing ();

			grid->latitude_sp1 = custom_grid.GetLatitudeSP1Rads ();
			grid->latitude_sp2 = custom_grid.GetLatitudeSP2Rads ();

			grid->latitude_of_origin = custom_grid.GetLatitudeOfOriginRads ();
			grid->longitude_of_origin = custom_grid.GetLongitudeOfOriginRads ();
			grid->scaleFactor = custom_grid.GetScaleFactor ();
		}
        
        public void __dtor ()
		{
            System.GC.SuppressFinalize(this);
		}
	}
}
