/*
 * Tests the GPS port settings tool against registry keys that the constructor writes under the
 * local machine. These are an active driver for COM1 with a friendly name reached through its
 * built-in key, COM14 with no name, a non-COM DSK1 entry, and the GPS intermediate driver keys
 * with a multiplexer index of 20. Dispose deletes each of those trees. One test checks the port
 * list built from these keys. The other picks values in the settings form, saves them, and reads
 * them back through a fresh configuration object and a fresh form.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GPSPortSettings;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    // The device's keys are put in Mono's registry first, and taken out again afterwards.
    public class GPSPortSettingsTests : IDisposable
    {
        /// <summary>
        /// Root of the GPS intermediate driver settings. Deleting it in Dispose also removes
        /// whatever the form saved below it, IsEnabled included.
        /// </summary>
        const string Gps = @"System\CurrentControlSet\GPS Intermediate Driver";

        public GPSPortSettingsTests()
        {
            RegistryKey m = Registry.LocalMachine;
            // The Key value points at the built-in key, and that key's FriendlyName becomes this
            // port's displayed name.
            RegistryKey serial = m.CreateSubKey(@"Drivers\Active\GPSPortSettingsTest1");
            serial.SetValue("Name", "COM1:");
            serial.SetValue("Key", @"Drivers\BuiltIn\GPSPortSettingsTest");
            m.CreateSubKey(@"Drivers\BuiltIn\GPSPortSettingsTest").SetValue("FriendlyName", "Serial Cable");
            // COM14 has no Key value, so it gets no friendly name.
            m.CreateSubKey(@"Drivers\Active\GPSPortSettingsTest2").SetValue("Name", "COM14:");
            m.CreateSubKey(@"Drivers\Active\GPSPortSettingsTest3").SetValue("Name", "DSK1:");
            m.CreateSubKey(Gps + @"\Drivers");
            // Index 20 is the program port that the list shows as COM20.
            m.CreateSubKey(Gps + @"\Multiplexer\ActiveDevice").SetValue("index", 20);
        }

        public void Dispose()
        {
            // Passing false to DeleteSubKeyTree means a key that is already missing raises no
            // error.
            foreach (string key in new[] { @"Drivers\Active\GPSPortSettingsTest1", @"Drivers\Active\GPSPortSettingsTest2",
                @"Drivers\Active\GPSPortSettingsTest3", @"Drivers\BuiltIn\GPSPortSettingsTest", Gps })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }

        [Fact]
        public void PortListHoldsDriverPortsOnceComZeroToNineAndTheProgramPort()
        {
            PortInfo[] ports = Utilities.EnumPortsByDriver();
            // The first entry is the "(None)" choice.
            Assert.Equal("(None)", ports[0].Name);
            Assert.Equal("Serial Cable", ports.Single(p => p.PortNumber == 1).FriendlyName);
            // COM14 has no Key to follow, so it is listed as "Not named".
            Assert.Equal("Not named", ports.Single(p => p.PortNumber == 14).FriendlyName);
            Assert.Equal("COM20", ports.Single(p => p.PortNumber == 20).Name);
            // Each of COM0 to COM9 appears exactly once, including COM1, which the driver list
            // also supplies.
            Assert.All(Enumerable.Range(0, 10), i => Assert.Single(ports, p => p.PortNumber == i));
            // DSK1 is an active driver but not a COM port, so it is left out.
            Assert.DoesNotContain(ports, p => p.Name.StartsWith("DSK"));
        }

        [Fact]
        public void SettingsSavedInTheWindowAreReadBack()
        {
            GPSIntermediateConf before = new GPSIntermediateConf();
            // With nothing saved under the driver key yet, both ports read as -1.
            Assert.Equal(-1, before.Hardwareport);
            Assert.Equal(-1, before.Programport);
            using (Form1 form = new Form1())
            {
                form.Show();
                Choose<PortInfo>(form, "hardwarePortBox", p => p.PortNumber == 1);
                Choose<int>(form, "baudRateBox", rate => rate == 9600);
                Choose<PortInfo>(form, "programPortBox", p => p.PortNumber == 7);
                ((Button)form.Controls["saveButton"]).PerformClick();
            }
            GPSIntermediateConf after = new GPSIntermediateConf();
            // A new configuration object reads back what the form saved: hardware port 1, baud
            // 9600, program port 7. Saving also sets IsEnabled to 1.
            Assert.Equal(new[] { 1, 9600, 7 }, new[] { after.Hardwareport, after.BaudRate, after.Programport });
            Assert.Equal(1, Registry.LocalMachine.OpenSubKey(Gps).GetValue("IsEnabled"));
            // A fresh form preselects the saved program port.
            using (Form1 form = new Form1())
                Assert.Equal(7, ((PortInfo)((ComboBox)form.Controls["programPortBox"]).SelectedItem).PortNumber);
        }

        /// <summary>
        /// Selects the first matching item in the named combo box. First throws if nothing matches,
        /// which fails the test.
        /// </summary>
        static void Choose<T>(Form form, string name, Func<T, bool> match)
        {
            ComboBox box = (ComboBox)form.Controls[name];
            box.SelectedItem = box.Items.Cast<T>().First(match);
        }
    }
}
