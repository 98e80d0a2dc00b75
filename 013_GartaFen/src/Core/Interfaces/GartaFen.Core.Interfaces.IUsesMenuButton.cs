namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// A media-playing device implementing this interface will respond to the main menu button.
	/// </summary>
	public interface IUsesMenuButton
	{
		/// <summary>
		/// Handles the input
		/// </summary>
		void MenuButtonClicked();
	}
}
