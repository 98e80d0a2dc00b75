using System;
using System.Drawing;
using System.Windows.Forms;
using EaselEditor.Code;
using GartaFen.EditorLib;
using CodeVendor.Controls;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Lists the templates from the TemplateManager. SelectedTemplatePath is meaningful once the
	/// dialog returns OK.
	/// </summary>
	public class NewFromTemplateForm : GradientForm
    {
        #region Constructors

        public NewFromTemplateForm(TemplateManager templateManager)
        {
            // Stored before the form loads, because Form_Load fills the list from it.
            _templateManager = templateManager;
            InitializeComponent();
            grouper1.BackgroundGradientMode = Grouper.GroupBoxGradientMode.BackwardDiagonal;
        }

        #endregion

        #region Method - Dispose(...)

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Method - InitializeComponent()

        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Example Template 1", 0);
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Example Template 2", 0);
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewFromTemplateForm));
			this._uiList = new System.Windows.Forms.ListView();
			this._imageList1 = new System.Windows.Forms.ImageList(this.components);
			this._uiCreate = new System.Windows.Forms.Button();
			this._uiCancel = new System.Windows.Forms.Button();
			this.grouper1 = new CodeVendor.Controls.Grouper();
			this._uiName = new System.Windows.Forms.Label();
			this._uiAuthor = new System.Windows.Forms.Label();
			this._uiDescription = new System.Windows.Forms.Label();
			this.grouper1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _uiList
			// 
			this._uiList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._uiList.HideSelection = false;
			listViewItem1.StateImageIndex = 0;
			listViewItem2.StateImageIndex = 0;
			this._uiList.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					listViewItem1,
																					listViewItem2});
			this._uiList.LargeImageList = this._imageList1;
			this._uiList.Location = new System.Drawing.Point(8, 32);
			this._uiList.MultiSelect = false;
			this._uiList.Name = "_uiList";
			this._uiList.Size = new System.Drawing.Size(524, 200);
			this._uiList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._uiList.TabIndex = 0;
			this._uiList.DoubleClick += new System.EventHandler(this.List_DoubleClick);
			this._uiList.SelectedIndexChanged += new System.EventHandler(this.List_SelectedIndexChanged);
			// 
			// _imageList1
			// 
			this._imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this._imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList1.ImageStream")));
			this._imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _uiCreate
			// 
			this._uiCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiCreate.Enabled = false;
			this._uiCreate.Image = ((System.Drawing.Image)(resources.GetObject("_uiCreate.Image")));
			this._uiCreate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._uiCreate.Location = new System.Drawing.Point(304, 328);
			this._uiCreate.Name = "_uiCreate";
			this._uiCreate.Size = new System.Drawing.Size(120, 23);
			this._uiCreate.TabIndex = 1;
			this._uiCreate.Text = "Create";
			this._uiCreate.Click += new System.EventHandler(this.Button_Create);
			// 
			// _uiCancel
			// 
			this._uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._uiCancel.Location = new System.Drawing.Point(432, 328);
			this._uiCancel.Name = "_uiCancel";
			this._uiCancel.Size = new System.Drawing.Size(120, 23);
			this._uiCancel.TabIndex = 1;
			this._uiCancel.Text = "Cancel";
			// 
			// grouper1
			// 
			this.grouper1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grouper1.BackgroundColor = System.Drawing.Color.White;
			this.grouper1.BackgroundGradientColor = System.Drawing.SystemColors.Control;
			this.grouper1.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.None;
			this.grouper1.BorderColor = System.Drawing.Color.Black;
			this.grouper1.BorderThickness = 1F;
			this.grouper1.Controls.Add(this._uiName);
			this.grouper1.Controls.Add(this._uiList);
			this.grouper1.Controls.Add(this._uiAuthor);
			this.grouper1.Controls.Add(this._uiDescription);
			this.grouper1.CustomGroupBoxColor = System.Drawing.Color.White;
			this.grouper1.DockPadding.All = 20;
			this.grouper1.GroupImage = ((System.Drawing.Image)(resources.GetObject("grouper1.GroupImage")));
			this.grouper1.GroupTitle = "Available Templates";
			this.grouper1.Location = new System.Drawing.Point(8, 8);
			this.grouper1.Name = "grouper1";
			this.grouper1.PaintGroupBox = false;
			this.grouper1.RoundCorners = 10;
			this.grouper1.ShadowColor = System.Drawing.Color.DarkGray;
			this.grouper1.ShadowControl = true;
			this.grouper1.ShadowThickness = 3;
			this.grouper1.Size = new System.Drawing.Size(544, 312);
			this.grouper1.TabIndex = 2;
			// 
			// _uiName
			// 
			this._uiName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._uiName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._uiName.Location = new System.Drawing.Point(8, 232);
			this._uiName.Name = "_uiName";
			this._uiName.Size = new System.Drawing.Size(528, 16);
			this._uiName.TabIndex = 1;
			this._uiName.Text = "Name of the Selected Template";
			// 
			// _uiAuthor
			// 
			this._uiAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._uiAuthor.Location = new System.Drawing.Point(8, 248);
			this._uiAuthor.Name = "_uiAuthor";
			this._uiAuthor.Size = new System.Drawing.Size(528, 16);
			this._uiAuthor.TabIndex = 1;
			this._uiAuthor.Text = "Authors";
			// 
			// _uiDescription
			// 
			this._uiDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._uiDescription.Location = new System.Drawing.Point(8, 264);
			this._uiDescription.Name = "_uiDescription";
			this._uiDescription.Size = new System.Drawing.Size(528, 40);
			this._uiDescription.TabIndex = 1;
			this._uiDescription.Text = "Description";
			// 
			// NewFromTemplateForm
			// 
			this.AcceptButton = this._uiCreate;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._uiCancel;
			this.ClientSize = new System.Drawing.Size(560, 358);
			this.Controls.Add(this.grouper1);
			this.Controls.Add(this._uiCreate);
			this.Controls.Add(this._uiCancel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewFromTemplateForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create a New Project from a Template";
			this.Load += new System.EventHandler(this.Form_Load);
			this.grouper1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        #endregion

        #region Properties

        /// <summary>
        /// Empty string while nothing is selected.
        /// </summary>
        public string SelectedTemplatePath
        {
            get
            {
                return _selectedTemplatePath; 
            }
        }

        #endregion
        #region Method - FillTemplates()

		private void FillTemplates()
		{
			// Also removes the placeholder items created in InitializeComponent, so every
			// remaining item's Tag holds a TemplateInfo.
			_uiList.Items.Clear();
			foreach(TemplateManager.TemplateInfo t in _templateManager.Templates)
			{
				ListViewItem item = new ListViewItem(t.TemplateName);
				item.ImageIndex = 0;
				item.StateImageIndex = 0;
				item.Tag = t;
				_uiList.Items.Add(item); 
			}
			if(_uiList.Items.Count > 0)
			{
				// Selecting the first item raises SelectedIndexChanged, which fills the labels and
				// enables Create. With no templates, Create stays disabled.
				_uiList.Items[0].Selected = true;
			}
		}

		#endregion

		#region Method - Finish()

		private void Finish()
		{
			DialogResult = DialogResult.OK;
			this.Close();
		}

		#endregion

		#region Method - List_SelectedIndexChanged(...)

		/// <summary>
		/// This also fires when the selection is cleared. The else branch then resets the path and
		/// disables Create.
		/// </summary>
		private void List_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListView.SelectedListViewItemCollection items = _uiList.SelectedItems;
			if(items.Count > 0)
			{
				TemplateManager.TemplateInfo info = (TemplateManager.TemplateInfo) items[0].Tag;
                _selectedTemplatePath = info.TemplatePath;
				_uiDescription.Text = info.TemplateDescription;
				_uiAuthor.Text = info.TemplateAuthor;
				_uiName.Text = info.TemplateName;
				_uiCreate.Enabled = true;
			}
			else
			{
				_selectedTemplatePath = "";
				_uiDescription.Text = "";
				_uiAuthor.Text = "";
				_uiName.Text = "";
				_uiCreate.Enabled = false;
			}
		}

        #endregion

        #region Method - Button_Create(...)

		private void Button_Create(object sender, EventArgs e)
		{
			Finish();
		}

		#endregion

		#region Method - List_DoubleClick(...)

		/// <summary>
		/// Double-click accepts the dialog the same way as Create.
		/// </summary>
		private void List_DoubleClick(object sender, EventArgs e)
		{
			Finish();
		}

		#endregion

		#region Method - Form_Load(...)

		private void Form_Load(object sender, EventArgs e)
		{
			FillTemplates();
		}

		#endregion

		#region Member Variables

		private TemplateManager _templateManager;
        private string _selectedTemplatePath = "";

		private System.Windows.Forms.ListView _uiList;
		private System.Windows.Forms.Button _uiCreate;
		private System.Windows.Forms.Button _uiCancel;
		private System.Windows.Forms.ImageList _imageList1;
		private System.ComponentModel.IContainer components;
		private CodeVendor.Controls.Grouper grouper1;
		private System.Windows.Forms.Label _uiName;
		private System.Windows.Forms.Label _uiAuthor;
		private System.Windows.Forms.Label _uiDescription;
        #endregion
    }
}
