using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using GartaFen.Core.Utils;
using GartaFen.Core;

namespace mScapePlayer
{
    /// <summary>
    /// This class identifies the button-size factor needed based upon DPI
    /// </summary>
    public class SkinEngine
    {
        #region class private objects
        private static Hashtable _cachedImages = new Hashtable();
        #endregion

        #region DpiScaleFactor enumerator
        /// <summary>
        /// DpiScaleFactor of the mScape Player
        /// </summary>
        public enum DpiScaleFactor
        {
            Small,
            Medium,
            Large
        }
        #endregion

        #region ScreenOrientation enumerator
        /// <summary>
        /// ScreenOrientation of the mScape Player
        /// </summary>
        public enum ScreenOrientation
        {
            Square,    // this probably means the user has forced predefined square dimensions.
            Portrait,  // this means the screen fits portrate mode.
            Landscape  // this means the screen fits landscape mode.
        }
        #endregion
        /// <summary>
        /// get an image - embedded resources should start with if they start with 'Skin.'
        /// all other images are assumed to be in the skin directory
        /// </summary>
        /// <param name="imageName">The name of the image</param>
        /// <returns>The Image or null</returns>
        public static Bitmap GetImageCalled(string imageName, bool cache)
        {
            if (!_initialised)
            {
                Initialise();
            }
            // An empty name is rejected before the cache is checked. A null name is not checked
            // here.
            if (imageName == "")
            {
                Tracer.VerboseDebug("Can't load an image with no name.");
                return null;
            }
            // The cache is keyed by the exact name string, including the "Skin." prefix and its
            // letter case.
            if (_cachedImages.ContainsKey(imageName))
            {
                return (Bitmap)_cachedImages[imageName];
            }
            Bitmap result = null;
            // Names with the "Skin." prefix come from resources embedded in the skin assembly. Any
            // other name is treated as a file path.
            if (imageName.StartsWith("Skin."))
            {
                result = LoadIconFromAssembly(imageName);
            }
            else
            {
                try
                {
                    if (File.Exists(imageName))
                    {
                        result = new Bitmap(imageName);
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    Tracer.Warning("Could not load image called: " + imageName);
                }
            }
            // A failed load (null) is always cached, so later calls for that name return null at
            // once without another try; UncacheImage lets a caller retry. A missing file on disk
            // returns earlier and is not cached. Successful loads are stored only when cache is
            // true.
            if ((result == null) ||(cache))
            {
                _cachedImages.Add(imageName, result);
            }
            return result;
        }

        /// <summary>
        /// Drops a cached entry so that the next GetImageCalled reloads it. Nothing happens if the
        /// name is not cached.
        /// </summary>
        public static void UncacheImage(string imageName)
        {
            if (_cachedImages.ContainsKey(imageName))
                _cachedImages.Remove(imageName);
        }

        public static Color transparentColour
        {
            get
            {
                return Color.FromArgb(0xd0,0x10,0xb1);
            }
        }

        /// <summary>
        /// Get the current screen dimensions. This should always be the
        /// whole of the display as the mScapePlayer
        /// </summary>
        public static ScreenOptions ScreenDetails
        {
            get
            {
                if (!_initialised)
                {
                    Initialise();
                }
                return _screenDetails;
            }
        }

        /// <summary>
        /// returns the detected sizes of the objects to use based upon the dpi
        /// of the device. These should be used rather than the scaling factors
        /// to force the buttons to space themselves correctly...
        /// </summary>
        public static FixedSizes FixedScreenSizes
        {
            get
            {
                if (!_initialised)
                {
                    Initialise();
                }
                return _fixedSizes;
            }
        }

        /// <summary>
        /// Do all the setting up when we are first used.
        /// </summary>
        private static void Initialise()
        {
            // The order matters. FixedSizes reads Scale from the new ScreenOptions, and the fonts
            // read heights from _fixedSizes, so each step needs the one before it.
            _screenDetails = new ScreenOptions();
            _fixedSizes = new FixedSizes(_screenDetails);
            InitaliseFonts();
            // The flag is set last. A caller that arrives while setup is still running sees it as
            // false and starts Initialise again.
            _initialised = true;
        }
        /// <summary>
        /// Where we actually load the fonts...
        /// </summary>
        private static void InitaliseFonts()
        {
            // The Graphics object is created and disposed here, but MakeNiceFont does not use it.
            using (Graphics g = mScapePlayer.ThePlayer.CreateGraphics())
            {
                _normalFont= MakeNiceFont(false,false);
                _boldFont  = MakeNiceFont(false,true );
                _titleFont = MakeNiceFont(true,true );
            }
        }
        /// <summary>
        /// If we have been resized we will want to re-initialise
        /// </summary>
        static void ThePlayer_Resize(object sender, EventArgs e)
        {
            // Rebuilding on resize makes sizes and fonts follow the new screen dimensions. Each
            // run creates a new ScreenOptions, FixedSizes and set of fonts.
            Initialise();
        }

        #region private object instances

        private static Assembly _skinAssembly = null;
        private static ScreenOptions _screenDetails = null;
        private static FixedSizes _fixedSizes = null;
        private static bool _initialised = false;
        private static Font _normalFont = null;
        private static Font _boldFont = null;
        private static Font _titleFont = null;

        #endregion

        #region class for screen parameters

        /// <summary>
        /// The dimensions of the primary screen. ie how big the mScapePlayer is.
        /// </summary>
        public class ScreenOptions
        {

            #region members
            private int _X;
            private int _Y;
            private int _Dpi;
            private ScreenOrientation _orientation;
            private DpiScaleFactor _scale;
            #endregion

            #region constructor
            /// <summary>
            /// Don't call this directly - use the static class to get all the 
            /// screenOptions available.
            /// </summary>
            public ScreenOptions()
            {
                DetermineScreenInfo();
                // listen for updates to these details...
                mScapePlayer.ThePlayer.Resize+=new EventHandler(ThePlayer_Resize);
            }
            #endregion

            #region determine screen info


            /// <summary>
            /// determine the screen parameters of the primary screen
            /// </summary>
            private void DetermineScreenInfo()
            {
                // Uses the full screen bounds, not the working area, so the taskbar is included.
                _X = Screen.PrimaryScreen.Bounds.Width;
                _Y = Screen.PrimaryScreen.Bounds.Height;

                // Equal width and height is treated as Square. For bars, anything that is not
                // Portrait gets the landscape values.
                if (_X == _Y)
                {
                    _orientation = ScreenOrientation.Square;
                }
                else if (_X > _Y)
                {
                    _orientation = ScreenOrientation.Landscape;
                }
                else
                {
                    _orientation = ScreenOrientation.Portrait;
                }
                // dpi
                float dpiY = mScapePlayer.ThePlayer.CurrentAutoScaleDimensions.Height;

                
                // The DPI is taken from the form's autoscale height and truncated to an int. Only
                // 96, 128, 131 and 192 are matched exactly.
                _Dpi = (int)(dpiY); // 96 dpi on wvga, 128 on qvga and vga on ipaq.
                switch (this._Dpi)
                {
                    case 96:
                        _scale = DpiScaleFactor.Small;
                        break;
                    case 128:
                    case 131:
                        _scale = DpiScaleFactor.Medium;
                        break;
                    case 192:
                        _scale = DpiScaleFactor.Large;
                        break;
                    // Any DPI not listed falls back to the Small sizes.
                    default:
                        _scale = DpiScaleFactor.Small;
                        break;
                }
           }
            #endregion

            #region event handlers for Change

            /// <summary>
            /// update the info for any change of the main form size...
            /// </summary>
            private void ThePlayer_Resize(object sender, EventArgs e)
            {
                DetermineScreenInfo();
            }
            #endregion

            #region properties

            /// <summary>
            /// Orientation of the primary screen
            /// </summary>
            public ScreenOrientation Orientation
            {
                get { return _orientation; }
            }

            /// <summary>
            /// The Dpi of the primary screen
            /// </summary>
            public int Dpi
            {
                get{return _Dpi;}
            }
            /// <summary>
            /// The Height of the primary screen in pixels
            /// </summary>
            public int Y
            {
                get{return _Y;}
            }
            /// <summary>
            /// The Width of the primary screen in pixels
            /// </summary>
            public int X
            {
                get { return _X; }
            }

            /// <summary>
            /// The scale of the button sizes
            /// </summary>
            public DpiScaleFactor Scale
            {
                get { return _scale; }
            }
            #endregion
        }
        #endregion

        #region class to help with positioning
        /// <summary>
        /// returns the dimensions of the smallest
        /// dimension of the screen.
        /// NB this didn't seem to work on the rhod - it said QVGA when
        /// we were running in VGA. This seems to have been true with
        /// test_320 but not with release 
        /// </summary>
        public class FixedSizes
        {
            private ScreenOptions _options;
            private int _fontHeight;
            private int _largeFontHeight;
            private int _barHeight;
            private int _leftborder;
            private int _buttonSize;
            private int _topBarL, _topBarP; // options for the display - i.e. when we have orientation - portrait or landscape
            private int _bottomBarL, _bottomBarP;
            private int _edgeWidth; // the width of black border at the extreme edge of the screen.
            private int _minPubBorder; //this is the border between full size publication and the edge of the screen - i.e. canvas size.
            private int _taskBarHeight;

            /// <summary>
            /// The constructor - returns the device's fixed screen sizes based on the scaling dictated by the device's DPI
            /// </summary>
            /// <param name="options"></param>
            public FixedSizes(ScreenOptions options)
            {
                _options = options;
                // There is one case for each DpiScaleFactor value, so every field gets set.
                switch (options.Scale)
                {
                    case DpiScaleFactor.Large:
                        _fontHeight = 29; // 24 2/3 on ipaq = 18 on gti with graphics font
                        _largeFontHeight = 35;
                        _barHeight = 100;
                        _leftborder = 8; // width of black marging on left
                        _buttonSize = 70; // buttons are circular on greymatter and qvga95
                        _topBarL = 80;
                        _topBarP = 60;
                        _bottomBarL = 100;
                        _bottomBarP = 80;
                        _edgeWidth = 4;
                        _minPubBorder = 40;
                        _taskBarHeight = 52;
                        break;
                    case DpiScaleFactor.Small:
                        _fontHeight = 14; // 13 3/8 on qvga,lablet; 12 1/2 on msmall = 9 ; to display best with BMX 900??
                        _largeFontHeight = 17; //14 3/8 on qvga, lablet;
                        _barHeight = 50;
                        _leftborder = 4; // qvga seems to have a very small black border on the rhm device
                        _buttonSize = 35;
                        _topBarL = 40;  //original vga:140, vga:60, WVGA:60;
                        _topBarP = 30;
                        _bottomBarL = 50;
                        _bottomBarP = 40;
                        _edgeWidth = 2;
                        _minPubBorder = 20;
                        _taskBarHeight = 20; // this is a guess...
                        break;
                    case DpiScaleFactor.Medium:
                        _fontHeight = 19; // on 131dpi device - 18.6666; on 128dpi device and iPAQ = 18
                        _largeFontHeight = 23; // on 131dpi device - 22.5333; on 128dpi device and iPAQ = 22
                        _barHeight = 66; // 65+1/3 on 131dpi device; 64 on 128dpi device
                        _leftborder = 5; // width of black marging on left
                        _buttonSize = 48; // 47+1/3 on 131dpi device; 47 on 128dpi device
                        _topBarL = 21;
                        _topBarP = 26;
                        _bottomBarL = 21;
                        _bottomBarP = 30;
                        _edgeWidth = 3;
                        _minPubBorder = 26;
                        _taskBarHeight = 26;
                        break;
                }
            }

            /// <summary>
            /// retrun the taskbar height
            /// </summary>
            public int TaskBarHeight
            {
                get { return _taskBarHeight; }
            }
            /// <summary>
            /// the size of the bottom bar
            /// </summary>
            public int BottomBar
            {
                get
                {
                    // Only Portrait uses the P value. Square and Landscape both return the L
                    // value.
                    if (_options.Orientation == ScreenOrientation.Portrait)
                    {
                        return _bottomBarP;
                    }
                    return _bottomBarL;
                }
            }
            /// <summary>
            /// the size of the top bar
            /// </summary>
            public int TopBar
            {
                get
                {
                    if (_options.Orientation == ScreenOrientation.Portrait)
                    {
                        return _topBarP;
                    }
                    return _topBarL;
                }
            }
            /// <summary>
            /// the height of a standard button
            /// </summary>
            public int ButtonSize
            {
                get
                {
                    return _buttonSize;
                }
            }
            /// <summary>
            /// The width of the black left border on the screen - should really be the left border on the canvas.
            /// </summary>
            public int Leftborder
            {
                get
                {
                    return _leftborder;
                }
            }
            public int BarHeight
            {
                get
                {
                    return _barHeight;
                }
            }
            public int LargeFontHeight
            {
                get
                {
                    return _largeFontHeight;
                }
            }
            public int FontHeight
            {
                get
                {
                    return _fontHeight;
                }
            }
            /// <summary>
            /// width of the edge of the screen...
            /// </summary>
            public int EdgeWidth
            {
                get { return _edgeWidth; }
            }
            /// <summary>
            /// Depricated
            /// </summary>
            public int MinPubBorder
            {
                get { return _minPubBorder; }
            }
        }
        #endregion

        #region class acessors

        public static Bitmap MenuBase
        {
            get
            {
                // GetImageCalled runs Initialise if it is needed, so _fixedSizes is set before
                // BarHeight is read below.
                Bitmap img = GetImageCalled("Skin.BlueBar_up_slice.gif", true);
                // A bar image whose height is not BarHeight is stretched to screen width ×
                // BarHeight. For example, a 480-pixel-wide Medium screen gets a 480×66 bitmap. The
                // stretched copy is built new on every get and is not cached; the cached original
                // is left unchanged.
                if (img.Height != _fixedSizes.BarHeight)
                {
                    Bitmap img2 = new Bitmap(ScreenDetails.X, _fixedSizes.BarHeight);
                    Graphics g = Graphics.FromImage(img2);
                    // The whole source image is drawn into the whole target rectangle, so both
                    // width and height are scaled.
                    g.DrawImage(img, new Rectangle(0, 0, ScreenDetails.X, _fixedSizes.BarHeight), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    return img2;
                }
                else
                    return img;
            }
        }

        public static Bitmap MenuBaseDown
        {
            get
            {
                Bitmap img = GetImageCalled("Skin.BlueBar_down_slice.gif", true);
                // This uses the same stretch-to-bar rule as MenuBase, applied to the pressed-state
                // image.
                if (img.Height != _fixedSizes.BarHeight)
                {
                    Bitmap img2 = new Bitmap(ScreenDetails.X, _fixedSizes.BarHeight);
                    Graphics g = Graphics.FromImage(img2);
                    g.DrawImage(img, new Rectangle(0, 0, ScreenDetails.X, _fixedSizes.BarHeight), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    return img2;
                }
                else
                    return img;
            }
        }

        /// <summary>
        /// The Play Button
        /// </summary>
        public static Bitmap PlayButton
        {
            get { return GetImageCalled("Skin.BlBar_up_Play_up.gif", true); }
        }

        /// <summary>
        /// The Play Button when is down
        /// </summary>
        public static Bitmap PlayButtonDown
        {
            get { return GetImageCalled("Skin.BlBar_up_Play_down.gif", true); }
        }

        /// <summary>
        /// The Play Button in the down bar
        /// </summary>
        public static Bitmap PlayButtonUpBarDown
        {
            get { return GetImageCalled("Skin.BlBar_down_Play_up.gif", true); }
        }

        /// <summary>
        /// The image's default icon.
        /// </summary>
        public static Bitmap DefaultIcon
        {
            get { return GetImageCalled("Skin.placeholder_thumb.gif", true); }
        }

        /// <summary>
        /// The button with an attention-grabbing exclamation mark.
        /// </summary>
        public static Bitmap WarningButton
        {
            get { return GetImageCalled("Skin.BlBar_up_Attent_up.gif", true); }
        }

        /// <summary>
        /// The button with an attention-grabbing exclamation mark when is down state.
        /// </summary>
        public static Bitmap WarningButtonDown
        {
            get { return GetImageCalled("Skin.BlBar_up_Attent_down.gif", true); }
        }

        /// <summary>
        /// The button with an attention-grabbing exclamation mark in the down bar.
        /// </summary>
        public static Bitmap WarningButtonUpBarDown
        {
            get { return GetImageCalled("Skin.BlBar_down_Attent_up.gif", true); }
        }

        /// <summary>
        /// The default play button for publications with no title image
        /// </summary>
        public static Bitmap PlayButtonFlat
        {
            get { return GetImageCalled("Skin.bgBlue_PlayBtn_up.gif", true); }
        }

        /// <summary>
        /// Gets a small button used on GreyOnGrey screens
        /// </summary>
        public static Bitmap GreyOnGreyButtonUp
        {
            get { return GetImageCalled("Skin.smallButton_up.gif", true); }
        }

        /// <summary>
        /// Gets a small button used on GreyOnGrey screens
        /// </summary>
        public static Bitmap GreyOnGreyButtonDown
        {
            get { return GetImageCalled("Skin.smallButton_down.gif", true); }
        }

        /// <summary>
        /// Gets a medium button used on GreyOnGrey screens
        /// </summary>
        public static Bitmap GreyOnGreyMediumButtonUp
        {
            get { return GetImageCalled("Skin.mediumButton_up.gif", true); }
        }

        /// <summary>
        /// Gets a back arrow
        /// </summary>
        public static Bitmap BackArrow
        {
            get { return GetImageCalled("Skin.nav_upLevel_up.gif", true); }
        }

        /// <summary>
        /// Gets a down back arrow
        /// </summary>
        public static Bitmap BackArrowDown
        {
            get { return GetImageCalled("Skin.nav_upLevel_down.gif", true); }
        }

        /// <summary>
        /// Gets an up arrow
        /// </summary>
        public static Bitmap UpArrow
        {
            get { return GetImageCalled("Skin.nav_pageUp_up.gif", true); }
        }

        /// <summary>
        /// Gets an up arrow
        /// </summary>
        public static Bitmap UpArrowDown
        {
            get { return GetImageCalled("Skin.nav_pageUp_down.gif", true); }
        }

        /// <summary>
        /// Gets a down arrow
        /// </summary>
        public static Bitmap DownArrow
        {
            get { return GetImageCalled("Skin.nav_pageDown_up.gif", true); }
        }

        /// <summary>
        /// Gets a down arrow
        /// </summary>
        public static Bitmap DownArrowDown
        {
            get { return GetImageCalled("Skin.nav_pageDown_down.gif", true); }
        }

        /// <summary>
        /// Gets a down arrow
        /// </summary>
        public static Bitmap DownArrowDisabled
        {
            get { return GetImageCalled("Skin.nav_pageDown_up_greyed.gif", true); }
        }

        /// <summary>
        /// Gets a up arrow
        /// </summary>
        public static Bitmap UpArrowDisabled
        {
            get { return GetImageCalled("Skin.nav_pageUp_up_greyed.gif", true); }
        }

        /// <summary>
        /// The MenuButton "fix" is when the player has got gps and is poised to start playout
        /// </summary>
        public static Bitmap MenuButtonFix
        {
            get { return GetImageCalled("Skin.player_35x_mscape_working.gif", true); }
        }

        /// <summary>
        /// The MenuButton "no fix" is when the player has no gps fix
        /// </summary>
        public static Bitmap MenuButtonNoFix
        {
            get { return GetImageCalled("Skin.player_35x_mscape_no_fix.gif", true); }
        }

        /// <summary>
        /// The MenuButton "no connection" is when the player has no gps connection
        /// </summary>
        public static Bitmap MenuButtonNoConnection
        {
            get { return GetImageCalled("Skin.player_35x_mscape_broken.gif", true); }
        }

        /// <summary>
        /// The Author Mode button
        /// </summary>
        public static Bitmap AuthorModeButton
        {
            get { return GetImageCalled("Skin.authormodebutton.gif", true); }
        }

        /// <summary>
        /// The bar in the menu
        /// </summary>
        public static Bitmap GreyBarUp
        {
            get
            {
                Bitmap img = GetImageCalled("Skin.grey-bar_up.gif", true);
                // This uses the same stretch-to-bar rule as MenuBase.
                if (img.Height != _fixedSizes.BarHeight)
                {
                    Bitmap img2 = new Bitmap(ScreenDetails.X, _fixedSizes.BarHeight);
                    Graphics g = Graphics.FromImage(img2);
                    g.DrawImage(img, new Rectangle(0, 0, ScreenDetails.X, _fixedSizes.BarHeight), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    return img2;
                }
                else
                    return img;
            }
        }

        /// <summary>
        /// The bar in the menu
        /// </summary>
        public static Bitmap GreyBarDown
        {
            get
            {
                Bitmap img = GetImageCalled("Skin.grey-bar_down.gif", true);
                // This uses the same stretch-to-bar rule as MenuBase.
                if (img.Height != _fixedSizes.BarHeight)
                {
                    Bitmap img2 = new Bitmap(ScreenDetails.X, _fixedSizes.BarHeight);
                    Graphics g = Graphics.FromImage(img2);
                    g.DrawImage(img, new Rectangle(0, 0, ScreenDetails.X, _fixedSizes.BarHeight), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    return img2;
                }
                else
                    return img;
            }
        }

        /// <summary>
        /// The indicator for gps fix
        /// </summary>
        public static Bitmap GPSFix
        {
            get { return GetImageCalled("Skin.GPS_fix.gif", true); }
        }

        /// <summary>
        /// The indicator for no gps fix
        /// </summary>
        public static Bitmap GPSNoFix
        {
            get { return GetImageCalled("Skin.GPS_noFix.gif", true); }
        }

        /// <summary>
        /// The indicator for no gps interface
        /// </summary>
        public static Bitmap GPSNotConnected
        {
            get { return GetImageCalled("Skin.GPS_discon.gif", true); }
        }

        /// <summary>
        /// The gfx for Author Mode 'on'
        /// </summary>
        public static Bitmap AuthorModeOnIcon
        {
            get { return GetImageCalled("Skin.designTools_on.gif", true); }
        }

        /// <summary>
        /// The gfx for Exit Button
        /// </summary>
        public static Bitmap ExitIcon
        {
            get { return GetImageCalled("Skin.exit.gif", true); }
        }

        /// <summary>
        /// The gfx for minimize Button
        /// </summary>
        public static Bitmap MinimizeIcon
        {
            get { return GetImageCalled("Skin.minimize.gif" , true); }
        }

        /// <summary>
        /// The gfx for about Button
        /// </summary>
        public static Bitmap AboutIcon
        {
            get { return GetImageCalled("Skin.about.gif",true); }
        }

        /// <summary>
        /// The gfx for sensor Button
        /// </summary>
        public static Bitmap SensorIcon
        {
            get { return GetImageCalled("Skin.sensor_set.gif", true); }
        }

        /// <summary>
        /// The gfx for settings Button
        /// </summary>
        public static Bitmap SettingsIcon
        {
            get { return GetImageCalled("Skin.settings.gif", true); }
        }

        /// <summary>
        /// The gfx for kiosk Button
        /// </summary>
        public static Bitmap KioskIcon
        {
            get { return GetImageCalled("Skin.kiosk.gif",true); }
        }

        /// <summary>
        /// The gfx for File Button
        /// </summary>
        public static Bitmap LoadFileIcon
        {
            get {  return GetImageCalled("Skin.load_mscape.gif",true); }
        }

        /// <summary>
        /// The gfx for help 'on'
        /// </summary>
        public static Bitmap ButtonHelpOnIcon
        {
            get { return GetImageCalled("Skin.buttonHelp_on.gif",true); }
        }

        /// <summary>
        /// The gfx for help 'off'
        /// </summary>
        public static Bitmap ButtonHelpOffIcon
        {
            get { return GetImageCalled("Skin.buttonHelp_off.gif",true); }
        }

        /// <summary>
        /// The gfx for Author Mode 'off'
        /// </summary>
        public static Bitmap AuthorModeOffIcon
        {
            get {  return GetImageCalled("Skin.designTools_off.gif",true); }
        }

        /// <summary>
        /// The indicator for gps fix
        /// </summary>
        public static Bitmap GPSFixFlat
        {
            get { return GetImageCalled("Skin.GPS_fix_flatGrey.gif", true); }
        }

        /// <summary>
        /// The indicator for no gps fix
        /// </summary>
        public static Bitmap GPSNoFixFlat
        {
            get { return GetImageCalled("Skin.GPS_noFix_flatGrey.gif", true); }
        }

        /// <summary>
        /// The indicator for no gps interface
        /// </summary>
        public static Bitmap GPSNotConnectedFlat
        {
            get { return GetImageCalled("Skin.GPS_discon_flatGrey.gif", true); }
        }

        /// <summary>
        /// The button to bring up a pop-up message or menu
        /// </summary>
        public static Bitmap PopUpButton
        {
            get { return GetImageCalled("Skin.Popup_button_up.gif", true); }
        }

        /// <summary>
        /// The button to bring up a pop-up message or menu when is down state
        /// </summary>
        public static Bitmap PopUpButtonDown
        {
            get { return GetImageCalled("Skin.Popup_button_down.gif", true); }
        }

        /// <summary>
        /// The button to bring up a pop-up message or menu on a menu screen
        /// </summary>
        public static Bitmap PopUpButtonGrey
        {
            get { return GetImageCalled("Skin.popUpButton_grey_up.gif", true); }
        }

        /// <summary>
        /// The button to bring up a pop-up message or menu on a menu screen when is down state
        /// </summary>
        public static Bitmap PopUpButtonDownGrey
        {
            get { return GetImageCalled("Skin.popUpButton_grey_down.gif", true); }
        }

        /// <summary>
        /// The splash logo - only normal mScape not supporting any other logos
        /// </summary>
        public static Bitmap SplashLogoBlack
        {
            // With cache set to false, a successfully loaded splash image is loaded again on every
            // get. Only a failed load is cached.
            get { return GetImageCalled("Skin.mscape150BlackBack.gif", false); }
        }
        public static Bitmap SplashLogoWhite
        {
            get { return GetImageCalled("Skin.mscape150WhiteBack.gif", false); }
        }
        public static Bitmap SplashLogoGrey
        {
            get { return GetImageCalled("Skin.mscape150GrayBack.gif", false); }
        }
        public static Bitmap SplashLogoLittle
        {
            get { return GetImageCalled("Skin.mscape-logo-in-menu.gif", false); }
        }

        /// <summary>
        /// The gfx for Port Selection background
        /// </summary>
        public static Bitmap PortSelectBackGround
        {
            get { return GetImageCalled("Skin.portselect-BG_320Portrait.gif", false); }
        }

        /// <summary>
        /// The gfx for Port Selection bar
        /// </summary>
        public static Bitmap PortSelectBar
        {
            get { return GetImageCalled("Skin.portselect-SelectionBar.gif", false); }
        }

        /// <summary>
        /// Where ok_up is not in the bottom royale...
        /// </summary>
        public static Bitmap OKButtonUp
        {
            // This is not cached, so each get returns a newly loaded bitmap.
            get { return GetImageCalled("Skin.button_OK_up.gif", false); }
        }
        /// <summary>
        /// Where ok_up is not in the bottom royale...
        /// </summary>
        public static Bitmap OKButtonDown
        {
            get { return GetImageCalled("Skin.button_OK_downgif.gif", false); }
        }
        /// <summary>
        /// Where ok_up is not in the bottom royale...
        /// </summary>
        public static Bitmap HelpButton
        {
            get { return GetImageCalled("Skin.button_Help_up.gif", false); }
        }

        public static Bitmap ScrollerBack
        {
            get { return GetImageCalled("Skin.scrollBack.GIF", false); }
        }
        public static Bitmap ScrollerImage
        {
            get { return GetImageCalled("Skin.scrollimage.GIF", false); }
        }
        public static Bitmap SettingsSlider
        {
            get { return GetImageCalled("Skin.setting-slider.gif", false); }
        }
        /// <summary>
        /// The gfx for tick box
        /// </summary>
        public static Bitmap Tick
        {
            get { return GetImageCalled("Skin.tickleBox_on.gif", false); }
        }

        /// <summary>
        /// The gfx for cross
        /// </summary>
        public static Bitmap Cross
        {
            get { return GetImageCalled("Skin.tickleBox_off.gif", false); }
        }

        #region the fonts

        /// <summary>
        /// These are the preferred 'High Res' font for the device...
        /// </summary>
        public static Font TitleFont
        {
            get { return SkinEngine._titleFont; }
        }
        /// <summary>
        /// These are the preferred 'High Res' font for the device...
        /// </summary>
        public static Font BoldFont
        {
            get { return SkinEngine._boldFont; }
        }

        /// <summary>
        /// These are the preferred 'High Res' font for the device...
        /// </summary>
        public static Font NormalFont
        {
            get { return SkinEngine._normalFont; }
        }
        #endregion font accessors

        #endregion


        #region font conversion for device specifics

        /// <summary>
        /// make up a font on this device 
        /// </summary>
        /// <param name="large"></param>
        /// <param name="bold"></param>
        /// <returns></returns>
        static private Font MakeNiceFont(bool large, bool bold)
        {
            // The cell height in pixels from the FixedSizes table (so _fixedSizes must already
            // exist when this runs), in the generic sans-serif family: the desktop way of the
            // device's LogFont, which Font.FromLogFont can't make under Mono.
            int height = large ? _fixedSizes.LargeFontHeight : _fixedSizes.FontHeight;
            FontStyle style = bold ? FontStyle.Bold : FontStyle.Regular;
            FontFamily family = FontFamily.GenericSansSerif;
            Font screenFont = new Font(family, height * family.GetEmHeight(style) / (float)family.GetLineSpacing(style), style, GraphicsUnit.Pixel);
            return screenFont;
        }
        #endregion
        static protected Bitmap LoadIconFromAssembly(string iconName)
        {
            Bitmap bmp = null;
            // The lock only guards loading the skin assembly the first time. Everything after it
            // reads the shared _skinAssembly field without the lock.
            lock (typeof(SkinEngine))
            {
                if (_skinAssembly == null)
                {
                    string skinAssemblyName = System.IO.Path.Combine(FileUtils.ProgramDirectory,"GartaFen.Skins.dll");
                    if (System.IO.File.Exists(skinAssemblyName))
                    {
                        _skinAssembly = Assembly.LoadFrom(skinAssemblyName);
                    }
                    else
                    {
                        // If the skin assembly file is missing, every "Skin." image comes back
                        // null. GetImageCalled then caches that null.
                        return null;
                    }
                }
            }
            string qualifiedName = _skinAssembly.GetName().Name;
            // Only a Dpi of 192 gets its own image set. Every other value, including 128 and 131
            // (Medium scale), uses the QVGA images.
            switch (_screenDetails.Dpi)
            {
                case 96:
                    iconName = iconName.Replace("Skin.", "SkinQVGA.");
                    break;
                case 128:
                    iconName = iconName.Replace("Skin.", "SkinQVGA.");
                    break;
                case 131:
                    iconName = iconName.Replace("Skin.", "SkinQVGA.");
                    break;
                case 192:
                    iconName = iconName.Replace("Skin.", "Skin192dpi.");
                    break;
                default:
                    iconName = iconName.Replace("Skin.", "SkinQVGA.");
                    break;
            }
            // The resource name is built from the assembly name and the prefixed icon name, e.g.
            // "<assembly name>.SkinQVGA.exit.gif" for "Skin.exit.gif".
            qualifiedName += "." + iconName;

            try
            {
                Stream image = _skinAssembly.GetManifestResourceStream(qualifiedName);
                // The StreamReader is only closed. The bitmap is decoded straight from the stream.
                StreamReader sr = new StreamReader(image);
                bmp = new Bitmap(image);

                sr.Close();
                image.Close();
            }
            catch (Exception e)
            {
                // A missing or unreadable resource is logged and bmp stays null.
                Tracer.Error("Can't load embedded icon '{0}' from '{1}' because '{2}'", iconName, qualifiedName, e.Message);
            }

            return bmp;
        }

        #region methods
        /// <summary>
        /// return an array of text lines to fit the supplied width; wrapping any words at spaces.
        /// </summary>
        public static string[] SplitStringIntoLines(string text,Font font, int width, Graphics g)
        {
            SizeF dim;

            // If the whole text fits, it is returned as one line without any wrapping. For
            // example, "go" within 100 pixels gives { "go" }.
            dim = g.MeasureString(text, font);
            //breaklines if needed
            if (dim.Width <= width)
            {
                return new string[1] { text };
            }

            int iWord = 0;
            StringBuilder dimSb = new StringBuilder();
            ArrayList lines = new ArrayList();
            // Words are split on single spaces only. Runs of spaces give empty words, and those
            // still add a separator space to the line.
            string[] words = text.Split(' ');

            while (iWord < words.Length)
            {
                //check line breaks
                int nl = words[iWord].IndexOf("\r\n");// for linebreak
                // If a word holds "\r\n", the part before it ends the current line. If that part
                // fits, the rest of the word after the break is kept in place and handled on the
                // next pass.
                if (nl > -1)
                {
                    dimSb.Append(words[iWord].Substring(0, nl));
                    dim = g.MeasureString(dimSb.ToString(), font);
                    if (dim.Width <= width)
                    {
                        dimSb.Append(' ');
                        if (nl + 2 < words[iWord].Length)
                        {
                            words[iWord] = words[iWord].Substring(nl + 2, words[iWord].Length - (nl + 2));
                        } 
                        else
                        {
                            // The break was at the end of the word, so that word is fully used up.
                            iWord++;
                        }
                    }
                    //careful with this else-if, don't want to just go around tossing
                    //\r\n's cause they might be meaningful
                }
                else
                {
                    dimSb.Append(words[iWord]);
                }

                dim = g.MeasureString(dimSb.ToString(), font);

                //see if the string is too large now
                if (dim.Width > width || nl > -1)
                {
                    //if so, add the string to the string list
                    string ret = dimSb.ToString();
                    // Cutting at the last space drops the word that overflowed. iWord is not
                    // advanced, so that word starts the next line. For example, words "ab", "cd",
                    // "ef" where "ab cd" fits but "ab cd ef" does not: the line is "ab cd" and
                    // "ef" is tried again.
                    int lnBreak = ret.LastIndexOf(' ');
                    // No space means a single word is wider than the whole line.
                    if (lnBreak == -1)
                    {
                        SizeF strWidth = g.MeasureString(ret, font);
                        if (strWidth.Width > width)
                        {
                            lnBreak = ret.Length;
                            // The over-long word is cut into pieces, each trimmed one character at
                            // a time until it fits or is one character long, and each piece
                            // becomes its own line.
                            while (lnBreak > 0)
                            {
                                while (lnBreak > 1 && g.MeasureString(ret.Substring(0,lnBreak), font).Width > width)
                                {
                                    lnBreak--;
                                }
                                lines.Add(ret.Substring(0,lnBreak));
                                ret = ret.Substring(lnBreak,ret.Length - lnBreak);
                                lnBreak = ret.Length;
                            }
                            dimSb.Length = 0;
                            // This word is finished, so the loop moves past it.
                            iWord++;
                            continue;
                        }
                    }
                    // After a "\r\n" the text ends in the appended space, so the cut falls there
                    // and the line is everything before the break.
                    lines.Add(ret.Substring(0, lnBreak));
                    dimSb.Length = 0;
                }
                else
                {
                    // The separator space goes in before the next word is measured. That is why
                    // the last space marks where the overflowing word begins.
                    dimSb.Append(" ");
                    iWord++;
                }
            }
            // Whatever is left over, including its trailing space, becomes the last line.
            if (dimSb.Length > 0)
            {
                lines.Add(dimSb.ToString());
            }
            return (string[])lines.ToArray(typeof(string));
        }

        #endregion
    }
}
