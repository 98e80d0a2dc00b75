namespace GartaFen.Core
{
	/// <summary>
	/// State of the GPS receiver
	/// </summary>
	public enum GpsState
	{
		/// <summary>
		/// No receiver is connected
		/// </summary>
		NotConnected,

		/// <summary>
		/// Connected, but without a position fix
		/// </summary>
		NoFix,

		/// <summary>
		/// Connected with a position fix
		/// </summary>
		HasFix
	}
}
