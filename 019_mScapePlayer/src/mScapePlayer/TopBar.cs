/*
 * Draws a black header docked to the top of its parent: the skin logo at the left, " | " plus the
 * headline in bold white, and an optional close icon at the right. Pressing and releasing the
 * mouse on the icon exits the player. The bar's height follows SkinEngine.FixedScreenSizes.TopBar
 * each time the player window resizes, and each resize recomputes the icon's square from the bar
 * height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace mScapePlayer
{
    public  class TopBar : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Margin in pixels before the logo and around the close icon.
        /// </summary>
        private static readonly int _borderX = 2;
        bool _showX;
        /// <summary>
        /// Set by a press inside the icon area; OnMouseUp requires it, so a press that starts
        /// elsewhere does not exit.
        /// </summary>
        bool _mouseDownOnX;

        string _headline = "";
        /// <summary>
        /// A 1x1 placeholder until the first OnResize sizes the icon area.
        /// </summary>
        private Rectangle _rectanlgeX = new Rectangle(0, 0, 1, 1);
        private Bitmap _imageX;
        
        /// <summary>
        /// Logo bitmap read from the skin when the bar is constructed.
        /// </summary>
        private Bitmap _title = SkinEngine.SplashLogoLittle;
        private System.ComponentModel.IContainer components;

        public TopBar()
        {
            _imageX = SkinEngine.DefaultIcon;
            InitializeComponent();

            this.Dock = DockStyle.Top;

            // need to handle resize because .NETCF doesn't forward rotation changed events to our controls
            mScapePlayer.ThePlayer.Resize += new EventHandler(_parent_Resize);
         }

        void _parent_Resize(object sender, EventArgs e)
        {            

            // resize this control

            if (mScapePlayer.ThePlayer != null)
            {
                // Changing Height raises OnResize, which repositions the close icon for the new
                // height.
                this.Height = SkinEngine.FixedScreenSizes.TopBar;
                this.Invalidate();
            }
        
        }

        protected override void OnPaint(PaintEventArgs e)
        {
           
            Graphics c = e.Graphics;
            SolidBrush b = new SolidBrush(Color.White);
            Font f = SkinEngine.BoldFont;

            // Measures one line of the bold font so the logo and title can be centred vertically,
            // e.g. bar height 40 and text height 16 put their tops at 12.
            int height = (int)c.MeasureString("|", f).Height;

            // Logo 
            Rectangle rect = new Rectangle(TopBar._borderX, (this.Height - height) / 2
                              , _title.Width, _title.Height);

            c.DrawImage(_title, rect, 0, 0, _title.Width, _title.Height
                      , GraphicsUnit.Pixel, new System.Drawing.Imaging.ImageAttributes());

            // Title
            c.DrawString(" | " + this._headline, SkinEngine.BoldFont, b, (float)(TopBar._borderX + _title.Width), (this.Height - height) / 2);

            // close Button
            if (_showX && this._imageX != null)
            {
                c.DrawImage(this._imageX, this._rectanlgeX, 0, 0, this._imageX.Width, this._imageX.Height
                    , GraphicsUnit.Pixel, new System.Drawing.Imaging.ImageAttributes());
                
            }

            base.OnPaint(e);
        }


        #region Event Handlers


        protected override void OnMouseDown(MouseEventArgs e)
        {            
            if (this._rectanlgeX.Contains(e.X, e.Y))
            {                
                _mouseDownOnX = true;              
            }
            base.OnMouseDown(e);
        }        
        
             

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this._rectanlgeX.Contains(e.X, e.Y) && _mouseDownOnX)
            {

                mScapePlayer.ThePlayer.exitPlayer(this, EventArgs.Empty);
            }
            base.OnMouseUp(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // The icon is a square as tall as the bar minus both margins, placed against the right
            // edge; at 240x40 it is 36x36 at (202, 2).
            int iconScale = this.Height - 2 * _borderX;
            this._rectanlgeX = new Rectangle(this.Width - iconScale - _borderX, _borderX, iconScale, iconScale);

            base.OnResize(e);
        }

        #endregion

        public bool showX
        {
            get { return this._showX; }
            set { this._showX = value; }
        }
    
        public string Headline
        {
            get { return this._headline; }
            set
            {
                // Invalidating makes the bar repaint with the new headline right away.
                this._headline = value;
                this.Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TopBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "TopBar";
            this.Size = new System.Drawing.Size(240, 40);
            this.ResumeLayout(false);

        }

    }
}
