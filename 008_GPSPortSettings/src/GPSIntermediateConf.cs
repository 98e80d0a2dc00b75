using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace GPSPortSettings
{
    /// <summary>
    /// Holds one receiver configuration: hardware port, speed and program port, read from the
    /// registry on construction.
    /// </summary>
    public class GPSIntermediateConf
    {
        private int _programPort;
        private int _hardwareport;
        private int _baudrate;

        public int Programport { get { return _programPort; } set { _programPort = value; } }

        public int Hardwareport { get { return _hardwareport; } set { _hardwareport = value; } }

        public int BaudRate { get { return _baudrate; } set { _baudrate = value; } }

        /// <summary>
        /// Ports stay -1 and BaudRate stays 0 when the registry keys are absent, so callers can
        /// tell "not configured".
        /// </summary>
        public GPSIntermediateConf()
        {
            //The default value if in case there are no relative settings in registry.
            this.Hardwareport = -1;
            this.Programport = -1;
            //Open the registry key of the hardware's serial port.
            RegistryKey HardPort = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Drivers\Control Panel Configured Device");
            if (HardPort != null)
            {
                //Get the hardware's serial port.
                this.Hardwareport = short.Parse(HardPort.GetValue("Commport").ToString().Remove(0, 3).Replace(":", ""));
                //Get the hardware's baudrate
                this.BaudRate = int.Parse(HardPort.GetValue("Baud").ToString());
                HardPort.Close();
                //Open the registry key of whole system of using GPS.
                RegistryKey ProPort = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer\ActiveDevice");
                if (ProPort != null)
                {
                    //Get the program's using serial port.
                    this.Programport = short.Parse(ProPort.GetValue("index").ToString());
                    ProPort.Close();
                }
            }
        }
        /// <summary>
        /// config the gps's related registry.
        /// </summary>
        public void ConfigGPSIntermediate()
        {
            //config gps driver is enable
            RegistryKey gkey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver",true);
            // Turns on the shared driver before pointing it at the device set up below.
            gkey.SetValue("IsEnabled", 1);
            RegistryKey driversKey = gkey.OpenSubKey("Drivers", true);
            driversKey.SetValue("CurrentDriver", "Control Panel Configured Device");
            //add new configuration subKey.
            driversKey.CreateSubKey("Control Panel Configured Device");
            driversKey.Close();
            gkey.Close();
            //Hardwar port configist
            RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Drivers\Control Panel Configured Device",true);
            deviceKey.SetValue("InterfaceType", "COMM");
            // Written back in the same "COMn:" form the constructor parses.
            deviceKey.SetValue("Commport", "COM" + this.Hardwareport.ToString() + ":");
            deviceKey.SetValue("Baud", this.BaudRate);
            //program port configist.
            RegistryKey multiplex = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer",true);
            // Programs open this virtual port; index below must carry the same number.
            multiplex.SetValue("DriverInterface", "COM" + this.Programport.ToString() + ":");
            RegistryKey activedevice = multiplex.CreateSubKey("ActiveDevice");
            activedevice.SetValue("prefix", "COM");
            activedevice.SetValue("index", this.Programport);
            activedevice.Close();
            multiplex.Close();
            deviceKey.Close();
        }
        
    }
}
