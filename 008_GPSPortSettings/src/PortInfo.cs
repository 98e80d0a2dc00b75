/*
 * PortInfo holds one serial port's number, device name and display name, all fixed at
 * construction. PortInfoSorter orders PortInfo objects by port number alone, which lets
 * ArrayList.Sort and BinarySearch arrange the ports and look them up.
 */
using System;
using System.Collections.Generic;

namespace GPSPortSettings
{
    public class PortInfo
    {
        private int _portNumber;
        private string _name;
        private string _friendlyName;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_portNumber"></param>
        /// <param name="_name"></param>
        /// <param name="_friendlyName"></param>
        public PortInfo(int _portNumber, string _name, string _friendlyName)            
        {

            this._portNumber = _portNumber;
            this._name = _name;
            this._friendlyName = _friendlyName;
        }

        public int PortNumber{get{return _portNumber;}}      

        public string Name{get{return _name;}}      

        public string FriendlyName { get { return _friendlyName; } }

        public override string ToString()
        {
            // Port 3 with friendly name "Serial" gives "3: Serial"; the device name is left out of
            // the text.
            return string.Format("{0}: {1}", _portNumber, _friendlyName);
        }
    }

    //A Sorter to compare PortInfo
    public class PortInfoSorter : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            // A null on either side counts as equal instead of being ordered.
            if (x == null || y == null)
                return 0;
            PortInfo px = x as PortInfo;
            PortInfo py = y as PortInfo;

            // Only the numbers are compared, so two entries with the same number are equal
            // whatever their names.
            return (px.PortNumber.CompareTo(py.PortNumber));
        }


    }
}
