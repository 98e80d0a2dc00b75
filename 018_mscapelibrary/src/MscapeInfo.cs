/*
 * Holds the facts about one library mediascape: its script header, remote and local paths, whether
 * it is held locally, and its modification time. All are set once in the constructor and exposed
 * through read-only properties.
 */
using System;
using static GartaFen.Core.Mediascape;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;
using System.Windows.Forms;
using GartaFen.EditorLib.Win32;
using GartaFen.EditorLib.FileManagement;
using ICSharpCode.SharpZipLib.Zip;

namespace mscapelibrary
{
    public class MscapeInfo
    {
        private string _localPath;
        private string _remotePath;
        private ScriptHeader _header;
        private bool _isLocal;
        private DateTime _modified;

        /// <summary>
        /// No argument is checked, so null paths or a null header pass straight through to the
        /// properties.
        /// </summary>
        public MscapeInfo(string remotePath, string localPath, ScriptHeader header, bool isLocal, DateTime modified)
        {
            _remotePath = remotePath;
            _header = header;
            _isLocal = isLocal;
            _localPath = localPath;
            _modified = modified;
        }

        public bool IsLocal
        {
            get { return _isLocal; }
        }

        public string LocalPath
        {
            get { return _localPath; }
        }

        public string RemotePath
        {
            get { return _remotePath; }
        }

        public ScriptHeader Header
        {
            get { return _header; }
        }

        public DateTime Modified
        {
            get { return _modified; }
        }
    }
}
