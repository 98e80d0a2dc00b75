namespace GartaFen.Core
{
	/// <summary>
	/// A folder object whose folder in the content directory belongs to the project as a whole:
	/// every file under it (AbsolutePath) is part of the mediascape, whether an object names it or
	/// not, e.g. a web site's pages, styles and pictures (WebPages).
	/// </summary>
	public abstract class ExternalFilesFolder : Folder
	{
	}
}
