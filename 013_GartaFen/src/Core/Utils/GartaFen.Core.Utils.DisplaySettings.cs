using System.ComponentModel;

namespace GartaFen.Core.Utils
{
	/// <summary>
	/// This enumeration specifies whether to show the Html Control
	/// as soon as the URL is called or requires to wait until it's ready
	/// </summary>
	public enum DisplaySettings
	{
		/// <summary>
		/// Show the HTML displayer as soon as the "LoadUrl" action on this object or "Show" action on a HtmlPage is called.
		/// </summary>
		[Description("Show the HTML displayer as soon as the \"LoadUrl\" action on this object or \"Show\" action on a HtmlPage is called.")]
		Immediate,

		/// <summary>
		/// Show the HTML displayer when the new page has finished loading
		/// </summary>
		[Description("Show the HTML displayer when the new page has finished loading")]
		WhenLoaded,

		/// <summary>
		/// Don't automatically show the HTML display when a new URL is set. Call the Show action to show the HTML display
		/// </summary>
		[Description("Don't automatically show the HTML display when a new URL is set. Call the Show action to show the HTML display")]
		Manual
	}
}

namespace GartaFen.Core
{
	/// <summary>
	/// Raised when a button on a player object is pressed
	/// </summary>
	public delegate void PlayerObjectButtonPressed(	object sender, ButtonPressedEventArgs e);
}
