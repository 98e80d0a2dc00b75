/*
 * Holds one serial port's number, port name and friendly name as read-only values set only in the
 * constructor.
 */
namespace GartaFen.Player
{
    public class PortInfo
    {
        private int _portNumber;
        private string _name = "";
        private string _friendlyName;

        public PortInfo( int _portNumber, string _name, string _friendlyName )
        {
            this._portNumber = _portNumber;
            this._name = _name;
            this._friendlyName = _friendlyName;
        }

        public int PortNumber
        {
            get { return _portNumber; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string FriendlyName
        {
            get { return _friendlyName; }
        }

        public override string ToString()
        {
        	// Shows the number and friendly name, so port 3 named "USB Serial" gives "3: USB
        	// Serial"; Name is left out.
        	return string.Format("{0}: {1}", _portNumber, _friendlyName);
        }
    }
}
