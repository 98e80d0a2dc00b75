using System;
using System.Reflection;
using System.Text.RegularExpressions;
using GartaFen.Core.Interfaces;

namespace GartaFen.ScriptUtils
{
	/// <summary>
	/// Names of script objects: they become identifiers of the generated script code, so they
	/// must be valid identifiers and unique in the mediascape.
	/// </summary>
	public class NameUtils
	{
		private static readonly Regex _valid = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

		public static bool ValidateScriptObjectName(string name)
		{
			return name != null && _valid.IsMatch(name);
		}

		/// <summary>
		/// Spaces become underscores; a name that is still no identifier throws FormatException.
		/// </summary>
		public static string MakeScriptObjectNameValid(string name)
		{
			string valid = name.Trim().Replace(' ', '_');
			if (!ValidateScriptObjectName(valid))
				throw new FormatException(string.Format("'{0}' is not a valid name", name));
			return valid;
		}

		public static bool IsNameUnique(string name, IScriptObject root)
		{
			int count = 0;
			foreach (IScriptObject ob in ScriptObjectUtils.GetChildObjectsRecursive(root))
				if (ob.Name == name)
					count++;
			return count <= 1;
		}

		/// <summary>
		/// name itself when no object under root has it, else name followed by the first free
		/// number: "Hotspot", "Hotspot1", "Hotspot2" ...
		/// </summary>
		public static string GetUniqueName(string name, IScriptObject root)
		{
			string unique = name;
			for (int i = 1; ScriptObjectUtils.FindScriptObject(unique, root) != null; i++)
				unique = name + i;
			return unique;
		}

		public static bool CanRenameObject(IScriptObject ob)
		{
			return NameProperty(ob) != null;
		}

		public static void RenameObject(IScriptObject ob, string name)
		{
			PropertyInfo p = NameProperty(ob);
			if (p == null)
				throw new ArgumentException(string.Format("{0} can't be renamed", ob.Name));
			p.SetValue(ob, name, null);
		}

		/// <summary>
		/// Gives ob a unique name when another object under root has the same one.
		/// </summary>
		public static void RenameObjectIfNeeded(IScriptObject ob, IScriptObject root)
		{
			if (!IsNameUnique(ob.Name, root))
				RenameObject(ob, GetUniqueName(ob.Name, root));
		}

		private static PropertyInfo NameProperty(IScriptObject ob)
		{
			for (Type t = ob.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty("Name", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite)
					return p;
			}
			return null;
		}
	}
}
