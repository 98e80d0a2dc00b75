using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;

namespace EaselEmulator.UserControls
{
	/// <summary>
	/// Debug view that shows the script tree of the current Mediascape and the properties of the selected object
	/// </summary>
    public partial class DebugWindow : UserControl
	{
		public DebugWindow()
		{
			InitializeComponent();

		    _uiPropertyGrid.HelpBackColor = ThemedSystemColors.ControlLight;
		    _uiPropertyGrid.ViewBackColor = Color.White;
		    _uiPropertyGrid.ViewForeColor = Color.Black;

		    _uiPropertyGrid.BackColor = ThemedSystemColors.ControlLightLight;
		    _uiPropertyGrid.CommandsBackColor = ThemedSystemColors.ControlLight;
		    _uiPropertyGrid.CommandsForeColor = Color.Black;
		    _uiPropertyGrid.LineColor = ThemedSystemColors.Control;

            // The designer turns label editing on; it is switched off here so node names cannot be
            // edited from this view.
            _uiScriptView.LabelEdit = false;

		    _uiPropertiesCollapsablePanel.HeaderIconNormal = _uiPropertiesCollapsablePanel.HeaderIconOver =
		        ProjectIcons.Instance.GetBitmapFromFilename("property.gif");
		    _uiScriptCollapsablePanel.HeaderIconNormal = _uiScriptCollapsablePanel.HeaderIconOver = 
                ProjectIcons.Instance.GetBitmapFromFilename("scriptIcon.gif");
            _uiScriptView.ImageList = ProjectIcons.Instance.ImageList;
            _uiScriptView.AddContextMenuItems += ContextMenu_Fill;

		    _uiScriptView.LabelEdit = false;

			// These static subscriptions keep the tree and grid in step with selection and refresh
			// raised elsewhere in the application.
			EaselEvents.OnSelectionChanged += new EaselEvents.ScriptObjectsEventHandler(EaselEvents_SelectionChanged);
		    EaselEvents.OnRefreshObject += EaselEvents_OnRefreshObject;

		    _menuExtender.ImageList = (ImageList)ProjectIcons.Instance.ImageList;
		}

	    /// <summary>
	    /// Event handler during the context menu filling
	    /// </summary>
        private void ContextMenu_Fill(IScriptObject ob, List<ToolStripItem> items)
        {
            Handler[] handlers = TypeUtils.GetHandlers(ob, false);
            System.Reflection.MethodInfo[] methods = TypeUtils.GetMethods(ob.GetType(), false);

            foreach (var handler in handlers)
            {
                var item = new ToolStripMenuItem("Test '" + handler.Name + "' event");
                try
                {
                    // Any failure looking up the icon is ignored and the item is shown without an
                    // image.
                    item.Image =
                        ProjectIcons.Instance.ImageList.Images[ProjectIcons.Instance.GetImageIndexFromFilename("events.gif")];
                } catch (Exception) {}
                // The click handler reads the handler back from Tag.
                item.Tag = handler;
                item.Click += ContextMenu_FireEvent;
                // Handlers with no code are still listed, but their item is disabled so an empty
                // handler cannot be fired.
                if (handler.Code == "")
                    item.Enabled = false;
                items.Add(item);
            }

            // A separator is added only when both groups have items, so the menu never starts or
            // ends with one.
            if (handlers.Length > 0 && methods.Length > 0)
            {
                var separator = new ToolStripSeparator();
                items.Add(separator);
            }

            foreach (System.Reflection.MethodInfo method in methods)
            {
                var item = new ToolStripMenuItem("Run '" + method.Name + "' action");
                try
                {
                    item.Image =
                        ProjectIcons.Instance.ImageList.Images[ProjectIcons.Instance.GetImageIndexFromFilename("action.gif")];
                } catch (Exception) {}
                item.Tag = method;
                item.Click += this.ContextMenu_RunMethod;
                items.Add(item);
            }
        }

        private void ContextMenu_RunMethod(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item != null)
            {
                IScriptObject ob = GetSelectedScriptObject();
                try
                {
                    EmulatorUtils.RunMethod(item.Tag as System.Reflection.MethodInfo, ob, item.Text);
                } catch (Exception)
                {
                    Tracer.Error("Running the method '{0}' on object '{1}' failed", 
                        ((System.Reflection.MethodInfo)item.Tag).Name, ob.Name);
                }
                // This is raised whether or not the run threw, so anything showing the object can
                // pick up changes left by a partial run.
                EaselEvents.RefreshScriptObject(ob);
            }
        }

        private void ContextMenu_FireEvent(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item != null)
            {
                IScriptObject ob = GetSelectedScriptObject();
                // The event is fired only on the tree's current selection; with none, the click
                // does nothing.
                if (ob != null)
                    EmulatorUtils.RunHandler(item.Tag as Handler, ob, item.Text);
            }
        }

        /// <summary>
        /// Returns curly-selected IScrciptObject
        /// </summary>
        private IScriptObject GetSelectedScriptObject()
        {
            TreeNode node = _uiScriptView.SelectedNode;
            if (node == null)
                return null;
            var ob = (IScriptObject)node.Tag;
            if (ob == null)
                return null;
            return ob;
        }

		/// <summary>
		/// User has selected some other node in the project tree
		/// </summary>
		private void Project_AfterSelect(object sender, TreeViewEventArgs e)
		{
			
			// This is null when nothing is selected or the node's Tag is null; the grid then stays
			// empty and null is still passed on as the selection.
			IScriptObject ob = GetSelectedScriptObject();

			// clear the property grid
			_uiPropertyGrid.SelectedObject = null;

			// fill the property grid with the selected object
			if (ob != null)
			{
				_uiPropertyGrid.SelectedObject = ob;
				_uiPropertyGrid.ExpandAllGridItems();
			}

		    // this change was initiated from script tree view
            // inform application, that the brick has been selected
		    EaselEvents.SelectScriptObjects(ob);
		}

	    /// <summary>
	    /// Fills the script window with the Mediascape object
	    /// </summary>
	    public void FillScriptWindow()
	    {
            _uiScriptView.RebuildTree(MediascapeManager.Mediascape);
	    }

	    /// <summary>
	    /// Clears script window
	    /// </summary>
	    public void ClearScriptWindow()
	    {
	        _uiScriptView.Clear();
	        // The grid's object and the remembered selection are dropped too, so neither points
	        // into the cleared tree.
	        _uiPropertyGrid.SelectedObject = null;
	        _selectedObject = null;
	    }

	    /// <summary>
        /// Property grid is refreshed
        /// </summary>
        private void EaselEvents_OnRefreshObject(IScriptObject ob)
        {
            // This is a reference comparison, so only a refresh of the object currently in the
            // grid repaints it.
            if (_uiPropertyGrid.SelectedObject == ob)
                _uiPropertyGrid.Refresh();
        }

		/// <summary>
		/// Brick is selected somewhere in the gui
		/// </summary>
        private void EaselEvents_SelectionChanged(IScriptObject[] list)
		{
		    // Only the first object of a selection is shown; an empty list leaves the tree as it
		    // is.
		    if (list.Length > 0)
		    {
		        IScriptObject ob = list[0];
		        TreeNode node = _uiScriptView.FindNode(ob);
		        if (node != null)
		        {
		            // Setting SelectedNode raises AfterSelect, so Project_AfterSelect fills the
		            // grid and announces the selection again; selecting the node that is already
		            // selected raises no further event, which ends the round trip.
		            _uiScriptView.SelectedNode = node;
                    _selectedObject = node.Tag as IScriptObject;
		            return;
		        }
                Tracer.Debug("Can't select the object '{0}'", ob);

		    }
		}

        private IScriptObject _selectedObject;
	}
}
