using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.Sections.Location.Controls
{
	public class RegionSettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ColorDialog _colorDialog;
		private System.Windows.Forms.Label _uiColor;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button _uiChooseColor;
		private System.Windows.Forms.Button _uiCancel;
		private System.Windows.Forms.Button _uiOK;
		private System.ComponentModel.Container components;

		public RegionSettingsForm()
		{
			//
			// Required for Windows Forms Designer support
			//
			InitializeComponent();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._colorDialog = new System.Windows.Forms.ColorDialog();
			this._uiColor = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this._uiChooseColor = new System.Windows.Forms.Button();
			this._uiCancel = new System.Windows.Forms.Button();
			this._uiOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _colorDialog
			// 
			this._colorDialog.AnyColor = true;
			this._colorDialog.Color = System.Drawing.Color.Red;
			this._colorDialog.SolidColorOnly = true;
			// 
			// _uiColor
			// 
			this._uiColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._uiColor.Location = new System.Drawing.Point(112, 8);
			this._uiColor.Name = "_uiColor";
			this._uiColor.Size = new System.Drawing.Size(144, 23);
			this._uiColor.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.TabIndex = 1;
			this.label2.Text = "Color";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _uiChooseColor
			// 
			this._uiChooseColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._uiChooseColor.Location = new System.Drawing.Point(264, 8);
			this._uiChooseColor.Name = "_uiChooseColor";
			this._uiChooseColor.Size = new System.Drawing.Size(24, 23);
			this._uiChooseColor.TabIndex = 2;
			this._uiChooseColor.Text = "...";
			this._uiChooseColor.Click += new System.EventHandler(this._uiChooseColor_Click);
			// 
			// _uiCancel
			// 
			this._uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._uiCancel.Location = new System.Drawing.Point(216, 40);
			this._uiCancel.Name = "_uiCancel";
			this._uiCancel.TabIndex = 3;
			this._uiCancel.Text = "Cancel";
			this._uiCancel.Click += new System.EventHandler(this._uiCancel_Click);
			// 
			// _uiOK
			// 
			this._uiOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._uiOK.Location = new System.Drawing.Point(136, 40);
			this._uiOK.Name = "_uiOK";
			this._uiOK.TabIndex = 3;
			this._uiOK.Text = "OK";
			this._uiOK.Click += new System.EventHandler(this._uiOK_Click);
			// 
			// RegionSettingsForm
			// 
			this.AcceptButton = this._uiOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 64);
			this.Controls.Add(this._uiCancel);
			this.Controls.Add(this._uiChooseColor);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._uiColor);
			this.Controls.Add(this._uiOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "RegionSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// A cancelled colour dialog leaves the current colour unchanged.
		/// </summary>
		private void _uiChooseColor_Click(object sender, System.EventArgs e)
		{
			if (this._colorDialog.ShowDialog() == DialogResult.OK)
			{
				this._uiColor.BackColor = this._colorDialog.Color;
			}
		}
		private void _uiOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _uiCancel_Click(object sender, System.EventArgs e)
		{
			// Closing a modal form this way returns DialogResult.Cancel.
			Close();
		}

		/// <summary>
		/// The swatch label's BackColor is the only storage for the chosen colour.
		/// </summary>
		public Color Color
		{
			get
			{
				return _uiColor.BackColor;
			}
			set
			{
				_uiColor.BackColor = value;
			}
		}
		/// <summary>
		/// Write-only. It only sets the window title.
		/// </summary>
		public string ObjectName
		{
			set
			{
				this.Text = "Settings for " + value;
			}
		}
	}
}
