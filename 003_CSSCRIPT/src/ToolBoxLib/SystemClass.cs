using System;
using System.Runtime.InteropServices;

namespace ToolBoxLib
{
    /// <summary>
    /// The device's state as the monitor and the script host read it: memory, backup battery,
    /// sensor temperatures, BinFS and network counters; and the script's command line and log file.
    /// </summary>
    public class SystemClass
    {
        [StructLayout(LayoutKind.Sequential)]
        struct MEMORYSTATUS
        {
            public uint dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys, dwTotalPageFile, dwAvailPageFile, dwTotalVirtual, dwAvailVirtual;
        }
        [StructLayout(LayoutKind.Sequential)]
        struct SYSTEM_POWER_STATUS_EX2
        {
            public byte ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
            public uint BatteryLifeTime, BatteryFullLifeTime;
            public byte Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
            public uint BackupBatteryLifeTime, BackupBatteryFullLifeTime, BatteryVoltage, BatteryCurrent,
                BatteryAverageCurrent, BatteryAverageInterval, BatterymAHourConsumed, BatteryTemperature,
                BackupBatteryVoltage;
            public byte BatteryChemistry;
        }
        [DllImport("coredll.dll")]
        static extern void GlobalMemoryStatus(ref MEMORYSTATUS status);
        [DllImport("coredll.dll")]
        static extern uint GetSystemPowerStatusEx2(ref SYSTEM_POWER_STATUS_EX2 status, uint length, bool update);
        [DllImport("PVToolbox.Dll")]
        static extern uint GetTemperatureAndState(int sensor, ref int temp);
        [DllImport("PVToolbox.Dll")]
        static extern uint GetBinFsPageHitTotal();
        [DllImport("PVToolbox.Dll")]
        static extern uint GetNetworkLoadTotal();

        MEMORYSTATUS memory;
        SYSTEM_POWER_STATUS_EX2 power;

        public string CommandLine;
        public string LogFile;

        public int m_CpuTemp, m_LogicBoardTemp, m_DisplayTemp;
        public uint m_CpuTempState, m_LogicBoardTempState, m_DisplayTempState;

        public SystemClass()
        {
            Update();
        }

        /// <summary>
        /// Reads the memory and power status again; the properties below answer from this reading.
        /// </summary>
        public void Update()
        {
            MEMORYSTATUS m = new MEMORYSTATUS();
            m.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUS));
            GlobalMemoryStatus(ref m);
            SYSTEM_POWER_STATUS_EX2 p = new SYSTEM_POWER_STATUS_EX2();
            GetSystemPowerStatusEx2(ref p, (uint)Marshal.SizeOf(typeof(SYSTEM_POWER_STATUS_EX2)), true);
            memory = m;
            power = p;
        }

        public uint MemoryLoad { get { return memory.dwMemoryLoad; } }
        /// <summary>In MB.</summary>
        public uint PhysicalMemoryTotal { get { return memory.dwTotalPhys / (1024 * 1024); } }
        /// <summary>In MB.</summary>
        public uint PhysicalAvailable { get { return memory.dwAvailPhys / (1024 * 1024); } }
        /// <summary>In millivolts.</summary>
        public uint BackupBatteryVoltage { get { return power.BackupBatteryVoltage; } }
        public uint BackupBatteryFlag { get { return power.BackupBatteryFlag; } }
        public uint BinFsPageHitTotal { get { return GetBinFsPageHitTotal(); } }
        public uint NetworkLoadTotal { get { return GetNetworkLoadTotal(); } }

        /// <summary>
        /// Each sample stores the sensor's degrees Celsius and state, and returns the state, which is
        /// TMP_DEVICESTATE_NOT_AVAILABLE (0x00FFFFFF) where the device has no such sensor.
        /// </summary>
        public uint SampleCpuTempAndState()
        {
            return m_CpuTempState = GetTemperatureAndState(0, ref m_CpuTemp);
        }
        public uint SampleLogicBoardTempAndState()
        {
            return m_LogicBoardTempState = GetTemperatureAndState(1, ref m_LogicBoardTemp);
        }
        public uint SampleDisplayTempAndState()
        {
            return m_DisplayTempState = GetTemperatureAndState(2, ref m_DisplayTemp);
        }

        public bool EndProcess(int pid)
        {
            try {
                System.Diagnostics.Process.GetProcessById(pid).Kill();
                return true;
            } catch (Exception) {
                return false;
            }
        }
    }
}
