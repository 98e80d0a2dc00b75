using System.Configuration;

namespace mscapelibrary.Properties
{
    /// <summary>
    /// The user's settings, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowFirstTimeForm
        {
            get { return (bool)this["ShowFirstTimeForm"]; }
            set { this["ShowFirstTimeForm"] = value; }
        }
    }
}
