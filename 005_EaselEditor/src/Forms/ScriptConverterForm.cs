using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.EditorLib;
using GartaFen.EditorLib.FileManagement;
using CodeVendor.Controls;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Converts an .esl or .mbw script named by ScriptFile and logs each status message as a
	/// coloured tree node.
	/// </summary>
	public class ScriptConverterForm : GartaFen.EditorLib.GradientForm
	{
		#region Constructors

		public ScriptConverterForm()
		{
            InitializeComponent();
            _uiGrouper.BackgroundGradientMode = Grouper.GroupBoxGradientMode.ForwardDiagonal;
		}

        #endregion

        #region Method - InitializeComponent()

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ScriptConverterForm));
            this._uiClose = new System.Windows.Forms.Button();
            this._uiOutput = new System.Windows.Forms.TreeView();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._uiGrouper = new CodeVendor.Controls.Grouper();
            this._uiShowDeleted = new System.Windows.Forms.Button();
            this._uiGrouper.SuspendLayout();
            this.SuspendLayout();
            // 
            // _uiClose
            // 
            this._uiClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._uiClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this._uiClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._uiClose.Location = new System.Drawing.Point(450, 304);
            this._uiClose.Name = "_uiClose";
            this._uiClose.Size = new System.Drawing.Size(128, 23);
            this._uiClose.TabIndex = 1;
            this._uiClose.Text = "Close";
            this._uiClose.Click += new System.EventHandler(this.Button_Close);
            // 
            // _uiOutput
            // 
            this._uiOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._uiOutput.BackColor = System.Drawing.Color.White;
            this._uiOutput.HideSelection = false;
            this._uiOutput.ImageList = this._imageList;
            this._uiOutput.Location = new System.Drawing.Point(8, 32);
            this._uiOutput.Name = "_uiOutput";
            this._uiOutput.Size = new System.Drawing.Size(548, 240);
            this._uiOutput.TabIndex = 2;
            // 
            // _imageList
            // 
            this._imageList.ImageSize = new System.Drawing.Size(16, 16);
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _uiGrouper
            // 
            this._uiGrouper.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._uiGrouper.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this._uiGrouper.BackgroundGradientColor = System.Drawing.SystemColors.Control;
            this._uiGrouper.BackgroundGradientMode = CodeVendor.Controls.Grouper.GroupBoxGradientMode.None;
            this._uiGrouper.BorderColor = System.Drawing.Color.Black;
            this._uiGrouper.BorderThickness = 1F;
            this._uiGrouper.Controls.Add(this._uiOutput);
            this._uiGrouper.CustomGroupBoxColor = System.Drawing.Color.White;
            this._uiGrouper.DockPadding.All = 20;
            this._uiGrouper.GroupImage = ((System.Drawing.Image)(resources.GetObject("_uiGrouper.GroupImage")));
            this._uiGrouper.GroupTitle = "Converting...";
            this._uiGrouper.Location = new System.Drawing.Point(8, 8);
            this._uiGrouper.Name = "_uiGrouper";
            this._uiGrouper.PaintGroupBox = false;
            this._uiGrouper.RoundCorners = 10;
            this._uiGrouper.ShadowColor = System.Drawing.Color.DarkGray;
            this._uiGrouper.ShadowControl = true;
            this._uiGrouper.ShadowThickness = 5;
            this._uiGrouper.Size = new System.Drawing.Size(568, 288);
            this._uiGrouper.TabIndex = 7;
            // 
            // _uiShowDeleted
            // 
            this._uiShowDeleted.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._uiShowDeleted.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this._uiShowDeleted.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._uiShowDeleted.Location = new System.Drawing.Point(16, 304);
            this._uiShowDeleted.Name = "_uiShowDeleted";
            this._uiShowDeleted.Size = new System.Drawing.Size(128, 23);
            this._uiShowDeleted.TabIndex = 8;
            this._uiShowDeleted.Text = "Show deleted objects";
            this._uiShowDeleted.Visible = false;
            this._uiShowDeleted.Click += new System.EventHandler(this._uiShowDeleted_Click);
            // 
            // ScriptConverterForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(586, 336);
            this.Controls.Add(this._uiShowDeleted);
            this.Controls.Add(this._uiGrouper);
            this.Controls.Add(this._uiClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ScriptConverterForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Convert Mediascape";
            this.Load += new System.EventHandler(this.ConverterForm_Load);
            this.Activated += new System.EventHandler(this.ScriptConverterForm_Activated);
            this._uiGrouper.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Properties

        public string ScriptFile
		{
			get
			{
				return _scriptFile; 
			}
			set
			{ 
				_scriptFile = value; 
			}
		}

		public bool Success
		{
			get
			{
				return _success; 
			}
		}

		#endregion

		#region Member Variables

		private System.Windows.Forms.TreeView _uiOutput;
		private System.Windows.Forms.ImageList _imageList;
		private Converter _converter = new Converter();
		private CodeVendor.Controls.Grouper _uiGrouper;
		private System.Windows.Forms.Button _uiShowDeleted;
		private System.Windows.Forms.Button _uiClose;
		private System.ComponentModel.IContainer components;
		private string _scriptFile;
		private bool _success;

		#endregion

		#region Method - HandleStatusEvent(...)

		/// <summary>
		/// Maps the converter's good or bad status onto Info and Error log entries.
		/// </summary>
		private void HandleStatusEvent(Converter sender, Converter.StatusEventArgs e)
		{
			if(e.StatusGood)
			{
				DoMessage(e.Message, BaseScriptCopier.MessageType.Information);
			}
			else
			{
				DoMessage(e.Message, BaseScriptCopier.MessageType.Error);
			}
		}

		#endregion

		#region Method - HandleMapLibGridRequest(...)

		/// <summary>
		/// Lets the user pick a grid type for a map image. Returns None if the dialog is not
		/// confirmed with OK.
		/// </summary>
		private Converter.GridTypes HandleMapLibGridRequest(Converter sender, Converter.MapLibGridArgs e)
		{
			Converter.GridTypes type = Converter.GridTypes.None;
			MapLibForm f = new MapLibForm();
			f.ImageFile = e.ImageFile;
			f.LeftOS = e.XOrig;
			f.BottomOS = e.yOrig;
			f.WidthMetres = e.MetreWidth;

			if(f.ShowDialog() == DialogResult.OK)
			{
				type = f.MapGrid;
			}
			return type;
		}

		#endregion

		private void ConverterForm_Load(object sender, EventArgs e)
		{
			_uiOutput.Nodes.Clear();
			_uiClose.Enabled = false;
			_uiShowDeleted.Visible = false;
		}

		/// <summary>
		/// Close stays disabled until this handler ends, so the dialog cannot be dismissed while
		/// the converter works.
		/// </summary>
		private void ScriptConverterForm_Activated(object sender, EventArgs e)
		{
			// Converts once, on the first activation.
			Activated -= new EventHandler(ScriptConverterForm_Activated);
			// Lets the form paint before the conversion blocks the UI thread.
			Application.DoEvents();

			// are we converting a file passed from an editor?
			if(ScriptFile != null)
			{
				if(File.Exists(ScriptFile) == true)
				{
					// wire up events...
					_converter.OnStatusEvent += new GartaFen.Core.Converter.StatusEventHandler(HandleStatusEvent);
					_converter.OnMapLibGridEvent += new GartaFen.Core.Converter.MapLibGridEventHandler(HandleMapLibGridRequest);						


					// are we converting an esl or mbw?
					if(Path.GetExtension(ScriptFile) == ".esl")
					{
						// The extension comparison is case-sensitive and includes the dot. Any
						// other extension leaves _success false and is reported as not completed.
						_success = _converter.ConvertESL(ScriptFile);
					}
					else if(Path.GetExtension(ScriptFile) == ".mbw")
					{
						_success = _converter.ConvertMBW(ScriptFile);
					}

					if(_success == true)
					{
						DoMessage("Success! Press the Close button to continue loading", BaseScriptCopier.MessageType.Success);
					}
					else
					{
						DoMessage("The conversion was not completed properly", BaseScriptCopier.MessageType.Error);
					}
				}
			}
			// This check runs even when no file was converted.
			if(_converter.EslObjectsDeleted.Count > 0)
			{
				_uiShowDeleted.Visible = true;
			}
			_uiClose.Enabled = true;
		}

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

		#region Method - Messaging(...)

		/// <summary>
		/// Info and any type not listed keep image 0 and the default colour.
		/// </summary>
		void DoMessage(string message, BaseScriptCopier.MessageType type)
		{
			TreeNode t = new TreeNode();
			t.Text = message;
			t.ImageIndex = 0;
			switch(type)
			{
				case BaseScriptCopier.MessageType.Error:
					t.ForeColor = Color.Red;
					t.ImageIndex = 1;
					break;
				case BaseScriptCopier.MessageType.Information:
					t.ForeColor = Color.Blue;
					t.ImageIndex = 2;
					break;
				case BaseScriptCopier.MessageType.Success:
					t.ForeColor = Color.Green;
					t.ImageIndex = 3;
					break;
			}

			_uiOutput.Nodes.Add(t);
			t.EnsureVisible();
			// Forces an immediate repaint, since no messages are pumped while the conversion runs.
			_uiOutput.Update();
		}

		#endregion

		#region Method - Button_Close(...)

		private void Button_Close(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			this.Close();
		}

		#endregion

		#region Method - _uiShowDeleted_Click(...)

		private void _uiShowDeleted_Click(object sender, EventArgs e)
		{
			// Opens the file with the program the shell associates with it. A launch failure is
			// logged rather than thrown.
			if( (_converter.EslObjectsDeleted.Count > 0) && (File.Exists(_converter.DeletedObjectsFilePath) == true) )
			{
				try
				{
					System.Diagnostics.Process process = new System.Diagnostics.Process();
					process.StartInfo.FileName = _converter.DeletedObjectsFilePath;
					process.Start();
				}
				catch(Exception)
				{
					DoMessage("Could not show deleted objects", BaseScriptCopier.MessageType.Error);
				}
			}
		}

		#endregion
	}
}
