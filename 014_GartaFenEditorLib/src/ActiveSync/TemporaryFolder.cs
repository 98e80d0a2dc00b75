using System;
using System.IO;
using GartaFen.Core;

namespace GartaFen.EditorLib.ActiveSync
{
	/// <summary>
	/// A working folder that exists while the object lives: created by the constructor, and
	/// deleted with everything in it by Dispose.
	/// </summary>
	public class TemporaryFolder : IDisposable
	{
		private string _folderPath;

		public TemporaryFolder(string folderPath)
		{
			_folderPath = folderPath;
			Directory.CreateDirectory(_folderPath);
		}

		public string FolderPath
		{
			get { return _folderPath; }
		}

		/// <summary>
		/// A folder that can't be deleted (a file still open) is only traced.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (Directory.Exists(_folderPath))
				{
					Directory.Delete(_folderPath, true);
				}
			}
			catch (Exception e)
			{
				Tracer.Warning("TemporaryFolder: can't delete {0}. {1}", _folderPath, e.Message);
			}
		}
	}
}
