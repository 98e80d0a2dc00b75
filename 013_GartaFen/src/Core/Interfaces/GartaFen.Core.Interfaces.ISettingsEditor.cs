namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// An object that can show an editor for its settings
	/// </summary>
	public interface ISettingsEditor
	{
		/// <summary>
		/// Shows the settings
		/// </summary>
		void ShowSettings();
	}
}
