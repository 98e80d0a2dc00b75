using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using GartaFen.EditorLib;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;
using GartaFen.Transactions;
using GartaFen.ScriptUtils;
using GartaFen.Core.Utils;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// Class to represent the script tree view.
	/// </summary>
	public class EditorScriptView : ScriptTreeView
	{
		public delegate void ItemDoubleClickedEventHandler(IScriptObject ob);

		public event ItemDoubleClickedEventHandler ItemDoubleClicked;

		/// <summary>
		/// Constructor
		/// </summary>
		public EditorScriptView()
			: base()
		{
			this.AfterLabelEdit +=
				 new NodeLabelEditEventHandler(Tree_AfterLabelEdit);
			this.BeforeLabelEdit +=
				 new NodeLabelEditEventHandler(Tree_BeforeLabelEdit);
			this.DoubleClick += new EventHandler(Tree_DoubleClick);
			this.DraggedOverNodeCallback += new DraggedOverNodeCallbackEventHandler(Tree_DraggedOverNode);
			this.DragDrop += new DragEventHandler(Tree_DragDrop);

			// Events from edits that update the tree view.
			AddRemoveEdit.AddedItem += new AddRemoveEdit.AddRemoveEventHandler(Transaction_ItemAdded);
			AddRemoveEdit.RemovedItem += new AddRemoveEdit.AddRemoveEventHandler(Transaction_ItemRemoved);
			MoveEdit.MovedItem += new MoveEdit.MovingItemEventHandler(Transaction_ItemMoved);
			RenameEdit.RenamedItem += new RenameEdit.RenamingItemEventHandler(Transaction_Renamed);
			EaselEvents.OnRefreshObject += new EaselEvents.ScriptObjectEventHandler(Transaction_RefreshObject);
			ShowRootLines = false;

			this.BeforeCollapse += new TreeViewCancelEventHandler(Tree_BeforeCollapse);
		}

		/// <summary>
		/// Disables collapsing of the root node.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Tree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			// Nodes without a parent are roots, so the top of the script can never be collapsed.
			if (e.Node != null)
			{
				if (e.Node.Parent == null)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Script object was refreshed: its node shows its name (a refused rename put the old one back).
		/// </summary>
		private void Transaction_RefreshObject(IScriptObject ob)
		{
			TreeNode node = FindNode(ob);
			if (node != null)
			{
				node.Text = ob.Name;
				UpdateDisabledStatus(ob, node);
			}
		}

		/// <summary>
		/// Sets this whole control into educational mode if the EditorVersion is educational.
		/// </summary>
		public EditorSettings.EditorModes EditorVersion
		{
			set
			{
				if (value == EditorSettings.EditorModes.Educational)
				{
					ShowPlusMinus = false;
					// In educational mode every collapse is cancelled, and the context menu is
					// removed.
					this.BeforeCollapse += new TreeViewCancelEventHandler(Tree_BeforeCollapseEducational);
					this.ContextMenu = null;
				}
			}
		}

		private void Tree_BeforeCollapseEducational(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Called when someone tries to change the label of a node.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Tree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			if (e.Node.Tag is IScriptObject)
			{
				IScriptObject ob = e.Node.Tag as IScriptObject;
				Type t = ob.GetType();
				// Renaming is allowed only when the object's runtime type has a writable Name
				// property; if it has no Name property at all, pi is null and this throws.
				PropertyInfo pi = t.GetProperty("Name");
				if (pi.CanWrite)
				{
					e.CancelEdit = false; // Let them edit
					return;
				}
			}
			e.CancelEdit = true;
		}

		/// <summary>
		/// Called when someone finishes trying to change the label of a node.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			IScriptObject ob = e.Node.Tag as IScriptObject;
			if (ob != null)
			{
				string newLabel = e.Label;
				string orgName = ob.Name;
				// The edit is always cancelled here; the label is changed only later, by
				// Transaction_Renamed, once the RenameEdit has gone through the transaction.
				e.CancelEdit = true;
				// An empty or null label, which is what is passed when the user cancels the edit,
				// leaves the name unchanged.
				if (newLabel != null && newLabel != "")
				{
					try
					{
						// Invalid names come back as a FormatException and are only logged, so the
						// old label stays.
						string name = NameUtils.MakeScriptObjectNameValid(newLabel); // Check valid
						Transaction tr = new Transaction("Change name of " + orgName + " to " + name);
						tr.AddEdit(new RenameEdit(ob, name));
						tr.Send();
					}
					catch (FormatException)
					{
						Tracer.Warning("That name was invalid");
					}
				}
			}
		}

		/// <summary>
		/// Called when something gets added to the script.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="parent"></param>
		/// <param name="index"></param>
		private void Transaction_ItemAdded(IScriptObject item, IScriptCollection parent, int index)
		{
			ItemAddedRecursive(item, parent, index);
			EaselEvents.SelectScriptObjects(item);
		}

		/// <summary>
		/// Called when something is removed from the script.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="parent"></param>
		/// <param name="index"></param>
		private void Transaction_ItemRemoved(IScriptObject item, IScriptCollection parent, int index)
		{
			TreeNode node = FindNode(item);
			TreeNode nodeP = FindNode(parent);
			if (node != null && nodeP != null)
			{
				nodeP.Nodes.Remove(node);
			}
			EaselEvents.SelectScriptObjects(parent);
		}

		/// <summary>
		/// Called when an item has been moved to a new location.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="oldParent"></param>
		/// <param name="newParent"></param>
		/// <param name="index"></param>
		private void Transaction_ItemMoved(IScriptObject item, IScriptCollection oldParent, IScriptCollection newParent, int index)
		{

			TreeNode old = FindNode(oldParent);
			TreeNode news = FindNode(newParent);
			TreeNode nd = FindNode(item);
			if (old != null && news != null && nd != null)
			{
				old.Nodes.Remove(nd);
				// Insert item into new parent
				if (index >= 0 && index < news.Nodes.Count)
				{
					news.Nodes.Insert(index, nd);
				}
				else
				{
					news.Nodes.Add(nd);
				}
			}
			EaselEvents.SelectScriptObjects(item);
			Invalidate();
		}

		/// <summary>
		/// Called when an item has been renamed.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="oldName"></param>
		/// <param name="newName"></param>
		private void Transaction_Renamed(IScriptObject item, string oldName, string newName)
		{
			TreeNode nd = FindNode(item);
			if (nd != null)
			{
				nd.Text = newName;
			}
		}

		/// <summary>
		/// Called when new items get added - recursively adds all the items
		/// to the tree.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="parent"></param>
		/// <param name="index"></param>
		private void ItemAddedRecursive(IScriptObject item, IScriptCollection parent, int index)
		{
			AddItem(item, parent, index);
			if (item is IScriptCollection)
			{
				IScriptCollection group = item as IScriptCollection;
				// Each child is placed at its own index within its collection, so the tree order
				// follows the script order.
				foreach (IScriptObject ob in group.Items)
				{
					ItemAddedRecursive(ob, group, group.Items.IndexOf(ob));
				}
			}
		}

		/// <summary>
		/// Called when a new item is added - places it in the tree.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="parent"></param>
		/// <param name="index"></param>
		private void AddItem(IScriptObject item, IScriptCollection parent, int index)
		{
			int layout = ProjectIcons.Instance.GetImageIndexForType(item.GetType());
			TreeNode node = new TreeNode(item.Name, layout, layout);
			node.Tag = item;
			TreeNode parentNode = FindNode(parent);
			if (parentNode != null)
			{
				// If the index does not fit the parent's current node count, Insert throws and the
				// node is appended instead.
				try
				{
					parentNode.Nodes.Insert(index, node);
					parentNode.Expand();
				}
				catch (Exception)
				{
					parentNode.Nodes.Add(node);
				}
				// NewNodeAdded only runs for nodes placed under a found parent; items whose parent
				// has no node are not shown.
				NewNodeAdded(node);
			}
		}

		/// <summary>
		/// Called when a new node is added to the tree
		/// </summary>
		/// <param name="newNode"></param>
		protected override void NewNodeAdded(TreeNode newNode)
		{
			// The colour is set from the object's state before the base class handles the new
			// node.
			UpdateDisabledStatus(newNode.Tag as IScriptObject, newNode);
			base.NewNodeAdded(newNode);
		}

		/// <summary>
		/// Update any disabled and hidden status on the node and handlers.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="node"></param>
		private void UpdateDisabledStatus(IScriptObject item, TreeNode node)
		{
			Type typ = item.GetType();
			// Only types carrying EditorStatusAttribute (including inherited) get coloured; others
			// keep their current colour.
			EditorStatusAttribute ex = TypeUtils.GetAttributeFromClass(typ, typeof(EditorStatusAttribute), true) as EditorStatusAttribute;
			if (ex != null)
			{
				bool enabled = true;
				bool visible = true;
				try
				{
					if (ex.UseEnabled)
					{
						PropertyInfo info = typ.GetProperty("Enabled");
						if (info != null)
						{
							// Reflection failures, such as a property that is not a bool, are
							// swallowed and leave the flag as true.
							enabled = (bool)info.GetValue(item, null);
						}
					}
					if (ex.UseVisible)
					{
						PropertyInfo info = typ.GetProperty("Visible");
						if (info != null)
						{
							visible = (bool)info.GetValue(item, null);
						}
					}
				}
				catch (Exception)
				{
				}
				if (!visible)
				{
					node.ForeColor = System.Drawing.SystemColors.GrayText;
				}
				// Disabled is checked after hidden, so an object that is both hidden and disabled
				// is shown dark red.
				if (!enabled)
				{
					node.ForeColor = System.Drawing.Color.DarkRed;
				}
				if (enabled && visible)
				{
					node.ForeColor = System.Drawing.SystemColors.ControlText;
				}
			}
		}

		/// <summary>
		/// Called when the tree gets double clicked- if its an object
		/// call the DoubleClick handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Tree_DoubleClick(object sender, EventArgs e)
		{
			IScriptObject item = GetSelectedScriptObject();
			if (item != null)
			{
				if (item is IEditorCommands)
				{
					(item as IEditorCommands).DoubleClick();
				}
				if (ItemDoubleClicked != null)
				{
					ItemDoubleClicked(item);
				}
			}
		}

		/// <summary>
		/// Called when an item is about to be dragged over the tree.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="draggedItemName"></param>
		/// <returns></returns>
		private bool Tree_DraggedOverNode(TreeNode node, string draggedItemName)
		{
			IScriptObject item = ScriptObjectUtils.FindScriptObject(draggedItemName, MediascapeManager.Mediascape);
			if (item != null && node != null)
			{
				IScriptCollection dest = node.Tag as IScriptCollection;
				// Don't allow a group to be moved into a group it contains
				if (dest is IGroupCollection && item is IGroupCollection && ContainsItemRecursive(item as IScriptCollection, dest))
				{
					return false;
				}
				if (dest != item)
				{
					// The drop is accepted when the target collection takes items of the dragged
					// type, or for groups when the target's group type matches.
					if (dest != null && dest.ItemType.IsAssignableFrom(item.GetType()))
					{
						return true;
					}
					IGroupCollection gcDest = node.Tag as IGroupCollection;
					if (gcDest != null && item is IGroupCollection && gcDest.GroupType.IsAssignableFrom(item.GetType()))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Called when an object is dragged over the tree.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Tree_DragDrop(object sender, DragEventArgs e)
		{
			TreeNode node = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
			if (node != null)
			{
				string draggedItemName = e.Data.GetData(DataFormats.Text) as string;
				// The same check as while dragging is repeated, since the dropped data may have
				// changed or the node may not accept it.
				if (Tree_DraggedOverNode(node, draggedItemName))
				{
					IScriptObject item = ScriptObjectUtils.FindScriptObject(draggedItemName, MediascapeManager.Mediascape);
					IScriptCollection destCollection = node.Tag as IScriptCollection;
					// item.Parent is read before item is checked for null, so the later item !=
					// null test cannot prevent a null reference here.
					IScriptCollection sourceFolder = item.Parent;
					if (sourceFolder != null && destCollection != null && item != null)
					{
						Transaction tr = new Transaction("Move " + draggedItemName + " to " + destCollection.Name);
						tr.AddEdit(new MoveEdit(item, destCollection));
						tr.Send();
					}
				}
			}
		}


		/// <summary>
		/// Recursively checks if the collection contains the item.
		/// </summary>
		/// <param name="ob"></param>
		/// <param name="itemToCheck"></param>
		/// <returns></returns>
		private bool ContainsItemRecursive(IScriptCollection ob, IScriptObject itemToCheck)
		{
			if (ob == null || itemToCheck == null)
			{
				return false;
			}
			// Comparison is by reference; the collection counts as containing itself.
			if (ob == itemToCheck)
			{
				return true;
			}
			foreach (IScriptObject current in ob.Items)
			{
				if (current == itemToCheck)
				{
					return true;
				}
				if (current is IScriptCollection)
				{
					if (ContainsItemRecursive((IScriptCollection)current, itemToCheck))
					{
						return true;
					}
				}
			}
			return false;
		}

	}
}
