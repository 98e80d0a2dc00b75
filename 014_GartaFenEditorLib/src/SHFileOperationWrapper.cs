using System;
using System.IO;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// One shell file operation (SHFileOperation's SHFILEOPSTRUCT): copy, move, delete or rename
	/// pFrom to pTo, done here with the framework's file calls. Unless FOF_NOCONFIRMATION is set,
	/// the user is asked before a file is overwritten or deleted: Yes goes on, No skips the file,
	/// Cancel aborts the operation (fAnyOperationsAborted).
	/// </summary>
	public class SHFileOperationWrapper
	{
		public enum FO_Func
		{
			FO_MOVE = 1,
			FO_COPY = 2,
			FO_DELETE = 3,
			FO_RENAME = 4
		}

		public enum Result
		{
			Success,
			Skipped,
			Cancelled,
			Failure
		}

		/// <summary>
		/// The FOF_ flags of the operation.
		/// </summary>
		public class ShFileOpFlags
		{
			public bool FOF_ALLOWUNDO;
			public bool FOF_CONFIRMMOUSE;
			public bool FOF_NOCONFIRMATION;
			public bool FOF_RENAMEONCOLLISION;
			public bool FOF_WANTMAPPINGHANDLE;
			public bool FOF_NOCONFIRMMKDIR;
			public bool FOF_NOERRORUI;
		}

		public IntPtr hwnd;
		public FO_Func wFunc;
		public string pFrom;
		public string pTo;
		public ShFileOpFlags fFlags = new ShFileOpFlags();
		public bool fAnyOperationsAborted;
		public string lpszProgressTitle;

		public Result Execute()
		{
			fAnyOperationsAborted = false;
			try
			{
				bool destinationExists = wFunc != FO_Func.FO_DELETE && (File.Exists(pTo) || Directory.Exists(pTo));
				if (wFunc == FO_Func.FO_DELETE || destinationExists)
				{
					string question = wFunc == FO_Func.FO_DELETE ?
						string.Format("Are you sure you want to permanently delete '{0}'?", Path.GetFileName(pFrom)) :
						string.Format("'{0}' already exists. Do you want to replace it?", pTo);
					switch (Confirm(question))
					{
						case DialogResult.No:
							return Result.Skipped;
						case DialogResult.Cancel:
							fAnyOperationsAborted = true;
							return Result.Cancelled;
					}
				}
				switch (wFunc)
				{
					case FO_Func.FO_COPY:
						File.Copy(pFrom, pTo, true);
						break;
					case FO_Func.FO_MOVE:
					case FO_Func.FO_RENAME:
						if (destinationExists)
						{
							File.Delete(pTo);
						}
						File.Move(pFrom, pTo);
						break;
					case FO_Func.FO_DELETE:
						if (!File.Exists(pFrom))
						{
							throw new FileNotFoundException("Cannot delete file: cannot read from the source file or disk.", pFrom);
						}
						File.Delete(pFrom);
						break;
				}
				return Result.Success;
			}
			catch (Exception e)
			{
				if (!(e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException))
					throw;
				if (!fFlags.FOF_NOERRORUI)
				{
					MessageBox.Show(e.Message, lpszProgressTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return Result.Failure;
			}
		}

		private DialogResult Confirm(string question)
		{
			if (fFlags.FOF_NOCONFIRMATION)
			{
				return DialogResult.Yes;
			}
			return MessageBox.Show(Control.FromHandle(hwnd), question, lpszProgressTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
		}
	}
}
