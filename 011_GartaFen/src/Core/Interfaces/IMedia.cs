namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// An object of the Media section.
	/// </summary>
	public interface IMedia : IScriptObject
	{
	}
}
