namespace GartaFen.Media.Flash
{
	/// <summary>
	/// Possible status values that can be returned from the Flash player
	/// </summary>
	public enum Status
	{
		/// <summary>
		/// Nothing currently showing
		/// </summary>
		Dormant,

		/// <summary>
		/// Movie playing
		/// </summary>
		Playing, 

		/// <summary>
		/// Movie paused
		/// </summary>
		Paused

	}
}
