using System;

namespace GpsToolsNET
{
	internal partial class gtPosition
	{
		/// <summary>
		/// Mean earth radius in metres, for the great-circle methods.
		/// </summary>
		const double EARTH_RADIUS = 6371000.0;

		/// <summary>
		/// A position at 0, 0 in WGS 84 with no grid; Copy passes true and fills it in itself.
		/// </summary>
		public gtPosition(bool is_copy)
		{
			m_init();
			m_pDatumCalc = new gtDatumCalc();
		}

		/// <summary>
		/// A position from NMEA fields: ddmm.mmmm latitude and dddmm.mmmm longitude with their N/S
		/// and E/W letters, altitude above sea level and geoid separation (either may be null), in
		/// the given datum.
		/// </summary>
		public gtPosition(gtString lat, gtString lon, gtString lat_dir, gtString lon_dir, gtString alt, gtString geoid, short datum_inx) : this(false)
		{
			short deg = 0, min = 0;
			double sec = 0;
			m_pDatumCalc.datumInx = datum_inx;
			gtNmeaSentence.ParseDDMM(lat, ref deg, ref min, ref sec);
			m_pDatumCalc.latitude = (deg + min / 60.0 + sec / 3600.0) * (Math.PI / 180.0) * (lat_dir != null && lat_dir.GetChar(0) == 'S' ? -1 : 1);
			gtNmeaSentence.ParseDDMM(lon, ref deg, ref min, ref sec);
			m_pDatumCalc.longitude = (deg + min / 60.0 + sec / 3600.0) * (Math.PI / 180.0) * (lon_dir != null && lon_dir.GetChar(0) == 'W' ? -1 : 1);
			m_set_lat_dms();
			m_set_long_dms();
			m_alt_sea_level = alt != null ? alt.ToDouble() : 0.0;
			m_pDatumCalc.altitude = m_alt_sea_level + (geoid != null ? geoid.ToDouble() : 0.0);
		}

		/// <summary>
		/// Changes the datum and converts latitude, longitude and altitude into it.
		/// </summary>
		public void SetDatum(short d)
		{
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			m_fresh = false;
			if (d < 1 || d > 28)
				m_set_err(10003, Module.ERRMSG_UNKNOWN_DATUM);
			else
			{
				m_recalc_lonlat();
				m_pDatumCalc.ShiftDatum(m_pDatumCalc.datumInx, d);
				m_set_lat_dms();
				m_set_long_dms();
				m_grid_dirty = true;
				++m_modified_count;
			}
			ExitLock();
		}

		public void SetCustomDatum(gtCustomDatum cd)
		{
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			m_fresh = false;
			if (cd == null)
				m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
			else
			{
				m_recalc_lonlat();
				m_pDatumCalc.ShiftDatum(m_pDatumCalc.datumInx, (short)Datum.WGS_84);
				m_pDatumCalc.SetCustomDatum(cd);
				m_pDatumCalc.ShiftDatum((short)Datum.WGS_84, (short)Datum.CUSTOM_DATUM);
				m_set_lat_dms();
				m_set_long_dms();
				m_grid_dirty = true;
				++m_modified_count;
			}
			ExitLock();
		}

		/// <summary>
		/// Changes the grid; easting and northing are worked out again from latitude and longitude,
		/// with the zone following the longitude until SetZoneStr fixes one.
		/// </summary>
		public void SetGrid(short g)
		{
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			m_fresh = false;
			if (g < 0 || g > 52)
				m_set_err(10003, Module.ERRMSG_UNKNOWN_GRID);
			else
			{
				m_recalc_lonlat();
				m_pDatumCalc.gridInx = g;
				m_pDatumCalc.zoneNum = 0;
				m_pDatumCalc.fixed_utm_zone = 0;
				m_grid_dirty = g != 0;
				m_datum_dirty = false;
				++m_modified_count;
			}
			ExitLock();
		}

		public void SetCustomGrid(gtCustomGrid cg)
		{
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			m_fresh = false;
			if (cg == null)
				m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
			else
			{
				m_recalc_lonlat();
				m_pDatumCalc.SetCustomGrid(cg);
				m_pDatumCalc.zoneNum = 0;
				m_grid_dirty = true;
				m_datum_dirty = false;
				++m_modified_count;
			}
			ExitLock();
		}

		public void GetLatitudeDMS(ref short degrees, ref short minutes, ref double seconds, ref gtString hemi)
		{
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			m_recalc_lonlat();
			m_fresh = false;
			degrees = m_lat_degrees;
			minutes = m_lat_minutes;
			seconds = m_lat_seconds;
			hemi = new gtString(m_pDatumCalc.latitude < 0 ? "S" : "N");
			ExitLock();
		}

		public void GetLongitudeDMS(ref short degrees, ref short minutes, ref double seconds, ref gtString hemi)
		{
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			m_recalc_lonlat();
			m_fresh = false;
			degrees = m_long_degrees;
			minutes = m_long_minutes;
			seconds = m_long_seconds;
			hemi = new gtString(m_pDatumCalc.longitude < 0 ? "W" : "E");
			ExitLock();
		}

		/// <summary>
		/// Method 1 gives the great-circle distance in metres, 2 the same as an angle in radians and
		/// 3 Pythagoras in metres: on easting and northing when both share a grid, else on a local
		/// flat earth.
		/// </summary>
		public double Distance(gtPosition pos, int method)
		{
			double dx, dy, ret = 0.0;
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			if (pos == null || method < 1 || method > 3)
				m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
			else if (method == 3)
			{
				m_flat_delta(pos, out dx, out dy);
				ret = Math.Sqrt(dx * dx + dy * dy);
			}
			else
			{
				ret = m_central_angle(pos);
				if (method == 1)
					ret *= EARTH_RADIUS;
			}
			ExitLock();
			return ret;
		}

		/// <summary>
		/// The bearing towards pos in degrees clockwise from north: the initial great-circle course
		/// for methods 1 and 2, the flat one for 3.
		/// </summary>
		public double BearingDeg(gtPosition pos, int method)
		{
			double dx, dy, ret = 0.0;
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			if (pos == null || method < 1 || method > 3)
				m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
			else if (method == 3)
			{
				m_flat_delta(pos, out dx, out dy);
				ret = m_trig_to_bearing(Math.Atan2(dy, dx));
			}
			else
			{
				double lat1 = GetLatitudeRads(), lat2 = pos.GetLatitudeRads(), dlon = pos.GetLongitudeRads() - GetLongitudeRads();
				double y = Math.Sin(dlon) * Math.Cos(lat2), x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dlon);
				ret = m_trig_to_bearing(Math.PI / 2.0 - Math.Atan2(y, x));
				if (ret >= 360.0)
					ret -= 360.0;
			}
			ExitLock();
			return ret;
		}

		/// <summary>
		/// Moves the position by distance along bearing (degrees); the distance is in metres, or in
		/// radians for method 2.
		/// </summary>
		public void MoveDeg(double distance, double bearing, int method)
		{
			EnterLock();
			if (m_err_num != 0)
				m_clear_err0();
			if (method < 1 || method > 3)
				m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
			else if (method == 3 && m_pDatumCalc.gridInx != (short)Grid.NO_GRID)
			{
				double trig = m_bearing_to_trig(bearing);
				SetEasting(GetEasting() + distance * Math.Cos(trig));
				SetNorthing(GetNorthing() + distance * Math.Sin(trig));
			}
			else
			{
				double lat1 = GetLatitudeRads(), lon1 = GetLongitudeRads(), brg = bearing * (Math.PI / 180.0);
				double d = method == 2 ? distance : distance / EARTH_RADIUS;
				double lat2, lon2;
				if (method == 3)
				{
					lat2 = lat1 + d * Math.Cos(brg);
					lon2 = lon1 + d * Math.Sin(brg) / Math.Cos(lat1);
				}
				else
				{
					lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(brg));
					lon2 = lon1 + Math.Atan2(Math.Sin(brg) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
				}
				SetLatitudeRads(lat2);
				SetLongitudeRads(lon2);
			}
			ExitLock();
		}

		private double m_central_angle(gtPosition pos)
		{
			double lat1 = GetLatitudeRads(), lat2 = pos.GetLatitudeRads(), dlon = pos.GetLongitudeRads() - GetLongitudeRads();
			double h = Math.Pow(Math.Sin((lat2 - lat1) / 2.0), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dlon / 2.0), 2);
			return 2.0 * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
		}

		private void m_flat_delta(gtPosition pos, out double dx, out double dy)
		{
			if (m_pDatumCalc.gridInx != (short)Grid.NO_GRID && IsSameGrid(pos))
			{
				dx = pos.GetEasting() - GetEasting();
				dy = pos.GetNorthing() - GetNorthing();
			}
			else
			{
				double lat1 = GetLatitudeRads(), lat2 = pos.GetLatitudeRads();
				dx = m_mod_pi(pos.GetLongitudeRads() - GetLongitudeRads()) * Math.Cos((lat1 + lat2) / 2.0) * EARTH_RADIUS;
				dy = (lat2 - lat1) * EARTH_RADIUS;
			}
		}
	}
}
