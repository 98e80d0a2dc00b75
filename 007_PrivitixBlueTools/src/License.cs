/*
 * Creates a native license object and passes a license key to it. Any exception from the first
 * native call, such as the library not being found, becomes a plain Exception with an installation
 * message. Setting LicenseKey then calls Toolkit.PullExceptions on the license handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools
{
	public class License
	{
		[DllImport("BlueTools.dll")]
		private static extern IntPtr License_Create();
		[DllImport("BlueTools.dll")]
		private static extern void License_Destroy(IntPtr handle);
		[DllImport("BlueTools.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr License_LicenseKey(IntPtr handle, string licenseKey);
		private IntPtr nativeLicense;

		public License()
		{
			try {
				nativeLicense = License_Create();
			} catch (Exception) {
				throw new Exception("BlueTools.dll not installed. Please visit tools-vendor.example/bluetools for more info");
			}
		}

		~License()
		{
			License_Destroy(nativeLicense);
		}

		public string LicenseKey {
			set {
				License_LicenseKey(nativeLicense, value);
				Toolkit.PullExceptions(nativeLicense);
			}
		}
	}
}
