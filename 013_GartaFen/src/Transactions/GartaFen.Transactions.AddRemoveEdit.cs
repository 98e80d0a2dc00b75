using System;
using System.Windows.Forms;

using GartaFen.Core.Interfaces;

namespace GartaFen.Transactions
{
	/// <summary>
	/// An edit representing the removal or addition of a ScriptObject (from a ScriptObjectCollection)
	/// </summary>
	public class AddRemoveEdit : BaseEdit
	{
		/// <summary>
		/// delegate(s)
		/// </summary>
		public delegate void AddRemoveEventHandler(IScriptObject item, IScriptCollection parent, int index);

		/// <summary>
		/// triggered on a remove of a ScriptObject (before) 
		/// </summary>
		public static event AddRemoveEventHandler RemovingItem;

		/// <summary>
		/// triggered on a remove of a ScriptObject (after) 
		/// </summary>
		public static event AddRemoveEventHandler RemovedItem;

		/// <summary>
		/// triggered on an add of a ScriptObject (before) 
		/// </summary>
		public static event AddRemoveEventHandler AddingItem;

		/// <summary>
		/// triggered on an add of a ScriptObject (after) 
		/// </summary>
		public static event AddRemoveEventHandler AddedItem;

		private IScriptCollection _parent;
		private int _index;
		private bool _isAdd;

		/// <summary>
		/// Creates an AddRemoveEdit
		/// </summary>
		/// <param name="item">Item added or removed</param>
		/// <param name="parent">Parent object to add or remove it into/from</param>
		/// <param name="isAdd">true if it's been added, false if removed</param>
		public AddRemoveEdit(IScriptObject item, IScriptCollection parent, bool isAdd)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			
			Item = item;
			_parent = parent;
			_isAdd = isAdd;

			if (_isAdd)
			{
				// For an add the index is the current count, so the item goes at the end unless
				// the collection changes first.
				_index = _parent.Items.Count;
			}
			else
			{
				// For a remove this is -1 if the item is not in parent; Remove then throws when
				// the edit runs.
				_index = _parent.Items.IndexOf(Item);
			}
		}

		/// <summary>
		/// Performs the redo (whether this edit is adding or removing)
		/// </summary>
		public override void Execute() 
		{ 
			if (IsAdd)
			{
				// The before and after events bracket Add and Remove; if either throws
				// TransactionCancelledException, the after event is not raised.
				if (AddingItem != null)
				{
					AddingItem(this.Item, this.Parent, this.Index);
				}

				Add();

				if (AddedItem != null)
				{
					AddedItem(this.Item, this.Parent, this.Index);
				}
			}
			else
			{
				if (RemovingItem != null)
				{
					RemovingItem(this.Item, this.Parent, this.Index);
				}
			
				Remove();

				if (RemovedItem != null)
				{
					RemovedItem(this.Item, this.Parent, this.Index);
				}
			}
		}

		/// <summary>
		/// Does the undo - whether this edit is adding or removing, it undoes the effect
		/// </summary>
		public override void Reverse() 
		{
			if (IsAdd)
			{
				// Undoing an add raises the remove events, with the same Index that was used when
				// adding.
				if (RemovingItem != null)
				{
					RemovingItem(this.Item, this.Parent, this.Index);
				}

				Remove();

				if (RemovedItem != null)
				{
					RemovedItem(this.Item, this.Parent, this.Index);
				}
			}
			else
			{
				// Undoing a remove reinserts at the recorded Index, so the item returns to its
				// earlier position.
				if (AddingItem != null)
				{
					AddingItem(this.Item, this.Parent, this.Index);
				}

				Add();

				if (AddedItem != null)
				{
					AddedItem(this.Item, this.Parent, this.Index);
				}
			}
		}

		/// <summary>
		/// Grammatically correct description of the edit
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if (IsAdd)
			{
				return string.Format("Add {0} to {1} (at position {2})", Item.Name, Parent.Name, Index);
			}
			else
			{
				return string.Format("Remove {0} from {1} (at position {2})", Item.Name, Parent.Name, Index);
			}
		}

		/// <summary>
		/// The parent object to add it into or remove it from
		/// </summary>
		public IScriptCollection Parent
		{
			get
			{
				return _parent;
			}
		}

		/// <summary>
		/// The position to insert it into (useful for reverse edit)
		/// </summary>
		public int Index
		{
			get
			{
				return _index;
			}
		}

		/// <summary>
		/// indicates whether this is an add or remove
		/// </summary>
		public bool IsAdd
		{
			get
			{
				return _isAdd;
			}
		}

		private void Remove()
		{
			// check
			if (!Parent.Items.Contains(Item))
			{
				throw new TransactionCancelledException(string.Format("Can't remove {0} from {1} as it's not there", Item.Name, Parent.Name));
			}

			Parent.Items.Remove(Item);
		}

		private void Add()
		{
			// check
			if (Parent.Items.Contains(Item))
			{
				throw new TransactionCancelledException(string.Format("Can't add {0} to {1} as it's already there", Item.Name, Parent.Name));
			}

			// An Index of -1, or one equal to or past the count, appends instead; Insert would
			// throw for those values.
			if (Index >= 0 && Index < Parent.Items.Count)
			{
				// insert into given position
				Parent.Items.Insert(Index, Item);
			}
			else
			{
				// add to the end, as we're probably adding something that we've added previously and we didn't want to 
				// loose the position information
				Parent.Items.Add(Item);
			}
		}
	}
}
