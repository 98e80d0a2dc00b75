/*
 * Exposes the HDOP, VDOP and PDOP values of a gtQuality as read-only properties. Each getter calls
 * the wrapped object, then runs m_check_err.
 */
namespace GpsToolsNET
{
	public partial class Quality
	{
		internal Quality(gtQuality v)
		{
			this.m_pQuality = v;
		}
		
		public double HDOP
		{
			get
			{
				double ret = m_pQuality.GetHDOP();m_check_err();
				return ret;
			}
		}
		
		public double VDOP
		{
			get
			{
				double ret = m_pQuality.GetVDOP();m_check_err();
				return ret;
			}
		}
		
		public double PDOP
		{
			get
			{
				double ret = m_pQuality.GetPDOP();m_check_err();
				return ret;
			}
		}
		
		gtQuality m_pQuality;
	}
}
