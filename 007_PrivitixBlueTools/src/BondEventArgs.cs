/*
 * Event arguments carrying the remote device of a bond event along with its event type.
 */
namespace Privitix.BlueTools
{
	public class BondEventArgs : BlueToolsEventArgs
	{
		private RemoteDevice bondedDevice;

		internal BondEventArgs(EventType eventType, RemoteDevice bondedDevice) : base(eventType)
		{
			this.bondedDevice = bondedDevice;
		}

		public RemoteDevice BondedDevice {
			get { return bondedDevice; }
		}
	}
}
