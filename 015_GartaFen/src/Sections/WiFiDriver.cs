/*
 * Keeps Wi-Fi settings and connection status in one process-wide instance, built by the static
 * constructor and reached through Instance. The instance listens to the one-second heartbeat, and
 * each tick may scan for access points, replace the AccessPoints list and raise NewAPList. A null
 * scan result resets the status fields through LostAdaptor, which also drives LostAP. The
 * connection, roaming and HTTP-test properties are stored values, and only the two interval
 * setters adjust their input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GartaFen.Core;
using GartaFen.Core.Hardware;
using GartaFen.Device;

namespace GartaFen.Sections
{
	/// <summary>
	/// Summary description for WiFiDriver.
	/// </summary>
	public sealed class WiFiDriver 
	{
		static readonly WiFiDriver _instance;
		static WiFiDriver()
		{
			_instance = new WiFiDriver();
		}

		public static WiFiDriver Instance
		{
			get{return _instance;}
		}

		private Heartbeat _heartbeat;

		private WiFiDriver()
		{
			_heartbeat = Heartbeat.Instance;
			_heartbeat.OnHeartbeat1Second += new EventHandler(_heartbeat_OnHeartbeat1Second);
			LostAdaptor();
		}
		// Main switch
		private bool _enabled;
		public bool EnableDriver
		{
			get{return _enabled;}
			set{_enabled = value;}
		}

		// Scanning
		private const int _scanAPsMinInterval = 3;
		private bool _scanAPs;
		private int _scanAPsInterval = 30;
		public bool ScanAPs
		{
			get{return _scanAPs;}
			set{_scanAPs = value;}
		}
		public int scanAPsInterval
		{
			get{return _scanAPsInterval;}
			set
			{
				// Values below three seconds are raised to three, so 1 becomes 3 while 30 stays
				// 30.
				int scanAPsInterval = value;
				if (scanAPsInterval < _scanAPsMinInterval)
				{
					scanAPsInterval = _scanAPsMinInterval;
				}
				_scanAPsInterval = scanAPsInterval;
			}
		}

		// Roaming
		private bool _switchAPs;
		private int _switchAPsInterval = 30;
		private StrengthType _switchThreashold = StrengthType.NoSignal;
		public bool SwitchAPs
		{
			get{return _switchAPs;}
			set{_switchAPs = value;}
		}
		public int switchAPsInterval
		{
			get{return _switchAPsInterval;}
			set
			{
				int switchAPsInterval = value;
				// Integer division rounds toward zero to whole tens with ten as the floor: 25
				// becomes 2 and stores 20, while 7 and -15 become 0 and -1, are raised to 1, and
				// store 10.
				switchAPsInterval /= 10;
				if (switchAPsInterval < 1)	// switch interval must be at least 10
				{
					switchAPsInterval = 1;
				}
				_switchAPsInterval = switchAPsInterval * 10;
			}
		}

		// Testing connection
		private bool _testHttp;
		private bool _httpConnected;
		private string _testAddress = "";
		private int _connectivityTestInterval = 60;
		public bool TestHttp
		{
			get{return _testHttp;}
			set{_testHttp = value;}
		}
		public string TestAddress
		{
			get
			{
				string u;
				// Only the test address is guarded by _threadSync; the other fields are read and
				// written without a lock.
				lock(_threadSync)
				{
					u = _testAddress;
				}
				return u;
			}
			set
			{
				lock(_threadSync)
				{
					_testAddress = value;
				}
			}
		}
		public bool HttpConnection
		{
			get{return _httpConnected;}
			set{_httpConnected = value;}
		}

		// Current status
		private byte[] _currentMAC = new byte[6] ;
		private byte[] _currentAPMAC = new byte[6];
		private string _currentIP = "0.0.0.0";
		private int _currentSiganlStrengthDB = -100;		

		public string CurrentIp
		{
			get{return _currentIP;}
		}
		public string CurrentMacAddress
		{
			get{return ByteToMac(_currentMAC);}
		}
		public string MacOfCurrentAP
		{
			get{return ByteToMac(_currentAPMAC);}
		}
		public int CurrentSiganlStrengthDb
		{
			get{return _currentSiganlStrengthDB;}
		}
		
		private System.DateTime _timeSinceLastRenew = DateTime.Now;
		private System.DateTime _timeSinceLastRelease = DateTime.Now;
		public void Release()
		{ }
		public void Renew()
		{ }

		public event EventHandler NewAPList;
		public event EventHandler LostAP;

		// The access points found by the last scan.
		private List<AccessPointInfo> _accessPoints = new List<AccessPointInfo>();
		private int _secondsSinceScan;
		internal List<AccessPointInfo> AccessPoints
		{
			get { return _accessPoints; }
		}

		// Scans the access points in range every scanAPsInterval seconds while the driver and
		// scanning are on; a board without a wireless adapter finds none. The heartbeat ticks on the
		// UI thread, where the list is read too.
		private void _heartbeat_OnHeartbeat1Second(object sender, EventArgs e)
		{
			// The counter advances only while the driver and scanning are both on, because those
			// checks short-circuit first; with the default 30 the scan runs on the thirtieth such
			// tick, and lowering the interval below the current count makes the next tick scan.
			if (!_enabled || !_scanAPs || ++_secondsSinceScan < _scanAPsInterval)
			{
				return;
			}
			_secondsSinceScan = 0;
			List<OpenNETCF.Net.AccessPoint> scan = OpenNETCF.Net.WirelessAdapter.Scan();
			if (scan == null)
			{
				LostAdaptor();
			}
			List<AccessPointInfo> found = new List<AccessPointInfo>();
			// A null scan is treated as an empty one, so AccessPoints becomes empty and NewAPList
			// still fires after the adaptor is reset.
			foreach (OpenNETCF.Net.AccessPoint ap in scan ?? new List<OpenNETCF.Net.AccessPoint>())
			{
				found.Add(new AccessPointInfo(ap.Mac, ap.Ssid, ap.SignalDb));
			}
			// The list is replaced, not cleared, so a reference taken earlier from AccessPoints
			// keeps the previous scan's entries.
			_accessPoints = found;
			if (NewAPList != null)
			{
				NewAPList(this, EventArgs.Empty);
			}
		}

		// SetSSID
		private string _SSID = "";
		private string _wepKey = "";
		private bool _infrastructure = true;
		public string SSID
		{
			get{return _SSID;}
			set{_SSID = value;}
		}
		public bool Infrastructure
		{
			get{return _infrastructure;}
			set{_infrastructure = value;}
		}
		public string WepKey
		{
			get{return _wepKey;}
			set{_wepKey = value;}
		}
		public void SetSSID(string ssid, bool infrastructure, string wep)
		{
			_SSID = ssid;
			_infrastructure = infrastructure;
			_wepKey = wep;
		}

		// Extra
		public StrengthType CurrentSignalStrength 
		{
			get{return DecibelsToSignalStrength(_currentSiganlStrengthDB);}
		}
		public StrengthType SwitchThreshold
		{
			get{return _switchThreashold;}
			set{_switchThreashold = value;}
		}
		public int ConnectivityTestInterval
		{
			get{return _connectivityTestInterval;}
			set{_connectivityTestInterval = value;}
		}

		// Helper
		private void LostAdaptor()
		{
			_currentIP = "0.0.0.0";
			_currentMAC = null;
			_currentSiganlStrengthDB = -100;
			// A lost adaptor also loses its access point: LostAP is raised once, while one is set.
			if (_currentAPMAC != null) 
			{
				_currentAPMAC = null;
				if (LostAP != null) 	
				{ 
					LostAP(this, EventArgs.Empty);	
				}
			}
		}
		private object _threadSync = new object();

		internal static StrengthType DecibelsToSignalStrength(int strength)
		{
			// Zero dB means no wireless adapter; other readings fall into bands by strict
			// less-than, so -91 is NoSignal, -90 is VeryLow, -70 is Good, -60 is VeryGood, and -57
			// or above is Excellent.
			if (strength == 0)
			{
				return StrengthType.NotAWirelessAdapter;
			}
			else if (strength < -90)
			{
				return (StrengthType.NoSignal);
			}
			else if (strength < -81)
			{
				return StrengthType.VeryLow;
			}
			else if (strength < -71)
			{
				return StrengthType.Low;
			}
			else if (strength < -67)
			{
				return StrengthType.Good;
			}
			else if (strength < -57)
			{
				return StrengthType.VeryGood;
			}
			return StrengthType.Excellent;
		}
		internal static string ByteToMac(byte[] bMac)
		{
			if(bMac == null)
			{
				return "No MAC address";
			}
			StringBuilder ret = new StringBuilder();
			foreach(byte b in bMac)
			{
				ret.Append(b.ToString("X2") + ":");
			}
			// Each byte adds two hex digits and a colon, so only a six-byte address reaches 18
			// characters and drops its trailing colon, giving 00:01:02:03:04:05 for bytes 0 to 5;
			// other lengths keep the colon and an empty array gives "".
			if(ret.Length == 18)
			{
				ret.Remove(17, 1);
			}
			return ret.ToString();
		}
		public void Dispose()
		{
		}
	}
}
