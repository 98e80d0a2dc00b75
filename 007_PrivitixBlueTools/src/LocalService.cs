using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace Privitix.BlueTools
{
	/// <summary>
	/// A service offered by this device; it learns of advertising and client connections through
	/// the shared event dispatcher.
	/// </summary>
	public class LocalService : Service
	{
		public event BlueToolsEventHandler Advertised;
		public event BlueToolsEventHandler Deadvertised;
		public event BlueToolsEventHandler ClientConnected;
		public event BlueToolsEventHandler ClientDisconnected;


		[DllImport("BlueTools.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr LocalService_Create(IntPtr serviceId, string name, string comment);

		[DllImport("BlueTools.dll")]
		static extern void LocalService_SetServiceID(IntPtr serviceId, byte[] data);

		[DllImport("BlueTools.dll")]
		static extern IntPtr LocalService_GetServiceClassIDList(IntPtr nativeService);


		
		// should only be called from the DLL
		internal LocalService(IntPtr nativeService) : base(nativeService)
		{
		
		}

		
		/// <summary>
		/// A null comment is sent as an empty string, since the native side takes a string.
		/// </summary>
		public LocalService(ServiceType serviceType, string name, string comment) : base(LocalService_Create(serviceType.Handle, name, (comment == null ? "" : comment)))
		{
			// Requires GetManager to have been called first; InternalGetManager returns null
			// otherwise and this throws.
			Manager.InternalGetManager().EventDispatcher.OnNativeEvent += new NativeEventDelegate(EventDispatcher_OnNativeEvent);
		}


		~LocalService() 
		{
			// Removing a newly built delegate works because delegates to the same target and
			// method compare equal.
			Manager.InternalGetManager().EventDispatcher.OnNativeEvent -= new NativeEventDelegate(EventDispatcher_OnNativeEvent);
		}


		public override Guid ServiceID
		{
			get 
			{
				return base.ServiceID;
			}
			set 
			{
				GCHandle idHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
				
				// The Guid goes to native code as its 16-byte array.
				LocalService_SetServiceID(this.Handle, value.ToByteArray());
				idHandle.Free();
			}
		}

		/// <summary>
		/// The service classes the service belongs to, as its SDP record lists them; changes go to
		/// the record.
		/// </summary>
		public Privitix.BlueTools.SDP.ServiceClassIDList ServiceClassIDList
		{
			get
			{
				IntPtr nativeList = LocalService_GetServiceClassIDList(this.Handle);
				Toolkit.PullExceptions(this.Handle);
				return new Privitix.BlueTools.SDP.ServiceClassIDList(new List(nativeList));
			}
		}

		/// <summary>
		/// The method executed when the service is advertised.
		/// </summary>
		/// <param name="server">The local server adapter that advertised this local service.</param>
		protected virtual void OnAdvertised(Server server)
		{
			if (Advertised != null)
			{
				Advertised(this, new AdvertiseEventArgs(EventType.ServiceAdvertised, server) );
			}

		}

		/// <summary>
		/// The method executed when the service is deadvertised.
		/// </summary>
		/// <param name="server">The local server adapter that no longer advertises this local service.</param>
		protected virtual void OnDeadvertised(Server server)
		{
			if (Deadvertised != null)
			{
				Deadvertised(this, new AdvertiseEventArgs(EventType.ServiceDeadvertised, server) );
			}

		}

		protected virtual void OnClientConnected(Session session)
		{
			if (ClientConnected != null)
			{
				ClientConnected(this, new ConnectionEventArgs(EventType.ClientConnected, ConnectionEventType.Connected, session) );
			}
		}


		protected virtual void OnClientDisconnected(Session session)
		{
			if (ClientDisconnected != null)
			{
				ClientDisconnected(this, new ConnectionEventArgs(EventType.ClientDisconnected, ConnectionEventType.Disconnected, session) );
			}

		}





		private void EventDispatcher_OnNativeEvent(Event bluetoothEvent)
		{			
			// Every LocalService sees all native events, so only those whose source is this
			// service are handled.
			if (bluetoothEvent.Source.Handle == this.Handle)
			{
				switch(bluetoothEvent.Type)
				{
					case EventType.ServiceAdvertised:
						// event object is a server	
						this.OnAdvertised(new Server(bluetoothEvent.EventObject));
						break;
					case EventType.ServiceDeadvertised:
						// event object is a server
						this.OnDeadvertised(new Server(bluetoothEvent.EventObject));
						break;
					case EventType.ClientConnected:
						this.OnClientConnected(new Session(bluetoothEvent.EventObject));
						break;
					case EventType.ClientDisconnected:
						this.OnClientDisconnected(new Session(bluetoothEvent.EventObject));
						break;
				}

			} 
		}
		
	}
}
