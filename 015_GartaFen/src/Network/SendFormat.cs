using System.ComponentModel;

namespace GartaFen.Network
{
	/// <summary>
	/// Specifiy the format to send the data
	/// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public enum SendFormat
    {
        /// <summary>
        /// JSON
        /// </summary>
        [Description("Send the content as JSON")]
        json,

        /// <summary>
        /// URL encoding format
        /// </summary>
        [Description("Send the content as URL encoded data, like a form. This will not work for lists.")]
        FormData,

        /// <summary>
        /// Unknown
        /// </summary>
        [Browsable(false)]
        Unknown,

        /// <summary>
        /// XML
        /// </summary>
        [Description("Send the content as XML")]
        xml
    }
}
