/*
 * Parses a GGA sentence into validity, satellites in view, HDOP, UTC time and a position, and lets
 * each value be replaced afterwards. SetSentence, run from the constructor after m_init, first
 * calls Close to release every held object and zero the scalars, then fills them from the sentence
 * fields. Handed-out objects follow the AddReference/ReleaseObject pattern: GetUTC and
 * GetPositionNoCopy share the stored instance, while GetPosition returns a fresh copy. Every
 * setter sets m_sentence_dirty, but the scalar setters do so only when the value changes.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	unsafe class gtNmeaGGA : gtObject
	{
		public gtNmeaGGA(gtNmeaSentence sentence, int datum_inx)
		{
			this.m_init();
			this.SetSentence(sentence, datum_inx);
		}

		private bool m_valid;
		private Int16 m_satellites_in_view;
		private double m_hdop;
		private gtPosition m_position;
		private gtDateTime m_utc;
		private gtNmeaSentence m_sentence;
		private bool m_sentence_dirty;

		public override void Close()
		{
			if (this.m_position!=null) { if (this.m_position.ReleaseObject()==0) { this.m_position.__dtor(); } this.m_position = null; }
			if (this.m_utc!=null) { if (this.m_utc.ReleaseObject()==0) { this.m_utc.__dtor(); } this.m_utc = null; }
			if (this.m_sentence!=null) { if (this.m_sentence.ReleaseObject()==0) { this.m_sentence.__dtor(); } this.m_sentence = null; }
			this.m_hdop = 0;
			this.m_valid = false;
			this.m_satellites_in_view = (Int16)0;
			this.m_sentence_dirty = true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetValid() { return m_valid; }

		public void SetValid([MarshalAs(UnmanagedType.U1)] bool valid)
		{
			if (this.m_valid!=valid) { this.m_valid = valid; this.m_sentence_dirty = true; }
		}

		public Int16 GetSatellitesInView() { return m_satellites_in_view; }

		/// <summary>
		/// v is compared as an int but stored narrowed to Int16, so 70000 is kept as 4464.
		/// </summary>
		public void SetSatellitesInView(int v)
		{
			if (this.m_satellites_in_view!=v) { this.m_satellites_in_view = (Int16)v; this.m_sentence_dirty = true; }
		}

		public double GetHDOP() { return m_hdop; }

		public void SetHDOP(double hdop)
		{
			if (this.m_hdop!=hdop) { this.m_hdop = hdop; this.m_sentence_dirty = true; }
		}

		public gtDateTime GetUTC()
		{
			if (this.m_utc!=null) { this.m_utc.AddReference(); } return this.m_utc;
		}

		public void SetUTC(gtDateTime utc)
		{
			// The new object gets its reference before the old one is released, so passing the
			// current UTC back in does not destroy it.
			if (utc!=null) { utc.AddReference(); }
			if (this.m_utc!=null) { if (this.m_utc.ReleaseObject()==0) { this.m_utc.__dtor(); } this.m_utc = null; }
			this.m_utc = utc; this.m_sentence_dirty = true;
		}

		public gtPosition GetPosition()
		{
			gtPosition position;
			// The caller gets its own copy and can change it without affecting this object.
			if (this.m_position!=null) { position = this.m_position.Copy(); } else { position = null; }
			return position;
		}

		public gtPosition GetPositionNoCopy()
		{
			if (this.m_position!=null) { this.m_position.AddReference(); } return this.m_position;
		}

		/// <summary>
		/// Stores a copy of position, or null when position is null; the caller keeps its own
		/// object.
		/// </summary>
		public void SetPosition(gtPosition position)
		{
			if (this.m_position!=null) { if (this.m_position.ReleaseObject()==0) { this.m_position.__dtor(); } this.m_position = null; }
			if (position!=null) { this.m_position = position.Copy(); } this.m_sentence_dirty = true;
		}

		public void SetSentence(gtNmeaSentence sentence, int datum_inx)
		{
			// Sentences of other types, and null, leave every field unchanged.
			if (sentence!=null&&sentence.GetCmd()==3/*E_NMEA_CMD_GGA*/)
			{
				// The extra reference is taken before Close, which releases m_sentence and would
				// otherwise destroy sentence when it is the one already held.
				sentence.AddReference();
				this.Close();
				if (this.m_sentence!=null) { if (this.m_sentence.ReleaseObject()==0) { this.m_sentence.__dtor(); } this.m_sentence = null; }
				this.m_sentence = sentence;
				gtString str = this.m_sentence.GetField(6/*FIELD_GGA_TYPE_OF_FIX*/);
				if (str!=null)
				{
					// Fix type '0' means no fix, so "1" or "2" makes the record valid; a missing
					// field leaves m_valid false, as set by Close.
					this.m_valid = (str.GetChar(0)!='0');
					if (str.ReleaseObject()==0) { str.__dtor(); }
				}
				gtString field_gga_hdop = this.m_sentence.GetField(8/*FIELD_GGA_HDOP*/);
				if (field_gga_hdop!=null)
				{
					this.m_hdop = field_gga_hdop.ToDouble();
					if (field_gga_hdop.ReleaseObject()==0) { field_gga_hdop.__dtor(); }
				}
				gtString field_gga_satellites_in_view = this.m_sentence.GetField(7/*FIELD_GGA_SATELLITES_IN_VIEW*/);
				if (field_gga_satellites_in_view!=null)
				{
					this.m_satellites_in_view = field_gga_satellites_in_view.ToShort();
					if (field_gga_satellites_in_view.ReleaseObject()==0) { field_gga_satellites_in_view.__dtor(); }
				}
				gtString field_gga_time = this.m_sentence.GetField(1/*FIELD_TIME*/);
				// A new gtDateTime is created even when the time field is missing.
				this.m_utc = new gtDateTime(field_gga_time);
				if (field_gga_time!=null&&field_gga_time.ReleaseObject()==0) { field_gga_time.__dtor(); }
				gtString field_gga_lat = this.m_sentence.GetField(2/*FIELD_GGA_LATITUDE*/);
				gtString field_gga_lon = this.m_sentence.GetField(4/*FIELD_GGA_LONGITUDE*/);
				gtString field_gga_lat_dir = this.m_sentence.GetField(3/*FIELD_GGA_LATITUDE_DIR*/);
				gtString field_gga_lon_dir = this.m_sentence.GetField(5/*FIELD_GGA_LONGITUDE_DIR*/);
				gtString field_gga_alt = this.m_sentence.GetField(9/*FIELD_GGA_ALTITUDE*/);
				gtString field_gga_geoid = this.m_sentence.GetField(11/*FIELD_GGA_GEOID*/);
				// Altitude and geoid separation come from fields 9 and 11, and datum_inx is
				// narrowed to short.
				this.m_position = new gtPosition(field_gga_lat, field_gga_lon, field_gga_lat_dir, field_gga_lon_dir, field_gga_alt, field_gga_geoid, (short)datum_inx);
				if (field_gga_lat!=null&&field_gga_lat.ReleaseObject()==0) { field_gga_lat.__dtor(); }
				if (field_gga_lon!=null&&field_gga_lon.ReleaseObject()==0) { field_gga_lon.__dtor(); }
				if (field_gga_lat_dir!=null&&field_gga_lat_dir.ReleaseObject()==0) { field_gga_lat_dir.__dtor(); }
				if (field_gga_lon_dir!=null&&field_gga_lon_dir.ReleaseObject()==0) { field_gga_lon_dir.__dtor(); }
				if (field_gga_alt!=null&&field_gga_alt.ReleaseObject()==0) { field_gga_alt.__dtor(); }
				if (field_gga_geoid!=null&&field_gga_geoid.ReleaseObject()==0) { field_gga_geoid.__dtor(); }
			}
		}

		/// <summary>
		/// Puts the fields in the same state Close leaves them in, without releasing anything.
		/// </summary>
		private void m_init()
		{
			this.m_hdop = 0;
			this.m_valid = false;
			this.m_satellites_in_view = (Int16)0;
			this.m_utc = null;
			this.m_position = null;
			this.m_sentence = null;
			this.m_sentence_dirty = true;
		}
	} // gtNmeaGGA
} // GpsToolsNET
