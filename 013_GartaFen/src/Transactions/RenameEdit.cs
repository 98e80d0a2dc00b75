/*
 * Finds a settable Name through PropertyEdit's reflection lookup and captures the old name at
 * construction. Execute and Reverse swap the two names, raise the static RenamedItem event with
 * from and to, then refresh the object through EaselEvents.
 */
using System;
using System.Reflection;

using GartaFen.Core.Interfaces;

namespace GartaFen.Transactions
{
	/// <summary>
	/// Renames a script object.
	/// </summary>
	public class RenameEdit : BaseEdit
	{
		public delegate void RenamingItemEventHandler(IScriptObject item, string oldName, string newName);

		public static event RenamingItemEventHandler RenamedItem;

		private readonly PropertyInfo _nameProperty;
		private readonly string _oldName;
		private readonly string _newName;

		public RenameEdit(IScriptObject item, string newName)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			Item = item;
			// The lookup runs on the runtime type, so an object whose Name has no setter anywhere
			// in its hierarchy is rejected here rather than at Execute.
			_nameProperty = PropertyEdit.FindProperty(item.GetType(), "Name");
			if (_nameProperty == null)
			{
				throw new ArgumentException(string.Format("{0} can't be renamed", item.Name));
			}
			_oldName = item.Name;
			_newName = newName;
		}

		public override void Execute()
		{
			Rename(_oldName, _newName);
		}

		public override void Reverse()
		{
			Rename(_newName, _oldName);
		}

		private void Rename(string from, string to)
		{
			_nameProperty.SetValue(Item, to, null);
			if (RenamedItem != null)
			{
				RenamedItem(Item, from, to);
			}
			Core.EaselEvents.RefreshScriptObject(Item);
		}

		public override string ToString()
		{
			return string.Format("Rename {0} to {1}", _oldName, _newName);
		}
	}
}
