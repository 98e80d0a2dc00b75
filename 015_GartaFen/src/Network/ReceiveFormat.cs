namespace GartaFen.Network
{
	/// <summary>
	/// What format should we receive the response in?
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
public enum ReceiveFormat
	{
		/// <summary>
		/// XML
		/// </summary>
		xml,

		/// <summary>
		/// JSON
		/// </summary>
		json,

		/// <summary>
		/// Form Data
		/// </summary>
		FormData,

		/// <summary>
		/// Plain text
		/// </summary>
		text, 

		// No more access to these from Easel

		/// <summary>
		/// Unknown
		/// </summary>
		unknown, 

		/// <summary>
		/// Active image
		/// </summary>
		image, 

		/// <summary>
		/// Audio
		/// </summary>
		audio, 

		/// <summary>
		/// Flash 
		/// </summary>
		flash, 

		/// <summary>
		/// HTML
		/// </summary>
		html
	}

}
