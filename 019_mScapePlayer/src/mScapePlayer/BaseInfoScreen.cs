using System;
using static mScapePlayer.mScapePlayer;
namespace mScapePlayer
{
	/// <summary>
	/// Summary description for IScreen.
	/// </summary>
	public abstract class BaseInfoScreen : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Callbacks the host sets so a screen can show or enable the bottom bar buttons; each may
		/// be null.
		/// </summary>
		public delegate void BottomBarButtonsAction(bool value);
		public abstract bool InUse{get;set;}
		public BottomBarButtonsAction DisplayButtons;
		public BottomBarButtonsAction EnableUpButton;
		public BottomBarButtonsAction EnableDownButton;
		public abstract bool Scrolling{get;}

		public BaseInfoScreen()
		{
			// This call is required by the Win.Forms Designer.
			InitializeComponent();
			// Set after InitializeComponent so designer settings cannot replace the skin font.
			this.Font = SkinEngine.BoldFont;
		}

		public virtual void InfoScreen_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch ((System.Windows.Forms.Keys)e.KeyCode)
			{
				// F1 returns to the previous player state; all other keys are left to subclasses
				// that override this.
				case System.Windows.Forms.Keys.F1:
					ThePlayer.PopLastState();
					break;
				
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
			// Must run last so the base control releases its handle after the designer components
			// are gone.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(229)), ((System.Byte)(229)), ((System.Byte)(229)));
			this.Name = "BaseInfoScreen";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
