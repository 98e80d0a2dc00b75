using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;
using GartaFen.EditorLib.FileManagement;

using GartaFen.Core;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Shows a BaseScriptCopier's messages while it copies Files. Set Copier and Files before
	/// showing the form, or Load throws.
	/// </summary>
	public class GenericCopyForm : GartaFen.EditorLib.GradientForm
	{
		private System.ComponentModel.IContainer components = null;
		private BaseScriptCopier _syncer;
		private System.Windows.Forms.Button _uiCancel;
		private BaseScriptCopier.ProjectFilesInfo _files;
		private System.Windows.Forms.TreeView _uiOutput;
		private bool _closeOnSuccess;
		private System.Windows.Forms.ImageList _imageList;
		private CodeVendor.Controls.Grouper _uiGrouper;
		private bool _success;

		public bool CloseOnSuccess
		{
			get { return _closeOnSuccess; }
			set { _closeOnSuccess = value; }
		}


		public bool Success
		{
			get	{return _success;}
		}

		public BaseScriptCopier Copier
		{
			get
			{
				return _syncer;
			}

			set
			{
				// The new copier is hooked before the old one is unhooked, so assigning the same
				// copier again leaves exactly one subscription.
				if (value != null) 
				{
					value.Message +=new BaseScriptCopier.MessageEventHandler(DoMessage);
					value.Finished +=new BaseScriptCopier.ResultEventHandler(Syncer_Finished);

				}

				if (_syncer != null)
				{
					_syncer.Message -=new BaseScriptCopier.MessageEventHandler(DoMessage);
					_syncer.Finished -=new BaseScriptCopier.ResultEventHandler(Syncer_Finished);
				}

				_syncer = value;
			}
		}

		public BaseScriptCopier.ProjectFilesInfo Files
		{
			get
			{
				return _files;
			}

			set
			{
				_files = value;
			}
		}

		public string Description
		{
			get {return _uiGrouper.GroupTitle;}
			set {_uiGrouper.GroupTitle = value;}
		}

		public GenericCopyForm()
		{
			InitializeComponent();

			// UICode - Set AdvancedGroupBox Background Colors and Gradients
			_uiGrouper.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.ForwardDiagonal;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (_syncer != null)
				{
					_syncer.Message -=new BaseScriptCopier.MessageEventHandler(DoMessage);
					_syncer.Finished -=new BaseScriptCopier.ResultEventHandler(Syncer_Finished);
				}
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericCopyForm));
			this._uiCancel = new System.Windows.Forms.Button();
			this._uiOutput = new System.Windows.Forms.TreeView();
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this._uiGrouper = new CodeVendor.Controls.Grouper();
			this._uiGrouper.SuspendLayout();
			this.SuspendLayout();
			// 
			// _uiCancel
			// 
			this._uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this._uiCancel.Image = ((System.Drawing.Image)(resources.GetObject("_uiCancel.Image")));
			this._uiCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._uiCancel.Location = new System.Drawing.Point(448, 239);
			this._uiCancel.Name = "_uiCancel";
			this._uiCancel.Size = new System.Drawing.Size(128, 23);
			this._uiCancel.TabIndex = 1;
			this._uiCancel.Text = "Cancel";
			this._uiCancel.Click += new System.EventHandler(this.Button_Cancel);
			// 
			// _uiOutput
			// 
			this._uiOutput.BackColor = System.Drawing.Color.White;
			this._uiOutput.HideSelection = false;
			this._uiOutput.ImageIndex = 0;
			this._uiOutput.ImageList = this._imageList;
			this._uiOutput.Location = new System.Drawing.Point(8, 32);
			this._uiOutput.Name = "_uiOutput";
			this._uiOutput.SelectedImageIndex = 0;
			this._uiOutput.ShowLines = false;
			this._uiOutput.ShowPlusMinus = false;
			this._uiOutput.ShowRootLines = false;
			this._uiOutput.Size = new System.Drawing.Size(548, 179);
			this._uiOutput.TabIndex = 2;
			this._uiOutput.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._uiOutput_AfterSelect);
			// 
			// _imageList
			// 
			this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			this._imageList.Images.SetKeyName(0, "");
			this._imageList.Images.SetKeyName(1, "");
			this._imageList.Images.SetKeyName(2, "");
			this._imageList.Images.SetKeyName(3, "");
			// 
			// _uiGrouper
			// 
			this._uiGrouper.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this._uiGrouper.BackgroundGradientColor = System.Drawing.SystemColors.Control;
			this._uiGrouper.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.None;
			this._uiGrouper.BorderColor = System.Drawing.Color.Black;
			this._uiGrouper.BorderThickness = 1F;
			this._uiGrouper.Controls.Add(this._uiOutput);
			this._uiGrouper.CustomGroupBoxColor = System.Drawing.Color.White;
			this._uiGrouper.GroupImage = ((System.Drawing.Image)(resources.GetObject("_uiGrouper.GroupImage")));
			this._uiGrouper.GroupTitle = "Copying project to....";
			this._uiGrouper.Location = new System.Drawing.Point(8, 8);
			this._uiGrouper.Name = "_uiGrouper";
			this._uiGrouper.Padding = new System.Windows.Forms.Padding(20);
			this._uiGrouper.PaintGroupBox = false;
			this._uiGrouper.RoundCorners = 10;
			this._uiGrouper.ShadowColor = System.Drawing.Color.DarkGray;
			this._uiGrouper.ShadowControl = true;
			this._uiGrouper.ShadowThickness = 5;
			this._uiGrouper.Size = new System.Drawing.Size(568, 225);
			this._uiGrouper.TabIndex = 7;
			// 
			// GenericCopyForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(586, 270);
			this.Controls.Add(this._uiGrouper);
			this.Controls.Add(this._uiCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "GenericCopyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Copying Mediascape..";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.GenericSyncForm_Closing);
			this.Load += new System.EventHandler(this.GenericSyncForm_Load);
			this._uiGrouper.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void GenericSyncForm_Load(object sender, System.EventArgs e)
		{
			_uiOutput.Nodes.Clear();

			if (_files == null)
			{
				throw new NullReferenceException("Please set the file objects before running");
			}
			if (_syncer == null)
			{
				throw new NullReferenceException("Please set the syncer to use before running");
			}

			if (_files != null)
			{
				try
				{
					_syncer.SyncronizeFiles(_files);
				} 
				catch (Exception ex)
				{
					// If starting throws, the error is shown and the form closes without a
					// Finished result.
					MessageBoxEx.Show("Error while syncronizing files", ex.Message, MessageBoxEx.Images.Cross, GuiUtils.MainForm);
					this.Close();
				}
			}
		}

		private void DoMessage(string message, BaseScriptCopier.MessageType type)
		{
			TreeNode node = new TreeNode();
			node.Text = message;
			node.ImageIndex = 0;

			switch(type)
			{
				case BaseScriptCopier.MessageType.Error:
					node.ForeColor = Color.Red;
					node.ImageIndex = 1;
					break;
				case BaseScriptCopier.MessageType.Information:
					node.ForeColor = Color.Blue;
					node.ImageIndex = 2;
					break;
				case BaseScriptCopier.MessageType.Success:
					node.ForeColor = Color.Green;
					node.ImageIndex = 3;
					break;
			}
			_uiOutput.Nodes.Add(node);
			node.EnsureVisible();
		}

		private void Button_Cancel(object sender, System.EventArgs e)
		{
			// While the copier is running, this only asks it to stop, and Syncer_Finished then
			// closes the form.
			if (_syncer.IsRunning)
			{
				DoMessage("Cancelling.. please wait", BaseScriptCopier.MessageType.Information);
				_syncer.Stop = true;
			} 
			else 
			{
				this.Close();
			}
		}

		private void Syncer_Finished(BaseScriptCopier.SyncResult result)
		{
			switch(result)
			{
				case BaseScriptCopier.SyncResult.Cancelled:
					DoMessage("Cancelled", BaseScriptCopier.MessageType.Information);
					break;
				// NoAction counts as success, and success never resets once set.
				case BaseScriptCopier.SyncResult.Fail:
				case BaseScriptCopier.SyncResult.Abort:
					DoMessage("Failed", BaseScriptCopier.MessageType.Error);
					break;
				case BaseScriptCopier.SyncResult.NoAction:
					DoMessage("No action needed", BaseScriptCopier.MessageType.Success);
					_success = true;
					break;
				case BaseScriptCopier.SyncResult.Success:
					DoMessage("Success!", BaseScriptCopier.MessageType.Success);
					_success = true;
					break;
			}

			if (_success && CloseOnSuccess) 
				this.Close();

			// Relabelled OK so a later click takes the Close branch once IsRunning is false.
			_uiCancel.Text = "OK";
			_uiCancel.Image = null;

			// Stop means a cancel was asked from the button or on closing, so the form closes now
			// that the copier has reported.
			if (_syncer.Stop == true)
				this.Close();
		}

		/// <summary>
		/// The close is not cancelled; a running copier is only told to stop.
		/// </summary>
		private void GenericSyncForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_syncer != null)
			{
				if (_syncer.IsRunning)
				{
					DoMessage("Cancelling.. please wait", BaseScriptCopier.MessageType.Information);
					_syncer.Stop = true;
				}
			}
		}

		private void _uiOutput_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
		}
	}
}
