/*
 * Reads the program's strings and images by name from the embedded resources through one
 * ResourceManager, created on first use. Every property looks its value up again on each read,
 * using Culture. Each key is the property's own name taken with nameof, so renaming a property
 * changes the key it reads and the resource must be renamed with it.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace EaselEditor.Properties
{
    /// <summary>
    /// The program's strings and images, kept in Resources.resx.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Null until ResourceManager is first read.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// The base name must match the embedded resource's full name in this assembly, or every
        /// lookup below throws MissingManifestResourceException.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("EaselEditor.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        /// <summary>
        /// Null by default, in which case ResourceManager uses the current UI culture; once set,
        /// every later read uses that culture's resources where they exist and falls back to the
        /// neutral ones.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// A key missing from the resources gives null rather than an exception.
        /// </summary>
        internal static string AppName => ResourceManager.GetString(nameof(AppName), Culture);
        internal static string DefaultMediascapeName => ResourceManager.GetString(nameof(DefaultMediascapeName), Culture);
        /// <summary>
        /// Tooltip texts, each read under its own property name: Tooltip_Save reads the key
        /// Tooltip_Save.
        /// </summary>
        internal static string Tooltip_About => ResourceManager.GetString(nameof(Tooltip_About), Culture);
        internal static string Tooltip_CheckMissingFiles => ResourceManager.GetString(nameof(Tooltip_CheckMissingFiles), Culture);
        internal static string Tooltip_ConvertMB => ResourceManager.GetString(nameof(Tooltip_ConvertMB), Culture);
        internal static string Tooltip_CopyToMobileDevice => ResourceManager.GetString(nameof(Tooltip_CopyToMobileDevice), Culture);
        internal static string Tooltip_CopyToMsz => ResourceManager.GetString(nameof(Tooltip_CopyToMsz), Culture);
        internal static string Tooltip_CreateMapFromImage => ResourceManager.GetString(nameof(Tooltip_CreateMapFromImage), Culture);
        internal static string Tooltip_Exit => ResourceManager.GetString(nameof(Tooltip_Exit), Culture);
        internal static string Tooltip_ExploreContentFolder => ResourceManager.GetString(nameof(Tooltip_ExploreContentFolder), Culture);
        internal static string Tooltip_Find => ResourceManager.GetString(nameof(Tooltip_Find), Culture);
        internal static string Tooltip_Forums => ResourceManager.GetString(nameof(Tooltip_Forums), Culture);
        internal static string Tooltip_HelpContents => ResourceManager.GetString(nameof(Tooltip_HelpContents), Culture);
        internal static string Tooltip_New => ResourceManager.GetString(nameof(Tooltip_New), Culture);
        internal static string Tooltip_Open => ResourceManager.GetString(nameof(Tooltip_Open), Culture);
        internal static string Tooltip_OpenFromLibrary => ResourceManager.GetString(nameof(Tooltip_OpenFromLibrary), Culture);
        internal static string Tooltip_Redo => ResourceManager.GetString(nameof(Tooltip_Redo), Culture);
        internal static string Tooltip_RunOnMobileDevice => ResourceManager.GetString(nameof(Tooltip_RunOnMobileDevice), Culture);
        internal static string Tooltip_RunOnPC => ResourceManager.GetString(nameof(Tooltip_RunOnPC), Culture);
        internal static string Tooltip_Save => ResourceManager.GetString(nameof(Tooltip_Save), Culture);
        internal static string Tooltip_SaveAs => ResourceManager.GetString(nameof(Tooltip_SaveAs), Culture);
        internal static string Tooltip_SaveToLib => ResourceManager.GetString(nameof(Tooltip_SaveToLib), Culture);
        internal static string Tooltip_ScriptDescription => ResourceManager.GetString(nameof(Tooltip_ScriptDescription), Culture);
        internal static string Tooltip_ShowOutput => ResourceManager.GetString(nameof(Tooltip_ShowOutput), Culture);
        internal static string Tooltip_Undo => ResourceManager.GetString(nameof(Tooltip_Undo), Culture);
        internal static string Tooltip_WebHelp => ResourceManager.GetString(nameof(Tooltip_WebHelp), Culture);
        /// <summary>
        /// These return whatever text is stored under the key; nothing here checks its form.
        /// </summary>
        internal static string URL_MscapersForums => ResourceManager.GetString(nameof(URL_MscapersForums), Culture);
        internal static string URL_MscapersHelp => ResourceManager.GetString(nameof(URL_MscapersHelp), Culture);
        internal static string URL_MscapersWhatsNew25 => ResourceManager.GetString(nameof(URL_MscapersWhatsNew25), Culture);

        /// <summary>
        /// Images are read with GetObject and cast to Bitmap; a missing key gives null, while a
        /// resource of another type under the same name throws InvalidCastException.
        /// </summary>
        internal static Bitmap MszIcon16v2 => (Bitmap)ResourceManager.GetObject(nameof(MszIcon16v2), Culture);
        /// <summary>
        /// The key is the identifier itself, underscore included, so the resource must be named
        /// _new.
        /// </summary>
        internal static Bitmap _new => (Bitmap)ResourceManager.GetObject(nameof(_new), Culture);
        internal static Bitmap application_edit => (Bitmap)ResourceManager.GetObject(nameof(application_edit), Culture);
        internal static Bitmap arrow_redo => (Bitmap)ResourceManager.GetObject(nameof(arrow_redo), Culture);
        internal static Bitmap arrow_undo => (Bitmap)ResourceManager.GetObject(nameof(arrow_undo), Culture);
        internal static Bitmap bricks => (Bitmap)ResourceManager.GetObject(nameof(bricks), Culture);
        internal static Bitmap busy1 => (Bitmap)ResourceManager.GetObject(nameof(busy1), Culture);
        internal static Bitmap device => (Bitmap)ResourceManager.GetObject(nameof(device), Culture);
        internal static Bitmap disk => (Bitmap)ResourceManager.GetObject(nameof(disk), Culture);
        internal static Bitmap folder => (Bitmap)ResourceManager.GetObject(nameof(folder), Culture);
        internal static Bitmap folder_explore => (Bitmap)ResourceManager.GetObject(nameof(folder_explore), Culture);
        internal static Bitmap help => (Bitmap)ResourceManager.GetObject(nameof(help), Culture);
        internal static Bitmap library16 => (Bitmap)ResourceManager.GetObject(nameof(library16), Culture);
        internal static Bitmap lightning => (Bitmap)ResourceManager.GetObject(nameof(lightning), Culture);
        internal static Bitmap map_edit => (Bitmap)ResourceManager.GetObject(nameof(map_edit), Culture);
        internal static Bitmap mscapecom => (Bitmap)ResourceManager.GetObject(nameof(mscapecom), Culture);
        internal static Bitmap player16 => (Bitmap)ResourceManager.GetObject(nameof(player16), Culture);
        internal static Bitmap tester16 => (Bitmap)ResourceManager.GetObject(nameof(tester16), Culture);
        internal static Bitmap tick => (Bitmap)ResourceManager.GetObject(nameof(tick), Culture);
        internal static Bitmap zoom => (Bitmap)ResourceManager.GetObject(nameof(zoom), Culture);
    }
}
