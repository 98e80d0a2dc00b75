namespace GartaFen.Library
{
	using System.Collections;
	using System.ComponentModel;
	using GartaFen.Core;

	/// <summary>
	/// A list of entries kept by name and in the order they were first added; adding a name that
	/// is already there replaces its entry.
	/// </summary>
	public abstract class GenericNamedList : RenamableScriptObject
	{
		private ArrayList _names = new ArrayList();
		private Hashtable _entries = new Hashtable();

		[Browsable(false)]
		public void AddPair(string name, object entry)
		{
			if (!this._entries.ContainsKey(name))
			{
				this._names.Add(name);
			}
			this._entries[name] = entry;
		}

		[Browsable(false)]
		public object GetEntryByName(string name)
		{
			return this._entries[name];
		}

		[Browsable(false)]
		public object GetEntryInOrder(int index)
		{
			object name = this.GetNameInOrder(index);
			return name == null ? null : this._entries[name];
		}

		[Browsable(false)]
		public object GetNameInOrder(int index)
		{
			if (index < 0 || index >= this._names.Count)
			{
				return null;
			}
			return this._names[index];
		}

		[Description("The number of entries in the list.")]
		public int Length
		{
			get { return this._names.Count; }
		}
	}
}
