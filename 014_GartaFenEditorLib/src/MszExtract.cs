using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Unpacks a mediascape package (.msz, a zip of the .msl and its content folders) into a folder.
	/// </summary>
	public static class MszExtract
	{
		/// <summary>
		/// Extracts every entry of <paramref name="mszPath"/> under <paramref name="targetFolder"/>,
		/// keeping the entries' folders and dates and overwriting files already there.
		/// <paramref name="processFile"/> hears each entry as it is extracted, and
		/// <paramref name="fileFailure"/> each entry that can't be written (the others still are).
		/// </summary>
		public static void Extract(string mszPath, string targetFolder, ProcessFileHandler processFile, FileFailureHandler fileFailure)
		{
			FastZipEvents events = new FastZipEvents();
			events.ProcessFile = processFile;
			events.FileFailure = fileFailure;
			FastZip zip = new FastZip(events);
			zip.RestoreDateTimeOnExtract = true;
			zip.ExtractZip(mszPath, targetFolder, FastZip.Overwrite.Always, null, null, null, true);
		}
	}
}
