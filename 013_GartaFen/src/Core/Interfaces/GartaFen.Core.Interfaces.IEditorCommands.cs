using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// An object that has commands associated with it - called from the menu or toolbar
	/// </summary>
	public interface IEditorCommands
	{
		/// <summary>
		/// The commands associated with this object, slightly rearranged
		/// due to the problem of adding MethodInfo elements to HashTables.
		/// </summary>
		GartaFen.Editor.CommandEntry[] Commands { get; }

		/// <summary>
		/// Make the default command execute - if there is one that is, and it's
		/// not an AdHocCommandAttribute.
		/// </summary>
		[Browsable(false)]
		void DoubleClick();

	}
}
