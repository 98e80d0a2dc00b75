/*
 * Wraps a .NET DateTime for the toolkit's object model. It can be built from a DateTime, from
 * another instance, or from NMEA date and time strings parsed by m_set_date_time. Add and
 * Substract return new instances and leave this one unchanged; Now, UTC and Ticks read the system
 * clock.
 */
using System;

namespace GpsToolsNET
{
	internal partial class gtDateTime : gtObject
	{
		public gtDateTime(DateTime v)
		{
			m_date_time = v;
		}

		public gtDateTime(gtDateTime v)
		{
			m_date_time = v.m_date_time;
		}

		/// <summary>
		/// From an NMEA time hhmmss.sss, on 1 January of year 1.
		/// </summary>
		public gtDateTime(gtString hhmmss)
		{
			m_set_date_time(null, hhmmss);
		}

		public gtDateTime(gtString ddmmyy, gtString hhmmss)
		{
			m_set_date_time(ddmmyy, hhmmss);
		}

		//Data Members
		DateTime m_date_time;

		//Operations
		public gtDateTime Add (gtTimeSpan time_span)
		{
			// A null span still yields a new copy rather than this instance, so the caller gets a
			// separate object either way.
			if (time_span == null)
				return new gtDateTime(this);

			TimeSpan t = time_span.GetTimeSpanNET();
			DateTime d = m_date_time.Add(t);

			return new gtDateTime(d);
		}

		public gtDateTime Substract (gtTimeSpan time_span)
		{
			if (time_span == null)
				return new gtDateTime(this);

			TimeSpan t = time_span.GetTimeSpanNET();
			DateTime d = m_date_time.Subtract(t);

			return new gtDateTime(d);
		}

		public gtString ToString (int frm)
		{
			return null;
		}

		//Properties

		//Get methods
		public int GetYear()
		{
			return m_date_time.Year;
		}

		public int GetMonth()
		{
			return m_date_time.Month;
		}

		public int GetDay()
		{
			return m_date_time.Day;
		}

		public int GetHour()
		{
			return m_date_time.Hour;
		}

		public int GetMinute()
		{
			return m_date_time.Minute;
		}

		public int GetSecond()
		{
			return m_date_time.Second;
		}

		public int GetMilisecond()
		{
			return m_date_time.Millisecond;
		}

		//Local date.
		public static gtDateTime Now()
		{
			DateTime dt = DateTime.Now;
			return new gtDateTime(dt);
		}

		//Date time now in Coordinated Universal Time.
		public static gtDateTime UTC()
		{
			DateTime dt = DateTime.UtcNow;
			return new gtDateTime(dt);
		}

		public static int DiffSeconds (gtDateTime first, gtDateTime last)
		{
			if (first != null && last != null)
			{
				TimeSpan t = last.m_date_time.Subtract(first.m_date_time);
				// Truncates toward zero, so 90.9 s gives 90. A last earlier than first gives a
				// negative count, and a null argument gives 0.
				return (int) t.TotalSeconds;
			}

			return 0;
		}

		private static long m_first_tick = 0;

		/// <summary>
		/// The first call records the baseline and returns 0. Later calls return milliseconds since
		/// that baseline (10,000 ticks each), and the uint wraps after about 49.7 days.
		/// </summary>
		public static uint Ticks()
		{
			if (m_first_tick == 0L)
			{
				DateTime dt = DateTime.Now;
				m_first_tick = dt.Ticks;
			}

			DateTime dt2 = DateTime.Now;
			return (uint) ((dt2.Ticks - m_first_tick)/10000L);
		}

		public DateTime GetDateTimeNET()
		{
			return m_date_time;
		}

		private void m_init()
		{
		}

		private void m_set_date_time(gtString ddmmyy, gtString hhmmss)
		{
			int yy, mm, dd;

			//Declare default values
			dd = 1;
			mm = 1;
			yy = 1;

			if (ddmmyy != null)
			{
				// The date is read as one integer and split by division. For example, 150398 gives
				// day 15, month 3 and year 98, which becomes 1998 below.
				int v = ddmmyy.ToInt();

				dd = v/10000;
				mm = (v/100)%100;
				yy = v%100;

				if (yy < 80)
					yy += 2000;		//Let's use 2000's
				else
					yy += 1900;		//1900's
			}

			int hh, min, ss, ms;
			hh = min = ss = ms = 0;

			if (hhmmss != null)
            {
				// The time is split the same way: 123519.25 gives hour 12, minute 35, rem 19.25
				// and second 19.
				double v = hhmmss.ToDouble();

				hh = (int) (v*0.0001);
				min = ((int) (v*0.01))%100;

				double rem = v - hh*10000 - min*100;
				ss = (int) rem;

				// The small addend stops a fraction such as 0.25 from computing just under 250 and
				// truncating to 249; here ms becomes 250.
				ms = (int) (((rem-ss)*1000)+0.000005);
			}

			try
			{
				// Out-of-range parts such as month 13 or hour 25 make the constructor throw, and
				// the catch substitutes 0001-01-01 01:01:01.001.
				m_date_time = new DateTime(yy, mm, dd, hh, min, ss, ms);
			}
			catch ( Exception )
			{
				m_date_time = new DateTime(1, 1, 1, 1, 1, 1, 1);
			}
		}
	
		//Destructor
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
