/*
 * Gives script folders a default name and maps any object to a folder path by walking its Parent
 * chain. The relative path is built from the names of enclosing folders, and the absolute path
 * places it under the project directory and the header's content folder.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Attributes.Type;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	[ProjectIcon("folder.gif", "folder32.gif")]
	public abstract class Folder : RenamableScriptCollection, IFolder
	{
		public Folder()
		{
			_name = "Folder";
		}

		[System.ComponentModel.Browsable(false)]
		public virtual Type GroupType
		{
			get{ return this.GetType(); }
		}

		[System.ComponentModel.Browsable(false)]
		public string AbsolutePath
		{
			get { return GetPathTo_Absolute(this); }
		}

		[System.ComponentModel.Browsable(false)]
		public string RelativePath
		{
			get{ return GetPathTo_Relative(this); }
		}

		public static string GetPathTo_Relative(IScriptObject ob)
		{
			string folderString = "";
			// Walking upward, each IFolder name is put in front of the path. An item in "Audio"
			// inside "Media" gives Combine("Audio", "") = "Audio", then Combine("Media", "Audio")
			// = "Media/Audio". Non-folder ancestors add nothing.
			for(IScriptObject box = ob; box != null; box = box.Parent)
			{
				if(box is IFolder)
				{
					folderString = Path.Combine(box.Name, folderString);
				}
			}
			return folderString;
		}

		public static string GetPathTo_Absolute(IScriptObject ob)
		{
			string projDir = MediascapeManager.ProjectDirectory;
			string conDir = MediascapeManager.Header.ContentFolder;
			string masterPath = Path.Combine (projDir, conDir);
			string relPath = GetPathTo_Relative(ob);
			return Path.Combine (masterPath, relPath);
		}
	}
}
