/*
 * Library kinds: Disk and RemoteFolder, with fixed values 0 and 1.
 */
using GartaFen.Core;
using System.Windows.Forms;
using GartaFen.EditorLib;
using mscapelibrary.Forms;

namespace mscapelibrary.User_Controls
{
    public enum LibraryTypes
    {
        Disk = 0, RemoteFolder = 1
    }
}
