/*
 * Read-only view of a parsed GLL fix; each property reads m_pNmeaGLL and then throws an Exception
 * carrying its error description if its error number is nonzero.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	public class NmeaGLL
	{
		private gtNmeaGLL m_pNmeaGLL;

		public Position Position
		{
			// Wraps the copy that GetPosition returns.
			get { gtPosition pPosition = this.m_pNmeaGLL.GetPosition(); m_check_err(); return new Position(pPosition); }
		}

		public bool Valid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { bool valid = this.m_pNmeaGLL.GetValid(); m_check_err(); return valid; }
		}

		internal NmeaGLL(gtNmeaGLL nmea_gll)
		{
			this.m_pNmeaGLL = nmea_gll;
		}

		private unsafe void m_check_err()
		{
			if (this.m_pNmeaGLL.GetErrNum()!=0) { throw new Exception(new string(this.m_pNmeaGLL.GetErrDesc())); }
		}
	} // class NmeaGLL
} // GpsToolsNET
