using GartaFen.Core;
using System.Windows.Forms;
using GartaFen.EditorLib;
using GartaFen.UI;
using GartaFen.EditorLib.ExceptionReport;
using mscapelibrary.Forms;
using mscapelibrary.Dialogs;

namespace mscapelibrary.User_Controls
{
    public enum LibraryTypes
    {
        /// <summary>
        /// Explicit values keep stored or compared numbers stable if members are reordered.
        /// </summary>
        Disk = 0, RemoteFolder = 1
    }
}
