using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Tree view whose nodes can be dragged, and which accepts a drop on a node when the
	/// DraggedOverNodeCallback subscribers agree. The data dragged is the Name of the node's Tag
	/// (text), as DragDropListView drags it.
	/// </summary>
	public class DragDropTreeView : TreeView
	{
		/// <summary>
		/// Answers whether the item named draggedItemName may be dropped on node.
		/// </summary>
		public delegate bool DraggedOverNodeCallbackEventHandler(TreeNode node, string draggedItemName);

		public event DraggedOverNodeCallbackEventHandler DraggedOverNodeCallback;

		private ImageListDrag _imageListDrag = new ImageListDrag();

		public DragDropTreeView()
		{
			AllowDrop = true;
			ItemDrag += new ItemDragEventHandler(Tree_ItemDrag);
			DragOver += new DragEventHandler(Tree_DragOver);
		}

		public new ImageList ImageList
		{
			get { return base.ImageList; }
			set
			{
				base.ImageList = value;
				_imageListDrag.Imagelist = value;
			}
		}

		/// <summary>
		/// The first node, depth first, whose Tag is tag; null when there is none.
		/// </summary>
		public TreeNode FindNode(object tag)
		{
			return FindNode(Nodes, tag);
		}

		private static TreeNode FindNode(TreeNodeCollection nodes, object tag)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Tag == tag && tag != null)
				{
					return node;
				}
				TreeNode found = FindNode(node.Nodes, tag);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private void Tree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode node = e.Item as TreeNode;
			if (node == null || node.Tag == null)
			{
				return;
			}
			PropertyInfo nameProperty = node.Tag.GetType().GetProperty("Name");
			string name = nameProperty == null ? null : nameProperty.GetValue(node.Tag, null) as string;
			if (name == null)
			{
				return;
			}
			Tracer.VerboseDebug("Dragging tree node '{0}'", name);
			_imageListDrag.Owner = TopLevelControl;
			_imageListDrag.StartDragWithText(node.ImageIndex, name, Font);
			try
			{
				// Copy too: the handler code box takes an object dropped on it as a copy.
				DoDragDrop(name, DragDropEffects.Move | DragDropEffects.Copy);
			}
			finally
			{
				_imageListDrag.CompleteDrag();
			}
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
		{
			base.OnGiveFeedback(gfbevent);
			_imageListDrag.DragDrop();
		}

		/// <summary>
		/// Allows the move over a node that every subscriber accepts.
		/// </summary>
		private void Tree_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			string name = e.Data.GetData(DataFormats.Text) as string;
			TreeNode node = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
			if (name == null || node == null || DraggedOverNodeCallback == null)
			{
				return;
			}
			foreach (DraggedOverNodeCallbackEventHandler accepts in DraggedOverNodeCallback.GetInvocationList())
			{
				if (!accepts(node, name))
				{
					return;
				}
			}
			e.Effect = DragDropEffects.Move;
		}
	}
}
