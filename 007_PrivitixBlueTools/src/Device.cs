namespace Privitix.BlueTools
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Device is an encapsulation of a Bluetooth device, such as a remote device, or our machine.
	/// </summary>
	public class Device : Entity
	{
		[DllImport("BlueTools.dll")]
		static extern int Device_GetDeviceClass(IntPtr nativeDevice);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Device_GetServices(IntPtr nativeDevice);

		[DllImport("BlueTools.dll")]
		static extern bool Device_IsRemote(IntPtr nativeDevice);

		/// <summary>
		/// The minor field sits in bits 2 to 7 of the class of device, the major field in bits 8 to
		/// 12.
		/// </summary>
		private const int MinorDeviceMask = 0xFC;
		private const int MajorDeviceMask = 0x1F00;


		internal Device(IntPtr nativeDevice) : base(nativeDevice)
		{
		}


		/// <summary>
		/// Returns the device class of this device. The DeviceClass returned is a combination of "MajorDeviceClasses", "MinorDeviceClasses" and "ServiceClass".
		/// </summary>
		public DeviceClass DeviceClass
		{
			get
			{
				return (DeviceClass) Device_GetDeviceClass(this.Handle);
			}
		}


		/// <summary>
		/// The minor device class of this device. 
		/// </summary>
		public DeviceClass MinorDevice
		{
			get
			{
				int dClass = (Device_GetDeviceClass(this.Handle));

				// Adding the major value to the mask keeps the major bits too; for a class of
				// 0x020C, major is 0x0200 and the result is 0x020C.
				int minorDevice = (dClass & (MinorDeviceMask + (int) this.MajorDevice));
				return (DeviceClass) minorDevice;

			}
		}


		/// <summary>
		/// The major device class of this device.
		/// </summary>
		public DeviceClass MajorDevice
		{
			get
			{
				int dClass = Device_GetDeviceClass(this.Handle);
				
				int majorDevice = (dClass & MajorDeviceMask);
				return (DeviceClass) majorDevice;
			}
		}


		/// <summary>
		/// The services available on the device.
		/// </summary>
		public virtual Service[] Services
		{
			get
			{
				IntPtr nativeDevices = Device_GetServices(this.Handle);
				// Errors are pulled from the device handle before the returned list is wrapped.
				Toolkit.PullExceptions(this.Handle);

				ServiceList sList = new ServiceList(nativeDevices);
				return sList.Services;
			}
		}
		
		
		/// <summary>
		/// Creates a new device instance.
		/// The type (RemoteDevice/Device) depends on whether or not the device is local or remote.
		/// </summary>
		/// <param name="devicePtr">A pointer to the Device instance to convert into a formal .net Device representation.</param>
		static internal Device Create(IntPtr devicePtr)
		{
			// Remote devices get the RemoteDevice subclass so callers can cast by type.
			if (Device_IsRemote(devicePtr) == true)
				return new RemoteDevice(devicePtr);
			else
				return new Device(devicePtr); 
		}

	}
}
