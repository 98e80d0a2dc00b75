using System.Collections;
using System.Text;
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace GartaFen.EditorLib
{
    /// <summary>
    /// Most-recently-used file list backing a menu, newest first. List must be set before
    /// AddFilename is called.
    /// </summary>
    public class MRU
    {
        int _maxItems = 6;
        private const int _pathWidth = 50; // in chars

        ArrayList _mru;
        ToolStripMenuItem _menuItem;

        public event MRUMenuChangedEventHandler MRUMenuChanged;

        public event MRUSelectedEventHandler MRUItemSelected;

        public int MaxItems { get { return _maxItems; } set { _maxItems = value; } }

        public ArrayList List
        {
            get
            {
                return _mru;
            }

            set
            {
                _mru = value;
            }
        }

        public ToolStripMenuItem MenuItem
        {
            get
            {
                return _menuItem;
            }

            set
            {
                _menuItem = value;
                // Each assignment adds another handler to the assigned menu item.
                _menuItem.DropDownOpened += new EventHandler(Popup);
            }
        }

        private void Popup(object sender, EventArgs e)
        {
            if ((_menuItem != null) && (_mru != null))
            {
                // The submenu is rebuilt from List on every open, so changes to List show up the
                // next time it opens.
                _menuItem.DropDownItems.Clear();

                foreach (string _file in List)
                {
                    ToolStripMenuItem it = new ToolStripMenuItem(
                        Path.GetFileNameWithoutExtension(_file));

                    it.Tag = _file;

                    it.Click += new EventHandler(Menu_Click);

                    it.Tag = _file;

                    _menuItem.DropDownItems.Add(it);
                }

                if (_menuItem.DropDownItems.Count == 0)
                {
                    ToolStripMenuItem it = new ToolStripMenuItem("<No Recent Files>");

                    it.Enabled = false;

                    _menuItem.DropDownItems.Add(it);
                }

                if (MRUMenuChanged != null)
                {
                    MRUMenuChanged(_menuItem.DropDownItems);
                }
            }
        }

        private void Menu_Click(object sender, EventArgs e)
        {
            if (MRUItemSelected != null)
            {
                string _file = ((ToolStripMenuItem)sender).Tag as string;

                // A false return from the handler drops the entry; the menu reflects this on its
                // next open.
                if (!MRUItemSelected(_file))
                {
                    // The user has told us that this file doesn't exist anymore
                    // we should remove it from the list
                    _mru.Remove(_file); 
                }
            }
        }

        /// <summary>
        /// Example with MaxItems 6 and six entries: a new file goes to index 0 and the oldest is
        /// dropped. A file already in the list only moves to the front.
        /// </summary>
        public void AddFilename(string file)
        {
            if (!_mru.Contains(file))
            {
                _mru.Insert(0, file);
            }
            else
            {
                _mru.Remove(file);
                _mru.Insert(0, file);
            }
            // Only one entry is dropped per call, so after MaxItems is lowered the list shrinks by
            // one per added file.
            if (_mru.Count > _maxItems)
            {
                _mru.RemoveAt(_mru.Count - 1);
            }
        }

        public delegate void MRUMenuChangedEventHandler(
            ToolStripItemCollection menu);

        public delegate bool MRUSelectedEventHandler(string filename);

        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        private static extern bool PathCompactPathEx(
            StringBuilder pszOut, string pszPath, int cchMax, int reserved);

        private string GetShortDisplayName(string longName, int maxLen)
        {
            // cchMax counts the terminating null, so the result holds at most maxLen - 1
            // characters.
            StringBuilder sb = new StringBuilder(maxLen + maxLen + 2);
            if (PathCompactPathEx(sb, longName, maxLen, 0))
            {
                return sb.ToString();
            }
            return longName;
        }
    }
}
