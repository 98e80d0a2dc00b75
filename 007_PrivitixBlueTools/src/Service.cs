namespace Privitix.BlueTools
{
	using System;
	using System.Runtime.InteropServices;
	using Privitix.BlueTools.SDP;

	/// <summary>
	/// A Bluetooth service, offered by a remote device (RemoteService) or by this machine
	/// (LocalService).
	/// </summary>
	public class Service : Entity
	{
		[DllImport("BlueTools.dll")]
		static extern bool Service_IsRemote(IntPtr nativeService);

		[DllImport("BlueTools.dll")]
		static extern void Service_GetServiceID(IntPtr nativeService, byte[] data);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Service_GetServiceRecord(IntPtr nativeService);

		internal Service(IntPtr nativeService) : base(nativeService)
		{
		}

		/// <summary>
		/// The id of the service, the UUID of its first service class.
		/// </summary>
		public virtual Guid ServiceID
		{
			get
			{
				byte[] data = new byte[16];
				Service_GetServiceID(this.Handle, data);
				Toolkit.PullExceptions(this.Handle);
				return new Guid(data);
			}
			set
			{
				throw new NotSupportedException("The id of a remote service cannot be changed");
			}
		}

		/// <summary>
		/// The SDP record that describes the service.
		/// </summary>
		public ServiceRecord ServiceRecord
		{
			get
			{
				IntPtr record = Service_GetServiceRecord(this.Handle);
				Toolkit.PullExceptions(this.Handle);
				return new ServiceRecord(record);
			}
		}

		/// <summary>
		/// Creates a RemoteService or a LocalService, depending on where the service lives.
		/// </summary>
		static internal Service Create(IntPtr servicePtr)
		{
			if (Service_IsRemote(servicePtr) == true)
				return new RemoteService(servicePtr);
			else
				return new LocalService(servicePtr);
		}
	}
}
