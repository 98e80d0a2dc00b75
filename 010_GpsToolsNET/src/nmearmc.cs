/*
 * Read-only view of a gtNmeaRMC. Each accessor reads from the wrapped sentence and runs
 * m_check_err before returning.
 */
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	public partial class NmeaRMC
	{
		internal NmeaRMC(gtNmeaRMC v)
		{
			this.m_pNmeaRMC = v;
		}
		
		public double GroundSpeed(short frm)
		{
			double ret = m_pNmeaRMC.GetGroundSpeed(frm);m_check_err();
			return ret;
		}

		public Position Position
		{
			get
			{
				gtPosition p = m_pNmeaRMC.GetPosition();
				m_check_err();
				// Each read makes a new Position wrapper, even if the engine returned null.
				return new Position(p);
			}
		}

		public bool Valid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool ret = m_pNmeaRMC.GetValid();
				m_check_err();
				return ret;
			}
		}

		public double Heading
		{
			get
			{
				double ret = m_pNmeaRMC.GetHeading();m_check_err();
				return ret;
			}
		}
	
		public double MagneticVariation
		{
			get
			{
				double ret = m_pNmeaRMC.GetMagneticVariation();m_check_err();
				return ret;
			}
		}
		
		gtNmeaRMC m_pNmeaRMC;
	}
}
