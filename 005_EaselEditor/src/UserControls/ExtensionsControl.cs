using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// Summary description for ExtensionControl.
	/// </summary>
	public class ExtensionsControl : System.Windows.Forms.UserControl
	{
		private GartaFen.EditorLib.RoundedPanel roundedPanel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label _uiName;
		private System.Windows.Forms.Label _uiVersion;
		private System.Windows.Forms.Label _uiDescription;
		private System.Windows.Forms.ContextMenu _contextMenu;
		private System.Windows.Forms.MenuItem _menuDisable;
		private System.Windows.Forms.MenuItem _menuEnable;
		private System.Windows.Forms.ToolTip _toolTip;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private Assembly _assembly;

		public ExtensionsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		override protected void Dispose( bool disposing )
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

		public Assembly Assembly { 
			get
			{
				return _assembly;
			}
			set
			{
				_assembly = value;
				// Setting null only stores it; the labels keep their current text.
				if (_assembly != null)
				{
					_uiName.Text = _assembly.GetName().Name;
					_uiVersion.Text = _assembly.GetName().Version.ToString(3);

					// Get the description, if any
					object[] descriptionAttributes = _assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
					// Only the first description attribute is read; without one the label keeps
					// its current text, and an empty one falls back to a fixed wording.
					if (descriptionAttributes.Length > 0)
					{
						string description = (descriptionAttributes[0] as AssemblyDescriptionAttribute).Description;
						if (description != "")
						{
							_uiDescription.Text = description;
						}
						else
						{
							_uiDescription.Text = "An Extension for Easel";
						}
					}
				}
			}
		}

		/// <summary>
		/// For a file not yet loaded: the name comes from the file name, so C:\Ext\Foo.dll shows as
		/// Foo, while the version label and Assembly stay as they were.
		/// </summary>
		public void SetToNewExtension(string newDll)
		{
			_uiName.Text = Path.GetFileNameWithoutExtension(newDll);
			_uiDescription.Text = "Please restart the application to activate the new extension";
		}


		#region CTOR

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExtensionsControl));
			this.roundedPanel1 = new GartaFen.EditorLib.RoundedPanel();
			this._uiDescription = new System.Windows.Forms.Label();
			this._uiName = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this._uiVersion = new System.Windows.Forms.Label();
			this._contextMenu = new System.Windows.Forms.ContextMenu();
			this._menuDisable = new System.Windows.Forms.MenuItem();
			this._menuEnable = new System.Windows.Forms.MenuItem();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.roundedPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// roundedPanel1
			// 
			this.roundedPanel1.AntiAlias = true;
			this.roundedPanel1.ColorBottom = System.Drawing.SystemColors.ControlLightLight;
			this.roundedPanel1.ColorTop = System.Drawing.SystemColors.Control;
			this.roundedPanel1.Controls.Add(this._uiDescription);
			this.roundedPanel1.Controls.Add(this._uiName);
			this.roundedPanel1.Controls.Add(this.pictureBox1);
			this.roundedPanel1.Controls.Add(this._uiVersion);
			this.roundedPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.roundedPanel1.Location = new System.Drawing.Point(0, 0);
			this.roundedPanel1.Name = "roundedPanel1";
			this.roundedPanel1.Rounded = true;
			this.roundedPanel1.Size = new System.Drawing.Size(280, 64);
			this.roundedPanel1.TabIndex = 0;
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
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(40, 40);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this._toolTip.SetToolTip(this.pictureBox1, "Click to show the script objects that this extension contains.");
			this.pictureBox1.Click += new System.EventHandler(this.Pic_Click);
			// 
			// _uiVersion
			// 
			this._uiVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._uiVersion.BackColor = System.Drawing.Color.Transparent;
			this._uiVersion.Location = new System.Drawing.Point(208, 8);
			this._uiVersion.Name = "_uiVersion";
			this._uiVersion.Size = new System.Drawing.Size(64, 16);
			this._uiVersion.TabIndex = 1;
			// 
			// _contextMenu
			// 
			this._contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuDisable,
            this._menuEnable});
			this._contextMenu.Popup += new System.EventHandler(this.ContextMenu_Popup);
			// 
			// _menuDisable
			// 
			this._menuDisable.Index = 0;
			this._menuDisable.Text = "Disable";
			this._menuDisable.Click += new System.EventHandler(this.ContextMenu_Disable);
			// 
			// _menuEnable
			// 
			this._menuEnable.Index = 1;
			this._menuEnable.Text = "Enable";
			this._menuEnable.Click += new System.EventHandler(this.ContextMenu_Enable);
			// 
			// ExtensionsControl
			// 
			this.Controls.Add(this.roundedPanel1);
			this.Name = "ExtensionsControl";
			this.Size = new System.Drawing.Size(280, 64);
			this.EnabledChanged += new System.EventHandler(this.Control_EnabledChanged);
			this.roundedPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void ContextMenu_Disable(object sender, System.EventArgs e)
		{
		
		}

		private void ContextMenu_Enable(object sender, System.EventArgs e)
		{
		
		}

		private void ContextMenu_Popup(object sender, System.EventArgs e)
		{
		
		}

		private void Control_EnabledChanged(object sender, System.EventArgs e)
		{
		
		}

		private void Pic_Click(object sender, System.EventArgs e)
		{
		
			// Opens the contents dialog modally for whatever Assembly holds at the time.
			EaselEditor.Forms.ExtensionContentsForm f = new EaselEditor.Forms.ExtensionContentsForm();
			
			f.Assembly = _assembly;
			f.ShowDialog();
		
		}


	}
}
