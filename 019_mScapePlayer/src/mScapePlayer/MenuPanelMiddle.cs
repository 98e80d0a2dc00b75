/*
 * Shows a list of menu entries one page at a time as a fixed stack of NiceBar children. OnResize
 * creates as many top-docked bars as the skin's bar height fits into the panel's height, and
 * redrawMenus copies the MenuBarInfo entries from _topMenu onward into them, blanking bars past
 * the end of the list. PageNumber and SelectedEntry move _topMenu in steps of the bar count and
 * redraw, and selecting an entry highlights its bar. Taps on a bar, ClickSelected and
 * RightClickSelected are forwarded to the entry's barClicked, while moves and releases on one bar
 * are passed on to every bar.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;

namespace mScapePlayer
{
    /// <summary>
    /// Summary description for MenuPanelMiddle.
    /// </summary>
    public class MenuPanelMiddle : System.Windows.Forms.Control
    {
        #region private member variables

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// All entries in display order; bar position i shows entry _topMenu + i, and the list can
        /// be longer than the bars on screen.
        /// </summary>
        private ArrayList _menuEntries = new ArrayList();
        /// <summary>
        /// Index of the entry in the top bar; PageNumber keeps it a multiple of the bar count and
        /// every resize resets it to 0.
        /// </summary>
        private int _topMenu;
        /// <summary>
        /// Index into _menuEntries, not into the bars; starts at 0 and the setter only accepts
        /// indexes of existing entries.
        /// </summary>
        private int _selectedEntry;
        #endregion

        #region Constructor/Destructor

        public MenuPanelMiddle()
        {
            InitializeComponent();
            this.BackColor = Color.Black;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
        #region public member function[s]

        public void AddMenuBarInfo(MenuBarInfo barInfo)
        {
            // Appends only; the bars keep their old content until redrawMenus runs.
            _menuEntries.Add(barInfo);
        }

        public void RemoveMenuBar(string tag)
        {
            MenuBarInfo foundBarInfo = null;
            // Only the first entry whose Tag text equals tag is removed; entries with a null Tag
            // are skipped, and no match leaves the list unchanged. No redraw follows.
            foreach ( MenuBarInfo barInfo in _menuEntries)
            {
                if (barInfo.Tag != null && barInfo.Tag.ToString() == tag)
                {
                    foundBarInfo = barInfo;
                    break;
                }
            }
            if (foundBarInfo != null)
            {
                _menuEntries.Remove(foundBarInfo);
            }
        }

        public void ClearMenus()
        {
            _menuEntries.Clear();
        }

        public void redrawMenus()
        {
            SuspendLayout();
            Bitmap defaultBackground = SkinEngine.MenuBase;
            Bitmap defaultBackgroundDown = SkinEngine.MenuBaseDown;

            int i = 0;
            // Bars are filled in order from _topMenu; the first bar without an entry ends this
            // loop and the rest are blanked below. Top-docked bars stack from the last child
            // down, so bar i is child Count - 1 - i.
            for (; i < Controls.Count; i++)
            {
                if ((i + _topMenu) < _menuEntries.Count)
                {
                    MenuBarInfo info = (MenuBarInfo)_menuEntries[i + _topMenu];
                    NiceBar nicebar = Controls[Controls.Count - 1 - i] as NiceBar;
                    // The hard cast means every child has to implement IMenuBar, while only
                    // NiceBar children receive the text and detail images.
                    IMenuBar menubar = (IMenuBar)Controls[Controls.Count - 1 - i];

                    // Remembers the last filled entry's images so the blank bars below reuse that
                    // skin; with no entry shown they keep the SkinEngine defaults. With 3 bars, 7
                    // entries and _topMenu 6, bar 0 shows entry 6, the loop stops at i 1, and bars
                    // 1 and 2 are blanked with entry 6's backgrounds.
                    defaultBackground = info.Bar;
                    defaultBackgroundDown = info.BarDown;
                    menubar.Background = info.Bar;
                    menubar.BackgroundDown = info.BarDown;
                    if (nicebar != null)
                    {
                        nicebar.ButtonDetailLeft = info.LeftDetail;
                        nicebar.ButtonDetailRight = info.RightDetail;

                        nicebar.ButtonDetailLeftDown = info.LeftDetailDown;
                        nicebar.ButtonDetailRightDown = info.RightDetailDown;
                        nicebar.ButtonDetailRightUpBarDown = info.RightDetailUpBarDown;
                        nicebar.ButtonTextLeft = info.LeftText;

                        nicebar.Description = info.Description;
                        nicebar.Title = info.Title;
                        nicebar.leftDetailBorderWidth = info.BorderWidth;
                        // The entry rides in Tag so a tap on this bar can find its MenuBarInfo.
                        nicebar.Tag = info;
                    }
                }
                else
                {
                    break;
                }
            }
            for (; i < Controls.Count; i++)
            {
                NiceBar nicebar = Controls[Controls.Count - 1 - i] as NiceBar;
                IMenuBar menubar = (IMenuBar)Controls[Controls.Count - 1 - i];
                menubar.Background = defaultBackground;
                menubar.BackgroundDown = defaultBackgroundDown;
                if (nicebar != null)
                {
                    nicebar.Title = "";
                    nicebar.ButtonDetailLeft = null;
                    nicebar.ButtonDetailRight = null;

                    nicebar.ButtonDetailLeftDown = null;
                    nicebar.ButtonDetailRightDown = null;
                    nicebar.ButtonDetailRightUpBarDown = null;
                    nicebar.ButtonTextLeft = "";

                    nicebar.Description = "";
                    // A null Tag makes menuBar_OnNiceBarTapped ignore taps on a blank bar.
                    nicebar.Tag = null;
                    nicebar.leftDetailBorderWidth = 0;
                }
            }
            ResumeLayout();
        }

        public void UpDateInfo(string title, string description, Bitmap icon)
        {
            // Keeps the title and replaces only the description and icon of the entry that carries
            // it.
            UpDateInfo(title, title, description, icon);
        }
        public void UpDateInfo(string oldTitle, string title, string description, Bitmap icon)
        {
            for (int i = 0; i < _menuEntries.Count; i++)
            {
                MenuBarInfo barInfo = (MenuBarInfo)_menuEntries[i];

                // Only the first entry with the old title changes; the one icon serves as both the
                // up and the down image.
                if (barInfo.Title == oldTitle)
                {
                    barInfo.Title = title;
                    barInfo.Description = description;
                    barInfo.LeftDetail = icon;
                    barInfo.LeftDetailDown = icon;
                    // Redraws only when the entry is on the current page: with _topMenu 3 and 3
                    // bars, indexes 3 to 5.
                    if (i >= _topMenu && i < (_topMenu + Controls.Count))
                    {
                        redrawMenus();
                        this.Invalidate();
                    }
                    break;
                }
            }
        }
        public void ClickSelected()
        {
            // Does nothing on an empty list or when the stored index no longer points at an entry.
            if (_selectedEntry >= 0 && _selectedEntry < _menuEntries.Count)
            {
                MenuBarInfo barInfo = (MenuBarInfo)_menuEntries[_selectedEntry];
                barInfo.barClicked(this, NiceBarTapZone.MainBody);
            }
        }
        public void RightClickSelected()
        {
            if (_selectedEntry >= 0 && _selectedEntry < _menuEntries.Count)
            {
                MenuBarInfo barInfo = (MenuBarInfo)_menuEntries[_selectedEntry];
                barInfo.barClicked(this, NiceBarTapZone.RightButton);
            }
        }
        #endregion
        #region public properties
        /// <summary>
        /// Ceiling of entries divided by bars, never below 1: 7 entries on 3 bars give 2 remainder
        /// 1, so 3 pages; no entries or no bars give 1.
        /// </summary>
        public int TotalPages
        {
            get
            {
                if (Controls.Count == 0)
                {
                    return 1;
                }
                int pages = _menuEntries.Count / Controls.Count;
                if (_menuEntries.Count % Controls.Count > 0)
                {
                    pages ++;
                }
                if (pages == 0)
                {
                    pages ++;
                }
                return pages;
            }
        }
        public int PageNumber
        {
            get 
            {
                if (Controls.Count == 0)
                {
                    return 0;
                }
                // Integer division of the top index by the bar count; with no bars the page reads
                // as 0.
                return _topMenu / Controls.Count;
            }
            set 
            { 
                // Setting the page already shown does nothing, so it neither redraws nor moves the
                // selection.
                if (value != PageNumber)
                {
                    _topMenu = value * Controls.Count;
                    redrawMenus();
                    // Pulls the selection into the new page's window, whose size is the panel
                    // height over the skin bar height; with 3 bars and page 2 (_topMenu 6), a
                    // selection of 2 becomes 6 if entry 6 exists.
                    if (SelectedEntry != -1)
                    {
                        if (SelectedEntry < _topMenu)
                        {
                            SelectedEntry = _topMenu;
                        }
                        if (SelectedEntry >= _topMenu + (this.Height / SkinEngine.MenuBase.Height))
                        {
                            SelectedEntry = _topMenu + (this.Height / SkinEngine.MenuBase.Height) - 1;
                        }
                    }
                }                
            }
        }
        public int SelectedEntry
        {
            get { return _selectedEntry; }
            set
            {
                // Out-of-range values are ignored, which on an empty list means every value.
                if (value < 0 || value > _menuEntries.Count - 1)
                {
                    return;
                }
                _selectedEntry = value;
                // Pages until the selection is visible: with 3 bars, _topMenu 0 and value 4, one
                // step forward sets _topMenu to 3 and bar position 1 is highlighted.
                while (_selectedEntry < _topMenu)
                {
                    PageNumber -= 1;
                }
                while (_selectedEntry >= _topMenu + (this.Height / SkinEngine.MenuBase.Height))
                {
                    PageNumber += 1;
                }
                for (int i = 0; i < Controls.Count; i ++)
                {
                    IMenuBar bar = (IMenuBar)Controls[Controls.Count - 1 - i];
                    // Only the bar showing the selected entry is drawn pressed, and every other
                    // bar is reset to up.
                    if (i == (_selectedEntry - _topMenu))
                    {
                        bar.barStateGraphical = BarState.MainDown;
                    }
                    else
                    {
                        bar.barStateGraphical = BarState.Up;
                    }
                    Controls[Controls.Count - 1 - i].Invalidate();
                }
            }
        }
        #endregion
        #region private member function[s]

        protected override void OnResize(EventArgs e)
        {
            // Three bars are the fallback if reading the skin's bar height fails; the failure is
            // logged and layout goes on.
            int barCount = 3;
            try
            {
                barCount = this.Height / SkinEngine.MenuBase.Height;
            }
            catch(Exception)
            {
                Tracer.CriticalError("Can't load embeded images!!!");
            }

            
            SuspendLayout();
            // Trims surplus bars and adds missing ones, wiring each new bar's move, release and
            // tap events to this panel.
            while(Controls.Count > barCount)
            {
                Controls.RemoveAt(Controls.Count - 1);
            }
            while (Controls.Count < barCount)
            {
                NiceBar c = new NiceBar();
                c.Parent = this;

                c.MouseMove += new MouseEventHandler(nextBar_MouseMove);
                c.MouseUp += new MouseEventHandler(nextBar_MouseUp);
                c.OnNiceBarTapped +=new NiceBarTappedEventHandler(menuBar_OnNiceBarTapped);
                c.Dock = System.Windows.Forms.DockStyle.Top;
                this.Controls.Add(c);
            }
            // Every resize returns to the first page; _selectedEntry is left as it was.
            _topMenu = 0;
            redrawMenus();
            ResumeLayout();
            base.OnResize (e);
        }
        private void nextBar_MouseUp(object sender, MouseEventArgs e)
        {
            NiceBar bar = (NiceBar)sender;
            // WinForms delivers a drag's mouse events to the control that got the press, so the
            // point is turned from the sender bar's coordinates into the panel's and then into
            // each bar's own, letting every bar test whether the release is over it. A point at Y
            // 50 on a bar at Y 40 is panel Y 90, which is Y 10 for a bar at Y 80.
            Point newPoint = new Point(e.X + bar.Location.X, e.Y + bar.Location.Y);
            foreach (NiceBar iBar in Controls)
            {
                Point subPoint = new Point(newPoint.X - iBar.Location.X, newPoint.Y - iBar.Location.Y);
                iBar.MouseIsUp(subPoint);
            }
        }
        private void nextBar_MouseMove(object sender, MouseEventArgs e)
        {
            NiceBar bar = (NiceBar)sender;
            Point newPoint = new Point(e.X + bar.Location.X, e.Y + bar.Location.Y);
            // Same conversion as on release, so a drag across bars updates the bar under the
            // pointer; the loop casts every child to NiceBar.
            foreach (NiceBar iBar in Controls)
            {
                Point subPoint = new Point(newPoint.X - iBar.Location.X, newPoint.Y - iBar.Location.Y);
                iBar.MouseHasMoved(subPoint);
            }
        }
        private void menuBar_OnNiceBarTapped(object sender, NiceBarTapZone tapzone)
        {
            NiceBar clickedBar = (NiceBar)sender;
            // The Tag was set by redrawMenus; a blank bar carries null and its tap is dropped.
            MenuBarInfo barInfo = (MenuBarInfo)clickedBar.Tag;
            if (barInfo != null)
            {
                barInfo.barClicked(sender, tapzone);
            }
        }

        /// <summary>
        /// Left empty so the panel erases nothing itself and only the bars paint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }


        #endregion
    }
}
