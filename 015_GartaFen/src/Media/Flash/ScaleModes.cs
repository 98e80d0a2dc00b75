using System;
using System.ComponentModel;

namespace GartaFen.Media.Flash
{
	/// <summary>
	/// Enumeration of the various scaling modes
	/// </summary>
    [Description("Type of scaling used to make the flash movie fit in the flash player window")]
    public enum ScaleModes
    {
        /// <summary>
        /// showAll -- makes the entire application
        /// visible in the specified area without distortion while
        /// maintaining the original aspect ratio of the
        /// application. Borders can appear on two sides of the application.
        /// </summary>
        [Description("makes the entire Flash content visible in the specified area without distortion while maintaining the original aspect ratio. Borders can appear on two sides of the application.")]
        showAll,

        /// <summary>
        /// exactFit -- scales the application to fill the specified area,
        /// without distortion but possibly with some cropping,
        /// while maintaining the original aspect ratio of the application.
        /// </summary>
        [Description("scales the Flash content to fill the specified area, without distortion but possibly with some cropping, while maintaining the original aspect ratio of the application")]
        exactFit,

        /// <summary>
        /// noBorder -- makes the entire Flash content visible in
        /// the specified area without trying to preserve the original aspect
        /// ratio. Distortion can occur.
        /// </summary>
        [Description("makes the entire Flash content visible in the specified area without trying to preserve the original aspect ratio. Distortion can occur.")]
        noBorder,

        /// <summary>
        /// noScale -- the size of the Flash content is fixed, so
        /// that it remains unchanged even as the size of the player window
        /// changes. Cropping might occur if the player window is
        /// smaller than the Flash content.
        /// </summary>
        [Description("makes the size of the Flash content fixed, so that it remains unchanged even as the size of the player window changes. Cropping may occur if the player window is smaller than the Flash content.")]
        noScale,
    }
}
