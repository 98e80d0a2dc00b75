/*
 * Shows a splash box with a logo, wrapped status text and a growing row of dots, on a thread of
 * its own. SplashManager keeps the settings in static fields and starts that thread, with its own
 * message loop, on the first ShowSplash. After that it reaches the form only through BeginInvoke
 * or Invoke. The form keeps a minimum display time: a hide request and the expiry of that time
 * each arm the same latch, and whichever comes second closes it. Closing raises OnClosedEvent,
 * which clears the manager's reference so the next ShowSplash starts a new thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using GartaFen.Core;
using GartaFen.Player;
using GartaFen.ClientLib;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Win32;



namespace mScapePlayer
{
    /// <summary>
    /// Summary description for SplashScreen.
    /// </summary>
    public class SplashScreen : System.Windows.Forms.Form
    {

        /// <summary>
        /// Static, so the full-screen flag and minimum time set through one instance carry over to
        /// any later splash.
        /// </summary>
        private static bool _fullScreen = false;
        private static int _minTime = 5000;
        /// <summary>
        /// The open splash, cleared in OnClosed.
        /// </summary>
        public static SplashScreen _this = null;
        public event EventHandler OnClosedEvent;


        private System.Windows.Forms.Timer _closeTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer _upDateTimer = new System.Windows.Forms.Timer();
        private string _status = "";
        private string _dots = ".";
        private Rectangle _logoRect = new Rectangle();
        private Rectangle _statusRect = new Rectangle();
        private Rectangle _boundingRect = new Rectangle();
        private Rectangle _dotsRect = new Rectangle();
        private int _minBorder = SkinEngine.FixedScreenSizes.MinPubBorder;
        private ImageAttributes _imageAtr = new ImageAttributes();
        private StringFormat _strFrt = new StringFormat();
        /// <summary>
        /// Closing latch: the first of a hide request or the timer's expiry sets it, and the second
        /// of them closes the form.
        /// </summary>
        private bool _readyToClose = false;
        private Bitmap _logo;
        /// <summary>
        /// The status text wrapped to the box width by ResizeDisplayContent; OnPaint draws one row
        /// for each element.
        /// </summary>
        private string[] lines;
        private Font font;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public SplashScreen()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Pixels of SkinEngine.transparentColour in the logo are skipped when it is drawn with
            // _imageAtr.
            _imageAtr.SetColorKey(SkinEngine.transparentColour, SkinEngine.transparentColour);
            _strFrt.Alignment = StringAlignment.Center;
            _this = this;

            _closeTimer.Tick += new EventHandler(closeTimer_Tick);
            _upDateTimer.Tick += new EventHandler(upDateTimer_Tick);
            FullScreenHelper.HideTaskBar(true);
            font = SkinEngine.BoldFont;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        protected override void OnClosed(EventArgs e)
        {
            // Raising OnClosedEvent lets SplashManager drop its reference to this form.
            _this = null;
            if (OnClosedEvent != null)
            {
                OnClosedEvent(this, EventArgs.Empty);
            }
            base.OnClosed (e);
        }
        public void Activate()
        {
            // Picks the logo from the current BackColor, so the colour has to be set before this
            // call.
            CheckLogoColour();

            // A positive minimum time arms a one-shot close timer; zero or less lets the first
            // HideRequest close the form at once.
            if (_minTime > 0)
            {
                _closeTimer.Interval = _minTime;
                _closeTimer.Enabled = true;
                _readyToClose = false;
            }
            else
            {
                _readyToClose = true;
                _closeTimer.Enabled = false;
            }
            _dots = ".";
            _upDateTimer.Interval = 500;
            _upDateTimer.Enabled = true;
            this.WindowState = FormWindowState.Maximized;

            // A splash already on screen is repainted with the new settings instead of being shown
            // again.
            if (Visible)
            {
                Invalidate();
            }
            else
            {
                Show();
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            this.Font = SkinEngine.BoldFont;
            using (SolidBrush mybrush = new SolidBrush(this.BackColor))
            {
                g.FillRectangle(mybrush, _boundingRect);
                if (!_fullScreen)
                {
                    using (Pen mypen = new Pen(ForeColor))
                    {
                        // Width and height less one keep the right and bottom edges of the outline
                        // inside the filled box.
                        Rectangle rect = new Rectangle(_boundingRect.X, _boundingRect.Y, _boundingRect.Width - 1, _boundingRect.Height - 1);
                        g.DrawRectangle(mypen, rect);
                    }
                }
                g.DrawImage(_logo, _logoRect, 0, 0, _logo.Width, _logo.Height, GraphicsUnit.Pixel, _imageAtr);
                mybrush.Color = ForeColor;
                int y = _statusRect.Y + 1;
                Rectangle newRect;
                // Each wrapped line gets its own centred row of FontHeight pixels, starting one
                // pixel below the logo.
                for (int i= 0; i < lines.Length; i++)
                {
                    newRect = new Rectangle(_statusRect.X, y, _statusRect.Width, SkinEngine.FixedScreenSizes.FontHeight);
                    g.DrawString(lines[i], font, mybrush, newRect, _strFrt);
                    y += SkinEngine.FixedScreenSizes.FontHeight;
                }
                g.DrawString(_dots, font, mybrush, _dotsRect, _strFrt);
            }
            base.OnPaint (e);
        }

        /// <summary>
        /// Outside full screen the form is not erased, so only the box that OnPaint fills is drawn
        /// over.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_fullScreen)
            {
                base.OnPaintBackground (e);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            CheckLogoColour();
            ResizeDisplayContent();
            base.OnResize (e);
        }
        private void ResizeDisplayContent()
        {
            using (Graphics g = CreateGraphics())
            {
                if (font == null)
                {
                    font = SkinEngine.BoldFont;
                }
                // Wraps the status to the logo width plus a border on each side, the same width as
                // the box.
                lines = SkinEngine.SplitStringIntoLines(_status, font, _logo.Width + 2 * _minBorder, g);
                // Height of the logo, two borders, the status lines and one more row for the dots;
                // the box is centred on the screen's height and the form's width. With a 60-pixel
                // logo, border 5, rows of 12 and 2 lines: 60 + 10 + 36 = 106, so on a 320-pixel
                // screen the logo starts at (320 - 106) / 2 + 5 = 112.
                int fullHeight = _logo.Height + 2 * _minBorder + SkinEngine.FixedScreenSizes.FontHeight * (lines.Length + 1);
                _logoRect = new Rectangle((this.Width - _logo.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - fullHeight) / 2 + _minBorder,
                    _logo.Width, _logo.Height);
                _boundingRect = new Rectangle(_logoRect.X - _minBorder, _logoRect.Y - _minBorder,
                    _logoRect.Width + 2 * _minBorder, _logoRect.Height + 3 * _minBorder + SkinEngine.FixedScreenSizes.FontHeight * (lines.Length));
                _statusRect = new Rectangle(_boundingRect.X, _logoRect.Bottom,
                    _boundingRect.Width, lines.Length * SkinEngine.FixedScreenSizes.FontHeight);
                _dotsRect = new Rectangle(_boundingRect.X, _statusRect.Bottom, _boundingRect.Width, SkinEngine.FixedScreenSizes.FontHeight);
            }
        }
        private void CheckLogoColour()
        {
            // An exact match on Color.Black picks the black logo; any other colour gets the white
            // one.
            if (BackColor == Color.Black)
            {
                _logo = SkinEngine.SplashLogoBlack;
            }
            else
            {
                _logo = SkinEngine.SplashLogoWhite;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stopping and detaching both timers keeps a tick from reaching the form while it
            // closes.
            _closeTimer.Enabled = false;
            _closeTimer.Tick -= new EventHandler(closeTimer_Tick);
            _upDateTimer.Enabled = false;
            _upDateTimer.Tick -= new EventHandler(upDateTimer_Tick);
            base.OnClosing (e);
        }
        private void upDateTimer_Tick(object sender, EventArgs e)
        {
            // Adds one dot every 500 ms and repaints only the dots row; the row keeps growing
            // until the status changes or Activate resets it.
            _dots += ".";
            Invalidate(_dotsRect);
        }
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so the timer fires only once.
            _closeTimer.Enabled = false;
            HideRequest();
        }

        public void HideRequest()
        {
            // Reached on the second arrival of either a hide request or the timer's expiry, since
            // the first only sets the flag. With a 5000 ms minimum and HideSplash after 2 s, the
            // form closes when the timer fires at 5 s.
            if (_readyToClose)
            {
                ForceHide();
                return;
            }
            _readyToClose = true;
        }
        public void ForceHide()
        {
            // Closed, which ends the splash thread's message loop: under Mono a second thread reading
            // the X events takes those the player's thread waits for (a text box scrolling hangs).
            Close();
            _dots = ".";
            _upDateTimer.Enabled = false;
            _closeTimer.Enabled = false;
        }
        public string status
        {
            set 
            {
                // An unchanged text keeps the dots running; a new one restarts them, reflows the
                // box and repaints the status and dots rows.
                if (_status != value)
                {
                    _status = value;
                    _dots = ".";
                    ResizeDisplayContent();
                    Invalidate(_statusRect);
                    Invalidate(_dotsRect);
                }
            }
        }
        public bool fullScreen
        {
            set 
            { 
                // Sets the shared static flag, then repaints the current splash if one is on
                // screen.
                if (_fullScreen != value)
                {
                    _fullScreen = value;
                    if (_this != null)
                    {
                        CheckLogoColour();
                        if (_this.Visible)
                        {
                            _this.Invalidate();
                        }
                    }
                }
            }
        }
        public int minTime
        {
            // Read by the next Activate, so a timer already running keeps its interval.
            set { _minTime = value; }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SplashScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.DarkRed;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.Text = LanguageEngine.GetString ("mscape loading");
            this.TopMost = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion
    }
    public static class SplashManager
    {
        /// <summary>
        /// Set on the splash thread by startSplash and cleared when the form closes; other threads
        /// reach the form only through BeginInvoke or Invoke.
        /// </summary>
        private static SplashScreen _splash = null;
        /// <summary>
        /// Settings handed to the splash thread through these fields and applied by ActivateAsync.
        /// </summary>
        private static string _text = "";
        private static Color _backColor = Color.White;
        private static Color _forColor = Color.Black;
        private static bool _fullScreen = false;
        private static int _timeout = 5000;
        /// <summary>
        /// Serialises ShowSplash so two concurrent calls cannot both start a splash thread.
        /// </summary>
        private static readonly object _startLock = new object();
        /// <summary>
        /// Signalled once the new thread has built and activated the form, so ShowSplash returns
        /// only after _splash is set.
        /// </summary>
        private static AutoResetEvent _started = new AutoResetEvent(false);

        public static void ShowSplash(bool fullscreen, Color Back, Color For, int timeout, string text)
        {
            _backColor = Back;
            _forColor = For;
            _text = text;
            _fullScreen = fullscreen;
            _timeout = timeout;
            mScapePlayer.DontHideTaskBar();
            // The fields are written before the lock; both branches apply them through
            // ActivateAsync, run on the new thread or queued to the existing one.
            lock (_startLock)
            {
                if (_splash == null)
                {
                    // The form is created on this thread, so its window and message loop belong to
                    // it and not to the caller.
                    Thread tempThread = new Thread(new ThreadStart(startSplash));
                    tempThread.Start();
                    _started.WaitOne();
                }
                else
                {
                    _splash.BeginInvoke(new EventHandler(ActivateAsync));
                }
            }
        }
        private static void startSplash()
        {
            if (_splash == null)
            {
                _splash = new SplashScreen();
                _splash.OnClosedEvent += new EventHandler(_splash_OnClosedEvent);
            }
            // Called directly because this is already the form's thread; Application.Run then
            // keeps the loop going until the form closes.
            ActivateAsync(null, EventArgs.Empty);
            _started.Set();
            Application.Run(_splash);
        }

        private static void _splash_OnClosedEvent(object sender, EventArgs e)
        {
            _splash = null;
        }

        private static void ActivateAsync(object sender, EventArgs args)
        {
            // BackColor is set before Activate so CheckLogoColour picks the matching logo, and
            // minTime too, because Activate reads it to arm the timer.
            _splash.WindowState = FormWindowState.Maximized;
            _splash.BackColor = _backColor;
            _splash.ForeColor = _forColor;
            _splash.status = _text;
            _splash.fullScreen = _fullScreen;
            _splash.minTime = _timeout;
            _splash.Activate();
        }
        public static void HideSplash()
        {
            if (_splash == null)
            {
                return;
            }
            // Queued without waiting; the form may close before the call runs, which the null
            // check in HideSplashAsync covers.
            _splash.BeginInvoke(new EventHandler(HideSplashAsync));
        }

        public static void ForceHideSplash()
        {
            if (_splash == null)
            {
                return;
            }
            // Invoke blocks the caller until ForceHide has closed the form on its own thread.
            _splash.Invoke(new EventHandler(ForceHideSplashAsync));
        }
        private static void ForceHideSplashAsync(object sender, EventArgs args)
        {
            if (_splash == null)
            {
                return;
            }
            _splash.ForceHide();
        }

        private static void HideSplashAsync(object sender, EventArgs args)
        {
            if (_splash == null)
            {
                return;
            }
            _splash.HideRequest();
        }

        public static void SetText(string text)
        {
            // The text is stored even with no splash open; only a running splash shows it, through
            // SetTextAsync.
            _text = text;
            if (_splash == null)
            {
                return;
            }
            _splash.BeginInvoke(new EventHandler(SetTextAsync));
        }

        private static void SetTextAsync(object sender, EventArgs args)
        {
            if (_splash == null)
            {
                return;
            }
            _splash.status = _text;
        }

        public static void KillSplash()
        {
            if (_splash == null)
            {
                return;
            }
            // Blocks until the form has closed, regardless of the minimum display time.
            _splash.Invoke(new EventHandler(KillSplashAsync));
        }
        private static void KillSplashAsync(object sender, EventArgs args)
        {
            if (_splash == null)
            {
                return;
            }
            _splash.Close();
            // Cleared here as well as in the closed handler, so later calls see no splash.
            _splash = null;
        }
    }
}
