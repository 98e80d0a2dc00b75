using System.Drawing;
using System.Globalization;
using System.Resources;

namespace EaselEmulator.Properties
{
    /// <summary>
    /// The program's images, kept in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("EaselEmulator.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap application_view_list
        {
            get { return (Bitmap)ResourceManager.GetObject("application_view_list", Culture); }
        }

        internal static Bitmap MenuBackground
        {
            get { return (Bitmap)ResourceManager.GetObject("MenuBackground", Culture); }
        }
    }
}
