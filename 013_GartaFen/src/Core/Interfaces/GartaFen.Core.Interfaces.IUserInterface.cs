using System;
using System.Windows.Forms;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// This interface should be implemented by all user interface elements
	/// </summary>
	public interface IUserInterface : IShowable, INeedsDisposing
	{
		/// <summary>
		/// Returns the underlying windows form control or usercontrol
		/// that will be hosted by Easel's MasterForm
		/// </summary>
		Control UserInterface { get; }

		/// <summary>
		/// Tells the UserInterface object to create its UI
		/// </summary>
		void CreateUserInterface();

		/// <summary>
		/// Raised when the interface is made active
		/// </summary>
		event System.EventHandler Activate;

		/// <summary>
		/// Raised when the interface is made inactive		
		/// </summary>
		event System.EventHandler Deactivate;

		/// <summary>
		/// The visibility of the user interface control has changed
		/// </summary>
		/// <param name="visible"></param>
		void VisibilityStatusChanged(bool visible);
	}
}
