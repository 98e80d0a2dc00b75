using System;
using System.Threading;
using OpenNETCF.Desktop.Communication;

namespace GartaFen.EditorLib.ActiveSync
{
	/// <summary>
	/// The player installer's calls on the connected device: its type, the free space of a storage
	/// card, the CAB installer run on CABs, and the device's policy for unsigned CABs relaxed for the
	/// time of an install.
	/// </summary>
	public class MscapeRapi
	{
		private const string CabInstaller = "\\Windows\\wceload.exe";
		private const string PoliciesKey = "Security\\Policies\\Policies";
		/// <summary>The unsigned CABs policy (4101): 1 lets them install.</summary>
		private const string UnsignedCabsPolicy = "00001005";
		private static object _savedPolicy;

		/// <summary>
		/// Makes these calls reachable on the device. They need nothing there beyond RAPI, so this is
		/// true while the device is connected.
		/// </summary>
		public static bool InstallMscapeRapiFile(RAPI rapi)
		{
			return rapi.Connected;
		}

		/// <summary>True for a Pocket PC (touch screen), false for a Smartphone.</summary>
		public static bool GetDeviceType(RAPI rapi)
		{
			return rapi.GetDevicePlatformType().IndexOf("PocketPC") != -1;
		}

		/// <summary>Lets unsigned CABs install; secRelaxed tells whether the policy was changed.</summary>
		public static void DeactivateSecurity(RAPI rapi, ref bool secRelaxed)
		{
			CERegistryKey key = CERegistry.LocalMachine.OpenSubKey(PoliciesKey);
			object policy = key == null ? null : key.GetValue(UnsignedCabsPolicy);
			if (policy != null && policy.ToString() != "1")
			{
				_savedPolicy = policy;
				key.SetValue(UnsignedCabsPolicy, 1);
				secRelaxed = true;
			}
		}

		/// <summary>Puts back the policy that DeactivateSecurity changed.</summary>
		public static void ReactivateSecurity(RAPI rapi)
		{
			CERegistryKey key = CERegistry.LocalMachine.OpenSubKey(PoliciesKey);
			if (key != null && _savedPolicy != null)
				key.SetValue(UnsignedCabsPolicy, _savedPolicy);
		}

		/// <summary>
		/// Runs the device's CAB installer on each CAB (device paths) in turn, each time waiting up to
		/// a minute for it to take the CAB away, as it deletes a CAB it has installed. False when the
		/// installer can't be started.
		/// </summary>
		public static bool InstallCABS(RAPI rapi, string[] cabs)
		{
			foreach (string cab in cabs)
			{
				try
				{
					rapi.CreateProcess(CabInstaller, "/noui \"" + cab + "\"");
				}
				catch (Exception)
				{
					return false;
				}
				for (int i = 0; i < 600 && rapi.DeviceFileExists(cab); i++)
					Thread.Sleep(100);
			}
			return true;
		}

		/// <summary>The free bytes of the storage card (or device store) that holds a device path.</summary>
		public static long GetStorageCardBytesFree(string path, RAPI rapi)
		{
			return rapi.GetDeviceDiskFreeSpace(path);
		}
	}
}
