using System;
using System.Collections.Generic;
using System.IO;
using OpenNETCF.Desktop.Communication;

namespace GartaFen.EditorLib.ActiveSync
{
	/// <summary>
	/// Questions to the device connected over ActiveSync: its storage, mediascapes and files, and
	/// the versions of the mscape player and the Compact Framework installed on it.
	/// </summary>
	public class ActiveSyncUtils
	{
		private const int FILE_ATTRIBUTE_DIRECTORY = 0x10;
		/// <summary>
		/// Windows CE marks the root folders of storage cards as temporary.
		/// </summary>
		private const int FILE_ATTRIBUTE_TEMPORARY = 0x100;
		private const string MyDocuments = "\\My Documents";

		public class CompactFrameworkVersionInfo
		{
			private string _version;

			public CompactFrameworkVersionInfo(string version)
			{
				_version = version;
			}

			public string Version
			{
				get { return _version; }
			}
		}

		/// <summary>
		/// The root folders of the device's storage cards, such as \Storage Card.
		/// </summary>
		public static List<string> FindStorageCards(RAPI rapi)
		{
			List<string> cards = new List<string>();
			foreach (FileInformation info in rapi.EnumFiles("\\*"))
			{
				if ((info.FileAttributes & FILE_ATTRIBUTE_DIRECTORY) != 0 && (info.FileAttributes & FILE_ATTRIBUTE_TEMPORARY) != 0)
				{
					cards.Add("\\" + info.FileName);
				}
			}
			return cards;
		}

		/// <summary>
		/// \My Documents, then the storage cards.
		/// </summary>
		public static string[] FindStorageCardsAndMyDocuments(RAPI rapi)
		{
			List<string> paths = new List<string>();
			if (rapi.DeviceFileExists(MyDocuments))
			{
				paths.Add(MyDocuments);
			}
			paths.AddRange(FindStorageCards(rapi));
			return paths.ToArray();
		}

		/// <summary>
		/// The device paths of the mediascapes (.msl files) in remoteFolder and its subfolders.
		/// </summary>
		public static List<string> FindRemoteMediascapes(RAPI rapi, string remoteFolder)
		{
			List<string> mediascapes = new List<string>();
			foreach (string file in GetFilesRecursiveRelative(remoteFolder, rapi))
			{
				if (file.EndsWith(".msl", StringComparison.OrdinalIgnoreCase))
				{
					mediascapes.Add(remoteFolder.TrimEnd('\\') + "\\" + file);
				}
			}
			return mediascapes;
		}

		/// <summary>
		/// The files under a device folder, as paths relative to it (a\b.txt), as
		/// FileUtils.GetFilesRecursiveRelative gives them for a local folder.
		/// </summary>
		public static string[] GetFilesRecursiveRelative(string remoteFolder, RAPI rapi)
		{
			List<string> files = new List<string>();
			AddFilesRelative(files, "", remoteFolder.TrimEnd('\\'), rapi);
			return files.ToArray();
		}

		private static void AddFilesRelative(List<string> files, string relative, string remoteFolder, RAPI rapi)
		{
			foreach (FileInformation info in rapi.EnumFiles(remoteFolder + "\\*"))
			{
				string name = relative.Length == 0 ? info.FileName : relative + "\\" + info.FileName;
				if ((info.FileAttributes & FILE_ATTRIBUTE_DIRECTORY) != 0)
				{
					AddFilesRelative(files, name, remoteFolder + "\\" + info.FileName, rapi);
				}
				else
				{
					files.Add(name);
				}
			}
		}

		/// <summary>
		/// The version of the mscape player on the connected device, as the player writes it into
		/// the device's registry; empty when the player isn't there. Throws RAPIException when no
		/// device is connected.
		/// </summary>
		public static string GetPlatformVersion()
		{
			object version = ReadDeviceRegistry(@"Software\mscape", "PlatformVersion");
			return version == null ? string.Empty : version.ToString();
		}

		/// <summary>
		/// The Compact Framework versions installed on the connected device: the value names of
		/// its .NETCompactFramework registry key.
		/// </summary>
		public static CompactFrameworkVersionInfo[] GetCompactFrameworkInstalledVersions()
		{
			List<CompactFrameworkVersionInfo> versions = new List<CompactFrameworkVersionInfo>();
			using (RAPI rapi = Connect())
			{
				CERegistryKey key = CERegistry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETCompactFramework");
				if (key != null)
				{
					foreach (string name in key.GetValueNames())
					{
						Version parsed;
						if (Version.TryParse(name, out parsed))
						{
							versions.Add(new CompactFrameworkVersionInfo(name));
						}
					}
					key.Close();
				}
				rapi.Disconnect();
			}
			return versions.ToArray();
		}

		private static object ReadDeviceRegistry(string keyName, string valueName)
		{
			using (RAPI rapi = Connect())
			{
				CERegistryKey key = CERegistry.LocalMachine.OpenSubKey(keyName);
				object value = key == null ? null : key.GetValue(valueName);
				rapi.Disconnect();
				return value;
			}
		}

		/// <summary>
		/// A new connection; throws RAPIException when no device is connected.
		/// </summary>
		private static RAPI Connect()
		{
			RAPI rapi = new RAPI();
			rapi.Connect(true, 5);
			return rapi;
		}
	}
}
