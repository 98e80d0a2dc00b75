/*
 * Holds the speed, heading, magnetic variation and validity of one NMEA sentence with command code
 * 6, either loaded from a gtNmeaSentence or set by hand. SetSentence takes a reference on the
 * sentence, resets everything through Close, then fills the values from fields 1, 2, 3 and 5.
 * Setters mark m_sentence_dirty when the held values stop matching the held sentence, and
 * SetSentence clears it after loading.
 */
using System;
using System.Runtime.InteropServices;
namespace GpsToolsNET
{
	internal class gtNmeaVTG : gtObject
	{
		public gtNmeaVTG (gtNmeaSentence sentence)
		{
			m_init ();
			SetSentence (sentence);
		}

		/// <summary>
		/// Ground speed is kept in speed unit 0. The speed getter and setter convert to and from
		/// the caller's unit with Module.ConvertSpeed.
		/// </summary>
		double m_ground_speed;
		double m_heading;
		double m_magnetic_variation;
		bool m_valid;
		gtNmeaSentence m_sentence;
		bool m_sentence_dirty;

		public void SetVelocity (double east, double north)
		{
			if (m_err_num != 0)			// clear out old errors
				m_clear_err0 ();

			// Speed is the vector length in unit 1: east 3 and north 4 give 5. A zero vector has
			// no direction, so heading is forced to 0 rather than taken from Atan2(0, 0).
			SetGroundSpeed (Math.Sqrt (east * east + north * north), 1);
			if (north == 0.0 && east == 0.0)
				SetHeading (0.0);
			else
			{
				double ang = Math.Atan2 (north, east);
				SetHeading (m_trig_to_bearing (ang));
			}
		}

		public double  GetGroundSpeed (int frm)
		{
			return Module.ConvertSpeed(m_ground_speed, 0, frm);
		}

		public void  SetGroundSpeed (double speed, int frm)
		{
			m_ground_speed = Module.ConvertSpeed(speed, frm, 0);
			m_sentence_dirty = true;
		}

		public double  GetHeading ()
		{
			return m_heading;
		}

		public void  SetHeading (double heading)
		{
			if (m_heading != heading)
			{
				m_heading = heading;
				m_sentence_dirty = true;
			}
		}

		public double  GetMagneticVariation ()
		{
			return m_magnetic_variation;
		}

		public void  SetMagneticVariation (double variation)
		{
			if (m_magnetic_variation != variation)
			{
				m_magnetic_variation = variation;
				m_sentence_dirty = true;
			}
		}

		[return: MarshalAs (UnmanagedType.U1)]
		public bool  GetValid ()
		{
			return m_valid;
		}

		public void  SetValid ([MarshalAs (UnmanagedType.U1)] bool valid)
		{
			if (m_valid != valid)
			{
				m_valid = valid;
				m_sentence_dirty = true;
			}
		}

		public void  SetSentence (gtNmeaSentence sentence)
		{
			// A null sentence or one with any other command is ignored, leaving the current values
			// and sentence in place.
			if (sentence != null && sentence.GetCmd () == 6)		// VTG
			{
				// The new sentence is referenced before Close releases the old one, so passing the
				// same sentence again cannot free it.
				sentence.AddReference ();
				Close ();
				if (m_sentence != null)
				{
					if (m_sentence.ReleaseObject () == 0)
						m_sentence.__dtor ();
					m_sentence = null;
				}
				m_sentence = sentence;
				gtString field;
				// set valid
				field = m_sentence.GetField (2);
				if (field != null)
				{
					m_valid = (field.GetChar (0) == 'T');	// true or false?
					if (field.ReleaseObject () == 0)
						field.__dtor ();
				}
				// set speed
				field = m_sentence.GetField (5);
				if (field != null)
				{
					// The field is stored without ConvertSpeed, so it is taken as already being in
					// internal unit 0.
					m_ground_speed = field.ToDouble ();
					if (field.ReleaseObject () == 0)
						field.__dtor ();
				}
				// set heading
				field = m_sentence.GetField (1);
				if (field != null)
				{
					m_heading = field.ToDouble ();
					if (field.ReleaseObject () == 0)
						field.__dtor ();
				}
				// set variation
				field = m_sentence.GetField (3);
				if (field != null)
				{
					// A zero field leaves variation at the 0 set by Close. Otherwise variation is
					// heading minus this field, so heading 100 and field 95 give 5. This is why
					// heading must be read before this field.
					double var = field.ToDouble ();
					if (var != 0)
						m_magnetic_variation = m_heading - var;
					if (field.ReleaseObject () == 0)
						field.__dtor ();
				}
				m_sentence_dirty = false;
			}
		}

		public override void Close ()
		{
			if (m_sentence != null)
			{
				if (m_sentence.ReleaseObject () == 0)
					m_sentence.__dtor ();
				m_sentence = null;
			}
			m_valid = false;
			m_ground_speed = 0.0;
			m_heading = 0.0;
			m_magnetic_variation = 0.0;
			m_sentence_dirty = true;
		}

		void m_init ()
		{
			m_valid = false;
			m_ground_speed = 0.0;
			m_heading = 0.0;
			m_magnetic_variation = 0.0;
			m_sentence = null;
			m_sentence_dirty = true;
		}

		/// <summary>
		/// Turns a maths angle in radians (0 = east, counter-clockwise) into a compass bearing in
		/// degrees. East 0 gives 90 and north π/2 gives 0. West π gives -π/2, which wraps to 3π/2,
		/// that is 270.
		/// </summary>
		double m_trig_to_bearing (double v)
		{
			v = (+Math.PI / 2.0) - v;
			if (v < 0.0)
				v += 2.0 * Math.PI;
			return v * (180.0 / Math.PI);
		}
	};
};
