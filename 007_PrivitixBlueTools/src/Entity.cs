namespace Privitix.BlueTools
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The base of every named Bluetooth object, devices and services: a native handle with a name
	/// and an address.
	/// </summary>
	public class Entity
	{
		[DllImport("BlueTools.dll")]
		static extern IntPtr Entity_GetName(IntPtr nativeEntity);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Entity_GetAddress(IntPtr nativeEntity);

		private IntPtr nativeEntity;

		internal Entity(IntPtr nativeEntity)
		{
			this.nativeEntity = nativeEntity;
		}

		internal IntPtr Handle
		{
			get
			{
				return nativeEntity;
			}
		}

		/// <summary>
		/// The name of the device or service.
		/// </summary>
		public string Name
		{
			get
			{
				string name = Toolkit.BstrToString(Entity_GetName(nativeEntity));
				Toolkit.PullExceptions(nativeEntity);
				return name;
			}
		}

		/// <summary>
		/// The Bluetooth address of the device, or of the device and channel of a service.
		/// </summary>
		public Address Address
		{
			get
			{
				IntPtr address = Entity_GetAddress(nativeEntity);
				Toolkit.PullExceptions(nativeEntity);
				return new Address(address);
			}
		}
	}
}
