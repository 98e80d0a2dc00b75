namespace GpsToolsNET
{
	using System;

	/// <summary>
	/// One fix: time, fix type and position, each handed out with reference counting.
	/// </summary>
	internal class gtGpsFix:gtObject
	{
		/// <summary>
		/// A fix from an RMC, GLL or GGA sentence. The fix type is GGA's (0 none, 1 GPS, 2 DGPS), or 1
		/// for a valid RMC or GLL. A GGA or GLL time takes its date from last_utc, and an RMC or GLL
		/// position its altitude from last_position, the last GGA's.
		/// </summary>
		public gtGpsFix(gtNmeaSentence sentence, short datum_inx, gtPosition last_position, gtDateTime last_utc)
		{
			gtString type;
			switch (sentence.GetCmd())
			{
				case 1:
					gtNmeaRMC rmc = new gtNmeaRMC(sentence, datum_inx);
					m_FixType = rmc.GetValid() ? 1 : 0;
					m_pPosition = rmc.GetPositionNoCopy();
					m_pDate = rmc.GetUTC();
					if (rmc.ReleaseObject() == 0) rmc.__dtor();
					break;
				case 2:
					gtNmeaGLL gll = new gtNmeaGLL(sentence, datum_inx);
					m_FixType = gll.GetValid() ? 1 : 0;
					m_pPosition = gll.GetPositionNoCopy();
					m_pDate = gll.GetUTC();
					if (gll.ReleaseObject() == 0) gll.__dtor();
					break;
				case 3:
					gtNmeaGGA gga = new gtNmeaGGA(sentence, datum_inx);
					type = sentence.GetField(6);
					m_FixType = type != null ? type.ToInt() : 0;
					m_pPosition = gga.GetPositionNoCopy();
					m_pDate = gga.GetUTC();
					if (gga.ReleaseObject() == 0) gga.__dtor();
					break;
			}
			if (m_pDate != null && last_utc != null && sentence.GetCmd() != 1)
			{
				DateTime day = last_utc.GetDateTimeNET().Date, time = m_pDate.GetDateTimeNET();
				if (m_pDate.ReleaseObject() == 0) m_pDate.__dtor();
				m_pDate = new gtDateTime(day.Add(time.TimeOfDay));
			}
			if (m_pPosition != null && last_position != null && sentence.GetCmd() != 3)
			{
				m_pPosition.SetAltitude(last_position.GetAltitude(0), 0);
				m_pPosition.SetAltitude(last_position.GetAltitude(1), 1);
			}
		}

		//Data members.
		private double m_UTC;
		private int m_FixType;
		private gtPosition m_pPosition;
		private gtDateTime m_pDate;

		//Properties

		public gtDateTime GetUTC()
		{
			// The returned date has an added reference for the caller to release.
			if (m_err_num != 0)
				m_clear_err0();

			if (m_pDate != null)
				m_pDate.AddReference();

			return m_pDate;
		}

		public int GetFixType()
		{
			if (m_err_num != 0)
				m_clear_err0();

			return m_FixType;
		}

		/// <summary>
		/// Gets the position GPS system has.
		/// You can't alter the returned position instance. If you instead want to work with a modifyable
		/// object, you can get a primitive copy of it by calling Copy on the returned object.
		/// </summary>
		public gtPosition GetPosition()
		{
			if (m_err_num != 0)
				m_clear_err0();

			//Make a copy of it and return the copy.
			gtPosition p;

			// A copy keeps callers from changing the fix's own position.
			if (m_pPosition != null)
				p = m_pPosition.Copy();
			else
				p = null;

			return p;
		}

		/// <summary>
		/// Gets the position GPS system has. You should avoid altering the returned position instance. This
		/// is a reference to the actual position the gtGpsFix object holds. If you instead want to work with a modifyable
		/// object, you can get a primitive copy of it by calling Copy on the returned object.
		/// </summary>
		public gtPosition GetPositionNoCopy()
		{
			if (m_err_num != 0)
				m_clear_err0();

			// This returns the shared instance itself, so changes to it alter the fix.
			if (m_pPosition != null)
				m_pPosition.AddReference();

			return m_pPosition;
		}

		//Destructor
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
