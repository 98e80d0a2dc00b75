namespace GartaFen.Core
{
	/// <summary>
	/// A directory or folder
	/// </summary>
	public interface IFolder : GartaFen.Core.Interfaces.IScriptObject
	{
		/// <summary>
		/// the absolute path to the folder
		/// </summary>
		string AbsolutePath { get; }

		/// <summary>
		/// the relative path to the folder from the project directory
		/// </summary>
		string RelativePath { get; }
	}
}
