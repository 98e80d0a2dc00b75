// Stand-in for the OpenNETCF Smart Device Framework (OpenNETCF.dll, OpenNETCF.WindowsCE.dll):
// only the members BELDATEC.WindowsCE (001) calls, over the stand-in board of Device.cs.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace OpenNETCF
{
    /// <summary>
    /// Imitates the few OpenNETCF members the program calls, answering them from the board folder
    /// that Device.cs reads.
    /// </summary>
    public static class ArrayExtensions
    {
        public static T[] SubArray<T>(this T[] source, int start, int length)
        {
            T[] result = new T[length];
            Array.Copy(source, start, result, 0, length);
            return result;
        }
    }
}

namespace OpenNETCF.Runtime.InteropServices
{
    public static class AdvancedMarshaler
    {
        /// <summary>Reads a value of the given blittable or sequential-layout type from raw bytes.</summary>
        public static object RawDeserialize(byte[] data, Type type)
        {
            if (data.Length < Marshal.SizeOf(type))
                throw new ArgumentException("Too few bytes for " + type.Name);
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}

namespace OpenNETCF.IO
{
    public class StreamInterfaceDriver : IDisposable
    {
        private readonly string deviceName;
        private string folder;

        protected StreamInterfaceDriver(string deviceName)
        {
            this.deviceName = deviceName;
        }

        public static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
        {
            return (DeviceType << 16) | (Access << 14) | (Function << 2) | Method;
        }

        public void Open(FileAccess access, FileShare share)
        {
            // The access and share arguments are ignored here: opening only checks that the
            // driver's folder exists, whereas the library opens a device handle with them.
            folder = Device.Driver(deviceName);
        }

        public void DeviceIoControl(uint controlCode, byte[] inData, byte[] outData)
        {
            if (folder == null)
                throw new InvalidOperationException("Driver not open");
            Device.IoControl(folder, controlCode, inData, outData);
        }

        public void Dispose()
        {
            folder = null;
        }
    }
}

namespace OpenNETCF.WindowsCE
{
    public enum ProcessorArchitecture
    {
        Intel = 0,
        MIPS = 1,
        SHx = 4,
        ARM = 5,
    }

    public static class DeviceManagement
    {
        public static class SystemInformation
        {
            public static ProcessorArchitecture ProcessorArchitecture
            {
                get { return (ProcessorArchitecture)Enum.Parse(typeof(ProcessorArchitecture), Device.Processor, true); }
            }
        }
    }

    public static class NativeMethods
    {
        /// <summary>The kernel's KernelIoControl: the board answers its boot argument query.</summary>
        public static bool KernelIoControl(int ioControlCode, byte[] inBuf, int inBufSize, byte[] outBuf, int outBufSize, ref int bytesReturned)
        {
            if (ioControlCode != Device.IOCTL_ARG_GET || inBufSize < 4)
                return false;
            byte[] value = Device.BootArg(BitConverter.ToUInt32(inBuf, 0));
            if (value == null || value.Length > outBufSize)
                return false;
            Array.Copy(value, outBuf, value.Length);
            bytesReturned = value.Length;
            return true;
        }
    }
}
