using System;

namespace GartaFen.Core.Utils
{
	/// <summary>
	/// Summary description for TimeUtils.
	/// </summary>
	public class TimeUtils
	{

		/// <summary>
		/// the number of ticks since the last time-wraparound issue occurred which is  the time the system has been alive.
		/// This is greatly faster than (new System.DateTime()).Ticks 
		/// </summary>
		static public long TicksForComparison			
		{ 
			// Environment.TickCount is a signed int that wraps after about 24.9 days, so this
			// value can turn negative or jump backwards.
			get { return System.Environment.TickCount; } 
		}

	}

	public class MilliSecondAgeCounter
	{
		public MilliSecondAgeCounter()
		{
			// All three members take their timestamps from this same int millisecond counter.
			_bornAt = System.Environment.TickCount;
		}

		public int Age
		{
			// Int subtraction wraps, so the age stays right across one TickCount wraparound as
			// long as the real age is below about 24.9 days.
			get { return System.Environment.TickCount - _bornAt; }
		}

		public void Reset()
		{
			_bornAt = System.Environment.TickCount;
		}

		private int _bornAt;
	}
}
