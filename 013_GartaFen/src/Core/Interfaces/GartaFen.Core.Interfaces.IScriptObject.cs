using System.Windows.Forms;


namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// Basic interface definition of a ScriptObject 
	/// </summary>
	public interface IScriptObject
	{
		/// <summary>
		/// The name of this script object (which doesn't neccessarily accord with the 
		/// engine name, but this can be overridden). We need this here for
		/// scriptinghandler.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// the parent object
		/// </summary>
		IScriptCollection Parent { get; }

	}
}
