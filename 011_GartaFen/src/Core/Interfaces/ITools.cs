namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// An object of the Tools section.
	/// </summary>
	public interface ITools : IScriptObject
	{
	}
}
