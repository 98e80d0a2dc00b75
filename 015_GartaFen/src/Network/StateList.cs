using System;
using System.Collections;
using GartaFen.Core;
using GartaFen.State;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Collections;

namespace GartaFen.Network
{
	/// <summary>
	/// Holds a list of snapshots of its child items; Items always shows the snapshot at Index, and
	/// moving Index swaps the values in and out.
	/// </summary>
	[Attributes.Type.ProjectIconAttribute("statelist.png")]
	public class StateList : RenamableScriptCollection, IState
	{
		int _index = 0;
		ArrayList _itemLists = new ArrayList();
	
		/// <summary>
		/// Constructor
		/// </summary>
        public StateList()
            : base()
		{
		}

		[System.ComponentModel.Browsable(false)]
		public override Type ItemType
		{
			get
			{
				return typeof(GartaFen.Core.Interfaces.IMessageContent);
            }
        }

		/// <summary>
		/// The length of the list
		/// </summary>
		[System.ComponentModel.Description("The length of the list.")]
		public int Length
		{
			get
			{
				return _itemLists.Count;
			}
		}

		/// <summary>
		/// The actual list
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public System.Collections.ArrayList InnerList
		{
			get
			{
				if (_itemLists.Count > 0)
				{
					// we need to replace the _itemLists[_index] with the current items[...]
					// as is is currently a reference (which is why as _itemLists[index]'s tend to change after the list changes)
					NotifyArrayList newCopy = new NotifyArrayList();
					// Saves the live values into the current slot first, so the list handed out
					// includes edits not yet stored.
					deepCopyItems(Items, newCopy, true, false);
					_itemLists[_index] = newCopy;

				}
				return _itemLists;
			}
			set
			{
				_itemLists.Clear();
				foreach (NotifyArrayList list in value)
				{
					_itemLists.Add(list);
				}
				// Loads the slot at the current index into the live items; if the index is past
				// the new end, it jumps to the last entry.
				if ((_itemLists.Count > _index) && (Items.Count > 0))
				{
					deepCopyItems((NotifyArrayList)_itemLists[_index], Items, false, false);
					EaselEvents.RefreshScriptObject(this);
					foreach (BaseScriptObject obj in Items)
					{
						EaselEvents.RefreshScriptObject(obj);
					}
				}
				else if (_itemLists.Count > 0)
				{
					// Jump to the end of the list
					Index = _itemLists.Count - 1;
				}
			}
		}

		/// <summary>
		/// The current index of the list
		/// </summary>
		[System.ComponentModel.Description("The current place in the list, the first item in the list has an index of zero")]
		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				// With no child items there is nothing to swap, so the index is stored unclamped.
				if (Items.Count == 0)
				{
					_index = value;
					return;
				}

				if (value > _itemLists.Count-1)
					value = _itemLists.Count-1;
				if (value < 0)
				{
					value = 0;
				}
				if (_index == value)
					return;

				// Writes back the live values before switching, so edits to the old entry are
				// kept.
				if ((_index < _itemLists.Count) && (Items.Count > 0))
				{
					NotifyArrayList newCopy = new NotifyArrayList();
					deepCopyItems(Items, newCopy, true, false);
					_itemLists[_index] = newCopy;

				}
				_index = value;

				
				NotifyArrayList list = (NotifyArrayList) _itemLists[value];
				deepCopyItems(list, Items, false, false);
				
				EaselEvents.RefreshScriptObject(this);
				foreach (BaseScriptObject obj in Items)
				{
					EaselEvents.RefreshScriptObject(obj);
				}
			}
		}


		/// <summary>
		/// Add a new entry in the list and set the index to this new entry.
		/// </summary>
		/// <returns>the new index</returns>
		[System.ComponentModel.Description("Add a new entry in the list and set the index to this new entry.")]
		public int Add()
		{
			NotifyArrayList newCopy = new NotifyArrayList();
			deepCopyItems(Items, newCopy, true, true);
			// Index is set to the new slot, which first saves the current entry and then loads the
			// zeroed copy.
			Index = _itemLists.Add(newCopy);
			return Index;
		}


		/// <summary>
		/// remove the last entry in the list
		/// </summary>
		[System.ComponentModel.Description("Remove the last entry in the list.")]
		public void RemoveLast()
		{
			if (_itemLists.Count == 0)
				return;
			else
				RemoveAt(Length-1);
		}

		/// <summary>
		/// Remove the entry in the list at the index
		/// </summary>
		/// <param name="index">The index to remove at</param>
		[System.ComponentModel.Description("Remove the entry at this place in the list, all entries after this one will shuffle up to fill the gap.")]
		public void RemoveAt(int index)
		{
			if (index < 0)
				return;
			if (index > _itemLists.Count - 1)
				return;

			// Removing the only entry clears the list and also resets the child values.
			if (index == 0)
			{
				if (_itemLists.Count == 1)
				{
					Clear();
					return;
				}
			}

			// Saves the live values into the current slot before the indexes shift.
			deepCopyItems(Items, (NotifyArrayList)_itemLists[_index], false, false);			// save the last one - incase we wah to delete the last one

			_itemLists.RemoveAt(index);

			if (index == _index)							// Deleting the currently selected item
			{
				if (index < _itemLists.Count)
				{
					deepCopyItems((NotifyArrayList)_itemLists[index], Items, false, false);
				}
				else
				{
					_index--;
					deepCopyItems((NotifyArrayList)_itemLists[_index], Items, false, false);
				}
			}
			else if (index < _index)						// the current entry has moved up one place
			{
				_index--;
			}
			// Reassigning the index clamps it to the shortened list and reloads the items when it
			// changed.
			Index = Index;

		}

		/// <summary>
		/// Removes all the entrys in the list, sets the index to 0 and clears all the StateLists, Texts, Numbers etc in the list.
		/// </summary>
		[System.ComponentModel.Description("Removes all the entrys in the list, sets the index to 0 and clears all the StateLists, Texts, Numbers etc in the list.")]
		public void Clear()
		{
			Index = 0;
			_itemLists.Clear();

			// Resets the child values too, so Items does not keep the last entry's data.
			foreach(IState state in Items)
			{
				deepClearItems(state);
			}

		}


		private void deepClearItems(IState toClear)
		{
			if (toClear is StateGroup)
			{
				foreach (IState state in ((StateGroup)toClear).Items)
				{
					deepClearItems(state);
				}
			}

			if (toClear is StateList)
				((StateList)toClear).Clear();

			if (toClear is Number)
				((Number)toClear).Value = 0;

			if (toClear is Text)
				((Text)toClear).Value = "";

			if (toClear is TrueFalse)
				((TrueFalse)toClear).Value = false;

		}



		/// <summary>
		/// With createMissing, `to` is rebuilt with new objects of the same names; otherwise only
		/// objects found by name and type get values. zeroNewList resets values in place of copying
		/// them.
		/// </summary>
		private void deepCopyItems(NotifyArrayList from, NotifyArrayList to, bool createMissing, bool zeroNewList)
		{
			if (createMissing)
			{
				to.Clear();
			}

			IState newItem;

			foreach (IState state in from)
			{
				newItem = null;

				if (createMissing)
				{
					// we need to create a new object
					if (state is StateGroup)
					{
						newItem = new StateGroup();
					}
					if (state is StateList)
					{
						newItem = new StateList();
					}
					if (state is Number)
					{
						newItem = new Number();
					}
					if (state is Text)
					{
						newItem = new Text();
					}
					if (state is TrueFalse)
					{
						newItem = new TrueFalse();
					}

					// Only groups, lists, Number, Text and TrueFalse are copied; other item types
					// are skipped.
					if (newItem == null)
						// the object can't be copied
						continue;
					if (newItem is RenamableScriptObject)
					{
						((RenamableScriptObject)newItem).Name = ((IScriptObject)state).Name;
					}

					if (newItem is RenamableScriptCollection)
					{
						((RenamableScriptCollection)newItem).Name = ((IScriptObject)state).Name;
					}
					to.Add(newItem);
				}
				else
				{
					// we've already got the object

					newItem = findByName(((IScriptObject)state).Name, to);
					if (newItem == null)
						// it's not there, we can't do anything
						continue;

					if (newItem.GetType() != state.GetType())
					{
						// it's the wrong type - we can't do anything
						continue;
					}
				}

				if (state is StateGroup)
				{
					deepCopyItems(((StateGroup)state).Items, ((StateGroup)newItem).Items, createMissing, zeroNewList);
				}

				if (state is StateList)
				{
					StateList sl = (StateList)state;
					StateList toIndex = (StateList)newItem;
					while (toIndex.Length != 0)
					{
						toIndex.RemoveLast();
					}

					if (!zeroNewList)
					{
						int savedIndex = sl.Index;
						for (int i=0; i<sl.Length; i++)
						{
							toIndex.Add();
							// Moving the source index loads entry i into sl.Items; the source
							// list is put back on its original entry after the copy.
							sl.Index = i;

							// recursivly copy the Items over to the new StateList
							deepCopyItems(sl.Items, toIndex.Items, createMissing, zeroNewList);
						}
						if (sl.Length > 0)
							sl.Index = savedIndex;
					}
				}

				if (state is BaseVariable)
				{
					if (zeroNewList)
					{
						// we just need to set this back to 0
						if (newItem is Number)
							((Number)newItem).Value = 0;

						if (newItem is TrueFalse)
							((TrueFalse)newItem).Value = false;

						if (newItem is Text)
							((Text)newItem).Value = "";
					}
					else
					{
						((BaseVariable)newItem).ValueObject = ((BaseVariable)state).ValueObject;
					}
				}
			}


		}
		/// <summary>
		/// helper class, find an item in the tree by name, for children
		/// </summary>
		/// <param name="name">name to find</param>
		/// <param name="items">The items to search</param>
		/// <returns>IState Object i.e. the State Variable or named group</returns>
		private IState findByName(string name, NotifyArrayList items)
		{
			foreach (IState state in items)
			{
				if (((IScriptObject)state).Name == name)
					// return the named item
					return state;
				
				if (state is StateGroup)
				{
					// recursively call on this child
					IState newItem = findByName(name, ((StateGroup)state).Items);
					if (newItem != null)
						// return what the child and its children return
						return newItem;
				}
				if (state is StateList)
				{
					StateList sl = (StateList)state;
					for (int i=0; i<sl.Length; i++)
					{
						// Searching moves each nested list's index, which changes the values it
						// shows.
						sl.Index = i;

						IState newItem = findByName(name, sl.Items);
						if (newItem != null)
							return newItem;
					}
				}
			}
			return null;
		}


	}  // StateList



}
