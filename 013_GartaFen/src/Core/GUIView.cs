/*
 * Hosts a set of IUserInterface displayers in one black control, docking each one's UI to fill it
 * and showing one at a time. Activate and Deactivate events from the displayers drive a view stack
 * whose element 0 is the visible entry; focus and the right menu button go to that entry. A
 * centered label shows a localized status when no project or no UI is present.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	public class GUIView : System.Windows.Forms.Control
	{
		private IUserInterface[] tempDisplayers;
		private Label _uiStatus;
		/// <summary>
		/// Activated displayers, most recent first, each held at most once.
		/// </summary>
		private ArrayList _viewStack;
		private bool _disposed;
		private ArrayList _ScreenBasedPlayers = new ArrayList();
 
		public GUIView()
		{
			this.BackColor = Color.Black;
			
			_viewStack = new ArrayList();
			
			_uiStatus = new Label();
			_uiStatus.Text = LanguageEngine.GetString ("No Project Loaded");
			_uiStatus.ForeColor = Color.White;
			_uiStatus.TextAlign  = ContentAlignment.TopCenter;
			_uiStatus.Dock = DockStyle.Fill;
			this.GotFocus += new EventHandler(GUIView_GotFocus);
			// Static event that keeps this control reachable until Dispose unsubscribes; removal
			// works with a new delegate because delegates compare by target and method.
			EaselEvents.LanguageChange +=new EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
		}

		private void GUIView_GotFocus(object sender, EventArgs e)
		{
			try
			{
				if (_viewStack.Count > 0)
					((IUserInterface)_viewStack[0]).UserInterface.Focus();
			}
			catch {}
		}

		private void EaselEvents_LanguageChanged()
		{
			this._uiStatus.Text = LanguageEngine.GetString ("No Project Loaded");
			// Mirrors the choice AddGUIDisplayers made for the last set of displayers it received.
			if (this.tempDisplayers != null && this.tempDisplayers.Length == 0)
			{
				this._uiStatus.Text = LanguageEngine.GetString ("No UI");
			}
			else
			{
				_uiStatus.Hide();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && !this._disposed )
			{
				this._disposed = true;
				this.ClearGUIDisplays();
			}
			EaselEvents.LanguageChange -= new EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
            base.Dispose( disposing );
		}

		public void AddGUIDisplayers(IUserInterface[] newDisplayers)
		{
			this.tempDisplayers = newDisplayers;
			
			// Clearing removes every child control, the status label included, and disposes the
			// previous UIs, so the label is added again just below.
			this.ClearGUIDisplays();		// Clear any existing displays first
			
			this.SuspendLayout();

			this.Controls.Add(_uiStatus);
			
			if (newDisplayers.Length == 0)
				_uiStatus.Text = LanguageEngine.GetString ("No UI");
			else
				_uiStatus.Hide();
			
			// For each displayer add the UI
			foreach(IUserInterface Displayer in newDisplayers)
			{
				// After the clear above, this only skips a displayer listed twice in
				// newDisplayers.
				if (!_ScreenBasedPlayers.Contains(Displayer))
				{
					Displayer.Activate += new EventHandler(GUI_Activate);
					Displayer.Deactivate += new EventHandler(displayer_Deactivate);
					this._ScreenBasedPlayers.Add(Displayer);
				
					// Each displayer must arrive without a UI; this control creates that UI, adds
					// it, and later disposes it in ClearGUIDisplays.
					if ( Displayer.UserInterface == null )
					{
						Displayer.CreateUserInterface();
						Displayer.UserInterface.Dock = DockStyle.Fill;
						this.Controls.Add(Displayer.UserInterface);
					}
					else
					{
						throw new Exception (string.Format ("The user interface has already been created for the object {0}", Displayer.Name));
					}				
				}
			}
			this.ResumeLayout();
		} // AddGUIDisplays()
		
		public void ClearGUIDisplays()
		{
			this.SuspendLayout();
			this.Controls.Clear();
			// remove this control as the parent of each gui
			foreach(IUserInterface Displayer in this._ScreenBasedPlayers)
			{
				Displayer.Activate -= new EventHandler(GUI_Activate);
				Displayer.Deactivate -= new EventHandler(displayer_Deactivate);				
				{
					if (Displayer.UserInterface != null)
					{
						((Control)Displayer.UserInterface).Dispose ();
					}
				}
			}
			this._viewStack.Clear();
			this._ScreenBasedPlayers.Clear();
			this.ResumeLayout();
		} // ClearGUIDisplays
		
		private void GUI_Activate(object sender, EventArgs e)
		{			
			try
			{
				this.SuspendLayout();
				IUserInterface iu = sender as IUserInterface;			

				iu.UserInterface.Show();
				iu.UserInterface.BringToFront();
				
				iu.VisibilityStatusChanged (true);

				//Add it to the stack
				if( this._viewStack.Contains(iu) ) 
				{
					this._viewStack.Remove(iu);	
				}
				// Removing the displayer first keeps one entry per displayer, so re-activation
				// simply moves it to the top.
				this._viewStack.Insert(0, iu);	//top of stack is at element 0

				foreach(IUserInterface item in this._ScreenBasedPlayers)
				{
					if( item != iu )
					{
						item.VisibilityStatusChanged (false);
						item.UserInterface.Hide();					
					}
				}
				this.ResumeLayout();
			}
			catch(Exception) {}
		} // GUI_Activate()

		private void displayer_Deactivate(object sender, System.EventArgs e)
		{
			this.SuspendLayout();
			//pop off stack
			IUserInterface iu = sender as IUserInterface;			
			if( this._viewStack.Contains(iu) ) this._viewStack.Remove(iu);
			if( this._viewStack.Count > 0 )
			{	
				// The new top is shown and then the sender is hidden; with an empty stack nothing
				// replaces the sender.
				IUserInterface u = (IUserInterface)(this._viewStack[0]);
				u.UserInterface.Show();
				u.VisibilityStatusChanged (true);			
			}
			iu.UserInterface.Hide();			
			iu.VisibilityStatusChanged (false);			
			this.ResumeLayout();
		} // displayer_Deactivate()
		
		public void RightMenuButtonPressed()
		{
			if(this._viewStack.Count>0)			// Enter Pressed
			{
				IUserInterface Renderer = (IUserInterface)(this._viewStack[0]);            

				// Only a UI implementing IUsesMenuButton receives the press; otherwise the press
				// is ignored.
				if(Renderer.UserInterface is IUsesMenuButton)
				{
					((IUsesMenuButton)Renderer.UserInterface).MenuButtonClicked();
				}
			}
		} // RightMenuButtonPressed()
	}
}
