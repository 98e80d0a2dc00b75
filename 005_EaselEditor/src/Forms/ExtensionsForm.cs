using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EaselEditor.UserControls;
using System.Reflection;
using System.IO;

namespace EaselEditor.Forms
{
	public class ExtensionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelControl1;

		private System.ComponentModel.Container components;
		private System.Windows.Forms.LinkLabel _uiAddNew;

		private string _extensionsFolder = "";
		private Assembly[] _loadedExtensions = new Assembly[0];

		public string ExtensionsFolder
		{
			set { _extensionsFolder = value; }
		}

		public Assembly[] LoadedExtensions
		{
			set { _loadedExtensions = value; }
		}

		public ExtensionsForm()
		{
			InitializeComponent();
		}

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
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExtensionsForm));
			this.panelControl1 = new System.Windows.Forms.Panel();
			this._uiAddNew = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// panelControl1
			// 
			this.panelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelControl1.AutoScroll = true;
			this.panelControl1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panelControl1.Location = new System.Drawing.Point(8, 8);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(376, 264);
			this.panelControl1.TabIndex = 0;
			// 
			// _uiAddNew
			// 
			this._uiAddNew.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this._uiAddNew.BackColor = System.Drawing.Color.Transparent;
			this._uiAddNew.Location = new System.Drawing.Point(8, 280);
			this._uiAddNew.Name = "_uiAddNew";
			this._uiAddNew.Size = new System.Drawing.Size(120, 23);
			this._uiAddNew.TabIndex = 1;
			this._uiAddNew.TabStop = true;
			this._uiAddNew.Text = "Add New Extension";
			this._uiAddNew.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._uiAddNew_LinkClicked);
			// 
			// ExtensionsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 302);
			this.Controls.Add(this._uiAddNew);
			this.Controls.Add(this.panelControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExtensionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Extensions";
			this.Load += new System.EventHandler(this.ExtensionsForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void ExtensionsForm_Load(object sender, System.EventArgs e)
		{
			// ExtensionsFolder must be set to an existing folder before the form loads, or this
			// call throws.
			string[] files = Directory.GetFiles(_extensionsFolder, "*.dll");
			
			// Layout is suspended so the docked controls are arranged once.
			panelControl1.SuspendLayout();

			foreach(string file in files)
			{
				foreach(Assembly asm in _loadedExtensions)
				{
					// Only files whose path matches a loaded assembly's location, ignoring case,
					// get a control; files present but not loaded are not listed.
					if(String.Compare(asm.Location, file, true) == 0)
					{
						ExtensionsControl extensionControl = new ExtensionsControl();
						extensionControl.Assembly = asm; 
						extensionControl.Dock = DockStyle.Top;
						panelControl1.Controls.Add(extensionControl);
						// Stop after the first match so each file gets at most one control.
						break;
					}
				}
			}

			panelControl1.ResumeLayout();

		}

		private void _uiAddNew_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "Mediascape Extension files (*.dll)|*.dll";
			ofd.Title = "Select new Mediascape Toolkit Extension to install";

			if(ofd.ShowDialog() == DialogResult.OK)
			{
			   string inFile = ofd.FileName;
				if(File.Exists(inFile))
				{
					// copy to extensions folder
					string outFile;
					try
					{
						outFile = _extensionsFolder + Path.DirectorySeparatorChar + Path.GetFileName(inFile);
						// Without the overwrite flag, an existing file of the same name raises
						// IOException, so nothing is replaced.
						File.Copy(inFile, outFile);
					}
					catch(IOException)
					{
						MessageBox.Show("Cannot copy " + inFile + " to extensions folder");
						return;
					}

					ExtensionsControl extensionControl = new ExtensionsControl();
					extensionControl.SetToNewExtension(inFile);
					extensionControl.Dock = DockStyle.Top;
					panelControl1.Controls.Add(extensionControl);					
				}
			}
		}
	}
}
