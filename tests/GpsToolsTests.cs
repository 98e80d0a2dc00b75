/*
 * Tests the GPS library's internals directly. NMEA text is built with a computed checksum and fed
 * through gtNmeaParser. The resulting sentences become fixes, movements, satellites and quality
 * figures, which are wrapped in the public types whose getters are checked. Position tests cover
 * datum and grid conversions, a round trip through each projection, and distances and bearings.
 * The last test maps serial port names, through environment variables, to a pseudo-terminal made
 * with libc, then writes NMEA into it and reads back what the port sends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using GpsToolsNET;
using Xunit;

namespace Tests
{
    // GpsToolsNET (010). Its licence check refuses (no key), so these drive the engine's own
    // parser, sentence, fix and position classes, as gtEngine and the public wrappers join them.
    public class GpsToolsTests
    {
        /// <summary>
        /// Wraps a body as NMEA: $, the body, *, the XOR of every body character as two upper-case
        /// hex digits, then CR LF. For the body "A" the sum is 0x41, giving $A*41 followed by CR
        /// LF.
        /// </summary>
        static string Nmea(string body)
        {
            int sum = 0;
            foreach (char c in body) sum ^= c;
            return "$" + body + "*" + sum.ToString("X2") + "\r\n";
        }

        // What gtEngine.Parse does with the text, up to dispatch.
        static List<gtNmeaSentence> Parse(string text, bool checksumMandatory = false)
        {
            var parser = new gtNmeaParser();
            // With the flag set, a sentence without *hh is dropped as well; a wrong checksum is
            // dropped either way.
            parser.SetChecksumMandatory(checksumMandatory);
            parser.Write(new gtString(text));
            var found = new List<gtNmeaSentence>();
            while (parser.Parse()) found.Add(parser.ReadSentence());
            return found;
        }

        /// <summary>
        /// Sample bodies without $ or checksum, for Nmea to wrap; in GetCmd, GGA is 3 and RMC is 1.
        /// </summary>
        const string GGA = "GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,";
        const string RMC = "GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W";
        const string GSA = "GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1";

        [Fact]
        public void ParseAndPortRefuseWithoutLicence()
        {
            using (var parser = new NmeaParser())
            {
                // Both the parse and opening the port name the licence in their message; an
                // out-of-range datum such as 99 gives Unknown datum.
                Assert.Contains("licence", Assert.Throws<Exception>(() => parser.Parse(Nmea(GGA))).Message);
                Assert.Contains("licence", Assert.Throws<Exception>(() => parser.PortEnabled = true).Message);
                Assert.Equal("Unknown datum", Assert.Throws<Exception>(() => parser.GpsDatum = (Datum)99).Message);
            }
        }

        [Fact]
        public void ChecksumRules()
        {
            // Three sentences: a good GGA, the same GGA with 4807 changed to 4808 but its old
            // checksum kept, and an RMC with no checksum at all.
            string text = Nmea(GGA) + Nmea(GGA).Replace("4807", "4808") + "$" + RMC + "\r\n";
            // Without the mandatory flag, the bad checksum drops the second GGA and the unchecked
            // RMC passes, giving 3 then 1; with the flag, the RMC goes too.
            Assert.Equal(new[] { 3, 1 }, Parse(text).ConvertAll(s => s.GetCmd()));
            Assert.Equal(new[] { 3 }, Parse(text, true).ConvertAll(s => s.GetCmd()));
        }

        [Fact]
        public void GgaAndRmcGiveFixAndMovement()
        {
            // s[0] is the RMC, s[1] the GGA and s[2] the GLL.
            var s = Parse(Nmea(RMC) + Nmea(GGA) + Nmea("GPGLL,4916.45,N,12311.12,W,225444,A"));
            // The GGA fix is given the RMC fix's UTC, and that is where its date comes from.
            var gga = new gtGpsFix(s[1], 1, null, new gtGpsFix(s[0], 1, null, null).GetUTC());
            var fix = new GpsFix(gga);
            Assert.Equal(1, fix.FixType);
            // 4807.038 N is 48 + 7.038/60 = 48.1173, and 01131.000 E is 11 + 31/60 = 11.516667.
            // The altitude 545.4 comes from the GGA, read in unit 0.
            Assert.Equal(48.1173, fix.Position.Latitude, 6);
            Assert.Equal(11.516667, fix.Position.Longitude, 6);
            Assert.Equal(545.4, fix.Position.Altitude(0), 6);
            // GGA has no date: it comes from the RMC before; GLL has no altitude: it comes from GGA.
            Assert.Equal(new DateTime(1994, 3, 23, 12, 35, 19), gga.GetUTC().GetDateTimeNET());
            // The GLL fix takes the GGA's position as its previous one. 12311.12 W is -(123 +
            // 11.12/60) = -123.185333.
            var gll = new GpsFix(new gtGpsFix(s[2], 1, gga.GetPositionNoCopy(), null));
            Assert.Equal(-123.185333, gll.Position.Longitude, 6);
            Assert.Equal(545.4, gll.Position.Altitude(0), 6);

            var move = new Movement(new gtMovement(s[0]));
            // The RMC speed 022.4 is knots in unit 0, and unit 2 gives 22.4 × 1.852 = 41.48. The
            // variation 003.1 W becomes -3.1, and unit 9 is out of range.
            Assert.Equal(22.4, move.Speed(0), 6);
            Assert.Equal(41.48, move.Speed(2), 2);
            Assert.Equal(84.4, move.Heading, 6);
            Assert.Equal(-3.1, move.MagneticVariation, 6);
            Assert.Equal("Invalid argument", Assert.Throws<Exception>(() => move.Speed(9)).Message);

            // The VTG fields 005.5,N give a ground speed of 5.5 in unit 0.
            var vtgSentence = Parse(Nmea("GPVTG,054.7,T,034.4,M,005.5,N,010.2,K"))[0];
            var vtg = new gtMovement(vtgSentence);
            Assert.True(vtg.GetValid());
            Assert.Equal(5.5, vtg.GetGroundSpeed(0), 6);
            // Given again the sentence that only it still holds, a VTG keeps it whole.
            var held = new gtNmeaVTG(vtgSentence);
            // ReleaseObject drops the test's own reference and returns the count still held, 1.
            Assert.Equal(1, vtgSentence.ReleaseObject());
            held.SetSentence(vtgSentence);
            Assert.True(held.GetValid());
        }

        [Fact]
        public void GsvAndGsaGiveSatellitesAndQuality()
        {
            // Two GSV parts of four satellites each, 8 in all, with the GSA between them. The GSA
            // lists 04, 05, 09, 12 and 24 as used.
            var s = Parse(Nmea("GPGSV,2,1,08,01,40,083,46,02,17,308,41,12,07,344,39,14,22,228,45") + Nmea(GSA)
                + Nmea("GPGSV,2,2,08,24,32,111,40,25,05,020,33,26,66,240,42,29,13,190,36"));
            var sats = new gtSatellites();
            // Build returns true only when the last GSV part (2 of 2) arrives; the first part and
            // the GSA both return false.
            Assert.False(sats.Build(s[0]));
            Assert.False(sats.Build(s[1]));
            Assert.True(sats.Build(s[2]));
            var all = new Satellites(sats);
            var used = new List<short>();
            // Item is one-based, from 1 to Count.
            for (short i = 1; i <= all.Count; i++)
                if (all.Item(i).UsedForFix) used.Add(all.Item(i).ID);
            // 11 satellites: the 8 from the GSV parts in their order, with 4, 5 and 9, which only
            // the GSA names, placed after 14.
            Assert.Equal(new short[] { 1, 2, 12, 14, 4, 5, 9, 24, 25, 26, 29 }.Length, all.Count);
            Assert.Equal(new short[] { 12, 4, 5, 9, 24 }, used);
            // Item 3 is satellite 12 with azimuth 344; item 20 is past Count and throws.
            Assert.Equal(344, all.Item(3).Azimuth);
            Assert.Throws<Exception>(() => all.Item(20));

            var q = new Quality(new gtQuality(s[1]));
            // The last three GSA fields are PDOP, HDOP and VDOP.
            Assert.Equal(new[] { 2.5, 1.3, 2.1 }, new[] { q.PDOP, q.HDOP, q.VDOP });
        }

        [Fact]
        public unsafe void RegistryKeyDeletesASubkeyTree()
        {
            using (var root = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("GpsToolsTests"))
            {
                root.CreateSubKey(@"tree\leaf").Close();
                // DeleteSubKeyTree takes a NUL-terminated single-byte name, and fixed pins the
                // array so its address holds while the call reads it.
                fixed (byte* name = Encoding.ASCII.GetBytes("tree\0"))
                    new gtRegKey(root).DeleteSubKeyTree((sbyte*)name);
                Assert.Null(root.OpenSubKey("tree"));
            }
        }

        [Fact]
        public void SentenceIsBuiltAndRead()
        {
            // Fields are numbered from 1. Field 2 is left unset and comes out empty, and GP is put
            // before the GGA command.
            var built = new NmeaSentence();
            built.SetField(1, "123519");
            built.SetField(3, "N");
            built.Command = "GGA";
            // The built sentence carries its checksum but no CR LF, hence the TrimEnd.
            Assert.Equal(Nmea("GPGGA,123519,,N").TrimEnd(), built.Sentence);

            var read = new NmeaSentence { Sentence = built.Sentence };
            Assert.Equal("GPGGA", read.FullCommand);
            // Read back, the sentence has three fields: the empty field 2 reads as null, and index
            // 4 is out of range.
            Assert.Equal(3, read.FieldsCount);
            Assert.Equal("123519", read.Fields(1));
            Assert.Null(read.Fields(2));
            Assert.Equal("Index out of bounds", Assert.Throws<Exception>(() => read.Fields(4)).Message);
        }

        [Fact]
        public void PositionsConvertToGridsAndBack()
        {
            // Snyder, Map Projections, UTM example: Clarke 1866, zone 18.
            var p = new Position { Datum = Datum.NAD_27_US_CONUS, Latitude = 40.5, Longitude = -73.5, Grid = Grid.UTM_NAD_27 };
            // Longitude -73.5 falls in zone floor((-73.5 + 180) / 6) + 1 = 18, and latitude 40.5 N
            // in band T.
            Assert.Equal(627106.5, p.Easting, 1);
            Assert.Equal(4484124.4, p.Northing, 1);
            Assert.Equal("18T", p.Zone);

            // Ordnance Survey, "A guide to coordinate systems in Great Britain", worked example.
            var os = new Position { Datum = Datum.OSGB_36 };
            // Latitude and longitude are set in degrees, minutes, seconds and a hemisphere letter
            // before the grid is chosen.
            os.SetLatitudeDMS(52, 39, 27.2531, "N");
            os.SetLongitudeDMS(1, 43, 4.5177, "E");
            os.Grid = Grid.BRITISH_GRID;
            Assert.Equal(651409.903, os.Easting, 3);
            Assert.Equal(313177.270, os.Northing, 3);

            // The same point in WGS 84 (ETRS 89) reaches it through the datum shift, within its
            // few metres.
            var gps = new Position { Latitude = 52.658007833, Longitude = 1.716073972, Grid = Grid.BRITISH_GRID };
            Assert.InRange(gps.Easting, 651409.8 - 5, 651409.8 + 5);
            Assert.InRange(gps.Northing, 313177.4 - 5, 313177.4 + 5);
            // Changing the datum converts the stored coordinates, and they then match the first
            // point to 4 decimals.
            gps.Datum = Datum.OSGB_36;
            Assert.Equal(os.Latitude, gps.Latitude, 4);

            // Back from a grid reference, and the same with a custom datum and grid.
            var back = new Position { Datum = Datum.OSGB_36, Grid = Grid.BRITISH_GRID, Easting = 651409.903, Northing = 313177.270 };
            Assert.Equal(os.Latitude, back.Latitude, 7);
            Assert.Equal(os.Longitude, back.Longitude, 7);
            Assert.True(back.IsSameGrid(os) && back.IsSameDatum(os));

            var utm = new Position { Latitude = -33.86, Longitude = 151.21, Grid = Grid.UTM_SOUTH };
            // Longitude 151.21 is in zone floor(331.21 / 6) + 1 = 56, the zone given for the way
            // back.
            var again = new Position { Grid = Grid.UTM_SOUTH, Zone = "56", Easting = utm.Easting, Northing = utm.Northing };
            Assert.Equal(-33.86, again.Latitude, 8);
            Assert.Equal(151.21, again.Longitude, 8);

            var custom = new Position { Datum = Datum.OSGB_36 };
            // The custom datum and grid repeat the computation with values set by hand, and the
            // easting agrees with the built-in grid to 2 decimals.
            var airy = new CustomDatum { SemiMajorAxis = 6377563.396, E2 = 0.0066705397616, DeltaX = 446.448, DeltaY = -125.157, DeltaZ = 542.06, RotX = 0.15, RotY = 0.247, RotZ = 0.842, ScaleFactor = -20.489 };
            custom.CustomDatum = airy;
            custom.SetLatitudeDMS(52, 39, 27.2531, "N");
            custom.SetLongitudeDMS(1, 43, 4.5177, "E");
            custom.CustomGrid = new CustomGrid { CustomDatum = airy, Algorithm = Algorithm.TRANSVERSE_MERCATOR, LatitudeOfOrigin = 49, LongitudeOfOrigin = -2, ScaleFactor = 0.9996012717, FalseEasting = 400000, FalseNorthing = -100000 };
            Assert.Equal(651409.903, custom.Easting, 2);
        }

        [Fact]
        public void EveryProjectionRoundTrips()
        {
            // swisstopo's example for its formulas: 46°02'38.87"N 8°43'49.79"E is 700000 / 100000.
            var swiss = new Position { Latitude = 46.044130, Longitude = 8.730497, Grid = Grid.SWISS_GRID };
            Assert.Equal(700000, swiss.Easting, 0);
            Assert.Equal(100000, swiss.Northing, 0);
            // NAD 83 North Carolina (zone 3200), as EPSG:32119 gives it.
            var carolina = new Position { Datum = Datum.NAD_83, Latitude = 35.5, Longitude = -79, Grid = Grid.SPCS_83, Zone = "3200" };
            Assert.Equal(609601.22, carolina.Easting, 1);
            Assert.Equal(194128.33, carolina.Northing, 1);

            // Each case goes forward from latitude and longitude, then back from the easting, the
            // northing and the zone the forward pass left. Only SPCS_83 needs a zone given.
            var cases = new (Grid grid, double lat, double lon, string zone)[] {
                (Grid.SWISS_GRID, 46.5, 9, null), (Grid.SWEDISH_GRID, 60, 16, null), (Grid.FRENCH_GRID_ZONE_2, 47, 2, null),
                (Grid.FRENCH_GRID_RGF_93, 48.86, 2.35, null), (Grid.DUTCH_GRID, 52.1, 5.1, null), (Grid.NZMG, -41, 174, null),
                (Grid.DHDN, 50, 9, null), (Grid.SPCS_83, 34, -118, "403") };
            foreach (var c in cases)
            {
                var p = new Position { Latitude = c.lat, Longitude = c.lon, Grid = c.grid };
                if (c.zone != null) p.Zone = c.zone;
                var back = new Position { Grid = c.grid, Zone = p.Zone, Easting = p.Easting, Northing = p.Northing };
                Assert.Equal(c.lat, back.Latitude, 7);
                Assert.Equal(c.lon, back.Longitude, 7);
            }
            // Reading Easting under SYSTEM_34 throws Unknown grid.
            Assert.Equal("Unknown grid", Assert.Throws<Exception>(() => new Position { Grid = Grid.SYSTEM_34 }.Easting).Message);
        }

        [Fact]
        public void DistanceBearingAndMove()
        {
            var a = new Position();
            var b = new Position { Longitude = 1 };
            // One degree of longitude on the equator: 6371000 m × π/180 = 111194.93 m, a sphere of
            // 6371 km radius. The radians method gives π/180 itself.
            Assert.Equal(111194.93, a.Distance(b, DistanceMethod.GREAT_CIRCLE_DISTANCE), 2);
            Assert.Equal(Math.PI / 180, a.Distance(b, DistanceMethod.GREAT_CIRCLE_DISTANCE_RADIANS), 12);
            Assert.Equal(90, a.Bearing(b, DistanceMethod.GREAT_CIRCLE_DISTANCE), 9);
            // Going east the bearing is 90; coming back from b to a it is 270.
            Assert.Equal(270, b.Bearing(a, DistanceMethod.PYTHAGORAS), 9);
            // Moving that same distance due east from (0, 0) lands on longitude 1.
            a.Move(111194.93, 90, DistanceMethod.GREAT_CIRCLE_DISTANCE);
            Assert.Equal(1, a.Longitude, 6);
            // A null target, altitude unit 5 and UTM zone 61 are all refused; UTM zones run from 1
            // to 60.
            Assert.Equal("Invalid argument", Assert.Throws<Exception>(() => a.Distance(null, 1)).Message);
            Assert.Equal("Invalid argument", Assert.Throws<Exception>(() => a.Altitude(5)).Message);
            a.Grid = Grid.UTM_NORTH;
            Assert.Equal("Invalid zone", Assert.Throws<Exception>(() => a.Zone = "61").Message);
        }

        /// <summary>
        /// Bindings to the C library's pseudo-terminal calls and to raw read, write and close on
        /// file descriptors.
        /// </summary>
        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int read(int fd, byte[] buf, int n);
        [DllImport("libc")] static extern int write(int fd, byte[] buf, int n);
        [DllImport("libc")] static extern int close(int fd);

        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int mode);

        [Fact]
        public void SerialPortReadsAndWritesNmea()
        {
            // The test runner loads GpsToolsNET.dll from a shadow copy, away from the stand-in
            // libraries built beside it; loading them first lets Mono find them by name.
            foreach (string lib in new[] { "libgpstools_kernel32.so", "libGateApiXP.so" })
                dlopen(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, lib), 0x102);

            // A pseudo-terminal stands for the receiver; the kernel32 stand-in opens COM7 as its
            // other end.
            int master = posix_openpt(0x102);
            // Granting and unlocking the master makes its slave device usable, and ptsname gives
            // the slave's path.
            Assert.True(master > 0 && grantpt(master) == 0 && unlockpt(master) == 0);
            // COM7 maps to the slave and COM8 to a path that does not exist, so opening port 8
            // fails.
            Environment.SetEnvironmentVariable("GPSTOOLS_COM7", Marshal.PtrToStringAnsi(ptsname(master)));
            Environment.SetEnvironmentVariable("GPSTOOLS_COM8", "/nonexistent");
            try
            {
                // Port -1 is GpsGate, which never runs here.
                new License().GateLicense("user@example.com", "key");
                // Port -1 fails with error 1, the missing port 8 with error 2, and port 7 opens
                // with 0.
                var gate = new gtNmeaSerial();
                gate.SetPort(-1);
                gate.Open();
                Assert.Equal(1, gate.GetErrNum());

                var missing = new gtNmeaSerial();
                missing.SetPort(8);
                missing.SetBaudRate(4800);
                missing.Open();
                Assert.Equal(2, missing.GetErrNum());

                var serial = new gtNmeaSerial();
                serial.SetPort(7);
                serial.SetBaudRate(4800);
                serial.Open();
                Assert.Equal(0, serial.GetErrNum());
                // A GGA written to the master arrives on the port: the read event fires within 5 s
                // and the sentence read is command 3.
                byte[] gga = Encoding.ASCII.GetBytes(Nmea(GGA));
                write(master, gga, gga.Length);
                Assert.True(serial.GetReadEvent().WaitTimeout(5000), "read");
                Assert.Equal(3, serial.ReadSentence().GetCmd());

                serial.Write(new gtString("$PGRMO,,2\r\n"));
                var buf = new byte[64];
                // A read on the master blocks until data comes, so it runs on a task and the test
                // waits at most 5 s for it.
                var got = Task.Run(() => read(master, buf, buf.Length));
                Assert.True(got.Wait(5000), "write");
                Assert.Equal("$PGRMO,,2\r\n", Encoding.ASCII.GetString(buf, 0, got.Result));
                serial.Close();

                // With no baud rate set, the port's rate is found from the incoming NMEA.
                var auto = new gtNmeaSerial();
                auto.SetPort(7);
                auto.Open();
                // A GGA is written every 250 ms, up to 40 times (about 10 s), until the port has a
                // sentence; the rate found is 4800.
                for (int i = 0; i < 40 && !auto.GetReadEvent().WaitTimeout(250); i++)
                    write(master, gga, gga.Length);
                Assert.Equal(3, auto.ReadSentence().GetCmd());
                Assert.Equal(4800, auto.GetBaudRate());
                auto.Close();
            }
            finally
            {
                // The master descriptor is closed even when an assert fails.
                close(master);
            }
        }
    }
}
