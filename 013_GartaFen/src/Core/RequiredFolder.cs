/*
 * Wraps a folder name that converts implicitly to and from string. It resolves that name beneath
 * an object's folder path, either absolute or relative, using Folder's path helpers.
 */
using System.IO;
using System.Xml.Serialization;

using GartaFen.Attributes.Type;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	/// <summary>
	/// Class that describes a folder required by a particular device.
	/// </summary>
	public class RequiredFolder
	{
		

		private string _value;
		[XmlAttribute]
		public string Value
		{
			get{ return _value; }
			set{ _value = value; }
		}

		public string GetAbsolutePath(IScriptObject ob)
		{
			string absoluteFolderPath = Folder.GetPathTo_Absolute(ob);
			// With Path.Combine, a rooted Value replaces the folder path instead of being appended
			// to it.
			string found = Path.Combine(absoluteFolderPath, Value);
			return found;
		}

		public string GetRelativePath(IScriptObject ob)
		{
			string absoluteFolderPath = Folder.GetPathTo_Relative(ob);
			string found = Path.Combine(absoluteFolderPath, Value);
			return found;
		}

		/// <summary>
		/// Allows a plain string to be assigned wherever a RequiredFolder is expected.
		/// </summary>
		public static implicit operator RequiredFolder(string s)
		{
			RequiredFolder r = new RequiredFolder();
			r.Value = s;
			return r;
		}
		public static implicit operator string(RequiredFolder r)
		{
			return r._value;
		}

		public override string ToString()
		{
			return _value;
		}
	}
}
