using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;

using GartaFen.ScriptUtils;
using GartaFen.EditorLib;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Transactions;
using GartaFen.Attributes.Type;


namespace EaselEditor.ScriptManagement
{
	/// <summary>
	/// Adds, deletes, imports and replaces script objects and their content files.
	/// </summary>
	public class ScriptObjectManagement
	{
		/// <summary>
		/// The proxy
		/// </summary>
		private string _proxy;

		/// <summary>
		/// The current main form
		/// </summary>
		private Form _mainForm;

		/// <summary>
		/// Editor config files
		/// </summary>
		private EditorConfigFiles _configFiles;

		/// <summary>
		/// Gets or sets the proxy
		/// </summary>
		public string Proxy
		{
			get { return _proxy; }
			set { _proxy = value; }
		}

		/// <summary>
		/// Constructor that takes the main form
		/// </summary>
		public ScriptObjectManagement(Form form)
		{
			_mainForm = form;
			
			AddRemoveEdit.RemovingItem += 
                new GartaFen.Transactions.AddRemoveEdit.AddRemoveEventHandler (AddRemoveEdit_RemovingItem);
			AddRemoveEdit.RemovedItem += 
                new GartaFen.Transactions.AddRemoveEdit.AddRemoveEventHandler (AddRemoveEdit_RemovedItem);
		}

		/// <summary>
		/// Called when attempting to remove an item
		/// </summary>
		/// <param name="item">The item being removed</param>
		/// <param name="parent">The parent collection</param>
		/// <param name="index">The index in the collection</param>
		private void AddRemoveEdit_RemovingItem(IScriptObject item, IScriptCollection parent, int index)
		{
			// Throws TransactionCancelledException when the user declines, which stops the removal
			// before any lock check or file deletion happens.
			WarnContentDeletion(item);

			// Only files that exist on disk are listed, so a missing data file never blocks
			// removal; a null result means the item has no file, folder or collection content.
			string [] files = GetContentForItem(item);
			if (files != null)
			{
				string extension;
				foreach (string file in files)
				{
					extension = System.IO.Path.GetExtension(file).ToLower();
					// Maplib files are exempt from the lock test, so an open map file does not
					// stop the item being removed.
					if (extension != ".maplib" && FileUtils.IsFileOpen(file))
						throw new GartaFen.Transactions.TransactionCancelledException("Can't delete the item as the file '" + file + "' is locked");
				}
			}
		}

		/// <summary>
		/// Called after an item has been removed
		/// </summary>
		/// <param name="item">The item that was removed</param>
		/// <param name="parent">The parent collection</param>
		/// <param name="index">The index in the collection</param>
		private void AddRemoveEdit_RemovedItem(IScriptObject item, IScriptCollection parent, int index)
		{
			try
			{
				// Runs only after the item has left its parent, so the path comes from the parent
				// collection rather than from the item itself.
				DeleteContent(item, Folder.GetPathTo_Absolute(parent));
			}
			catch (IOException ex)
			{
				// Only IOException is caught here; DeleteContent wraps UnauthorizedAccessException
				// on files as IOException, so both reach this message box.
				MessageBox.Show("Couldn't delete the content." + ex.Message);
			}
		}

		/// <summary>
		/// Deletes the selected item, using a Transaction object to allow it to be undone
		/// </summary>
		public void DeleteObject(IScriptObject item)
		{
			Type type = item.GetType();

			EditorOptionsAttribute attr = 
                TypeUtils.GetAttributeFromClass(type, typeof(EditorOptionsAttribute), true) as EditorOptionsAttribute;
			if (attr != null)
			{
				// Types marked with AllowDeleteCut false are silently ignored; types with no
				// EditorOptionsAttribute can always be deleted.
				if (!attr.AllowDeleteCut)
					return;
			}

			if (item.Parent != null)
			{
				Transaction transaction = new Transaction(string.Format("Delete '{0}'", item.Name));
				transaction.AddEdit(new AddRemoveEdit (item, item.Parent, false));
				// Deleted content files cannot be restored, so the delete can be undone only when
				// the item and everything below it hold no file-based or folder content.
				transaction.Undoable = !ContainsContent(item);
				transaction.Send();
			}
			else
				Tracer.Error("DeleteObject {0} Parent is null, has the object already been removed?", item);
		}

		/// <summary>
		/// Delete the the content of the selected item. It also handles deeper collections
		/// </summary>
		/// <param name="item">The item whose content needs deleting</param>
		private void DeleteContent (IScriptObject item, string path)
		{
			if (item is IFileBased)
			{
				IFileBased fileBased = (IFileBased) item;
				string file = System.IO.Path.Combine(path, (string) fileBased.Datafile);

				// Matched by type name, so a Place or any other type called "Place" keeps its data
				// file even when the object is deleted.
				if (fileBased.GetType().Name == "Place")
				{
					// The Place object's file can also be an HTML file, or simply some content with no physical file, so we don't want to delete it
					return;
				}

				if (System.IO.File.Exists(file))
				{
					// We try catch the delete here so we can give a more descriptive message (otherwise the user gets circular exceptions, leading to a lot of progress dialogs)
					try
					{
						System.IO.File.Delete(file);
					}
					catch (System.IO.IOException ex)
					{
						// Rethrown as IOException with a wrapped message so the single catch in
						// AddRemoveEdit_RemovedItem reports it.
						throw new System.IO.IOException(string.Format("The file could not be deleted. {0}", ex.Message));
					}
					catch (System.UnauthorizedAccessException ex)
					{
						throw new System.IO.IOException(string.Format("The file could not be deleted as it is in use. {0}", ex.Message));
					}
				}
				else
				{
					Tracer.Information("The file {0} is missing", file);
				}
			}

			// A folder is removed as a whole directory named after the object, so its children are
			// not visited one by one; other collections recurse with the same path, because they
			// add no directory level.
			if (item is IFolder)
			{
				IFolder folder = (IFolder) item;
				path = System.IO.Path.Combine(path, ((IScriptObject)folder).Name);
				try
				{
					FileUtils.DeleteDirectory(path);
					Tracer.Information("Deleted folder {0} in content directory", path);
				}
				catch (System.IO.IOException ex)
				{
					throw new System.IO.IOException(string.Format("Can't delete directory {0}. {1}", path, ex.Message));
				}
			}
			else if (item is IScriptCollection)
			{
				IScriptCollection collection = (IScriptCollection) item;
				foreach (IScriptObject ob in collection.Items)
				{
					    DeleteContent(ob, path);
				}
			}
		}

		/// <summary>
		/// Gets the content for a given item
		/// </summary>
		/// <param name="item">The item who's content you're getting</param>
		/// <returns>A string array with the absolute file paths of each file</returns>
		private string [] GetContentForItem(IScriptObject item)
		{
			if (item is IFileBased)
			{
				IFileBased fileBased = (IFileBased) item;
				// For a file-based item, an absent file gives null, not an empty array.
				string file = fileBased.Datafile.GetAbsolutePath(fileBased);
				if (System.IO.File.Exists(file))
					return new string[] {file};
			}
			else if (item is IFolder)
			{
				IFolder folder = (IFolder) item;
				string path = folder.AbsolutePath;
				if (System.IO.Directory.Exists(path))
				{
					return FileUtils.GetFilesRecursive(path);
				}
			}
			else if (item is IScriptCollection)
			{
				IScriptCollection collection = (IScriptCollection) item;
				ArrayList files = new ArrayList();
				string [] folderFiles;
				foreach (IScriptObject ob in collection.Items)
				{
					folderFiles = GetContentForItem(ob);
					if (folderFiles != null)
						files.AddRange(folderFiles);
				}
				// A collection always returns an array, possibly empty, even when none of its
				// children have files.
				return (string[]) files.ToArray(typeof(string));
			}

			return null;
		}

		/// <summary>
		/// Warns the user that a deletion will result in content being removed
		/// </summary>
		/// <param name="item">The item being deleted</param>
		/// <returns>True if the item has content, false otherwise</returns>
		private bool WarnContentDeletion(IScriptObject item)
		{			
			bool containsContent = false;
			// The branch order matters: ExternalFilesFolder must be tested before IFolder, because
			// otherwise the general folder branch with its different wording and missing-folder
			// rule would handle it.
			if (item is IFileBased)
			{
				IFileBased fileBased = (IFileBased) item;
				string file = fileBased.Datafile.GetAbsolutePath(fileBased);
				if (File.Exists(file))
				{
					containsContent = true;
					string relativePath = fileBased.Datafile.GetRelativePath(fileBased);
					MessageBoxQuestion.ButtonPressed result = 
                        MessageBoxQuestion.Show(
                        string.Format(
                            "Deleting this object will permanently delete the file '{0}' from the content directory.", 
                            Path.GetFileName(relativePath)), 
                            "Delete File", "Cancel Deletion", _mainForm); 

					if (result != MessageBoxQuestion.ButtonPressed.Button1)
					{
						// Pumps pending messages so the dialog is repainted away before the
						// cancellation exception unwinds the transaction.
						System.Windows.Forms.Application.DoEvents();
						throw new GartaFen.Transactions.TransactionCancelledException("Deleting the file was cancelled by the user");
					}
				}
				else
				{
					Tracer.Warning("The file {0} doesn't exist - but the owning object has been deleted", fileBased.Datafile.GetRelativePath(fileBased));
				}
			}
			else if (item is ExternalFilesFolder)
			{
				ExternalFilesFolder folder = (ExternalFilesFolder) item;
				string path = folder.AbsolutePath;
				if (Directory.Exists(path))
				{
					containsContent = true;
					string relativePath = folder.RelativePath;
					MessageBoxQuestion.ButtonPressed result = 
                        MessageBoxQuestion.Show(
                        string.Format(
                            "Deleting this object will permanently delete the folder '{0}' from this project's content directory.",
                            relativePath), 
                            "Delete Folder", "Cancel Deletion", _mainForm); 
					if (result != MessageBoxQuestion.ButtonPressed.Button1)
					{
						System.Windows.Forms.Application.DoEvents();
						throw new GartaFen.Transactions.TransactionCancelledException("Deleting the file was cancelled by the user");
					}
				}
				else
				{
					Tracer.Warning("The file {0} doesn't exist - but the owning object has been deleted", folder.RelativePath);
				}
			}
			else if (item is IFolder)
			{
				IFolder folder = (IFolder) item;
				string folderPath = Folder.GetPathTo_Absolute(folder);
				string relativePath = Folder.GetPathTo_Relative(folder);
				if (Directory.Exists(folderPath))
				{
					containsContent = true;
					string [] files = FileUtils.GetFilesRecursive(folderPath);
					// An existing but empty folder is deleted without asking; the method still
					// reports it as holding content.
					if (files.Length > 0)
					{
						MessageBoxQuestion.ButtonPressed result = 
                            MessageBoxQuestion.Show(
                            "Deleting this folder will delete ALL content files in this folder in your content directory. This operation cannot be undone.\r\nAre you sure you want to delete the folder?", 
                            "Delete Folder", "Cancel Delete", _mainForm); 
						if (result != MessageBoxQuestion.ButtonPressed.Button1)
						{
							throw new TransactionCancelledException("Deleting the folder was cancelled");
						}
					}
				}
				else
				{
					// Unlike a missing file, a missing folder cancels the deletion outright.
					throw new GartaFen.Transactions.TransactionCancelledException(string.Format("Can't delete directory {0}. The folder doesn't exist", relativePath));
				}
			}
			else if (item is IScriptCollection)
			{
				IScriptCollection collection = (IScriptCollection) item;
				// This counts any file-based or folder descendant, even one whose file is absent,
				// so the prompt can appear for a collection with nothing on disk.
				if (ContainsContent(collection))
				{
					containsContent = true;
					MessageBoxQuestion.ButtonPressed result = 
                        MessageBoxQuestion.Show(
                        "Deleting this object will permanently delete all content files inside it.", 
                        "Delete Object and Content Files", "Cancel Deletion", _mainForm); 
					if (result != MessageBoxQuestion.ButtonPressed.Button1)
					{
						System.Windows.Forms.Application.DoEvents();
						throw new GartaFen.Transactions.TransactionCancelledException("Deleting the object was cancelled by the user");
					}
				}
			}
			
			return containsContent;
		}

		/// <summary>
		/// Determines if the item contains content
		/// </summary>
		/// <param name="item">The item to check</param>
		/// <returns>True if it does - false otherwise</returns>
		private bool ContainsContent(IScriptObject item)
		{
			// Reports content by type alone, without looking at the disk.
			if (item is IFileBased || item is IFolder)
				return true;
			else if (item is IScriptCollection)
			{
				foreach (IScriptObject obj in (ArrayList) ((IScriptCollection) item).Items)
				{
					if (ContainsContent(obj))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Imports content for an object of the given type
		/// </summary>
		/// <param name="parent">The parent collection to use</param>
		/// <param name="type">The type of file to import</param>
		public void ImportFiles (IScriptCollection parent, Type type)
		{
			// Matched by the simple interface name, so any interface called IFileBased on the type
			// passes this check.
			if (type.GetInterface("IFileBased") == null)
				throw new ArgumentException("Can't import a non IFileBased object");

			// grab our attribute info
			ImportFileAttribute attr = TypeUtils.GetAttributeFromClass(type, typeof(ImportFileAttribute), true) as ImportFileAttribute;
			if (attr == null)
				throw new ArgumentException("No ImportFileAttribute set for type " + type.Name);


			ArrayList filesToImport = new ArrayList();
			DialogResult result = UseMapDialogIfNeeded(attr, filesToImport);
			// Abort and Cancel end the import with nothing copied; Ignore means the map path did
			// not apply and the normal file dialog is shown; OK means the map dialog already
			// filled filesToImport.
			if (result == DialogResult.Abort || result == DialogResult.Cancel)
				return;
			
			// otherwise show the file dialog, and get the filename
			if (result == DialogResult.Ignore)
			{
				OpenFileDialog open = new OpenFileDialog();
				open.Title = "Import " + attr.FileDescription + " Files(s)";
				open.Filter = attr.FileDialogFilter;
				open.Multiselect = true;
				if (open.ShowDialog() == DialogResult.OK)
				{
					filesToImport.AddRange(open.FileNames);
				}
			}

			if (filesToImport.Count > 0)
			{
				string path = Folder.GetPathTo_Absolute(parent);

				EaselEditor.Editor.PhysicalFilesManager physicalFilesManager = new EaselEditor.Editor.PhysicalFilesManager(_mainForm);

				string [] currentFiles;
				// The files array runs parallel to the returned objects, so the index found in
				// files also picks the owning object.
				IScriptObject [] objectsUsingFiles = GetFilebased(out currentFiles);
				string newFile;
				foreach (string file in filesToImport)
				{
					newFile = System.IO.Path.Combine(path, System.IO.Path.GetFileName(file));

					bool destinationFileExists = System.IO.File.Exists(newFile);

					//now check if the file with the same filename that we're about
					//to copy in has the same name as an existing datafile
					bool inDatafiles = false;
					int index = 0;
					for(int i=0; i<currentFiles.Length; i++) 
					{
						string currentFile = currentFiles[i];
						// An ordinal string comparison: paths that differ only in case or form do
						// not count as matches.
						if(currentFile == newFile)
						{ 
							inDatafiles = true;
							index = i;
							break;
						}
					}

					if(!inDatafiles)
					{
						//if it's a Place file and its already there
						//then just don't copy it again

						bool skipFileCopy = false;

						if(type.Name=="Place")
						{
							// A Place whose file already sits in the destination reuses that file,
							// and a new object is still created for it.
							if(destinationFileExists)
								skipFileCopy = true;
						}

						if(!skipFileCopy)
						{
							try
							{
								// The last argument is true only when nothing exists at the
								// destination; an existing file goes to PhysicalFilesManager,
								// which may ask to overwrite and throw UserCancelledException.
								physicalFilesManager.CopyFile(file, newFile, false, !destinationFileExists);
							}
							catch (IOException ex)
							{
								MessageBoxEx.Show("Import Failed", ex.Message, MessageBoxEx.Images.Stop, _mainForm);
								// A failed or declined copy skips only this file; the rest of the
								// selection continues.
								continue;
							}
							catch (EaselEditor.Editor.PhysicalFilesManager.UserCancelledException)
							{
								Tracer.Information("User didn't want to overwrite the file {0}", file);
								continue;
							}
						}

						IFileBased fileBased = AddNewItemNoTransaction(type) as IFileBased;
						if (fileBased != null)
						{
							Transaction transaction = new Transaction(attr.FileDescription);
							// Not undoable, because the file has already been copied into the
							// content folder.
							transaction.Undoable = false;
							// The object name comes from the source file name made valid and
							// unique, for example "river walk.mp3" may become a name based on
							// "river walk".
							string name = GartaFen.Core.MediascapeManager.Mediascape.GetValidUniqueName(System.IO.Path.GetFileNameWithoutExtension(file));
							GartaFen.ScriptUtils.NameUtils.RenameObject(fileBased, name);
							// Only the bare file name is stored, so the data file path is resolved
							// relative to the parent's folder.
							fileBased.Datafile = (GartaFen.Core.RequiredFile) System.IO.Path.GetFileName(System.IO.Path.GetFileName(file));
							transaction.AddEdit(new AddRemoveEdit(fileBased, parent, true));
							transaction.Send();
						}
					}
					else
					{
						//the file is already used, ask if they want to replace that
						//datafile, and then replace the file name that was already there
						System.Windows.Forms.Application.DoEvents();
						string message = 
    						string.Format("The file {0} is used by the object named {1}. Would you like to replace the file in the content folder with the version that was imported?",
						                               Path.GetFileName(file), objectsUsingFiles[index].Name);
						MessageBoxQuestion.ButtonPressed noResult = 
                            MessageBoxQuestion.Show(message, "Replace File", "Cancel", 
                            GartaFen.Core.Utils.GuiUtils.MainForm); 
						// Declining leaves both the existing object and its file untouched, and no
						// new object is created.
						if (noResult == MessageBoxQuestion.ButtonPressed.Button1) 
						{
							IFileBased fileBased = objectsUsingFiles[index] as IFileBased;
							// now we replace the files over.
							ReplaceFile_Work(fileBased, file);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets all the saving script objects in the definition, and satisfies the IFileBased interface
		/// </summary>
		/// <param name="files">The return string set of file ids.</param>
		/// <returns>The set of objects.</returns>
		private static IScriptObject [] GetFilebased(out string [] files)
		{
			IScriptObject [] objects = ScriptObjectUtils.FindScriptObjectsOfType(typeof(IFileBased), MediascapeManager.Mediascape, false);
			// An entry stays null if the matching object is not IFileBased, and null never equals
			// a real path.
			files = new string[objects.Length];
			for (int i = 0; i < objects.Length; i++)
			{
				IFileBased fileBase = objects[i] as IFileBased;
				if (fileBase != null)
				{
					files[i] = fileBase.Datafile.GetAbsolutePath(fileBase);
				}
			}

			return objects;
		}

		/// <summary>
		/// Replaces a file with a new file. This also provides the ability to replace a current file with a map file.
		/// </summary>
		/// <param name="ob">The object with a datafile property.</param>
		public void ReplaceFile(IFileBased ob)
		{
			Type type = ob.GetType();

			ImportFileAttribute attr = TypeUtils.GetAttributeFromClass(type, typeof(ImportFileAttribute), true) as ImportFileAttribute;
			if (attr != null)
			{
				ArrayList filesToImport = new ArrayList();
				DialogResult result = UseMapDialogIfNeeded(attr, filesToImport);
				if (result == DialogResult.Abort || result == DialogResult.Cancel)
					return;
			
				// otherwise show the file dialog, and get the filename
				if (result == DialogResult.Ignore)
				{
					OpenFileDialog open = new OpenFileDialog();
					open.Title = "Replace " + attr.FileDescription + " for " + ((IScriptObject)ob).Name;
					open.Filter = attr.FileDialogFilter;
					// Only one file is accepted; if the map dialog adds files, only the first one
					// is used.
					open.Multiselect = false;
					if (open.ShowDialog() == DialogResult.OK)
					{
						filesToImport.AddRange(open.FileNames);
					}
				}

				if (filesToImport.Count > 0)
				{
					string oldFile = ob.Datafile.GetAbsolutePath(ob);
					string oldFileRelative = ob.Datafile.GetRelativePath(ob);

					string newFile = filesToImport[0] as string;
					string newFileDestination = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(oldFile), 
						System.IO.Path.GetFileName(newFile));

					// No prompt is shown when there is no old file, or when the new file lands on
					// the same path as the old one and simply overwrites it.
					if (System.IO.File.Exists(oldFile) &&
                        oldFile != newFileDestination) //the second check is for TKT 4950, the Place object
						//is the only place (that we know of at the moment) where you can
						//replace a file with a new filename and then will need to write
						//over it.
					{
						// Place objects are replaced without the warning, because ReplaceFile_Work
						// never deletes a Place's old file.
						if(ob.GetType().Name != "Place")
						{
							//Replace the existing file?  Display message indicating to the user this will
							//cause the old file to be deleted.
							string message = string.Format("Performing a replace will permanently delete the file {0} from the content folder. Proceed?", Path.GetFileName(oldFileRelative));
							System.Windows.Forms.Application.DoEvents();
							MessageBoxQuestion.ButtonPressed noResult = MessageBoxQuestion.Show(message, "Continue", "Cancel Replace", _mainForm); 
							if (noResult != MessageBoxQuestion.ButtonPressed.Button1)
							{
								Tracer.Information("Replacing file cancelled");
								return;
							}
						}
					}

					// otherwise we're ok to delete the file, and copy the new file in
					ReplaceFile_Work(ob, newFile);
				}
			}
		}

		/// <summary>
		/// Renumbers the filename given so that it can be imported without overwriting another file
		/// </summary>
		/// <param name="filename">The original filename</param>
		/// <returns>A renumbered filename</returns>
		private string RenumberFilename (string filename)
		{
			string onlyFile = Path.GetFileNameWithoutExtension(filename);
			string extension = Path.GetExtension(filename);
			string directory = Path.GetDirectoryName(filename);
			int fileIndex = 0;
			while (File.Exists(filename))
			{
				fileIndex ++;
				// Adds a two-digit counter before the extension until the name is free, for
				// example "map.jpg" becomes "map_01.jpg" and then "map_02.jpg"; from 100 the
				// counter grows to three digits.
				string newFilename = string.Format("{0}_{1:00}{2}", onlyFile, fileIndex, extension);
				filename = Path.Combine(directory, newFilename);
			}
			return filename;
		}

		/// <summary>
		/// This method does all the work of deleting the file and replacing it with another.
		/// </summary>
		/// <param name="ob">The object</param>
		/// <param name="filename">The filename</param>
		private void ReplaceFile_Work (IFileBased ob, string filename)
		{
			string oldFile = ob.Datafile.GetAbsolutePath(ob);
			ob.Datafile.GetRelativePath(ob);

			string newFile = filename;
			string newFileDestination = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(oldFile), 
				System.IO.Path.GetFileName(filename));


			if(ob is IReplaceEvents)
				((IReplaceEvents)ob).OnReplacingFile();

			EaselEditor.Editor.PhysicalFilesManager physicalFilesManager = new EaselEditor.Editor.PhysicalFilesManager(_mainForm);
			//we also need to check if the file name we're trying to overwrite
			//exists in the current datafiles
			IScriptObject[] objectsUsingFiles = ScriptObjectUtils.FindScriptObjectsOfType(typeof(IFileBased), 
				GartaFen.Core.MediascapeManager.Mediascape, false);

			foreach(IScriptObject scriptObject in objectsUsingFiles)
			{
				// The object being replaced is skipped, so its own current file never counts as a
				// clash.
				if(scriptObject != ob && scriptObject is IFileBased)
				{
					IFileBased scriptObjectFileBased = (IFileBased)scriptObject;
					if(scriptObjectFileBased.Datafile.GetAbsolutePath(scriptObjectFileBased) == newFileDestination)
					{
						System.Windows.Forms.Application.DoEvents();
						string renamedFilename = RenumberFilename(newFileDestination);
						string message = string.Format("The file {0} is used by the object {1}. The imported file will be renamed to {2}.", 
							Path.GetFileName(newFileDestination), scriptObject.Name, Path.GetFileName(renamedFilename));
						MessageBoxQuestion.ButtonPressed noResult = MessageBoxQuestion.Show(message, "Rename", "Cancel Replace", 
							GartaFen.Core.Utils.GuiUtils.MainForm); 
						if (noResult != MessageBoxQuestion.ButtonPressed.Button1) 
						{
							return;
						}
						else
						{
							//rename it.
							newFileDestination = renamedFilename;
							// Only the first clash is handled; the renumbered name is checked only
							// against files on disk, not against other objects' data files.
							break;
						}
					}
				}
			}

			try
			{
					
				bool destinationFileExists = false;

				if(ob.GetType().Name != "Place")
				{
					// For objects other than Place, the old file is deleted before the copy, so a
					// failed copy leaves the object pointing at a file that no longer exists.
					if (File.Exists(oldFile)) File.Delete(oldFile);
				}
				else
				{
					// A Place never overwrites an existing destination; it just points at the file
					// already there.
					if (File.Exists(newFileDestination))
						destinationFileExists = true;
				}

				if(!destinationFileExists)
				{
					try
					{
						physicalFilesManager.CopyFile(newFile, newFileDestination, false, true);
					}
					catch (EaselEditor.Editor.PhysicalFilesManager.UserCancelledException)
					{
						// A declined overwrite still falls through, so the data file is set to the
						// existing destination file.
						Tracer.Information("User cancelled the file replace - but we can still set the file to the one specified");
					}
				}

				Transaction transaction = new Transaction("Replace File");
				// Not undoable, since the old file may already be deleted.
				transaction.Undoable = false;
				RequiredFile newDatafile = new RequiredFile();
				newDatafile.Name = Path.GetFileName(newFileDestination);
				transaction.AddEdit(new PropertyEdit(ob, "Datafile", newDatafile));
				transaction.Send();
				
				if(ob is IReplaceEvents)
					((IReplaceEvents)ob).OnReplacedFile();
			}
			catch (IOException iex)
			{
				System.Windows.Forms.MessageBox.Show(iex.Message);
			}
			catch (System.UnauthorizedAccessException aex)
			{
				System.Windows.Forms.MessageBox.Show(aex.Message);
			}
		}


		/// <summary>
		/// Adds a new content item, from the selected item
		/// </summary>
		/// <param name="parent">The parent collection</param>
		/// <param name="obType">The Type of item</param>
		public void AddNewItem(IScriptCollection parent, Type obType)
		{
			IScriptObject ob = AddNewItemNoTransaction(obType);
			if (ob != null)
			{
				// Unlike the import path, this add is undoable, because no content file is
				// created.
				Transaction transaction = new Transaction(string.Format("Add '{0}'", ob.Name));
				transaction.AddEdit(new AddRemoveEdit(ob, parent, true));
				transaction.Send();
	
			}
		}

		/// <summary>
		/// Creates a new item with a unique name, without adding it to the content tree
		/// </summary>
		/// <param name="type">The Type of item</param>
		/// <returns>The item that was created</returns>
		private IScriptObject AddNewItemNoTransaction (Type type)
		{
			// create the content item
			IScriptObject ob;
			try
			{
				ob = (IScriptObject) Activator.CreateInstance(type);
			}
			catch (Exception ex)
			{
				string message = string.Format("Can't create an object of type '{0}'\nError 1: {1}\nError 2: {2}", 
					type.FullName, ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
				MessageBoxEx.Show("Can't Add Object", message, MessageBoxEx.Images.Info, 
					GartaFen.Core.Utils.GuiUtils.MainForm);
				return null;
			}
			
			// rename it
			string newName;
			if (NameUtils.CanRenameObject(ob))
			{
				// Non-renameable types keep their default name and may exist only once in the
				// mediascape.
				newName = ob.Name + "01";
				newName = NameUtils.MakeScriptObjectNameValid(newName);
				newName = NameUtils.GetUniqueName(newName, MediascapeManager.Mediascape);
				NameUtils.RenameObject(ob, newName);
			}
			else if (ScriptObjectUtils.FindScriptObject(ob.Name, MediascapeManager.Mediascape) != null)
			{
				MessageBoxEx.Show("Can't Add Object", 
                    string.Format("Cannot create two instances of the {0} object", ob.Name), 
                    MessageBoxEx.Images.Info, 
					GartaFen.Core.Utils.GuiUtils.MainForm);
				// The created instance is disposed when it is rejected, so it is not leaked.
				TypeUtils.DisposeIfNeeded(ob);
				return null;
			}
			
			return ob;
		}

		/// <summary>
		/// Determines if we should show the map dialog box
		/// </summary>
		/// <param name="attr">The import file attribute</param>
		/// <param name="filesToImport">The files to import - if any</param>
		/// <returns></returns>
		private DialogResult UseMapDialogIfNeeded(ImportFileAttribute attr, ArrayList filesToImport)
		{
			DialogResult result = DialogResult.Ignore;
			// check for maplibs
			//if we have maplib
			if (attr.FileExtensions.Length == 1 && attr.FileExtensions[0] == "maplib")
			{
				// check the nature of the maplib - does it need a map
				Forms.ImportMapForm mapForm = new Forms.ImportMapForm();
				mapForm.Owner = GartaFen.Core.Utils.GuiUtils.MainForm;
				mapForm.ShowDialog();
				mapForm.Dispose();
				// selectedControl is read after Dispose; closing the dialog with nothing selected
				// cancels the whole operation.
				if (mapForm.selectedControl == null)
					return DialogResult.Cancel;

				// Pumps messages so the closed dialog is repainted away before the next dialog
				// opens.
				Application.DoEvents();

				string mapCreationType = mapForm.selectedControl.Tag as string;
				switch (mapCreationType) 
				{
					case "MscapeMapService": 
						try 
						{
							Forms.MapServiceForm serviceForm = new Forms.MapServiceForm();
							serviceForm.MapServiceURL = EaselEditorForm.ConfigFiles.EditorSettings.MapServiceURL;
							serviceForm.MapFolder = FileUtils.TemporaryFolder;
							if (!serviceForm.ServiceAvailable()) 
							{
								string errorMsg = "Cannot access map service. If you are behind a firewall, please check your Internet Explorer proxy.";
								MessageBoxEx.Show(errorMsg, serviceForm.Error, MessageBoxEx.Images.Cross, _mainForm);
								// Abort is returned, so the caller stops without showing the file
								// dialog.
								result = DialogResult.Abort;
							} 
							else 
							{
								switch (serviceForm.ShowDialog()) 
								{
									case DialogResult.OK:
										filesToImport.Add(Path.Combine(serviceForm.MapFolder, serviceForm.MapFile));
										result = DialogResult.OK;
										break;
									case DialogResult.Cancel:
										result = DialogResult.Cancel;
										break;
									case DialogResult.Abort:
										MessageBoxEx.Show("Error message", serviceForm.Error, MessageBoxEx.Images.Cross, _mainForm);
										result = DialogResult.Abort;
										break;
									// Any other dialog result leaves the result as Ignore, so the
									// normal file dialog follows.
									default:
										break;
								}
							}
							// Skipped if an exception is thrown; the catch then turns any failure
							// into Abort.
							serviceForm.Dispose();
						}
						catch (Exception e) 
						{
							Tracer.Error(e.Message);
							result = DialogResult.Abort;
						}
						break;

					case "ExistingMap":
						// do nothing this case is handled elsewhere:
						// the toolbar opens open file dialog filtering *.maplib
						// the menu item displays filtered map file dialog
						result = DialogResult.Ignore;
						break;

					case "CreateMap":
						MapAligner.CreateMaplibFileForEasel aligner = new MapAligner.CreateMaplibFileForEasel();
						aligner.Owner = GartaFen.Core.Utils.GuiUtils.MainForm;
						aligner.StartPosition = FormStartPosition.CenterParent;
						aligner.ShowDialog();
						aligner.Dispose();
						// Returns Cancel so the caller imports nothing after the map has been
						// created.
						result = DialogResult.Cancel;
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Shows what a kind of object is for (its description) as help for it.
		/// </summary>
		public void ShowHelpForObject(Type type)
		{
			MessageBoxEx.Show(TypeUtils.MakeFriendlyName(type.Name), TypeUtils.GetDescription(type), MessageBoxEx.Images.Info, _mainForm);
		}

		/// <summary>
		/// Shuts down a script object if it needs it, then rips it down
		/// </summary>
		/// <param name="ob">The object to shutdown and dispose</param>
		public void ShutdownAndDispose(IScriptObject ob)
		{
			IComPort comPort = ob as IComPort;
			if (comPort != null)
			{
				// A COM port is disconnected and disposed here, and then disposed a second time by
				// the general INeedsDisposing check below.
				comPort.Disconnect();
				((INeedsDisposing)comPort).Dispose();
			}

		
			INeedsDisposing disp = ob as INeedsDisposing;
			if (disp != null)
			{
				disp.Dispose();
			}
		}

		/// <summary>
		/// Handles a name change
		/// </summary>
		/// <param name="ob">The object</param>
		/// <param name="oldName">The old name</param>
		public  bool HandleNameChanged(IScriptObject ob, string oldName, Form mainForm)
		{
			// if the new name doesn't exist yet, we should check that it doesn't have dodgy characters
			// and that it doesn't won't cause the catalog to fail compilation
			if (ob != null)
			{
				if (ob.Name.IndexOf(' ') != -1)
				{
					// Spaces are replaced silently before validation, so a name whose only problem
					// was spaces passes.
					NameUtils.RenameObject(ob, ob.Name.Replace(' ', '_'));
					MessageBoxEx.Show("Invalid Object Name", "Names of objects can't have spaces. Spaces have been replaced with underlines.", MessageBoxEx.Images.Info, mainForm);
				}

				if (NameUtils.ValidateScriptObjectName(ob.Name))
				{
					Tracer.Debug("New name is valid");
					NameUtils.RenameObjectIfNeeded(ob, MediascapeManager.Mediascape);
				}
				else
				{
					string revertedName = oldName;
					string message = string.Format("New name '{0}' is not valid.\r\nNames cannot contain spaces or symbols, or begin with a number", ob.Name);
					MessageBoxEx.Show("Invalid Object Name", message, MessageBoxEx.Images.Warning, mainForm);
					// Reverts to the name from before the edit, which drops the
					// space-to-underscore change as well.
					NameUtils.RenameObject(ob, revertedName);

					return false;
				}
			}
			return true;
		}
	}
}
