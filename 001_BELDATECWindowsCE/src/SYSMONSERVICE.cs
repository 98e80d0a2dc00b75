/*
 * Wraps the MON0: stream driver to read boot chain tables. ReadChain opens a new driver instance
 * on each call and sends the get-chain IOCTL with the chain type as a 4-byte value (Runtime 0,
 * Factory 1). The reply goes into a 128 KB buffer, and the instance is disposed afterward.
 * WriteChain only hands back an empty array.
 */
using OpenNETCF.IO;
using System;
using System.IO;
using System.Text;
using OpenNETCF.Runtime.InteropServices;

namespace BELDATEC.WindowsCE
{
    sealed class SYSMONSERVICE : StreamInterfaceDriver
    {
        private const UInt32 SYSMON_CTL_CODE_BASE   = 3615; //base index for SYSMON IOCTL succinct codes

        private const UInt32 CTL_SYSMON_GET_CHAIN   = 39;
        private const UInt32 CTL_SYSMON_SET_CHAIN_RT = 40;
        private const UInt32 CTL_SYSMON_SET_CHAIN_FD  = 41;

        private const uint METHOD_BUFFERED = 0;
        private const uint FILE_ANY_ACCESS = 0;

        public static UInt32 IOCTL_SYSMON_GET_CHAIN = StreamInterfaceDriver.CTL_CODE(SYSMON_CTL_CODE_BASE, CTL_SYSMON_GET_CHAIN, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static UInt32 IOCTL_SYSMON_SET_CHAIN_RT = StreamInterfaceDriver.CTL_CODE(SYSMON_CTL_CODE_BASE, CTL_SYSMON_SET_CHAIN_RT, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static UInt32 IOCTL_SYSMON_SET_CHAIN_FD = StreamInterfaceDriver.CTL_CODE(SYSMON_CTL_CODE_BASE, CTL_SYSMON_SET_CHAIN_FD, METHOD_BUFFERED, FILE_ANY_ACCESS);

        public enum ChainType
        {
            Runtime,
            Factory
        }

        /// <summary>
        /// The constructor is private, so instances exist only inside ReadChain; FileShare.None
        /// asks for exclusive read/write access to the driver.
        /// </summary>
        private SYSMONSERVICE(string driverName)
            : base(driverName)
        {
            // open the port
            Open(FileAccess.ReadWrite, System.IO.FileShare.None);
        }

        public static void ReadChain(ChainType chainType, out byte[] bytesChain)
        {
            // Construction happens before the try block, so a failure to open the driver
            // propagates to the caller.
            SYSMONSERVICE smService = new SYSMONSERVICE("MON0:"); // SYSMON driver name is always "MON0:*

            uint bufferSize = 128 * 1024; //max size is 128k
            bytesChain = new byte[bufferSize];
            uint chainTypeParam = (uint)chainType;
            byte[] chainTypeParamBytes = BitConverter.GetBytes(chainTypeParam);

            bytesChain = new byte[bufferSize];

            // Errors from the IOCTL are swallowed and leave the buffer zeroed, which the chain
            // parsers read as zero entries.
            try
            {
                smService.DeviceIoControl(SYSMONSERVICE.IOCTL_SYSMON_GET_CHAIN, chainTypeParamBytes, bytesChain);
            }
            catch (Exception e)
            {
               
            }
            finally
            {
                // Runs on every path after a successful open, so the driver handle is released
                // even when the IOCTL throws.
                smService.Dispose();               
            }
        }

        public static void WriteChain(ChainType chainType, out byte[] bytesChain)
        {
            //we do not support this..atleast for now...because for library consumers will be able to perform dangerous actions on boot chains
            bytesChain = new byte[0];

        }
    }
}
