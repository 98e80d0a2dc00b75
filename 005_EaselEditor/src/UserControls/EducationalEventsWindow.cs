using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using GartaFen.EditorLib;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Transactions;
using Dotnetrix.Controls;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// Shows the event handlers of the selected region and the actions of each handler.
	/// </summary>
	public class EducationalEventsWindow : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TreeView _uiActions;		
		private GartaFen.EditorLib.RoundedPanel roundedPanel1;
		private System.Windows.Forms.Button _uiUp;
		private System.Windows.Forms.Button _uiDown;
		private System.Windows.Forms.Button _uiDelete;
		private System.Windows.Forms.ToolTip _toolTip;
		private TabControlEX _uiTabs;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private IScriptObject _selectedObject;
		private Type _baseRegionType;

		public EducationalEventsWindow()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			EaselEvents.OnSelectEvent += new EaselEvents.SelectEventEventHandler(this.EaselEvents_OnSelectEvent);
			EaselEvents.OnSelectionChanged += new EaselEvents.ScriptObjectsEventHandler(EaselEvents_OnSelectionChanged);
			CodeEdit.EditedCode += new CodeEdit.EditingCodeEventHandler(CodeEdit_EditedCode);
			RenameEdit.RenamedItem += new RenameEdit.RenamingItemEventHandler(RenameEdit_RenamedItem);
			MediascapeManager.Closed += new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptClosed);

			((TabControl)_uiTabs).SelectedIndexChanged += new EventHandler(this.Tabs_SelectedIndexChanged);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EducationalEventsWindow));
            this._uiTabs = new Dotnetrix.Controls.TabControlEX();
            this._uiActions = new System.Windows.Forms.TreeView();
            this.roundedPanel1 = new GartaFen.EditorLib.RoundedPanel();
            this._uiUp = new System.Windows.Forms.Button();
            this._uiDown = new System.Windows.Forms.Button();
            this._uiDelete = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.roundedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _uiTabs
            // 
            this._uiTabs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiTabs.Appearance = Dotnetrix.Controls.TabAppearanceEX.Docked;
            this._uiTabs.Location = new System.Drawing.Point(0, 0);
            this._uiTabs.Name = "_uiTabs";
            this._uiTabs.SelectedTabColor = System.Drawing.SystemColors.Window;
            this._uiTabs.Size = new System.Drawing.Size(624, 24);
            this._uiTabs.TabIndex = 0;
            this._uiTabs.UseVisualStyles = false;
            // 
            // _uiActions
            // 
            this._uiActions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiActions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._uiActions.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this._uiActions.FullRowSelect = true;
            this._uiActions.HideSelection = false;
            this._uiActions.ImageIndex = -1;
            this._uiActions.ItemHeight = 24;
            this._uiActions.Location = new System.Drawing.Point(0, 24);
            this._uiActions.Name = "_uiActions";
            this._uiActions.SelectedImageIndex = -1;
            this._uiActions.ShowLines = false;
            this._uiActions.ShowPlusMinus = false;
            this._uiActions.ShowRootLines = false;
            this._uiActions.Size = new System.Drawing.Size(584, 232);
            this._uiActions.TabIndex = 1;
            // 
            // roundedPanel1
            // 
            this.roundedPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.roundedPanel1.AntiAlias = true;
            this.roundedPanel1.ColorBottom = System.Drawing.SystemColors.ControlLightLight;
            this.roundedPanel1.ColorTop = System.Drawing.SystemColors.Control;
            this.roundedPanel1.Controls.Add(this._uiUp);
            this.roundedPanel1.Controls.Add(this._uiDown);
            this.roundedPanel1.Controls.Add(this._uiDelete);
            this.roundedPanel1.Location = new System.Drawing.Point(584, 24);
            this.roundedPanel1.Name = "roundedPanel1";
            this.roundedPanel1.Rounded = false;
            this.roundedPanel1.Size = new System.Drawing.Size(40, 232);
            this.roundedPanel1.TabIndex = 2;
            // 
            // _uiUp
            // 
            this._uiUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._uiUp.ForeColor = System.Drawing.SystemColors.ControlDark;
            this._uiUp.Image = ((System.Drawing.Image)(resources.GetObject("_uiUp.Image")));
            this._uiUp.Location = new System.Drawing.Point(8, 8);
            this._uiUp.Name = "_uiUp";
            this._uiUp.Size = new System.Drawing.Size(24, 23);
            this._uiUp.TabIndex = 0;
            this._toolTip.SetToolTip(this._uiUp, "Moves the selected action up");
            this._uiUp.Click += new System.EventHandler(this.Button_Up);
            // 
            // _uiDown
            // 
            this._uiDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._uiDown.ForeColor = System.Drawing.SystemColors.ControlDark;
            this._uiDown.Image = ((System.Drawing.Image)(resources.GetObject("_uiDown.Image")));
            this._uiDown.Location = new System.Drawing.Point(8, 32);
            this._uiDown.Name = "_uiDown";
            this._uiDown.Size = new System.Drawing.Size(24, 23);
            this._uiDown.TabIndex = 0;
            this._toolTip.SetToolTip(this._uiDown, "Moves the selected action down");
            this._uiDown.Click += new System.EventHandler(this.Button_Down);
            // 
            // _uiDelete
            // 
            this._uiDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._uiDelete.ForeColor = System.Drawing.SystemColors.ControlDark;
            this._uiDelete.Image = ((System.Drawing.Image)(resources.GetObject("_uiDelete.Image")));
            this._uiDelete.Location = new System.Drawing.Point(8, 56);
            this._uiDelete.Name = "_uiDelete";
            this._uiDelete.Size = new System.Drawing.Size(24, 23);
            this._uiDelete.TabIndex = 0;
            this._toolTip.SetToolTip(this._uiDelete, "Deletes the selected action");
            this._uiDelete.Click += new System.EventHandler(this.Button_Delete);
            // 
            // EducationalEventsWindow
            // 
            this.Controls.Add(this.roundedPanel1);
            this.Controls.Add(this._uiActions);
            this.Controls.Add(this._uiTabs);
            this.Name = "EducationalEventsWindow";
            this.Size = new System.Drawing.Size(624, 256);
            this.roundedPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void EaselEvents_OnSelectEvent(string eventName, int lineNumber)
		{
			TabPage selectedTab = null;

			// Both names are lowered, so matching ignores case.
			eventName = eventName.ToLower();
			
			Handler h;
			foreach (TabPage tp in _uiTabs.TabPages)
			{
				h = tp.Tag as Handler;
				if (h != null && h.Name.ToLower() == eventName)
				{
					selectedTab = tp;
					break;
				}
			}

			if (selectedTab != null)
			{
				((TabControl)_uiTabs).SelectedTab = selectedTab;
			}
			else
			{
				Tracer.Warning("EventsWindow: Can't find event called {0}", eventName);
			}
		}

		private void EaselEvents_OnSelectionChanged(IScriptObject []ob)
		{		
			// Tabs and action nodes share one image list, so the same icon indexes are valid for
			// both.
			if (_uiActions.ImageList == null)
			{
				_uiActions.ImageList = ProjectIcons.Instance.ImageList;
				((TabControl)_uiTabs).ImageList = _uiActions.ImageList;
			}
			// Any other selection, including an empty one or a multiple one, leaves the panel
			// showing the previous object.
			if (ob.Length == 1 && IsBaseRegion(ob[0]))
			{
				if (ob.Length > 0)
				{
					_selectedObject = ob[0];
				}
				else
				{
					_selectedObject = null;
				}
				UpdateEvents();
			}	

		}

		public bool IsBaseRegion(IScriptObject ob)
		{
			if (_baseRegionType == null)
			{
				foreach (Type t in XmlSerializer.LoadedTypes)
				{
					if (t.Name == "BaseRegion")
					{
						_baseRegionType = t;
						break;
					}
				}
			}
			// Only direct subclasses of the type named BaseRegion match, so a type two levels
			// below it is rejected. If no such type is loaded, the search runs again on every
			// call.
			return _baseRegionType != null && ob.GetType().BaseType == _baseRegionType;
		}

		private void CodeEdit_EditedCode(IScriptObject item, Handler handler, string newCode)
		{
			// The list is rebuilt only for the handler being shown, but any handler's tab icon is
			// updated.
			if (handler == SelectedHandler)
			{
				UpdateCodeToSelectedTab();
			}
			UpdateTabIcons(handler, newCode);
		}

		private void RenameEdit_RenamedItem(IScriptObject item, string oldName, string newName)
		{
			UpdateTitle();
		}

		private TabPage GetPageFromHandler(Handler h)
		{
			foreach (TabPage tp in _uiTabs.TabPages)
			{
				if (tp.Tag == h)
				{
					return tp;
				}
			}
			return null;
		}
		
		private void UpdateTabIcons(Handler h, string currentCode)
		{
			// make sure the current tab gets updated
			TabPage tabPage = GetPageFromHandler(h);
			if (tabPage != null)
			{
				int emptyEvent = ProjectIcons.Instance.GetImageIndexFromFilename("eventEmpty.gif");
				int usedEvent = ProjectIcons.Instance.GetImageIndexFromFilename("event.gif");

			
				if (tabPage != null)
				{
					// Only the empty and used icons swap. A tab whose icon is neither keeps it
					// while its code is non-empty.
					if (tabPage.ImageIndex == emptyEvent && currentCode.Length > 0)
					{
						tabPage.ImageIndex = usedEvent;
					}
					
					if (tabPage.ImageIndex != emptyEvent && currentCode.Length == 0)
					{
						tabPage.ImageIndex = emptyEvent;
					}
				}
			}

		}
		
		private int GetIconForHandler(Handler h)
		{
			int index = -1;
			if (h.Code != "" && h.Code.Length > 0)
			{
				index = ProjectIcons.Instance.GetImageIndexFromFilename("event.gif");
			}
			else
			{
				index = ProjectIcons.Instance.GetImageIndexFromFilename("eventEmpty.gif");
			}
			return index;
		}

		private void UpdateEvents()
		{
			UpdateTitle();

			IScriptObject ob = _selectedObject;
			_uiTabs.SuspendLayout();

			int count = 0;
			if (ob != null)
			{
				// Update list of supported events based upon the selected object
				Handler [] handlers = TypeUtils.GetHandlers(ob, false);

				ArrayList addList = new ArrayList();
				foreach (Handler h in handlers)
				{
					int emptyEvent = GetIconForHandler(h);
					TabPage tabPage = null;
					// Existing tab pages are reused by position, and pages are only created once
					// the existing ones run out. With 5 tabs and 3 handlers, tabs 0-2 are reused
					// and tabs 3-4 are removed below. With 2 tabs and 4 handlers, both are reused
					// and 2 new pages are added.
					if (count >= _uiTabs.TabPages.Count)
					{
						tabPage = new TabPage();
						count++;
					}
					else
					{
						tabPage = _uiTabs.TabPages[count];
						count++;
					}

					tabPage.ImageIndex = emptyEvent;
					tabPage.Text = h.Name;
					tabPage.Tag = h;
					tabPage.ToolTipText = h.Description;
					// New pages are collected and added after the trimming loop, so the loop only
					// ever removes surplus old pages.
					if (!_uiTabs.TabPages.Contains(tabPage))
					{
						addList.Add(tabPage);
					}
				}

				// remove the events that don't apply
				while(_uiTabs.TabPages.Count > count)
				{
					_uiTabs.TabPages.RemoveAt(_uiTabs.TabPages.Count - 1);
				}

				// add the ones that are new
				_uiTabs.TabPages.AddRange((TabPage[])addList.ToArray(typeof(TabPage)));

				// Update code
				if (_uiTabs.TabPages.Count > 0)
				{
					((TabControl)_uiTabs).SelectedTab = _uiTabs.TabPages[0];
				}
			}
			else
			{
				_uiTabs.TabPages.Clear();
			}

			UpdateCodeToSelectedTab();

			if (_uiTabs.TabPages.Count == 0)
			{
				((Control)_uiTabs).Visible = false;
				_uiActions.Visible = false;
			}
			else if (!this._uiActions.Visible)
			{
				_uiActions.Visible = true;
				((Control)_uiTabs).Visible = true;
				// The list is brought to the front so it draws over the area it shares with the
				// tabs.
				_uiActions.BringToFront();
			}
			
			// make sure the selected handler is part of this tab group selection.
			Handler selHandler = SelectedHandler;
			if (selHandler != null)
			{
				string sh = selHandler.Name;
				bool found = false;
				foreach (TabPage tp in _uiTabs.TabPages)
				{
					Handler h = tp.Tag as Handler;
					if (h != null && h.Name == sh)
					{
						SelectedHandler = h;
						found = true;
						break;
					}
				}
				if (!found && _uiTabs.TabPages.Count > 0 && _uiTabs.TabPages[0] != null)
				{
					SelectedHandler = _uiTabs.TabPages[0].Tag as Handler;
				}
			}
			else if (_uiTabs.TabPages.Count > 0 && _uiTabs.TabPages[0] != null)
			{
				SelectedHandler = _uiTabs.TabPages[0].Tag as Handler;
			}

			_uiTabs.ResumeLayout();
		}

		private void UpdateTitle()
		{
			// hacky way of updating the title on the panel
			if (this.Parent is CollapsablePanel)
			{
				CollapsablePanel cp = (CollapsablePanel) Parent;
				// With no object selected, the previous title stays.
				if (_selectedObject != null)
				{
					cp.HeaderText = "Events - " + _selectedObject.Name;
				}
			}
		}

		/// <summary>
		/// Gets/sets the selected handler by setting the value on the selected tab.
		/// </summary>
		private Handler SelectedHandler
		{
			get
			{
				TabPage tp = ((TabControl)_uiTabs).SelectedTab;
				if (tp != null)
				{
					return tp.Tag as Handler;
				}
				return null;
			}
			set
			{
				// Nothing happens when the value is already selected or has no tab, so the action
				// list is not rebuilt.
				if (value != SelectedHandler)
				{
					foreach (TabPage tp in _uiTabs.TabPages)
					{
						Handler h = tp.Tag as Handler;
						if (h != null && value == h)
						{
							((TabControl)_uiTabs).SelectedTab = tp;
							// Selecting the tab in code may not run the handler wired to
							// SelectedIndexChanged, so it is called directly to rebuild the action
							// list for the new tab.
							Tabs_SelectedIndexChanged(_uiTabs, EventArgs.Empty);
							break;
						}
					}
				}
			}
		}

		private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateCodeToSelectedTab();
		}

		private int GetIconForLine(string line)
		{
			// The text before the first dot is taken as an object name. "Door1.Open()" looks up
			// "Door1". Unknown names give -1, which means no icon.
			string [] parts = line.Trim().Split('.');
			if (parts.Length > 0)
			{
				IScriptObject ob = MediascapeManager.Mediascape.GetScriptObject(parts[0].Trim());
				if (ob != null)
				{
					return ProjectIcons.Instance.GetImageIndexForType(ob.GetType());
				}
			}
			return -1;
		}

		private void UpdateCodeToSelectedTab()
		{
			Handler handler = SelectedHandler;
			_uiActions.Nodes.Clear();
			if (handler != null)
			{
				// Lines are trimmed and blank ones dropped, so "a\r\n\r\nb" gives two nodes. A
				// later edit writes the code back without the blank line.
				string [] sentences = handler.Code.Split('\n');
				foreach(string s in sentences)
				{
					string sentence = s.Trim().Replace("\r", "");
					if (sentence.Length > 0)
					{
						TreeNode tn = new TreeNode();
						tn.Text = sentence;
						tn.SelectedImageIndex = tn.ImageIndex = GetIconForLine(sentence);
						_uiActions.Nodes.Add(tn);
					}
				}
			}
		}

		private void Button_Up(object sender, EventArgs e)
		{
			_uiActions.SuspendLayout();
			TreeNode node = _uiActions.SelectedNode;
			if (node != null)
			{
				int index = _uiActions.Nodes.IndexOf(node);
				// The first node cannot move up, but an edit is still recorded.
				if (index > 0)
				{
					_uiActions.Nodes.Remove(node);
					_uiActions.Nodes.Insert(index -1, node);
				}
				_uiActions.ResumeLayout();
				DoCodeEdit();
			}
		}

		private void Button_Down(object sender, EventArgs e)
		{
			_uiActions.SuspendLayout();
			TreeNode node = _uiActions.SelectedNode;
			if (node != null)
			{
				int index = _uiActions.Nodes.IndexOf(node);
				if (index < _uiActions.Nodes.Count - 1)
				{
					_uiActions.Nodes.Remove(node);
					_uiActions.Nodes.Insert(index + 1, node);
				}
				else
				{
					_uiActions.Nodes.Remove(node);
					_uiActions.Nodes.Add(node);
				}
				_uiActions.ResumeLayout();
				DoCodeEdit();
			}

		}

		private void Button_Delete(object sender, EventArgs e)
		{
			TreeNode node = _uiActions.SelectedNode;
			if (node != null)
			{
				_uiActions.Nodes.Remove(node);
			}
			DoCodeEdit();
		}
		
		private void DoCodeEdit()
		{
			if (_selectedObject != null && SelectedHandler != null)
			{
				StringBuilder newCode = new StringBuilder();
				// The node order in the list is the new code; the list is not re-read from the
				// handler here.
				foreach (TreeNode node in _uiActions.Nodes)
				{
					newCode.Append(node.Text);
					// Every line, including the last, ends in CRLF. An empty list produces empty
					// code, which gets the empty-event icon.
					newCode.Append("\r\n");
				}
                
				Transaction t = new Transaction("Edit " + _selectedObject.Name + " " + SelectedHandler.Name);
				t.AddEdit(new CodeEdit(_selectedObject, SelectedHandler, newCode.ToString()));
				t.Send();
			}
		}

		private void ScriptManager_ScriptClosed(Mediascape scape)
		{
			// Clearing the object first makes UpdateEvents remove every tab and hide the panel's
			// controls.
			_selectedObject = null;
			UpdateEvents();
		}
	}
}
