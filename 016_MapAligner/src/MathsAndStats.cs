using System;
using System.Collections;

namespace MapAligner
{
	/// <summary>
	/// Averages and spreads of the GPS readings (lists of doubles) taken for a point.
	/// </summary>
	public class MathsAndStats
	{
		public static double Average(ArrayList values)
		{
			double sum = 0;
			foreach (double v in values)
			{
				sum += v;
			}
			return values.Count == 0 ? 0 : sum / values.Count;
		}

		/// <summary>
		/// The sample standard deviation; 0 for fewer than two readings.
		/// </summary>
		public static double GetStandardDeviation(ArrayList values)
		{
			if (values.Count < 2)
			{
				return 0;
			}
			double average = Average(values);
			double sum = 0;
			foreach (double v in values)
			{
				sum += (v - average) * (v - average);
			}
			return Math.Sqrt(sum / (values.Count - 1));
		}
	}
}
