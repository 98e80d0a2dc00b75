/*
 * Builds the context menu items for one script object in a fixed order. First come Add or Import
 * items for each type its collection can hold, with Sort when it has two or more items. Then come
 * the object's own commands, followed by Replace File, Rename, Find Uses, Delete and Help. Each
 * fixed item only raises one of the public events. The result is an array the caller places in a
 * menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Editor;
using GartaFen.EditorLib;
using GartaFen.ScriptUtils;

namespace EaselEditor.Editor
{
	/// <summary>
	/// Makes the script tree's context menu for an object: add or import the types its collection
	/// holds, the object's own commands, replace file, sort, rename, find uses, delete and help.
	/// Each item raises the event the main form handles.
	/// </summary>
	public class ContextMenuManager
	{
		public delegate void AddItemEventHandler(IScriptCollection parent, Type type);
		public delegate void ScriptObjectEventHandler(IScriptObject ob);
		public delegate void StringEventHandler(string text);
		public delegate void TypeEventHandler(Type type);
		public delegate void FileBasedEventHandler(IFileBased ob);

		/// <summary>
		/// Each item checks its event for null when clicked, so the menu may be built before any
		/// handler is attached and then simply does nothing.
		/// </summary>
		public event AddItemEventHandler AddItem;
		public event AddItemEventHandler ImportFiles;
		public event ScriptObjectEventHandler Delete;
		public event ScriptObjectEventHandler SortChildren;
		public event ScriptObjectEventHandler Rename;
		public event StringEventHandler FindUses;
		public event TypeEventHandler HelpForObject;
		public event FileBasedEventHandler ReplaceFile;

		public ToolStripItem[] GetContextMenuItemsForObject(IScriptObject ob)
		{
			List<ToolStripItem> items = new List<ToolStripItem>();
			// A null object yields an empty array, never null.
			if (ob == null)
			{
				return items.ToArray();
			}

			IScriptCollection collection = ob as IScriptCollection;
			if (collection != null && collection.ItemType != null)
			{
				// The lookup result is copied into a new List so the group type can be inserted at
				// its front below.
				List<Type> types = new List<Type>(collection.ItemType.IsInterface
					? TypeUtils.GetTypesWithInterface(collection.ItemType, false, true)
					: TypeUtils.GetTypesOfClass(collection.ItemType, true));
				// A folder-holding collection adds its kind of folder too.
				Type groupType = ob is IGroupCollection ? ((IGroupCollection)ob).GroupType : ob is Folder ? ((Folder)ob).GroupType : null;
				// The group type goes first and is skipped when the lookup already listed it, so
				// it is offered only once.
				if (groupType != null && !types.Contains(groupType))
				{
					types.Insert(0, groupType);
				}
				foreach (Type type in types)
				{
					// Copied to a local so each item's delegate keeps its own type rather than the
					// loop variable.
					Type t = type;
					ImportFileAttribute import = TypeUtils.GetAttributeFromClass(t, typeof(ImportFileAttribute), true) as ImportFileAttribute;
					// A type marked for import gets only an Import item and never an Add item.
					if (import != null)
					{
						items.Add(Item("Import " + import.FileDescription + " Files...", IconForType(t), "Adds " + TypeUtils.MakeFriendlyName(t.Name) + " objects made from files",
							delegate { if (ImportFiles != null) ImportFiles(collection, t); }));
					}
					else
					{
						items.Add(Item("Add " + TypeUtils.MakeFriendlyName(t.Name), IconForType(t), TypeUtils.GetDescription(t),
							delegate { if (AddItem != null) AddItem(collection, t); }));
					}
				}
				// Sorting is offered only for two or more items, where the order can change.
				if (collection.Items.Count > 1)
				{
					items.Add(Item("Sort", null, "Sorts the objects in " + ob.Name + " by name", delegate { if (SortChildren != null) SortChildren(ob); }));
				}
			}

			IEditorCommands commands = ob as IEditorCommands;
			if (commands != null && commands.Commands != null)
			{
				// AddSeparator adds nothing when the list is empty or already ends with a
				// separator, so an object with no Add items starts straight with its commands.
				AddSeparator(items);
				foreach (CommandEntry entry in commands.Commands)
				{
					// The command's own action is the click handler; no event of this class is
					// raised.
					items.Add(Item(entry.Name, ProjectIcons.Instance.GetBitmapFromFilename(entry.IconFilename), entry.Description, entry.Action));
				}
			}

			AddSeparator(items);
			if (ob is IFileBased)
			{
				items.Add(Item("Replace File...", null, "Replaces the file this object uses", delegate { if (ReplaceFile != null) ReplaceFile((IFileBased)ob); }));
			}
			// An object with no parent, such as the root, is never offered Rename or Delete.
			if (ob.Parent != null && NameUtils.CanRenameObject(ob))
			{
				items.Add(Item("Rename", null, "Renames " + ob.Name, delegate { if (Rename != null) Rename(ob); }));
			}
			// The name passed to FindUses is read when the item is clicked, so a rename after the
			// menu was built is followed; the tooltip keeps the name from build time.
			items.Add(Item("Find Uses", null, "Finds the code that uses " + ob.Name, delegate { if (FindUses != null) FindUses(ob.Name); }));
			EditorOptionsAttribute options = TypeUtils.GetAttributeFromClass(ob.GetType(), typeof(EditorOptionsAttribute), true) as EditorOptionsAttribute;
			if (ob.Parent != null && (options == null || options.AllowDeleteCut))
			{
				items.Add(Item("Delete", null, "Deletes " + ob.Name, delegate { if (Delete != null) Delete(ob); }));
			}
			items.Add(Item("Help on " + TypeUtils.MakeFriendlyName(ob.GetType().Name), null, "Shows the help for this kind of object",
				delegate { if (HelpForObject != null) HelpForObject(ob.GetType()); }));
			return items.ToArray();
		}

		private static Image IconForType(Type type)
		{
			int index = ProjectIcons.Instance.GetImageIndexForType(type);
			ImageList images = ProjectIcons.Instance.ImageList;
			// A negative or out-of-range index, or no image list, gives null so the item shows no
			// icon.
			return images != null && index >= 0 && index < images.Images.Count ? images.Images[index] : null;
		}

		private static ToolStripMenuItem Item(string text, Image image, string description, EventHandler action)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, image, action);
			item.ToolTipText = description;
			return item;
		}

		private static void AddSeparator(List<ToolStripItem> items)
		{
			if (items.Count > 0 && !(items[items.Count - 1] is ToolStripSeparator))
			{
				items.Add(new ToolStripSeparator());
			}
		}
	}
}
