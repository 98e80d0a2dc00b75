namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// Easel object which has an associated file
	/// </summary>
	public interface IFileBased : IScriptObject
	{
		/// <summary>
		/// the data file
		/// </summary>
		RequiredFile Datafile
		{
			// Required by IReplaceEvents, whose callbacks run around replacing this file.
			get;
			set;
		}
	}
}
