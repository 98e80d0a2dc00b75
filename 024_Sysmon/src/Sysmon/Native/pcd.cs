/*
 * Reads and writes numbered entries through two functions exported by PcdAccess.dll, each taking a
 * section number, an item id, a byte buffer and its length. The typed readers size a buffer for
 * the requested type, fill it with PcdRead and rebuild the value from the bytes by marshaling. The
 * string reader decodes ASCII up to the first zero byte. The helpers share no state, and each call
 * allocates its own buffer. Nested classes hold named integer constants for sections and item ids.
 */
namespace Sysmon.Native
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class Pcd
    {
        /// <summary>
        /// Section numbers run from 1 to 3.
        /// </summary>
        public class pcdids
        {
            public const int PCD_SECTION_LOGIC_BOARD = 1;
            public const int PCD_SECTION_DISPLAY_BEZEL = 2;
            public const int PCD_SECTION_CMOS = 3;
        }

        public class bezellayout
        {
            public const int DISPAY_ID = 71;
        }

        /// <summary>
        /// Ids run from 0 to 66 with no gaps. Names that differ only by an E or U prefix, such as
        /// EIP and UIP, are still separate ids.
        /// </summary>
        public class lblayout
        {
            public const int PCDID_PCLK = 0;
            public const int PCDID_BCLK = 1;
            public const int PCDID_SPD = 2;
            public const int PCDID_MAC = 3;
            public const int PCDID_IMAC = 4;
            public const int PCDID_LOGIC_BD_REV = 5;
            public const int PCDID_RTC_CAL = 6;
            public const int PCDID_FLASH_SPEED = 7;
            public const int PCDID_EBOOT = 8;        // Enable EBOOT part of Hermit flash install image
            public const int PCDID_DHCP = 9;
            public const int PCDID_IP = 10;
            public const int PCDID_SUBNET = 11;
            // This variable can be used by manufacturing to facilitate the calibration
            //  process.
            // Valid states: mfgCalibrateStimulus, mfgFlashOS, mfgFlashHermit, and mfgUseLongFilter
            public const int PCDID_MACHINE = 12;
            public const int PCDID_EBCDBG = 13;
            public const int PCDID_OSDBG = 14;
            public const int PCDID_PRODUCTID = 15;   
            public const int PCDID_CIPSERIALNUMBER = 16;
            public const int PCDID_SRAM_START = 17;
            public const int PCDID_SDRAM_PROTECT = 18;
            public const int PCDID_SDRAM_POST_SEGMENT = 19;
            public const int PCDID_OSWD_CONFIG = 20;
            public const int PCDID_SCLAUNCH = 21;
            public const int PCDID_SCRAMADDR = 22;
            public const int PCDID_SCSIZE = 23;
            public const int PCDID_ONTIME_ROT = 24;
            public const int PCDID_ONTIME_TOT = 25;
            public const int PCDID_BRD_ID = 26;
            public const int PCDID_ASSY_NUM = 27;
            public const int PCDID_PROD_FAMILY_NUM = 28;
            public const int PCDID_EMACBIN = 29;     // OS will write one "value" for the entire MAC Address so that the MAC ERROR
            public const int PCDID_UMACBIN = 30;     // LED (on the front display) is lit up only when the factory updates the OS.
            public const int PCDID_INVOKE_ACTION = 31;
            public const int PCDID_FLASHBADBLKCNT = 32;
            public const int PCDID_EIP = 33;
            public const int PCDID_UIP = 34;
            public const int PCDID_ESUBNET = 35;
            public const int PCDID_USUBNET = 36;
            public const int PCDID_EDHCP = 37;
            public const int PCDID_UDHCP = 38;
            public const int PCDID_BBCCRC = 39;
            public const int PCDID_UGATEWAY = 40;
            public const int PCDID_EGATEWAY = 41;
            public const int PCDID_DEVNAME2 = 42;
            public const int PCDID_ECONFIG = 43;
            public const int PCDID_OSMAJVER = 44;
            public const int PCDID_OSMINVER = 45;
            public const int PCDID_IMGINVALID = 46;
            public const int PCDID_UCONFIG = 47;
            public const int PCDID_POWER_ON_BRIGHTNESS = 48;
            public const int PCDID_USB_DRIVER_NOTIFICATION = 49;
            public const int PCDID_DIMMERPERCENT = 50;
            public const int PCDID_DIMMERTIMEOUT = 51;
            public const int PCDID_POWERONBRIGHTNESS = 52;
            public const int PCDID_CATALOG = 53;
            public const int PCDID_BRD_ID2 = 54;
            public const int PCDID_EPRIDNS = 55;
            public const int PCDID_ESECDNS = 56;
            public const int PCDID_EPRIWNS = 57;
            public const int PCDID_ESECWNS = 58;
            public const int PCDID_RESTOREINVALID = 59;
            public const int PCDID_EDSCPEXPLICITPRIOR = 60;
            public const int PCDID_EDSCPHIGHPRIOR = 61;
            public const int PCDID_EDSCPLOWPRIOR = 62;
            public const int PCDID_EDSCPPTPEVENT = 63;
            public const int PCDID_EDSCPPTPGEN = 64;
            public const int PCDID_EDSCPSCHEDPRIOR = 65;
            public const int PCDID_EDSCPURGENTPRIOR = 66;
        }

        /// <summary>
        /// Numbering starts at 1 and runs without gaps to 21, unlike lblayout, which starts at 0.
        /// </summary>
        public class ictlayout
        {
            public const int ICTID_BRDID = 1;
            public const int ICTID_ASSEMNUM = 2;
            public const int ICTID_PROFAMNUM = 3;
            public const int ICTID_BRDREV = 4;
            public const int ICTID_UMAC = 5;
            public const int ICTID_CIP = 6;
            public const int ICTID_EMAC = 7;
            public const int ICTID_CATNUM = 8;
            public const int ICTID_SAPSERNUM = 9;
            public const int ICTID_CONFIGCATNUM = 10;
            public const int ICTID_CONFIGSAPSERNUM = 11;
            public const int ICTID_CATNUMEXT = 12;
            public const int ICTID_ETIMESTAMP = 13;
            public const int ICTID_EMAC2 = 14;
            public const int ICTID_MFGINFO = 15;
            public const int ICTID_LOGICBOARDSERNUM = 16;
            public const int ICTID_EDID_1 = 17;
            public const int ICTID_EDID_2 = 18;
            public const int ICTID_EDID_3 = 19;
            public const int ICTID_EDID_4 = 20;
            public const int ICTID_MFG_JUMPER = 21;
        }


        /// <summary>
        /// Marshal.SizeOf gives the array length, and StructureToPtr writes the object's unmanaged
        /// layout into a temporary HGlobal block. That block is copied out and freed. Passing false
        /// skips releasing old contents, which a freshly allocated block does not have.
        /// </summary>
        public static byte[] RawSerialize(object anything)
        {
            int rawsize = Marshal.SizeOf(anything);
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawdatas = new byte[rawsize];
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
            Marshal.FreeHGlobal(buffer);
            return rawdatas;
        }

        /// <summary>
        /// Only the first Marshal.SizeOf(T) bytes are copied, so trailing bytes are ignored. For
        /// example, a 6-byte array read as uint uses bytes 0 to 3.
        /// </summary>
        public static T RawDeserialize<T>(byte[] rawdatas)
        {
            object retObj = null;
            int rawsize = Marshal.SizeOf(typeof(T));
            if (rawsize > rawdatas.Length)
            {
                return (T)retObj;
            }
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(rawdatas, 0, buffer, rawsize);
            retObj = Marshal.PtrToStructure(buffer, typeof(T));
            Marshal.FreeHGlobal(buffer);
            return (T)retObj;
        }

        /// <summary>
        /// The function is bound by its decorated C++ export name with cdecl, so the entry point
        /// string must match the export exactly. The byte array reaches the native side as a
        /// pointer to its first element.
        /// </summary>
        [DllImport(@"C:\WindowsCE\Monitor\amd64\PcdAccess.dll", EntryPoint = "?PcdRead@@YAJKKPEAXK@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint PcdRead(uint section, uint id, byte[] bytes, uint size);

        /// <summary>
        /// The array starts zero-filled and is returned without inspecting PcdRead's result code.
        /// Any byte the native call does not write stays 0.
        /// </summary>
        public static byte[] ReadBytes(in uint section, in uint id, in uint size)
        {
            byte[] bytes = new byte[size];

            var error = PcdRead(section, id, bytes, size);

            return bytes;
        }

        /// <summary>
        /// The buffer length comes from the IL sizeof of T, which is 4 for uint, 2 for ushort and 1
        /// for byte. RawDeserialize then turns those bytes into the result. PcdRead's return code
        /// is not checked.
        /// </summary>
        public static T Read<T>(in uint section, in uint id)
        {
            int size = TypeSize.GetTypeSize(typeof(T));

            byte[] bytes = new byte[size];

            var error = PcdRead(section, id, bytes, (uint)bytes.Length);

            return RawDeserialize<T>(bytes);
        }

        /// <summary>
        /// The result is cut at the first zero byte before ASCII decoding. Bytes 41 42 00 43 give
        /// "AB", and a leading zero gives an empty string. With no zero byte, all size bytes are
        /// decoded.
        /// </summary>
        public static string Read(in uint section, in uint id, uint size)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();

            byte[] bytes = new byte[size];

            uint error = PcdRead(section, id, bytes, (uint)bytes.Length);

            int nullIndex = Array.IndexOf(bytes, (byte)0);

            if(nullIndex != -1)
                Array.Resize<byte>(ref bytes, nullIndex);

            return ascii.GetString(bytes);
        }

        /// <summary>
        /// Like PcdRead, this is bound by its decorated export name. WriteBytes treats a zero
        /// return as success.
        /// </summary>
        [DllImport(@"C:\WindowsCE\Monitor\amd64\PcdAccess.dll", EntryPoint = "?PcdWrite@@YAJKKPEAXK@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint PcdWrite(uint section, uint id, byte[] bytes, uint size);

 
        /// <summary>
        /// Returns true only when PcdWrite returns 0. The length passed is bytes.Length, not the
        /// size parameter, so a 16-byte array with size 8 still passes 16.
        /// </summary>
        public static bool WriteBytes(in uint section, in uint id, in byte[] bytes, in uint size)
        {
            bool retVal = false;

            if (PcdWrite(section, id, bytes, (uint)bytes.Length) == 0)
                retVal = true;

            return retVal;
        }

        /// <summary>
        /// Reads through Read&lt;uint&gt;, which fills a 4-byte buffer.
        /// </summary>
        public static uint ReadUInt32(uint section, uint id)
        {
            return Pcd.Read<uint>(section, id);
        }

        public static ushort ReadUInt16(uint section, uint id)
        {
            return Pcd.Read<ushort>(section, id);
        }

        /// <summary>
        /// Reads a single byte, which RawDeserialize returns as the value.
        /// </summary>
        public static byte ReadByte(uint section, uint id)
        {
            return Pcd.Read<byte>(section, id);
        }
    }
}
