using System;
using System.Net;
using System.Runtime.InteropServices;
using GartaFen.Core;
using System.ComponentModel;
using GartaFen.Core.Utils;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Hardware;
using System.Windows.Forms;
using System.Threading;
using GartaFen.EditorLib;
using System.Xml.Serialization;
using GartaFen.Attributes.Type;

namespace GartaFen.Device
{
    /// <summary>
    /// Periodically sends a HEAD request to Destination and raises events when it becomes reachable
    /// or stops being reachable.
    /// </summary>
    [Description("Allows the author to find out if the device has a network connection " +
                "and if it can reach a certian internet address.")]
    [ProjectIcon("wiFi.gif")]
    public class NetConnection : BaseScriptObject, INeedsDisposing, INeedsAdditionalTypes, ITools
    {
        private Handler _gotConnectionToDest;
        private Handler _lostConnectionToDest;
        private Handler _connectionTypeChanged;

        // this is the timer used to ping on periodic basis
        private System.Windows.Forms.Timer _timer = null;
        // the default amount of missed pings before lost connection event thrown
        private static int _maxBadPings = 2;
        private int _pingTimeout = (5 * 1000); // five seconds
        /// <summary>
        /// Starting at the limit means the first check counts as disconnected until a request
        /// succeeds.
        /// </summary>
        private int _badPings = _maxBadPings;
        private string _destinationURL = "http://www.connection-check.example/";
        private bool _connectedToDest = false;
        private bool _started;
        private bool _enabled = true;
        private ConnectionType _connectionType = ConnectionType.other;

        public NetConnection()
        {
            // start up the timer
            _timer = new System.Windows.Forms.Timer();
            _timer.Tick += _timer_Tick;
            // 30 000 ms, so one check every 30 seconds.
            _timer.Interval = (15*2) * 1000; // change to default of 30 secs 

            // we wait till the mediascape has loaded to decide if
            // we need to check for a connection etc
            MediascapeManager.Loaded += MediascapeManager_Loaded;

            _gotConnectionToDest = new Handler("GotConnectionToDestination");
            _gotConnectionToDest.Description = "This event is triggered when the device can send and receive from the url you set.";
            _lostConnectionToDest = new Handler("LostConnectionToDestination");
            _lostConnectionToDest.Description = "This event is triggered when the device can no longer send and receive from the url you set.";
            _connectionTypeChanged = new Handler("OnConnectionTypeChanged");
            _connectionTypeChanged.Description = "This event is triggered when the way this device connects to the internet changes, " +
                                          "for example connecting to WiFi.";
        }

        /// <summary>
        /// The timer is started only once the mediascape has loaded; reassigning Enabled runs its
        /// setter again now that _started is true.
        /// </summary>
        void MediascapeManager_Loaded(Mediascape scape)
        {
            _started = true;
            Enabled = Enabled;
        }

        [XmlAttribute]
        [Description("The length of time (in whole seconds) between checks")]
        [System.ComponentModel.Category("Settings")]
        public double PeriodBetweenTests
        {
            // Integer division, so an interval of 2500 ms reads back as 2.
            get { return (_timer.Interval / 1000); }
            // The value is rounded to whole seconds, so 2.6 becomes 3000 ms; zero and negative
            // values are ignored.
            set { if (value > 0) _timer.Interval = (int)Math.Round(value) * 1000; }
        }

        [XmlAttribute]
        [Description("The length of time (in whole seconds) before it times out")]
        [System.ComponentModel.Category("Settings")]
        public double Timeout
        {
            get { return (_pingTimeout / 1000); }
            // Rounded to whole seconds the same way; values that are not positive are ignored.
            set { if (value > 0) _pingTimeout = (int)Math.Round(value) * 1000; }
        }

        [Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("True if you can actually get to the addess you supplied false if not connected.")]
        [TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
        [System.ComponentModel.Category("Status")]
        public bool ConnectedToDestination
        {
            get { return (_connectedToDest);}
        }

        [System.ComponentModel.Category("Settings")]
        [Description("The URL to use to test your connection.")]
        public String Destination
        {
            set { _destinationURL = value; }
            get { return (_destinationURL); }
        }

        [Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
        [Description("If false, checking for a connection to Destination is disabled")]
        [System.ComponentModel.Category("Settings")]
        public bool Enabled
        {
            get { return (_enabled); }
            set 
            {
                _enabled = value;

                // if we are not in the player, start or stop the timer
                if (_started && (MediascapeManager.EaselMode != ToolkitMode.Client))
                {
                    // if turning it on, then do the test right away, on a pool thread as the
                    // timer's tests are, so a slow destination does not block the UI thread
                    if (value && !_timer.Enabled) ThreadPool.QueueUserWorkItem(PingTest);
                    _timer.Enabled = value;
                }
            }
        }

        [System.ComponentModel.Category("Status")]
        [Description("First of the IP addresses assigned to this device")]
        public string FirstIPAddress
        {
            get
            {
                return NetUtils.FirstIPAddress;
            }
        }

        [System.ComponentModel.Category("Status")]
        [Description("The type of connection in use. wlan, cellular, activesync or other. " +
                    "On the desktop, 'other' is always used")]
        public ConnectionType CurrentConnectionType
        {
            get { return (_connectionType); }
        }

        [Browsable(false)]
        public Handler GotConnectionToDestination
        {
            get { return (_gotConnectionToDest); }
            set { _gotConnectionToDest.Code = value.Code; }
        }

        [Browsable(false)]
        public Handler LostConnectionToDestination
        {
            get { return (_lostConnectionToDest); }
            set { _lostConnectionToDest.Code = value.Code; }
        }

        [Browsable(false)]
        public Handler ConnectionTypeChanged
        {
            get { return (_connectionTypeChanged); }
            set { _connectionTypeChanged.Code = value.Code; }
        }

        [Browsable(false)]
        public void Dispose()
        {
            // A disposed connection no longer hears later loads, whose Enabled would find no timer.
            MediascapeManager.Loaded -= MediascapeManager_Loaded;
            if (_timer != null)
            {
                _timer.Dispose();
                // Reset to null so a second Dispose call does nothing.
                _timer = null; // so we don't try &dispose it again
            }
        }
        #region Periodic network checks

        // when the timer fires, start a thread for testing
        // and continue our periodic network status checks
        void _timer_Tick(object sender, EventArgs e)
        {
            // The request runs on a pool thread so a slow destination does not block the UI
            // thread.
            ThreadPool.QueueUserWorkItem(PingTest);
            // Counts results from earlier requests, because the one just queued has not finished
            // yet, so state changes lag by at least one tick.
            countPings(null);
        }

        // normal os gets connection after first good ping
        // but we don't want to change that, so after a bad
        // ping from, say, low signal when just missing, we
        // will wait for a configurable number of bad pings
        // to be recevied before deciding to send lost event
        void countPings(object sender)
        {
            // With _maxBadPings at 2, the lost event needs two failed checks in a row, but one
            // success is enough to raise the got event.
            if (_badPings >= _maxBadPings)
            {
                if (_connectedToDest)
                {
                    _connectedToDest = false;
                    _lostConnectionToDest.Invoke(this);
                    EaselEvents.RefreshScriptObject(this);
                }
            }
            else
            {
                if (!_connectedToDest)
                {
                    _connectedToDest = true;
                    _gotConnectionToDest.Invoke(this);
                    EaselEvents.RefreshScriptObject(this);
                }
            }
        }

        // the thread started up to ping periodically to detect
        // changes in the state of the device connection to our
        // destination - we use a web request because that is
        // what our device has to use to see if it can get web pages
        private void PingTest(object sender)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)(WebRequest.Create(_destinationURL));
                // HEAD fetches only the headers, which is enough to show the server answered.
                request.Method = "HEAD";
                // Milliseconds, taken from the Timeout property.
                request.Timeout = _pingTimeout;

                using (HttpWebResponse response = (HttpWebResponse)(request.GetResponse()))
                {
                    if (request.HaveResponse)
                    {
                        // Only 200 counts as success; other status codes count as a bad ping.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            _badPings = 0;
                        }
                        else
                        {
                            _badPings++;
                        }
                    }
                    else
                    {
                        _badPings++;
                    }
                    response.Close();
                }
            }
            catch (Exception)
            {
               // A timeout, DNS failure or error status from GetResponse all land here and count
               // as a bad ping.
               _badPings++;
            }

            // now need to send the ping counting code to the gadget thread
            Control mainControl = MainThreadControl.Instance.Control;
            object state = null;
            // The shared state and the event handlers are touched on the UI thread, not the pool
            // thread that made the request.
            mainControl.BeginInvoke((WaitCallback)countPings, new object[] { state });
        }
        #endregion

        public Type[] GetAdditionalTypes()
        {
            // Lets ConnectionType appear in scripts and property editing alongside this object.
            return (new Type[] {typeof(ConnectionType)});
        }

        // this is a native type with a fancy name 
        [StructLayout(LayoutKind.Sequential)]
        public struct ConnMgrConnectionDetailedStatus
        {
            public IntPtr pNext;
            public uint dwVer;
            public uint dwParams;
            public uint dwType;
            public uint dwSubType;
            public uint dwFlags;
            public uint dwSecure;
            public Guid guidDestNet;
            public Guid guidSourceNet;
            public IntPtr szDescription;
            public IntPtr szAdaptername;
            public uint dwConnectionStatus;
            public SYSTEMTIME LastConnectTime;
            public uint dwSignalQuality;
            public IntPtr pIPAddr;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public UInt16 wYear;
            public UInt16 wMonth;
            public UInt16 wDayOfWeek;
            public UInt16 wDay;
            public UInt16 wHour;
            public UInt16 wMinute;
            public UInt16 wSecond;
            public UInt16 wMilliseconds;
        }
    }
}
