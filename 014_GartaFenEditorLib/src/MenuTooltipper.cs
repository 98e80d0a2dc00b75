#region Using Directives

using System;
using System.Windows.Forms;
using System.Collections;
using GartaFen.EditorLib.Tooltip;

#endregion

namespace GartaFen.EditorLib 
{
	/// <summary>
	/// Hooks Select on every item of the assigned menus to place and show a tooltip, and hides it
	/// when the menu closes.
	/// </summary>
	public class MenuTooltipper
	{
		private System.Windows.Forms.ContextMenu _contextMenu;
		private System.Windows.Forms.MainMenu _mainMenu;
		private MenuTooltip _tooltip = new MenuTooltip();
		/// <summary>
		/// Horizontal gap in pixels between the item's right edge and the tooltip.
		/// </summary>
		private int _tooltipOffsetX = 20;
		private Hashtable _hash = new Hashtable();

		public MenuTooltipper(Form mainForm)
		{
			mainForm.MenuComplete += new EventHandler(Form_MenuComplete);
			mainForm.Deactivate += new EventHandler(Form_MenuComplete);
			_tooltip.Owner = mainForm;
		}
		public MenuTooltipper(IMenuCompleteControl control, Form mainForm)
		{
			control.MenuComplete += new EventHandler(Form_MenuComplete);
			_tooltip.Owner = mainForm;
		}

		public ContextMenu ContextMenu
		{
			get{return _contextMenu;}
			set
			{
				// Handlers are removed from the previous menu's items first, so no item stays
				// hooked twice.
				ArrayList list = new ArrayList();
				if(_contextMenu != null)
				{
					this.GetAllMenuItems(_contextMenu.MenuItems, list);
					foreach(MenuItem mi in list)
						mi.Select -= new EventHandler(ContextMenu_Hovered);
				}
				_contextMenu = value;
				list = new ArrayList();
				this.GetAllMenuItems(_contextMenu.MenuItems, list);
				foreach(MenuItem mi in list)
					mi.Select += new EventHandler(ContextMenu_Hovered);
			}
		}
		public MainMenu MainMenu
		{
			get{return _mainMenu;}
			set
			{
				ArrayList list = new ArrayList();
				if(_mainMenu != null)
				{
					this.GetAllMenuItems(_mainMenu.MenuItems, list);
					foreach(MenuItem mi in list)
						mi.Select -= new EventHandler(MainMenu_Hovered);
				}
				_mainMenu = value;
				list = new ArrayList();
				this.GetAllMenuItems(_mainMenu.MenuItems, list);
				foreach(MenuItem mi in list)
					mi.Select += new EventHandler(MainMenu_Hovered);
			}
		}
		/// <summary>
		/// Null is stored as an empty string, which hides the tooltip.
		/// </summary>
		public string TooltipText
		{
			get{return _tooltip.Text;}
			set
			{
				if(value == null)
					_tooltip.Text = "";
				else
					_tooltip.Text = value;
			}
		}

		public void SetTooltipText(MenuItem mi, string tooltipText)
		{
			// An empty text drops the entry, so TooltipPopup is asked for that item again.
			if(tooltipText == "")
			{
				if(_hash.Contains(mi))
					_hash.Remove(mi);
			}
			else 
				_hash[mi] = tooltipText;
		}

		private void ContextMenu_Hovered(object sender, EventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			// Submenu parents and separators get no tooltip.
			if(mi.IsParent || mi.Text == "-")
			{
				this.HideTooltip();
				return;
			}

			NativeMethods.RECT r = new NativeMethods.RECT();
			uint index = MenuTooltipper.FindMenuItemIndex(mi);
			IntPtr hmenu = _contextMenu.Handle;
			// Items below the top level sit in their parent item's popup, so that handle is
			// needed.
			if(mi.Parent != _contextMenu)
				hmenu = (mi.Parent as MenuItem).Handle;
			NativeMethods.GetMenuItemRect(IntPtr.Zero, hmenu, index, out r);

			_tooltip.Location = new System.Drawing.Point(r.Right+_tooltipOffsetX, r.Top);
			this.MenuHovered(mi);
		}

		private void MainMenu_Hovered(object sender, EventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			if(mi.IsParent || mi.Text == "-")
			{
				this.HideTooltip();
				return;
			}

			// Don't show a tooltip for the first level because the IDE draws this on it's own
			if(mi.Parent == _mainMenu)
				return;

			NativeMethods.RECT r = new NativeMethods.RECT();
			uint index = MenuTooltipper.FindMenuItemIndex(mi);
			NativeMethods.GetMenuItemRect(IntPtr.Zero, mi.Parent.Handle, index, out r);

			_tooltip.Location = new System.Drawing.Point(r.Right+_tooltipOffsetX, r.Top);
			this.MenuHovered(mi);
		}

		/// <summary>
		/// Only visible items count toward the native position; with A hidden, B and C, C is at 1.
		/// </summary>
		private static uint FindMenuItemIndex(MenuItem mi)
		{
			Menu.MenuItemCollection mic = mi.Parent.MenuItems;
			uint count = 0;
			foreach(MenuItem item in mic)
			{
				if(item == mi)
					break;
				if(item.Visible)
					++count;
			}
			return count;
		}

		private void Form_MenuComplete(object sender, EventArgs e)
		{
			this.HideTooltip();
		}

		private void MenuHovered(MenuItem mi)
		{
			bool isContextMenu = !(mi.GetContextMenu() == null);
			// A per-item text takes priority over the TooltipPopup handler.
			if(_hash.Contains(mi))
				TooltipText = _hash[mi] as string;
			else
			{
				if(TooltipPopup != null)
					TooltipText = TooltipPopup(mi, isContextMenu);
				else
					TooltipText = "";
			}

			if(TooltipText != null && TooltipText != "")
				this.ShowTooltip();
			else
				this.HideTooltip();
		}

		private void GetAllMenuItems(Menu.MenuItemCollection mc, ArrayList st)
		{
			foreach(MenuItem mi in mc)
			{
				st.Add(mi);
				if(mi.IsParent)
					this.GetAllMenuItems(mi.MenuItems, st);
			}
		}

		private void ShowTooltip()
		{
			// Shown without activating, so the open menu keeps focus.
			NativeMethods.ShowWindow(_tooltip.Handle, NativeMethods.WindowShowStyle.ShowNoActivate);
		}

		private void HideTooltip()
		{
			try
			{
				NativeMethods.ShowWindow(_tooltip.Handle, NativeMethods.WindowShowStyle.Hide);
			}
			catch(Exception){}
		}

		public delegate string TooltipPopupEventHandler(MenuItem sender, bool isContextMenu);
		public event TooltipPopupEventHandler TooltipPopup;
	}
}
