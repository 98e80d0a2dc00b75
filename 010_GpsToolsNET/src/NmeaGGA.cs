/*
 * Exposes a parsed GGA fix read-only: each property calls the matching getter on m_pNmeaGGA and
 * then m_check_err, which throws an Exception carrying that object's error description whenever
 * its error number is nonzero.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	public class NmeaGGA
	{
		private gtNmeaGGA m_pNmeaGGA;

		public Position Position
		{
			// GetPosition hands back a copy, and that copy is what the new Position wraps.
			get { gtPosition pPosition = this.m_pNmeaGGA.GetPosition(); m_check_err(); return new Position(pPosition); }
		}

		public bool Valid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { bool valid = this.m_pNmeaGGA.GetValid(); m_check_err(); return valid; }
		}

		public Int16 SatellitesInView
		{
			get { Int16 inView = this.m_pNmeaGGA.GetSatellitesInView(); m_check_err(); return inView; }
		}

		public double HDOP
		{
			get { double hdop = this.m_pNmeaGGA.GetHDOP(); m_check_err(); return hdop; }
		}

		internal NmeaGGA(gtNmeaGGA nmea_gga)
		{
			this.m_pNmeaGGA = nmea_gga;
		}

		private unsafe void m_check_err()
		{
			if (this.m_pNmeaGGA.GetErrNum()!=0) { throw new Exception(new string(this.m_pNmeaGGA.GetErrDesc())); }
		}
	} // class NmeaGGA
} // GpsToolsNET
