/*
 * Keeps a list of child items whose BaseScriptObject members point back to this collection through
 * Parent. The Items setter moves the Added and Removed handlers from the old list to the new one.
 * Those handlers set or clear Parent as items come and go, and items already in a newly assigned
 * list are adopted at once.
 */
using System;
using GartaFen.Attributes.Type;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	public abstract class BaseScriptCollection : BaseScriptObject, IScriptCollection
	{
		/// <summary>
		/// Holds what kinds of items can be put into this group
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public abstract Type ItemType { get;}

		public BaseScriptCollection()
		{
			Items = new NotifyArrayList();
		}


		[System.ComponentModel.Browsable(false)]
		public virtual NotifyArrayList Items
		{
			get{return _items;}
			set
			{
				// Assigning the same list again returns early, which avoids clearing it and
				// subscribing its handlers twice.
				if(object.ReferenceEquals(_items, value))
					return;
				if(_items != null)
				{
					_items.Clear();
					_items.Added -= new NotifyArrayList.ArrayListEventHandler(Items_Added);
					_items.Removed -= new NotifyArrayList.ArrayListEventHandler(Items_Removed);
				}
				_items = value;
				if(_items != null)
				{
					_items.Added += new NotifyArrayList.ArrayListEventHandler(Items_Added);
					_items.Removed += new NotifyArrayList.ArrayListEventHandler(Items_Removed);
					// A list assigned with contents raises no Added events for them, so they are
					// replayed through Items_Added here to set their Parent.
					Items_Added(_items, (object[])_items.ToArray(typeof(object)));
				}

			}
		}
		private NotifyArrayList _items;

		private void Items_Added(NotifyArrayList array, object[] items)
		{
			foreach(object item in items)
			{
				BaseScriptObject b;
				if(item is BaseScriptObject)
				{
					b = (BaseScriptObject)item;
					// An item may belong to only one collection: one that already has any Parent
					// makes the add throw, while items that are not BaseScriptObject are accepted
					// without a Parent.
					if(b.Parent == null)
						b.Parent = this;
					else
						throw new ArgumentException(string.Format("Can't add {0} to {1}. The object is already a child of {2}", b.Name, this.Name, b.Parent.Name));
				}
			}
		}
		

		private void Items_Removed(NotifyArrayList array, object[] items)
		{

			foreach(object item in items)
			{
				BaseScriptObject b;
				if(item is BaseScriptObject)
				{
					b = (BaseScriptObject)item;
					// Parent is cleared without checking that it points to this collection.
					b.Parent = null;
				}
			}
		}
	}

	public abstract class RenamableScriptCollection : BaseScriptCollection
	{
		[System.Xml.Serialization.XmlAttribute]
		[System.ComponentModel.Browsable(true)]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
	}
}
