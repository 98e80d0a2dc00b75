namespace EaselEditor.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Xml.Serialization;
	using System.Xml.Schema;

	using GartaFen.Core;
	using GartaFen.Core.Interfaces;
	using GartaFen.Core.Utils;
	using GartaFen.EditorLib;

	/// <summary>
	/// Lists the script object types contained in an extension assembly.
	/// </summary>
	public class ExtensionContentsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView _listView;
		private System.Windows.Forms.Button _uiCancel;
		private System.Windows.Forms.ColumnHeader _colName;
		private System.Windows.Forms.ColumnHeader _colDescription;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private Assembly _assembly = null;

		public ExtensionContentsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// A width of -2 sizes the last column to fill the remaining list width.
			_colDescription.Width = -2;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this._listView = new System.Windows.Forms.ListView();
			this._colName = new System.Windows.Forms.ColumnHeader();
			this._colDescription = new System.Windows.Forms.ColumnHeader();
			this._uiCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _listView
			// 
			this._listView.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this._colName,
																						this._colDescription});
			this._listView.Location = new System.Drawing.Point(0, 0);
			this._listView.Name = "_listView";
			this._listView.Size = new System.Drawing.Size(652, 292);
			this._listView.TabIndex = 0;
			this._listView.View = System.Windows.Forms.View.Details;
			this._listView.Resize += new System.EventHandler(this.List_Resize);
			// 
			// _colName
			// 
			this._colName.Text = "Name";
			this._colName.Width = 243;
			// 
			// _colDescription
			// 
			this._colDescription.Text = "Description";
			this._colDescription.Width = 365;
			// 
			// _uiCancel
			// 
			this._uiCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._uiCancel.Location = new System.Drawing.Point(572, 300);
			this._uiCancel.Name = "_uiCancel";
			this._uiCancel.TabIndex = 1;
			this._uiCancel.Text = "Close";
			// 
			// ExtensionContentsForm
			// 
			this.AcceptButton = this._uiCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._uiCancel;
			this.ClientSize = new System.Drawing.Size(656, 326);
			this.Controls.Add(this._listView);
			this.Controls.Add(this._uiCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ExtensionContentsForm";
			this.Text = "Contents of Extension <x>";
			this.ResumeLayout(false);

		}
		#endregion

		private void List_Resize(object sender, System.EventArgs e)
		{
			// Reapplied on every resize so the Description column keeps filling the list.
			_colDescription.Width = -2;
		}
	
		public Assembly Assembly
		{
			set
			{
				_assembly = value;
				_listView.Items.Clear();

				// The shared icon list is attached once. Indices from GetImageIndexForType refer
				// to it.
				if (_listView.SmallImageList == null)
				{
					_listView.SmallImageList = ProjectIcons.Instance.ImageList;
				}

				// A null assembly empties the list but leaves the previous title.
				if (value != null)
				{
					Type typeScriptObject = typeof(IScriptObject);

					// GetTypes throws ReflectionTypeLoadException if any type in the assembly
					// cannot be loaded.
					foreach(Type type in _assembly.GetTypes())
					{
						// Only interested in non-abstract types
						// that are script objects.
						if (typeScriptObject.IsAssignableFrom(type) && 
							!type.IsAbstract && !type.IsInterface)
						{
							ListViewItem item = new ListViewItem();
							item.ImageIndex = ProjectIcons.Instance.GetImageIndexForType(type);
							item.Text = type.Name;
							item.SubItems.Add(TypeUtils.GetDescription(type));
							_listView.Items.Add(item);
						}
					}

					Text = "Contents of Extension " + _assembly.GetName().Name;
				}
			}
		}
	}
}
