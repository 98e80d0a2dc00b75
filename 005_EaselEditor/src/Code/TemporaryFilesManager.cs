using System;
using System.Diagnostics;
using System.IO;
using GartaFen.Core;
using GartaFen.Core.Utils;

namespace EaselEditor.Code
{
	/// <summary>
	/// The editor's temporary folder (templates and extracted .msz files are loaded from copies
	/// in it), under this process's folder FileUtils.TemporaryFolder (%TEMP%/mscape/mscape_pid).
	/// </summary>
	public class TemporaryFilesManager
	{
		private readonly string _temporaryFolder = Path.Combine(FileUtils.TemporaryFolder, "Current");

		public string TemporaryFolder
		{
			get
			{
				Directory.CreateDirectory(_temporaryFolder);
				return _temporaryFolder;
			}
		}

		/// <summary>
		/// Deletes what is in the temporary folder; a file still open is traced and left.
		/// </summary>
		public void DeleteFilesInCurrentTemporaryFolder()
		{
			if (!Directory.Exists(_temporaryFolder))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(_temporaryFolder))
			{
				Delete(delegate { File.Delete(file); }, file);
			}
			foreach (string folder in Directory.GetDirectories(_temporaryFolder))
			{
				Delete(delegate { Directory.Delete(folder, true); }, folder);
			}
		}

		/// <summary>
		/// Deletes the temporary folders (mscape_pid) of editors that are no longer running.
		/// </summary>
		public void DeleteOldTemporaryFolders()
		{
			string ours = Path.GetFullPath(FileUtils.TemporaryFolder);
			foreach (string folder in Directory.GetDirectories(Path.GetDirectoryName(ours), "mscape_*"))
			{
				int pid;
				if (Path.GetFullPath(folder) != ours && int.TryParse(Path.GetFileName(folder).Substring(7), out pid) && !IsRunning(pid))
				{
					Delete(delegate { Directory.Delete(folder, true); }, folder);
				}
			}
		}

		private static bool IsRunning(int pid)
		{
			try
			{
				return !Process.GetProcessById(pid).HasExited;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		private static void Delete(System.Windows.Forms.MethodInvoker delete, string path)
		{
			try
			{
				delete();
			}
			catch (Exception e)
			{
				Tracer.Warning("Can't delete temporary {0}. {1}", path, e.Message);
			}
		}
	}
}
