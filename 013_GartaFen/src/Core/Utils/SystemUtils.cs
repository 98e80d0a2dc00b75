/*
 * Reports whether any running process has an executable name matching a given name, by taking a
 * kernel32 Tool Help process snapshot and walking its entries. IsProcessRunning owns the snapshot
 * handle for the whole call: it creates it, reads entries with Process32First and then
 * Process32Next, and closes it in the finally block on every exit path.
 */
using System;
using System.Runtime.InteropServices;

namespace GartaFen.Core.Utils
{
    public class SystemUtils
    {
        /// <summary>
        /// Check to see if a process is running.
        /// </summary>
        public static bool IsProcessRunning(string applicationName)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = NativeMethods.CreateToolhelp32Snapshot(NativeMethods.TH32CS_SNAPPROCESS, 0);
                NativeMethods.PROCESSENTRY32 psProcess = new NativeMethods.PROCESSENTRY32();
                {
                    // dwSize must hold the marshalled structure size before Process32First is
                    // called, because the API checks it and fails when it is not set.
                    psProcess.dwSize =(uint) System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.PROCESSENTRY32));
                    int retval = NativeMethods.Process32First(handle, ref psProcess);
		            // A zero return means no first entry could be read, and that is reported as an
		            // exception rather than as false.
		            if (retval == 0) { throw new Exception("Cannot find first process."); }
		            // Process32Next overwrites psProcess with the next entry and returns zero once
		            // none remain, which ends the loop and leads to return false.
		            do
		            {
                        // The match is case-insensitive on the file name alone, so "notepad.exe"
                        // matches "NOTEPAD.EXE" but "notepad" does not.
                        if (string.Compare(psProcess.szExeFile, applicationName, true) == 0) 
                        {
				            return true;
			            }
		            }
		            while(NativeMethods.Process32Next(handle,ref psProcess) != 0);

                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // closes an open handle
                NativeMethods.CloseHandle(handle);
                handle = IntPtr.Zero;
            }
            return false;
        }

        internal class NativeMethods
        {
            #region External Calls

            [DllImport("kernel32.dll")]
                internal static extern int Process32First(IntPtr hSnapshot, ref
PROCESSENTRY32 lppe);
            [DllImport("kernel32.dll")]
            internal static extern int Process32Next(IntPtr hSnapshot, ref
PROCESSENTRY32 lppe);

            [DllImport("kernel32.dll", SetLastError = true,
            CallingConvention = CallingConvention.Winapi)]
            internal static extern IntPtr CreateToolhelp32Snapshot(UInt32
dwFlags, UInt32 th32ProcessID);

            [DllImport("kernel32.dll",
            CallingConvention = CallingConvention.Winapi,
            SetLastError = true)]
            [return : MarshalAs(UnmanagedType.Bool)]
            internal static extern bool CloseHandle(IntPtr hSnapshot);


            // snapshot of all processes in the system
            internal const UInt32 TH32CS_SNAPPROCESS = 0x00000002;
            #endregion External Calls

            #region Structures
            /// <summary>
            /// We are using the PROCESSENTRY32
            /// structure here, which comes from the Tool Help
            /// library mostly meant for for C/C++.
            /// For a description of the fields below see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/toolhelp/base/process32first.asp
            /// </summary>
            internal struct PROCESSENTRY32
            {
                public uint dwSize;
                public uint cntUsage;
                public uint th32ProcessID;
                public IntPtr th32DefaultHeapID;
                public uint th32ModuleID;
                public uint cntThreads;
                public uint th32ParentProcessID;
                public Int32 pcPriClassBase;
                public uint dwFlags;
                /// <summary>
                /// The name is marshalled as a fixed inline character buffer, which keeps the
                /// struct's sequential field layout and size in line with the native structure.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szExeFile;
            }
            #endregion Structures
        }
    }
}
