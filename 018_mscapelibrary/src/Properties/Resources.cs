/*
 * Gives typed access to the images and strings of the embedded Resources set, all through one
 * ResourceManager created on first use. Each property looks its name up on every read, in the
 * Culture set here, so a missing or renamed entry shows up only when that property is read. Images
 * come back as Bitmap by a cast and strings as text.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace mscapelibrary.Properties
{
    /// <summary>
    /// The program's images and addresses, kept in Resources.resx.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Created on the first read of ResourceManager and then kept for the rest of the run.
        /// </summary>
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("mscapelibrary.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        /// <summary>
        /// Null by default, which makes each lookup use the current UI culture; setting it picks
        /// that culture's entries, falling back to the neutral ones.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetObject returns null for a name not in the set, and the cast passes null on, so a
        /// misspelt name here gives a null Bitmap rather than an error.
        /// </summary>
        internal static Bitmap BlueBar_up_slice { get { return (Bitmap)ResourceManager.GetObject("BlueBar_up_slice", Culture); } }
        internal static Bitmap BlueBar_up_slice2 { get { return (Bitmap)ResourceManager.GetObject("BlueBar_up_slice2", Culture); } }
        internal static Bitmap Editor_16x { get { return (Bitmap)ResourceManager.GetObject("Editor_16x", Culture); } }
        internal static Bitmap Emulator_16x { get { return (Bitmap)ResourceManager.GetObject("Emulator_16x", Culture); } }
        internal static Bitmap GoldBar_up_slice2 { get { return (Bitmap)ResourceManager.GetObject("GoldBar_up_slice2", Culture); } }
        internal static Bitmap Help16 { get { return (Bitmap)ResourceManager.GetObject("Help16", Culture); } }
        internal static Bitmap Import { get { return (Bitmap)ResourceManager.GetObject("Import", Culture); } }
        internal static Bitmap MenuBackground { get { return (Bitmap)ResourceManager.GetObject("MenuBackground", Culture); } }
        internal static Bitmap MyComputerHeaderBackground { get { return (Bitmap)ResourceManager.GetObject("MyComputerHeaderBackground", Culture); } }
        internal static Bitmap Player_16x { get { return (Bitmap)ResourceManager.GetObject("Player_16x", Culture); } }
        internal static Bitmap Player_180_silver { get { return (Bitmap)ResourceManager.GetObject("Player_180_silver", Culture); } }
        internal static Bitmap SelectIcon { get { return (Bitmap)ResourceManager.GetObject("SelectIcon", Culture); } }
        internal static Bitmap SelectNoneIcon { get { return (Bitmap)ResourceManager.GetObject("SelectNoneIcon", Culture); } }
        internal static Bitmap arrow_refresh_small { get { return (Bitmap)ResourceManager.GetObject("arrow_refresh_small", Culture); } }
        internal static Bitmap back { get { return (Bitmap)ResourceManager.GetObject("back", Culture); } }
        internal static Bitmap book_addressHS { get { return (Bitmap)ResourceManager.GetObject("book_addressHS", Culture); } }
        internal static Bitmap busy1 { get { return (Bitmap)ResourceManager.GetObject("busy1", Culture); } }
        internal static Bitmap busyStopped { get { return (Bitmap)ResourceManager.GetObject("busyStopped", Culture); } }
        internal static Bitmap defaultIcon { get { return (Bitmap)ResourceManager.GetObject("defaultIcon", Culture); } }
        internal static Bitmap delete { get { return (Bitmap)ResourceManager.GetObject("delete", Culture); } }
        internal static Bitmap device { get { return (Bitmap)ResourceManager.GetObject("device", Culture); } }
        internal static Bitmap drive { get { return (Bitmap)ResourceManager.GetObject("drive", Culture); } }
        internal static Bitmap library16 { get { return (Bitmap)ResourceManager.GetObject("library16", Culture); } }
        internal static Bitmap mediascape { get { return (Bitmap)ResourceManager.GetObject("mediascape", Culture); } }
        internal static Bitmap small { get { return (Bitmap)ResourceManager.GetObject("small", Culture); } }
        internal static Bitmap warning { get { return (Bitmap)ResourceManager.GetObject("warning", Culture); } }

        /// <summary>
        /// GetString returns null for a missing name and throws InvalidOperationException if the
        /// entry is not a string.
        /// </summary>
        internal static string MscapersURL { get { return ResourceManager.GetString("MscapersURL", Culture); } }
        internal static string MscapersGettingStartedURL { get { return ResourceManager.GetString("MscapersGettingStartedURL", Culture); } }
        internal static string MscapersHelpURL { get { return ResourceManager.GetString("MscapersHelpURL", Culture); } }
        /// <summary>
        /// CopyForm.LanguagesXmlPath joins MscapeLanguages.xml to this value's folder part, so the
        /// language list is looked for beside the installers list.
        /// </summary>
        internal static string MScapeInstallersXmlPath { get { return ResourceManager.GetString("MScapeInstallersXmlPath", Culture); } }
    }
}
