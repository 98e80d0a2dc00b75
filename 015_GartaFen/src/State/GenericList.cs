/*
 * Untyped list for script code, backed by an ArrayList that List exposes directly and can replace
 * outright.
 */
namespace GartaFen.State
{
	using System.Collections;
	using System.ComponentModel;
	public abstract class GenericList
	{
		private ArrayList _list = new ArrayList();

		[Browsable(false)]
		public void AddObject(object toAdd)
		{
			this._list.Add( toAdd );
		}

		[Browsable(false)]
		public object GetObject(int index)
		{
			// An index at or past Count yields null instead of throwing, but a negative index
			// still reaches the ArrayList indexer, which throws.
			if ( this._list.Count > index )
			{
				return this._list[index];
			}
			else
			{
				return null;
			}
		}

		[Description("The number of entries in the list.")]
		public int Length
		{
			get
			{
				return this._list.Count;
			}
		}

		[Description("Empties the list, deleting everything in it.")]
		public void Clear()
		{
			this._list.Clear();
		}

		[Browsable(false)]
		public ArrayList List
		{
			get
			{
				return this._list;
			}
			set
			{
				this._list = value;
			}
		}
	}
}
