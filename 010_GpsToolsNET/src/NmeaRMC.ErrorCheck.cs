/*
 * Throws an Exception carrying m_pNmeaRMC's error description when its error number is nonzero.
 */
namespace GpsToolsNET
{
	public partial class NmeaRMC
	{
		private unsafe void m_check_err() { if (m_pNmeaRMC.GetErrNum() != 0) throw new System.Exception(new string(m_pNmeaRMC.GetErrDesc())); }
	}
} // GpsToolsNET
