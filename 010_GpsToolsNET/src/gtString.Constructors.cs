using System;
using System.Globalization;

namespace GpsToolsNET
{
	internal partial class gtString
	{
		public gtString(string v)
		{
			m_init();
			m_pString = v;
		}

		unsafe public gtString(sbyte* v)
		{
			m_init();
			m_create(v, null, null);
		}

		/// <summary>
		/// Takes exactly len characters, zeros included.
		/// </summary>
		unsafe public gtString(sbyte* v, int len)
		{
			m_init();
			m_pString = len > 0 ? new string(v, 0, len) : String.Empty;
		}

		public gtString(int v) : this(v.ToString(CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// Dot as decimal separator, with exactly decimals digits after it.
		/// </summary>
		public gtString(double v, int decimals) : this(v.ToString("F" + decimals, CultureInfo.InvariantCulture))
		{
		}

		/// <summary>
		/// An angle as text. frm 0 gives degrees, minutes and seconds with the hemisphere letter,
		/// e.g. 51°30'15.123"N; frm 1 (latitude) and 2 (longitude) give the parts delimited by
		/// spaces, e.g. 51 30 15.123 and 005 30 15.123.
		/// </summary>
		public gtString(short degrees, short minutes, double seconds, sbyte hemi, int frm)
		{
			m_init();
			CultureInfo c = CultureInfo.InvariantCulture;
			if (frm == 0)
				m_pString = String.Format(c, "{0}°{1:00}'{2:00.000}\"{3}", degrees, minutes, seconds, (char)hemi);
			else
				m_pString = String.Format(c, frm == 2 ? "{0:000} {1:00} {2:00.000}" : "{0:00} {1:00} {2:00.000}", degrees, minutes, seconds);
		}
	}
}
