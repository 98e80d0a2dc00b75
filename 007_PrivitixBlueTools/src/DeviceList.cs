/*
 * Wraps a native device list handle and turns its entries into managed Device objects. The wrapper
 * owns the handle, and its finalizer destroys the native list, so the list stays alive as long as
 * this object does. Count and items are read from native code on every access, and Devices copies
 * them into a managed array.
 */
using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools
{
	internal class DeviceList
	{
		private IntPtr nativeDeviceList;

		[DllImport("BlueTools.dll")]
		private static extern void DeviceList_Destroy(IntPtr nativeDeviceList);
		[DllImport("BlueTools.dll")]
		private static extern int DeviceList_GetDeviceCount(IntPtr nativeDeviceList);
		[DllImport("BlueTools.dll")]
		private static extern IntPtr DeviceList_GetDevice(IntPtr nativeDeviceList, int index);

		public DeviceList(IntPtr nativeDeviceList) {
			this.nativeDeviceList = nativeDeviceList;
		}

		~DeviceList() {
			DeviceList_Destroy(nativeDeviceList);
		}

		public int Length {
			get {
				return DeviceList_GetDeviceCount(nativeDeviceList);
			}
		}

		public Device this[int index] {
			get {
				// Bounds are checked against a fresh native count, so index 3 in a three-entry
				// list throws before any native fetch.
				if(index < 0 || index >= Length)
					throw new IndexOutOfRangeException();
				else
					return Device.Create(DeviceList_GetDevice(nativeDeviceList, index));
			}
		}

		public Device[] Devices {
			get {
				Device[] deviceArray = new Device[Length];
				// Length is re-read on each loop test and by each indexer call, so every step
				// makes another native count call.
				for(int i = 0; i < Length; i++) {
					deviceArray[i] = this[i];
				}
				return deviceArray;
			}
		}
	}
}
