/*
 * Managed front end for a native network handle that discovers, lists and connects Bluetooth
 * devices and exposes radio and stack settings. Most calls forward to the native function and then
 * call Toolkit.PullExceptions on the network handle before returning. Native device lists are
 * wrapped in DeviceList, whose finalizer frees them once the devices are copied out. Asynchronous
 * results arrive through the shared event dispatcher of the Manager, are filtered to this
 * network's handle, and are raised as the public discovery and error events. ConnectionEventArgs
 * is a plain holder for a session and its connection event type.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Privitix.BlueTools
{
	public class Network
	{
		private IntPtr nativeNetwork;

		[DllImport("BlueTools.dll")]
		private static extern void Network_Destroy(IntPtr hNetwork);
		[DllImport("BlueTools.dll")]
		private static extern void Network_DiscoverDevicesAsync(IntPtr hNetwork, int deviceClass);
		[DllImport("BlueTools.dll")]
		private static extern IntPtr Network_DiscoverDevices(IntPtr hNetwork, int deviceClass);
		[DllImport("BlueTools.dll")]
		private static extern IntPtr Network_FindGpsReceivers(IntPtr hNetwork);
		[DllImport("BlueTools.dll")]
		private static extern IntPtr Network_GetServer(IntPtr network);
		[DllImport("BlueTools.dll")]
		private static extern void Network_SetAutoDiscover(IntPtr network, bool autoDiscover);
		[DllImport("BlueTools.dll")]
		private static extern int Network_GetAutoDiscover(IntPtr network);
		[DllImport("BlueTools.dll")]
		private static extern IntPtr Network_GetDevices(IntPtr network);
		[DllImport("BlueTools.dll")]
		private static extern void Network_CancelDeviceDiscovery(IntPtr network);
		[DllImport("BlueTools.dll")]
		private static extern int Network_IsDiscoveryPending(IntPtr network);
		[DllImport("BlueTools.dll")]
		private static extern void Network_SetAutoRefreshInterval(IntPtr network, int milliseconds);
		[DllImport("BlueTools.dll")]
		private static extern int Network_GetAutoRefreshInterval(IntPtr network);
		[DllImport("BlueTools.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr Network_ConnectDevice(IntPtr network, IntPtr address, string name);
		[DllImport("BlueTools.dll")]
		private static extern void Network_GetStackVersion(IntPtr network, out int major, out int minor, out int revision, out int build);
		[DllImport("BlueTools.dll")]
		private static extern bool Network_HardwareAvailable(IntPtr network);
		[DllImport("BlueTools.dll")]
		private static extern int Network_GetDiscoverAll(IntPtr network);
		[DllImport("BlueTools.dll")]
		private static extern void Network_SetDiscoverAll(IntPtr network, bool bDiscoverAll);
		[DllImport("BlueTools.dll")]
		private static extern void Network_SetRadioStatus(IntPtr network, int iStatus);
		[DllImport("BlueTools.dll")]
		private static extern RadioStatus Network_GetRadioStatus(IntPtr network);

		public event BlueToolsEventHandler DeviceDiscoveryStarted;
		public event BlueToolsEventHandler DeviceDiscovered;
		public event BlueToolsEventHandler DeviceDiscoveryCompleted;
		public event BlueToolsEventHandler DeviceLost;
		public event BlueToolsEventHandler Error;

		/// <summary>
		/// Kept in a field so the finalizer can remove the exact delegate instance added in the
		/// constructor; a freshly built anonymous delegate would not match it.
		/// </summary>
		private NativeEventDelegate nativeEventHandler;

		/// <summary>
		/// Subscribes to the shared native event dispatcher; events are filtered by source handle,
		/// so several Network instances can share one dispatcher. The dispatcher holds this network
		/// only weakly, so a dropped network is still finalized.
		/// </summary>
		internal Network (IntPtr nativeNetwork) {
			this.nativeNetwork = nativeNetwork;
			WeakReference network = new WeakReference(this);
			// The delegate captures only the weak reference, never this, so once the network is
			// collected Target is null and events are skipped.
			nativeEventHandler = delegate(Event bluetoothEvent) {
				Network target = network.Target as Network;
				if (target != null)
					target.EventDispatcher_OnNativeEvent(bluetoothEvent);
			};
			Manager.InternalGetManager().EventDispatcher.OnNativeEvent += nativeEventHandler;
		}

		~Network() {
			// Unsubscribing before destroying the native handle stops the dispatcher from keeping
			// one dead handler for every collected network.
			Manager.InternalGetManager().EventDispatcher.OnNativeEvent -= nativeEventHandler;
			Network_Destroy(nativeNetwork);
		}

		public RemoteDevice ConnectDevice(Address deviceAddress, string deviceName) {
			// The name is marshalled as a Unicode string; a zero native handle comes back to the
			// caller as null rather than a RemoteDevice.
			IntPtr device = Network_ConnectDevice(nativeNetwork, deviceAddress.Handle, deviceName);
			Toolkit.PullExceptions(nativeNetwork);

			if(device != IntPtr.Zero)
				return new RemoteDevice(device);
			else
				return null;
		}

		public void DiscoverDevicesAsync() {
			// The overload without arguments passes 0 as the device class value.
			Network_DiscoverDevicesAsync(nativeNetwork, 0);
			Toolkit.PullExceptions(nativeNetwork);
		}

		public void DiscoverDevicesAsync(DeviceClass deviceClass) {
			Network_DiscoverDevicesAsync(nativeNetwork, (int)deviceClass);
			Toolkit.PullExceptions(nativeNetwork);
		}

		public Device[] DiscoverDevices() {
			// Toolkit.PullExceptions runs only after the devices are copied out of the native
			// list.
			DeviceList deviceList = new DeviceList(Network_DiscoverDevices(nativeNetwork, 0));
			Device[] devices = deviceList.Devices;
			Toolkit.PullExceptions(nativeNetwork);
			return devices;
		}

		public Device[] DiscoverDevices(DeviceClass deviceClass) {
			DeviceList deviceList = new DeviceList(Network_DiscoverDevices(nativeNetwork, (int)deviceClass));
			Device[] devices = deviceList.Devices;
			Toolkit.PullExceptions(nativeNetwork);
			return devices;
		}

		public RadioStatus RadioStatus {
			get {
				// The native function returns the RadioStatus enum directly, while the setter
				// below passes its numeric value as an int.
				RadioStatus radioStatus = Network_GetRadioStatus(nativeNetwork);
				Toolkit.PullExceptions(nativeNetwork);
				return radioStatus;
			}
			set {
				Network_SetRadioStatus(nativeNetwork, (int)value);
				Toolkit.PullExceptions(nativeNetwork);
			}
		}

		public Device[] FindGpsReceivers() {
			DeviceList deviceList = new DeviceList(Network_FindGpsReceivers(nativeNetwork));
			Device[] gpsReceivers = deviceList.Devices;
			Toolkit.PullExceptions(nativeNetwork);
			return gpsReceivers;
		}

		/// <summary>
		/// Each listed Device is cast to RemoteDevice; an entry of another Device type makes the
		/// cast throw InvalidCastException.
		/// </summary>
		public RemoteDevice[] Devices {
			get {
				DeviceList deviceList = new DeviceList(Network_GetDevices(nativeNetwork));
				Device[] devices = deviceList.Devices;
				Toolkit.PullExceptions(nativeNetwork);

				RemoteDevice[] remoteDevices = new RemoteDevice[devices.Length];
				for(int i = 0; i < devices.Length; i++) {
					remoteDevices[i] = (RemoteDevice)devices[i];
				}

				return remoteDevices;
			}
		}

		public Server Server {
			get {
				// A new Server wrapper is built on every read, even when the native handle is
				// zero.
				IntPtr server = Network_GetServer(nativeNetwork);
				Toolkit.PullExceptions(nativeNetwork);
				return new Server(server);
			}
		}

		public bool AutoDiscovery {
			get {
				// Any nonzero native result reads as true, so both 1 and -1 give true.
				return (Network_GetAutoDiscover(nativeNetwork) == 0) ? false : true;
			}
			set {
				Network_SetAutoDiscover(nativeNetwork, value);
				Toolkit.PullExceptions(nativeNetwork);
			}
		}

		public void CancelDeviceDiscovery() {
			Network_CancelDeviceDiscovery(nativeNetwork);
			Toolkit.PullExceptions(nativeNetwork);
		}

		public bool DiscoveryPending {
			get {
				// Same int-to-bool rule as AutoDiscovery: only 0 reads as false.
				return (Network_IsDiscoveryPending(nativeNetwork) == 0) ? false : true;
			}
		}

		/// <summary>
		/// Milliseconds, going by the native parameter name; values pass to native code unchecked
		/// and, unlike most setters here, without Toolkit.PullExceptions.
		/// </summary>
		public int AutoRefreshInterval {
			get {
				return Network_GetAutoRefreshInterval(nativeNetwork);
			}
			set {
				Network_SetAutoRefreshInterval(nativeNetwork, value);
			}
		}

		public Version StackVersion {
			get {
				int major = 0, minor = 0, revision = 0, build = 0;
				Network_GetStackVersion(nativeNetwork, out major, out minor, out revision, out build);
				// Version rejects negative parts with ArgumentOutOfRangeException, so a negative
				// native field fails here.
				return new Version(major, minor, revision, build);
			}
		}

		public bool IsHardwareAvailable {
			get {
				return Network_HardwareAvailable(nativeNetwork);
			}
		}

		public bool DiscoverAll {
			get {
				// Only 0 reads as false; the setter passes the bool straight through without
				// Toolkit.PullExceptions.
				return (Network_GetDiscoverAll(nativeNetwork) == 0) ? false : true;
			}
			set {
				Network_SetDiscoverAll(nativeNetwork, value);
			}
		}

		private void OnDeviceDiscovered(RemoteDevice discoveredDevice) {
			if(DeviceDiscovered!=null)
				DeviceDiscovered(this, new DiscoveryEventArgs(EventType.DeviceDiscovered, discoveredDevice));
		}

		private void OnDeviceDiscoveryCompleted(Device[] discoveredDevices) {
			if(DeviceDiscoveryCompleted!=null)
				DeviceDiscoveryCompleted(this, new DiscoveryEventArgs(EventType.DeviceDiscoveryCompleted, discoveredDevices));
		}

		private void OnDeviceLost(RemoteDevice lostDevice) {
			if(DeviceLost!=null)
				DeviceLost(this, new DiscoveryEventArgs(EventType.DeviceLost, lostDevice));
		}

		private void OnDeviceDiscoveryStarted() {
			if(DeviceDiscoveryStarted!=null)
				DeviceDiscoveryStarted(this, new DiscoveryEventArgs(EventType.DeviceDiscoveryStarted, null));
		}

		private void OnError(ErrorEventArgs eventArgs) {
			if(Error!=null)
				Error(this, eventArgs);
		}

		/// <summary>
		/// Called for every event on the shared dispatcher; only events whose source handle equals
		/// this network's handle are acted on.
		/// </summary>
		private void EventDispatcher_OnNativeEvent(Event bluetoothEvent) {
			if(bluetoothEvent.Source.Handle == nativeNetwork) {
				switch(bluetoothEvent.Type) {
				// These two types are accepted and dropped; any type not listed below is dropped
				// too.
				case EventType.ServiceDiscovered:
				case EventType.ConnectionFailed:
					break;
				case EventType.DeviceDiscovered:
					OnDeviceDiscovered(new RemoteDevice(bluetoothEvent.EventObject));
					break;
				case EventType.DeviceDiscoveryCompleted:
					// The event object is a native device list; the DeviceList wrapper copies it
					// into an array and frees it later through its finalizer.
					OnDeviceDiscoveryCompleted(new DeviceList(bluetoothEvent.EventObject).Devices);
					break;
				case EventType.DeviceLost:
					OnDeviceLost(new RemoteDevice(bluetoothEvent.EventObject));
					break;
				case EventType.DeviceDiscoveryStarted:
					OnDeviceDiscoveryStarted();
					break;
				case EventType.Error:
				{
					// The message and error number are read from the network handle, not from the
					// event object, then combined into ErrorEventArgs.
					IntPtr messagePtr = Toolkit.GetErrorMessage(nativeNetwork);
					string message = Toolkit.BstrToString(messagePtr);
					OnError(new ErrorEventArgs((ErrorCode)Toolkit.GetErrorNumber(nativeNetwork), message));
					break;
				}
				}
			}
		}
	}

	/// <summary>
	/// Event arguments for connection events, holding a session and a connection event type that is
	/// visible only inside the assembly.
	/// </summary>
	public class ConnectionEventArgs : BlueToolsEventArgs
	{
		private Session session;
		private ConnectionEventType connectionEventType;

		internal ConnectionEventArgs(EventType eventType, ConnectionEventType connectionEventType, Session session) : base(eventType)
		{
			this.session = session;
			this.connectionEventType = connectionEventType;
		}

		internal ConnectionEventType ConnectionEventType {
			get { return connectionEventType; }
		}

		public Session Session {
			get { return session; }
		}
	}
}
