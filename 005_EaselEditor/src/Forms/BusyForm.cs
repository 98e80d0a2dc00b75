using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaFen.EditorLib;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Small message window centred over its owner, with a drop shadow.
	/// </summary>
	public class BusyForm : GartaFen.EditorLib.GradientForm
	{
		private System.Windows.Forms.Label _uiConnecting;
		private System.Windows.Forms.PictureBox _uiImage;
		private System.ComponentModel.IContainer components = null;

		public BusyForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public string Text
		{
			get {return _uiConnecting.Text;}
			// Update repaints at once, so the new text shows even while the caller keeps the UI
			// thread busy.
			set {_uiConnecting.Text = value; this.Update();}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams; // Your form's createparams
				// CS_DROPSHADOW, read when the window handle is created.
				cp.ClassStyle = cp.ClassStyle | 0x00020000; // Shadow effect
				return cp; // Windows will apply it for you
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BusyForm));
			this._uiConnecting = new System.Windows.Forms.Label();
			this._uiImage = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._uiImage)).BeginInit();
			this.SuspendLayout();
			// 
			// _uiConnecting
			// 
			this._uiConnecting.BackColor = System.Drawing.Color.Transparent;
			this._uiConnecting.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiConnecting.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._uiConnecting.Location = new System.Drawing.Point(54, 0);
			this._uiConnecting.Name = "_uiConnecting";
			this._uiConnecting.Size = new System.Drawing.Size(236, 54);
			this._uiConnecting.TabIndex = 0;
			this._uiConnecting.Text = "Busy..";
			this._uiConnecting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _uiImage
			// 
			this._uiImage.BackColor = System.Drawing.Color.Transparent;
			this._uiImage.Dock = System.Windows.Forms.DockStyle.Left;
			this._uiImage.Image = EaselEditor.Properties.Resources.busy1;
			this._uiImage.Location = new System.Drawing.Point(0, 0);
			this._uiImage.Name = "_uiImage";
			this._uiImage.Size = new System.Drawing.Size(54, 54);
			this._uiImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this._uiImage.TabIndex = 1;
			this._uiImage.TabStop = false;
			// 
			// BusyForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(290, 54);
			this.ControlBox = false;
			this.Controls.Add(this._uiConnecting);
			this.Controls.Add(this._uiImage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BusyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.ConnectingForm_Load);
			((System.ComponentModel.ISupportInitialize)(this._uiImage)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void ConnectingForm_Load(object sender, System.EventArgs e)
		{
			if (Owner != null)
			{
				// Calculate location
				int x, y;
				// Owner X=100, width 600, this width 300: 100+(300-150)=250.
				x = Owner.Location.X+((Owner.Width/2) - (Width/2));
				y = Owner.Location.Y+((Owner.Height/2) - (Height/2));
				this.Location = new Point(x, y);
			}
			// Set focus
			_uiConnecting.Focus();
			// Lets pending messages, paint included, run before Load returns.
			Application.DoEvents();
		}
	}
}
