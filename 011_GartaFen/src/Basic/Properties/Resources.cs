/*
 * Exposes the embedded toolbar images as bitmaps, each loaded on request from a manifest resource.
 */
using System.Drawing;

namespace GartaFen.Basic.Properties
{
    /// <summary>
    /// The toolbar images of the media and place editors, embedded from Properties/Images.
    /// </summary>
    internal class Resources
    {
        private static Bitmap Get(string name)
        {
            // A name such as home becomes GartaFen.Basic.Properties.Images.home.png, the full
            // resource name of the embedded file.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("GartaFen.Basic.Properties.Images." + name + ".png"));
        }

        /// <summary>
        /// Each read of a property builds a new Bitmap from the stream, so two reads give two
        /// separate objects.
        /// </summary>
        internal static Bitmap delete { get { return Get("delete"); } }
        internal static Bitmap edit { get { return Get("edit"); } }
        internal static Bitmap foot { get { return Get("foot"); } }
        internal static Bitmap home { get { return Get("home"); } }
        internal static Bitmap hotspot { get { return Get("hotspot"); } }
        internal static Bitmap move { get { return Get("move"); } }
        internal static Bitmap pause { get { return Get("pause"); } }
        internal static Bitmap play { get { return Get("play"); } }
        internal static Bitmap stop { get { return Get("stop"); } }
        internal static Bitmap zoomIn { get { return Get("zoomIn"); } }
        internal static Bitmap zoomOut { get { return Get("zoomOut"); } }
        internal static Bitmap ToolbarBackground { get { return Get("ToolbarBackground"); } }
    }
}
