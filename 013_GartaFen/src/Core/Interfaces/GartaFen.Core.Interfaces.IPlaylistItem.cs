namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// A media item that a playlist can queue.
	/// </summary>
	public interface IPlaylistItem : IScriptObject
	{
	}
}
