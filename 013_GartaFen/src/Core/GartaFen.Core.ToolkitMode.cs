namespace GartaFen.Core
{
	/// <summary>
	/// The mode the toolkit is running in
	/// </summary>
	public enum ToolkitMode
	{
		/// <summary>
		/// Client mode
		/// </summary>
		Client,

		/// <summary>
		/// Emulator mode
		/// </summary>
		Emulator,

		/// <summary>
		/// Editor mode
		/// </summary>
		Editor
	}
}
