namespace GartaFen.Core
{
	/// <summary>
	/// Hands GpsToolsNET the toolkit's licence before its GPS code is used. No licence key comes
	/// with this build, so GpsToolsNET's check keeps refusing.
	/// </summary>
	public class GpsToolsLicence
	{
		public static void LicenceSoftware()
		{
			new GpsToolsNET.License().GateLicense(null, null);
		}
	}
}
