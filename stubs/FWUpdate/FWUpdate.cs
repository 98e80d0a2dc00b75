// Stand-in for the device maker's GPS firmware updater (Firmware\FWUpdate.exe, started by the
// player): no receiver is flashed here; it records its start in the device's registry
// (HKLM Software\FWUpdate, value Started) and ends.
using System;
using Microsoft.Win32;

namespace FWUpdate
{
	static class Program
	{
		static void Main()
		{
			Registry.LocalMachine.CreateSubKey(@"Software\FWUpdate").SetValue("Started", DateTime.Now.ToString("s"));
			Console.WriteLine("FWUpdate: started, no receiver to update");
		}
	}
}
