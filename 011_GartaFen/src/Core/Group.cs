using System;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	/// <summary>
	/// A renamable collection that sits among the items of a section, e.g. a MapGroup in a Place.
	/// </summary>
	public abstract class Group : RenamableScriptCollection, IGroupCollection
	{
		public Group()
		{
			_name = "Group";
		}

		[System.ComponentModel.Browsable(false)]
		public virtual Type GroupType
		{
			get { return GetType(); }
		}
	}
}
