/*
 * Stores one geographic position in two forms inside an internal gtDatumCalc: latitude/longitude
 * in radians, and grid easting/northing. It keeps the two forms in step lazily. Setting latitude
 * or longitude marks the grid side stale, and setting easting or northing marks the lat/long side
 * stale. Getters call m_recalc_grid or m_recalc_lonlat to convert only when the side they read is
 * stale. Public methods bracket their work in EnterLock/ExitLock, so every early return must call
 * ExitLock first, and most first clear the previous error so the error state describes the latest
 * call.
 */
using System;
using System.Runtime.InteropServices;
namespace GpsToolsNET
{
	internal partial class gtPosition : gtObject
	{
		/// <summary>
		/// Holds the working values: latitude and longitude in radians, surface altitude, easting,
		/// northing, datum and grid indexes, and zone.
		/// </summary>
		gtDatumCalc			m_pDatumCalc;
		double				m_alt_sea_level;

		/// <summary>
		/// Unsigned degrees, minutes and seconds, cached from the radian values by m_set_lat_dms
		/// and m_set_long_dms. The hemisphere comes from the sign of the radians when formatting.
		/// </summary>
		short				m_lat_degrees;
		short				m_lat_minutes;
		double				m_lat_seconds;

		short				m_long_degrees;
		short				m_long_minutes;
		double				m_long_seconds;

		/// <summary>
		/// True after easting or northing were set, meaning the radian and DMS values must be
		/// recomputed before they are read.
		/// </summary>
		bool				m_datum_dirty;

		/// <summary>
		/// True after latitude or longitude were set, meaning easting, northing and zone must be
		/// recomputed before they are read.
		/// </summary>
		bool				m_grid_dirty;

		/// <summary>
		/// Set by m_init and carried by Copy. Most locked getters and setters clear it, so it stays
		/// true only until the position is first used.
		/// </summary>
		bool				m_fresh;

		/// <summary>
		/// Caches a successful check, so m_check_license creates a gtLicense only until one
		/// succeeds.
		/// </summary>
		bool				m_license_valid;

		int					m_modified_count;

		public gtPosition  Copy ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();
			}
			// The new object is still local, so only this object's lock is held. m_modified_count
			// and m_license_valid are not copied.
			gtPosition pos = new gtPosition (true);
			{
				pos.m_pDatumCalc.CopyData (m_pDatumCalc);
				pos.m_alt_sea_level = m_alt_sea_level;
				pos.m_lat_degrees = m_lat_degrees;
				pos.m_lat_minutes = m_lat_minutes;
				pos.m_lat_seconds = m_lat_seconds;
				pos.m_long_degrees = m_long_degrees;
				pos.m_long_minutes = m_long_minutes;
				pos.m_long_seconds = m_long_seconds;
				pos.m_datum_dirty = m_datum_dirty;
				pos.m_grid_dirty = m_grid_dirty;
				pos.m_fresh = m_fresh;
			}
			ExitLock ();
			return pos;
		}

		public double  GetAltitude (short frm)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_recalc_lonlat ();

				m_fresh = false;
			}
			double alt = 0.0;
			// Format 0 returns the separately stored sea-level altitude and format 1 the surface
			// altitude in m_pDatumCalc. Neither is converted into the other here. Any other format
			// returns 0.0 and sets error 10003.
			switch (frm)
			{
				case 0:			// sea level
					alt = m_alt_sea_level;
					break;
				case 1:			// surface
					alt = m_pDatumCalc.altitude;
					break;
				default:
					m_set_err (10003, Module.ERRMSG_INVALID_ARGUMENT);
					break;
			}
			ExitLock ();
			return alt;
		}

		public gtString  GetLatitudeString (short frm)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_recalc_lonlat ();

				m_fresh = false;
			}
			gtString str = null;
			sbyte hemi;
			// The DMS fields are unsigned, so the hemisphere letter is taken from the sign of the
			// radian latitude.
			if (m_pDatumCalc.latitude < 0)
				hemi = (sbyte) 'S';
			else
				hemi = (sbyte) 'N';
			// An unknown format leaves str null and sets error 10003, so callers must check for
			// null.
			switch (frm)
			{
				case 1:			// delimited
					str = new gtString (m_lat_degrees, m_lat_minutes, m_lat_seconds, 0, 1);
					break;
				case 0:			// degrees, minutes, seconds
					str = new gtString (m_lat_degrees, m_lat_minutes, m_lat_seconds, hemi, 0);
					break;
				default:
					m_set_err (10003, Module.ERRMSG_INVALID_ARGUMENT);
					break;
			}
			ExitLock ();
			return str;
		}

		public gtString  GetLongitudeString (short frm)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_recalc_lonlat ();

				m_fresh = false;
			}
			gtString str = null;
			sbyte hemi;
			if (m_pDatumCalc.longitude < 0)
				hemi = (sbyte) 'W';
			else
				hemi = (sbyte) 'E';
			switch (frm)
			{
				case 1:			// delimited
					str = new gtString (m_long_degrees, m_long_minutes, m_long_seconds, 0, 2);
					break;
				case 0:			// degrees, minutes, seconds
					str = new gtString (m_long_degrees, m_long_minutes, m_long_seconds, hemi, 0);
					break;
				default:
					m_set_err (10003, Module.ERRMSG_INVALID_ARGUMENT);
					break;
			}
			ExitLock ();
			return str;
		}

		public double  GetLatitudeRads ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_recalc_lonlat ();

				m_fresh = false;
			}
			double rads = m_pDatumCalc.latitude;
			ExitLock ();
			return rads;
		}

		public double  GetLongitudeRads ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_recalc_lonlat ();

				m_fresh = false;
			}
			double rads = m_pDatumCalc.longitude;
			ExitLock ();
			return rads;
		}

		public void  SetLatitudeRads (double v)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;

				// Latitude is limited to ±π/2. A value outside that range sets error 10003 and
				// leaves the position and modified count unchanged.
				if ((v > (+Math.PI / 2.0)) || (v < (-Math.PI / 2.0)))
				{
					m_set_err (10003, Module.ERRMSG_INVALID_LATITUDE);
					ExitLock ();
					return;
				}

				m_pDatumCalc.latitude = v;
				m_set_lat_dms ();
				m_grid_dirty = true;
				// Latitude is now the authoritative value, so the grid side becomes stale and any
				// pending lat/long recalculation from an earlier easting/northing change is
				// dropped.
				m_datum_dirty = false;

				++m_modified_count;
				ExitLock ();
			}
		}

		public void SetLongitudeRads (double v)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;

				// There is no range check here, because m_set_long_dms wraps the value into ±π and
				// writes it back.
				m_pDatumCalc.longitude = v;
				m_set_long_dms ();
				m_grid_dirty = true;
				m_datum_dirty = false;

				++m_modified_count;
			}
			ExitLock ();
		}

		public double  GetLatitudeDecDeg ()
		{
			return GetLatitudeRads () * (180.0 / Math.PI);
		}

		public double  GetLongitudeDecDeg ()
		{
			return GetLongitudeRads () * (180.0 / Math.PI);
		}

		public void  SetLatitudeDecDeg (double v)
		{
			SetLatitudeRads (v * (Math.PI / 180.0));
		}

		public void  SetLongitudeDecDeg (double v)
		{
			SetLongitudeRads (v * (Math.PI / 180.0));
		}

		public void SetLatitudeDMS (double degrees, double minutes, double seconds, gtString hemi)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;

				if ((degrees > 90.0) || (degrees < 0.0))
				{
					m_set_err (10003, Module.ERRMSG_DEGREES_BETWEEN_0_AND_90);
					ExitLock ();
					return;
				}
				// π/10800 is one arc-minute and π/648000 one arc-second in radians, so 51° 30' 0"
				// gives 51.5°, about 0.8988 rad.
				double v = degrees * (Math.PI / 180.0) + minutes * (Math.PI / 10800.0) + seconds * (Math.PI / 648000.0);
				// Only a first character of 'S' makes the value southern. Any other hemisphere
				// string gives north.
				if (hemi.GetChar (0) == 'S')
					v = -v;
				m_pDatumCalc.latitude = v;
				m_set_lat_dms ();
				m_grid_dirty = true;
				m_datum_dirty = false;
			}
			++m_modified_count;
			ExitLock ();
		}

		public void SetLongitudeDMS (double degrees, double minutes, double seconds, gtString hemi)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;

				// There is no range check: 190° E is wrapped by m_set_long_dms to -170°, that is
				// 170° W.
				double v = degrees * (Math.PI / 180.0) + minutes * (Math.PI / 10800.0) + seconds * (Math.PI / 648000.0);
				if (hemi.GetChar (0) == 'W')
					v = -v;
				m_pDatumCalc.longitude = v;
				m_set_long_dms ();
				m_grid_dirty = true;
				m_datum_dirty = false;
			}
			++m_modified_count;
			ExitLock ();
		}

		public void SetAltitude (double alt, short frm)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;
			}
			// The two formats write independent stores, so setting one leaves the other altitude
			// as it was.
			switch (frm)
			{
				case 0:			// sea level
					m_alt_sea_level = alt;
					break;
				case 1:			// surface
					m_pDatumCalc.altitude = alt;
					break;
				default:
					m_set_err (10003, Module.ERRMSG_INVALID_ARGUMENT);
					break;
			}
			++m_modified_count;
			ExitLock ();
		}

		public short  GetDatum ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;
			}
			short inx = m_pDatumCalc.datumInx;
			ExitLock ();
			return inx;
		}

		public double  GetEasting ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_recalc_grid ();

				m_fresh = false;
			}
			double ea = m_pDatumCalc.easting;
			ExitLock ();
			return ea;
		}

		public double  GetNorthing ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_recalc_grid ();

				m_fresh = false;
			}
			double no = m_pDatumCalc.northing;
			ExitLock ();
			return no;
		}

		public void SetEasting (double v)
		{
			EnterLock (); {
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;

				// Only easting changes. The pending lat/long recalculation uses whatever northing
				// m_pDatumCalc already holds, so set both before reading latitude or longitude.
				m_pDatumCalc.easting = v;
				m_grid_dirty = false;
				m_datum_dirty = true;
			} ++m_modified_count;
			ExitLock ();
		}

		public void SetNorthing (double v)
		{
			EnterLock (); {
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;

				m_pDatumCalc.northing = v;
				m_grid_dirty = false;
				m_datum_dirty = true;
			} ++m_modified_count;
			ExitLock ();
		}

		public void SetZoneStr (gtString zone_str)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();
				short z = zone_str.ToShort ();

				m_fresh = false;

				// An unchanged zone returns at once, without touching fixed_utm_zone or the
				// modified count.
				if (m_pDatumCalc.zoneNum == z)
				{
					ExitLock ();
					return;
				}

				// Cleared before the grid-specific checks, so only the UTM-family and DHDN
				// branches below set a forced zone again.
				m_pDatumCalc.fixed_utm_zone = 0;

				if ((m_pDatumCalc.gridInx == (short) Grid.UTM_NORTH) ||		// zone depends on lonlat
					(m_pDatumCalc.gridInx == (short) Grid.UTM_SOUTH) ||
					(m_pDatumCalc.gridInx == (short) Grid.UTM_AMG_84) ||
					(m_pDatumCalc.gridInx == (short) Grid.UTM_MGA_94) ||
					(m_pDatumCalc.gridInx == (short) Grid.UTM_ETRS_89) ||
					(m_pDatumCalc.gridInx == (short) Grid.UTM_NAD_83) ||
					(m_pDatumCalc.gridInx == (short) Grid.UTM_NAD_27) ||
					(m_pDatumCalc.gridInx == (short) Grid.UTM_ED_50) ||
					(m_pDatumCalc.gridInx == (short) Grid.UTM_ED_50_DENMARK))
				{
					if ((z < 1) || (z > 60))
					{
						m_set_err (10003, Module.ERRMSG_INVALID_ZONE);
					}
					else
					{
						// Lat/long are first brought up to date from easting/northing in the old
						// zone. Only then is the zone forced and the grid marked stale, so the
						// next grid read projects into zone z.
						m_recalc_lonlat ();				// always recompute lonlat
						m_pDatumCalc.fixed_utm_zone = z;
						m_grid_dirty = true;
					}
				}
				else if (m_pDatumCalc.gridInx == (short) Grid.DHDN)
				{
					if ((z < 1) || (z > 10))
					{
						m_set_err (10003, Module.ERRMSG_INVALID_ZONE);
					}
					else
					{
						m_recalc_lonlat ();				// always recompute lonlat
						m_pDatumCalc.fixed_utm_zone = z;
						m_grid_dirty = true;
					}
				}
				else if (m_pDatumCalc.gridInx == (short) Grid.SPCS_83)				// zones are global
				{
					// GetSpcs83Inx and GetSpcs27Inx return -1 for an unknown zone. These branches
					// never set fixed_utm_zone.
					if (m_pDatumCalc.GetSpcs83Inx (z) == -1)
					{
						m_set_err (10003, Module.ERRMSG_INVALID_ZONE);
					}
					else
					{
						m_recalc_lonlat ();				// always recompute lonlat
						m_grid_dirty = true;
					}
				}
				else if (m_pDatumCalc.gridInx == (short) Grid.SPCS_27)
				{
					if (m_pDatumCalc.GetSpcs27Inx (z) == -1)
					{
						m_set_err (10003, Module.ERRMSG_INVALID_ZONE);
					}
					else
					{
						m_recalc_lonlat ();				// always recompute lonlat
						m_grid_dirty = true;
					}
				}
				else if (m_pDatumCalc.gridInx == (short) Grid.SYSTEM_34)
				{
					if ((z < 1) || (z > 2))
					{
						m_set_err (10003, Module.ERRMSG_INVALID_ZONE);
					}
					else
					{
						m_recalc_lonlat ();				// always recompute lonlat
						m_grid_dirty = true;
					}
				}
				else
				{
					// Grids not listed above ignore the request, apart from the fixed_utm_zone
					// reset already done.
					ExitLock ();
					return;
				}
				// zoneNum is stored only if no error occurred, including any error that
				// m_recalc_lonlat copied from the conversion.
				if (m_err_num == 0)
				{
					m_pDatumCalc.zoneNum = z;
					++m_modified_count;
				}
			}
			ExitLock ();
		}

		public gtString GetZoneStr ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				if (m_pDatumCalc.gridInx != (short) Grid.NO_GRID)
				{
					m_recalc_grid ();				// no zone in BG grid so do not call
					m_fresh = false;
				}
			}
			gtString z = m_pDatumCalc.GetZoneStr ();
			ExitLock ();
			return z;
		}

		public short  GetGrid ()
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

				m_fresh = false;
			}
			short inx = m_pDatumCalc.gridInx;
			ExitLock ();
			return inx;
		}

		public int  GetModifiedCount ()
		{
			return m_modified_count;
		}


		[return: MarshalAs (UnmanagedType.U1)]
		public bool  IsSameGrid (gtPosition pos)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();
			}
			if (pos == null)
			{
				ExitLock ();
				return false;
			}
			gtString zone;
			gtCustomGrid cg_a;
			gtCustomGrid cg_b;
			bool ret = false;

			// A position without a grid never matches, even when pos has no grid either.
			if (m_pDatumCalc.gridInx != (short) Grid.NO_GRID)
			{
				if (m_pDatumCalc.gridInx == (short) Grid.CUSTOM_GRID
					&& pos.GetGrid () == (short) Grid.CUSTOM_GRID)
				{
					cg_b = pos.GetCustomGrid ();
					cg_a = GetCustomGrid ();
					ret = cg_a.Compare (cg_b);
					if (cg_b != null && cg_b.ReleaseObject () == 0)
						cg_b.__dtor ();
					if (cg_a != null && cg_a.ReleaseObject () == 0)
						cg_a.__dtor ();
				}
				else if (m_pDatumCalc.gridInx == pos.GetGrid ())
				{
					// Reading pos's zone recalculates pos's grid, and m_recalc_grid refreshes this
					// one, so both zone numbers are current. A null zone counts as 0.
					zone = pos.GetZoneStr ();
					m_recalc_grid ();
					int zoneInt = zone != null ? zone.ToInt () : 0; // no zone if m_gridInx == NO_GRID
					if (m_pDatumCalc.zoneNum == zoneInt)
						ret = true;
					if (zone != null && zone.ReleaseObject () == 0)
						zone.__dtor ();
				}
			}
			ExitLock ();
			return ret;
		}

		[return: MarshalAs (UnmanagedType.U1)]
		public bool IsSameDatum (gtPosition pos)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

			}
			if (pos == null)
			{
				ExitLock ();
				return false;
			}

			gtCustomDatum cd_a;
			gtCustomDatum cd_b;
			bool ret = false;

			// Two custom datums are compared by their parameters. If only one is custom, the index
			// test below fails because the indexes differ.
			if (m_pDatumCalc.datumInx == (short) Datum.CUSTOM_DATUM
				&& pos.GetDatum () == (short) Datum.CUSTOM_DATUM)
			{
				cd_b = pos.GetCustomDatum ();
				cd_a = GetCustomDatum ();
				ret = cd_a.Compare (cd_b);
				if (cd_b != null && cd_b.ReleaseObject () == 0)
					cd_b.__dtor ();
				if (cd_a != null && cd_a.ReleaseObject () == 0)
					cd_a.__dtor ();
			}
			else if (m_pDatumCalc.datumInx == pos.GetDatum ())
				ret = true;
			ExitLock ();
			return ret;
		}

		public void MakeSameGrid (gtPosition pos)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

			}
			if (pos == null || pos.GetGrid () == (short) Grid.NO_GRID)
			{
				ExitLock ();
				return;
			}
			gtString zone;
			if (pos.GetGrid () == (short) Grid.CUSTOM_GRID)
			{
				gtCustomGrid cg = pos.GetCustomGrid ();
				this.SetCustomGrid (cg);
				if (cg != null && cg.ReleaseObject () == 0)
					cg.__dtor ();
			}
			else
			{
				// The grid is set before the zone because SetZoneStr validates the zone against
				// the grid index in effect when it is called.
				zone = pos.GetZoneStr ();
				this.SetGrid (pos.GetGrid ());
				this.SetZoneStr (zone);
				if (zone != null && zone.ReleaseObject () == 0)
					zone.__dtor ();
			}
			ExitLock ();
		}

		public void MakeSameDatum (gtPosition pos)
		{
			EnterLock ();
			{
				if (m_err_num != 0)			// clear out old errors
					m_clear_err0 ();

			}
			if (pos == null)
			{
				ExitLock ();
				return;
			}
			if (pos.GetDatum () == (short) Datum.CUSTOM_DATUM)
			{
				gtCustomDatum cd = pos.GetCustomDatum ();
				this.SetCustomDatum (cd);
				if (cd != null && cd.ReleaseObject () == 0)
					cd.__dtor ();
			}
			else
				this.SetDatum (pos.GetDatum ());
			ExitLock ();
		}

		public gtCustomGrid GetCustomGrid ()
		{
			EnterLock ();
			gtCustomGrid cg = m_pDatumCalc.GetCustomGrid ();
			ExitLock ();
			return cg;
		}

		public gtCustomDatum GetCustomDatum ()
		{
			EnterLock ();
			gtCustomDatum cd = m_pDatumCalc.GetCustomDatum ();
			ExitLock ();
			return cd;
		}

		private void m_init ()
		{
			m_alt_sea_level = 0.0;
			m_datum_dirty = false;
			m_grid_dirty = false;
			m_fresh = true;
			m_long_degrees = 0;
			m_long_minutes = 0;
			m_lat_minutes = 0;
			m_lat_degrees = 0;
			m_long_seconds = 0.0;
			m_lat_seconds = 0.0;
			m_license_valid = false;
			m_modified_count = 0;
		}

		[return: MarshalAs (UnmanagedType.U1)]
		private bool m_check_license()
		{
			// A failure is not cached, so each call retries gtLicense until one succeeds. On
			// failure the licence error is copied into this object.
			if (!m_license_valid)
			{
				gtLicense lic = new gtLicense ();
				m_license_valid = lic.LicenseKey (null);
				if (!m_license_valid)
					m_copy_err (lic);
				if (lic != null && lic.ReleaseObject () == 0)
					lic.__dtor ();
			}
			return m_license_valid;
		}

		private void m_recalc_lonlat ()
		{
			// The flag is cleared only when CalcLongLat reported no error, so a failed conversion
			// is tried again on the next read.
			if (m_datum_dirty)
			{
				m_pDatumCalc.CalcLongLat ();
				if (m_copy_err (m_pDatumCalc) == 0)
				{
					m_set_lat_dms ();
					m_set_long_dms ();
					m_datum_dirty = false;
				}
			}
		}

		private void  m_recalc_grid ()
		{
			if (m_grid_dirty)
			{
				m_pDatumCalc.CalcGrid ();
				if (m_copy_err (m_pDatumCalc) == 0)
					m_grid_dirty = false;
			}
		}

		private double  m_trig_to_bearing (double v)
		{
			v = (+Math.PI / 2.0) - v;
			if (v < 0.0)
				v += 2.0 * Math.PI;
			return v * (180.0 / Math.PI);
		}

		private double  m_bearing_to_trig (double v)
		{
			// Inverse of m_trig_to_bearing without wrapping: 90° gives 0 rad (east) and 270° gives
			// -π.
			return (Math.PI / 2.0) - v * (Math.PI / 180.0);
		}

		private double  m_mod_pi (double v)
		{
			// Removes whole turns, then folds the value into ±π. For example, 190° (3.316 rad)
			// contains no whole turn, exceeds π, and becomes -170° (-2.967 rad).
			if (v > +Math.PI || v < -Math.PI)
				v -= (int) (v / (2.0 * Math.PI)) * 2.0 * Math.PI;
			if (v > Math.PI)
				v = v - 2.0 * Math.PI;
			else if (v < -Math.PI)
				v = v + 2.0 * Math.PI;
			return v;
		}

		private void  m_set_lat_dms ()
		{
			double l = m_pDatumCalc.latitude * (180.0 / Math.PI);
			if (l < 0.0)
				l = -l;

			// Adding 5e-11 stops a value such as 50.99999999999 from truncating to 50.
			m_lat_degrees = (short) (l + 0.00000000005);			// zero rounding errors
			m_lat_minutes = (short) ((l - m_lat_degrees) * 60.0 + 0.00000000005);
			m_lat_seconds = l * 3600.0 - m_lat_degrees * 3600.0 - m_lat_minutes * 60.0;
			// Seconds are rounded to 3 decimals, then carried. For 10.9999999° the unrounded value
			// is 10° 59' 59.99964", which rounds to 60.000, so seconds become 0 and minutes 60,
			// giving 11° 0' 0".
			m_lat_seconds += 0.0005;		// rounding
			m_lat_seconds = ((int) (m_lat_seconds * 1000.0)) * 0.001;		// 3 decmial digits
			if (m_lat_seconds >= 60.0)
			{
				m_lat_seconds -= 60.0;
				m_lat_minutes++;
			}
			if (m_lat_minutes >= 60)		// never 60.000 seconds
			{
				m_lat_minutes -= 60;
				m_lat_degrees++;
			}
		}

		private void  m_set_long_dms ()
		{
			// The wrapped value is written back, so later reads of longitude return it within ±π.
			m_pDatumCalc.longitude = m_mod_pi (m_pDatumCalc.longitude);					// +-pi
			double l = m_pDatumCalc.longitude * (180.0 / Math.PI);
			if (l < 0.0)
				l = -l;
			// Unlike latitude, degrees and minutes are truncated without the 5e-11 nudge. The
			// carries below still handle seconds that round up to 60.
			m_long_degrees = (short) l;
			m_long_minutes = (short) ((l - m_long_degrees) * 60.0);
			m_long_seconds = l * 3600.0 - m_long_degrees * 3600.0 - m_long_minutes * 60.0;
			m_long_seconds += 0.0005;		// rounding
			m_long_seconds = ((int) (m_long_seconds * 1000.0)) * 0.001;		// 3 decmial digits
			if (m_long_seconds >= 60.0)
			{
				m_long_seconds -= 60.0;
				m_long_minutes++;
			}
			if (m_long_minutes >= 60)		// never 60.000 seconds
			{
				m_long_minutes -= 60;
				m_long_degrees++;
			}
		}
	};
};
