/*
 * Wraps a .NET TimeSpan, which stays zero after the default constructor. The part getters return
 * one component, while the Total getters truncate the whole span to int. For example, 1 day 2
 * hours gives GetHours 2 and GetTotalHours 26.
 */
using System;


namespace GpsToolsNET
{
	internal class gtTimeSpan:gtObject
	{
		//Data Members
		private TimeSpan m_time_span;

		//Constructor
		public gtTimeSpan()
		{
		}

		//Properties
		//Get methods
		public int GetHours()
		{
			return m_time_span.Hours;
		}

		public int GetMinutes()
		{
			return m_time_span.Minutes;
		}

		public int GetSeconds()
		{
			return m_time_span.Seconds;
		}

		public int GetMiliseconds()
		{
			return m_time_span.Milliseconds;
		}

		public int GetTotalDays()
		{
			return (int) m_time_span.TotalDays;
		}

		public int GetTotalHours()
		{
			return (int) m_time_span.TotalHours;
		}

		public int GetTotalMinutes()
		{
			return (int) m_time_span.TotalMinutes;
		}

		public int GetTotalSeconds()
		{
			return (int) m_time_span.TotalSeconds;
		}

		public TimeSpan GetTimeSpanNET()
		{
			return m_time_span;
		}
		
		//Data initializers.
		private void m_init()
		{
		}

		//Destructor.
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}		
	}
}
