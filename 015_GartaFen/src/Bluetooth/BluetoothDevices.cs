/*
 * Once the mediascape has loaded outside editor mode, the Bluetooth stack is scanned on a timer.
 * Each scan's address-to-name table is compared with the previous one, and the encounter or loss
 * handlers are raised on this collection and on child BluetoothDevice objects whose ID equals the
 * device name. The timer and the exit hook flag are static, so one timer serves every instance,
 * while the table of the last scan is kept per instance. A scan that throws stops all further
 * scans for that instance. BTGroup is the group type that keeps nested groups holding
 * BluetoothDevice items.
 */
using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

namespace GartaFen.Bluetooth
{
	[Description("Allows a mediascape to react to Bluetooth devices")]
	[ProjectIcon("BT.gif")]
	public class BluetoothDevices : BaseScriptCollection, ISensor, INeedsDisposing, IGroupCollection
	{
		/// <summary>
		/// Script handler raised with the device name and address when a device appears; its
		/// parameters are declared in the constructor so scripts can see them.
		/// </summary>
		Handler _onDeviceEncountered;
		Handler _onDeviceLost;
		private bool _failed;

		public BluetoothDevices() : base()
		{
			// Discovery waits for the mediascape to finish loading; the handler unsubscribes
			// itself, so it runs at most once per instance.
			MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(MediascapeManager_Loaded);
			_onDeviceEncountered = new Handler("OnDeviceEncountered");
			_onDeviceEncountered.Description = "Triggered when any BT device is encountered (comes into range)";
			_onDeviceEncountered.Parameters = new Handler.Parameter[] {new Handler.Parameter("ID",typeof(string),"The name of the device"),
				new Handler.Parameter("Address",typeof(string),"The globally-unique address of the bluetooth device, such as (00:01:02:03:04:05)")};

			_onDeviceLost = new Handler("OnDeviceLost");
			_onDeviceLost.Description = "Triggered when any BT device is lost (goes out of range)";
			_onDeviceLost.Parameters = new Handler.Parameter[] {new Handler.Parameter("ID",typeof(string),"The name of the device"),
				new Handler.Parameter("Address",typeof(string),"The globally-unique address of the bluetooth device, such as (00:01:02:03:04:05)")};
		}
		/// <summary>
		/// Keys are address strings and values are device names from the last successful scan. It
		/// starts empty, so the first scan reports every device found as encountered.
		/// </summary>
		private Hashtable _hashtable = new Hashtable();

		private void MediascapeManager_Loaded(Mediascape scape)
		{
			MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_Loaded);
			// In editor mode no scan runs, so handlers never fire while the mediascape is being
			// edited.
			if (MediascapeManager.EaselMode != ToolkitMode.Editor)
				StartBTDiscovery();
		}

		/// <summary>
		/// Static, so all instances share this one timer and its 30-second interval.
		/// </summary>
		static Timer _btTimer = new Timer();

		public void Dispose()
		{
			MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_Loaded);
			_btTimer.Enabled = false;
			_btTimer.Tick -= new EventHandler(BtTimer_Tick);
			_hashtable.Clear();
		}
		#region COLLECTION
		[Browsable(false)]
		public override Type ItemType
		{
			get { return typeof(BluetoothDevice);}
		}

		[Browsable(false)]
		public Type GroupType
		{
			get { return typeof(BTGroup); }
		}
		#endregion

		#region INTERFACE
		[Browsable(false)]
		public override NotifyArrayList Items
		{
			get	{	return base.Items;	}
			set {	base.Items = value;	}
		}

		[Browsable(false)]
		public Handler OnDeviceEncountered
		{
			// Only the script code is copied, so the handler keeps the name, description and
			// parameters set in the constructor.
			set		{	_onDeviceEncountered.Code = value.Code;		}
			get		{	return _onDeviceEncountered;		}
		}

		[Browsable(false)]
		public Handler OnDeviceLost
		{
			set		{	_onDeviceLost.Code = value.Code;		}
			get		{	return _onDeviceLost;		}
		}
		#endregion

		static bool _connectedToAppExitEvent;
		public void StartBTDiscovery()
		{
			// Every 30 seconds the devices in range are discovered through the Bluetooth stack
			// (Privitix.BlueTools); a device that comes or goes raises this object's handler and
			// those of the BluetoothDevice whose ID is its name.
			if (!_connectedToAppExitEvent)
			{
				// The flag is static, so the stack manager is disposed at application exit by a
				// single hook, however many instances start discovery.
				_connectedToAppExitEvent = true;
				Application.ApplicationExit += delegate { Privitix.BlueTools.Manager.GetManager().Dispose(); };
			}
			_btTimer.Interval = 30000;
			// Removing before adding keeps this instance subscribed once, even if StartBTDiscovery
			// is called again.
			_btTimer.Tick -= new EventHandler(BtTimer_Tick);
			_btTimer.Tick += new EventHandler(BtTimer_Tick);
			_btTimer.Enabled = true;
			// The first scan runs at once instead of waiting 30 seconds for the first tick.
			Discover();
		}

		private void BtTimer_Tick(object sender, EventArgs e)
		{
			Discover();
		}

		private void Discover()
		{
			if (_failed)
				return;
			Hashtable found = new Hashtable();
			try
			{
				// Only the first network is scanned; a device reported twice under one address
				// keeps the last name seen.
				foreach (Privitix.BlueTools.Device d in Privitix.BlueTools.Manager.GetManager().Networks[0].DiscoverDevices())
					found[d.Address.ToString()] = d.Name;
			}
			catch (Exception e)
			{
				// A stack that can't discover is tried once; the mediascape goes on without it.
				_failed = true;
				Tracer.Error("Bluetooth discovery failed: " + e.Message);
				return;
			}
			// Example: the previous scan held A and B, and this one found B and C, so C is
			// reported as encountered, A as lost and B not at all.
			foreach (DictionaryEntry de in found)
				if (!_hashtable.ContainsKey(de.Key))
					Seen(_onDeviceEncountered, (string)de.Value, (string)de.Key, true);
			foreach (DictionaryEntry de in _hashtable)
				if (!found.ContainsKey(de.Key))
					Seen(_onDeviceLost, (string)de.Value, (string)de.Key, false);
			// The table is replaced only after a scan succeeds, so the next comparison uses the
			// latest complete result.
			_hashtable = found;
		}

		private void Seen(Handler handler, string id, string address, bool encountered)
		{
			// The collection's handler runs first, then those of every matching child. Matching is
			// by name, so all children with that ID fire, and they receive only the address.
			handler.Invoke(this, id, address);
			// The search is recursive, so devices placed inside BTGroup folders are reached too.
			foreach (IScriptObject o in ScriptUtils.ScriptObjectUtils.GetChildObjectsRecursive(this))
			{
				BluetoothDevice device = o as BluetoothDevice;
				if (device != null && device.ID == id)
					(encountered ? device.OnEncountered : device.OnLost).Invoke(device, address);
			}
		}
	}


	[ProjectIcon("group.gif")]
	public class BTGroup : Group
	{
		public BTGroup() : base()
		{
		}

		#region INTERFACE
		[Browsable(false)]
		public override Type GroupType
		{
			get { return typeof(BTGroup); }
		}

		[Browsable(false)]
		public override Type ItemType
		{
			get { return typeof(BluetoothDevice); }
		}
		#endregion
	}
}
