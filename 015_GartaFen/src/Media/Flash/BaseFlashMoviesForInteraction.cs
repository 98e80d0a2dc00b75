/*
 * A base collection for Flash movies in which each instance creates its own Flash ActiveX control
 * in its own panel, so collections don't share playback. Play always rewinds and reloads the given
 * path, applies the stored scale mode and raises Activate, with no tracking of the current movie
 * or owner. CreateUserInterface must run before Play, which uses the panel. A placeholder label
 * with localized text replaces the control when it can't be created. Only the FSCommand event is
 * wired, and Dispose unhooks it, stops and clears the control and hides the panel.
 */
using System;
using System.Collections.Generic;

using AxShockwaveFlashObjects;
using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using System.Runtime.CompilerServices;

using System.ComponentModel ;
using System.Drawing ;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace GartaFen.Media.Flash
{
	public abstract class BaseFlashMoviesForInteraction : BaseScriptCollection, IGroupCollection, IMedia
	{
		protected AxShockwaveFlash _flash;
		private Label _placeholder;
		
		// DISPOSE
		public virtual void Dispose()
		{
			// The guard makes repeated Dispose calls do nothing.
			if(_disposed) return;
			_disposed = true;
			
			if (_flash != null)
			{
				_flash.FSCommand -= new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(Flash_FSCommand); 
				try 
				{
					_flash.Stop();
					_flash.Movie = "";
					_flash.Visible = false;
					this._flashPanel.Controls.Remove(_flash);
				}
				catch(Exception){}
				_flash = null;
			}

			if (_flashPanel != null)
			{
				_flashPanel.Visible = false;
			}

            this.Activate = null;
            this.Deactivate = null;
		}
		private bool _disposed = false;

		#region USER_INTERFACE
		private Panel _flashPanel;
		[Browsable(false)]
		public System.Windows.Forms.Control UserInterface
		{
			get	{	return _flashPanel;	}
		}

		[Browsable(false)]
		public void CreateUserInterface()
		{
			_flashPanel = new Panel();

			if(_flash == null)
			{
				try
				{
					// A control of its own per instance, so one collection loading a movie doesn't
					// replace another collection's movie.
					_flash = new AxShockwaveFlash();

					_flash.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(Flash_FSCommand); 

					_flash.Visible = true;
					_flashPanel.Controls.Add(_flash);
					_flash.Dock = DockStyle.Fill;
					// The panel starts hidden; Play makes it visible.
					_flashPanel.Visible = false;
				}
				catch(Exception ex)
				{
					Tracer.Error("Flash player not installed. Please download and install it on this device");
					Tracer.Debug("Message: {0}",ex.Message);
					
					if(_flash != null)
					{
						_flash.Dispose();
						_flash = null;
					}

					// The label is created once and fills the panel in place of the control.
					if(_placeholder == null)
					{
						_placeholder = new Label();
						_placeholder.Text = LanguageEngine.GetString("Flash not installed");
						_placeholder.Size = new System.Drawing.Size(200,200);
						_placeholder.BackColor = System.Drawing.Color.White;
						_placeholder.ForeColor = System.Drawing.Color.Black;
						_placeholder.Dock = System.Windows.Forms.DockStyle.Fill;
						_flashPanel.Controls.Add(_placeholder);
					}
				}
			}
		}
		#endregion

		#region INTERFACE 

		public event EventHandler Activate;

		public event EventHandler Deactivate;
		#endregion

		
		private ScaleModes _scaleMode = ScaleModes.noScale;
		[Description("Determines the scaling mode of the flash movie. i.e. how it is scaled to fit the flash player window")]
		[XmlAttribute]
		public virtual ScaleModes ScaleMode
		{
			get{return _scaleMode;}
			set 
			{
				_scaleMode = value;
				if(_flash!=null)
				{
					try
					{
						_flash.ScaleMode = ((int)value);
					}
					catch(AxHost.InvalidActiveXStateException){}
					catch(Exception ex) 
					{
						Tracer.Error("Can't set scale mode of flash movie: {0}",ex.Message);
					}
				}
			}
		}

		[Description("Ensures this object is visible on the screen")]
		public void Show()
		{
			// Show only raises Activate; it doesn't change the panel's visibility itself.
			if(Activate==null)return;
			Activate(this,new System.EventArgs());
		}

		[Description("Hides this object from the screen")]
		public void Hide()
		{
			if(Deactivate==null)return;
			Deactivate(this,new System.EventArgs());
		}

		[Browsable(false)]
		public void VisibilityStatusChanged(bool visible)
		{
		}

		#region DELEGATES
		#endregion

		#region PROPERTIES

		#region FLASH_OBJECT
		[Browsable(false)]
		public abstract override Type ItemType
		{
			get;
		}

		public abstract Type GroupType
		{
			get;
		}

		/// <summary>
		/// The panel is dereferenced without a check, so calling Play before CreateUserInterface
		/// throws a NullReferenceException.
		/// </summary>
		internal virtual void Play(string moviePath, BaseFlashMovie movie)
		{
			_flashPanel.Visible = true;
			if(_flash!=null)
			{				
				try
				{
					// The movie is rewound and reloaded on every call, even with the same path, so
					// each Play starts the movie from the beginning.
					_flash.Rewind();
					_flash.LoadMovie(0,moviePath);
					_flash.Loop = false;
					_flash.Menu = false;
					// Here an InvalidActiveXStateException falls to the general catch and is
					// logged, unlike in the ScaleMode setter.
					_flash.ScaleMode = (int)_scaleMode;
				}
				catch(Exception e)
				{
					Tracer.Error(e.ToString());
				}
			}

			// Activate is raised even when no control exists, so listeners still learn that this
			// object wants to be shown.
			if(Activate!=null)
			{
				Activate(this,new System.EventArgs());
			}
		}

		#endregion

		#endregion

		#region DELEGATE_EVENT_HANDLERS

		protected virtual void Flash_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
		{
		}
		#endregion
	}
}
