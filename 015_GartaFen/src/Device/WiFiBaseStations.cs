/*
 * Wraps the shared WiFiDriver instance as a script collection and turns its scan results into
 * three script events. The constructor hooks the static MediascapeManager.Loaded event and the
 * driver's NewAPList event, and sets a five-second scan interval. Scanning itself is switched on
 * only after Loaded fires and outside editor mode. Each new access point list is compared by MAC
 * with the previous one to raise found and lost events, then OnScan passes on the whole list.
 * Dispose unhooks both events and shuts the driver down.
 */
using System;
using System.Collections.Generic;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Sections;
using System.ComponentModel;

namespace GartaFen.Device
{
    /// <summary>
    /// This class simply wrappes the driver and exposes the current list of Access Points
    /// It also exposes handlers for a new AP, a lost AP, and a generic on scan event
    /// </summary>
    [Attributes.Type.ProjectIconAttribute("wiFi.gif")]
    [System.ComponentModel.Description("Allows an mediascape to trigger events when the user moves into range of a WiFi base station or WiFi-enabled device.\r\nUseful for course-grain indoor location sensing")]
    public class WiFiBaseStations : BaseScriptCollection, ISensor, INeedsAdditionalTypes, INeedsDisposing
    {



        /// <summary>
        /// Dispose disables and then disposes this shared driver.
        /// </summary>
        WiFiDriver _wifiDriver;
        /// <summary>
        /// The previous scan's access points. It starts empty, so the first scan reports every
        /// access point as found.
        /// </summary>
        List<AccessPointInfo> _currentAPs = new List<AccessPointInfo>();
        /// <summary>
        /// Set when the mediascape has loaded. Until then, WiFiEnabled only stores its value.
        /// </summary>
        bool _loaded;

        Handler _foundAP;
        Handler _lostAP;
        Handler _onScan;

        /// <summary>
        /// Defaults to true, so scanning starts on load unless the property was set to false.
        /// </summary>
        bool _wiFiEnabled = true;

        /// <summary>
        /// Public no-argument constructor
        /// </summary>
        public WiFiBaseStations()
            : base()
        {

            _wifiDriver = GartaFen.Sections.WiFiDriver.Instance;
            // This static event keeps this object reachable until Dispose removes the handler.
            MediascapeManager.Loaded += new GartaFen.Core.MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);

            _foundAP = new Handler("OnFoundBaseStation");
            _foundAP.Description = "This event is triggered when the wireless adaptor finds any new base station.";
            _foundAP.Parameters = new Handler.Parameter[] { new Handler.Parameter("SSID", typeof(string), "The SSID of the base station."), new Handler.Parameter("MAC", typeof(string), "The MAC address of the base station") };

            _lostAP = new Handler("OnLostBaseStation");
            _lostAP.Description = "This event is triggered when the wireless adaptor loses connection to any access point.";
            _lostAP.Parameters = new Handler.Parameter[] { new Handler.Parameter("SSID", typeof(string), "The SSID of the base station."), new Handler.Parameter("MAC", typeof(string), "The MAC address of the base station") };

            _onScan = new Handler("OnScan");

            _onScan.Description = "This event is triggered every time the devices scans for base stations- see the ScanInterval property for the frequency of scanning";
            _onScan.Parameters = new Handler.Parameter[] { new Handler.Parameter("APsFound", typeof(ScanList), "The list of all base stations currently found.") };

            _wifiDriver.NewAPList += new EventHandler(_wifiDriver_NewAPList);
            // scanAPsInterval is a whole number of seconds.
            _wifiDriver.scanAPsInterval = 5;      // scan every 5 seconds
        }
      
        void ScriptManager_ScriptLoaded(Mediascape scape)
        {
            _loaded = true;
            // Assigning the stored value to itself runs the setter again now that _loaded is true,
            // so the saved setting reaches the driver.
            this.WiFiEnabled = WiFiEnabled;
        }

     

        #region properties

        /// <summary>
        /// Set Scan Interval
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("The number of seconds between each WiFi scan.")]
        public double ScanInterval
        {
            get { return _wifiDriver.scanAPsInterval; }
            // Math.Round rounds halves to even, so 2.5 sets 2 seconds and 3.5 sets 4.
            set { _wifiDriver.scanAPsInterval = (int)System.Math.Round( value); }
        }


        /// <summary>
        /// whether WiFi should be enabled
        /// </summary>
        [System.ComponentModel.Description("Set to true to turn WiFi on, and false to turn it off")]
        [System.ComponentModel.Editor(typeof(GartaFen.EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.TypeConverter(typeof(GartaFen.EditorLib.BoolConverter))]
        public bool WiFiEnabled
        {
            get { return _wiFiEnabled; }
            set
            {
                // The value is stored even when it is not applied, and it is replayed when the
                // mediascape loads.
                _wiFiEnabled = value;
                // Scanning runs once the mediascape has loaded, outside the editor.
                if (_loaded && MediascapeManager.EaselMode != ToolkitMode.Editor)
                    _wifiDriver.EnableDriver = _wifiDriver.ScanAPs = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override Type ItemType
        {
            get
            {
                // Items in this collection are WiFiBaseStation objects.
                return typeof(WiFiBaseStation);
            }
        }
        [System.ComponentModel.Browsable(false)]
        public Handler FoundNewAP
        {
            get
            {
                return _foundAP;
            }
            set
            {
                // Only the script code is copied across. The handler keeps its own name,
                // description and parameters. LostAp and OnScan work the same way.
                _foundAP.Code = value.Code;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public Handler LostAp
        {
            get
            {
                return _lostAP;
            }
            set
            {
                _lostAP.Code = value.Code;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public Handler OnScan
        {
            get
            {
                return _onScan;
            }
            set
            {
                _onScan.Code = value.Code;
            }
        }
        #endregion

        /// <summary>
        /// Get the types (enums) needed for saving this project
        /// </summary>
        /// <returns></returns>
        [System.ComponentModel.Browsable(false)]
        public Type[] GetAdditionalTypes()
        {

            // StrengthType and ScanList are returned here so that saving the project can handle
            // them.
            Type[] list = new Type[] { typeof(GartaFen.Sections.StrengthType), typeof(ScanList) };
            return list;
        }

        /// <summary>
        /// Remove events from static object
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public void Dispose()
        {
            // A new delegate instance still removes the handler, because delegates compare equal
            // when they share target and method.
            MediascapeManager.Loaded -= new GartaFen.Core.MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);
            _wifiDriver.NewAPList -= new EventHandler(_wifiDriver_NewAPList);
            // The driver is disabled before it is disposed.
            _wifiDriver.EnableDriver = false;       // shuts down the driver
            _wifiDriver.Dispose();
        }

        /// <summary>
        /// For example, if the previous scan held A and B and this scan holds B and C,
        /// OnFoundBaseStation fires for C, OnLostBaseStation fires for A, and OnScan receives a
        /// list of B and C.
        /// </summary>
        private void _wifiDriver_NewAPList(object sender, EventArgs e)
        {
            // A base station is found when it first shows in a scan and lost when a scan no longer
            // has it; OnScan hands on every scan's list.
            List<AccessPointInfo> found = _wifiDriver.AccessPoints;
            foreach (AccessPointInfo ap in found)
                if (!_currentAPs.Exists(c => c.mac == ap.mac))
                    _foundAP.Invoke(this, ap.ssid, ap.mac);
            foreach (AccessPointInfo ap in _currentAPs)
                if (!found.Exists(f => f.mac == ap.mac))
                    _lostAP.Invoke(this, ap.ssid, ap.mac);
            // The new list is kept for the next comparison before OnScan is raised.
            _currentAPs = found;
            _onScan.Invoke(this, new ScanList(found));
        }

    }
}
