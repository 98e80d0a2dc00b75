using System;
using System.Diagnostics;

namespace GartaFen.Core.Utils
{
	/// <summary>
	/// Summary description for TimeUtils.
	/// </summary>
	public class TimeUtils
	{

		/// <summary>
		/// Milliseconds from the 64-bit high-resolution counter; only the difference between two readings means anything.
		/// This is greatly faster than (new System.DateTime()).Ticks 
		/// </summary>
		static public long TicksForComparison			
		{ 
			// Milliseconds taken from the 64-bit high-resolution counter, which does not wrap in practice.
			get { long ticks = Stopwatch.GetTimestamp(); return ticks / Stopwatch.Frequency * 1000 + ticks % Stopwatch.Frequency * 1000 / Stopwatch.Frequency; } 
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
