/*
 * Wraps a native export that fills a caller-supplied byte buffer for a numeric id, then turns
 * those bytes into a marshaled value, a raw array or an ASCII string. The typed readers size a
 * buffer for T, call SmbiosRead, and pass the bytes to RawDeserialize, which copies them through
 * unmanaged heap memory and rebuilds T with Marshal.PtrToStructure. RawSerialize does the reverse
 * for any marshalable object. ReadUInt32, ReadUInt16 and ReadByte are fixed-type shorthands for
 * Read<T>.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Sysmon.Native
{
    public static class Smbios
    {
        public class smbioids
        {
            public const int SMBIOSID_CATNUM = 1;
            public const int SMBIOSID_EMAC = 2;
            public const int SMBIOSID_BLVER = 3;
            public const int SMBIOSID_CIPSN = 4;
            public const int SMBIOSID_HWREV = 5;
            public const int SMBIOSID_MFGDATE = 6;
            public const int SMBIOSID_HWSER = 7;
        }

        /// <summary>
        /// The byte array is pinned by the marshaler for the call, and the native routine writes
        /// into it up to the given size.
        /// </summary>
        [DllImport("C:\\WindowsCE\\Monitor\\amd64\\PcdAccess.dll", EntryPoint = "?SmbiosRead@@YAJKPEAXK@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SmbiosRead(uint id, Byte[] bytes, uint size);

        public static byte[] RawSerialize(object anything)
        {
            // Marshal.SizeOf gives the unmanaged layout size, which can differ from the managed
            // one; a bool field, for example, marshals as 4 bytes.
            int rawsize = Marshal.SizeOf(anything);
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            // fDeleteOld is false because the buffer was just allocated and holds no earlier
            // structure to free.
            Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawdatas = new byte[rawsize];
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
            Marshal.FreeHGlobal(buffer);
            return rawdatas;
        }

        public static T RawDeserialize<T>(byte[] rawdatas)
        {
            object temp = null;
            int rawsize = Marshal.SizeOf(typeof(T));
            // Returns before allocating anything when the array is shorter than T's marshaled
            // size, e.g. 2 bytes for a 4-byte uint.
            if (rawsize > rawdatas.Length)
                return (T)temp;
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            // Only the first rawsize bytes are copied; any longer tail of the array is ignored.
            Marshal.Copy(rawdatas, 0, buffer, rawsize);
            temp = Marshal.PtrToStructure(buffer, typeof(T));
            Marshal.FreeHGlobal(buffer);
            return (T)temp;
        }

        public static byte[] ReadBytes(in uint id, in uint size)
        {
            // The length passed to the native call equals the array length, so it is never told
            // the buffer is bigger than it is.
            Byte[] data = new byte[size];
            SmbiosRead(id, data, size);

            return data;
        }

        public static T Read<T>(in uint id)
        {
            // The buffer size comes from TypeSize.GetTypeSize, and RawDeserialize then checks it
            // against Marshal.SizeOf of T.
            byte[] data = new byte[TypeSize.GetTypeSize(typeof(T))];
            SmbiosRead(id, data, (uint)data.Length);

            return RawDeserialize<T>(data);
        }

        public static string Read(in uint id, uint size)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] data = new byte[size];
            SmbiosRead(id, data, (uint)data.Length);

            // Cuts the text at the first zero byte: with size 8 and bytes 'A','B',0,… the result
            // is "AB"; if no zero is found IndexOf returns -1 and all size bytes are kept.
            int length = Array.IndexOf<byte>(data, 0);
            if (length >= 0)
                Array.Resize<byte>(ref data, length);

            // ASCIIEncoding turns any byte above 0x7F into '?'.
            return ascii.GetString(data);
        }

        public static uint ReadUInt32(uint id)
        {
            return Read<UInt32>(in id);
        }

        public static ushort ReadUInt16(uint id)
        {
            return Read<UInt16>(in id);
        }

        public static byte ReadByte(uint id)
        {
            return Read<byte>(in id);
        }
    }
}
