/*
 * Gathers the folders, file-based items and external-file folders that the current mediascape
 * refers to, and copies them with the project file into another directory. Refresh resets all four
 * lists, adds the content folder's icon file if present, then walks the script with a ScriptWalker
 * whose ItemFound events sort each object into those lists. The list properties call Refresh
 * lazily on first read. CopyTo builds a fresh manager, recreates the folder tree under the
 * destination content folder, copies every listed file, then saves the project file under the new
 * content folder name.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;

namespace EaselEditor
{
	public class ScriptFilesManager
	{
		ArrayList _fileBasedObjects;
		ArrayList _externalFolderObjects;
		ArrayList _missingFiles;
		ArrayList _folders;

		public IFileBased[] FileBasedObjects
		{
			get 
			{
				// Refresh fills every list at once, so a null list means none has been built yet.
				// Each read returns a new array.
				if(_fileBasedObjects == null || _missingFiles == null) Refresh();
				return (IFileBased[])_fileBasedObjects.ToArray(typeof(IFileBased));
			}
		}

		public string[] Folders
		{
			get 
			{
                if (_folders == null) 
                    Refresh();
				return (string[])_folders.ToArray(typeof(string));
			}
		}

		public ExternalFilesFolder[] ExternalFolderObjects
		{
			get 
			{
				if(_externalFolderObjects == null || _missingFiles== null) Refresh();
				return (ExternalFilesFolder[])_externalFolderObjects.ToArray(typeof(ExternalFilesFolder));
			}
		}

		public IFileBased[] MissingFiles
		{
			get 
			{
				if(_fileBasedObjects == null || _missingFiles== null) Refresh();
				return (IFileBased[])_missingFiles.ToArray(typeof(IFileBased));
			}
		}

		/// <summary>
		/// All script relative filenames including absolute, or disabled filenames.
		/// </summary>
		public string[] AllFilesRelative
		{
			// Rebuilt on every read from three sources: the file-based items' relative paths,
			// every file found recursively under each external folder, and the *.xml files in the
			// content folder's _stored directory. list.Contains compares case-sensitively, unlike
			// the case-insensitive duplicate check in Script_ItemFound.
			get
			{
				ArrayList list = new ArrayList();

				string relativeName;

				// Get all File-based items in the script
				foreach(IFileBased fb in FileBasedObjects)
				{
					relativeName = fb.Datafile.GetRelativePath(fb);
					if(!list.Contains(relativeName))list.Add(relativeName);
				}
			
				string relativeFolderName, testFullName;
				string[] fileNames;
				string test;
				foreach(ExternalFilesFolder folderObject in this.ExternalFolderObjects)
				{
					
					// With ContentFolder "Content" and RelativePath "media", a file "a\b.png"
					// under that folder is listed as "Content\media\a\b.png".
					relativeFolderName = Path.Combine(MediascapeManager.Mediascape.Header.ContentFolder, folderObject.RelativePath);
					testFullName = Path.Combine(MediascapeManager.ProjectDirectory, relativeFolderName);
					fileNames = FileUtils.GetFilesRecursiveRelative(testFullName);
					foreach(string filename in fileNames)
					{
						test = Path.Combine(relativeFolderName,filename);
						if(!list.Contains(test))list.Add(test);
					}
				}

				
				string storedDirectory = Path.Combine(MediascapeManager.Mediascape.Header.ContentFolder, "_stored");
				string storedrFullName = Path.Combine(MediascapeManager.ProjectDirectory, storedDirectory);

				if(Directory.Exists(storedrFullName))
				{
					// Only the top level of _stored is searched; subfolders are not.
					string[] xmlFilenames = Directory.GetFiles(storedrFullName, "*.xml");
					string xmlFile;
					foreach(string filename in xmlFilenames)
					{
						xmlFile = Path.Combine(storedDirectory, Path.GetFileName(filename));
						if(!list.Contains(xmlFile))list.Add(xmlFile);
					}
				}

				return (string[])list.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// Icon file name, relative to the content folder.
		/// </summary>
		string _iconFilename = @"_icon.jpg";
		public void Refresh()
		{
		
			// Fresh lists stop repeated Refresh calls from accumulating entries; the icon is added
			// before the walk, so it comes first.
			_fileBasedObjects = new ArrayList();
			_externalFolderObjects = new ArrayList();
			_missingFiles = new ArrayList();

            _folders = new ArrayList();

			AddSpecialFiles();
			ScriptWalker sw = new ScriptWalker();
			sw.ItemFound += new ScriptWalker.ItemEventHandler(Script_ItemFound);
			sw.WalkScript(MediascapeManager.Mediascape);
		
		}

        public static bool CopyTo(
            Mediascape scape,
            string destContentFolderName,
            string sourceContentFolderName,
            string scriptFilename,
            string sourceDirectory,
            string destinationDirectory,
            IntPtr mainWindowHandle,
            bool promptWhenOverwriting,
            bool setAsNotModified)
        {

            // Lets pending window messages be handled before the copy starts.
            Application.DoEvents();

            bool copySucceeded = true;

            ShellFileAction sfa = new ShellFileAction(mainWindowHandle);


            string sourceContentFull = Path.Combine(sourceDirectory, sourceContentFolderName);
            string destContentFull = Path.Combine(destinationDirectory, destContentFolderName);



            if(!Directory.Exists(destContentFull))
            {
                try
                {
                    Directory.CreateDirectory(destContentFull);
                }
                catch(Exception ex)
                {
                    throw new IOException("Can't create content folder. Message: " + ex.Message);
                }
            }

            // Copy all folders
            ScriptFilesManager sfm = new ScriptFilesManager();
            // This manager reads MediascapeManager's current mediascape and project directory, not
            // the scape argument. CreateDirectory also creates missing parents and does nothing
            // for folders that already exist.
            string[] folders = sfm.Folders;
			foreach(string item in folders)
			{
				try
				{
                    string test = Path.Combine(destContentFull, item);
					Directory.CreateDirectory(test);
				}
				catch(IOException ex)
				{
					// Only IOException is wrapped here; other exceptions propagate unchanged.
					throw new IOException(string.Format("Can't create folder {0}. ", item) + ex.Message);
				}
			}

			// Copy all files
			string[] filesRelative = sfm.AllFilesRelative;

			
			int separatorIndex;
			string nameWithoutContentFolder, sourceAbsoluteFile, destAbsoluteFile;
			SHFileOperationWrapper.Result result;

			foreach(string filename in filesRelative)
			{
				// Drops the first path segment, the content folder name: "Content\img\a.jpg"
				// becomes "img\a.jpg". With no content folder (a new mediascape) the names have no
				// such segment and are kept whole.
				separatorIndex = string.IsNullOrEmpty(sourceContentFolderName) ? 0 : filename.IndexOf(Path.DirectorySeparatorChar) + 1;
				// A name with no separator gives IndexOf -1, so the index is 0 and the whole name
				// is kept.
				nameWithoutContentFolder = filename.Substring(separatorIndex);
				sourceAbsoluteFile = Path.Combine(sourceContentFull, nameWithoutContentFolder);
				destAbsoluteFile = Path.Combine(destContentFull, nameWithoutContentFolder);

				// Avoids copying a file onto itself when source and destination resolve to the
				// same path string.
				if(sourceAbsoluteFile != destAbsoluteFile)
				{
					result = sfa.CopyMoveDeleteFile(
						sourceAbsoluteFile, 
						destAbsoluteFile, 
						promptWhenOverwriting,
						SHFileOperationWrapper.FO_Func.FO_COPY);

					// A cancelled copy is logged and marks the result false, but the loop goes on
					// with the remaining files.
					if(result == SHFileOperationWrapper.Result.Cancelled)
					{
						Tracer.Error("Couldn't copy file " + destAbsoluteFile);
						copySucceeded = false;
					}
					else if(result == SHFileOperationWrapper.Result.Skipped)
					{
						copySucceeded = true;
					}
				}
			}

			// Copy the project .ease file.
			scape.Header.ContentFolder = destContentFolderName;

			// Full path of the project file in the destination directory; the header's content
			// folder is set first so the saved file points at the new folder.
			string projectFileDir = Path.Combine(destinationDirectory, scriptFilename);
			if(setAsNotModified)
                scape.Save(projectFileDir);
            else
                Persistence.Save(projectFileDir,scape);

            return copySucceeded;
            
        }

		
		#region Private Implementation


		/// <summary>
		/// Minimal IFileBased item so the icon file is listed alongside script objects; it has a
		/// fixed name and no parent.
		/// </summary>
		class IconHolder : IFileBased, IScriptObject
		{
			RequiredFile datafile;
			public RequiredFile Datafile
			{
				get{return datafile;}
				set{datafile = value;}
			}
			public string Name
			{
				get{return "IconHolder";}
			}

			public IScriptCollection Parent
			{
				get
				{
					return null;
				}
			}

			public IconHolder(RequiredFile datafile)
			{
				this.datafile = datafile;
			}
		}
		
		void AddSpecialFiles()
		{
			// For example ProjectDirectory\Content\_icon.jpg.
			string iconFilenameAbs = 
				Path.Combine(
                Path.Combine(MediascapeManager.ProjectDirectory, MediascapeManager.Mediascape.Header.ContentFolder),
				_iconFilename);

			if(File.Exists(iconFilenameAbs))
			{
				IconHolder iconHolder = new IconHolder(_iconFilename);
				_fileBasedObjects.Add(iconHolder);
                // The icon is already in _fileBasedObjects, so Script_ItemFound's duplicate check
                // keeps it from being added twice while still running the missing-file and other
                // checks.
                Script_ItemFound(iconHolder);
			}

		}

		void Script_ItemFound(IScriptObject ob)
		{
			if(ob == null)return;

			// The type tests are independent, so one object can land in several lists.
			if(ob is Folder)
			{
				Folder folder = (Folder)ob;
				_folders.Add(Folder.GetPathTo_Relative(folder));
			}

			if(ob is IFileBased)
			{
				IFileBased temp = (IFileBased)ob;
				RequiredFile rf = temp.Datafile;

				string absPath = rf.GetAbsolutePath(temp);
				
				// A missing file is still added to _fileBasedObjects unless it is a duplicate;
				// _missingFiles itself is not deduplicated.
				if(!File.Exists(absPath))
                    _missingFiles.Add(temp);

				// See if it already exists in the list
				// Ignore dupes.
				bool existed = false;
				string relative = rf.GetRelativePath(temp);
				string existingRelativePath;
				foreach(IFileBased fb in _fileBasedObjects)
				{
					existingRelativePath = fb.Datafile.GetRelativePath(fb);
					// Paths match ignoring case; each new item is compared against every stored
					// one.
					if(existingRelativePath.ToLower() == relative.ToLower())
					{
						existed = true;
						break;
					}
				}
				if(!existed)
					_fileBasedObjects.Add(temp);
			}
			if(ob is ExternalFilesFolder)
			{
				ExternalFilesFolder folder = (ExternalFilesFolder)ob;
				_externalFolderObjects.Add(folder);
			}
			
		}
		
		#endregion//Private Implementation
	}
}
