using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;
using GartaFen.Location.Controls;
using GartaFen.EditorLib;
using GartaFen.Sections.Location.Controls;
using GartaFen.ScriptUtils;

namespace GartaFen.Location
{
	/// <summary>
	/// Script object that allows the map attached to a place to be shown to the user
	/// </summary>
	[Description("Script object that allows the map attached to a place to be shown to the user"), ProjectIconAttribute("mapdisplayer.gif", "mapdisplayer32.gif")]
	public class MapDisplayer : BaseScriptObject, ITools, IUserInterface
	{
		private UserMapViewControl	_userMapViewControl;
		private string				_currentPlaceName = "(none)";
		private Place				_currentPlace;
		private bool				_follow = true;
		private bool				_userControls = true;
		private float				_zoom = 1;
		private Handler				_onButtonPress;
		private string				_eventButtonText = "";

		/// <summary>
		/// Constructs a default instance of this object and sets up some event handlers
		/// </summary>
		public MapDisplayer() : base()
		{
			_onButtonPress = new Handler("OnButtonPress");
			_onButtonPress.Description = "Triggered when the Event Button is clicked. Set the EventButtonText property to a string to make the button appear";
			// Subscribed in every mode, but Dispose unsubscribes only in Edit and Run modes.
			MediascapeManager.Loaded	+= new MediascapeManager.MediascapeEventHandler(Script_Loaded);
		}
		private bool _disposed;
		public void Dispose()
		{
			if(!_disposed)
			{
				_disposed = true;
				if(MediascapeManager.EaselMode == ToolkitMode.Editor || MediascapeManager.EaselMode == ToolkitMode.Emulator)
				{
					MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(Script_Loaded);
					if(_userMapViewControl != null)
					{
						_userMapViewControl.EventButton_Clicked -= new EventHandler(EventButton_Clicked);
						_userMapViewControl.Dispose();
						_userMapViewControl = null;
					}
				}
			}
		}

		#region UserInterface creation

		/// <summary>
		/// The user interface control that will be used within a MediascapePlayer when this object becomes visible.
		/// </summary>
		[XmlIgnore]
			[Browsable(false)] 
			public Control UserInterface
		{
			get{return _userMapViewControl;}
		}
		/// <summary>
		/// Called by the MediascapeManager after the component has been constructed. Override this method to perform any initialization steps
		/// required for the user interface.
		/// </summary>
		[Browsable(false)] 
			public void CreateUserInterface()
		{
			if(_userMapViewControl == null)
			{
				_userMapViewControl = new UserMapViewControl();
				_userMapViewControl.EventButton_Clicked += new EventHandler(EventButton_Clicked);
				_userMapViewControl.EventButtonText = _eventButtonText;
				// The control takes the current button text, zoom-control, follow and zoom settings
				// when it is created, because the setters only forward values to a control that
				// already exists.
				_userMapViewControl.ShowZoomControls = UserControls;
				_userMapViewControl.Follow = _follow;
				_userMapViewControl.Zoom = _zoom;
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets or sets the handler attached to the On Button Press event. Set the EventButtonText to make the event button appear.
		/// </summary>
		[Browsable(false)]
		public Handler OnButtonPress
		{
			get{return _onButtonPress;}
			set
			{
				// Only the code is copied into the existing handler, so the handler object and its
				// description stay the same.
				_onButtonPress.Code = value.Code;
			}
		}
		/// <summary>
		/// The text to display on the event button. If blank, the event button is hidden
		/// </summary>
		[Category("Advanced")]
		[Description("The text to display on the event button. If blank, the event button is hidden")]
		[XmlAttribute]
		public string EventButtonText
		{
			get{return _eventButtonText;}
			set
			{
				_eventButtonText = value;
				if(_userMapViewControl != null && _userMapViewControl.EventButtonText != null)
				{
					_userMapViewControl.EventButtonText = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the default zoom level of the map. Max is 10. Min is 0.1
		/// </summary>
		[Category("Settings")]
		[Description("Gets or sets the default zoom level of the map. Max is 10. Min is 0.1")]
		[XmlAttribute]
		public float Zoom
		{
			get
			{
				// While the control exists its zoom is returned, which may differ from the stored
				// default after the user zooms.
				if(_userMapViewControl != null)
				{	
					return _userMapViewControl.Zoom;
				}
				return _zoom;
			}
			set
			{
				// Rounded to one decimal place first, then clamped: 0.04 becomes 0.0 and is raised
				// to MapZoomer.MinZoom; 3.46 becomes 3.5.
				_zoom = (float)decimal.Round((decimal)value, 1);
				if(_zoom < MapZoomer.MinZoom)
				{
					_zoom =  MapZoomer.MinZoom;
				}
				else if(_zoom > MapZoomer.MaxZoom)
				{
					_zoom = MapZoomer.MaxZoom;
				}
				if(_userMapViewControl != null)
				{
					try
					{
						_userMapViewControl.Zoom = _zoom;
					}
					catch(Exception)
					{
						Tracer.Error("MapDisplayer: Attempt to set zoom to an invalid value ({0})", _zoom);
					}
				}
			}
		}
		/// <summary>
		/// The name of the place whose map should be shown in the MapDisplayer
		/// </summary>
		[TypeConverter(typeof (PlaceConverter))]
		[Category("Basic")][XmlAttribute]
		[ScriptObjectReference]
		[Description("The name of the place whose map should be shown in the MapDisplayer")]
		public string PlaceName
		{
			get{return _currentPlaceName;}
			set
			{
				_currentPlaceName = value;
				// The name is kept even when no place of that name exists, so a later SetupPlace
				// can still find it.
				SetupPlace(value);
			}
		}

		/// <summary>
		/// Determines whether the zoom controls (Zoom In / Out / Home) are visible to the user. 
		/// If Follow is false, and ShowZoomControls is true, the user can also recenter the map by tapping on the screen
		/// </summary>
		[Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Settings")]
		[TypeConverter(typeof(BoolConverter))]
		[Description("Determines whether the zoom controls (Zoom In / Out / Home) are visible to the user. If Follow is false, and ShowZoomControls is true, the user can also recenter the map by tapping on the screen")]
		[XmlAttribute]
		public bool UserControls
		{
			get{return _userControls;}
			set
			{
				if(_userMapViewControl != null)
				{
					_userMapViewControl.ShowZoomControls = value;
				}
				_userControls = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the map automatically scrolls to keep the user's position on screen. 
		/// If Follow is true, and UserControls is true, the user cannot recenter the map by tapping on the screen
		/// </summary>
		[TypeConverter(typeof(BoolConverter))]
		[Description("Gets or sets a value indicating whether the map automatically scrolls to keep the user's position on screen. If Follow is true, and UserControls is true, the user cannot recenter the map by tapping on the screen")]
		[XmlAttribute]
		[Category("Settings")]
		[Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public bool Follow
		{
			get{return _follow;}
			set
			{
				if(_userMapViewControl != null)
				{
					_userMapViewControl.Follow = value;
				}
				_follow = value;
			}
		}
		#endregion
		private void SetupPlace(string value)
		{
			_currentPlace = ScriptObjectUtils.FindScriptObject(value, MediascapeManager.Mediascape) as Place;
			if(_currentPlace != null)
			{
				if(_userMapViewControl != null)
				{
					_userMapViewControl.Place = _currentPlace;
					try
					{
						// Reads Zoom, which returns the control's current zoom, so the user's zoom
						// is reapplied to the new place.
						_userMapViewControl.Zoom = Zoom;
					}
					catch(Exception)
					{
						Tracer.Error("MapDisplayer: Attempt to set zoom to an invalid value ({0})", _zoom);
					}
				}
				// Removed before it is added so that repeated setup, on load, on each show and on
				// each rename, never leaves two handlers on the same place.
				_currentPlace.PositionChanged -= new Place.PositionEventHandler(Place_PositionChanged);
				_currentPlace.PositionChanged += new Place.PositionEventHandler(Place_PositionChanged);
			}
			else
			{
				if(_userMapViewControl != null)
				{
					_userMapViewControl.Place = null;
				}
			}		
		}
		#region Events
		/// <summary>
		/// Fires when the MapDisplayer makes itself visible in the user interface
		/// </summary>
		public event EventHandler Activate;

		/// <summary>
		/// Fires when the MapDisplayer removes itself from the user interface
		/// </summary>
		public event EventHandler Deactivate;
		#endregion

		/// <summary>
		/// Called to notify the MapDisplayer whether it is visible or hidden. Users should not call this method.
		/// </summary>
		/// <param name="visible">true if this object is visible, false if it is hidden</param>
		[Browsable(false)]
		public void VisibilityStatusChanged(bool visible)
		{
			// The place is looked up again each time the map becomes visible, so it picks up
			// places added or renamed after loading.
			if(visible)
			{
				SetupPlace(_currentPlaceName);
			}
		}
		/// <summary>
		/// Makes the MapDisplayer visible in the user interface
		/// </summary>
		[Description("Makes the MapDisplayer visible in the user interface")]
		public void Show()
		{
			// UserInterface is null until CreateUserInterface has run, so calling this earlier
			// throws.
			UserInterface.Visible = true;
			if(Activate != null)
			{
				Activate(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Removes the MapDisplayer from the user interface
		/// </summary>
		[Description("Removes the MapDisplayer from the user interface")]
		public void Hide()
		{
			UserInterface.Visible = false;
			if(Deactivate != null)
			{
				Deactivate(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Zooms the map to a level where the whole image is visible.
		/// </summary>
		[Description("Zooms the map to a level where the whole image is visible.")]
		public void ZoomOutMax()
		{
			if(_userMapViewControl != null)
			{
				_userMapViewControl.Home();
			}
			EaselEvents.RefreshScriptObject(this);
		}
		/// <summary>
		/// Zooms the map to a level where the whole image is visible.
		/// </summary>
		[Browsable(false)]
		public void ShowAll()
		{
			ZoomOutMax();
		}

		private void Script_Loaded(Mediascape scape)
		{
			SetupPlace(_currentPlaceName);
		}
		private void EventButton_Clicked(object sender, EventArgs e)
		{
			_onButtonPress.Invoke(this);
		}

		private void Place_PositionChanged(Place place, double mapX, double mapY)
		{
			// Events from places other than the current one are ignored; this matters because
			// handlers attached to earlier places are not removed when the place changes.
			if(_userMapViewControl != null && place == _currentPlace)
			{
				_userMapViewControl.UserPositionChanged((float)mapX, (float)mapY);
			}
		}
	}
}
