using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace Privitix.BlueTools
{
	/// <summary>
	/// Ordered by Name, so sorting a list of services sorts them alphabetically.
	/// </summary>
	public class RemoteService : Service, System.IComparable
	{
		[DllImport("BlueTools.dll")]
		static extern IntPtr RemoteService_GetProvider(IntPtr nativeService);

		[DllImport("BlueTools.dll")]
		static extern int RemoteService_GetConnectionTimeout(IntPtr nativeService);

		[DllImport("BlueTools.dll")]
		static extern void RemoteService_SetConnectionTimeout(IntPtr nativeService, int timeout);
		
	   
		internal RemoteService(IntPtr nativeService) : base(nativeService)
		{
		}


		/// <summary>
		/// The stream to communicate over with the connected remote service.
		/// </summary>
		public ServiceStream Stream
		{
			get
			{
				// The error is pulled from the service handle, not the provider, after the stream
				// wrapper is built.
				IntPtr nativeProvider = RemoteService_GetProvider(this.Handle);
				ServiceStream st = new ServiceStream(nativeProvider);
				Toolkit.PullExceptions(this.Handle);
				return st;
			}
			
		}


		/// <summary>
		/// Sets or gets the time our client implementation of RFCOMM will wait for a reply to a connect request. If this timeout is exceeded, the connect attempt will be aborted.
		/// </summary>
		public int ConnectionTimeout
		{
			get
			{
				return RemoteService_GetConnectionTimeout(this.Handle);
			}
			set
			{
				RemoteService_SetConnectionTimeout(this.Handle, value);
			}
		}


		public int CompareTo(object obj) 
		{
			// Throws InvalidCastException when obj is not a RemoteService.
			RemoteService service = (RemoteService) obj;
			return this.Name.CompareTo(service.Name);
		}


	}
}
