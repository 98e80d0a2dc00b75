namespace Privitix.BlueTools
{
	/// <summary>
	/// The class of a Bluetooth device: its major device class (bits 8 to 12), minor device class
	/// (bits 2 to 7) and service classes, as the Bluetooth specification assigns them.
	/// </summary>
	public enum DeviceClass
	{
		Miscellaneous = 0x0000,
		Computer = 0x0100,
		Phone = 0x0200,
		LanAccessPoint = 0x0300,
		AudioVideo = 0x0400,
		Peripheral = 0x0500,
		Imaging = 0x0600,
		Uncategorized = 0x1F00
	}
}
