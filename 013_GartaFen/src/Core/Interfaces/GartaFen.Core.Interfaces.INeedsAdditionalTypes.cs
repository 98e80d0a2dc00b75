using System;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// We have additional types that we want to register
	/// </summary>
	public interface INeedsAdditionalTypes
	{
		/// <summary>
		/// These will be registered if we ask for them, so the user can use them as cs and vb types
		/// </summary>
		/// <returns></returns>
		Type[] GetAdditionalTypes();
	}
}
