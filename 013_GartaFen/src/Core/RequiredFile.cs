/*
 * Holds a content file name for a script object and resolves it against the project's content
 * folder. The name is checked on every assignment, including implicit conversion from a string and
 * XML deserialization through the setter, so it cannot contain directory separators.
 */
using System;
using System.IO;
using System.Xml;
using GartaFen.Core.Interfaces;
using System.Xml.Serialization;


namespace GartaFen.Core
{
	public class RequiredFile
	{
		private string _name = "";

		public RequiredFile()
		{
		}

		[XmlAttribute]
		public string Name
		{
			get
			{
				return _name;
			}
			
			set
			{
				// Throws SecurityException for any name containing a directory separator.
				Security.CheckFilename(value);
				_name = value;
			}
		}

		public string GetAbsolutePath (IScriptObject ob)
		{
			return GetAbsolutePathOf (ob, Name);
		}

		public string GetRelativePath (IScriptObject ob)
		{
			return Path.Combine (MediascapeManager.Mediascape.Header.ContentFolder, Path.Combine (Folder.GetPathTo_Relative (ob), Name));
		}
		
		private static string GetAbsolutePathOf (IScriptObject ob, string contentFileRel)
		{
			if (Path.IsPathRooted (contentFileRel))
			{
				return contentFileRel;
			}
			if (MediascapeManager.Header != null)
			{
				// The result is the project directory, then the content folder, the object's
				// relative folder and the name.
				string project = Path.Combine (MediascapeManager.ProjectDirectory, MediascapeManager.Header.ContentFolder);
				string contentFileDir = Path.Combine (Folder.GetPathTo_Relative (ob), contentFileRel);
				return Path.Combine (project, contentFileDir);
			}
			throw new ArgumentException ("Could not find the content folder of the script. The header probably failed to load");
		}

		public static string GetContentPathOfAbsoluteFile (string contentFilePath)
		{
			try
			{
				if (Path.IsPathRooted (contentFilePath))
				{
					// With project directory D and content folder c, D\c\img\a.png gives
					// img\a.png; non-rooted or non-matching paths, and any exception such as a
					// missing header, give an empty string.
					string project = Path.Combine (MediascapeManager.ProjectDirectory, MediascapeManager.Header.ContentFolder) + Path.DirectorySeparatorChar;

					if (contentFilePath.IndexOf (project) != -1)
					{
						string ret = contentFilePath.Replace (project, "");
						return ret;
					}
				}
			}
			catch (Exception)
			{
				// There was a problem getting the file - return empyt string
				return "";
			}
			return "";
		}

		public static implicit operator RequiredFile (string s)
		{
			return new RequiredFile() { Name = s };
		}

		public static implicit operator string (RequiredFile r)
		{
			return r._name;
		}

		public override string ToString ()
		{
			return _name;
		}
	}
}
