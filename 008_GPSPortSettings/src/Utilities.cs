/*
 * Builds the list of serial ports offered for selection. It reads the active driver entries from
 * the registry, fills gaps so COM0 to COM9 always appear, adds the port the GPS multiplexer
 * currently uses, and adds a "(None)" entry numbered -1. getFriendlyName turns each driver's
 * registry key path into a display name. The result is sorted by port number through
 * PortInfoSorter, so "(None)" and any port whose number could not be parsed come first.
 * BaudRateArray lists the baud rates offered alongside the ports.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Collections;

namespace GPSPortSettings
{
    public class Utilities
    {
        public Utilities()
        {

        }
        /// <summary>
        /// Get the serial port name by the value.
        /// </summary>
        /// <returns>PortInfo[]</returns>
        public static PortInfo[] EnumPortsByDriver()
        {
            //Declare a generic collectioin of PortInfos
            ArrayList port_list = new ArrayList();
            //Open drivers actived registry.
            RegistryKey Active = Registry.LocalMachine.OpenSubKey(@"Drivers\Active");

            // Each subkey under Drivers\Active describes one loaded driver; only those whose Name
            // value starts with "COM" become ports.
            string[] subkeys = Active.GetSubKeyNames();
            foreach (string key in subkeys)
            {
                //Read driver name
                RegistryKey Key = Active.OpenSubKey(key);

                if (Key != null)
                {
                    object port_name_object = Key.GetValue("Name");
                    if ((port_name_object != null) && ((port_name_object as string).StartsWith("COM")))
                    {
                        string port_name = port_name_object.ToString();

                        // Get name of port
                        int port_number = -1;
                        // "COM5:" becomes "5:" after the prefix is dropped and "5" after the colon
                        // is removed, which parses to 5.
                        string tmpPortName = port_name.Substring(3);
                        //Replace the ":"
                        tmpPortName = tmpPortName.Replace(":","");
                        try
                        {
                            // A suffix that is not a number leaves port_number at -1, so the port
                            // is still listed but sorts beside "(None)".
                            port_number = int.Parse(tmpPortName);
                        }
                        catch (Exception)
                        {
                        }

                        string port_key = "" ;
                        // The Key value holds a registry path to the driver's own settings, which
                        // getFriendlyName reads.
                        object port_key_object = Key.GetValue("Key");

                        if (port_key_object != null)
                        {
                            port_key = port_key_object.ToString();
                        }
                        port_key = getFriendlyName(port_key);

                        // Both a null result and an empty name fall back to "Not named".
                        if (port_key != null)
                        {
                            if (port_key.Length == 0)
                            {
                                port_key = "Not named";
                            }
                        }
                        else
                        {
                            port_key = "Not named";
                        }

                        PortInfo port_info = new PortInfo(port_number, port_name, port_key);

                        port_list.Add(port_info);
                    }

                }

            }
            //Enum the com0~com9.
            for (int i = 0; i < 10; i++)
            {
                //set the init values of isfind and port.
                bool isFind = false;
                PortInfo portget = null;

                // Scans the whole list; a match only stops a placeholder being added for that
                // number.
                foreach (PortInfo p in port_list)
                {
                    if (p.PortNumber == i)
                    {
                        //Port find.
                        isFind = true;
                        portget = p;
                    }
                }
                if (!isFind)
                {
                    // Placeholders use "COMn" as both name and friendly name, so COM0 to COM9 are
                    // present even without an active driver.
                    PortInfo port = new PortInfo(i, "COM" + i.ToString(), "COM" + i.ToString());
                    port_list.Add(port);
                }

            }

            //Open the registry of current using serial port.
            RegistryKey current = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer\ActiveDevice");

            if (current != null)
            {
                object currentNo = current.GetValue("index");
                if (currentNo != null)
                {
                    // Every number from 0 to 9 is already listed at this point, so an entry is
                    // only added when the stored index is outside that range, for example 12.
                    int num = short.Parse(currentNo.ToString());
                    PortInfo Current = new PortInfo(num, "COM" + num.ToString(), "COM" + num.ToString());
                    // BinarySearch needs the list sorted by the same comparer, so the sort has to
                    // come before the search.
                    port_list.Sort(new PortInfoSorter());
                    // A negative result means no entry has that port number, since PortInfoSorter
                    // compares numbers only.
                    if (port_list.BinarySearch(0, port_list.Count, Current, new PortInfoSorter()) < 0)
                        port_list.Add(Current);
                    current.Close();
                }
            }

            //Add a none port to list
            PortInfo NonePort = new PortInfo(-1, "(None)", "(None)");
            port_list.Add(NonePort);
            // Sorting last puts "(None)", numbered -1, ahead of all numbered ports.
            port_list.Sort(new PortInfoSorter());
            //Return the port_list.
            return (PortInfo[])port_list.ToArray(typeof(PortInfo));
            
        }
        /// <summary>
        /// Get the friendlyName of the port drivers.
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        private static string getFriendlyName(string Key)
        {
            // The path is read relative to HKEY_LOCAL_MACHINE.
            RegistryKey port_key = Registry.LocalMachine.OpenSubKey(Key);

            if (port_key == null)
            {
                // Without the key, the last path segment serves as the name, so
                // "Drivers\BuiltIn\Serial" gives "Serial".
                return Path.GetFileName(Key);
            }

            object value_Object = port_key.GetValue("FriendlyName");

            if (value_Object == null)
            {
                return Path.GetFileName(Key);
            }

            string SingleString = value_Object as string;
            if (SingleString != null)
            {
                return SingleString;
            }

            // A multi-string value yields its first entry; any other value type returns null,
            // which the caller turns into "Not named".
            string[] StringArray = value_Object as string[];
            if ((StringArray != null) && (StringArray.Length > 0))
            {
                return StringArray[0];
            }

            return null;
        }
        /// <summary>
        /// an array contatining some usually baudrates.
        /// </summary>
        public static int[] BaudRateArray = new int[] { 300, 2400, 4800, 9600, 19200, 28800, 33600, 38400, 57600 };
        
    }
}
