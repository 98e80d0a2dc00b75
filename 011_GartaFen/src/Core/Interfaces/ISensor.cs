namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// A device of the Sensors section.
	/// </summary>
	public interface ISensor : IScriptObject
	{
	}
}
