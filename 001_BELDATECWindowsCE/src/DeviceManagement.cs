/*
 * Reads boot-time values from the kernel and boot chain tables from the system monitor driver, and
 * turns the raw bytes into managed values. GetBootArg puts an argument number in a 4-byte request,
 * remaps it on Intel processors, sends it through KernelIoControl and deserializes the reply into
 * T. The chain readers take the buffer from SYSMONSERVICE.ReadChain, read a 4-byte entry count at
 * its start and slice that many fixed-size CHAIN_ENTRY records after it.
 */
using System;
using System.Runtime.InteropServices;
using OpenNETCF.IO;
using System.Collections.Generic;
using OpenNETCF.WindowsCE;
using OpenNETCF;
using OpenNETCF.Runtime.InteropServices;

namespace BELDATEC.WindowsCE
{
    //
    //  Define C# equivalents of SYSBOOT SDK functions
    //

    public static class DeviceManagement
    {
        const int METHOD_IN_DIRECT = 1;
        const int ARG_GET          = 1;
        const int CTL_CODE_BASE    = 3600;
        /// <summary>
        /// Packs an IOCTL code with the device type in bits 16 and up, access in bits 14-15,
        /// function in bits 2-13 and method in bits 0-1.
        /// </summary>
        private static int CTL_CODE(int DeviceType, int Function, int Method, int Access)
        {
            return ((DeviceType<<16) | (Access<<14) | (Function<<2) | Method);
        }
        const int OEM_CTL_CODE_BASE = 32768;
        const int ARG_CTL_CODE_BASE = (OEM_CTL_CODE_BASE + CTL_CODE_BASE); // IOCTL base for ARgument IOCTLs
        /// <summary>
        /// With base 32768 + 3600 = 36368 (0x8E10), function 1 and method 1, this yields
        /// 0x8E100005; bit 31 is set, so the int value is negative.
        /// </summary>
        static int IOCTL_ARG_GET = (CTL_CODE(ARG_CTL_CODE_BASE, ARG_GET, METHOD_IN_DIRECT, 0));

        /*  BSPArgs table indexes (used by BSPArgs_QUERY ioctl) */
        const uint BSP_ARGS_QUERY           = 64;

        /*  OAL TORDERIA argument codes (used by OAL_ARGS_QUERY ioctl) */
        const uint OAL_TORDERIA_ARGS_BASE_ARM      = (BSP_ARGS_QUERY + 10);
        const uint OAL_TORDERIA_ARGS_BASE_X86      = 2;

        const uint OAL_ARGS_QUERY_KITL                = 2;
        const uint OAL_ARGS_QUERY_LOGBRD_ID           = 132;

        public static void GetBootArg<T>(uint arg, out T obj)
        {
            uint argNumber = arg;
            if(OpenNETCF.WindowsCE.DeviceManagement.SystemInformation.ProcessorArchitecture == OpenNETCF.WindowsCE.ProcessorArchitecture.Intel)
            {
                // On x86 the argument table starts at 2 instead of 74 (64 + 10), so 72 is
                // subtracted; the board ID query 132 becomes 60.
                argNumber -= (OAL_TORDERIA_ARGS_BASE_ARM - OAL_TORDERIA_ARGS_BASE_X86);
            }

            // obj keeps this default when the kernel call returns false, so callers cannot tell a
            // failure from a real zero.
            obj = default(T);
            int output = 0;
            Type genericType = typeof(T);

            byte[] sizeBuffer = BitConverter.GetBytes(argNumber);
            // The reply buffer is sized to the marshaled size of T, for example 4 bytes for uint.
            byte[] valueBuffer = new byte[Marshal.SizeOf(genericType)];

            // The request carries only the argument number; output gets the returned byte count
            // but is not read afterward.
            if (OpenNETCF.WindowsCE.NativeMethods.KernelIoControl(IOCTL_ARG_GET, sizeBuffer, sizeBuffer.Length, valueBuffer, valueBuffer.Length, ref output))
            {
                //value needs to be deserialized to be set as the output
                obj = (T)AdvancedMarshaler.RawDeserialize(valueBuffer, typeof(T));
            }
        }
        public static uint GetLogBrdID()
        {
            uint logBrdID = 0;
            GetBootArg<uint>(OAL_ARGS_QUERY_LOGBRD_ID, out logBrdID);
            return logBrdID;
        }

        /// <summary>
        /// The sequential layout gives each record 656 bytes: 20 bytes of header fields, a 64-byte
        /// name, four 2-byte version parts and 564 bytes of padding. That size is the stride used
        /// when the chain buffers are sliced.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CHAIN_ENTRY 
        {
            public uint    dwAddress;  // physical address of binary
            public uint    dwSize;     // size of binary
            public uint    dwMaxSize;  // potential max size of binary
            public ushort  usEnumeration;
            public ushort  usAlwaysOne;
            public uint    dwAlwaysZero;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[]  szBINName;  // name of binary
            public ushort  usMaj;      // major component of binary version
            public ushort  usMin;      // minor component of binary version
            public ushort  usBld;      // build component of binary version
            public ushort  usIdx;      // index component of binary version
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 564)]
            public byte[]  pucExtra;   // padding
        };

        public static byte[] GetRuntimeChainInfoBytes()
        {
            // Returns the whole 128 KB buffer, unused tail included; it is all zeros if the driver
            // call failed.
            byte[] data;
            SYSMONSERVICE.ReadChain(SYSMONSERVICE.ChainType.Runtime, out data);
            return data;
        }

        public static CHAIN_ENTRY[] GetRuntimeChainInfo()
        {
            List<CHAIN_ENTRY> entries = new List<CHAIN_ENTRY>();
            byte[] data;
            SYSMONSERVICE.ReadChain(SYSMONSERVICE.ChainType.Runtime, out data);
            byte[] countHeaderBytes = new byte[4];
            // The first 4 bytes hold the entry count; a zeroed buffer from a failed read gives 0
            // and so an empty array.
            uint count = (uint)AdvancedMarshaler.RawDeserialize(data.SubArray<byte>(0, countHeaderBytes.Length), typeof(uint));

            // Entry i starts at 4 + i * 656, so entry 2 is at offset 1316.
            for (int i = 0; i < count; i++)
            {                
                entries.Add(
                    (CHAIN_ENTRY)AdvancedMarshaler.RawDeserialize(data.SubArray<byte>((countHeaderBytes.Length + (i * Marshal.SizeOf(typeof(CHAIN_ENTRY)))), Marshal.SizeOf(typeof(CHAIN_ENTRY))), typeof(CHAIN_ENTRY)));
            }

            return entries.ToArray();
        }

        public static byte[] GetFactoryChainInfoBytes()
        {
            byte[] data;
            SYSMONSERVICE.ReadChain(SYSMONSERVICE.ChainType.Factory, out data);
            return data;
        }

        public static CHAIN_ENTRY[] GetFactoryChainInfo()
        {
            List<CHAIN_ENTRY> entries = new List<CHAIN_ENTRY>();
            byte[] data;
            // Uses the same layout as the runtime chain; only the chain type passed to ReadChain
            // differs.
            SYSMONSERVICE.ReadChain(SYSMONSERVICE.ChainType.Factory, out data);
            byte[] countHeaderBytes = new byte[4];
            uint count = (uint)AdvancedMarshaler.RawDeserialize(data.SubArray<byte>(0, countHeaderBytes.Length), typeof(uint));
            for (int i = 0; i < count; i++)
            {
                entries.Add(
                    (CHAIN_ENTRY)AdvancedMarshaler.RawDeserialize(data.SubArray<byte>((countHeaderBytes.Length + (i * Marshal.SizeOf(typeof(CHAIN_ENTRY)))), Marshal.SizeOf(typeof(CHAIN_ENTRY))), typeof(CHAIN_ENTRY)));
            }

            return entries.ToArray();
        }
    }
}
