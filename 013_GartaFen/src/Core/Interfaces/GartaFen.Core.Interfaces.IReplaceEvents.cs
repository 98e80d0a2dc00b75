namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// This interface should be implemented by objects that have to act when before or after a datafile is replaced.
	/// Datafile should be implemented as a public instance property with get and set accessors
	/// </summary>
	public interface IReplaceEvents : IFileBased
	{
		/// <summary>
		/// This methods is invoked just before a datafile is replaced
		/// </summary>
		void OnReplacingFile();

		/// <summary>
		/// This method is invoked just after a datafile has been replaced
		/// </summary>
		void OnReplacedFile();
	}
}
