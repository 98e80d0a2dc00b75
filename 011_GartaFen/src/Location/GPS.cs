/*
 * Wraps a GPS receiver as a script object. It subscribes to fix, status and movement events from a
 * shared parser and keeps the latest position, speed, heading, fix state and connection state. It
 * turns changes into script handler calls and .NET events. Positions go through RaiseOnLocation to
 * the OnLocation handler and then to each consumer in Items. Movement readings set the speed, then
 * pass the heading to FilterAngle, which hands it to UpdateHeading only when recent speeds and
 * angles agree. An emulator control, created on the first read of GadgetControl, feeds the same
 * fix, speed and angle paths; device events arrive only after Connect has subscribed to the
 * parser.
 */
using System;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using GartaFen.EditorLib.OrderedPropertyGrid;
using GartaFen.EditorLib;
using System.ComponentModel;
using GartaFen.Attributes.Type;

namespace GartaFen.Location 
{
	/// <summary>
	/// Description of GPS.
	/// </summary>
	[Description("Adds GPS (Global Positioning System) support to your application"), ProjectIconAttribute("gps.gif", "gps32.gif")]
	public class GPS : BaseScriptCollection, ISensor, IOrientationProvider, INeedsAdditionalTypes, IGadget, IComPort, INeedsDisposing
	{
		/// <summary>
		/// Parser that supplies fix, status and movement events; null until Connect finds one, and
		/// null again after Disconnect or Dispose.
		/// </summary>
		BaseGPS _gps;
		/// <summary>
		/// Set by RaiseOnLocation to the position's latitude and longitude strings joined by a
		/// comma; empty until the first reading.
		/// </summary>
		string _lastLocationString = "";
	
		/// <summary>
		/// Script handlers whose Description and Parameters are fixed in the constructor; the
		/// public setters replace only their Code.
		/// </summary>
		Handler _onGotFix;
		Handler _onLostFix;
		Handler _onLocation;
		
		/// <summary>
		/// Edge-detection flags: the status handlers compare incoming state with these, so fix and
		/// connection events fire once per change rather than on every report.
		/// </summary>
		bool _connected = false;
		bool _gotFix = false;
		
		double _latitude = 0.0;
		double _longitude = 0.0;
		int _angle = 0;
		/// <summary>
		/// Angle last passed to UpdateHeading; -1 lies outside the heading range, so the first
		/// accepted heading never matches it.
		/// </summary>
		int _lastAngleEvent = -1;
		/// <summary>
		/// The two previous raw headings, shifted by every FilterAngle call whether or not the
		/// heading was accepted.
		/// </summary>
		int _lastAngle = 0;
		int _lastButOneAngle = 0;
		Handler _onNewAngle;
		Direction _direction;
        BearingFilterMode _filter;
		
		/// <summary>
		/// Minimum speed, in the current units, that both the current and previous readings must
		/// reach before a heading is considered; these defaults equal what the Walking filter picks
		/// for miles per hour.
		/// </summary>
		double _speedFilter = 2.0;
		/// <summary>
		/// Largest change in degrees allowed between a new heading and each of the two earlier
		/// ones.
		/// </summary>
		int _angleFilter = 45;

		double _speed = 0.0;
		/// <summary>
		/// Speed from the previous movement reading; it is updated only in FilterAngle, after the
		/// speed event has been decided.
		/// </summary>
		double _lastSpeed = 0.0;
		Handler _onNewSpeed;
		SpeedUnits _speedUnits = SpeedUnits.MilesPerHour;
		
		// the emulator
		GPSEmulatorControl _EmulatorControl;
		/// <summary>
		/// Set in the constructor; reading GadgetControl there creates the emulator control, so the
		/// check succeeds once the control exists.
		/// </summary>
		bool _hasEmulator = false;

        public delegate void TimeFromGPSDelegate(DateTime universalTime);
        private bool _disposed;

		/// <summary>
		/// Creates a new GPS constraint
		/// </summary>
		public GPS() : base()
		{
			// Register licence key with GPS Tools
			GpsToolsLicence.LicenceSoftware();
			
			// Initialize handlers
			_onGotFix = new Handler("OnGotFix");
			_onGotFix.Description = "Triggered when the GPS system has gained a valid fix";
			
			_onLostFix = new Handler("OnLostFix");
			_onLostFix.Description = "Triggered when the GPS system loses a previously valid fix";
			
			_onLocation = new Handler("OnLocation");
			_onLocation.Description = "Triggered when the GPS has a new location reading";
			// Parameter order matters: RaiseOnLocation invokes this handler with latitude first,
			// then longitude.
			_onLocation.Parameters = new Handler.Parameter[2] {
				new Handler.Parameter("x", typeof(double), "The latitude of the new location in decimal degrees north"),
				new Handler.Parameter("y", typeof(double), "The longitude of the new location in decimal degrees east"),
			};
			
			_onNewAngle = new Handler("OnNewAngle");
			_onNewAngle.Description = "Called when the direction of travel of the GPS changes.";
			_onNewAngle.Parameters = new Handler.Parameter[2] {
				new Handler.Parameter("Angle", typeof(int), "The current direction of travel as an angle in degrees"),
				new Handler.Parameter("Facing", typeof(Direction), "The current direction of travel as a bearing.")
			};

			_onNewSpeed = new Handler("OnNewSpeed");
			_onNewSpeed.Description = "Called when the speed as measured by the GPS has changed. This will trigger regularly.";
			_onNewSpeed.Parameters = new Handler.Parameter[2] {
				new Handler.Parameter("Speed", typeof(double), "The current speed in whichever units are set"),
				new Handler.Parameter("Units", typeof(SpeedUnits), "The current units")
			};
			
			// internal emulator stuff
			if( GadgetControl != null )
				_hasEmulator = true;
				
			// In emulator mode no device reports NMEA status, so the object starts out connected.
			if (Core.MediascapeManager.EaselMode == ToolkitMode.Emulator)
				_connected = true;
			}

        [Browsable(false)]
        public void Dispose()
        {
            // The guard makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                _disposed = true;
                if (_gps != null)
                {
                    // Removing a newly created delegate works because C# delegates compare equal
                    // when they wrap the same method on the same instance.
                    _gps.OnGpsFix -= new GpsToolsNET.OnGpsFix(_gps_OnGpsFix);
                    _gps.OnComStatus -= new GpsToolsNET.OnComStatus(_gps_OnComStatus);
                    _gps.OnMovement -= new GpsToolsNET.OnMovement(_gps_OnMovement);
                    _gps = null;
                }

                if (_EmulatorControl != null)
                {
                    _EmulatorControl.OnGpsEmulatorAngleChanged -= new EventHandler(_EmulatorControl_OnGpsEmulatorAngleChanged);
                    _EmulatorControl.OnGpsEmulatorFixChanged -= new EventHandler(_EmulatorControl_OnGpsEmulatorFixChanged);
                    _EmulatorControl.OnGpsEmulatorSpeedChanged -= new EventHandler(_EmulatorControl_OnGpsEmulatorSpeedChanged);
                    // The control is disposed and the reference cleared, so a later read of
                    // GadgetControl would build a new one.
                    _EmulatorControl.Dispose();
                    _EmulatorControl = null;
                }
            }
        }

		#region Lifecycle
		/// <summary>
		/// Attempts to connect to the GPS device.  
		/// <b>Note:</b> Easel will automatically try to connect to the GPS device. You only need to use this function if the GPS gets disconnected (See <i>OnDisconnected</i> event)
		/// </summary>
		[Description("Attempts to connect to the GPS device.  \r\n<b>Note:</b> Easel will automatically try to connect to the GPS device. You only need to use this function if the GPS gets disconnected (See <i>OnDisconnected</i> event)")]
		public void Connect() 
		{
			// Subscribes only once, so calling again while a parser is held does nothing. If
			// PlayerObjectAccess has no parser yet, _gps stays null and a later call retries.
			// _connected is not set here; it turns true when the status handler sees valid NMEA.
			if (_gps == null) 
			{
				// Grab the GPS root object
				_gps = PlayerObjectAccess.BaseGPS;
				
				// Register event handlers
				if (_gps != null) {
					_gps.OnGpsFix += new GpsToolsNET.OnGpsFix(_gps_OnGpsFix);
					_gps.OnComStatus += new GpsToolsNET.OnComStatus(_gps_OnComStatus);
					_gps.OnMovement += new GpsToolsNET.OnMovement(_gps_OnMovement);
				}
			} 
		}
		
		/// <summary>
		/// Disconnects from the GPS device.
		/// </summary>
		[Description("Disconnects from the GPS device.")]
		public void Disconnect() 
		{
            // Clears the flag directly, without calling OnComDisconnected or raising
            // indicatorStatusChanged.
            _connected = false;
			if (_gps != null) {
				// Unregister event handlers
				_gps.OnGpsFix -= new GpsToolsNET.OnGpsFix(_gps_OnGpsFix);
				_gps.OnComStatus -= new GpsToolsNET.OnComStatus(_gps_OnComStatus);
				_gps.OnMovement -= new GpsToolsNET.OnMovement(_gps_OnMovement);
				_gps = null;
			}
			Tracer.VerboseDebug("Disconnected GPS");
		}
		#endregion

		#region Additional Type reporting interface
              
        [Browsable(false)]
        public Type[] GetAdditionalTypes()
        {
            // Types used by handler parameters and properties, reported through
            // INeedsAdditionalTypes.
            return new Type[] { 
                typeof(Direction),
                typeof(BearingFilterMode),
                typeof(SpeedUnits),
                typeof(DateTime)
            };
        }
		#endregion
		
		#region Handlers
        [Browsable(false)]
		public Handler OnGotFix
		{
			get {return _onGotFix;}
			// Copies only the script code into the existing handler, so its name, description and
			// parameters survive; a null value throws NullReferenceException.
			set { _onGotFix.Code = value.Code; }
		}
		
        [Browsable(false)]
        public Handler OnLostFix
		{
			get {return _onLostFix;}
			set { _onLostFix.Code = value.Code; }
		}
		
        [Browsable(false)]
        public Handler OnLocation
		{
			get {return _onLocation;}
			set { _onLocation.Code = value.Code; }
		}

        [Browsable(false)]
        public Handler OnNewAngle
        {
            get { return _onNewAngle; }
            set { _onNewAngle.Code = value.Code; }
        }

        [Browsable(false)]
        public Handler OnNewSpeed
        {
            get { return _onNewSpeed; }
            set { _onNewSpeed.Code = value.Code; }
        }
		#endregion

		#region Public properties
		
		/// <summary>
		/// Is the GPS device correctly connected to the host?  
        /// </summary>
		[Description("Is the GPS device correctly connected to the host?"),Category("Status: General"),
		TypeConverter(typeof(BoolConverter)),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor))]
		public bool Connected
		{
			// True once the status handler has seen valid NMEA, or from construction in emulator
			// mode.
			get { return _connected; }
		}
		
		/// <summary>
		/// Does the GPS have a valid fix?  
		/// </summary>
		[Description("Does the GPS have a valid fix (i.e. knows where it is)?"), Category("Status: General"),
		TypeConverter(typeof(BoolConverter)),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor))]
		public bool HasFix
		{
			get { return _gotFix; }
		}

		/// <summary>
		/// A string containing the latest location of the GPS receiver
		/// </summary>
		[Description("The last location read by the GPS in lat/long"),
		Category("Status: General")]
		public string Location
		{
			get { return _lastLocationString; }
		}

        /// <summary>
        /// Private access to the current parser; null when not connected.
        /// </summary>
        BaseGPS Parser
        {
            get { return _gps; }
        }
		#endregion
		
		#region Location consumers
		
        /// <summary>
        /// Serialized under the LocationConsumers element. RaiseOnLocation casts each item to
        /// ILocationConsumer, so an item of another type throws InvalidCastException during a
        /// location update.
        /// </summary>
        [Browsable(false), XmlElement("LocationConsumers")]
        public override NotifyArrayList Items {
			get { return base.Items; }
			set { base.Items = value; }
			}
		
        [Browsable(false), XmlIgnore]
        public override Type ItemType {
			// Reports ILocationConsumer as the item type, matching the cast in RaiseOnLocation.
			get { return typeof(ILocationConsumer); }
		}
		#endregion 

		#region Niners
        [Browsable(false), XmlIgnore]
		public int Port
		{
			// No serial port is exposed: the getter returns -1 and the setter discards the value.
			get { return -1; }
			set { }
		}
		#endregion
		
		#region Number of satellites
		[Description("The number of satellites the gps is actually using to work out it's location."),
        Category("Status: Quality")]
		public int satsInUse
		{
			get {
                // Read live from the parser rather than from a cached field; 0 when there is no
                // parser.
                if (_gps != null) 
                    return _gps.SatsInUse;
                else
                return 0;
				}
			}
		#endregion
		#region HDOP
		[Description("Horizontal Dilution of Precision. A crude measure of how acurate your GPS is being right now."),
        Category("Status: Quality")]
		public double HDOP
		{
			get { 
                // Returns 500.0 when there is no parser, otherwise the parser's current value.
                if (_gps != null) 
                    return _gps.HDOP;
                else
                return 500.0;
				}
			}
		#endregion
		#region Latitude
		[Description("The latitude of the last GPS reading."),
        Category("Location")]
		public double Latitude
		{
			// Updated only by RaiseOnLocation; 0.0 until the first position arrives.
			get{ return _latitude;}
		}
		#endregion
		#region Longitude
		[Description("The longitude of the last GPS reading."),
        Category("Location")]
		public double Longitude
		{
			get{ return _longitude;}
		}
		#endregion
		#region Bearing
		[Description("The bearing in which the GPS is moving (e.g. north, south)"), 
		Category("Status: Heading"), XmlIgnore,
		PropertyOrder(3)]
		public Direction Bearing
		{
			// Changes only in UpdateHeading, so it reflects the last accepted heading rather than
			// the last raw reading.
			get{ return _direction;}
		}
		#endregion
		#region Angle
		
		[Description("The angle in which the GPS is moving (in degrees)"), XmlIgnore,
		Category("Status: Heading"), PropertyOrder(2)]
		public int Angle
		{
			get{ return _angle;}
		}
		#endregion
		
        #region BearingFilter
        [Description("The filter used to reduce the number of incorrect heading events. There are different types of filter for users who are walking, driving etc."),
		Category("Settings"), XmlAttribute, PropertyOrder(1)]
        public BearingFilterMode BearingFilter
        {
            get { return _filter; }
            set
            {
                // Picks both thresholds for the current speed units. UnitsForSpeed converts
                // _speedFilter later, so the two properties can be set in either order.
                _filter = value;
                switch (_filter)
                {
                    case BearingFilterMode.NotFiltered:
                        // 361 exceeds any difference between two headings in 0..359, so the first
                        // angle test always passes, and a threshold of 0 passes any non-negative
                        // speed; only the repeat check against _lastAngleEvent remains.
                        _angleFilter = 361;
                        _speedFilter = 0;
                        break;
                    case BearingFilterMode.Walking:
                        _angleFilter = 45;
                        switch (_speedUnits)
                        {
                            // convert filter to tracker units
                            case SpeedUnits.MetersPerSecond:
                                // 2 mph expressed as 2 × 0.44704 = 0.89408 m/s and 2 × 1.609344 =
                                // 3.218688 km/h.
                                _speedFilter = 0.89408;
                                break;
                            case SpeedUnits.KilometersPerHour:
                                _speedFilter = 3.218688;
                                break;
                            case SpeedUnits.MilesPerHour:
                                _speedFilter = 2.0;
                                break;
                        }
                        break;
                    case BearingFilterMode.Driving:
                        _angleFilter = 90;
                        switch (_speedUnits)
                        {
                            // convert filter to tracker units
                            case SpeedUnits.MetersPerSecond:
                                // 8 mph expressed as 8 × 0.44704 = 3.57632 m/s and 8 × 1.609344 =
                                // 12.874752 km/h.
                                _speedFilter = 3.57632;
                                break;
                            case SpeedUnits.KilometersPerHour:
                                _speedFilter = 12.874752;
                                break;
                            case SpeedUnits.MilesPerHour:
                                _speedFilter = 8.0;
                                break;
                        }
                        break;
                }
            }
        }
        #endregion

		#region Heading
		
		[Description("Is the user is heading in a northerly direction? North, north east and north west are all northerly."),XmlIgnore,
		Category("Status: Heading"),
		TypeConverter(typeof(BoolConverter)),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor)),PropertyOrder(4)]
		public bool Northerly
		{
			get{
				// Derived from Bearing, so it changes only when a heading passes FilterAngle.
				return OrientationUtils.IsNortherly(Bearing);
			}
		}
		
		[Description("Is the user is heading in an easterly direction? East, north east and south east are all easterly."), XmlIgnore,
		Category("Status: Heading"),
		TypeConverter(typeof(BoolConverter)),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor)),PropertyOrder(5)]
		public bool Easterly
		{
			get{
				return OrientationUtils.IsEasterly(Bearing);	
			}
		}
		
		[Description("Is the user is heading in a southerly direction? South, south east and south west are all southerly."), XmlIgnore,
		Category("Status: Heading"),
		TypeConverter(typeof(BoolConverter)),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor)),PropertyOrder(6)]
		public bool Southerly
		{
			get{
				return OrientationUtils.IsSoutherly(Bearing);	
			}
		}
		
		[Description("Is the user is heading in a westerly direction? West, north west and south west are all westerly."), XmlIgnore,
		Category("Status: Heading"),
		TypeConverter(typeof(BoolConverter)),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor)),PropertyOrder(7)]
		public bool Westerly
		{
			get{
				return OrientationUtils.IsWesterly(Bearing);	
			}
		}
		#endregion
		
		#region Speed
        [Description("The users current speed, using the unit selected in the UnitsForSpeed property."),XmlIgnore,
		Category("Status: General")]
		public double Speed
		{
			// In the units of UnitsForSpeed; set by movement readings or by the emulator speed
			// control.
			get{ return _speed;}
		}

        [Description("Sets the units for the speed."), XmlAttribute,
		Category("Settings")]
		public SpeedUnits UnitsForSpeed
		{
			get{ return _speedUnits; }
			set
			{
                // Rescales the current speed, previous speed and speed threshold so that each
                // keeps the same physical meaning. Example: 10 m/s to km/h gives 10 / 0.277777778
                // ≈ 36, and 2 mph to km/h gives 2 × 1.609344 = 3.218688.
                if (_speedUnits != value)
                {
                    switch (value)
                    {
                        case SpeedUnits.KilometersPerHour:
                            if (_speedUnits == SpeedUnits.MetersPerSecond)
                            {
                                // 1 km/h is 0.277777778 m/s, so dividing converts m/s to km/h.
                                _speed /= 0.277777778;
                                _lastSpeed /= 0.277777778;
                                _speedFilter /= 0.277777778;
                            }
                            else
                            {
                                // mph to kmh
                                _speed *= 1.609344;
                                _lastSpeed *= 1.609344;
                                _speedFilter *= 1.609344;
                            }
                            break;

                        case SpeedUnits.MilesPerHour:
                            if (_speedUnits == SpeedUnits.MetersPerSecond)
                            {
                                // 1 mph is 0.44704 m/s, so dividing converts m/s to mph.
                                _speed /= 0.44704;
                                _lastSpeed /= 0.44704;
                                _speedFilter /= 0.44704;
                            }
                            else
                            {
                                // kmh to mph
                                _speed /= 1.609344;
                                _lastSpeed /= 1.609344;
                                _speedFilter /= 1.609344;
                            }

                            break;
                        case SpeedUnits.MetersPerSecond:
                            if (_speedUnits == SpeedUnits.MilesPerHour)
                            {
                                _speed *= 0.44704;
                                _lastSpeed *= 0.44704;
                                _speedFilter *= 0.44704;
                            }
                            else
                            {
                                // The source unit here is km/h, since mph is handled above and
                                // equal units never reach the switch.
                                _speed *= 0.277777778;
                                _lastSpeed *= 0.277777778;
                                _speedFilter *= 0.277777778;
                            }
                            break;
                    }

				    _speedUnits = value;
				    // Reading GadgetControl creates the emulator control if needed, so the
				    // assignment has a target and the emulator shows the same units.
				    if( GadgetControl != null )
					    _EmulatorControl.SpeedUnits = _speedUnits;
                }
			}
		}
		#endregion

        #region Time / Date
        [Description("The time and date from the GPS, or all zeros if it hasn't read the time yet. Zero dates and real times are possible. Always in UTC time.")]
        public DateTime UtcTimeFromGps
        {
            get
            {
                // Returns DateTime.MinValue when there is no parser.
                if( _gps != null)
                    return _gps.UtcTimeFromGps;
                else
                return DateTime.MinValue;
            }
        }

        #endregion

		#region Delegates
		void _gps_OnGpsFix(GpsToolsNET.GpsFix fix)
		{
			// Device fixes follow the same path as any external caller of RaiseOnLocation.
			RaiseOnLocation(fix.Position);
		}

        [Browsable(false)]
        public void RaiseOnLocation(GpsToolsNET.Position position)
        {
            // The position and string are stored before anything is invoked, so script code and
            // consumers reading Latitude, Longitude or Location see the new values. The script
            // handler runs first, then the consumers in collection order.
            _latitude = position.Latitude;
            _longitude = position.Longitude;
            _lastLocationString = position.LatitudeString( 0 ) + "," + position.LongitudeString( 0 );
            _onLocation.Invoke(this, new object[] { position.Latitude, position.Longitude });

            foreach (ILocationConsumer consumer in Items)
            {
                consumer.UpdateLocation(position.Latitude, position.Longitude);
            }
        }

		void _gps_OnComStatus(GpsToolsNET.ComStatus objComStatus)
		{
			// Do we have a valid fix for the first time?
			if(objComStatus.ValidFix) {
				// Fires only on the transition. OnGpsGotFix runs before _gotFix becomes true, so
				// an override reading HasFix inside it still sees false.
				if(!_gotFix) {
					OnGpsGotFix();
					_gotFix = true;
					FireIndicatorStatus();
				}
			} else {
				// Did we have a fix earlier?
				if(_gotFix) {
					// Likewise, OnGpsLostFix still sees HasFix as true.
					OnGpsLostFix();
					_gotFix = false;
					FireIndicatorStatus();
				}
			}

			// Are we connected for the first time?
			if(objComStatus.ValidNmea) {
				// Unlike the fix flag, this flag is set before OnComConnected, so overrides
				// already see Connected as true. Because fix and connection are checked
				// separately, one status report can raise indicatorStatusChanged twice.
				if(!_connected) {
					_connected = true;
					OnComConnected();
					FireIndicatorStatus();
				}
			} else {
				// Were we connected before?
				if(_connected) {
					_connected = false;
					OnComDisconnected();
					FireIndicatorStatus();
				}
			}
		}


		void _gps_OnMovement(GpsToolsNET.Movement movement)
		{
			// Asks the parser for the speed, passing the SpeedUnits value plus one as a short.
			_speed = movement.Speed((short)((int)_speedUnits + 1));
			int angle;
			
			// Compared with _lastSpeed before FilterAngle overwrites it, so the event fires on any
			// change from the previous reading, however small.
			if (_speed != _lastSpeed)
			{
				_onNewSpeed.Invoke(this,new object[] {_speed, _speedUnits});
			}
			// The heading is truncated to whole degrees before filtering.
			angle = (int)movement.Heading;
			FilterAngle(angle);
		}
		#endregion
		
		void FireIndicatorStatus()
		{
			// Raised after each fix or connection change so that listeners can refresh.
			if (indicatorStatusChanged != null) indicatorStatusChanged(this, EventArgs.Empty);
		}

		#region Filters
		void FilterAngle(int angle)
		{
			// Both the current and previous speeds must reach the threshold, so a heading is
			// considered only after two consecutive readings at or above it. Example, walking in
			// mph: speeds of 1.5 then 2.5 skip the angle checks on the second reading.
			if (_speed >= _speedFilter && _lastSpeed >= _speedFilter)
			{
				// Filter out bad angle readings
				if (Math.Abs(_lastAngle - angle) < _angleFilter && Math.Abs(_lastButOneAngle - angle) < _angleFilter && angle != _lastAngleEvent)
				{
					// Accepted when within _angleFilter of both earlier headings. Example with
					// filter 45: earlier headings 10 and 20 and a new 30 give differences 20 and
					// 10, both under 45, so 30 becomes the heading unless it was the last one
					// announced.
					UpdateHeading(angle);
				}
				else if (Math.Abs(_lastAngle - angle) > (360-_angleFilter) && Math.Abs(_lastButOneAngle - angle) > (360-_angleFilter) && angle != _lastAngleEvent)
				{			
					// Wrap-around case across north: earlier headings 355 and 350 and a new 5 give
					// differences 350 and 345, both above 360 − 45 = 315, so 5 is accepted.
					UpdateHeading(angle);
				}					
			}
			// The history shifts on every call, including rejected and slow readings, so an
			// outlier stays in it for the next two calls and can cause them to be rejected.
			_lastButOneAngle = _lastAngle;
			_lastAngle = angle;
			_lastSpeed = _speed;
			
		}
		#endregion
		
		#region Protected methods
		/// <summary>
		/// Called when a connection to the GPS device is ready. You can override this in subclasses.
		/// </summary>
		protected virtual void OnComConnected() {
			// Only logs; subclasses add behaviour by overriding.
			Tracer.Information("GPS: Connected");
		}
	
		
		/// <summary>
		/// Called when the GPS device is disconnected. You can override this in subclasses.
		/// </summary>
		protected virtual void OnComDisconnected() 
		{
			Tracer.Information("GPS: Disconnected");
		}
		
		/// <summary>
		/// Called when the GPS gets a valid connection to the satellite. You can override this in subclasses.
		/// </summary>
		protected virtual void OnGpsGotFix() {
			// Logs, then invokes the OnGotFix script handler with no arguments; an override that
			// skips the base call also skips the handler.
			Tracer.Information("GPS: Got Fix");
			// Raise our own event
			_onGotFix.Invoke(this, new object[0]);
		}
		
		/// <summary>
		/// Called when the GPS loses signal (e.g. because the device is moved indoors). You can override this in subclasses.
		/// </summary>
		protected virtual void OnGpsLostFix()
		{
			Tracer.Information("GPS: Lost Fix");
			// Raise our own event
			_onLostFix.Invoke(this, new object[0]);
		}
		#endregion
		
		// SHOULD keep this as an internal method.
		internal void UpdateHeading(int newAngle)
		{
			Direction tempDir;
			// The direction comes from the raw angle via OrientationUtils. _lastAngleEvent records
			// the angle so that FilterAngle will not announce the same angle twice in a row.
			tempDir = OrientationUtils.angleToDirection(newAngle);
			_angle = newAngle;
			_lastAngleEvent = newAngle;
			_direction = tempDir;
			
			// our event
			if (OrientationChanged != null) OrientationChanged(newAngle);
			// user event
			_onNewAngle.Invoke(this, new object[] {_angle, _direction});
		}

		#region IOrientationProvider Members

		/// <summary>
		/// Raised by UpdateHeading with the accepted angle, before the OnNewAngle script handler
		/// runs.
		/// </summary>
		public event OrientationUtils.OrientationChangedDelegate OrientationChanged;

		#endregion

		#region IComPort Members
		/// <summary>
		/// Raised only through FireIndicatorStatus.
		/// </summary>
		public event EventHandler indicatorStatusChanged;
		#endregion

		#region Emulator

        [Browsable(false)]
        public Control GadgetControl
		{
			get
			{
				// Created lazily once; later reads return the same control with its event
				// subscriptions.
				if( _EmulatorControl == null)
				{
					_EmulatorControl = new GPSEmulatorControl();
					_EmulatorControl.SpeedUnits = _speedUnits;
					_EmulatorControl.OnGpsEmulatorAngleChanged += new EventHandler(_EmulatorControl_OnGpsEmulatorAngleChanged);
					_EmulatorControl.OnGpsEmulatorFixChanged += new EventHandler(_EmulatorControl_OnGpsEmulatorFixChanged);
					_EmulatorControl.OnGpsEmulatorSpeedChanged += new EventHandler(_EmulatorControl_OnGpsEmulatorSpeedChanged);
				}
				return _EmulatorControl;
			}
		}
		
		// events
		private void _EmulatorControl_OnGpsEmulatorAngleChanged(object sender, EventArgs e)
		{
			// Emulator angles pass through the same filter as device headings, so they are judged
			// against the current speed threshold and angle history.
			FilterAngle(_EmulatorControl.Angle);
			EaselEvents.RefreshScriptObject(this);
		}
		
		private void _EmulatorControl_OnGpsEmulatorFixChanged(object sender, EventArgs e)
		{
			// Unlike the device path, _gotFix is set before OnGpsGotFix, so overrides here already
			// see HasFix as true.
			if( _EmulatorControl.HasFix == true && _gotFix == false)
			{
				_gotFix = true;
				OnGpsGotFix();
				FireIndicatorStatus();
			}
			if (_EmulatorControl.HasFix == false && _gotFix == true)
			{
				_gotFix = false;
				OnGpsLostFix();
				FireIndicatorStatus();			
			}
			// Refreshes the script object whether or not the fix state changed.
			EaselEvents.RefreshScriptObject(this);
		}

		private void _EmulatorControl_OnGpsEmulatorSpeedChanged(object sender, EventArgs e)
		{
			// Compared with _lastSpeed, which only FilterAngle updates, so repeated emulator speed
			// changes are all measured against the last filtered reading.
			if( _EmulatorControl.Speed != _lastSpeed)
			{
				_speed = _EmulatorControl.Speed;
				_onNewSpeed.Invoke(this,new object[] {_speed, _speedUnits});
			}
			EaselEvents.RefreshScriptObject(this);
		}

		#endregion
	}
}
