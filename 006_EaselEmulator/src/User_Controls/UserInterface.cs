using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GartaFen.EditorLib;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;

namespace EaselEmulator.User_Controls
{
	public class UserInterface : UserControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		private PictureBox _uiMenuButton;
		private GUIView _uiGuiView;

		public UserInterface()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			// The view is added after InitializeComponent, so it sits above the menu button in
			// z-order; BringToFront puts the button back on top of the filling view.
			this._uiGuiView = new GUIView();
			this._uiGuiView.Dock = DockStyle.Fill;
			this.Controls.Add(this._uiGuiView);
			this._uiMenuButton.BringToFront();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The displayers are controls, so they are cleared only on an explicit Dispose, not
			// from the finalizer.
			if( disposing )
			{
				this.ClearGUIDisplayers();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UserInterface));
            this._uiMenuButton = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // _uiMenuButton
            // 
            this._uiMenuButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._uiMenuButton.Image = ((System.Drawing.Image)(resources.GetObject("_uiMenuButton.Image")));
            this._uiMenuButton.Location = new System.Drawing.Point(0, 157);
            this._uiMenuButton.Name = "_uiMenuButton";
            this._uiMenuButton.Size = new System.Drawing.Size(35, 35);
            this._uiMenuButton.TabIndex = 0;
            this._uiMenuButton.TabStop = false;
            this._uiMenuButton.Click += new System.EventHandler(this.Button_Menu);
            // 
            // UserInterface
            // 
            this.Controls.Add(this._uiMenuButton);
            this.Name = "UserInterface";
            this.Size = new System.Drawing.Size(216, 192);
            this.ResumeLayout(false);

		}
		#endregion

		public void AddGUIDisplayers(IUserInterface[] displayers)
		{
			_uiGuiView.AddGUIDisplayers(displayers);
		}

		/// <summary>
		/// The menu button is the device's menu button: the screen on top gets it.
		/// </summary>
		private void Button_Menu(object sender, EventArgs e)
		{
			_uiGuiView.RightMenuButtonPressed();
		}

		public void ClearGUIDisplayers()
		{
			_uiGuiView.ClearGUIDisplays();
		}

		/// <summary>
		/// Removes the view from this control but keeps the reference, so the caller can host it
		/// elsewhere and ReattachGUIView can add the same instance back.
		/// </summary>
		public GUIView DetachGUIView()
		{
			try
			{
				// Any exception from removal is swallowed; the view is returned regardless.
				this.Controls.Remove(_uiGuiView);
			}
			catch (Exception){}
			return _uiGuiView;
		}

		public void ReattachGUIView()
		{
			try
			{
				this.Controls.Add(_uiGuiView);
			}
			catch (Exception){}
		}
	}
}
