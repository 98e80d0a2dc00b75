/*
 * Parses a GLL sentence into a validity flag, UTC time and a two-dimensional position, and lets
 * each be replaced later. The constructor runs m_init and then SetSentence, which releases held
 * objects through Close before reading the new fields. GetUTC and GetPositionNoCopy hand out the
 * stored object with an added reference; GetPosition returns a copy, and SetPosition stores one.
 */
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	unsafe class gtNmeaGLL : gtObject
	{
		public gtNmeaGLL(gtNmeaSentence sentence, int datum_inx)
		{
			this.m_init();
			this.SetSentence(sentence, datum_inx);
		}

		private bool m_valid;
		private gtPosition m_position;
		private gtDateTime m_utc;
		private gtNmeaSentence m_sentence;
		private bool m_sentence_dirty;

		public override void Close()
		{
			if (this.m_position!=null) { if (this.m_position.ReleaseObject()==0) { this.m_position.__dtor(); } this.m_position = null; }
			if (this.m_utc!=null) { if (this.m_utc.ReleaseObject()==0) { this.m_utc.__dtor(); } this.m_utc = null; }
			if (this.m_sentence!=null) { if (this.m_sentence.ReleaseObject()==0) { this.m_sentence.__dtor(); } this.m_sentence = null; }
			this.m_valid = false;
			this.m_sentence_dirty = true;
		}

		public gtDateTime GetUTC()
		{
			if (this.m_utc!=null) { this.m_utc.AddReference(); } return this.m_utc;
		}

		/// <summary>
		/// The new value gets its reference before the old one is released, so setting the same
		/// object again keeps it alive.
		/// </summary>
		public void SetUTC(gtDateTime utc)
		{
			if (utc!=null) { utc.AddReference(); }
			if (this.m_utc!=null) { if (this.m_utc.ReleaseObject()==0) { this.m_utc.__dtor(); } this.m_utc = null; }
			this.m_utc = utc; this.m_sentence_dirty = true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetValid() { return m_valid; }

		public void SetValid([MarshalAs(UnmanagedType.U1)] bool valid)
		{
			if (this.m_valid!=valid) { this.m_valid = valid; this.m_sentence_dirty = true; }
		}

		public gtPosition GetPosition()
		{
			gtPosition position;
			if (this.m_position!=null) { position = this.m_position.Copy(); } else { position = null; }
			return position;
		}

		public gtPosition GetPositionNoCopy()
		{
			if (this.m_position!=null) { this.m_position.AddReference(); } return this.m_position;
		}

		/// <summary>
		/// Sets m_sentence_dirty on every call, even when position is null and the stored one is
		/// only released.
		/// </summary>
		public void SetPosition(gtPosition position)
		{
			if (this.m_position!=null) { if (this.m_position.ReleaseObject()==0) { this.m_position.__dtor(); } this.m_position = null; }
			if (position!=null) { this.m_position = position.Copy(); } this.m_sentence_dirty = true;
		}

		public void SetSentence(gtNmeaSentence sentence, int datum_inx)
		{
			// Only GLL sentences are accepted; any other type, or null, changes nothing.
			if (sentence!=null&&sentence.GetCmd()==2/*E_NMEA_CMD_GLL*/)
			{
				// Taken before Close, so that passing in the sentence already held does not
				// destroy it when Close releases m_sentence.
				sentence.AddReference();
				this.Close();
				if (this.m_sentence!=null) { if (this.m_sentence.ReleaseObject()==0) { this.m_sentence.__dtor(); } this.m_sentence = null; }
				this.m_sentence = sentence;
				gtString str = this.m_sentence.GetField(6/*FIELD_GLL_STATUS*/);
				if (str!=null)
				{
					// Status 'A' marks the fix valid; any other letter, such as 'V', makes it
					// invalid, and a missing field leaves it false.
					this.m_valid = (str.GetChar(0)=='A');
					if (str.ReleaseObject()==0) { str.__dtor(); }
				}
				gtString field_gll_time = this.m_sentence.GetField(5/*FIELD_GLL_UTC*/);
				this.m_utc = new gtDateTime(field_gll_time);
				if (field_gll_time!=null&&field_gll_time.ReleaseObject()==0) { field_gll_time.__dtor(); }
				gtString field_gll_lat = this.m_sentence.GetField(1/*FIELD_GLL_LATITUDE*/);
				gtString field_gll_lon = this.m_sentence.GetField(3/*FIELD_GLL_LONGITUDE*/);
				gtString field_gll_lat_dir = this.m_sentence.GetField(2/*FIELD_GLL_LATITUDE_DIR*/);
				gtString field_gll_lon_dir = this.m_sentence.GetField(4/*FIELD_GLL_LONGITUDE_DIR*/);
				// GLL has no altitude or geoid field, so null is passed for both.
				this.m_position = new gtPosition(field_gll_lat, field_gll_lon, field_gll_lat_dir, field_gll_lon_dir, null, null, (short)datum_inx);
				if (field_gll_lat!=null&&field_gll_lat.ReleaseObject()==0) { field_gll_lat.__dtor(); }
				if (field_gll_lon!=null&&field_gll_lon.ReleaseObject()==0) { field_gll_lon.__dtor(); }
				if (field_gll_lat_dir!=null&&field_gll_lat_dir.ReleaseObject()==0) { field_gll_lat_dir.__dtor(); }
				if (field_gll_lon_dir!=null&&field_gll_lon_dir.ReleaseObject()==0) { field_gll_lon_dir.__dtor(); }
			}
		}

		/// <summary>
		/// Initial state, matching what Close resets, with no objects held.
		/// </summary>
		private void m_init()
		{
			this.m_valid = false;
			this.m_utc = null;
			this.m_position = null;
			this.m_sentence = null;
			this.m_sentence_dirty = true;
		}
	} // gtNmeaGLL
} // GpsToolsNET
