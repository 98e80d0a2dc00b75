using System;
using System.Collections.Generic;

namespace GartaFen.Device
{
    /// <summary>
    /// One scanned access point; the MAC text and strength band are worked out once, when the
    /// object is built.
    /// </summary>
    internal class AccessPointInfo
    {
        string _mac;
        string _ssid;
        int _signalStrength;
        GartaFen.Sections.StrengthType _signalStrengthEnum;

        public AccessPointInfo(byte[] _mac, string _ssid, int _signalStrength)
        {
            this._mac = GartaFen.Sections.WiFiDriver.ByteToMac(_mac);
            this._ssid = _ssid;
            this._signalStrength = _signalStrength;
            this._signalStrengthEnum = GartaFen.Sections.WiFiDriver.DecibelsToSignalStrength(_signalStrength);
        }

        public GartaFen.Sections.StrengthType signalStrengthEnum
        {
            get { return _signalStrengthEnum; }
            set { _signalStrengthEnum = value; }
        }

        public int signalStrength
        {
            get { return _signalStrength; }
            set { _signalStrength = value; }
        }

   
         public string ssid
        {
            get { return _ssid; }
      
        }

        public string mac
        {
            get { return _mac; }
        }
    }

    /// <summary>
    /// This is a wrapper for the internal list of AP's returned by the scan
    /// There is no public constructor, and the list is create by the driver
    /// </summary>
    public class ScanList
    {

        List<AccessPointInfo> _list;
        /// <summary>
        /// Hide the contructor, it wraps the list built by the driver
        /// </summary>
        /// <param name="list"></param>
        internal ScanList(List<AccessPointInfo> list)
        {
            _list = list;
        }

        /// <summary>
        /// Check the index, to avoid index out of range exceptions.
        /// </summary>
        private bool checkIndex(int index)
        {
            // Out-of-range reads give "" or 0 and do not throw, so callers cannot tell a bad index
            // from an empty value.
            if (index < 0 || index >= _list.Count)
                return false;

            return true;
        }


        /// <summary>
        /// Standard list property
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }

        public string getSsidAt(int index)
        {
            if (!checkIndex(index))
                return "";
            return _list[index].ssid;
        }

        public string getMacAt(int index)
        {
            if (!checkIndex(index))
                return "";

            return _list[index].mac;
        }

        public int getStrengthAt(int index)
        {
            if (!checkIndex(index))
                return 0;

            return _list[index].signalStrength;
        }
    }
}
