using System;
using System.Collections;
using System.IO.Ports;
using Microsoft.Win32;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.Player
{
	/// <summary>
	/// Enumerates the serial ports registered with the device drivers.
	/// </summary>
	public class ComPortEnum
	{
		/// <summary>
		/// Given the current list of portnames
		/// </summary>
		/// <returns></returns>
		public static PortInfo[] EnumPortsByDriver( )
		{
			// Every driver whose Name begins with "COM" becomes one entry here; ports 1 to 9 that
			// are absent are then added as placeholders and the list is sorted by number.
			ArrayList portList = new ArrayList();

			// hkey_local_machine\drivers\active 

			RegistryKey driversRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Drivers\Active");

			string[] driversList = driversRoot.GetSubKeyNames();

			foreach (string driverNo in driversList)
			{
				RegistryKey driver = driversRoot.OpenSubKey(driverNo);
				if (driver != null)
				{
					object name = driver.GetValue("Name");
					if (name != null && (name as string).StartsWith("COM"))
					{
						//then we have a com port
						string portName = name.ToString();
						int portNumber;
						portNumber = -1;

						// "COM3:" becomes "3"; if the number cannot be parsed the port is still
						// listed, with number -1.
						string nameSeg = portName.Substring(3);
						nameSeg = nameSeg.Replace(":", "");
						try
						{
							portNumber = int.Parse(nameSeg);
						}
						catch (Exception e)
						{
							MessageBox.Show(LanguageEngine.GetString("Parse better"));
						}
	
						// The "Key" value points at the driver's own registry key, where the
						// friendly name is looked up.
						string key = "";
						//retrieve the friendly name
						object val = driver.GetValue("Key");
						if (val != null)
						{
							key = val.ToString();
						}

						string info = getFriendlyName( key );
						// getFriendlyName can return null or an empty string; both become "Not
						// named".
						if(info != null)
						{
							if (info.Length == 0)
								info = LanguageEngine.GetString("Not named");
						}
						else
							info = LanguageEngine.GetString("Not named");

						PortInfo pInfo = new PortInfo(portNumber, portName, info);
						portList.Add(pInfo);

					}
				}
			
			}

			// Only numbers 1 to 9 are padded, so a port such as COM12 appears only when it is
			// registered, and a duplicate number from the registry is kept twice.
			for (int i = 1; i < 10; ++i)
			{
				bool found = false;
				foreach (PortInfo port in portList)
				{
					if (port.PortNumber == i)
						found = true;
				}

				if (!found)
				{
                    PortInfo pInfo = new PortInfo(i, LanguageEngine.GetString("Port not present"), LanguageEngine.GetString("Port not present"));
					portList.Add(pInfo);

				}
			}

			// Sorting puts the placeholders among the real ports by number, and an unparsed port
			// (-1) comes first.
			portList.Sort(new PortInfoSorter());

			return (PortInfo[])portList.ToArray( typeof(PortInfo) );
		}



		//get the friendly name for the driver
		private static string getFriendlyName( string Key )
		{
			// An empty or missing key falls back to the last path segment of the key string.
			RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( Key );
			if(regkey == null)
				return System.IO.Path.GetFileName( Key );

			object keyVal = regkey.GetValue("FriendlyName");
			if(keyVal == null)
				return System.IO.Path.GetFileName( Key );

			string friendly = keyVal as string;
			if(friendly != null)
				return friendly;

			// FriendlyName may be stored as a multi-string; only its first entry is used, and an
			// empty array yields null.
			string[] friendlyList = keyVal as string[];
			if(friendlyList != null)
				if(friendlyList.Length > 0)
					return friendlyList[0];

			return null;
			

		}
	} // class ComPortEnum
}
