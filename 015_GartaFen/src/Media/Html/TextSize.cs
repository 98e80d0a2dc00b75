using System.ComponentModel;

namespace GartaFen.Media.Html
{
	/// <summary>
	/// Text size enumeration
	/// </summary>
    [Description("This is the zoom level of text in the displayer.")]
    public enum TextSize
    {
        /// <summary>
        /// Smallest setting
        /// </summary>
        Smallest,

        /// <summary>
        /// Smaller text setting
        /// </summary>
        Smaller,

        /// <summary>
        /// Medium text setting
        /// </summary>
        Medium,

        /// <summary>
        /// Larger text setting
        /// </summary>
        Larger,

        /// <summary>
        /// Largest text setting
        /// </summary>
        Largest
    }
}
