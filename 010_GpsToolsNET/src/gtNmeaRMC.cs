/*
 * Parses an RMC sentence into validity, ground speed, heading, magnetic variation, UTC date-time
 * and a position, and lets each be changed afterwards. The constructor runs m_init and then
 * SetSentence; SetSentence calls Close to release held objects and zero the numbers before reading
 * fields. Ground speed is stored in unit 0 of Module.ConvertSpeed and converted on each get and
 * set. SetVelocity derives both speed and heading from east and north components. Getters that
 * return objects add a reference, except GetPosition, which returns a copy.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	unsafe class gtNmeaRMC : gtObject
	{
		public gtNmeaRMC(gtNmeaSentence sentence, int datum_inx)
		{
			this.m_init();
			this.SetSentence(sentence, datum_inx);
		}

		/// <summary>
		/// Held in the unit numbered 0 by Module.ConvertSpeed; SetSentence stores the field value
		/// as read, without conversion.
		/// </summary>
		private double m_ground_speed;
		private bool m_valid;
		private double m_heading;
		private double m_magnetic_variation;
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
			this.m_ground_speed = 0;
			this.m_heading = 0;
			this.m_magnetic_variation = 0;
			this.m_sentence_dirty = true;
		}

		/// <summary>
		/// Converts from the stored unit 0 to the unit frm asks for; SetGroundSpeed converts the
		/// other way.
		/// </summary>
		public double GetGroundSpeed(int frm)
		{
			return Module.ConvertSpeed(this.m_ground_speed,0,frm);
		}

		public void SetGroundSpeed(double speed, int frm)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			this.m_ground_speed = Module.ConvertSpeed(speed,frm,0);
			this.m_sentence_dirty = true;
		}

		/// <summary>
		/// Speed is the vector length in unit 1, so east 3 and north 4 give 5. A zero vector gets
		/// heading 0 directly, because Atan2(0,0) is 0, which would map to a bearing of 90.
		/// </summary>
		public void SetVelocity(double east, double north)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			this.SetGroundSpeed(Math.Sqrt(east*east+north*north),1);
			if (north==0&&east==0)
			{
				this.SetHeading(0);
			}
			else
			{
				double trig = Math.Atan2(north,east);
				this.SetHeading(this.m_trig_to_bearing(trig));
			}
		}

		public gtDateTime GetUTC()
		{
			if (this.m_utc!=null) { this.m_utc.AddReference(); } return this.m_utc;
		}

		public void SetUTC(gtDateTime date_time)
		{
			if (date_time!=null) { date_time.AddReference(); }
			if (this.m_utc!=null) { if (this.m_utc.ReleaseObject()==0) { this.m_utc.__dtor(); } this.m_utc = null; }
			this.m_utc = date_time; this.m_sentence_dirty = true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetValid() { return m_valid; }

		public void SetValid([MarshalAs(UnmanagedType.U1)] bool valid)
		{
			if (this.m_valid!=valid) { this.m_valid = valid; this.m_sentence_dirty = true; }
		}

		public double GetHeading() { return m_heading; }

		/// <summary>
		/// Any earlier error number is cleared first, and the dirty flag is set only when the
		/// heading changes.
		/// </summary>
		public void SetHeading(double heading)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			if (this.m_heading!=heading) { this.m_heading = heading; this.m_sentence_dirty = true; }
		}

		public double GetMagneticVariation() { return m_magnetic_variation; }

		public void SetMagneticVariation(double variation)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			if (this.m_magnetic_variation!=variation) { this.m_magnetic_variation = variation; this.m_sentence_dirty = true; }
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

		public void SetPosition(gtPosition position)
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			if (this.m_position!=null) { if (this.m_position.ReleaseObject()==0) { this.m_position.__dtor(); } this.m_position = null; }
			if (position!=null) { this.m_position = position.Copy(); } this.m_sentence_dirty = true;
		}

		public void SetSentence(gtNmeaSentence sentence, int datum_inx)
		{
			if (sentence!=null&&sentence.GetCmd()==1/*E_NMEA_CMD_RMC*/)
			{
				// Referenced before Close, because Close releases m_sentence and the incoming
				// sentence may be that same object.
				sentence.AddReference();
				this.Close();
				if (this.m_sentence!=null) { if (this.m_sentence.ReleaseObject()==0) { this.m_sentence.__dtor(); } this.m_sentence = null; }
				this.m_sentence = sentence;
				gtString field_rmc_status = this.m_sentence.GetField(2/*FIELD_RMC_STATUS*/);
				if (field_rmc_status!=null)
				{
					// Status 'A' means valid; 'V', for example, gives false, and a missing field
					// keeps the false set by Close.
					this.m_valid = (field_rmc_status.GetChar(0)=='A');
					if (field_rmc_status.ReleaseObject()==0) { field_rmc_status.__dtor(); }
				}
				gtString field_rmc_speed = this.m_sentence.GetField(7/*FIELD_RMC_SPEED*/);
				if (field_rmc_speed!=null)
				{
					this.m_ground_speed = field_rmc_speed.ToDouble();
					if (field_rmc_speed.ReleaseObject()==0) { field_rmc_speed.__dtor(); }
				}
				gtString field_rmc_heading = this.m_sentence.GetField(8/*FIELD_RMC_HEAD*/);
				if (field_rmc_heading!=null)
				{
					this.m_heading = field_rmc_heading.ToDouble();
					if (field_rmc_heading.ReleaseObject()==0) { field_rmc_heading.__dtor(); }
				}
				gtString field_rmc_variation = this.m_sentence.GetField(10/*FIELD_RMC_VARIATION*/);
				if (field_rmc_variation!=null)
				{
					this.m_magnetic_variation = field_rmc_variation.ToDouble();
					if (field_rmc_variation.ReleaseObject()==0) { field_rmc_variation.__dtor(); }
				}
				gtString rmc_WoE = this.m_sentence.GetField(11/*FIELD_RMC_VAR_W_E*/);
				if (rmc_WoE!=null)
				{
					// A west variation is stored as a negative number: "3.1" with 'W' becomes
					// -3.1, while with 'E' it stays 3.1.
					if (rmc_WoE.GetChar(0)=='W') { this.m_magnetic_variation = -this.m_magnetic_variation; }
					if (rmc_WoE.ReleaseObject()==0) { rmc_WoE.__dtor(); }
				}
				gtString rmc_date = this.m_sentence.GetField(9/*FIELD_RMC_DATE*/);
				gtString rmc_time = this.m_sentence.GetField(1/*FIELD_TIME*/);
				// Date and time come from separate fields and are combined into one gtDateTime.
				this.m_utc = new gtDateTime(rmc_date, rmc_time);
				if (rmc_date!=null&&rmc_date.ReleaseObject()==0) { rmc_date.__dtor(); }
				if (rmc_time!=null&&rmc_time.ReleaseObject()==0) { rmc_time.__dtor(); }
				gtString rmc_lat = this.m_sentence.GetField(3/*FIELD_RMC_LATITUDE*/);
				gtString rmc_lon = this.m_sentence.GetField(5/*FIELD_RMC_LONGITUDE*/);
				gtString rmc_lat_dir = this.m_sentence.GetField(4/*FIELD_RMC_LATITUDE_DIR*/);
				gtString rmc_lon_dir = this.m_sentence.GetField(6/*FIELD_RMC_LONGITUDE_DIR*/);
				// RMC gives no altitude or geoid, so both are passed as null.
				this.m_position = new gtPosition(rmc_lat, rmc_lon, rmc_lat_dir, rmc_lon_dir, null, null, (short)datum_inx);
				if (rmc_lat!=null&&rmc_lat.ReleaseObject()==0) { rmc_lat.__dtor(); }
				if (rmc_lon!=null&&rmc_lon.ReleaseObject()==0) { rmc_lon.__dtor(); }
				if (rmc_lat_dir!=null&&rmc_lat_dir.ReleaseObject()==0) { rmc_lat_dir.__dtor(); }
				if (rmc_lon_dir!=null&&rmc_lon_dir.ReleaseObject()==0) { rmc_lon_dir.__dtor(); }
			}
		}

		/// <summary>
		/// The same starting state that Close leaves, with no objects held.
		/// </summary>
		private void m_init()
		{
			this.m_valid = false;
			this.m_ground_speed = 0;
			this.m_heading = 0;
			this.m_magnetic_variation = 0;
			this.m_utc = null;
			this.m_position = null;
			this.m_sentence = null;
			this.m_sentence_dirty = true;
		}

		/// <summary>
		/// Turns a math angle in radians (counterclockwise from east) into a compass bearing in
		/// degrees (clockwise from north): subtract it from π/2, add 2π when the result is
		/// negative, then multiply by 180/π. For example, 0 gives 90, π/2 gives 0, and π gives -π/2
		/// + 2π = 3π/2, which is 270.
		/// </summary>
		private double m_trig_to_bearing(double v)
		{
			v = Math.PI/2-v;
			if (v<0) { v = v+Math.PI*2; }
			return v*57.29577951308232;
		}
	} // gtNmeaRMC
} // GpsToolsNET
