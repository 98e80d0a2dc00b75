using System.Windows.Forms;
using GartaFen.Core;

namespace mscapelibrary
{
    /// <summary>
    /// Interface between the Library Window and Mediascapes module
    /// </summary>
    interface IMediascapes
    {
        /// <summary>
        /// Lets the library window ask the Mediascapes module to refresh.
        /// </summary>
        void Update();

        string LocalFolder { get; }
    }
}
