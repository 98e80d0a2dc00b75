using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.ScriptUtils;

namespace GartaFen.EditorLib.UserControls
{
	/// <summary>
	/// A box that holds one script object of ObjectType, set by dragging the object's name from
	/// the project tree onto it; shows the object's name (or HelpText when empty), and a close
	/// button that empties it.
	/// </summary>
	public class DropBox : UserControl
	{
		private IScriptObject _selectedObject;
		private Type _objectType;
		private string _helpText = "";
		private readonly Label _label = new Label();
		private readonly Button _close = new Button();

		public event EventHandler SelectedObjectChanged;

		public DropBox()
		{
			BorderStyle = BorderStyle.FixedSingle;
			_close.Text = "x";
			_close.Dock = DockStyle.Right;
			_close.Width = 22;
			_close.Click += delegate(object sender, EventArgs e) { SelectedObject = null; };
			_label.Dock = DockStyle.Fill;
			_label.TextAlign = ContentAlignment.MiddleLeft;
			Controls.Add(_label);
			Controls.Add(_close);
			DragEnter += new DragEventHandler(DropBox_DragEnter);
			DragDrop += new DragEventHandler(DropBox_DragDrop);
		}

		public Type ObjectType
		{
			get { return _objectType; }
			set { _objectType = value; }
		}

		public string HelpText
		{
			get { return _helpText; }
			set { _helpText = value; ShowSelection(); }
		}

		public bool ShowCloseButton
		{
			get { return _close.Visible; }
			set { _close.Visible = value; }
		}

		public IScriptObject SelectedObject
		{
			get { return _selectedObject; }
			set
			{
				if (_selectedObject == value)
					return;
				_selectedObject = value;
				ShowSelection();
				if (SelectedObjectChanged != null)
					SelectedObjectChanged(this, EventArgs.Empty);
			}
		}

		private void ShowSelection()
		{
			_label.Text = _selectedObject == null ? _helpText : _selectedObject.Name;
		}

		private IScriptObject DraggedObject(DragEventArgs e)
		{
			string name = e.Data.GetData(DataFormats.Text) as string;
			IScriptObject ob = name == null ? null : ScriptObjectUtils.FindScriptObject(name, MediascapeManager.Mediascape);
			return ob != null && (_objectType == null || _objectType.IsInstanceOfType(ob)) ? ob : null;
		}

		private void DropBox_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DraggedObject(e) != null ? DragDropEffects.All : DragDropEffects.None;
		}

		private void DropBox_DragDrop(object sender, DragEventArgs e)
		{
			IScriptObject ob = DraggedObject(e);
			if (ob != null)
				SelectedObject = ob;
		}
	}
}
