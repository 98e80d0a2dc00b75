/*
 * Static helpers over coredll for device hardware: vibration driven through an LED, display
 * orientation, backlight power, wave-out volume and memory status. Vibrate fills a shared
 * NLED_SETTINGS_INFO and length under _vibrateMutex, then hands the timing to a new worker thread,
 * so the caller does not wait. That worker switches the LED on and off through NLedSetDevice. The
 * orientation property reads and writes DMDO values through ChangeDisplaySettingsEx with a
 * DEVMODE-shaped struct. Volume converts between a 0–100 percentage and the 16-bit per-channel
 * wave-out value, and each memory method makes a fresh GlobalMemoryStatus call.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using GartaFen.Core;

namespace GartaFen.Device
{
    /// <summary>
    /// This class is manages functions that are DLL imported, such as the LED vibration
    /// </summary>
    public class CoreDll
    {
    /// <summary>
    /// LED Settings Struct used to turn on the PDAs vibration
    /// </summary>
        struct NLED_SETTINGS_INFO
        {
            public UInt32 LedNum;
            /// <summary>
            /// Passed to NLedSetDevice as 1 to switch the LED on and 0 to switch it off. The
            /// workers change only this field.
            /// </summary>
            public Int32  OffOnBlink;
            public Int64  TotalCycleTime;
            public Int64  OnTime;
            public Int64  OffTime;
            public Int32  MetaCycleOn;
            public Int32  MetaCycleOff;
        }

        /// <summary>
        /// Info id telling NLedSetDevice that the buffer is an NLED_SETTINGS_INFO.
        /// </summary>
        private static int NLED_SETTINGS_INFO_ID = 2;
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool NLedSetDevice(int nID, ref NLED_SETTINGS_INFO pOutput);

        /// <summary>
        /// Index of the LED that drives the vibration motor, 1 unless changed through
        /// VibrateMotorLEDNumber. It is read at each Vibrate call.
        /// </summary>
        private static int _vibrateMotorLEDNumber = 1;
        private static NLED_SETTINGS_INFO _nled = new NLED_SETTINGS_INFO();
        /// <summary>
        /// Guards each single update of _nled and _vibrateLength. A vibration already running keeps
        /// reading these shared fields, so a later Vibrate call replaces the values it uses.
        /// </summary>
        private static Mutex _vibrateMutex = new Mutex();
        private static int _vibrateLength = 1000;

        public static int VibrateMotorLEDNumber
        {
            get { return _vibrateMotorLEDNumber; }
            set { _vibrateMotorLEDNumber = value; }
        }

        /// <summary>
        /// time is in milliseconds. The fields are reset and filled before the worker starts, and
        /// the call returns at once. A mode not in the switch fills the fields but starts no
        /// thread.
        /// </summary>
        public static void Vibrate(int time, VibrateMode mode)
        {
            _vibrateMutex.WaitOne();
            _nled = new NLED_SETTINGS_INFO();
            _vibrateLength = time;
            // The LED set through VibrateMotorLEDNumber is used here.
            _nled.LedNum = (UInt32)_vibrateMotorLEDNumber;
            // The cycle fields are filled here, but the workers only ever change OffOnBlink.
            _nled.TotalCycleTime = 1000;
            _nled.OnTime = 500;
            _nled.OffTime = 500;
            _nled.MetaCycleOn = 1;
            _nled.MetaCycleOff = 1;
            _vibrateMutex.ReleaseMutex();

            switch (mode)
            {
                case VibrateMode.Normal:
                    Thread thNormal = new Thread(new ThreadStart(VibrateFuncNormal));
                    thNormal.Start();
                    break;

                case VibrateMode.SquareWave:
                    Thread thSquareWave = new Thread(new ThreadStart(VibrateFuncSquareWave));
                    thSquareWave.Start();
                    break;
            }
        }

        /// <summary>
        /// Switches on, sleeps for the whole length, then switches off, so Vibrate(1000, Normal)
        /// holds the LED on for about one second. The mutex is released during the sleep.
        /// </summary>
        private static void VibrateFuncNormal()
        {
            _vibrateMutex.WaitOne();
            _nled.OffOnBlink = 1;
            NLedSetDevice(NLED_SETTINGS_INFO_ID, ref _nled);
            _vibrateMutex.ReleaseMutex();

            Thread.Sleep(_vibrateLength);

            _vibrateMutex.WaitOne();
            _nled.OffOnBlink = 0;
            NLedSetDevice(NLED_SETTINGS_INFO_ID, ref _nled);
            _vibrateMutex.ReleaseMutex();
        }
        // Wave on for 400 milliseconds, wave off for 100 milliseconds for the
        // given wave length. 
        private static void VibrateFuncSquareWave()
        {
            int waveOnLength = 400;
            int waveOffLength = 100;

            // The length is copied once, then reduced by 500 ms per on/off cycle. For example,
            // 1200 ms runs three cycles (at 1200, 700 and 200 remaining), about 1500 ms in all;
            // zero or less runs none.
            int vibrateRemainLength = _vibrateLength;

            while (vibrateRemainLength > 0)
            {
                _vibrateMutex.WaitOne();
                _nled.OffOnBlink = 1;
                NLedSetDevice(NLED_SETTINGS_INFO_ID, ref _nled);
                _vibrateMutex.ReleaseMutex();

                Thread.Sleep(waveOnLength);

                _vibrateMutex.WaitOne();
                _nled.OffOnBlink = 0;
                NLedSetDevice(NLED_SETTINGS_INFO_ID, ref _nled);
                _vibrateMutex.ReleaseMutex();

                Thread.Sleep(waveOffLength);

                vibrateRemainLength -= (waveOnLength + waveOffLength);
            }
        }

        public enum VibrateMode
        {
            Normal,
            SquareWave,
        }

        /// <summary>
        /// Struct to help with rotating resolution based on the input
        /// </summary>
        private struct DeviceMode
        {
            /// <summary>
            /// Each 32-character name is spelled out as separate char fields, so the names sit
            /// inline in the struct and Marshal.SizeOf counts them. This mirrors the fixed-size
            /// name arrays of the native DEVMODE.
            /// </summary>
            public char DeviceName0;
            public char DeviceName1;
            public char DeviceName2;
            public char DeviceName3;
            public char DeviceName4;
            public char DeviceName5;
            public char DeviceName6;
            public char DeviceName7;
            public char DeviceName8;
            public char DeviceName9;
            public char DeviceName10;
            public char DeviceName11;
            public char DeviceName12;
            public char DeviceName13;
            public char DeviceName14;
            public char DeviceName15;
            public char DeviceName16;
            public char DeviceName17;
            public char DeviceName18;
            public char DeviceName19;
            public char DeviceName20;
            public char DeviceName21;
            public char DeviceName22;
            public char DeviceName23;
            public char DeviceName24;
            public char DeviceName25;
            public char DeviceName26;
            public char DeviceName27;
            public char DeviceName28;
            public char DeviceName29;
            public char DeviceName30;
            public char DeviceName31;
            public short SpecVersion;
            public short DriverVersion;
            public short Size;
            public short DriverExtra;
            public int Fields;
            public short Orientation;
            public short PaperSize;
            public short PaperLength;
            public short PaperWidth;
            public short Scale;
            public short Copies;
            public short DefaultSource;
            public short PrintQuality;
            public short Color;
            public short Duplex;
            public short YResolution;
            public short TTOption;
            public short Collate;
            public char FormName0;
            public char FormName1;
            public char FormName2;
            public char FormName3;
            public char FormName4;
            public char FormName5;
            public char FormName6;
            public char FormName7;
            public char FormName8;
            public char FormName9;
            public char FormName10;
            public char FormName11;
            public char FormName12;
            public char FormName13;
            public char FormName14;
            public char FormName15;
            public char FormName16;
            public char FormName17;
            public char FormName18;
            public char FormName19;
            public char FormName20;
            public char FormName21;
            public char FormName22;
            public char FormName23;
            public char FormName24;
            public char FormName25;
            public char FormName26;
            public char FormName27;
            public char FormName28;
            public char FormName29;
            public char FormName30;
            public char FormName31;
            public short LogPixels;
            public int BitsPerPel;
            public int PelsWidth;
            public int PelsHeight;
            public int DisplayFlags;
            public int DisplayFrequency;
            public int DisplayOrientation;
        }
        /// <summary>
        /// Flags for ChangeDisplaySettingsEx: the getter uses CDS_TEST and the setter CDS_RESET.
        /// Each call also passes DM_DISPLAYORIENTATION to mark the only field filled.
        /// </summary>
        private static int	CDS_RESET = unchecked((int)0x40000000);
        private static int	CDS_TEST  = 0x00000002;
        private static int	DM_DISPLAYORIENTATION = unchecked((int)0x00800000);

        public const int ENUM_CURRENT_SETTINGS = -1;
        public const int DMDO_DEFAULT = 0;
        public const int DMDO_90 = 1;
        public const int DMDO_180 = 2;
        public const int DMDO_270 = 4;

        [DllImport("coredll.dll", SetLastError=true)]
        private static extern int ChangeDisplaySettingsEx(string deviceName, ref DeviceMode deviceMode, IntPtr hwnd, int flags, IntPtr param);

        /// <summary>
        /// The values match the DMDO constants above: Portrait is DMDO_DEFAULT 0, LandscapeLeft
        /// DMDO_90 1, PortraitUpsideDown DMDO_180 2 and LandscapeRight DMDO_270 4. A cast in either
        /// direction keeps the value.
        /// </summary>
        public enum ScreenOrientationEnum
        {
	        Portrait			    =    0,
	        LandscapeLeft	        =    1,
	        LandscapeRight	        =    4,
	        PortraitUpsideDown      =    2,
        }

        /// <summary>
        /// The getter reads the orientation from the DisplayOrientation field filled by a CDS_TEST
        /// call, and logs any non-zero return and reports it as Portrait. The setter applies the
        /// value with CDS_RESET and only logs a non-zero return, so the caller gets no error.
        /// </summary>
        public static ScreenOrientationEnum ScreenRotation
        {
            get
            {
                DeviceMode deviceMode = new DeviceMode();

                // The size field of DeviceMode specifies the size of the structure in bytes.
                deviceMode.Size = (short)Marshal.SizeOf(deviceMode); 
                deviceMode.Fields = DM_DISPLAYORIENTATION;

                // Check to see if TEST works
                int returnValue = ChangeDisplaySettingsEx(null, ref deviceMode, IntPtr.Zero, CDS_TEST, IntPtr.Zero);
                if (returnValue != 0) // DISP_CHANGE_SUCCESSFUL or DISP_CHANGE_RESTART
                {
                    Tracer.Debug("Device doesn't support this rotation mode", new object[0]);
                    return ScreenOrientationEnum.Portrait;
                }
                // A value outside the enum, such as 3, is cast unchanged and matches no named
                // member.
                return (ScreenOrientationEnum)deviceMode.DisplayOrientation;
            }
            set
            {
                DeviceMode deviceMode = new DeviceMode();

                // The size field of DeviceMode specifies the size of the structure in bytes.
                deviceMode.Size = (short)Marshal.SizeOf(deviceMode); 
                deviceMode.Fields = DM_DISPLAYORIENTATION;
                deviceMode.DisplayOrientation = (int)value;

                int returnValue = ChangeDisplaySettingsEx(null, ref deviceMode, IntPtr.Zero, CDS_RESET, IntPtr.Zero);
                if (returnValue != 0) // DISP_CHANGE_SUCCESSFUL or DISP_CHANGE_RESTART
                {
                    Tracer.Debug("Device doesn't support this rotation mode", new object[0]);
                }
            }
        }

        /// <summary>
        /// Values count up from -1: LowPower is 1, Standby 2, Sleep 3 and Off 4. The enum is passed
        /// to SetDevicePower as it is.
        /// </summary>
        public enum DevicePowerState
        {
            Unspecified = -1, // [Code]Whichever is specified in the SetDevicePower flags
            FullPower = 0, // [Code]Device is fully powered.
            LowPower, // If power is removed, your device will not function.
            Standby, // Standby mode is device specific.
            Sleep, // Power on suspend.
            Off // [Code]Off
        }

        // POWER_NAME The pvDevice parameter refers to a device name string. 
        private const int POWER_NAME = 1 << 0;

        [DllImport("coredll.dll", EntryPoint = "SetDevicePower", SetLastError = true)]
        private static extern int SetDevicePower(string pvDevice, int dwDeviceFlags, DevicePowerState DeviceState);

        /// <summary>
        /// POWER_NAME makes SetDevicePower treat its first argument as a device name. Its return
        /// value is ignored.
        /// </summary>
        public static void SetPowerStatus(DevicePowerState pow)
        {
            SetDevicePower("BKL1:", POWER_NAME, pow);
        }

        /*
        Note that waveOutGetVolume and waveOutSetVolume simply have no effect if
        the requesting process does not have an open waveform-audio device.
        The system supports a stereo 16-bit (lo-word and hi-word) volume value
        for each device.
        */

        [DllImport("coredll.dll", EntryPoint = "waveOutSetVolume")]
        protected static extern int waveOutSetVolume(IntPtr device, uint volume);

        [DllImport("coredll.dll", EntryPoint = "waveOutGetVolume")]
        protected static extern int waveOutGetVolume(IntPtr device, ref uint volume);

        /// <summary>
        /// A 0–100 percentage built from the low 16-bit word only, at 655 units per percent.
        /// </summary>
        public static int Volume
        {
            get
            {
                try
                {
                    uint volumeGet = 0;
                    // The call's result code is not checked.
                    waveOutGetVolume(IntPtr.Zero, ref volumeGet);

                    ushort VolumeGetHiWord = (ushort)((volumeGet >> 16) & 0x0000FFFF);
                    ushort VolumeGetLoWord = (ushort)(volumeGet & 0x0000FFFF);

                    Tracer.Debug("get Volume: orig volume (lo-word = {0}, hi-word = {1})",
                            VolumeGetLoWord,
                            VolumeGetHiWord);

                    // Integer division truncates, so 65535 gives 100 and 32768 gives 50, and the
                    // cap keeps the result at 100. The high word is only logged.
                    int volume = VolumeGetLoWord / 655;
                    int percentVol = (volume < 100) ? (volume) : 100;
                    return percentVol;
                }
                catch (Exception)
                {
                    Tracer.Debug("waveOutGetVolume doesn't exist", new object[0]);
                }
                // Reached only after an exception, such as a missing entry point.
                return 0;
            }

            set
            {
                try
                {
                    // Scales the percentage by 655, so 50 gives 32750 and 100 gives 65500.
                    ushort newVolume = (ushort)(value * 655);
                    if (newVolume > 65535) {
                        newVolume = 65535;
                    }
                    // The same value goes into both halves so both channels match. For example, 50
                    // packs as 0x7FEE7FEE, with the low word in the low 16 bits.
                    ushort volumeLo = newVolume;
                    ushort volumeHi = volumeLo;
                    byte[] pVolume = new byte[sizeof(uint)];

                    BitConverter.GetBytes(volumeLo).CopyTo(pVolume, 0);
                    BitConverter.GetBytes(volumeHi).CopyTo(pVolume, 2);
                    // GetBytes and ToInt32 use the same byte order, so the bytes copied at offsets
                    // 0 and 2 become the low and high words.
                    int nNewVol = BitConverter.ToInt32(pVolume, 0);

                    waveOutSetVolume(IntPtr.Zero, (uint)nNewVol);
                }
                catch (Exception)
                {
                    Tracer.Debug("waveOutSetVolume doesn't exist", new object[0]);
                }
            }
        }

        /// <summary>
        /// Memory counters filled by GlobalMemoryStatus. The size fields are UIntPtr so they match
        /// the native pointer-sized fields.
        /// </summary>
        private struct MEMORYSTATUS
        {
            public int Length;
            public int MemoryLoad;
            public UIntPtr TotalPhysical;
            public UIntPtr AvailablePhysical;
            public UIntPtr TotalPageFile;
            public UIntPtr AvailablePageFile;
            public UIntPtr TotalVirtual;
            public UIntPtr AvailableVirtual;
        };

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern void GlobalMemoryStatus(out MEMORYSTATUS lpBuffer);

        /// <summary>
        /// Each call takes a fresh snapshot, and the byte count is widened through ulong to long.
        /// </summary>
        public static long AvailableMemory()
        {
            MEMORYSTATUS ms = new MEMORYSTATUS();
            ms.Length = Marshal.SizeOf(ms);
            GlobalMemoryStatus(out ms);
            return (long)(ulong)ms.AvailablePhysical;
        }

        public static long TotalMemory()
        {

            MEMORYSTATUS ms = new MEMORYSTATUS();
            ms.Length = Marshal.SizeOf(ms);
            GlobalMemoryStatus(out ms);
            return (long)(ulong)ms.TotalPhysical;
        }

        /// <summary>
        /// MemoryLoad is the percentage of memory in use, reported by the same call.
        /// </summary>
        public static int MemoryLoad()
        {
            MEMORYSTATUS ms = new MEMORYSTATUS();
            ms.Length = Marshal.SizeOf(ms);
            GlobalMemoryStatus(out ms);
            return ms.MemoryLoad;
        }
    }
}
