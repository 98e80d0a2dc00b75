using System.Windows.Forms;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// An object that has an associated control
	/// </summary>
	public interface IViewable : IScriptObject, INeedsDisposing
	{
		/// <summary>
		/// The control associated with this object when in emulator mode
		/// </summary>
		Control EmulatorControl { get; }

		/// <summary>
		/// The control associated with this object when in editor mode
		/// </summary>
		Control EditorControl { get; }

		/// <summary>
		/// The control associated with this object when in client mode
		/// </summary>
		Control ClientControl { get; }
	}
}
