using System;
using System.Collections.Generic;
using System.IO;
using GartaFen.Core.Utils;
using GartaFen.EditorLib.ActiveSync;
using static GartaFen.EditorLib.FileManagement.BaseScriptCopier;
using OpenNETCF.Desktop.Communication;

namespace mscapelibrary
{
	class LibraryUtils
	{
		/// <summary>
		/// static helper function that builds the list of files to copy from the 
		/// the soure libraries to the project file system.  Both the creation of a new project and the
		/// additions of scapes to an existing project use this function
		/// </summary>
		public static List<ProjectFile> CreateFileCopyList(string destDirectory, Dictionary<string, MscapeInfo> selectedScapes, RAPI rapi)
		{
			List<ProjectFile> zipTable = new List<ProjectFile>();

			foreach (KeyValuePair<string, MscapeInfo> kvp in selectedScapes)
			{
				MscapeInfo scape = kvp.Value;
				// For remote scapes the key is not used as the source; RemotePath is taken
				// instead, so the content folder is resolved next to that path.
				string backingFile = scape.IsLocal ? kvp.Key : scape.RemotePath; // We already have the extracted folder path for remote mediascapes (check Library.SelectedMediascapes)
				// create all the paths for the content folder and mscape file
				string backingCF = Path.Combine(Path.GetDirectoryName(backingFile), scape.Header.ContentFolder);
				string destScapeFile = Path.Combine(destDirectory, Path.GetFileName(backingFile));

				string[] files;
				// Local and remote listings both return paths relative to backingCF, which lets
				// the loop below rebuild source and destination the same way.
				// An empty ContentFolder names no folder: the mscape file alone is copied
				if (string.IsNullOrEmpty(scape.Header.ContentFolder))
				{
					files = new string[0];
				}
				else if (scape.IsLocal)
				{
					// get the full list of all files in the content folder and add them to the project
					files = FileUtils.GetFilesRecursiveRelative(backingCF);
				}
				else
				{
					// get the full list of all files in the content folder and add them to the project
					if (rapi != null)
					{
						files = ActiveSyncUtils.GetFilesRecursiveRelative(backingCF, rapi);
					}
					else
					{
						// Thrown only when a remote scape is selected, so an all-local selection
						// may pass a null rapi.
						throw new Exception("You must pass in a RAPI reference to find lists of remote files");
					}
				}
				// Content files for a scape are always added before its mscape file, keeping each
				// scape's files grouped in selection order.
				foreach (string file in files)
				{
					// backingCF is the source base content folder
					// destCF is the dest base content folder
					// file is a relative path for the current file
					// destFile is the full path to write the destination file.
					string destFile = Path.Combine(Path.Combine(destDirectory, scape.Header.ContentFolder), file);
					string srcFile = Path.Combine(backingCF, file);
					zipTable.Add(new ProjectFile(srcFile, destFile));
				}
				// add the soure mscape to the list of files to zip/copy
				zipTable.Add(new ProjectFile(backingFile, destScapeFile));
			}

			// Empty selection yields an empty list; nothing here removes duplicate destinations
			// across scapes.
			return zipTable;
		}
	}
}
