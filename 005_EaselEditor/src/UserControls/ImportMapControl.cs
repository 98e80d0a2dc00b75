using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// Summary description for ExtensionControl.
	/// </summary>
	public class ImportMapControl : System.Windows.Forms.UserControl
	{
		private GartaFen.EditorLib.RoundedPanel _uiPanel;
		private System.Windows.Forms.PictureBox _uiIcon;
		private System.Windows.Forms.Label _uiName;
		private System.Windows.Forms.Label _uiDescription;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public event EventHandler Clicked;

		public Image Icon { get { return _uiIcon.Image; } set { _uiIcon.Image = value; } }
		public string Title { get { return _uiName.Text; } set { _uiName.Text = value; } }

		public ImportMapControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		override protected void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		

		public string Description { get { return _uiDescription.Text; } set { _uiDescription.Text = value; } }

		/// <summary>
		/// Raises Clicked with the tile as sender, whichever child or the tile itself took the
		/// click, so handlers never see the inner label, icon or panel.
		/// </summary>
		private void TriggerClicked(object sender, EventArgs e)
		{
			if (Clicked != null) { Clicked(this, EventArgs.Empty); }
		}

		#region CTOR

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportMapControl));
			this._uiPanel = new GartaFen.EditorLib.RoundedPanel();
			this._uiDescription = new System.Windows.Forms.Label();
			this._uiName = new System.Windows.Forms.Label();
			this._uiIcon = new System.Windows.Forms.PictureBox();
			this._uiPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._uiIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// _uiPanel
			// 
			this._uiPanel.AntiAlias = true;
			this._uiPanel.ColorBottom = System.Drawing.SystemColors.ControlLightLight;
			this._uiPanel.ColorTop = System.Drawing.SystemColors.Control;
			this._uiPanel.Controls.Add(this._uiDescription);
			this._uiPanel.Controls.Add(this._uiName);
			this._uiPanel.Controls.Add(this._uiIcon);
			this._uiPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._uiPanel.Location = new System.Drawing.Point(0, 0);
			this._uiPanel.Name = "_uiPanel";
			this._uiPanel.Rounded = true;
			this._uiPanel.Size = new System.Drawing.Size(280, 64);
			this._uiPanel.TabIndex = 0;
			this._uiPanel.Click += new System.EventHandler(this.TriggerClicked);
			this._uiPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			this._uiPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Control_MouseUp);
			// 
			// _uiDescription
			// 
			this._uiDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 

            | System.Windows.Forms.AnchorStyles.Right));
			this._uiDescription.BackColor = System.Drawing.Color.Transparent;
			this._uiDescription.Location = new System.Drawing.Point(56, 32);
			this._uiDescription.Name = "_uiDescription";
			this._uiDescription.Size = new System.Drawing.Size(216, 32);
			this._uiDescription.TabIndex = 2;
			this._uiDescription.Text = "An extension for Easel";
			this._uiDescription.Click += new System.EventHandler(this.TriggerClicked);
			this._uiDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			this._uiDescription.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Control_MouseUp);
			// 
			// _uiName
			// 
			this._uiName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 

            | System.Windows.Forms.AnchorStyles.Right)));
			this._uiName.BackColor = System.Drawing.Color.Transparent;
			this._uiName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._uiName.Location = new System.Drawing.Point(56, 8);
			this._uiName.Name = "_uiName";
			this._uiName.Size = new System.Drawing.Size(152, 16);
			this._uiName.TabIndex = 1;
			this._uiName.Text = "<Extension Name>";
			this._uiName.Click += new System.EventHandler(this.TriggerClicked);
			this._uiName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			this._uiName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Control_MouseUp);
			// 
			// _uiIcon
			// 
			this._uiIcon.BackColor = System.Drawing.Color.Transparent;
			this._uiIcon.Image = ((System.Drawing.Image)(resources.GetObject("_uiIcon.Image")));
			this._uiIcon.Location = new System.Drawing.Point(8, 12);
			this._uiIcon.Name = "_uiIcon";
			this._uiIcon.Size = new System.Drawing.Size(40, 40);
			this._uiIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this._uiIcon.TabIndex = 0;
			this._uiIcon.TabStop = false;
			this._uiIcon.Click += new System.EventHandler(this.TriggerClicked);
			this._uiIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			this._uiIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Control_MouseUp);
			// 
			// ImportMapControl
			// 
			this.Controls.Add(this._uiPanel);
			this.Name = "ImportMapControl";
			this.Size = new System.Drawing.Size(280, 64);
			this.Click += new System.EventHandler(this.TriggerClicked);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Control_MouseUp);
			this._uiPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._uiIcon)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Every child shares this handler, so a press anywhere on the tile darkens the gradient;
		/// Invalidate makes the panel repaint with the new colors.
		/// </summary>
		private void Control_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_uiPanel.ColorTop = System.Drawing.SystemColors.ControlDark;
			_uiPanel.ColorBottom = System.Drawing.SystemColors.Control;
			_uiPanel.Invalidate();
		}

		/// <summary>
		/// These must match the colors set in InitializeComponent, or the tile won't return to its
		/// resting look.
		/// </summary>
		private void Control_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_uiPanel.ColorTop = System.Drawing.SystemColors.Control;
			_uiPanel.ColorBottom = System.Drawing.SystemColors.ControlLightLight;
			_uiPanel.Invalidate();
		}
	}
}
