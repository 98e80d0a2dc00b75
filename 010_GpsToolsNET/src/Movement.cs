/*
 * Exposes a movement's ground speed, heading and magnetic variation by reading each from the
 * wrapped gtMovement and calling m_check_err before returning the value.
 */
namespace GpsToolsNET
{
    public partial class Movement
    {
        gtMovement m_pMovement;

        /// <summary>
        /// frm is passed through unchanged: 0 gives the stored speed, 1 to 3 give it scaled, and
        /// any other value gives 0.0 with error 10003 set inside gtMovement.
        /// </summary>
        public double Speed( short frm )
        {
          
            double speed = m_pMovement.GetGroundSpeed( frm );
            
            m_check_err();
                
       
            return speed;
        }

        public double Heading
        {
            get	
            {
                double heading = m_pMovement.GetHeading();

                m_check_err();

                return heading;
            }
        }

        public double MagneticVariation
        {
            get	
            {
                double magn_var = m_pMovement.GetMagneticVariation();

                m_check_err();

                return magn_var;
            }
        }

        internal Movement( gtMovement pMovement )
        {
            m_pMovement = pMovement;

        }
    }
}
