namespace GartaFen.Attributes.Assembly
{
	/// <summary>
	/// The release status of a platform
	/// </summary>
	public enum PlatformTypes
	{
		/// <summary>
		/// Publicly available
		/// </summary>
		Public,

		/// <summary>
		/// Experimental
		/// </summary>
		Experimental
	}
}
