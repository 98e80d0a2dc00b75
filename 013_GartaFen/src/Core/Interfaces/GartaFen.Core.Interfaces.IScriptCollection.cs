using System;
using GartaFen.Core.Collections;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// Basic interface for a collection of IScriptObjects
	/// </summary>
	public interface IScriptCollection : IScriptObject
	{
		/// <summary>
		/// The child items
		/// </summary>
		NotifyArrayList Items { get; set; }

		/// <summary>
		/// The type of object that each item in this collection is. This <b>MUST</b> be an ScriptObject.
		/// </summary>
		Type ItemType { get; }
	}
}
