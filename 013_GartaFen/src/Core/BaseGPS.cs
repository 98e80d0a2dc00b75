using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using GpsToolsNET;
using GartaFen.Core.Hardware;

namespace GartaFen.Core
{
    /// <summary>
    /// Owns one NmeaParser and drives it through states NotConnected, NoFix and HasFix. It cycles
    /// through _baudRates on a timer until NMEA arrives or every rate has failed.
    /// </summary>
    public class BaseGPS
    {
        /// <summary>
        /// Function codes passed to EventModify. They must keep the coredll values for reset and
        /// set.
        /// </summary>
        private static readonly uint EVENT_RESET = 2;
        private static readonly uint EVENT_SET = 3;

        // The amount of time to wait before trying another baud rate, in milliseconds.
        private static readonly int _gpsConnectionTimeout = 15000;

        // The baud rates to iterate through until a connection is made.
        private static readonly int[] _baudRates = { 4800, 9600, 19200 };

        private NmeaParser _gps;

        private GpsState _state = GpsState.NotConnected;
        private bool _enabled = false;
        private int _port = -1;
        private System.Windows.Forms.Timer _timeoutTimer;

        private int _satsInUse;
        private decimal _HDOP = 100;
        private List<GpsSatInfo> _detailedInfo = new List<GpsSatInfo>();
        private List<int> _satsUsedForPos = new List<int>(12);

        private int _numberOfSentences = 0;
        private ComStatus _gotFixComStatus;
        private int _currentBaudIndex;
        private double _lat;
        private double _lon;

        public event EventHandler OnStateChanged;
        public event EventHandler OnConnectionAttemptFailed;
        public event EventHandler OnNumberOfSatellitesChanged;
        public event EventHandler OnDetailedInfo;
        public event OnComStatus OnComStatus;
        public event OnGpsFix OnGpsFix;
        public event OnMovement OnMovement;
        public event EventHandler OnNewLocation;

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int WaitForSingleObject(System.IntPtr Handle, int  Wait);
        /// <summary>
        /// Auto-reset event, created unsignalled. It is set once port setup ends, so a waiting
        /// StartSplashTimer wakes without showing the wait screen.
        /// </summary>
        private IntPtr _PortEnabledEvent = CreateEvent(IntPtr.Zero, false, false, "PortEnabledEvent");
        [DllImport("coredll.dll")]
        static extern System.IntPtr CreateEvent(System.IntPtr lpEventAttributes, bool bManualReset, bool bIntialState, string lpName);
        [DllImport("coredll")]
        static extern bool EventModify(System.IntPtr hEvent, uint func);

        private string _timeFromGPS = "";
        private string _datefromZDA = "";
        private DateTime _LastTimeReading = DateTime.Now;

        public delegate void MethodInvoker();
        public event MethodInvoker OnWaitingForPort_CrossThread;

        public BaseGPS()
        {
            _gps = new NmeaParser();
            _gps.Parent = GartaFen.Core.Hardware.MainThreadControl.Instance.Control;
            // Stays 0 until RealConnect assigns a rate from _baudRates.
            _gps.BaudRate = 0;

            _gps.OnComStatus += new OnComStatus(_gps_OnComStatus);
            _gps.Generic += new Generic(_gps_Generic);
            _gps.OnGpsFix += new OnGpsFix(_gps_OnGpsFix);
            _gps.OnMovement += new OnMovement(_gps_OnMovement);

            GpsToolsLicence.LicenceSoftware();
        }

        ~BaseGPS()
        {
            Dispose();
        }

        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                // Changing the port while connected or connecting reconnects on the new port from
                // the first baud rate. Otherwise the value is only stored and nothing is opened.
                if (_port != value && this.State != GpsState.NotConnected)
                {
                    this.Disconnect();
                    _port = value;
                    Connect();
                }
                else
                {
                    _port = value;
                }
            }
        }

        public GpsState State
        {
            get
            {
                return _state;
            }
        }

        public int SatsInUse
        {
            get { return _satsInUse; }
        }

        public double HDOP
        {
            get
            {
                // Without a fix, a fixed poor value is returned instead of the last parsed HDOP,
                // which may be stale.
                if (State != GpsState.HasFix)
                {
                    return 500.0;
                }
                else
                {
                    return (double)_HDOP;
                }
            }
        }

        public List<GpsSatInfo> DetailedInfo
        {
            get { return _detailedInfo; }
        }

        public List<int> satsUsedForPos
        {
            get { return _satsUsedForPos; }
        }

        public double lon
        {
            get { return _lon; }
        }

        public double lat
        {
            get { return _lat; }
        }

        /// <summary>
        /// The UTC time of the last reading coming over the air, advanced by the time elapsed since
        /// that reading so the unit always knows the time.
        /// </summary>
        public DateTime UtcTimeFromGps
        {
            get
            {
                // Time comes from field 1 of the last ZDA or GGA as hhmmss. Example: "171102.413"
                // read 30 s ago gives 17:11:32, and fractions are dropped. The string must have at
                // least six characters, or Substring throws. Without a ZDA the date stays at
                // DateTime.MinValue's day, month and year.
                if (_timeFromGPS != "")
                {
                    DateTime retVal = DateTime.MinValue;
                    int tYear = retVal.Year, tMonth = retVal.Month, tDay = retVal.Day, tHour = retVal.Hour, tMinute = retVal.Minute, tSecond = retVal.Second;
                    if (_datefromZDA != "")
                    {
                        // Always three parts, because _gps_Generic builds this as day,month,year.
                        string[] SplitString = _datefromZDA.Split(',');
                        tDay = TryToParseInt(SplitString[0], tDay);
                        tMonth = TryToParseInt(SplitString[1], tMonth);
                        tYear = TryToParseInt(SplitString[2], tYear);
                    }

                    tHour = TryToParseInt(_timeFromGPS.Substring(0, 2), tHour);
                    tMinute = TryToParseInt(_timeFromGPS.Substring(2, 2), tMinute);
                    tSecond = TryToParseInt(_timeFromGPS.Substring(4, 2), tSecond);
                    retVal = new DateTime(tYear, tMonth, tDay, tHour, tMinute, tSecond);
                    System.TimeSpan TimeSinceLastSatReading = DateTime.Now - _LastTimeReading;
                    retVal = retVal.AddSeconds(TimeSinceLastSatReading.TotalSeconds);
                    return retVal;
                }

                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns toSet unchanged when toParse is null, empty or not a number.
        /// </summary>
        private int TryToParseInt(string toParse, int toSet)
        {
            try
            {
                toSet = Int32.Parse(toParse);
            }
            catch (Exception)
            {
            }
            return toSet;
        }

        public void Connect()
        {
            // Each explicit Connect restarts the cycle at the first baud rate.
            _currentBaudIndex = 0;
            RealConnect();
        }

        public void Disconnect()
        {
            // Calling this when already disconnected does nothing, so repeated calls are harmless.
            if (!_enabled)
            {
                return;
            }

            _enabled = false;
            // The baud-rate timer stops too, so no later tick reopens the port; Connect makes a
            // new one.
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Enabled = false;
                _timeoutTimer.Dispose();
                _timeoutTimer = null;
            }
            SetState(GpsState.NotConnected);
            _gps.PortEnabled = false;
            Tracer.VerboseDebug("Disconnected GPS from port: " + _port);
        }

        public void Reconnect()
        {
            Disconnect();
            Connect();
        }

        private void RealConnect()
        {
            // Once any NMEA has arrived, later calls from the timer do nothing.
            if (_state != GpsState.NotConnected)
            {
                return;
            }

            // Port must be set before connecting. Dispose puts it back to -1.
            if (_port == -1)
            {
                throw new IndexOutOfRangeException("Port number set to -1.");
            }

            // Every rate has been tried: report the failure and drop the timer.
            if (_currentBaudIndex >= _baudRates.Length)
            {
                if (_state == GpsState.NotConnected)
                {
                    if (this.OnConnectionAttemptFailed != null)
                    {
                        this.OnConnectionAttemptFailed(this, EventArgs.Empty);
                    }

                    if (_timeoutTimer != null)
                    {
                        _timeoutTimer.Enabled = false;
                        _timeoutTimer.Dispose();
                        _timeoutTimer = null;

                    }
                }

                return;
            }

            try
            {
                // A port of 0 skips opening the serial port, but the status is still read below.
                if (_port > 0)
                {
                    // Cleared before the waiter is queued, so a set left from an earlier attempt
                    // cannot end its wait at once.
                    EventModify(_PortEnabledEvent, EVENT_RESET);

                    // The waiter runs on a pool thread so it can time out while this thread is
                    // blocked opening the port.
                    ThreadPool.QueueUserWorkItem(
                        delegate(object a)
                        {
                            StartSplashTimer();
                        });

                    // The port is closed before the baud rate and port number change and reopened
                    // with them.
                    _gps.PortEnabled = false;
                    _gps.BaudRate = _baudRates[_currentBaudIndex];
                    _gps.ComPort = (short)_port;
                    _gps.PortEnabled = true;

                    // Tell the other thread we have finished setting up the GPS so it doesn not
                    // need to display the splash.
                    EventModify(_PortEnabledEvent, EVENT_SET);
                }
                _enabled = true;

                // Straight after opening there is usually no NMEA yet, so the state tends to be
                // NotConnected. _gps_OnComStatus moves it on later.
                ComStatus objComStatus = _gps.GetComStatus();

                if (!objComStatus.ValidNmea)
                {
                    SetState(GpsState.NotConnected);
                }
                else if (!objComStatus.ValidFix)
                {
                    SetState(GpsState.NoFix);
                }
                else
                {
                    SetState(GpsState.HasFix);
                }

                Tracer.VerboseDebug("Connected to port: " + _port + ". Waiting for NMEA.");
                // Only one timer is made per connection cycle. Ticks call back into RealConnect
                // with the timer still set, so the same timer keeps stepping through the rates
                // every 15 s.
                if (_timeoutTimer == null && _state == GpsState.NotConnected)
                {
                    _timeoutTimer = new System.Windows.Forms.Timer();
                    _timeoutTimer.Tick += new EventHandler(_timeoutTimer_Tick);
                    _timeoutTimer.Interval = BaseGPS._gpsConnectionTimeout;
                    _timeoutTimer.Enabled = true;
                }
            }
            catch (Exception e)
            {
                // Wakes the splash waiter so it does not show the wait screen for an attempt that
                // has already failed.
                EventModify(_PortEnabledEvent, EVENT_SET);
                SetState(GpsState.NotConnected);
                _enabled = false;
                throw e;
            }
        }

        // IXVEVO E-Contained GPS units are glitchy. We need to wait first to make sure
        // we are not stealing back a port that the hitachi device needs to grab. If
        // it takes too long lets display the please wait dialog.
        // Hitachi appears to have the same issue.
        private void StartSplashTimer()
        {   
            // A return of 0 means the event was set within 6 s. Any other value means timeout or
            // failure.
            int NumberOfMutexWaitingForSignal = WaitForSingleObject(_PortEnabledEvent, 6000);

            // If we are waiting more than 6 seconds for the port to be enabled we know we are
            // in trouble with the GPS hardware and should show a splash.
            if (NumberOfMutexWaitingForSignal != 0)
            {
                if (OnWaitingForPort_CrossThread != null)
                {
                    // Raised on a thread-pool thread, so handlers must marshal to the UI
                    // themselves.
                    OnWaitingForPort_CrossThread();
                }
            }
        }

        private void _timeoutTimer_Tick(object sender, EventArgs e)
        {
            // Timing example: 4800 at 0 s, 9600 at 15 s, 19200 at 30 s, and failure reported at
            // the tick at 45 s.
            if (_currentBaudIndex < _baudRates.Length - 1)
            {
                _currentBaudIndex++;
                try
                {
                    RealConnect();
                    // The timer stays alive to try the next rate if this one stays silent too.
                    return;
                }
                catch (Exception err)
                {
                    // An exception ends the cycle and no further rates are tried.
                    Tracer.Error("Error connecting to GPS on port {0}: {1}", _port, err.ToString());
                }
            }

            _timeoutTimer.Enabled = false;
            _timeoutTimer.Dispose();
            _timeoutTimer = null;
            if (this.OnConnectionAttemptFailed != null)
            {
                this.OnConnectionAttemptFailed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Safe to call twice, because the second call finds _gps null. Because Port is reset to
        /// -1, a later Connect throws.
        /// </summary>
        public void Dispose()
        {
            if (_gps != null)
            {
                Disconnect();
                _gps.Dispose();
                _gps = null;
                _port = -1;
            }
            
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Enabled = false;
                _timeoutTimer.Dispose();
                _timeoutTimer = null;                
            }
        }

        private void SetState(GpsState newState)
        {
            // Any NMEA means the current baud rate works, so the rate cycling stops.
            if (newState != GpsState.NotConnected && _timeoutTimer != null)
            {
                _timeoutTimer.Enabled = false;
                _timeoutTimer.Dispose();
                _timeoutTimer = null;
            }

            // Listeners hear only real transitions, not every status report.
            if (newState != _state)
            {
                _state = newState;
                if (this.OnStateChanged != null)
                {
                    this.OnStateChanged(this, EventArgs.Empty);
                }
            }
        }

        private void _gps_OnComStatus(ComStatus objComStatus)
        {
            if (objComStatus.ValidFix)
            {
                SetState(GpsState.HasFix);

                // Only the first fix status is kept, for FakeOnComStatusFix to replay.
                if (_gotFixComStatus == null)
                {
                    _gotFixComStatus = objComStatus;
                }
            }
            else if (objComStatus.ValidNmea)
            {
                SetState(GpsState.NoFix);
            }
            else
            {
                SetState(GpsState.NotConnected);
            }

            if (this.OnComStatus != null)
            {
                this.OnComStatus(objComStatus);
            }
        }

        // Used to update the location widget when the GPS has been off for a long time.
        public void FakeOnComStatusFix()
        {
            if (this.OnComStatus != null && _gotFixComStatus != null)
            {
                this.OnComStatus(_gotFixComStatus);
            }
        }

        private void _gps_OnMovement(Movement objMovement)
        {
            if (this.OnMovement != null)
            {
                this.OnMovement(objMovement);
            }
        }

        private void _gps_OnGpsFix(GpsFix objGpsFix)
        {
            // Position is stored only while a fix is held. The events still fire without one, and
            // lat and lon then keep the last fixed values.
            if (State == GpsState.HasFix)
            {
                _lat = objGpsFix.Position.Latitude;
                _lon = objGpsFix.Position.Longitude;
            }

            if (this.OnGpsFix != null)
            {
                this.OnGpsFix(objGpsFix);
            }
            if (this.OnNewLocation != null)
            {
                this.OnNewLocation(this, EventArgs.Empty);
            }
        }

        private void _gps_Generic(NmeaSentence objSentence)
        {
            int nFields = objSentence.FieldsCount;

            switch (objSentence.Command)
            {
                case "ZDA":
                    {
                        _LastTimeReading = DateTime.Now;
                        _timeFromGPS = objSentence.Fields(1);
                        // Stored as "day,month,year" from ZDA fields 2 to 4, in the order
                        // UtcTimeFromGps splits it.
                        _datefromZDA = objSentence.Fields(2) + "," + objSentence.Fields(3) + "," + objSentence.Fields(4);
                        return;
                    }
                case "GGA":
                    //$GPGGA,171102.413,4028.4272,N,12258.5194,W,1,04,1.3,273.139,M,-17,M,,*74 
                    //             1         2       3 4        5 6 7  8   9     10 11    12         
                {
                    if (nFields > 1)
                    {
                        _LastTimeReading = DateTime.Now;
                        _timeFromGPS = objSentence.Fields(1);                        
                    }
                    // Field 7 is the satellite count. A missing or empty count sets 0 without
                    // raising the change event. An unreadable count keeps the old value.
                    if (nFields > 7)
                    {
                        if (objSentence.Fields(7) != "")
                        {
                            try
                            {
                                int Sats = Int32.Parse(objSentence.Fields(7));
                                if (Sats != _satsInUse)
                                {
                                    _satsInUse = Sats;
                                    if (OnNumberOfSatellitesChanged != null)
                                    {
                                        OnNumberOfSatellitesChanged(this, EventArgs.Empty);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                Tracer.Warning("Can't read the satellite count from: " + objSentence.Fields(7));
                            }
                        }
                        else
                        {
                            _satsInUse = 0;
                        }
                    }
                    else
                    {
                        _satsInUse = 0;
                    }

                    // Field 8 is HDOP. A missing or empty value sets 0, and an unreadable one
                    // keeps the old value.
                    if (nFields > 8)
                    {
                        if (objSentence.Fields(8) != "")
                        {
                            try
                            {
                                _HDOP = Decimal.Parse(objSentence.Fields(8));
                            }
                            catch (Exception)
                            {
                                Tracer.Warning("Can't read the HDOP from: " + objSentence.Fields(8));
                            }
                        }
                        else
                        {
                            _HDOP = 0;
                        }
                    }
                    else
                    {
                        _HDOP = 0;
                    }
                    break;
                }
                case "GSV":
                    {
                        // GSV is parsed only while someone listens to OnDetailedInfo. Otherwise
                        // DetailedInfo is left as it was.
                        if (OnDetailedInfo != null)
                        {
                            int SatNum = 0;
                            try
                            {
                                _numberOfSentences = Int32.Parse(objSentence.Fields(1));
                                SatNum = Int32.Parse(objSentence.Fields(2));
                            }
                            catch (Exception)
                            {
                                Tracer.Warning("Can't read detailed info");
                            }
                            // Sentence 1 of a group starts a fresh list, and later sentences
                            // append to it. If field 2 cannot be read, SatNum stays 0 and nothing
                            // is cleared.
                            if (SatNum == 1)
                            {
                                _detailedInfo.Clear();
                            }

                            // Each GSV sentence carries up to four satellites of four fields each,
                            // starting at fields 4, 8, 12 and 16.
                            ParseSatInfo(objSentence, 4);
                            ParseSatInfo(objSentence, 8);
                            ParseSatInfo(objSentence, 12);
                            ParseSatInfo(objSentence, 16);
                            
                            // Fires once per group, after its last sentence, and only if a
                            // satellite was parsed.
                            if (SatNum == _numberOfSentences && _detailedInfo.Count > 0)
                            {
                                OnDetailedInfo(this, EventArgs.Empty);
                            }
                        }
                        break;
                    }
                case "GSA":
                    {
                        if (OnDetailedInfo != null)
                        {
                            // Fields 3 to 14 hold up to 12 satellite numbers used for the
                            // solution. Empty slots and unreadable values are skipped.
                            _satsUsedForPos.Clear();
                            for (short i = 3; i < 15 && i < nFields; i++)
                            {
                                try
                                {
                                    if (objSentence.Fields(i) != "")
                                    {
                                        _satsUsedForPos.Add(Int32.Parse(objSentence.Fields(i)));
                                    }
                                }
                                catch (Exception)
                                { }
                            }

                            OnDetailedInfo(this, EventArgs.Empty);
                        }
                        break;
                    }
                default:
                    break;
            }
            return;
        }

        private void ParseSatInfo(NmeaSentence objSentence, short PrnIndex)
        {
            int nFields = objSentence.FieldsCount;
            // All four fields must exist. For example, PrnIndex 16 needs at least 20 fields.
            if (nFields <= PrnIndex + 3)
            {
                return;
            }
            try
            {
                // A satellite with any empty field is skipped entirely rather than added with
                // zeros.
                if (objSentence.Fields(PrnIndex) != "" && objSentence.Fields((short)(PrnIndex + 1)) != "" && objSentence.Fields((short)(PrnIndex + 2)) != "" && objSentence.Fields((short)(PrnIndex + 3)) != "")
                {
                    int _prn = 0;
                    double _snr = 0.0;
                    double _azimuth = 0.0;
                    double _elevation = 0.0;

                    _prn = Int32.Parse(objSentence.Fields(PrnIndex));
                    _elevation = double.Parse(objSentence.Fields((short)(PrnIndex + 1)));
                    _azimuth = double.Parse(objSentence.Fields((short)(PrnIndex + 2)));
                    _snr = double.Parse(objSentence.Fields((short)(PrnIndex + 3)));
                    _detailedInfo.Add(new GpsSatInfo(_prn, _snr, _azimuth, _elevation));
                }
            }
            catch (Exception)
            {
                Tracer.Warning("Failed to parse detailed satelite data");
            }
        }

        private void GetTimeFromSatelite(string satTimeString, string dateString)
        {
            if (satTimeString != "")
            {
                UInt16 SatHour = Convert.ToUInt16(satTimeString.Substring(0, 2));
                UInt16 SatMinute = Convert.ToUInt16(satTimeString.Substring(2, 2));
                UInt16 SatSecond = Convert.ToUInt16(satTimeString.Substring(4, 2));

            }
        }

    }
}
