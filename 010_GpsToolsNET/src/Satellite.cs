/*
 * Read-only view of one gtSatellite. Every getter reads from the wrapped object and then runs
 * m_check_err before returning.
 */
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	public partial class Satellite
	{
		internal Satellite(gtSatellite v)
		{
			this.m_pSatellite = v;
		}
		
		public short ID
		{
			get
			{
				// ID is the object's handle, not a separate field. It is cast to short, so handles
				// above 32767 wrap.
				short ret = (short)m_pSatellite.GetHandle();m_check_err();
				return ret;
			}
		}
		
		public short SNR
		{
			get
			{
				short ret = m_pSatellite.GetSNR();m_check_err();
				return ret;
			}
		}
		
		public short Elevation
		{
			get
			{
				short ret = m_pSatellite.GetElevation();m_check_err();
				return ret;
			}
		}
		
		public short Azimuth
		{
			get
			{
				short ret = m_pSatellite.GetAzimuth();m_check_err();
				return ret;
			}
		}
	
		public bool UsedForFix
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				bool ret = m_pSatellite.GetUsedForFix();
				m_check_err();
				return ret;
			}
		}
	
		gtSatellite m_pSatellite;
	}
}
