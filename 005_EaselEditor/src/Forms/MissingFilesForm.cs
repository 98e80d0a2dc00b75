namespace EaselEditor.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Diagnostics;

	using GartaFen.EditorLib;
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;

	using CV = CodeVendor.Controls;

	using EaselEditor.ScriptManagement;

	/// <summary>
	/// Lists the objects whose content files are missing and lets the user replace them.
	/// </summary>
	public class MissingFilesForm : GartaFen.EditorLib.GradientForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader _headerLocation;
		private System.Windows.Forms.ColumnHeader _headerMessage;
		private System.Windows.Forms.Button _uiClose;
		private System.Windows.Forms.ListView _listView;
		private System.Windows.Forms.ColumnHeader _headerObjectType;
		private CodeVendor.Controls.Grouper grouper1;
		private System.Windows.Forms.Label label1;
		private GartaFen.EditorLib.Controls.AlignedLinkLabel _helpPublish;
		private System.Windows.Forms.ImageList _imageList;
		private System.Windows.Forms.ToolTip _toolTip;
		private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiChooseNewFile;
		private IScriptObject _selectedObject;
		private GartaFen.EditorLib.Controls.AlignedLinkLabel _uiRefresh;
	
		/// <summary>
		/// Starts as an empty array, so the getter never returns null before the first assignment.
		/// </summary>
		private IFileBased[] _missingFiles = new IFileBased[0];

		/// <summary>
		/// Constructor
		/// </summary>
		public MissingFilesForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			grouper1.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.BackwardDiagonal;

			// The shared project icon list replaces the designer's list, so the indices from
			// GetImageIndexForType line up with the icons.
			_imageList = ProjectIcons.Instance.ImageList;
			_listView.SmallImageList = _imageList;
			
			// The Refresh link is wired here, outside the designer code, so it must stay after
			// InitializeComponent.
			_uiRefresh.LinkClicked +=new LinkLabelLinkClickedEventHandler(Button_Refresh);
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

		/// <summary>
		/// Accessor for missing files. Setting this member allows you to assign
		/// the form with a set of missing files.
		/// </summary>
		public IFileBased[] MissingFiles
		{
			get
			{
				return _missingFiles;
			}
			set
			{
				// Assign an array, not null: the field is stored first, then the loop throws on
				// null.
				_missingFiles = value;

				// Also removes the placeholder rows the designer adds.
				_listView.Items.Clear();
				foreach(IFileBased file in value)
				{
					ListViewItem item = new ListViewItem(
							new string[]
							{
								file.Name, 
								file.GetType().Name, 
								file.Datafile.GetRelativePath(file)
							});
					// ListView_SelectedIndexChanged reads this back as IScriptObject to track the
					// selection.
					item.Tag = file;
					
					ListViewItem new_item = _listView.Items.Add(item);
					new_item.ImageIndex = ProjectIcons.Instance.GetImageIndexForType(file.GetType());
				}

				// Sorting is ascending, so row 0 is the first by name, not the first in the array.
				if ( _listView.Items.Count > 0 )
				{
					_listView.Items[0].Selected = true;
				}
				// Called directly because selecting a row before the handle exists raises no
				// event. On an empty list it changes nothing, so _selectedObject keeps its old
				// value.
				ListView_SelectedIndexChanged(_listView, EventArgs.Empty);
			}
		}
        

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "asdf",
																													  "asdf"}, 0);
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "awerawer",
																													  "awerawerw"}, 0);
			System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "wefwerwer",
																													  "asdfas"}, 0);
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MissingFilesForm));
			this._uiClose = new System.Windows.Forms.Button();
			this._listView = new System.Windows.Forms.ListView();
			this._headerMessage = new System.Windows.Forms.ColumnHeader();
			this._headerObjectType = new System.Windows.Forms.ColumnHeader();
			this._headerLocation = new System.Windows.Forms.ColumnHeader();
			this.grouper1 = new CodeVendor.Controls.Grouper();
			this._uiRefresh = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
			this._uiChooseNewFile = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
			this._helpPublish = new GartaFen.EditorLib.Controls.AlignedLinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.grouper1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _uiClose
			// 
			this._uiClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._uiClose.BackColor = System.Drawing.SystemColors.Control;
			this._uiClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this._uiClose.Location = new System.Drawing.Point(496, 360);
			this._uiClose.Name = "_uiClose";
			this._uiClose.Size = new System.Drawing.Size(120, 23);
			this._uiClose.TabIndex = 1;
			this._uiClose.Text = "OK";
			this._toolTip.SetToolTip(this._uiClose, "Closes this dialog");
			this._uiClose.Click += new System.EventHandler(Button_Close);
			// 
			// _listView
			// 
			this._listView.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this._headerMessage,
																						this._headerObjectType,
																						this._headerLocation});
			this._listView.FullRowSelect = true;
			this._listView.HideSelection = false;
			this._listView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					  listViewItem1,
																					  listViewItem2,
																					  listViewItem3});
			this._listView.Location = new System.Drawing.Point(8, 32);
			this._listView.MultiSelect = false;
			this._listView.Name = "_listView";
			this._listView.Size = new System.Drawing.Size(592, 280);
			this._listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._listView.TabIndex = 2;
			this._listView.View = System.Windows.Forms.View.Details;
			this._listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
			// 
			// _headerMessage
			// 
			this._headerMessage.Text = "Object Name";
			this._headerMessage.Width = 109;
			// 
			// _headerObjectType
			// 
			this._headerObjectType.Text = "Object Type";
			this._headerObjectType.Width = 100;
			// 
			// _headerLocation
			// 
			this._headerLocation.Text = "Missing File";
			this._headerLocation.Width = 400;
			// 
			// grouper1
			// 
			this.grouper1.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grouper1.BackgroundColor = System.Drawing.Color.White;
			this.grouper1.BackgroundGradientColor = System.Drawing.SystemColors.Control;
			this.grouper1.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.None;
			this.grouper1.BorderColor = System.Drawing.Color.Black;
			this.grouper1.BorderThickness = 1F;
			this.grouper1.Controls.Add(this._uiRefresh);
			this.grouper1.Controls.Add(this._uiChooseNewFile);
			this.grouper1.Controls.Add(this._helpPublish);
			this.grouper1.Controls.Add(this._listView);
			this.grouper1.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grouper1.DockPadding.All = 20;
			this.grouper1.GroupImage = ((System.Drawing.Image)(resources.GetObject("grouper1.GroupImage")));
			this.grouper1.GroupTitle = "Files missing from this Mediascape";
			this.grouper1.Location = new System.Drawing.Point(8, 8);
			this.grouper1.Name = "grouper1";
			this.grouper1.PaintGroupBox = false;
			this.grouper1.RoundCorners = 10;
			this.grouper1.ShadowColor = System.Drawing.SystemColors.ControlDarkDark;
			this.grouper1.ShadowControl = true;
			this.grouper1.ShadowThickness = 3;
			this.grouper1.Size = new System.Drawing.Size(616, 344);
			this.grouper1.TabIndex = 4;
			// 
			// _uiRefresh
			// 
			this._uiRefresh.Image = ((System.Drawing.Image)(resources.GetObject("_uiRefresh.Image")));
			this._uiRefresh.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this._uiRefresh.Location = new System.Drawing.Point(528, 312);
			this._uiRefresh.Name = "_uiRefresh";
			this._uiRefresh.Size = new System.Drawing.Size(64, 23);
			this._uiRefresh.TabIndex = 9;
			this._uiRefresh.TabStop = true;
			this._uiRefresh.Text = "Refresh";
			this._uiRefresh.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _uiChooseNewFile
			// 
			this._uiChooseNewFile.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this._uiChooseNewFile.Location = new System.Drawing.Point(8, 312);
			this._uiChooseNewFile.Name = "_uiChooseNewFile";
			this._uiChooseNewFile.Size = new System.Drawing.Size(120, 23);
			this._uiChooseNewFile.TabIndex = 8;
			this._uiChooseNewFile.TabStop = true;
			this._uiChooseNewFile.Text = "Replace Missing File";
			this._uiChooseNewFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._toolTip.SetToolTip(this._uiChooseNewFile, "Select a new file to replace the missing one for object selected in the list abov" +
				"e");
			this._uiChooseNewFile.LinkClicked += new LinkLabelLinkClickedEventHandler(this.Link_ReplaceMissingFile);
			// 
			// _helpPublish
			// 
			this._helpPublish.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this._helpPublish.Location = new System.Drawing.Point(136, 312);
			this._helpPublish.Name = "_helpPublish";
			this._helpPublish.Size = new System.Drawing.Size(136, 23);
			this._helpPublish.TabIndex = 6;
			this._helpPublish.TabStop = true;
			this._helpPublish.Text = "Open Content Directory";
			this._helpPublish.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._toolTip.SetToolTip(this._helpPublish, "Opens the content folder for the selected item");
			this._helpPublish.LinkClicked += new LinkLabelLinkClickedEventHandler(this.Link_OpenContentDirectory);
			// 
			// label1
			// 
			this.label1.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(8, 360);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(416, 32);
			this.label1.TabIndex = 5;
			this.label1.Text = "You can choose new files to replace those that are missing file by selecting from" +
				" the list above and clicking \'Replace Missing File\'";
			// 
			// MissingFilesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.ClientSize = new System.Drawing.Size(632, 390);
			this.Controls.Add(this.grouper1);
			this.Controls.Add(this._uiClose);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MissingFilesForm";
			this.ShowInTaskbar = false;
			this.Text = "Content Files Missing";
			this.Closing += new System.ComponentModel.CancelEventHandler(Form_Closing);
			this.Load += new System.EventHandler(Form_Load);
			this.grouper1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Only forwards the click; the form never rebuilds its own list.
		/// </summary>
		private void Button_Refresh(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if ( RefreshClicked != null )
			{
				RefreshClicked(sender, e);
			}
		}

		private void Button_Close(object sender, System.EventArgs e)
		{
			Close();
		}

		private void Link_OpenContentDirectory(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if ( _selectedObject != null )
			{
				string path = "";
				// For an object that is not IFileBased the path stays empty, Process.Start throws,
				// and the project content folder is tried instead.
				if ( _selectedObject is IFileBased )
				{
					IFileBased file = (IFileBased)_selectedObject;
					path = Path.GetDirectoryName(file.Datafile.GetAbsolutePath(file));
				}

				// Try to do the absoute dir
				try 
				{
					// Starting a directory path opens it in the shell.
					Process.Start(path);
				}
				catch (Exception procEx)
				{
					// Now try the mediascape path
					Tracer.Warning("Can't open the content folder {0}. {1}", path, procEx.Message);
					string mscPath = Path.Combine(MediascapeManager.ProjectDirectory, MediascapeManager.Header.ContentFolder);

					// Try to do the absoute dir
					try 
					{
						Process.Start(mscPath);
					}
					catch (Exception mscFailEx)
					{
						// Can't be typed linkedpath may not exist on this drive
						Tracer.Warning("Can't open the content folder {0}. {1}", mscPath, mscFailEx.Message);
						MessageBoxEx.Show(
							"Can't Open the Content Folder",
							"The content folder for this project may be missing", 
							MessageBoxEx.Images.Warning, 
							this);
					}
				}
			}
		}
	
		private void Link_ReplaceMissingFile(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (_selectedObject != null && _selectedObject is IFileBased)
			{
				((EaselEditorForm)Owner).ScriptObjectManagement.ReplaceFile((IFileBased)_selectedObject);
				// Raised after the replacement so listeners can supply a new list.
				Button_Refresh(_uiRefresh,e);
			}
		}


		private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Make this form reusable, so when closed,
			// Clear out the list of missing files
			// That way, when the form is reopened, it's fresh
			_missingFiles = new IFileBased[0];
			// Cancelling and hiding keeps the instance alive for reuse. The rows stay until
			// MissingFiles is set again.
			e.Cancel = true;
			Hide();
		}

		private void Form_Load(object sender, System.EventArgs e)
		{
			// ensure it is centered over the owner, if any
			if (Owner != null)
			{
				int x,y;
				Point ownerLoc = Owner.Location;
				// Owner at X=100 and 800 wide with this form 632 wide gives 100 + (400 - 316) =
				// 184.
				x = ownerLoc.X + (Owner.Width/2 - Width/2);
				y = Owner.Location.Y + (Owner.Height/2 - Height/2);
				Location = new Point(x,y);
			}
		}

		private void ListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection selectedItems = 
							_listView.SelectedItems;
			if (selectedItems.Count > 0)
			{
				ListViewItem selectedItem = selectedItems[0];
				if (selectedItem != null)
				{
					IScriptObject selectedObject = 
						selectedItem.Tag as IScriptObject;
					if (selectedObject != null)
					{
						EaselEvents.SelectScriptObjects(new IScriptObject[] {selectedObject});
					}
					// Set only while a row is selected, so clearing the selection keeps the
					// previous object.
					_selectedObject = selectedObject;
				}
			}
		}

		public event EventHandler RefreshClicked;
	}
}
