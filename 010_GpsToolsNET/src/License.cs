/*
 * Public licence entry point. GateLicense turns the email and key into gtString values, passing
 * nulls through unchanged, and hands both to the static gtNmeaSerial.GateLicense.
 */
namespace GpsToolsNET
{
	public class License
	{
		//Data members
		private gtLicense m_pLicense;
		
		public License()
		{
			m_pLicense = new gtLicense();
		}

		//Methods
		public void GateLicense (string Email, string Key)
		{
			gtString EmailGT;
			gtString KeyGT;
			
			if (Key != null)
				KeyGT = new gtString(Key);
			else
				KeyGT = null;
				
			if (Email != null)
				EmailGT = new gtString(Email);
			else
				EmailGT = null;
				
			gtNmeaSerial.GateLicense(EmailGT, KeyGT);
		}
	}
}
