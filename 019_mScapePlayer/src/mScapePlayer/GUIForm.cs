/*
 * Builds the player's full-screen main window: a GUIView docked to fill the form, a menu button in
 * the bottom-left corner and, in debug mode on touch screens, a debug button beside it.
 * PreloadForm must run before Show, UpdateMenuButton, LoadNewDisplays or UnloadMediascape, because
 * they use _guiView and _menuButton without null checks. Show and Hide attach and detach the
 * form's handlers for ThePlayer's two soft-key events, tracked by _softButtonsCaptured. Button
 * taps and soft key one push new player states through ThePlayer.PushNewState, and OnResize keeps
 * the buttons pinned to the bottom edge.
 */
using System;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using System.Drawing;
using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
    public class GUIForm : Form
    {
        // --------------------------------------------------------------
        // Designer Objects

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;

        // --------------------------------------------------------------
        // Private Objects

        // View containing the GUI Elements
        private GUIView _guiView = null;
        /// <summary>
        /// Created once by PreloadForm and kept afterwards; its image follows the GPS state passed
        /// to UpdateMenuButton.
        /// </summary>
        private PictureBox _menuButton = null;
        /// <summary>
        /// Exists only while DebugMode is true on a touch screen; the DebugMode setter creates it
        /// and disposes it again.
        /// </summary>
        private PictureBox _debugButton = null;
        private bool _debugMode = false;
        /// <summary>
        /// True while the soft-key handlers are attached to ThePlayer, so Show attaches them once
        /// and Hide removes them only if they were attached.
        /// </summary>
        private bool _softButtonsCaptured = false;

        // --------------------------------------------------------------

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SuspendLayout();
            // 
            // GUIForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
            this.ControlBox = false;

            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "GUIForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        #endregion

        // --------------------------------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        public GUIForm()
        {
            InitializeComponent();
        }

        // --------------------------------------------------------------

        public void PreloadForm()
        {
            // The null checks make PreloadForm repeatable: later calls reuse the existing view and
            // button and only re-dock, show and raise them.
            if (null == _guiView)
            {
                _guiView = new GUIView();
                this.Controls.Add(_guiView);
            }

            // Create menu button.
            if (null == _menuButton)
            {
                _menuButton = new PictureBox();
                // Places the button on the bottom edge, sized from the MenuButtonFix image
                // whatever image it shows later; e.g. a 320-pixel-high client area and a 40-pixel
                // image give y = 280.
                _menuButton.Location = new Point(0, ClientSize.Height - SkinEngine.MenuButtonFix.Height);
                _menuButton.Size = new System.Drawing.Size(SkinEngine.MenuButtonFix.Width, SkinEngine.MenuButtonFix.Height);
                _menuButton.SizeMode = PictureBoxSizeMode.Normal;
                _menuButton.Parent = this;
                _menuButton.MouseUp += new MouseEventHandler(_menuButton_MouseUp);
                this.Controls.Add(_menuButton);
            }

            _guiView.Dock = System.Windows.Forms.DockStyle.Fill;
            _guiView.Visible = true;
            _menuButton.Show();
            // The GUIView fills the whole client area, so the button must be brought to the front
            // or the view would cover it.
            _menuButton.BringToFront();
        }

        // --------------------------------------------------------------

        public void UnloadMediascape()
        {
            // Clear GUI display.
            _guiView.ClearGUIDisplays();

            //We should clear debug mode. otherwise, when we restart the mediascape,
            //debug icon will not appear because of old debug mode setting.
            this.DebugMode = false;                
        }

        public void LoadNewDisplays(IUserInterface[] displays)
        {
            _guiView.AddGUIDisplayers(displays);
        }

        // --------------------------------------------------------------

        public void UpdateMenuButton(GpsState state)
        {
            // A GpsState value other than these three leaves the previous image in place, since
            // the switch has no default case.
            switch (state)
            {
                case GpsState.HasFix:
                    _menuButton.Image = SkinEngine.MenuButtonFix;
                    break;
                case GpsState.NoFix:
                    _menuButton.Image = SkinEngine.MenuButtonNoFix;
                    break;
                case GpsState.NotConnected:
                    _menuButton.Image = SkinEngine.MenuButtonNoConnection;
                    break;
            }

            Invalidate(_menuButton.ClientRectangle);
        }

        // --------------------------------------------------------------

        public void Show()
        {
            // Set button state.
            if (ThePlayer.KioskMode.CurrentlyHideMenuIcon)
            {
                // Only PreloadForm calls _menuButton.Show(), so the two branches below do not make
                // a button hidden here visible again.
                _menuButton.Hide();
            }
            else if (null != ThePlayer.GpsCore)
            {
                UpdateMenuButton(ThePlayer.GpsCore.State);
            }
            else
            {
                UpdateMenuButton(GpsState.NotConnected);
            }

            // Soft buttons
            if (!_softButtonsCaptured)
            {
                // Guarded by _softButtonsCaptured so repeated Show calls do not add the same
                // handler twice.
                ThePlayer.SoftOnePressed += new KeyEventHandler(ThePlayer_SoftOnePressed);
                ThePlayer.SoftTwoPressed += new KeyEventHandler(ThePlayer_SoftTwoPressed);
                _softButtonsCaptured = true;
            }

            // DebugMode
            if (ThePlayer.KioskMode.Enabled)
            {
                // Setting DebugMode to false also hides and disposes any existing debug button.
                DebugMode = false;
            }

            // Focuses the GUI view before the form is shown, so key input goes to the view.
            _guiView.Focus();
            base.Show();
        }

        // --------------------------------------------------------------

        public void Hide()
        {
            if (_softButtonsCaptured)
            {
                // A new delegate instance still removes the handler, because delegate removal
                // matches on target object and method.
                ThePlayer.SoftOnePressed -= new KeyEventHandler(ThePlayer_SoftOnePressed);
                ThePlayer.SoftTwoPressed -= new KeyEventHandler(ThePlayer_SoftTwoPressed);
                _softButtonsCaptured = false;
            }

            base.Hide();
        }

        // --------------------------------------------------------------
        // System Soft Button Key

        private void ThePlayer_SoftOnePressed(object sender, KeyEventArgs e)
        {
            // Honours the same kiosk setting that hides the menu button, so soft key one cannot
            // reach the settings menu while the icon is hidden.
            if (!ThePlayer.KioskMode.CurrentlyHideMenuIcon)
            {
                ThePlayer.PushNewState(PlayerStateEnum.SettingsMenu);
            }
        }

        private void ThePlayer_SoftTwoPressed(object sender, KeyEventArgs e)
        {
            // Soft key two is passed straight to the GUI view.
            _guiView.RightMenuButtonPressed();
        }

        // --------------------------------------------------------------

        public bool DebugMode
        {
            get { return _debugMode; }
            set 
            { 
                _debugMode = value;

                // If enabled, show the Debug Mode button
                if (_debugMode && ThePlayer.IsTouchScreen)
                {
                    if (null == _debugButton)
                    {
                        _debugButton = new PictureBox();
                        // The x position equals the debug image's own width, placing it beside the
                        // menu button; OnResize later repositions it using the menu button's width
                        // and height instead.
                        _debugButton.Location = new Point(SkinEngine.AuthorModeButton.Width, ClientSize.Height - SkinEngine.AuthorModeButton.Height);
                        _debugButton.Size = new System.Drawing.Size(SkinEngine.AuthorModeButton.Width, SkinEngine.AuthorModeButton.Height);
                        _debugButton.SizeMode = PictureBoxSizeMode.Normal;
                        _debugButton.Image = SkinEngine.AuthorModeButton;
                        _debugButton.Parent = this;
                        _debugButton.MouseUp += new MouseEventHandler(_debugButton_MouseUp);
                        // Setting Parent above already adds the button to this form's controls, so
                        // the Contains check keeps it from being added again.
                        if (!this.Controls.Contains(_debugButton))
                            this.Controls.Add(_debugButton);
                        _debugButton.BringToFront();
                    }
                    else
                    {
                        _debugButton.Show();
                        _debugButton.BringToFront();
                    }
                }
                else
                {
                    // Disabling fully tears the button down, so the next enable builds a new one
                    // and attaches MouseUp only once.
                    if (null != _debugButton)
                    {
                        _debugButton.Hide();
                        _debugButton.MouseUp -= new MouseEventHandler(_debugButton_MouseUp);
                        _debugButton.Dispose();
                        _debugButton = null;
                    }
                }
            }
        }

        // --------------------------------------------------------------

        private void _debugButton_MouseUp(object sender, MouseEventArgs e)
        {
            // MouseUp goes to the control where the press began, even if released elsewhere, so
            // releasing outside the button's bounds cancels the tap.
            if (!_debugButton.ClientRectangle.Contains(e.X, e.Y))
                return;

            ThePlayer.PushNewState(PlayerStateEnum.InDebugScreen);       
        }

        // --------------------------------------------------------------

        private void _menuButton_MouseUp(object sender, MouseEventArgs e)
        {
            // Same bounds check as the debug button: only a release inside the button opens the
            // settings menu.
            if (_menuButton.ClientRectangle.Contains(e.X, e.Y))
            {
                ThePlayer.PushNewState(PlayerStateEnum.SettingsMenu);                
            }            
        }

        // --------------------------------------------------------------

        protected override void OnResize(EventArgs e)
        {
            // Resize can occur before PreloadForm has created the button, for example while
            // InitializeComponent sets ClientSize, hence the null check.
            if (null != _menuButton)
            {
                _menuButton.Location = new Point(0, ClientSize.Height - _menuButton.Height);
                if (null != _debugButton)
                    _debugButton.Location = new Point(_menuButton.Width, ClientSize.Height - _menuButton.Height);
            }
            base.OnResize(e);
        }
    
    }
}
