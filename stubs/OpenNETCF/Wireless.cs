// Stand-in for the wireless adapter of the Windows CE board (Device.cs), which GartaFen's
// WiFiDriver (015) scans: the access points in range are the lines of accesspoints.txt in the
// board folder, read again at each scan, each its MAC address (00:11:22:33:44:55), its signal in dB
// and its SSID. Without the file the board has no wireless adapter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace OpenNETCF.Net
{
    public class AccessPoint
    {
        public byte[] Mac;
        public int SignalDb;
        public string Ssid;
    }

    public static class WirelessAdapter
    {
        /// <summary>The access points in range, or null when the board has no wireless adapter.</summary>
        public static List<AccessPoint> Scan()
        {
            string file = Path.Combine(Device.Root, "accesspoints.txt");
            if (!File.Exists(file))
                return null;
            var found = new List<AccessPoint>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 3)
                    found.Add(new AccessPoint { Mac = f[0].Split(':').Select(b => byte.Parse(b, NumberStyles.HexNumber)).ToArray(), SignalDb = int.Parse(f[1]), Ssid = f[2].Trim() });
            }
            return found;
        }
    }
}
