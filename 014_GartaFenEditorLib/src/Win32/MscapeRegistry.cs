using System;
using System.IO;
using Microsoft.Win32;

namespace GartaFen.EditorLib.Win32
{
	/// <summary>
	/// The toolkit's folders, as its setup records them under HKLM <c>SOFTWARE\MScape\Toolkit</c>
	/// (the key VersionChecking reads the toolkit version from). A missing key or value gives the
	/// default: the running program's folder for the install directory, and the folder
	/// <c>mscape</c> in the user's documents for the library.
	/// </summary>
	public static class MscapeRegistry
	{
		private const string ToolkitKey = @"SOFTWARE\MScape\Toolkit";

		/// <summary>Where the toolkit is installed (its programs and the <c>cabs</c> folder).</summary>
		public static string InstallDirectory
		{
			get { return ReadFolder("InstallDirectory", AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); }
		}

		/// <summary>The local library of mediascapes.</summary>
		public static string LibraryFolder
		{
			get { return ReadFolder("LibraryFolder", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "mscape")); }
		}

		private static string ReadFolder(string valueName, string defaultFolder)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ToolkitKey))
			{
				string folder = key == null ? null : key.GetValue(valueName) as string;
				return string.IsNullOrEmpty(folder) ? defaultFolder : folder;
			}
		}
	}
}
