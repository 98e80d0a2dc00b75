/*
 * Models a Bluetooth device as a renamable script object with an ID string and two script
 * handlers, OnEncountered and OnLost. The constructor creates both handlers, and each takes one
 * string Address parameter. Their setters copy only Code, so the handler instances, names and
 * parameter lists set up here stay in place.
 */
using System.ComponentModel;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Attributes.Type;

namespace GartaFen.Bluetooth
{
	[ProjectIcon("BTBeacon.gif")]
	public class BluetoothDevice : RenamableScriptObject	{
		public BluetoothDevice() {
			// Both handlers must exist before any setter runs, because the setters write into them
			// instead of replacing them.
			_onEncountered = new Handler("OnEncountered");
			_onEncountered.Parameters = new Handler.Parameter[] { new Handler.Parameter("Address", typeof(string), "The globally-unique address of the bluetooth device, such as (00:01:02:03:04:05)") };
			_onLost = new Handler("OnLost");
			_onLost.Parameters = new Handler.Parameter[] { new Handler.Parameter("Address", typeof(string), "The globally-unique address of the bluetooth device, such as (00:01:02:03:04:05)") };
		}
		private string _id = "";
		[Description("The ID of the device. e.g. the phones name")]
		public string ID {
			get {
				return _id;
			}
			set {
				_id = value;
			}
		}
		private Handler _onEncountered;
		[Browsable(false)]
		public Handler OnEncountered {
			get {
				return _onEncountered;
			}
			set {
				_onEncountered.Code = value.Code;
			}
		}
		private Handler _onLost;
		[Browsable(false)]
		public Handler OnLost {
			get {
				return _onLost;
			}
			set {
				_onLost.Code = value.Code;
			}
		}
	}
}
