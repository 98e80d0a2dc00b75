namespace Privitix.BlueTools
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

    /// <summary>
    /// <br>A Server is a representation of a local Bluetooth device (eg. your computer).
    /// It provides access to the computer's own current configuration and contains the advertise and 
    /// deadvertise methods used to repsectively advertise (prepare a service to accept remote clients) and
    /// deadvertise (ready a service for destruction) a service. <br></br><br>The Server class will
    /// be instantiated by the Bluetooth enviorment in response to an event, such as a local service being
    /// advertised. In such an event, the Server class provides acccess to the advertised service.</br>
    /// </summary>
    public class Server : Device
	{
		[DllImport("BlueTools.dll")]
		static extern void Server_Destroy(IntPtr nativeServer);

		[DllImport("BlueTools.dll")]
		static extern void Server_Advertise(IntPtr nativeServer, IntPtr nativeService);

		[DllImport("BlueTools.dll")]
		static extern void Server_Advertise2(IntPtr nativeServer, IntPtr nativeService, int SCN);

		[DllImport("BlueTools.dll")]
		static extern void Server_Deadvertise(IntPtr nativeServer, IntPtr nativeService);


		private IntPtr nativeServer;
		
		internal Server(IntPtr nativeServer) : base(nativeServer)
		{
			// The handle is validated before it is kept; the base constructor has already stored
			// it.
			Toolkit.PullExceptions(nativeServer);
			this.nativeServer = nativeServer;
		}


		#region Properties 

		public override Service[] Services
		{
			get
			{	
				return base.Services;
			}
		}

		#endregion


		#region Public_Methods 

		/// <summary>
		/// Advertises an available local service (registers it with the referenced server) so that a remote client can connect to it.
		/// <br>The service will be advertised with this Server's computer.</br>
		/// </summary>
		/// <param name="service">The local service to advertise.</param>
		public void Advertise(Service service)
		{
			Server_Advertise(nativeServer, service.Handle);
			Toolkit.PullExceptions(nativeServer);
		}


		/// <summary>
		/// Advertises an available local service (registers it with the referenced server) so that a remote client can connect to it.
		/// <br>The service will be advertised with this Server's computer.</br>
		/// </summary>
		/// <param name="service">The local service to advertise.</param>
		/// <param name="SCN">Service channel number</param>
		public void Advertise(Service service, int SCN)
		{
			Server_Advertise2(nativeServer, service.Handle, SCN);
			Toolkit.PullExceptions(nativeServer);
		}				


		/// <summary>
		/// Deadvertises an available local service (unregisters it with the referenced server) so that the local service is no longer available to create connections with.
		/// </summary>
		/// <param name="service">The local service to deadvertise.</param>
		public void Deadvertise(Service service)
		{
			Server_Deadvertise(nativeServer, service.Handle);
			Toolkit.PullExceptions(nativeServer);
		}

		#endregion
	}
}
