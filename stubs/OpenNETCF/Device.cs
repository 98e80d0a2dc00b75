// Stand-in for the Windows CE board that BELDATEC.WindowsCE (001) talks to: its kernel's boot
// arguments and its SYSMON stream driver "MON0:" with the runtime and factory boot chain tables.
// The board is a folder: the setting WINCE_DEVICE (environment) names it, else "device" beside
// this assembly. In it:
//   bootargs.txt         one boot argument a line: its number, then its value as hex bytes
//   processor.txt        optional: the processor architecture (Intel, ARM, ...); ARM if absent
//   MON0/runtime.chain   the runtime boot chain table (selector 0) as the driver returns it
//   MON0/factory.chain   the factory boot chain table (selector 1)
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace OpenNETCF
{
    internal static class Device
    {
        // The board's OEM ioctls, as the board's SDK defines them.
        internal const int IOCTL_ARG_GET = ((32768 + 3600) << 16) | (1 << 2) | 1;
        internal const uint IOCTL_SYSMON_GET_CHAIN = (3615u << 16) | (39u << 2);

        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("WINCE_DEVICE");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetDirectoryName(typeof(Device).Assembly.Location), "device") : root;
            }
        }

        internal static string Processor
        {
            get
            {
                string file = Path.Combine(Root, "processor.txt");
                return File.Exists(file) ? File.ReadAllText(file).Trim() : "ARM";
            }
        }

        /// <summary>The value of a boot argument, or null where the board has none.</summary>
        internal static byte[] BootArg(uint number)
        {
            string file = Path.Combine(Root, "bootargs.txt");
            if (!File.Exists(file))
                return null;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1 && parts[0] == number.ToString(CultureInfo.InvariantCulture))
                    return parts.Skip(1).Select(p => byte.Parse(p, NumberStyles.HexNumber)).ToArray();
            }
            return null;
        }

        /// <summary>The folder of a stream driver ("MON0:" is MON0/), which must exist to open it.</summary>
        internal static string Driver(string name)
        {
            string folder = Path.Combine(Root, name.TrimEnd(':', '*'));
            if (!Directory.Exists(folder))
                throw new IOException("No device " + name);
            return folder;
        }

        /// <summary>The SYSMON driver: GET_CHAIN copies the chain table the 4-byte selector names.</summary>
        internal static void IoControl(string folder, uint code, byte[] inData, byte[] outData)
        {
            if (Path.GetFileName(folder) != "MON0" || code != IOCTL_SYSMON_GET_CHAIN || inData == null || inData.Length < 4)
                throw new IOException("Invalid device request");
            uint selector = BitConverter.ToUInt32(inData, 0);
            if (selector > 1)
                throw new IOException("Invalid chain");
            byte[] table = File.ReadAllBytes(Path.Combine(folder, selector == 0 ? "runtime.chain" : "factory.chain"));
            if (table.Length > outData.Length)
                throw new IOException("Buffer too small");
            Array.Copy(table, outData, table.Length);
        }
    }
}
