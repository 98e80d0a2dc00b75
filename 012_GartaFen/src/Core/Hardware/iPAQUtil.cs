namespace GartaFen.Core.Hardware
{
	using System;
	using System.Runtime.InteropServices;
	using System.Text;

	/// <summary>
	/// Provides access to the iPAQUtil.dll commands
	/// </summary>
	public class iPAQUtil
	{
		/// <summary>
		/// Each member wraps an iPAQUtil.dll export. A missing DLL or entry point throws on the
		/// first call, so every member catches it, logs it and returns a default instead.
		/// </summary>
		public static int MaxScreenBrightness
		{
            get
            {
                try
                {
                    uint max = 0;
                    // If the call returns false, max keeps whatever the callee left in it,
                    // normally 0, and that value is still returned.
                    if (!iPAQGetBacklightMaxBrightness(ref max))
                    {
                        Tracer.Debug("iPAQGetBacklightMaxBrightness failed");
                    }
                    return (int)max;
                }
                catch (Exception)
                {
                    Tracer.Debug("iPAQGetBacklightMaxBrightness doesn't exist");
                    return 0;
                }
            }
        }

        public static int ScreenBrightness
        {
            get
            {
                {
                    try
                    {
                        uint brightness = 0;
                        // Reads only the on-battery level. Callers get 0 both when the level is 0
                        // and when the call is unavailable.
                        if (!iPAQGetOnBatteryBrightnessLevel(ref brightness))
                        {
                            Tracer.Debug("iPAQGetOnBatteryBrightnessLevel failed");
                        }
                        return (int)brightness;
                    }
                    catch (Exception)
                    {
                        Tracer.Debug("iPAQGetOnBatteryBrightnessLevel doesn't exist");
                        return 0;
                    }
                }
            }
            set 
            { 
                
                try
                {
                    // The cast is unchecked by default, so a negative value such as -1 reaches the
                    // device as 4294967295.
                    uint brightness = (uint)value;
                    if (!iPAQSetOnBatteryBrightnessLevel(ref brightness))
                    {
                        Tracer.Debug("iPAQSetOnBatteryBrightnessLevel failed");
                    }
                }
                catch (Exception)
                {
                    Tracer.Debug("iPAQSetOnBatteryBrightnessLevel doesn't exist");
                }
            }
        }
        public static bool BacklightOnWhenTapped
        {
            get
            {
                try
                {
                    uint status = 0;
                    if (!iPAQGetOnBatteryBacklightOnTapStatus(ref status))
                    {
                        Tracer.Debug("iPAQGetOnBatteryBacklightOnTapStatus failed");
                    }
                    // Only exactly 1 counts as enabled; any other value reads as false.
                    return status == 1;
                }
                catch (Exception)
                {
                    Tracer.Debug("iPAQGetOnBatteryBacklightOnTapStatus doesn't exist");
                    return false;
                }
            }
            set
            {
                try
                {
                    uint status = 0;
                    if (value == true)
                    {
                        status = 1;
                    }
                    if (!iPAQSetOnBatteryBacklightOnTapStatus(ref status))
                    {
                        Tracer.Debug("iPAQSetOnBatteryBacklightOnTapStatus failed");    
                    }
                }
                catch (Exception)
                {
                    Tracer.Debug("iPAQSetOnBatteryBacklightOnTapStatus doesn't exist");
                }
            } 
        }

        public static bool BacklightTimeout
        {
            get
            {
                {
                    try
                    {
                        uint timeout = 0;
                        uint time = 0;
                        // Only the on/off flag is returned. The seconds value is read but dropped.
                        if (!iPAQGetOnBatteryBacklightOffTimeOutStatus(ref timeout, ref time))
                        {
                            Tracer.Debug("iPAQGetOnBatteryBacklightOffTimeOutStatus failed");
                        }
                        return timeout == 1;
                    }
                    catch (Exception)
                    {
                        Tracer.Debug("iPAQGetOnBatteryBacklightOffTimeOutStatus not found");
                    }
                    return false;
                }
            }
            set
            {
                try
                {
                    uint timeout = 0;
                    if (value)
                    {
                        timeout = 1; 
                    }
                    // The seconds value is sent even when value is false, so turning the timeout
                    // off still writes 120.
                    uint seconds = 120; //2 minutes, but the dialog doesn't display properly until it's 120 seconds
                    if (!iPAQSetOnBatteryBacklightOffTimeOutStatus(ref timeout, ref seconds))
                    {
                        Tracer.Debug("iPAQGetOnBatteryBacklightOffTimeOutStatus failed");    
                    }
                }
                catch(Exception)
                {
                    Tracer.Debug("iPAQGetOnBatteryBacklightOffTimeOutStatus not found");
                }

            }
        }

        public static bool BacklightOn
        {
            get
            {
                {
                    try
                    {
                        uint status = 0;
                        if (!iPAQGetOnBatteryBacklightOnOff(ref status))
                        {
                            Tracer.Debug("iPAQGetOnBatteryBacklightOnOff failed");
                        }
                        // Only exactly 1 counts as on; a failed call leaves status at 0 and reads
                        // as off.
                        return status == 1;
                    }
                    catch (Exception)
                    {
                        Tracer.Debug("iPAQGetOnBatteryBacklightOnOff doesn't exist");
                        return false;
                    }
                }
            }
            set 
            {
                try
                {
                    uint status = 0;
                    if (value == true)
                    {
                        status = 1;
                    }
                    if (!iPAQSetOnBatteryBacklightOnOff(ref status))
                    {
                        Tracer.Debug("iPAQSetOnBatteryBacklightOnOff failed");
                    }
                }
                catch (Exception)
                {
                    Tracer.Debug("iPAQSetOnBatteryBacklightOnOff doesn't exist");
                }
            }
        }

        /// <summary>
        /// Expects local time, not UTC. True only means the call did not throw; the bool from
        /// SetLocalTime is not checked.
        /// </summary>
        public static bool SetIpaqLocalTime(SYSTEMTIME stime)
        {
            try
            {
                iPAQUtil.SetLocalTime(ref stime);
                return true;
            }
            catch (Exception e)
            {
                Tracer.Debug("can't set the local time " + e.ToString());
                return false;
            }
        }

        public static int MainBatteryLevel
        {
            get
            {
                    try
                    {
                        uint level = 0;
                        // Returns 0 both on failure and when the export is missing, so a real
                        // reading of 0 cannot be told apart from an error.
                        if (!iPAQGetMainBatteryLevel(ref level))
                        {
                            Tracer.Debug("iPAQGetMainBatteryLevel failed");
                        }
                        else
                        {
                            return (int)level;
                        }
                    }
                    catch (Exception)
                    {
                        Tracer.Debug("iPAQGetMainBatteryLevel doesn't exist");
                    }
                    return 0;
                }
        }

        /// <summary>
        /// Unlike the other getters, this returns -1 on failure, so callers can tell a failure
        /// apart from a real timeout of 0.
        /// </summary>
        public static int TurnOffDeviceIfNotUsedTime
        {
            get
            { 
                try 
                {
                    uint timeout = 0;
                    if (!iPAQGetOnBatteryDeviceSuspendTimeOut(ref timeout))
                    {
                        Tracer.Debug("iPAQGetOnBatteryDeviceSuspendTimeOut failed");
                    }
                    else
                    {   
                        return (int)timeout;
                    }
                }
                catch (Exception e)
                {
                    Tracer.Debug("iPAQGetAcAdapterPresent: " + e.Message);
                }
                //On failure
                return -1; 
            }
            set
            {
                try
                {
                    // Same unchecked cast as the brightness setter; a negative value wraps to a
                    // large unsigned timeout.
                    uint timeoutval = (uint)value;
                    if (!iPAQSetOnBatteryDeviceSuspendTimeOut(ref timeoutval))
                    {
                        Tracer.Debug("iPAQSetOnBatteryDeviceSuspendTimeOut failed");
                    }
                }
                catch (Exception e)
                {
                    Tracer.Debug("iPAQSetOnBatteryDeviceSuspendTimeOut: " + e.Message);
                }
            }
        }

        public static bool WiFiEnabled
        {
            get
            {
                try
                {
                    int enabled = 0;
                    // No logging here: a failed or missing call simply reads as false, the same as
                    // a radio that is off.
                    if (iPAQGetWLANRadioStatus(ref enabled))
                    {
                        return (enabled == 1);
                    }
                    else
                    {
                         return false;
                    }
                }
                catch (Exception)
                {
                     return false;
                }
            }
            set
            {
                try
                {
                    // Convert.ToInt32 maps true to 1 and false to 0. The bool returned by
                    // iPAQSetWLANRadio is ignored.
                    int enabled = Convert.ToInt32(value);
                    iPAQSetWLANRadio(ref enabled);
                }
                catch (Exception)
                {

                }
            }
        }

        public static string ModelName
        {
            get
            {
                try
                {
                    // Capacity is 40 characters; the callee is given no length, so it must not
                    // write more than that.
                    StringBuilder modelID = new StringBuilder(40);
                    if (!iPAQGetModelID(modelID))
                    {
                        Tracer.Debug("iPAQGetModelID failed");
                    }
                    else
                    {
                        return modelID.ToString();
                    }
                }
                catch (Exception e)
                {
                    Tracer.Debug("iPAQGetModelID: " + e.Message);
                }
                // An empty string means the model could not be read.
                return "";
            }
        }

        /// <summary>
        /// SetLastError lets callers fetch the native error code afterwards with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQSetOnBatteryBrightnessLevel(ref uint brightness);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQGetOnBatteryBrightnessLevel(ref uint brightness);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQGetBacklightMaxBrightness(ref uint maxBrightness);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQSetOnBatteryBacklightOnTapStatus(ref uint status);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQGetOnBatteryBacklightOnTapStatus(ref uint status);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQGetOnBatteryBacklightOffTimeOutStatus(ref uint lpdwTimeOut, ref uint lpdwTimeOutSeconds);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQSetOnBatteryBacklightOffTimeOutStatus(ref uint lpdwTimeOut, ref uint lpdwTimeOutSeconds);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQSetOnBatteryBacklightOnOff(ref uint status);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQGetOnBatteryBacklightOnOff(ref uint status);     

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetSystemTime(ref SYSTEMTIME time);

        [DllImport("coredll.dll", SetLastError=true)]
        static extern bool SetLocalTime(ref SYSTEMTIME time);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQGetMainBatteryLevel(ref uint lpdwLevel);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQSetOnBatteryDeviceSuspendTimeOut(ref uint lpdwTimeOut);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        static extern bool iPAQGetOnBatteryDeviceSuspendTimeOut(ref uint lpdwTimeOut);

        /// <summary>
        /// Windows matches DLL names case-insensitively, so this loads the same library as
        /// "iPAQUtil.dll".
        /// </summary>
        [DllImport("ipaqutil.dll", SetLastError = true)]
        static extern bool iPAQSetWLANRadio(ref Int32 status);

        [DllImport("ipaqutil.dll", SetLastError = true)]
        static extern bool iPAQGetWLANRadioStatus(ref Int32 status);

        [DllImport("iPAQUtil.dll", SetLastError = true)]
        public static extern bool iPAQGetModelID([Out] StringBuilder lpszModelID);
    }

    /// <summary>
    /// Passed by ref to SetLocalTime, so the fields must stay as eight 16-bit values in this order
    /// to match the native SYSTEMTIME layout. Sequential layout is the default for C# structs.
    /// </summary>
    public struct SYSTEMTIME
    {
        public short year;
        public short month;
        public short dayOfWeek;
        public short day;
        public short hour;
        public short minute;
        public short second;
        public short milliseconds;
    }
}
