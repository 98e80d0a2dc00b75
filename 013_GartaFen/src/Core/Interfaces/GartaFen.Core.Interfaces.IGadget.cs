using System.Windows.Forms;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// An object that has an associated control
	/// </summary>
	public interface IGadget : IScriptObject
	{
		/// <summary>
		/// Gadget control
		/// </summary>
		Control GadgetControl { get; }

	}
}
