using System;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// Object that is a collection that is also an object itself to be inserted in the scripting system.
	/// </summary>
	public interface IGroupCollection : IScriptCollection
	{
		/// <summary>
		/// The type of the object that we accept
		/// </summary>
		Type GroupType { get; }
	}
}
