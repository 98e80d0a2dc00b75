/*
 * Performs disk operations on folders and files and turns failures into exceptions whose messages
 * can be shown to the user. Folder operations work on absolute paths and report paths relative to
 * the content folder. Renaming builds a sibling path and hands it to MoveFolder. Copying and
 * moving go through ShellFileAction bound to the main form's window handle, and shell results are
 * mapped to exceptions. When source and destination are equal, copy and move do nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

using GartaFen.EditorLib;
using GartaFen.Core;

namespace EaselEditor.Editor
{
	/// <summary>
	/// Simplifies file and folder operations on physical files.
	/// </summary>
	public class PhysicalFilesManager
	{
		/// <summary>
		/// The owner of every dialog shown here; its Handle is also passed to each ShellFileAction.
		/// </summary>
		private Form _mainForm;

		public PhysicalFilesManager( Form mainForm )
		{
			_mainForm = mainForm;
		}

		#region Folders
		/// <summary>
		/// An existing folder counts as an error rather than a no-op. The original IOException
		/// message goes only to the trace, and the caller sees the relative path.
		/// </summary>
		public void AddFolder( IFolder f )
		{
			string folderPath = f.AbsolutePath;
			string relativePath = f.RelativePath;

			if (!Directory.Exists( folderPath ))
			{
				try
				{
					Directory.CreateDirectory( folderPath );
					Tracer.Information("Added folder {0}", folderPath );
				}
				catch ( IOException e )
				{
					Tracer.Warning("AddFolder {0} failed. ({1}) {2}", f.Name, relativePath, e.Message );
					throw new IOException( string.Format("Couldn't create the new folder. {0}", relativePath) );
				}
			}
			else
			{
				throw new IOException( string.Format("The folder {0} already exists", relativePath) );
			}
		}

		/// <summary>
		/// Only Button1, labelled "Delete Files in &lt;name&gt;", confirms the deletion. Any other
		/// answer throws IOException, so callers must treat a cancel as a failed delete.
		/// </summary>
		public void DeleteFolder( IFolder f )
		{
			string folderPath = Folder.GetPathTo_Relative(f);
			
			MessageBoxQuestion.ButtonPressed result = MessageBoxQuestion.Show(string.Format("Are you sure you want to delete the folder {0}? All files in this folder will be permanently deleted.", folderPath), 
				string.Format("Delete Files in {0}", Path.GetFileName( folderPath )), string.Format("Cancel"), _mainForm);

			if (result == MessageBoxQuestion.ButtonPressed.Button1)
			{
				try
				{
					// The recursive flag removes everything inside; without it a non-empty folder
					// would throw.
					Directory.Delete(Folder.GetPathTo_Absolute(f), true);
				}
				catch ( IOException e )
				{
					// The user sees the detailed reason here, while the caller only gets a generic
					// exception.
					MessageBoxEx.Show("Can't delete folder", string.Format("The folder could not be deleted - a file in the folder may be open in another application. {0}", e.Message), MessageBoxEx.Images.Cross, _mainForm );
					throw new IOException( "The folder couldn't be deleted");
				}
			}
			else
			{
				throw new IOException("Deleting the folder was cancelled");
			}
		}

		/// <summary>
		/// The paths are compared as exact strings, so "C:\A" and "c:\a" are treated as different
		/// and a copy is attempted.
		/// </summary>
		public void CopyFolder( string sourceFolder, string destinationFolder )
		{
			if (destinationFolder != sourceFolder)
			{
				if (!Directory.Exists(sourceFolder))
				{
					throw new DirectoryNotFoundException( string.Format("The source folder {0} does not exist on disk",
						sourceFolder ));
				}
				
				// The copy refuses an existing destination rather than merging into it.
				if (!Directory.Exists(destinationFolder))
				{
					try
					{
						ShellFileAction action = new ShellFileAction(_mainForm.Handle);
						action.CopyDeleteMoveFolder( sourceFolder, destinationFolder, SHFileOperationWrapper.FO_Func.FO_COPY,
							true );
					}
					catch ( IOException e )
					{
						throw new IOException( string.Format("The folder cannot be copied.  {0}", e.Message) );
					}
				}
				else
				{
					throw new IOException(string.Format("The destination folder {0} already exists in the content folder.", 
						RequiredFile.GetContentPathOfAbsoluteFile(destinationFolder)));
				}
			}
		}

		/// <summary>
		/// newName is a bare name. For example, C:\proj\content\img renamed to "pics" moves the
		/// folder to C:\proj\content\pics.
		/// </summary>
		public void RenameFolder( Folder f, string newName )
		{			
			string folderPath = Folder.GetPathTo_Absolute(f);
			string newPath = Path.Combine( Path.GetDirectoryName( folderPath), newName );
			
			MoveFolder(newPath, folderPath, f);
		}

		/// <summary>
		/// The new path comes first and the old path second, the reverse of CopyFolder.
		/// </summary>
		public void MoveFolder( string newFolderPath, string oldFolderPath, Folder f )
		{			
			if (newFolderPath != oldFolderPath)
			{
				if (!Directory.Exists(oldFolderPath))
				{
					throw new DirectoryNotFoundException( string.Format("The source folder {0} does not exist on disk",
						f.RelativePath ));
				}

				if (!Directory.Exists(newFolderPath))
				{
					try
					{
						// Any IOException is logged with both paths and replaced by one generic
						// message.
						Directory.Move( oldFolderPath, newFolderPath );
					}
					catch ( IOException e )
					{
						Tracer.Warning("MoveFolder {0} -> {1}. {2}", oldFolderPath, newFolderPath, e.Message);
						throw new IOException( "The folder cannot be moved.  A file in the folder is probably open in another application. Please close it and try again" );
					} // catch io
				}
				else
				{
					throw new IOException(string.Format("The destination folder {0} already exists in the content folder.", 
						RequiredFile.GetContentPathOfAbsoluteFile(newFolderPath)));
				}
			} 

		} // end of MoveFolder 

	#endregion
	
	#region Files

		/// <summary>
		/// Move a source file to dest. Or rename it if same dir. But not in content (should use LinkFileWrapper for that)
		/// </summary>
		/// <param name="srcFile">Path of current file.</param>
		/// <param name="destFile">Path of new file.</param>
		public void MoveFile( string srcFile, string destFile )
		{
			// These content-relative paths are used only in the exception messages.
			string srcContent, destContent;
			
			srcContent = RequiredFile.GetContentPathOfAbsoluteFile(srcFile);
			destContent = RequiredFile.GetContentPathOfAbsoluteFile(destFile);
			
			if (srcFile != destFile)
			{
				// A missing source raises FileNotFoundException either way; only the message
				// differs depending on whether the destination already exists.
				if (!File.Exists(srcFile) && File.Exists( destFile ))
				{
					throw new FileNotFoundException( string.Format("The source file {0} doesn't exist, but the destination file {1} does.", srcContent, destContent) );
				} 
				else if (!File.Exists(srcFile) && (!File.Exists(destFile)))
				{
					throw new FileNotFoundException( string.Format("Source file {0} does not exist", srcContent), srcContent );
				}

				ShellFileAction action = new ShellFileAction(_mainForm.Handle);
				
				// Move, not copy, doesn't work over a mapped drive.
				SHFileOperationWrapper.Result result = action.CopyMoveDeleteFile( srcFile, destFile, true, SHFileOperationWrapper.FO_Func.FO_MOVE );
				// Skipped and any other result fall through, and the method returns normally.
				switch (result)
				{
					case SHFileOperationWrapper.Result.Success:
						break;
					case SHFileOperationWrapper.Result.Cancelled:
						throw new UserCancelledException( "Moving the file was cancelled by the user" );
					case SHFileOperationWrapper.Result.Failure:
						throw new IOException( "Couldn't move the file. It may be open in another application" );
					default:
						break;
				}

			} // end of if (srcFile != destFile)
			
		} // end of MoveFile	

		/// <summary>
		/// Copy a file to a folder. If dest already exists, it will be overwritten unless failIfExists is set.
		/// </summary>
		/// <param name="srcFile"></param>
		/// <param name="destFile"></param>
		public void CopyFile( string srcFile, string destFile, bool failIfExists, bool failIfSkipped )
		{
			string destContent = RequiredFile.GetContentPathOfAbsoluteFile(destFile);
			FileInfo fiSrc = new FileInfo( srcFile );
			FileInfo fiDest = new FileInfo( destFile );
			// FileInfo.ToString gives the path as passed in, so lowercasing and trimming make
			// "C:\A.wav" and "c:\a.wav " count as the same file. A relative path and an absolute
			// path to the same file still differ.
			string fissrc = fiSrc.ToString().ToLower().Trim();
			string fisdest = fiDest.ToString().ToLower().Trim();
			if (fissrc != fisdest)
			{
				if (!File.Exists(srcFile))
				{
					throw new FileNotFoundException( string.Format("Source file {0} does not exist", Path.GetFileName(srcFile)) );
				}

				// When failIfExists is false, the copy goes ahead and any overwrite decision is
				// left to the shell operation, which can return Skipped.
				if (File.Exists(destFile))
				{
					if (failIfExists)
					{
						throw new FileNotFoundException( string.Format("Destination file {0} already exists", destContent) );
					}
				}

				ShellFileAction action = new ShellFileAction(_mainForm.Handle);
				SHFileOperationWrapper.Result result = action.CopyMoveDeleteFile( srcFile, destFile, true, SHFileOperationWrapper.FO_Func.FO_COPY );
				switch (result)
				{
					case SHFileOperationWrapper.Result.Success:
						break;
					case (SHFileOperationWrapper.Result.Cancelled):
						throw new UserCancelledException( "Copying the file was cancelled by the user" );
					case SHFileOperationWrapper.Result.Failure:
						throw new IOException( "Couldn't copy the file. The file is locked, or no disk space available" );
					// With failIfSkipped false the method returns normally even though the
					// destination keeps its old content.
					case SHFileOperationWrapper.Result.Skipped:
						if (failIfSkipped)
							throw new UserCancelledException( "The user didn't want to overwrite the file" );
						else
							break; // if failIfSkipped == false, still return so we save our reference to it (if we're doing that)
					default:
						break;
				}

			} // end of if (srcFile != destFile)
			
		} // end of CopyFile
		
		#endregion

		/// <summary>
		/// Marks a cancel by the user as distinct from an I/O failure. Because it derives from
		/// Exception and not IOException, a catch of IOException does not catch it.
		/// </summary>
		public class UserCancelledException : Exception
		{ 
			public UserCancelledException( string message ) : base (message){}  
			
		}

	}
	
}
