namespace GpsToolsNET
{
	using System;

	/// <summary>
	/// One fix: time, fix type and position, each handed out with reference counting.
	/// </summary>
	internal class gtGpsFix:gtObject
	{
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
			Finalize();
		}
	}
}
