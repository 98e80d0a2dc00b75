using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.EditorLib {
  /// <summary>
  /// This is the tree that displays the script heirarchy.
  /// On a right-click it pops up a context menu for the clicked node,
  /// filled with the items supplied by the AddContextMenuItems subscribers.
  /// </summary>
  public class ScriptTreeView : DragDropTreeView, IMenuCompleteControl {

    /// <summary>
    /// Message sent when a menu loop has been exited.
    /// </summary>
    private const int WM_EXITMENULOOP = 0x212;

    /// <summary>
    /// Designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.ContextMenuStrip _contextMenu;

    /// <summary>
    /// The delegate type that is called when a context menu is built on a node
    /// </summary>
    public delegate void ShowContextMenuEventHandler(IScriptObject clickedObject, Point clickedPoint);

    /// <summary>
    /// An event to return the context menu.
    /// </summary>
    public event ShowContextMenuEventHandler FillContextMenuCallback;
		
    /// <summary>
    /// The delegate type for the context menu
    /// </summary>
    public delegate void AddContextMenuItemsEventHandler(IScriptObject ob, List<ToolStripItem> items);

    /// <summary>
    /// Raised to collect the items of the context menu for a node.
    /// </summary>
    public event AddContextMenuItemsEventHandler AddContextMenuItems;
		
    /// <summary>
    /// Raised from WndProc when WM_EXITMENULOOP arrives.
    /// </summary>
    public event EventHandler MenuComplete;

    public ScriptTreeView() {
      InitializeComponent();
    }

    /// <summary>
    /// Called when the mouse button is released on the tree
    /// </summary>
    /// <param name="e">The mouse event arguments</param>
    private void OnMouseUp(object sender, MouseEventArgs e) {
      if(e.Button != MouseButtons.Right) return;

      Point pt = new Point(e.X, e.Y);
      this.PointToClient(pt);
      TreeNode clickedNode = GetNodeAt(pt);

      if(clickedNode == null)
        return;

      // Widens the hit area to the left by ItemHeight + 4 so a click on the node's icon also
      // counts, while the right edge stays put. With ItemHeight 16 the slop is 20, so bounds at
      // X=40, width 60 become X=20, width 80.
      Rectangle r = clickedNode.Bounds;
      int slop = this.ItemHeight + 4;

      r.Width += slop;
      r.Offset(-slop, 0);

      if(r.Contains(pt)) {
        // Selects the node before building the menu, because GetSelectedScriptObject reads the
        // selection rather than the clicked node.
        this.SelectedNode = clickedNode;
        ShowContextMenuForObject(GetSelectedScriptObject(), pt);
      }
    }

    private delegate void SetNodeTextAsyncEventHandler(TreeNode n, string s);
    private void SetNodeTextAsync(TreeNode n, string s) {
      n.Text = s;
    }


    /// <summary>
    /// Builds and shows the context menu for the chosen object.
    /// </summary>
    /// <param name="ob">The selected script object</param>
    /// <param name="pt">The mouse location</param>
    private void ShowContextMenuForObject(IScriptObject ob, Point pt) {
      // Items are rebuilt on every right-click so nothing from the previous node remains. When no
      // subscriber adds items, no menu is shown.
      if(FillContextMenuCallback != null) {
        FillContextMenuCallback(ob, pt);
      }
      _contextMenu.Items.Clear();
      _contextMenu.Items.AddRange(MakeContextMenuItems(ob).ToArray());
      if(_contextMenu.Items.Count == 0) {
        _contextMenu.Close();
        return;
      }
      _contextMenu.Show(this, pt);
    }


    protected IScriptObject GetSelectedScriptObject() {
      TreeNode selectedNode = this.SelectedNode;
      if (selectedNode == null) {
        return null;
      }

      // This is a direct cast, so a Tag that is not an IScriptObject throws here. A null Tag
      // yields null.
      IScriptObject retValue = ((IScriptObject)selectedNode.Tag);
      if (retValue == null) {
        return null;
      }
      return retValue;
    }


    /// <summary>
    /// Walks the scriptobject's heirarchy, building a tree in the tree control
    /// </summary>
    /// <param name="root">The scriptobject root to traverse</param>
    /// <param name="parent">The parent treenode -- the node to start adding
    /// child nodes into.</param>
    private void WalkScript(IScriptObject root, TreeNode parent) {

      if(root == null) {
        return;
      }
      if(root is IScriptCollection) {
        IScriptCollection collection = (IScriptCollection)root;
        if(collection.Items != null) {
          // Items must be an ArrayList, or this cast throws.
          foreach (IScriptObject ob in (ArrayList)collection.Items) {
            TreeNode n = new TreeNode(ob.Name);
            n.Tag = ob;
            SetIconForProjectNode(n);
            parent.Nodes.Add(n);
            // Subclasses see the node after it is attached to its parent but before its own
            // children are added.
            NewNodeAdded(n);
            WalkScript(ob, n);
          }
        }
      }
    }

    protected virtual void NewNodeAdded(TreeNode newNode) {
      
    }


    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this._contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.SuspendLayout();
      // 
      // _contextMenu
      // 
      this._contextMenu.Name = "_contextMenu";
      this._contextMenu.Size = new System.Drawing.Size(61, 4);
      // 
      // ScriptTreeView
      // 
      this.ContextMenuStrip = this._contextMenu;
      this.FullRowSelect = true;
      this.HideSelection = false;
      this.LabelEdit = true;
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// With no type icon and no default icon loaded, the node uses "folder.gif". If that is missing
    /// too, the index is -1.
    /// </summary>
    private void SetIconForProjectNode(TreeNode n) {
      IScriptObject ob = n.Tag as IScriptObject;
      if(ob != null) {
        Type type = ob.GetType();
        int i = ProjectIcons.Instance.GetImageIndexForType(type);
        if(i != -1) {
          n.ImageIndex = i;
          n.SelectedImageIndex = i;
        } else {
          i = ProjectIcons.Instance.GetImageIndexFromFilename("folder.gif");
          n.ImageIndex = i;
          n.SelectedImageIndex = i;
        }
      }
    }

    #endregion

    public void Clear() {
      Nodes.Clear();
    }
		
    /// <summary>
    /// Rebuilds the tree using the current mediascape as the basis for
    /// construction.
    /// </summary>
    public void RebuildTree(IScriptObject selectedObject) {
			Mediascape msc = MediascapeManager.Mediascape;
      
      SuspendLayout();
      Nodes.Clear();
      // Without a current mediascape the tree is left empty.
      if(msc != null) {
        TreeNode root = new TreeNode("Mediascape");
        int i = ProjectIcons.Instance.GetImageIndexForType(typeof(Mediascape));
        root.ImageIndex = i;
        root.SelectedImageIndex = i;
        root.Tag = msc;
        Nodes.Add(root);
				WalkScript(msc, root);
        ExpandAll();

        // The root was just added, so Nodes[0] is always present here.
        if(selectedObject == null) {
          try {
            this.SelectedNode = Nodes[0];
          } catch(Exception e) {
            Console.Write(e);
          }
        } else {
          TreeNode node = FindNode(selectedObject);
          if(node != null) {
            SelectedNode = node;
          } else {
            try {
              this.SelectedNode = Nodes[0];
            } catch { }
          }
        }
      }
      ResumeLayout();
    }
    /// <summary>
    /// Build menu whenever we build a context menu for a node.
    /// </summary>
    /// <param name="ob">The scriptobject available for the context menu</param>
    protected List<ToolStripItem> MakeContextMenuItems(IScriptObject ob) {
      List<ToolStripItem> items = new List<ToolStripItem>();

      // Subscribers run in subscription order and all append to the same list, so that order is
      // the menu order.
      if (AddContextMenuItems != null) {
        this.AddContextMenuItems(ob, items);
      }
      return items;
    }


    protected override void WndProc(ref Message m) {
      // We expect that the parent of the control will call sendmessage
      if(m.Msg == WM_EXITMENULOOP) {
        if(MenuComplete != null) {
          this.MenuComplete(this, new EventArgs());
        }
      }
      base.WndProc(ref m);
    }
  }
}
