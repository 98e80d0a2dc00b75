using System;

using GartaFen.Core.Interfaces;

namespace GartaFen.Transactions
{
	/// <summary>
	/// A MoveEdit is an edit representing the move of an item from one collection to another
	/// </summary>
	public class MoveEdit : BaseEdit
	{
		/// <summary>
		/// MovingItemEventHandler 
		/// </summary>
		public delegate void MovingItemEventHandler(IScriptObject item, IScriptCollection oldParent, IScriptCollection newParent, int index);

		/// <summary>
		/// Static event MovingItem. This is raised if we're about to carry out the move
		/// </summary>
		public static event MovingItemEventHandler MovingItem;

		/// <summary>
		/// Static event MovedItem. This is raised after we have carried out the move
		/// </summary>
		public static event MovingItemEventHandler MovedItem;

		private IScriptCollection _oldParent;
		private IScriptCollection _newParent;
		private int _oldIndex;
		private int _newIndex;

		/// <summary>
		/// Creates a new MoveEdit
		/// </summary>
		/// <param name="item">Item to be moved</param>
		/// <param name="newParent">Place to move it to</param>
		public MoveEdit(IScriptObject item, IScriptCollection newParent)
		{
			// check values
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (newParent == null)
			{
				throw new ArgumentNullException("newParent");
			}

			if (item.Parent == null)
			{
				throw new ArgumentNullException("item.Parent", "Cannot move an item whose parent is null");
			}

			// fill
			Item = item;
			// Parent is read once here and kept, so Reverse returns the item to this collection
			// even if Parent changes later.
			_oldParent = item.Parent;
			_newParent = newParent;

			// the old parent must have this object...
			if (_oldParent.Items.Contains(Item))
			{
				// Position at construction time, where Reverse puts the item back.
				_oldIndex = _oldParent.Items.IndexOf(Item);
			}
			else
			{
				throw new ArgumentException(string.Format("{0} is not in {1}", Item.Name, _oldParent.Name));
			}

			// Index the item will occupy once appended, e.g. 3 when the new parent already holds
			// three items, if the collection does not change before Execute.
			_newIndex = _newParent.Items.Count;
		}

		/// <summary>
		/// The 'old' parent
		/// </summary>
		public IScriptCollection OldParent
		{
			get
			{
				return _oldParent;
			}
		}

		/// <summary>
		/// The 'new' parent
		/// </summary>
		public IScriptCollection NewParent
		{
			get
			{
				return _newParent;
			}
		}

		/// <summary>
		/// The index of the item
		/// </summary>
		public int OldIndex
		{
			get
			{
				return _oldIndex;
			}
		}

		/// <summary>
		/// Do move
		/// </summary>
		public override void Execute()
		{
			// MovingItem is raised before the membership check, so handlers can be told of a move
			// that then throws TransactionCancelledException.
			if (MovingItem != null)
			{
				MovingItem(this.Item, this.OldParent, this.NewParent, _newIndex);
			}
			
			if (_oldParent.Items.Contains(Item))
			{
				// remove it first
				_oldParent.Items.Remove(Item);
				
				// add it to the new place
				_newParent.Items.Add(Item);
			}
			else
			{
				throw new TransactionCancelledException(string.Format("{0} is not in {1}", Item.Name, OldParent.Name));
			}


			if (MovedItem != null)
			{
				MovedItem(this.Item, this.OldParent, this.NewParent, _newIndex);
			}
		}

		/// <summary>
		/// Reverse move
		/// </summary>
		public override void Reverse()
		{
			if (MovingItem != null)
			{
				// Old and new parent are swapped in the arguments so handlers see the direction of
				// the undo.
				MovingItem(this.Item, this.NewParent, this.OldParent, _oldIndex);
			}

			if (_newParent.Items.Contains(Item))
			{
				// remove it from the new place
				_newParent.Items.Remove(Item);

				// put it back at its old place
				_oldParent.Items.Insert(_oldIndex, Item);
			}
			else
			{
				throw new TransactionCancelledException(string.Format("{0} is not in {1}", Item.Name, NewParent.Name));
			}


			if (MovedItem != null)
			{
				MovedItem(this.Item, this.NewParent, this.OldParent, _oldIndex);
			}
		}

		/// <summary>
		/// Grammatically correct description of the edit
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("Moving {0} from {1} to {2}", Item.Name, OldParent.Name, NewParent.Name);
		}
	}
}
