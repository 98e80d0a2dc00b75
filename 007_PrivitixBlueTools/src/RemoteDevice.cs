using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools
{
    /// <summary>
    /// Represents a remote device
    /// </summary>
    public class RemoteDevice : Device, IComparable
    {
        /// <summary>
        /// Every RemoteDevice subscribes to the shared dispatcher and so receives every native
        /// event. EventDispatcher_OnNativeEvent keeps only those whose source handle matches this
        /// device.
        /// </summary>
        internal RemoteDevice(System.IntPtr nativeRemoteDevice): base(nativeRemoteDevice)
        {
            nativeEventHandler = new NativeEventDelegate(new WeakNativeEventHandler(this).Handle);
            Manager.InternalGetManager().EventDispatcher.OnNativeEvent += nativeEventHandler;
        }

        private NativeEventDelegate nativeEventHandler;

        private sealed class WeakNativeEventHandler
        {
            private readonly WeakReference device;

            public WeakNativeEventHandler(RemoteDevice device)
            {
                this.device = new WeakReference(device);
            }

            public void Handle(Event bluetoothEvent)
            {
                RemoteDevice target = device.Target as RemoteDevice;
                if (target != null)
                    target.EventDispatcher_OnNativeEvent(bluetoothEvent);
            }
        }

        /// <summary>
        /// Detaches the <see cref="RemoteDevice"/> from native event notifications.
        /// </summary>
        ~RemoteDevice()
        {
            // Removes the delegate added in the constructor.
            Manager.InternalGetManager().EventDispatcher.OnNativeEvent -= nativeEventHandler;
        } 
        
        /// <summary>
        /// Connects to a service on a remote device
        /// </summary>
        /// <param name="serviceChannelNumber">The channel number used by the service.</param>
        /// <param name="serviceName">A unique service name. The name will be used connect to the service from RFCOMM</param>
        public RemoteService ConnectService(int serviceChannelNumber, string serviceName)
        {
			// The service name is marshalled as a UTF-16 string.
			System.IntPtr nativeService = RemoteDevice_ConnectService(this.Handle, serviceChannelNumber, serviceName);
			// Exceptions are pulled before the handle is checked, so a native error surfaces as an
			// exception. A zero handle with no error gives null.
			Toolkit.PullExceptions(this.Handle);

			if (nativeService != System.IntPtr.Zero)
				return new RemoteService(nativeService);

			return null;
        }

        /// <summary>
        /// Starts discovery of services on the remote device. 
        /// </summary>
        /// <param name="serviceType">Only services of this type will be returned. Use ServiceType.PublicBrowseGroup to List all public services. </param>
        /// <remarks>This method is not blocking. Use <see cref="ServiceDiscoveryCompleted"/> event to get notified when the process is complete.</remarks>
        public void DiscoverServicesAsync(ServiceType serviceType)
        {
            // Returns once the request has started. Results arrive through
            // ServiceDiscoveryStarted, ServiceDiscovered and ServiceDiscoveryCompleted, raised
            // only for events whose source is this device.
            RemoteDevice_DiscoverServicesAsync(this.Handle, serviceType.Handle);
            Toolkit.PullExceptions(this.Handle);
        } 

        /// <summary>
        /// Starts discovery of services on the remote device. <see cref="Privitix.BlueTools.RemoteService"/> objects are returned.
        /// </summary>
        /// <param name="serviceType">Only services of this type will be returned. </param>
        /// <returns>A list of discovered service instances</returns>
        /// <remarks>This method is blocking. Use ServiceType.PublicBrowseGroup to List all public services.</remarks>
        public Privitix.BlueTools.Service[] DiscoverServices(ServiceType serviceType)
        {
            // Blocks until the native call returns.
            System.IntPtr list = RemoteDevice_DiscoverServices(this.Handle, serviceType.Handle);
			Toolkit.PullExceptions(this.Handle);

			// A zero list means no services were found and gives an empty array, never null.
			if (list == System.IntPtr.Zero)
				return new Service[0];
			else
				return new ServiceList(list).Services;
        }             

        /// <summary>
        /// Performs a synchronous bonding with the remote device. Must be called before connecting any services to the remote device for 
        /// the connection to be authenticated.
        /// </summary>
		/// <param name="pincode">Pincode to authenticate with.</param>
        public void Bond(string pincode)
        {
            // The pincode is marshalled as a UTF-16 string; a null string is passed as a null
            // pointer.
            RemoteDevice_Bond(this.Handle, pincode);
            Toolkit.PullExceptions(this.Handle);
        }

        /// <summary>
        /// Removes bonding with remote device
        /// </summary>
        public void Unbond()
        {
            RemoteDevice_Unbond(this.Handle);
            Toolkit.PullExceptions(this.Handle);
        }

        /// <summary>
        /// Start asynchronous bonding with the remote device. Must be called before connecting any services to the remote device for 
        /// the connection to be authenticated.
        /// </summary>
        /// <param name="pincode">Pincode to authenticate with.</param>
        /// <remarks>Listen to <see cref="BondCompleted"/>, <see cref="BondStarted"/> or <see cref="Error"/> to track status</remarks>
        public void BondAsync(string pincode)
        {
            // Returns once bonding has started. The outcome arrives through BondStarted,
            // BondCompleted or Error.
            RemoteDevice_BondAsync(this.Handle, pincode);
            Toolkit.PullExceptions(this.Handle);
        }

        /// <summary>
        /// Start asynchronous removal of bonding with remote device.
        /// </summary>
        public void UnbondAsync()
        {
            RemoteDevice_UnbondAsync(this.Handle);
            Toolkit.PullExceptions(this.Handle);
        }      

        #region Properties

        /// <summary>
        /// Gets a value indicating if the device is bonded.
        /// </summary>
        public bool Bonded
        {
            get
            {
                bool bond = RemoteDevice_Bonded(this.Handle);
                Toolkit.PullExceptions(this.Handle);
                return bond;
            }
        }

        /// <summary>
        /// Gets a value indicating if bonding is in progress.
        /// </summary>
        public bool IsBondPending
        {
            get
            {
                bool isBondPending = RemoteDevice_IsBondPending(this.Handle);
                Toolkit.PullExceptions(this.Handle);
                return isBondPending;
            }
        }

        /// <summary>
        /// Gets a value indicating if asynchronous service discovery is in progress
        /// </summary>
        public bool DiscoveryPending
        {
            get
            {
                // The native side returns an int, and any nonzero value means discovery is
                // pending.
                bool discoveryPending = RemoteDevice_IsDiscoveryPending(this.Handle) != 0;
                Toolkit.PullExceptions(this.Handle);
                return discoveryPending;
            }
        }

        /// <summary>
        /// Gets current signal strength
        /// </summary>
        public int SignalStrength
        {
            get
            {
                // The value comes straight from the native layer; units and range are not changed
                // here.
                int signalStrength = RemoteDevice_GetSignalStrength(this.Handle); 
                Toolkit.PullExceptions(this.Handle); 
                return signalStrength;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when bonding has started
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when a remote device is bonding</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler BondStarted;

        /// <summary>
        /// Occurs when bonding has completed
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when the bonding process is completed</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler BondCompleted;

        /// <summary>
        /// Occurs when removal of bonding has started
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when removal of bonding starts</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler UnbondStarted;

        /// <summary>
        /// Occurs when removal of bonding has completed
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when removal of bonding is completed</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler UnbondCompleted;

        /// <summary>
        /// Occurs when service discovery starts
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when service discovery starts</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler ServiceDiscoveryStarted;

        /// <summary>
        /// Occurs when a service is discovered
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when servicediscovery finds a new service</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler ServiceDiscovered;

        /// <summary>
        /// Occurs when service discovery is complete
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when the service discovery process is completed</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler ServiceDiscoveryCompleted;

        /// <summary>
        /// Occurs when an error has occured in the current operation
        /// </summary>
        /// <remarks>Attach an event handler to receive notification when an abnormal end of the operation is detected</remarks>
        public event Privitix.BlueTools.BlueToolsEventHandler Error;

        /// <summary>
        /// The On* methods call handlers on whatever thread the dispatcher delivered the native
        /// event on; nothing here moves them to the UI thread.
        /// </summary>
        private void OnServiceDiscoveryStarted()
        {
            if(ServiceDiscoveryStarted != null)
                ServiceDiscoveryStarted(this, new DiscoveryEventArgs(EventType.ServiceDiscoveryStarted, null));
        }

        private void OnServiceDiscovered(RemoteService discoveredService)
        {
            if(ServiceDiscovered != null)
                ServiceDiscovered(this, new DiscoveryEventArgs(EventType.ServiceDiscovered, discoveredService));
        }        

        /// <summary>
        /// discoveredServices may hold null entries where the native list held a zero handle.
        /// </summary>
        private void OnServiceDiscoveryCompleted(Privitix.BlueTools.Service [] discoveredServices) 
        {
            if(ServiceDiscoveryCompleted != null)
                ServiceDiscoveryCompleted(this, new DiscoveryEventArgs(EventType.ServiceDiscoveryCompleted, discoveredServices));
        }

        private void OnError(ErrorEventArgs eventArgs) 
        {
			if(Error != null)
				Error(this, eventArgs);			
        }

        private void OnBondStarted()
        {
            if(BondStarted != null)
                BondStarted(this, new BondEventArgs(EventType.BondStarted, this));
        }

        private void OnBondCompleted()
        {
            if(BondCompleted != null)
                BondCompleted(this, new BondEventArgs(EventType.BondCompleted, this));
        }

        private void OnUnbondStarted()
        {
            if(UnbondStarted != null)
                UnbondStarted(this, new BondEventArgs(EventType.UnbondStarted, this));
        }

        private void OnUnbondCompleted()
        {
            if(UnbondCompleted != null)
                UnbondCompleted(this, new BondEventArgs(EventType.UnbondCompleted, this));
        }

        /// <summary>
        /// Events from other devices are ignored, and so are event types without a case below.
        /// </summary>
        private void EventDispatcher_OnNativeEvent(Event bluetoothEvent)
        {
			switch (bluetoothEvent.Type)
			{
				case EventType.ServiceDiscoveryStarted:
					{
						if((bluetoothEvent.Source.Handle) == (Handle))
							this.OnServiceDiscoveryStarted();	
					}

					break;
							
				case EventType.ServiceDiscovered:
					{
						if((bluetoothEvent.Source.Handle) == (Handle))
							this.OnServiceDiscovered(new RemoteService(bluetoothEvent.EventObject));	
					}

					break;

				case EventType.ServiceDiscoveryCompleted:
					{
						if((bluetoothEvent.Source.Handle) == (Handle)) 
							this.OnServiceDiscoveryCompleted(new ServiceList(bluetoothEvent.EventObject).Services);	
					}

					break;	

				case EventType.Error:
					{ 
						if((bluetoothEvent.Source.Handle) == (Handle))
						{
							// The error text and number are read from this device's handle when
							// the event is handled, so they reflect the device's latest error at
							// that moment.
							IntPtr bstrError = Toolkit.GetErrorMessage(this.Handle);
							String error = Toolkit.BstrToString(bstrError);
							// A number with no matching ErrorCode member still casts, giving an
							// unnamed enum value.
							OnError(new ErrorEventArgs((ErrorCode)Toolkit.GetErrorNumber(this.Handle), error));
						}
					}

					break;

				case EventType.BondStarted:
					{
						if((bluetoothEvent.Source.Handle) == (Handle))
							this.OnBondStarted();
					}

					break;

				case EventType.BondCompleted:
					{
						if((bluetoothEvent.Source.Handle) == (Handle))
							this.OnBondCompleted();
					}

					break;

				case EventType.UnbondStarted:
					{
						if((bluetoothEvent.Source.Handle) == (Handle))
							this.OnUnbondStarted();
					}

					break;

				case EventType.UnbondCompleted:
					{
						if((bluetoothEvent.Source.Handle) == (Handle))
							this.OnUnbondCompleted();
					}

					break;												
			}
        }
        #endregion

        #region Externals

        [DllImport("BlueTools.dll")]
        private static extern IntPtr RemoteDevice_DiscoverServices(IntPtr nativeDevice, IntPtr serviceID);

        [DllImport("BlueTools.dll")]
        private static extern void RemoteDevice_DiscoverServicesAsync(IntPtr nativeDevice, IntPtr serviceID);

        [DllImport("BlueTools.dll")]
        private static extern int RemoteDevice_IsDiscoveryPending(IntPtr nativeDevice);

        [DllImport("BlueTools.dll")]
        private static extern bool RemoteDevice_Bonded(IntPtr nativeDevice);
		
        [DllImport("BlueTools.dll")]
        private static extern IntPtr RemoteDevice_Bond(IntPtr nativeDevice, [MarshalAs(UnmanagedType.LPWStr)]String passkey);

        [DllImport("BlueTools.dll")]
        private static extern void RemoteDevice_Unbond(IntPtr nativeDevice);

        [DllImport("BlueTools.dll")]
        private static extern IntPtr RemoteDevice_BondAsync(IntPtr nativeDevice, [MarshalAs(UnmanagedType.LPWStr)]String passkey);

        [DllImport("BlueTools.dll")]
        private static extern void RemoteDevice_UnbondAsync(IntPtr nativeDevice);

        [DllImport("BlueTools.dll")]
        private static extern bool RemoteDevice_IsBondPending(IntPtr nativeDevice);

        [DllImport("BlueTools.dll")]
        private static extern IntPtr RemoteDevice_ConnectService(IntPtr nativeDevice, int channel, [MarshalAs(UnmanagedType.LPWStr)]String name);

        [DllImport("BlueTools.dll")]
        private static extern int RemoteDevice_GetSignalStrength(IntPtr nativeDevice);

        #endregion
        
        #region IComparable Members

		/// <summary>
		/// Compares RemoteDevice with an Object.
		/// </summary>
		public int CompareTo(object obj)
		{
			// obj must be a non-null RemoteDevice, or the cast or the Name read throws. Ordering
			// is by Name, so this device's Name must also be non-null.
			RemoteDevice o = (RemoteDevice) obj;
			return this.Name.CompareTo(o.Name);
		}

		#endregion
    }
}
