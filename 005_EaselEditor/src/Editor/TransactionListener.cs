using System;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.ScriptUtils;
using GartaFen.Transactions;

namespace EaselEditor.Editor
{
	/// <summary>
	/// The disk side of the edits: a folder added to the script gets its directory in the content
	/// folder, renaming or moving a folder renames or moves its directory, and moving a file-based
	/// object moves its file. Undo and redo go through the same edits, so they reverse the disk too
	/// (removing a folder deletes its directory in ScriptObjectManagement). A disk failure cancels
	/// the edit.
	/// </summary>
	public class TransactionListener
	{
		private static TransactionListener _instance;

		public static TransactionListener Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TransactionListener();
				}
				return _instance;
			}
		}

		private TransactionListener()
		{
			AddRemoveEdit.AddingItem += new AddRemoveEdit.AddRemoveEventHandler(Edit_AddingItem);
			RenameEdit.RenamedItem += new RenameEdit.RenamingItemEventHandler(Edit_RenamedItem);
			MoveEdit.MovingItem += new MoveEdit.MovingItemEventHandler(Edit_MovingItem);
		}

		/// <summary>
		/// The undo system the edits are recorded in.
		/// </summary>
		public UndoSystem UndoSystem { get; set; }

		public Form MainForm { get; set; }

		public PhysicalFilesManager PhysicalFilesManager { get; set; }

		private PhysicalFilesManager Files
		{
			get { return PhysicalFilesManager ?? (PhysicalFilesManager = new PhysicalFilesManager(MainForm)); }
		}

		private void Edit_AddingItem(IScriptObject item, IScriptCollection parent, int index)
		{
			if (item is IFolder && MediascapeManager.Mediascape != null)
			{
				string path = Path.Combine(Folder.GetPathTo_Absolute(parent), item.Name);
				if (!Directory.Exists(path))
				{
					OnDisk(delegate { Directory.CreateDirectory(path); });
				}
			}
		}

		private void Edit_RenamedItem(IScriptObject item, string oldName, string newName)
		{
			Folder folder = item as Folder;
			if (folder != null && MediascapeManager.Mediascape != null)
			{
				string newPath = folder.AbsolutePath;
				string oldPath = Path.Combine(Path.GetDirectoryName(newPath), oldName);
				if (Directory.Exists(oldPath))
				{
					try
					{
						Files.MoveFolder(newPath, oldPath, folder);
					}
					catch (IOException e)
					{
						// The name was already set: put it back (on the tree too) before the edit is cancelled.
						NameUtils.RenameObject(folder, oldName);
						EaselEvents.RefreshScriptObject(folder);
						throw new TransactionCancelledException(e.Message);
					}
				}
			}
		}

		private void Edit_MovingItem(IScriptObject item, IScriptCollection oldParent, IScriptCollection newParent, int index)
		{
			Folder folder = item as Folder;
			if (folder != null && MediascapeManager.Mediascape != null)
			{
				string oldPath = folder.AbsolutePath;
				string newPath = Path.Combine(Folder.GetPathTo_Absolute(newParent), folder.Name);
				if (Directory.Exists(oldPath))
				{
					OnDisk(delegate { Files.MoveFolder(newPath, oldPath, folder); });
				}
			}
			IFileBased fileBased = item as IFileBased;
			if (fileBased != null && fileBased.Datafile != null && MediascapeManager.Mediascape != null)
			{
				string oldFile = fileBased.Datafile.GetAbsolutePath(item);
				string newFile = Path.Combine(Folder.GetPathTo_Absolute(newParent), fileBased.Datafile.Name);
				if (File.Exists(oldFile))
				{
					OnDisk(delegate { Files.MoveFile(oldFile, newFile); });
				}
			}
		}

		private static void OnDisk(MethodInvoker action)
		{
			try
			{
				action();
			}
			catch (IOException e)
			{
				throw new TransactionCancelledException(e.Message);
			}
			catch (PhysicalFilesManager.UserCancelledException e)
			{
				throw new TransactionCancelledException(e.Message);
			}
		}
	}
}
