/*
 * A base collection for Flash movies that all share one Flash ActiveX control, created lazily by
 * the nested FlashObject and shown in each collection's own panel once CreateUserInterface has
 * run. Play loads a movie only when its path differs from the last one loaded here, or when
 * another collection last played on the control. Otherwise it resumes the current movie.
 * FlashObject.owner records which collection played last, and MovieObject records which movie, so
 * Pause and Stop act only for the movie that is playing. If the control can't be created, a
 * placeholder label fills the panel. Dispose detaches the handlers, stops and clears the control
 * and hides the panel.
 */
using System;
using System.Collections.Generic;
using System.Text;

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
	public abstract class BaseFlashMovies : BaseScriptCollection, IGroupCollection, IMedia, IUserInterface
	{
		
		// DISPOSE
		public virtual void Dispose()
		{
			// The guard makes repeated Dispose calls do nothing.
			if(_disposed) return;
			_disposed = true;
			
			if (_flash != null)
			{
				_flash.FSCommand -= new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(Flash_FSCommand);
				_flash.OnReadyStateChange -= new AxShockwaveFlashObjects._IShockwaveFlashEvents_OnReadyStateChangeEventHandler(Flash_OnReadyStateChange);
				_flash.OnProgress -= new AxShockwaveFlashObjects._IShockwaveFlashEvents_OnProgressEventHandler(this.Flash_OnProgress);
				// Errors from the control are ignored so that the rest of Dispose still runs:
				// unsubscribing the language event, hiding the panel and clearing the events.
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
        
			EaselEvents.LanguageChange -= new EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);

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
		public Control UserInterface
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
					// Every collection gets the same static control. Adding it to this panel moves
					// it out of any other panel, because a WinForms control has one parent.
					_flash = FlashObject.GetInstance();

					_flash.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(Flash_FSCommand); 
					_flash.OnReadyStateChange += new AxShockwaveFlashObjects._IShockwaveFlashEvents_OnReadyStateChangeEventHandler(Flash_OnReadyStateChange);
					_flash.OnProgress +=  new AxShockwaveFlashObjects._IShockwaveFlashEvents_OnProgressEventHandler(Flash_OnProgress);

					EaselEvents.LanguageChange +=  new EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);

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

					// The label is created once and fills the panel with the error message.
					if(_placeholder == null)
					{
						_placeholder = new Label();
						_placeholder.Text = "Couldn't load flash. " + ex.Message;
						_placeholder.Size = new System.Drawing.Size(200,200);
						_placeholder.BackColor = System.Drawing.Color.White;
						_placeholder.ForeColor = System.Drawing.Color.Black;
						_placeholder.Dock = System.Windows.Forms.DockStyle.Fill;
						_flashPanel.Controls.Add(_placeholder);
					}
				}
			}
		}

		private void CreateFlashActiveX()
		{
		}
		#endregion


		#region INTERFACE 

		public event EventHandler Activate;

		public event EventHandler Deactivate;
		#endregion

		#region INTERFACE
		protected AxShockwaveFlash _flash;
		private Label _placeholder;


		[Browsable(false)]
		public void VisibilityStatusChanged(bool visible)
		{
		}

		/// <summary>
		/// Path of the movie this collection last loaded; Play compares it with the requested path
		/// to choose between reloading and resuming.
		/// </summary>
		private string _movie = "";

		#endregion

		#region BAR3_SPECIFIC


		/// <summary>
		/// Kept even while no control exists, so Play can apply it after each load.
		/// </summary>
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
						// The enum value is passed as the control's integer scale mode. An
						// InvalidActiveXStateException, raised while the control isn't created
						// yet, is ignored; other errors are logged.
						_flash.ScaleMode = ((int)value);
					}
					catch(AxHost.InvalidActiveXStateException){}
					catch(Exception ex) {Tracer.Error("Can't set scale mode of flash movie: {0}",ex.Message);}
				}
			}
		}

		#endregion

		#region DELEGATES
		#endregion

		#region PROPERTIES

		#region FLASH_OBJECT
		[Browsable(false)]
		internal AxShockwaveFlash FlashActiveX
		{
			get	{	if(_flash!=null)return _flash; else return null;}
		}

		/// <summary>
		/// The movie last started through Play; Pause and Stop act only when they are given this
		/// same object.
		/// </summary>
		internal BaseFlashMovie MovieObject
		{
			set{_currentFlashMovie = value;}
			get{return _currentFlashMovie;}
		}

		[Browsable(false)]
		public abstract override Type ItemType
		{
			get;
		}

		public abstract Type GroupType
		{
			get;
		}

		protected BaseFlashMovie _currentFlashMovie;
		#endregion

		#endregion

		#region INTERFACE

		[Description("Ensures this object is visible on the screen")]
		public void Show()
		{
			OnActivate();
		}

		[Description("Hides this object from the screen")]
		public void Hide()
		{
			OnDeactivate();
		}

		internal virtual void Play(string moviePath, BaseFlashMovie movie)
		{
			// Example: the same path and the same owner call Play on the control to resume. The
			// same path after another collection took the control reloads the movie, because its
			// movie has replaced this one.
			if(_movie != moviePath || FlashObject.owner != this)//new file
			{
				// The previous movie object is stopped before it is replaced, so it no longer
				// counts as the current movie.
				if(MovieObject!=null) MovieObject.Stop();

				_movie = moviePath;
				FlashObject.owner = this;

				_flashPanel.Visible = true;
				if(_flash!=null)
				{				
					try
					{
						_flash.Rewind();
						// Level 0 is the main movie level, so this replaces whatever the shared
						// control was showing.
						_flash.LoadMovie(0,_movie);
						_flash.Loop = false;
						_flash.Menu = false;
					}
					catch(Exception e)
					{
						Tracer.Error(e.ToString());
					}
				}
					
				MovieObject = movie;

				if(this.FlashActiveX!=null)
				{
					try
					{
						// The scale mode is applied again after loading, because the shared
						// control may still carry another collection's mode.
						FlashActiveX.ScaleMode = (int)_scaleMode;
					}
					catch(AxHost.InvalidActiveXStateException){}
					catch(Exception ex) {Tracer.Error("Can't set scale mode of flash movie: {0}",ex.Message);}
				}

				// Activate is raised only when a movie is loaded, not when the current one
				// resumes.
				if(Activate!=null)
				{
					Activate(this,new System.EventArgs());
				}
			}
			else if(FlashActiveX!=null)
			{
				FlashActiveX.Play();
			}
		}

		internal virtual void Pause(BaseFlashMovie movie)
		{
			// A movie that is not the current one can't pause another movie's playback on the
			// shared control.
			if(movie==MovieObject&&(FlashActiveX!=null))FlashActiveX.StopPlay();
		}

		internal void Stop(BaseFlashMovie movie)
		{
			if (movie == MovieObject && FlashActiveX != null)
			{
				// The movie is rewound before stopping, so a later Play with the same path resumes
				// from the first frame.
				FlashActiveX.Rewind();
				FlashActiveX.Stop();
			}
		}

		#endregion

		#region DELEGATE_EVENT_HANDLERS

		protected virtual void Flash_OnProgress(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_OnProgressEvent e)
		{
			
		}

		protected virtual void Flash_OnReadyStateChange(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_OnReadyStateChangeEvent e)
		{
		}

		protected virtual void Flash_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
		{
		}
		#endregion

		/// <summary>
		/// A static holder: one control for the whole process, and owner is the collection that
		/// last loaded a movie on it.
		/// </summary>
		private abstract class FlashObject
		{
			public static AxShockwaveFlash flash;
			public static BaseFlashMovies owner;
			
			public static AxShockwaveFlash GetInstance()
			{
				if(flash==null) flash = new AxShockwaveFlash();
				return flash;
			}
		}

		/// <summary>
		/// Only the placeholder text changes, to its localized string; nothing happens when the
		/// control loaded.
		/// </summary>
		void EaselEvents_LanguageChanged()
		{					   
			if (_placeholder != null)
			{
				_placeholder.Text = LanguageEngine.GetString("Flash not installed");
			}
		}

		/// <summary>
		/// Hide and Show go through these methods; each raises its event only when it has
		/// subscribers.
		/// </summary>
		internal void OnDeactivate()
		{
			if(Deactivate!=null)
			{
				Deactivate(this,new System.EventArgs());
			}
		}

		internal void OnActivate()
		{
			if(Activate!=null)
			{
				Activate(this,new System.EventArgs());
			}
		}


	}
}
