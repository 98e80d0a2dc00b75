/*
 * Exposes a satellite fix's position and fix type. It reads each value from a wrapped gtGpsFix and
 * calls m_check_error after the read; the position comes back as a copy wrapped in a new Position.
 */
namespace GpsToolsNET
{
	public partial class GpsFix
	{
		//Datas.
		private gtGpsFix m_pGpsFix;

		//Properties
		public Position Position
		{
			get 
			{
				gtPosition pPosition = m_pGpsFix.GetPosition();
				m_check_error();

				return new Position(pPosition);
			}
		}

		public int FixType
		{
			get
			{
				int Value = m_pGpsFix.GetFixType();
				m_check_error();
				return Value;
			}
		}

		//Constructor
		internal GpsFix (gtGpsFix pGpsFix)
		{
			m_pGpsFix = pGpsFix;
		}
	}
}
