using System;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
    /// <summary>
    /// This class provides the data storage for the
    /// positioning and size of a window. This can be serialized
    /// using SettingsProperty. Interaction with the form is via
    /// StoreWindowState and RestoreWindowState.
    /// </summary>
    public class WindowState
    {
        int _width;
        int _height;
        bool _maximised;
        int _x;
        int _y;

        /// <summary>
        /// Defaults are an 800 by 600 window at the origin, not maximised.
        /// </summary>
        private void SetDefaults()
        {
            _width = 800;
            _height = 600;
            _maximised = false;
            _x = 0;
            _y = 0;
        }

        public WindowState()
        {
            SetDefaults();
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public bool Maximised
        {
            get { return _maximised; }
            set { _maximised = value; }
        }

        public int X
        {
            get { return _x; }
            set { _x = value; }
        }

        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public void StoreWindowState(Form f)
        {
            Maximised = f.WindowState == FormWindowState.Maximized;
            Height = f.Height;
            Width = f.Width;

            System.Drawing.Point p = f.Location;
            // Screen.FromPoint returns the nearest screen, so a position off every screen is
            // stored as (0,0).
            Screen s = Screen.FromPoint(p);
            if (!s.Bounds.Contains(p))
            {
                p = new System.Drawing.Point(0, 0);
            }
            X = p.X;
            Y = p.Y;
        }

        public void RestoreWindowState(Form f)
        {
            if (Maximised)
            {
                // A maximised restore leaves the form's location and size untouched.
                f.WindowState = FormWindowState.Maximized;
            }
            else
            {
                // is this location contained within any of attached displays?
                // yes use it, otherwise, move to main display
                System.Drawing.Point p = new System.Drawing.Point(X, Y);

                bool found_screen = false;
                Screen s_found = null;

                // The first screen that contains the stored point is used.
                foreach (Screen s in Screen.AllScreens)
                {
                    if (s.Bounds.Contains(p))
                    {
                        found_screen = true;
                        s_found = s;
                        break;
                    }
                }

                if (!found_screen)
                {
                    // (0,0) lies on the primary screen.
                    p = new System.Drawing.Point(0, 0);
                    s_found = Screen.FromPoint(p);
                }

                // Location is set before size, so the size limits are checked against the chosen
                // screen.
                f.Location = p;

                if (s_found != null)
                {
                    // A stored size is applied only within limits. On a 1920 by 1080 screen, a
                    // width of 1200 is used, while 450 or 2000 keeps the form's current width.
                    // Height must be over 400 and no more than the screen height.
                    if ((Width > 500) && (Width <= s_found.Bounds.Width))
                    {
                        f.Width = Width;
                    }
                    if ((Height > 400) && (Height <= s_found.Bounds.Height))
                    {
                        f.Height = Height;
                    }
                }
            }
        }
    }
}
