using System;
using System.Windows.Forms;
using Dotnetrix.Controls;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;
using GartaFen.Transactions;

namespace EaselEditor.Editor
{
	/// <summary>
	/// The view tabs: each viewable object of the mediascape (a Place, for instance) shows its
	/// EditorControl in a tab. A control shared by several objects (all Places share one, which
	/// chooses the place it shows) is tabbed once. Tabs follow objects added and removed by edits,
	/// and selecting a viewable object brings its tab to the front.
	/// </summary>
	public class ViewableManager
	{
		private readonly Form _mainForm;
		private readonly TabControlEX _tabControl;

		public ViewableManager(Form mainForm, TabControlEX tabControl)
		{
			_mainForm = mainForm;
			_tabControl = tabControl;
			AddRemoveEdit.AddedItem += delegate(IScriptObject item, IScriptCollection parent, int index)
			{
				if (item is IViewable)
				{
					CreateForObject((IViewable)item);
				}
			};
			AddRemoveEdit.RemovedItem += delegate(IScriptObject item, IScriptCollection parent, int index)
			{
				TabPage page = FindTab(item);
				// The shared tab goes with the last object of its type.
				if (page != null && GartaFen.ScriptUtils.ScriptObjectUtils.FindScriptObjectsOfType(item.GetType(), MediascapeManager.Mediascape, false).Length == 0)
				{
					page.Controls.Clear();
					_tabControl.TabPages.Remove(page);
				}
			};
			EaselEvents.OnSelectionChanged += delegate(IScriptObject[] obs)
			{
				TabPage page = obs.Length > 0 ? FindTab(obs[0]) : null;
				if (page != null)
				{
					_tabControl.SelectedTab = page;
				}
			};
		}

		/// <summary>
		/// Adds a tab with the object's editor control; an object without one gets no tab.
		/// </summary>
		public void CreateForObject(IViewable viewable)
		{
			Control control = viewable.EditorControl;
			if (control == null || FindTab(viewable) != null)
			{
				return;
			}
			control.Dock = DockStyle.Fill;
			TabPageEX page = new TabPageEX(TypeUtils.MakeFriendlyName(viewable.GetType().Name));
			page.Tag = viewable;
			page.BackColor = System.Drawing.SystemColors.Control;
			page.ImageIndex = ProjectIcons.Instance.GetImageIndexForType(viewable.GetType());
			page.ToolTipText = TypeUtils.MakeFriendlyName(viewable.GetType().Name);
			page.Controls.Add(control);
			_tabControl.TabPages.Add(page);
			_tabControl.SelectedTab = page;
		}

		/// <summary>
		/// Removes every tab (the mediascape is closing; its objects dispose their controls).
		/// </summary>
		public void Clear()
		{
			foreach (TabPage page in _tabControl.TabPages)
			{
				page.Controls.Clear();
			}
			_tabControl.TabPages.Clear();
		}

		private TabPage FindTab(IScriptObject ob)
		{
			IViewable viewable = ob as IViewable;
			foreach (TabPage page in _tabControl.TabPages)
			{
				if (viewable != null && page.Controls.Contains(viewable.EditorControl))
				{
					return page;
				}
			}
			return null;
		}
	}
}
