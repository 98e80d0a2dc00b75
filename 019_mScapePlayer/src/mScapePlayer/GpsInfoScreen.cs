/*
 * Shows the GPS status page: an icon for the receiver state, the port beside it, then status,
 * satellite count, HDOP and, with a fix, latitude and longitude. OnResize computes the layout
 * rectangles from the icon, font height and button size, and OnPaint draws into them. While InUse
 * is true the screen listens to the shared receiver from PlayerObjectAccess.BaseGPS. Its events
 * repaint either the whole screen or just the text block. On touch screens without a fix, a
 * reconnect button is drawn under the text. A tap on it, or F2 on any device, queues a reconnect
 * on the player's UI thread.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using GartaFen.Core;
using System.Reflection;
using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
    public class GpsInfoScreen : BaseInfoScreen
    {
        private BaseGPS _gps;
        private bool _inUse;

        private Bitmap _button;
        private ImageAttributes _imageAtr;
        private Bitmap _icon = SkinEngine.GPSFix;
        private int _border = 10;

        Rectangle _iconRect = new Rectangle();
        Rectangle _textRect = new Rectangle();
        Rectangle _titleRect = new Rectangle();
        Rectangle _reconnectBtnRect = new Rectangle();
        
        string _text = string.Empty;
        Font _titleFont;
        StringFormat _strAlng;
        StringFormat _buttonFormat;

        public override bool InUse
        {
            get { return _inUse; }
            set
            {
                // Subscribing only on a real change keeps a repeated "true" from adding the
                // handlers twice. Removal with a fresh EventHandler still works because delegates
                // compare equal by target and method.
                if (_inUse != value)
                {
                    _inUse = value;
                    if (_inUse)
                    {
                        _gps.OnStateChanged += new EventHandler(_gps_OnStateChanged);
                        _gps.OnNumberOfSatellitesChanged += new EventHandler(_gps_OnNumberOfSatellitesChanged);
                        _gps.OnNewLocation += new EventHandler(_gps_OnNewLocation);
                    }
                    else
                    {
                        _gps.OnStateChanged -= new EventHandler(_gps_OnStateChanged);
                        _gps.OnNumberOfSatellitesChanged -= new EventHandler(_gps_OnNumberOfSatellitesChanged);
                        _gps.OnNewLocation -= new EventHandler(_gps_OnNewLocation);
                    }
                }
            }
        }

        public override string Text
        {
            get { return _text; }
            set
            {
                // ResizeButton sizes the button from the localized "Reconnect GPS" label, so the
                // value passed here does not change the result.
                ResizeButton(value);
                _text = value;
            }
        }

        public override bool Scrolling
        {
            get { return false; }
        }

        /// <summary>
        /// Based on the text length, resize the gps reconnect button. Always
        /// resize to accomodate the longest button text.
        /// </summary>
        /// <param name="text"></param>
        private void ResizeButton(string text)
        {
            Graphics g = CreateGraphics();
            _button = SkinEngine.GreyOnGreyMediumButtonUp;

            // Work out how many lines this text needs
            string[] txt = SkinEngine.SplitStringIntoLines(LanguageEngine.GetString("Reconnect GPS"), Font, _button.Width - (2 * SkinEngine.FixedScreenSizes.Leftborder), g);
            // The height is one font line per wrapped line plus Leftborder above and below. For
            // example, 2 lines at FontHeight 16 with Leftborder 4 gives 40. If ButtonSize were 48,
            // the minimum below would raise it to 48.
            _reconnectBtnRect.Height = (txt.Length * SkinEngine.FixedScreenSizes.FontHeight) + (2 * SkinEngine.FixedScreenSizes.Leftborder);
            _reconnectBtnRect.Width = _button.Width;

            // Set a minimum height for the button
            if (_reconnectBtnRect.Height < SkinEngine.FixedScreenSizes.ButtonSize)
            {
                _reconnectBtnRect.Height = SkinEngine.FixedScreenSizes.ButtonSize;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            if (_titleFont == null)
            {
                _titleFont = SkinEngine.BoldFont;
            }
            // Setting Text already calls ResizeButton, so the explicit call below sizes the button
            // a second time from the same label.
            Text = LanguageEngine.GetString("Reconnect GPS");

            // Resize button
            ResizeButton(Text);

            // 2 lines of text, the icon and the button, need to centre them to the screen
            int totalHeight = _icon.Height + (3 * SkinEngine.FixedScreenSizes.FontHeight) + _reconnectBtnRect.Height;
            // The block is centred vertically. For example, with Height 300, a 48-pixel icon,
            // FontHeight 16 and a 40-pixel button: totalHeight = 48 + 48 + 40 = 136 and start =
            // 82.
            int start = (Height - totalHeight) / 2;
            _iconRect = new Rectangle(_border, start, _icon.Width, _icon.Height);
            _titleRect = new Rectangle(_iconRect.Right + _border, start, Width - (_border) - _iconRect.Right, _iconRect.Height);
            // The text block is five lines tall: status, satellites, HDOP, latitude and longitude.
            // The satellite and location events invalidate only this rectangle.
            _textRect = new Rectangle(_border, _iconRect.Bottom + _border, Width - (2 * _border), 5 * SkinEngine.FixedScreenSizes.FontHeight);

            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            string txt = LanguageEngine.GetString("GPS");
            // A state not listed here keeps the icon from the previous paint, and the status line
            // reads only "GPS".
            switch (_gps.State)
            {
                case GpsState.HasFix:
                    _icon = SkinEngine.GPSFixFlat;
                    txt += " " + LanguageEngine.GetString("has a fix");
                    break;

                case GpsState.NoFix:
                    _icon = SkinEngine.GPSNoFixFlat;
                    txt += " " + LanguageEngine.GetString("does not have a fix");
                    break;

                case GpsState.NotConnected:
                    _icon = SkinEngine.GPSNotConnectedFlat;
                    txt += " " + LanguageEngine.GetString("is not connected");
                    break;
            }


            // _iconRect was sized from the icon present at the last resize, so a state icon of
            // another size is scaled into it. _imageAtr makes SkinEngine.transparentColour pixels
            // invisible.
            g.DrawImage(_icon, _iconRect, 0, 0, _icon.Width, _icon.Height, GraphicsUnit.Pixel, _imageAtr);

            SolidBrush brush = new SolidBrush(Color.Black);

            if (_titleFont == null)
            {
                _titleFont = SkinEngine.BoldFont;
            }
            string portMessage;

            // A port of -1 means no port is configured.
            if (_gps.Port != -1)
            {
                portMessage = string.Format(LanguageEngine.GetString("Gps at port"), _gps.Port);
            }
            else
            {
                portMessage = LanguageEngine.GetString("Gps not set to a port");
            }

            // _strAlng aligns the port text to the bottom of the title rectangle, which is as tall
            // as the icon.
            g.DrawString(portMessage, _titleFont, brush, _titleRect, _strAlng);
            int textHeight = SkinEngine.FixedScreenSizes.FontHeight;

            Rectangle rect = _textRect;
            g.DrawString(txt, Font, brush, rect);
            rect.Y += textHeight;
            rect.Height -= textHeight;

            txt = string.Format(LanguageEngine.GetString("Using satellites"), _gps.SatsInUse);
            g.DrawString(txt, Font, brush, rect);
            rect.Y += textHeight;
            rect.Height -= textHeight;

            txt = string.Format(LanguageEngine.GetString("HDOP"), _gps.HDOP);
            g.DrawString(txt, Font, brush, rect);

            // Latitude and longitude lines are added only with a fix, so the button's position
            // below the text moves with the state.
            if (_gps.State == GpsState.HasFix)
            {
                rect.Y += textHeight;
                rect.Height -= textHeight;

                txt = string.Format(LanguageEngine.GetString("Lat formated"), _gps.lat);
                g.DrawString(txt, Font, brush, rect);

                rect.Y += textHeight;
                rect.Height -= textHeight;

                txt = string.Format(LanguageEngine.GetString("Lon formated"), _gps.lon);
                g.DrawString(txt, Font, brush, rect);
            }

            // Reconnect button, only available on touch screen devices
            if (_gps.State != GpsState.HasFix && ThePlayer.IsTouchScreen)
            {
                // The button's position is set only while painting. OnMouseUp hit-tests against
                // the rectangle stored here.
                _reconnectBtnRect.X = rect.X;
                _reconnectBtnRect.Y = rect.Y + textHeight;

                // Draw the meat of the button, centred
                string[] lines = SkinEngine.SplitStringIntoLines(LanguageEngine.GetString("Reconnect GPS"), this.Font, (int)(_reconnectBtnRect.Width - (2 * SkinEngine.FixedScreenSizes.Leftborder)), g);
                g.DrawImage(_button, _reconnectBtnRect, 0, 0, _button.Width, _button.Height, GraphicsUnit.Pixel, new ImageAttributes());

                rect = _reconnectBtnRect;
                foreach (string s in lines)
                {
                    g.DrawString(s, Font, brush, rect, _buttonFormat);
                    rect.Y += textHeight;
                    rect.Height -= textHeight;
                }
            }
            base.OnPaint(e);
        }

        public GpsInfoScreen()
        {
            _gps = PlayerObjectAccess.BaseGPS;
            _imageAtr = new ImageAttributes();
            // Pixels of SkinEngine.transparentColour in the state icons are not drawn.
            _imageAtr.SetColorKey(SkinEngine.transparentColour, SkinEngine.transparentColour);

            _strAlng = new StringFormat();
            _strAlng.LineAlignment = StringAlignment.Far;

            _buttonFormat = new StringFormat();
            _buttonFormat.Alignment = StringAlignment.Center;
            _buttonFormat.LineAlignment = StringAlignment.Center;
            // NoClip lets the centred button label draw past its line rectangle instead of being
            // cut off.
            _buttonFormat.FormatFlags = StringFormatFlags.NoClip;
        }

        //Upate the icon & text
        void _gps_OnStateChanged(object sender, EventArgs e)
        {
            // A state change can swap the icon, the lat/lon lines and the button, so the whole
            // screen is repainted.
            this.Invalidate();
        }

        void _gps_OnNumberOfSatellitesChanged(object sender, EventArgs e)
        {
            this.Invalidate(_textRect);
        }

        void _gps_OnNewLocation(object sender, EventArgs e)
        {
            this.Invalidate(_textRect);
        }

        // Attempt to reconnect GPS when the reconnect button is pressed
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The tap is honoured only while there is no fix, matching when the button is drawn.
            if (_reconnectBtnRect.Contains(e.X, e.Y) && _gps.State != GpsState.HasFix)
            {
                ReconnectAsync();
            }
            base.OnMouseUp(e);
        }

        private void ReconnectAsync()
        {
            // BeginInvoke queues the reconnect on the player's UI thread and returns at once. Any
            // failure is logged and reported in a modal popup from that thread.
            ThePlayer.BeginInvoke(new MethodInvoker(delegate
            {
                try
                {
                    _gps.Reconnect();
                }
                catch (Exception ex)
                {
                    Tracer.Error("Could not reconnect to GPS: " + ex);
                    PopUpBox box = new PopUpBox(true);
                    box.Info = LanguageEngine.GetString("cannot recconnect GPS");
                    box.ShowDialog();
                }
            }));
        }

        public override void InfoScreen_KeyDown(object sender, KeyEventArgs e)
        {
            Keys theKey = e.KeyCode;
            

            switch (theKey)
            {
                // Unlike a tap, F2 requests a reconnect even when the GPS already has a fix.
                case Keys.F2:
                    ReconnectAsync();
                    break;
                default:
                    base.InfoScreen_KeyDown(sender, e);
                    break;
            }
        }
    }
}
