/*
 * Reads the device's AC and battery state by calling the Windows CE GetSystemPowerStatusEx
 * function in coredll each time a property is read, so nothing is cached between reads. Both
 * properties fill a fresh struct, pass true for the update flag, and treat a return value of 1 as
 * success.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


/*
 * This is Windows CE code.
 */
namespace GartaFen.Device
{
    public class PowerStatus
    {
        // Power status as filled in by GetSystemPowerStatusEx.
        internal struct SYSTEM_POWER_STATUS_EX
        {
            /// <summary>
            /// The struct is passed by ref to native code and is laid out in declaration order, so
            /// the order and sizes of these fields must stay as they are.
            /// </summary>
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public uint BackupBatteryLifeTime;
            public uint BackupBatteryFullLifeTime;
        }

        // P/Invoke into Windows CE 'coredll' to get the power status
        [DllImport("coredll",
            SetLastError = false)]
        private static extern UInt32 GetSystemPowerStatusEx(ref SYSTEM_POWER_STATUS_EX lpSystemPowerStatus, Boolean fUpdate);

        /// <summary>
        /// Charging is true only when the call succeeds and ACLineStatus is 1, so a failed call
        /// reads as not charging.
        /// </summary>
        public static bool Charging
        {
            get
            {
                SYSTEM_POWER_STATUS_EX sps = new SYSTEM_POWER_STATUS_EX();

                // Charging when the call succeeds and AC power is online
                return ( GetSystemPowerStatusEx(ref sps, true) == 1 && sps.ACLineStatus == 1 );
            }
        }

        public static int BatteryRemaining
        {
            get
            {
                SYSTEM_POWER_STATUS_EX sps = new SYSTEM_POWER_STATUS_EX();
                if (GetSystemPowerStatusEx(ref sps, true) == 1)
                {
                    // The byte percentage is widened to int.
                    return sps.BatteryLifePercent;
                }
                // On a failed call this returns 0, which cannot be told apart from a real reading
                // of 0.
                return 0;
            }

        
        }
        
        
    }
 }
