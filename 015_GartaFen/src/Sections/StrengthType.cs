namespace GartaFen.Sections
{
	/// <summary>
	/// The strength of a WiFi signal, from no wireless adapter up to excellent (WiFiDriver.DecibelsToSignalStrength).
	/// </summary>
	public enum StrengthType
	{
		NotAWirelessAdapter,
		NoSignal,
		VeryLow,
		Low,
		Good,
		VeryGood,
		Excellent
	}
}
