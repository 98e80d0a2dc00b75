/*
 * Lets the user pick the interface language from a list. The list is built from the configured
 * supported cultures and applied to LanguageEngine and the settings. OnResize lays out a header,
 * the list area and a bottom bar, and creates a fixed set of LangListInfo row slots that fit the
 * list area. SelectedIndex maps those slots onto entries of _langsList through the scroll offset
 * _topLang, marks the selected slot, repaints and updates the up/down buttons. Keys and taps only
 * change SelectedIndex. F2 or Enter apply the choice, raise EaselEvents.LanguageChanged and leave
 * the screen; F1 leaves without applying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using GartaFen.ClientLib;
using GartaFen.Core;
using System.Globalization;
using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
    /// <summary>
    /// For allowing users to change the language being used
    /// </summary>
    public class LanguageSettingsInfoScreen : BaseInfoScreen
    {
        private bool _inUse;
        public override bool InUse
        {
            get { return _inUse; }
            set { _inUse = value; }
        }

        Bitmap _backGround;
        Bitmap _selectedBar;

        CultureInfo _currentCulture;

        Rectangle _descRect;
        Rectangle _descTextRect;
        Rectangle _bottomBarRect;
        Rectangle _listRect;
        Font _selectedFont;

        /// <summary>
        /// Index in _langsList of the language shown in the first visible row slot.
        /// </summary>
        int _topLang = 0;
        string _selectedLang = string.Empty;
        /// <summary>
        /// Holds the localized display names returned by LanguageEngine.GetString, not culture
        /// codes, kept in sorted order.
        /// </summary>
        ArrayList _langsList = new ArrayList();
        /// <summary>
        /// One entry per visible row slot, rebuilt on every resize. Its count is the number of rows
        /// that fit on screen.
        /// </summary>
        List<LangListInfo> _langInfos = new List<LangListInfo>();
        /// <summary>
        /// Starts at -1 until the first assignment through SelectedIndex.
        /// </summary>
        int _selectedLangIndex = -1;

        SettingsAndConfigEngine _settings;


        /// <summary>
        /// The constructor sets up the fonts and resets the list to the top
        /// </summary>
        public LanguageSettingsInfoScreen()
        {
            Font = SkinEngine.NormalFont;
            _selectedFont = SkinEngine.BoldFont;
            _topLang = 0;

        }

        public int SelectedIndex
        {
            get { return _selectedLangIndex; }
            set
            {

                //Ensure selected index is in range
                if (_langInfos.Count == 0)
                {
                    // Before the first resize there are no row slots, so the index is forced to 0.
                    // Scrolling, repainting and button updates are skipped.
                    _selectedLangIndex = 0;
                    return;
                }
                if (value < 0)
                    value = 0;
                bool updatedAll = false;

                //
                //Scroll the list if the selrected item is (almost) off the top or bottom
                //                           
                if (value >= _topLang + _langInfos.Count)
                {
                    // Scrolls so the selected entry is in the last row. For example, with 5 row
                    // slots, _topLang 0 and value 5, _topLang becomes 1 and rows show entries 1 to
                    // 5.
                    _topLang = value - _langInfos.Count + 1;
                    if (_topLang < 0)
                        _topLang = 0;
                    updatedAll = true;
                }
                else if (value < _topLang)
                {
                    _topLang = value;
                    updatedAll = true;
                }

                // When the previous index equals the last slot number and the new index is one
                // lower, the whole list is repainted instead of just two rows.
                if ((_selectedLangIndex == _langInfos.Count - 1) && value == (_selectedLangIndex - 1))
                {
                    updatedAll = true;
                }

                // Each visible slot is reassigned to the entry at its row plus _topLang. Slots
                // past the end of the list keep their previous Lang, which is -1 for fresh slots.
                for (int i = 0; (i + _topLang < _langsList.Count) && (i < _langInfos.Count); i++)
                {
                    _langInfos[i].Lang = i + _topLang;
                    if (i + _topLang == value)
                        _langInfos[i].Selected = true;
                    else
                        _langInfos[i].Selected = false;
                }
                if (updatedAll)
                {
                    Invalidate(_listRect);
                }
                else
                {
                    //we are safe to update individuall languages only!
                    if (_langsList.Count > value + _topLang && _langsList.Count > _selectedLangIndex + _topLang)
                    {
                        // Only the rows of the new and old selection are repainted. The second
                        // range check skips the old row when the previous index is -1.
                        Invalidate(_langInfos[value - _topLang].Space);
                        if (_selectedLangIndex + _topLang >= 0 && _selectedLangIndex + _topLang <= _langsList.Count - 1)
                            Invalidate(_langInfos[_selectedLangIndex - _topLang].Space);
                    }
                }

                _selectedLangIndex = value;

                //Work out if the buttons need enabling
                if (EnableUpButton != null)
                    EnableUpButton(true);
                if (EnableDownButton != null)
                    EnableDownButton(true);
                // Up is disabled at the first entry and Down at the last, so both buttons are
                // disabled when the list holds one entry.
                if (_selectedLangIndex <= 0 && EnableUpButton != null)
                    EnableUpButton(false);
                if (_selectedLangIndex >= ItemList.Count - 1 && EnableDownButton != null)
                    EnableDownButton(false);
            }
        }

        public ArrayList ItemList
        {
            get { return _langsList; }
            set { _langsList = value; }
        }

        public override bool Scrolling
        {
            get { return true; }
        }

        /// <summary>
        /// Called when a key is pressed... handles the soft keys, enter and the up and down keys
        /// </summary>
        /// <param name="sender">An object containing data about the key press</param>
        /// <param name="e">A key event argument</param>
        public override void InfoScreen_KeyDown(object sender, KeyEventArgs e)
        {
            bool eventHandled = false;

            // Matching on KeyData means a key pressed with a modifier falls through to the base
            // handler.
            switch (e.KeyData)
            {

                case Keys.F1:
                    Tracer.Information("Soft 1 pressed");
                    eventHandled = true;
                    SoftOnePressed();
                    break;

                case Keys.F2:
                    Tracer.Information("Soft 2 pressed");
                    eventHandled = true;
                    SoftTwoPressed();
                    break;

                // Enter applies the selection the same way as the second soft key.
                case Keys.Enter:
                    Tracer.Information("Enter pressed");
                    eventHandled = true;
                    SoftTwoPressed();
                    break;


                case Keys.Up:
                    Tracer.Information("Up pressed");
                    eventHandled = true;
                    SoftUpPressed();
                    break;

                case Keys.Down:
                    Tracer.Information("Down pressed");
                    eventHandled = true;
                    SoftDownPressed();
                    break;
                default:
                    base.InfoScreen_KeyDown(sender, e);
                    break;
            }

            if (eventHandled)
            {
                e.Handled = true;
            }
        }

        public void SoftTwoPressed()
        {
            // The selection is applied before the language-changed event is raised and before the
            // screen is popped, so listeners see the new language.
            _langScreen_onOkButton(this, EventArgs.Empty);
            EaselEvents.LanguageChanged();
            ThePlayer.PopLastState();
        }
        public void SoftOnePressed()
        {
            ThePlayer.PopLastState();
        }

        public void SoftUpPressed()
        {
            // The setter does not clamp to the end of the list, so these guards keep Up and Down
            // inside 0 to Count - 1.
            if (_selectedLangIndex > 0)
                SelectedIndex--;
        }
        public void SoftDownPressed()
        {
            if (_selectedLangIndex != _langsList.Count - 1)
                SelectedIndex++;
        }

        static readonly int _sideBorder = 5;
        /// <summary>
        /// Bottom bar height in landscape, or on a square screen (Width &gt;= Height);
        /// _shortBottomBar is used in portrait.
        /// </summary>
        static readonly int _tallBottomBar = 50;
        static readonly int _shortBottomBar = 40;


        /// <summary>
        /// The paint method that draws the screen
        /// </summary>
        /// <param name="e">Contains the graphics object used in drawing the screen</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            SolidBrush brush = new SolidBrush(Color.Black);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;


            //Draw title
            brush.Color = Color.White;
            g.FillRectangle(brush, _descRect);
            if (_backGround == null)
            {
                _backGround = SkinEngine.PortSelectBackGround;
            }

            // The list background image is stretched to fill _listRect.
            g.DrawImage(_backGround, _listRect, 0, 0, _backGround.Width, _backGround.Height, GraphicsUnit.Pixel, new System.Drawing.Imaging.ImageAttributes());

            //Draw title text
            brush.Color = Color.Black;
            g.DrawString(LanguageEngine.GetString("Choose language"), Font, brush, _descTextRect);

            //Draw items

            for (int i = 0; i < _langInfos.Count; i++)
            {
                // Slots with Lang -1 have no language assigned and are left blank.
                if (_langInfos[i].Lang >= 0)
                {
                    if (_langInfos[i].Selected)
                    {
                        //Draw selected bar
                        if (_selectedBar == null)
                            _selectedBar = SkinEngine.PortSelectBar;

                        Rectangle rect = _langInfos[i].Space;
                        // The selection bar spans the full screen width, while the text stays
                        // inside the slot's indented rectangle.
                        rect.Width = Width;
                        g.DrawImage(_selectedBar, rect, 0, 0, _selectedBar.Width, _selectedBar.Height, GraphicsUnit.Pixel, new System.Drawing.Imaging.ImageAttributes());
                        //Draw selected text
                        g.DrawString(_langsList[_langInfos[i].Lang].ToString(), _selectedFont, brush, _langInfos[i].Space);
                    }
                    else
                    {
                        //Draw item string                   
                        g.DrawString(_langsList[_langInfos[i].Lang].ToString(), Font, brush, _langInfos[i].Space);
                    }
                }
            }
            brush.Color = Color.White;

            base.OnPaint(e);
        }

        /// <summary>
        /// Resizes the items on the screen to make them fit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            Graphics g = CreateGraphics();
            Font = SkinEngine.NormalFont;
            _selectedFont = SkinEngine.BoldFont;

            // Row height comes from measuring "Lg" in the bold font, so rows fit the taller
            // selected text with ascender and descender. The header is three rows tall.
            SizeF size = g.MeasureString("Lg", _selectedFont);
            int itemHeight = (int)size.Height;
            _descRect = new Rectangle(0, 0, Width, itemHeight * 3);
            _descTextRect = new Rectangle(_sideBorder, 0, Width, itemHeight * 3);

            if (Width >= Height)
            {
                _bottomBarRect = new Rectangle(0, Height - _tallBottomBar, Width, _tallBottomBar);
            }
            else
            {
                _bottomBarRect = new Rectangle(0, Height - _shortBottomBar, Width, _shortBottomBar);
            }

            // The list's height is the bottom bar's Y coordinate, that is, the screen height minus
            // the bar.
            _listRect = new Rectangle(0, _descRect.Bottom, Width, _bottomBarRect.Y);

            int height = _listRect.Height;
            int fontHeight = SkinEngine.FixedScreenSizes.FontHeight;
            if (height > 0)
            {
                //Size the items
                _langInfos.Clear();
                // Rows are stacked from the top of the list area while a whole row still fits. For
                // example, a 250-pixel list with 20-pixel rows gives 12 slots and leaves 10 pixels
                // unused.
                _langInfos.Capacity = height / itemHeight + 1;
                while (height > itemHeight)
                {
                    Rectangle rect = new Rectangle(_sideBorder, _descRect.Bottom + _listRect.Height - height, Width - _sideBorder, itemHeight);
                    LangListInfo info = new LangListInfo(rect);
                    _langInfos.Add(info);
                    height -= itemHeight;
                }
                // Reassigning the current index maps the new slots to languages and marks the
                // selection again.
                SelectedIndex = _selectedLangIndex;
            }

            // On the first resize the list is still empty here, so the slots get languages only
            // when LoadLanguages sets SelectedIndex.
            LoadLanguages();
            base.OnResize(e);
        }

        /// <summary>
        /// Works out which langauges are available and adds them to the langsList 
        /// </summary>
        private void LoadLanguages()
        {
            //only do this once
            if (_langsList.Count == 0)
            {
                _settings = SettingsManager.GetSettings();
                string defaultSetting = LanguageEngine.CurrentCulture.ToString().ToLower();

                // LCID 127 is the invariant culture, which is treated as English.
                if (LanguageEngine.CurrentCulture.LCID == 127)
                    defaultSetting = "en";

                _langsList.Add(LanguageEngine.GetString("en"));

                foreach (string lang in _settings.SupportedCultures)
                {
                    // Cultures whose display name is already present, or that have no translation,
                    // are skipped. The English entry added above therefore is not repeated.
                    if (_langsList.Contains(LanguageEngine.GetString(lang)) == false && LanguageEngine.GetString(lang) != null)
                    {
                        _langsList.Add(LanguageEngine.GetString(lang));

                        //Keep the list sorted
                        _langsList.Sort();
                        // Sorting can move entries, so the current culture's display name is
                        // looked up again after each insert and selected.
                        if (_langsList.Contains(LanguageEngine.GetString(defaultSetting)))
                        {
                            SelectedIndex = _langsList.IndexOf(LanguageEngine.GetString(defaultSetting));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the selected index if an item is clicked on
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Point loc = new Point(e.X, e.Y);
            if (_listRect.Contains(loc))
            {
                foreach (LangListInfo info in _langInfos)
                {
                    // Only a slot holding a language can be selected by a tap.
                    if (info.Space.Contains(loc) && info.Lang >= 0)
                        SelectedIndex = info.Lang;
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Applies the selected language and stores it as the default culture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void _langScreen_onOkButton(object sender, EventArgs e)
        {
            // The stored entry is a display name, which is passed through LanguageEngine.GetString
            // again to get the value stored and applied.
            _selectedLang = _langsList[SelectedIndex].ToString();

            string language = LanguageEngine.GetString(_selectedLang);
            if (language != null)
            {
                try
                {
                    // DefaultCulture is assigned before Setup runs, so it stays set even if Setup
                    // throws the ArgumentException caught below.
                    _settings.DefaultCulture = language;
                    GartaFen.Core.LanguageEngine.Setup(language, Assembly.GetExecutingAssembly(), "regions.region");
                }
                catch (ArgumentException)
                {
                    //this occurrs if someone selects the 'default' language as their preference.
                    return;
                }
            }
        }

        /// <summary>
        /// One visible row slot: a fixed screen rectangle plus the index of the language currently
        /// shown in it.
        /// </summary>
        public class LangListInfo
        {
            bool _selected;
            /// <summary>
            /// -1 means the slot shows no language. Painting and tap handling skip such slots.
            /// </summary>
            int _lang = -1;
            Rectangle _space = new Rectangle();

            public LangListInfo(Rectangle space)
            {
                _space = space;
            }

            public Rectangle Space
            {
                get { return _space; }
            }

            public int Lang
            {
                get { return _lang; }
                set { _lang = value; }
            }

            public bool Selected
            {
                get { return _selected; }
                set { _selected = value; }
            }
        }
    }
}
