using System;
using System.Collections;

namespace GartaFen.Core.Collections
{
	/// <summary>
	/// An ArrayList with events that are raised when members are added or removed.
	/// It implements ICollection
	/// </summary>
	public class NotifyArrayList : ArrayList
	{
		/// <summary>
		/// public delegate ArrayListEventHandler
		/// </summary>
		public delegate void ArrayListEventHandler(NotifyArrayList array, object[] items);

		/// <summary>
		/// public event ArrayListEventHandler triggered if one or more items is added.
		/// </summary>
		public event ArrayListEventHandler Added;

		/// <summary>
		/// public event ArrayListEventHandler triggered if one or more items is removed.
		/// </summary>
		public event ArrayListEventHandler Removed;

		/// <summary>
		/// Creates a new array
		/// </summary>
		public NotifyArrayList() : base() { }

		/// <summary>
		/// Creates a new array with the collections passed as parameter.
		/// </summary>
		public NotifyArrayList(ICollection c) : base(c) { }

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="value">item being added</param>
		public override int Add(object value)
		{
			// Added is raised before the item is stored, so handlers still see the list as it was,
			// and a handler that throws stops the add.
			if (Added != null)
			{
				Added(this, new object[] { value });
			}
			return base.Add (value);
		}

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="c">items being added</param>
		public override void AddRange(ICollection c)
		{
			if (Added != null)
			{
				// Copies the incoming items into an array so handlers get the same object[] shape
				// whether one item or a range is added; this happens before base.AddRange, so the
				// list is unchanged when handlers run.
				object[] items = new object[c.Count];
				c.CopyTo(items, 0);
				Added(this, items);
			}
			base.AddRange(c);
		}

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="index">Index where the items are being inserted</param>
		/// <param name="value">Item being added</param>
		public override void Insert(int index, object value)
		{
			if (Added != null)
			{
				Added(this, new object[] { value });
			}
			base.Insert(index, value);
		}

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="index">Index where the items are being inserted</param>
		/// <param name="c">Items being added</param>
		public override void InsertRange(int index, ICollection c)
		{
			if (Added != null)
			{
				object[] items = new object[c.Count];
				c.CopyTo(items, 0);
				Added(this, items);
			}
			base.InsertRange(index, c);
		}

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="index">Index where the items are being inserted</param>
		/// <param name="c">New values for range</param>
		public override void SetRange(int index, ICollection c)
		{
			// removed 
			if (Removed != null)
			{
				// The values about to be overwritten are reported as removed before the new values
				// are reported as added; GetRange throws if index plus c.Count runs past the end,
				// before any event fires.
				object[] items = (object[])this.GetRange(index, c.Count).ToArray(typeof(object));
				Removed(this, items);
			}

			// added
			if (Added != null)
			{
				object[] items = new object[c.Count];
				c.CopyTo(items, 0);
				Added(this, items);
			}
			base.SetRange(index, c);
		}

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="index">Index where the items are being removed from</param>
		/// <param name="count">Number of items</param>
		public override void RemoveRange(int index, int count)
		{
			if (Removed != null)
			{
				// Snapshot of the range taken before removal, since after base.RemoveRange those
				// items are gone; an out-of-range index or count throws here, before Removed is
				// raised.
				object[] items = (object[])this.GetRange(index, count).ToArray(typeof(object));
				Removed(this, items);
			}
			base.RemoveRange(index, count);
		}

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="obj"></param>
		public override void Remove(object obj)
		{
			// Remove raises no Removed event of its own; ArrayList.Remove finds the item and calls
			// RemoveAt, so the overridden RemoveAt reports it, and an item that is not present
			// raises nothing.
			base.Remove(obj);
		}

		/// <summary>
		/// Overridden
		/// </summary>
		public override void Clear()
		{
			if (Removed != null)
			{
				// Clear on an empty list still raises Removed, with a zero-length array.
				Removed(this, (object[])this.ToArray(typeof(object)));
			}
			base.Clear();
		}

		/// <summary>
		/// Overridden
		/// </summary>
		/// <param name="index">Index where the item is being removed from</param>
		public override void RemoveAt(int index)
		{
			// The bounds check keeps Removed from firing for an invalid index; base.RemoveAt then
			// throws for that index as usual.
			if (Removed != null && index >= 0 && index < Count)
			{
				object item = this[index];
				Removed(this, new object[] { item });
			}
			base.RemoveAt (index);
		}
	}
}
