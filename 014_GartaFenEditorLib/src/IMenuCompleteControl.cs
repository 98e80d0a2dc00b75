using System;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// A control that tells when a menu it opened has closed (WM_EXITMENULOOP), so that a
	/// MenuTooltipper can hide its tooltip.
	/// </summary>
	public interface IMenuCompleteControl
	{
		event EventHandler MenuComplete;
	}
}
