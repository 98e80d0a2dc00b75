using System;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Menu item ex, with a description field, for use in a status bar panel.
	/// </summary>
	public class MenuItemEx : MenuItem
	{
		/// <summary>
		/// Starts empty, so Description reads null only if null is assigned.
		/// </summary>
		private string _description = string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">The item text.</param>
		public MenuItemEx( string text ) : base( text )
		{
		}

		/// <value>
		/// String for the item description.  For use in status bars.
		/// </value>
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
	}
}
