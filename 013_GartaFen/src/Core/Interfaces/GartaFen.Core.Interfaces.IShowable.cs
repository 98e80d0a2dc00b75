namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// An Easel object that defines a Show method
	/// </summary>
	public interface IShowable : IPlaylistItem
	{
		/// <summary>
		/// Do "whatever"
		/// </summary>
		void Show();
		
	}
}
