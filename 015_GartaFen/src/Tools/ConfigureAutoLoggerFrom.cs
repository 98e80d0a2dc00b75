using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GartaFen.EditorLib;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;

namespace GartaFen.Tools
{
	public class ConfigureAutoLoggerFrom : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView _UIScriptTree;
		private System.Windows.Forms.Button _UIOK;
		private System.Windows.Forms.Button _UICancel;
		private System.Windows.Forms.TreeView _UIEventsAndActionsTree;
		private System.Collections.Hashtable		_checkedList;
		private System.Collections.Hashtable		_typesList;
		private System.Windows.Forms.Label _UIDesc;
		private System.Windows.Forms.Button _UILogAll;
		private System.Windows.Forms.Button _UILogNone;
		private System.Windows.Forms.Panel PanelEventAndActions;
		private System.Windows.Forms.Panel PanelScriptTree;
		private System.Windows.Forms.Panel PanelBottom;
		private System.Windows.Forms.Panel PanelTop;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Button _UILogAllThisObject;
		private System.Windows.Forms.Label _UISelectedType;
		private System.Windows.Forms.Button _UILogeNoneThisObject;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConfigureAutoLoggerFrom()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_UIScriptTree.ImageList = ProjectIcons.Instance.ImageList;
			_UIEventsAndActionsTree.ImageList = ProjectIcons.Instance.ImageList;
			_typesList = new Hashtable();
		}


		/// <summary>
		/// Adds one tree node per object type, keyed by full type name, so the first object of a
		/// type found stands for all objects of that type. Later objects of a seen type are skipped
		/// along with their children. Empty Sections are neither shown nor recorded, so a later
		/// non-empty Section can still add the Section node.
		/// </summary>
		private void WalkScriptByTypes(IScriptCollection currentRoot, TreeNode parent)
		{
			// CheckedList must be set before the form loads, or the tree stays empty.
			if(_checkedList == null)
				return;

			if(currentRoot is Section)
			{
				Section section = currentRoot as Section;
				if(section.Items.Count == 0)
					return;
			}
			

			Type type = currentRoot.GetType();

			if(_typesList.ContainsKey(type.FullName))
				return;
			else
				_typesList.Add(type.FullName, null);

			TreeNode newNode = new TreeNode();
			newNode.Text = type.Name;
			TreeNodeTag treeNodeTag= new TreeNodeTag(currentRoot, this);
			newNode.Tag = treeNodeTag;

			int imageIndex = ProjectIcons.Instance.GetImageIndexForType(type);
			newNode.ImageIndex       = imageIndex;
			newNode.SelectedImageIndex = imageIndex;
			newNode.ForeColor = SetNodeColour(treeNodeTag);

			if(parent == null)
				_UIScriptTree.Nodes.Add(newNode);
			else
				parent.Nodes.Add(newNode);

            ArrayList objects = currentRoot.Items;
            foreach (IScriptObject clip in objects)
            {
				// Collections record their own type when the recursive call runs; leaf types are
				// recorded in the else branch.
				if(!_typesList.ContainsKey(clip.GetType().FullName))
				{
					if(clip is IScriptCollection)
					{
						WalkScriptByTypes(clip as IScriptCollection, newNode);
					}
					else
					{
						TreeNode newObject = new TreeNode();
						type = clip.GetType();
						_typesList.Add(type.FullName, null);
						newObject.Text = type.Name;
						treeNodeTag= new TreeNodeTag(clip, this);
						newObject.Tag = treeNodeTag;
						
						imageIndex = ProjectIcons.Instance.GetImageIndexForType(type);
						newObject.ImageIndex       = imageIndex;
						newObject.SelectedImageIndex = imageIndex;
						newObject.ForeColor = SetNodeColour(treeNodeTag);
						newNode.Nodes.Add(newObject);
					}
				}
			}
		}

		/// <summary>
		/// Matches the legend labels. No tag or nothing checked gives DarkRed, no entries gives
		/// Gray, all checked gives DarkGreen, and a partial count stays DarkOrange. For example, 2
		/// of 5 checked gives DarkOrange.
		/// </summary>
		private System.Drawing.Color SetNodeColour(TreeNodeTag thisTag)
		{
			System.Drawing.Color ForeColor = System.Drawing.Color.DarkOrange;
			if(thisTag == null)
			{
				ForeColor = System.Drawing.Color.DarkRed;
				return ForeColor;
			}

			int checkedCount=0;
			foreach(EventOrAction eventOrAction in thisTag.EventsAndActions)
			{
				if(eventOrAction.Checked)
					checkedCount++;
			}

			
			if(thisTag.EventsAndActions.Count == 0)
				ForeColor = Color.Gray;
			else if(checkedCount == 0)
				ForeColor = System.Drawing.Color.DarkRed;
			else if(checkedCount == thisTag.EventsAndActions.Count)
				ForeColor = System.Drawing.Color.DarkGreen;

			return ForeColor;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._UIScriptTree = new System.Windows.Forms.TreeView();
			this.PanelEventAndActions = new System.Windows.Forms.Panel();
			this._UISelectedType = new System.Windows.Forms.Label();
			this._UILogAllThisObject = new System.Windows.Forms.Button();
			this._UILogeNoneThisObject = new System.Windows.Forms.Button();
			this._UIEventsAndActionsTree = new System.Windows.Forms.TreeView();
			this._UIDesc = new System.Windows.Forms.Label();
			this._UICancel = new System.Windows.Forms.Button();
			this._UIOK = new System.Windows.Forms.Button();
			this._UILogAll = new System.Windows.Forms.Button();
			this._UILogNone = new System.Windows.Forms.Button();
			this.PanelScriptTree = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.PanelBottom = new System.Windows.Forms.Panel();
			this.PanelTop = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.PanelEventAndActions.SuspendLayout();
			this.PanelScriptTree.SuspendLayout();
			this.PanelBottom.SuspendLayout();
			this.PanelTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// _UIScriptTree
			// 
			this._UIScriptTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this._UIScriptTree.HideSelection = false;
			this._UIScriptTree.ImageIndex = -1;
			this._UIScriptTree.Location = new System.Drawing.Point(0, 0);
			this._UIScriptTree.Name = "_UIScriptTree";
			this._UIScriptTree.SelectedImageIndex = -1;
			this._UIScriptTree.ShowRootLines = false;
			this._UIScriptTree.Size = new System.Drawing.Size(230, 240);
			this._UIScriptTree.TabIndex = 0;
			this._UIScriptTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._UIScriptTree_AfterSelect);
			// 
			// PanelEventAndActions
			// 
			this.PanelEventAndActions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PanelEventAndActions.Controls.Add(this._UISelectedType);
			this.PanelEventAndActions.Controls.Add(this._UILogAllThisObject);
			this.PanelEventAndActions.Controls.Add(this._UILogeNoneThisObject);
			this.PanelEventAndActions.Controls.Add(this._UIEventsAndActionsTree);
			this.PanelEventAndActions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelEventAndActions.Location = new System.Drawing.Point(235, 0);
			this.PanelEventAndActions.Name = "PanelEventAndActions";
			this.PanelEventAndActions.Size = new System.Drawing.Size(173, 294);
			this.PanelEventAndActions.TabIndex = 2;
			// 
			// _UISelectedType
			// 
			this._UISelectedType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._UISelectedType.Location = new System.Drawing.Point(0, 0);
			this._UISelectedType.Name = "_UISelectedType";
			this._UISelectedType.Size = new System.Drawing.Size(176, 24);
			this._UISelectedType.TabIndex = 7;
			this._UISelectedType.Text = "Script";
			// 
			// _UILogAllThisObject
			// 
			this._UILogAllThisObject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._UILogAllThisObject.Location = new System.Drawing.Point(8, 264);
			this._UILogAllThisObject.Name = "_UILogAllThisObject";
			this._UILogAllThisObject.TabIndex = 6;
			this._UILogAllThisObject.Text = "Log All";
			this._UILogAllThisObject.Click += new System.EventHandler(this._UILogAllThisObject_Click);
			// 
			// _UILogeNoneThisObject
			// 
			this._UILogeNoneThisObject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._UILogeNoneThisObject.Location = new System.Drawing.Point(88, 264);
			this._UILogeNoneThisObject.Name = "_UILogeNoneThisObject";
			this._UILogeNoneThisObject.TabIndex = 5;
			this._UILogeNoneThisObject.Text = "Log None";
			this._UILogeNoneThisObject.Click += new System.EventHandler(this._UILogeNoneThisObject_Click);
			// 
			// _UIEventsAndActionsTree
			// 
			this._UIEventsAndActionsTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this._UIEventsAndActionsTree.CheckBoxes = true;
			this._UIEventsAndActionsTree.FullRowSelect = true;
			this._UIEventsAndActionsTree.ImageIndex = -1;
			this._UIEventsAndActionsTree.Location = new System.Drawing.Point(0, 24);
			this._UIEventsAndActionsTree.Name = "_UIEventsAndActionsTree";
			this._UIEventsAndActionsTree.SelectedImageIndex = -1;
			this._UIEventsAndActionsTree.ShowLines = false;
			this._UIEventsAndActionsTree.ShowPlusMinus = false;
			this._UIEventsAndActionsTree.ShowRootLines = false;
			this._UIEventsAndActionsTree.Size = new System.Drawing.Size(171, 232);
			this._UIEventsAndActionsTree.TabIndex = 2;
			this._UIEventsAndActionsTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this._EventsAndActionsTree_AfterCheck);
			this._UIEventsAndActionsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._UIEventsAndActionsTree_AfterSelect);
			// 
			// _UIDesc
			// 
			this._UIDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._UIDesc.Location = new System.Drawing.Point(0, 0);
			this._UIDesc.Name = "_UIDesc";
			this._UIDesc.Size = new System.Drawing.Size(304, 64);
			this._UIDesc.TabIndex = 3;
			this._UIDesc.Text = "Description";
			// 
			// _UICancel
			// 
			this._UICancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._UICancel.Location = new System.Drawing.Point(318, 30);
			this._UICancel.Name = "_UICancel";
			this._UICancel.TabIndex = 1;
			this._UICancel.Text = "Cancel";
			this._UICancel.Click += new System.EventHandler(this._UICancel_Click);
			// 
			// _UIOK
			// 
			this._UIOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._UIOK.Location = new System.Drawing.Point(318, 6);
			this._UIOK.Name = "_UIOK";
			this._UIOK.TabIndex = 0;
			this._UIOK.Text = "OK";
			this._UIOK.Click += new System.EventHandler(this._UIOK_Click);
			// 
			// _UILogAll
			// 
			this._UILogAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._UILogAll.Location = new System.Drawing.Point(8, 264);
			this._UILogAll.Name = "_UILogAll";
			this._UILogAll.Size = new System.Drawing.Size(80, 23);
			this._UILogAll.TabIndex = 3;
			this._UILogAll.Text = "Log Children";
			this._UILogAll.Click += new System.EventHandler(this._UILogChildren_Click);
			// 
			// _UILogNone
			// 
			this._UILogNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._UILogNone.Location = new System.Drawing.Point(96, 264);
			this._UILogNone.Name = "_UILogNone";
			this._UILogNone.Size = new System.Drawing.Size(88, 23);
			this._UILogNone.TabIndex = 4;
			this._UILogNone.Text = "Clear Children";
			this._UILogNone.Click += new System.EventHandler(this._UILogClear_Click);
			// 
			// PanelScriptTree
			// 
			this.PanelScriptTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PanelScriptTree.Controls.Add(this._UIScriptTree);
			this.PanelScriptTree.Controls.Add(this._UILogNone);
			this.PanelScriptTree.Controls.Add(this._UILogAll);
			this.PanelScriptTree.Controls.Add(this.label1);
			this.PanelScriptTree.Controls.Add(this.label2);
			this.PanelScriptTree.Controls.Add(this.label3);
			this.PanelScriptTree.Dock = System.Windows.Forms.DockStyle.Left;
			this.PanelScriptTree.Location = new System.Drawing.Point(0, 0);
			this.PanelScriptTree.Name = "PanelScriptTree";
			this.PanelScriptTree.Size = new System.Drawing.Size(232, 294);
			this.PanelScriptTree.TabIndex = 5;
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.Color.DarkGreen;
			this.label1.Location = new System.Drawing.Point(0, 240);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 4;
			this.label1.Text = "All Logged";
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.DarkOrange;
			this.label2.Location = new System.Drawing.Point(72, 240);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 23);
			this.label2.TabIndex = 5;
			this.label2.Text = "Some Logged";
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.Color.DarkRed;
			this.label3.Location = new System.Drawing.Point(160, 240);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 23);
			this.label3.TabIndex = 6;
			this.label3.Text = "None Logged";
			// 
			// PanelBottom
			// 
			this.PanelBottom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PanelBottom.Controls.Add(this._UIDesc);
			this.PanelBottom.Controls.Add(this._UIOK);
			this.PanelBottom.Controls.Add(this._UICancel);
			this.PanelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.PanelBottom.Location = new System.Drawing.Point(0, 294);
			this.PanelBottom.Name = "PanelBottom";
			this.PanelBottom.Size = new System.Drawing.Size(408, 64);
			this.PanelBottom.TabIndex = 7;
			// 
			// PanelTop
			// 
			this.PanelTop.Controls.Add(this.PanelEventAndActions);
			this.PanelTop.Controls.Add(this.splitter1);
			this.PanelTop.Controls.Add(this.PanelScriptTree);
			this.PanelTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelTop.Location = new System.Drawing.Point(0, 0);
			this.PanelTop.Name = "PanelTop";
			this.PanelTop.Size = new System.Drawing.Size(408, 294);
			this.PanelTop.TabIndex = 8;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(232, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 294);
			this.splitter1.TabIndex = 6;
			this.splitter1.TabStop = false;
			// 
			// ConfigureAutoLoggerFrom
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(408, 358);
			this.Controls.Add(this.PanelTop);
			this.Controls.Add(this.PanelBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureAutoLoggerFrom";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select which type of objects to log";
			this.Load += new System.EventHandler(this.ConfigureAutoLoggerFrom_Load);
			this.PanelEventAndActions.ResumeLayout(false);
			this.PanelScriptTree.ResumeLayout(false);
			this.PanelBottom.ResumeLayout(false);
			this.PanelTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Maps each ticked entry's hashKey to true after OK.
		/// </summary>
		public Hashtable CheckedList
		{
			set
			{			
				_checkedList = value;
			}
			get
			{
				return _checkedList;
			}
		}

		private void ConfigureAutoLoggerFrom_Load(object sender, System.EventArgs e)
		{
			Mediascape mediascape = MediascapeManager.Mediascape;
			if (mediascape == null)
				return;

			WalkScriptByTypes(mediascape, null);

			_UIScriptTree.ExpandAll();
		}

		private void _UIScriptTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TreeNodeTag tag = (e.Node.Tag as TreeNodeTag);

			Type type = tag.Instance.GetType();

			_UIDesc.Text = type.Name + ": " + TypeUtils.GetDescription(type);
			_UIEventsAndActionsTree.Nodes.Clear();
			_UIEventsAndActionsTree.Tag = tag;
            _UISelectedType.Text = type.Name;

			// Logger nodes list no events or actions.
			if(type == typeof(Logger))
				return;

			foreach(EventOrAction eventOrAction in tag.EventsAndActions)
			{
				TreeNode newNode = new TreeNode();
				newNode.Text = eventOrAction.Name;

				// The Tag must be set before Checked. Setting Checked raises AfterCheck, which
				// reads the Tag, writes the same value back and recolours the selected node.
				newNode.Tag = eventOrAction;
				newNode.ImageIndex = eventOrAction.IconIndex;
				newNode.SelectedImageIndex = eventOrAction.IconIndex;

				_UIEventsAndActionsTree.Nodes.Add(newNode);
				
				if(eventOrAction.Checked)
					newNode.Checked = true;
				else
					newNode.Checked = false;

			}

			_UIEventsAndActionsTree.ExpandAll();


		}

		private void _EventsAndActionsTree_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			EventOrAction eventOrAction = e.Node.Tag as EventOrAction;
			EventOrActionChecked(eventOrAction, e.Node.Checked);

		}

		/// <summary>
		/// Assumes the right tree lists the entries of the selected node in the left tree, so that
		/// node is the one recoloured.
		/// </summary>
		private void EventOrActionChecked(EventOrAction tag, bool Checked)
		{
			tag.Checked = Checked;
					
			System.Drawing.Color ForeColor = SetNodeColour(_UIScriptTree.SelectedNode.Tag as TreeNodeTag);
			
			_UIScriptTree.SelectedNode.ForeColor = ForeColor;
			_UISelectedType.ForeColor = ForeColor;
		}
	

		private void _UIEventsAndActionsTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			EventOrAction eventOrAction = e.Node.Tag as EventOrAction;
			_UIDesc.Text = eventOrAction.Description;
		}


		private void _UIOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;

			// The table is rebuilt from scratch. Entries unticked in the dialog drop out, and
			// Cancel leaves it untouched.
			_checkedList.Clear();

            if (_UIScriptTree.Nodes.Count < 1)
            {
                this.Close();
                return;
            }


			// The walk only needs the first root because Load adds the top object as the only
			// root.
			foreach(TreeNode node in this.GetAllNodes(_UIScriptTree.Nodes[0] ))
			{
				TreeNodeTag tag = node.Tag as TreeNodeTag;

				foreach(EventOrAction eventOrAction in tag.EventsAndActions)
				{
					// Hashtable.Add throws if two ticked entries share a hashKey.
					if(eventOrAction.Checked)
						_checkedList.Add(eventOrAction.hashKey, true);
				}
			}

			this.Close();
		}

		/// <summary>
		/// Returns the node and all of its descendants in pre-order.
		/// </summary>
		private ArrayList GetAllNodes(TreeNode tree)
		{
			ArrayList list = new ArrayList();
			
			list.Add(tree);

			foreach(TreeNode node in tree.Nodes)
			{
				list.AddRange(GetAllNodes(node));
			}

			return list;
		}
		private void _UICancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();		
		}


		private void _UILogChildren_Click(object sender, System.EventArgs e)
		{
			TreeNode parent = _UIScriptTree.SelectedNode;

			// With no selection this falls back to the whole tree. Clear Children does nothing
			// instead.
			if(parent == null)
				parent = _UIScriptTree.Nodes.Count > 0 ? _UIScriptTree.Nodes[0] : null;

			if(parent == null)
				return;

			foreach(TreeNode node in this.GetAllNodes(parent))
			{
				TreeNodeTag tag = node.Tag as TreeNodeTag;

				foreach(EventOrAction eventOrAction in tag.EventsAndActions)
				{
					eventOrAction.Checked = true;
				}

				node.ForeColor = SetNodeColour(tag);
			}

			// The right tree is empty until a node is selected, so with no selection this loop
			// does nothing. Otherwise each change raises AfterCheck against the selected node.
			foreach(TreeNode node in _UIEventsAndActionsTree.Nodes)
			{
				node.Checked = true;
			}

			_UISelectedType.ForeColor = SetNodeColour(parent.Tag as TreeNodeTag);
		}

		private void _UILogClear_Click(object sender, System.EventArgs e)
		{
			TreeNode parent = _UIScriptTree.SelectedNode;

			if(parent == null)
				return;
		
			foreach(TreeNode node in this.GetAllNodes(parent))
			{
				TreeNodeTag tag = node.Tag as TreeNodeTag;

				foreach(EventOrAction eventOrAction in tag.EventsAndActions)
				{
					eventOrAction.Checked = false;
				}

				node.ForeColor = SetNodeColour(tag);
			}

			foreach(TreeNode node in _UIEventsAndActionsTree.Nodes)
			{
				node.Checked = false;
			}
			_UISelectedType.ForeColor = SetNodeColour(parent.Tag as TreeNodeTag);

		}

		private void _UILogAllThisObject_Click(object sender, System.EventArgs e)
		{
			// Each Checked change raises AfterCheck, which updates the entry and the node colour.
			foreach(TreeNode node in _UIEventsAndActionsTree.Nodes)
			{
				node.Checked = true;
			}
		}

		private void _UILogeNoneThisObject_Click(object sender, System.EventArgs e)
		{
			foreach(TreeNode node in _UIEventsAndActionsTree.Nodes)
			{
				node.Checked = false;
			}		
		}

   

	}
}
