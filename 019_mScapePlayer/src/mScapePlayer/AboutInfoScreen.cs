using System;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using GartaFen.ClientLib;
using GartaFen.Core;
using GartaFen.Core.Utils;

namespace mScapePlayer
{
    /// <summary>
    /// Displays a screen with information on it
    /// </summary>
    public class AboutInfoScreen : BaseInfoScreen
    {
        private bool _inUse;
        public override bool InUse
        {
            get { return _inUse; }
            set { _inUse = value; }
        }

        ScrollerControl _scroll = new ScrollerControl();
        Bitmap _Logo = SkinEngine.SplashLogoGrey;
        LabelControl image1 = new LabelControl();
        LabelControl label1 = new LabelControl();
        LabelControl label2 = new LabelControl();
        LabelControl label3 = new LabelControl();
        LabelControl label4 = new LabelControl();
        /// <summary>
        /// Constructor, sets up screen by adding in all the elements
        /// </summary>
        public AboutInfoScreen()
        {
            // Work out the version
            string version = TypeUtils.GetAssemblyVersion(Assembly.GetExecutingAssembly(), true);

            // Now set up the spacer
            Controls.Add(_scroll);

            _scroll.Location = new Point(0, 0);
            // Width and Height here are the size at construction time. OnResize applies the real
            // size later.
            _scroll.BackColor = this.BackColor;
            _scroll.Width = Width;
            _scroll.Height = Height;

            // Wire up events
            _scroll.onScrollable += new EventHandler(scroll_onScrollable);
            _scroll.offScrollable += new EventHandler(scroll_offScrollable);
            _scroll.onScrolling += new EventHandler(scroll_onScrolling);


            _scroll.AddControls(image1);
            // The labels are stacked in order by each label's Bottom, so changing a height above
            // moves every label below it.
            image1.Location = new Point(10 + 5, 10);
            image1.Width = _Logo.Width;
            image1.Height = _Logo.Height;
            image1.TabStop = false;
            image1.imageType = true;
            image1.image = _Logo;
            image1.BackColour = this.BackColor;


            _scroll.AddControls(label1);
            label1.Location = new Point(15, image1.Bottom + 5);
            label1.Width = Width - 20;
            label1.Height = SkinEngine.FixedScreenSizes.FontHeight;
            label1.TabStop = false;
            label1.Text = LanguageEngine.GetString("www.mscapers.com");
            label1.BackColour = this.BackColor;
            label1.Font = SkinEngine.BoldFont;

            _scroll.AddControls(label2);
            label2.Location = new Point(15, label1.Bottom + 5);
            label2.Width = Width - 20;
            label2.Height = SkinEngine.FixedScreenSizes.FontHeight;
            label2.TabStop = false;
            label2.Text = LanguageEngine.GetString("Powered by HP");
            label2.BackColour = this.BackColor;
            label2.Font = SkinEngine.BoldFont;

            _scroll.AddControls(label4);
            label4.Location = new Point(15, label2.Bottom + 5);
            label4.Width = Width - 20;
            label4.Height = SkinEngine.FixedScreenSizes.FontHeight;
            label4.TabStop = false;
            label4.Text = LanguageEngine.GetString("mscape player") + " " + version;
            label4.BackColour = this.BackColor;
            label4.Font = SkinEngine.BoldFont;

            _scroll.AddControls(label3);
            label3.Location = new Point(15, label4.Bottom + 5);
            label3.Width = Width - 25;
            label3.Height = SkinEngine.FixedScreenSizes.FontHeight * 3;
            label3.TabStop = false;
            label3.Text = LanguageEngine.GetString("Copyright");
            label3.BackColour = this.BackColor;
            label3.Font = SkinEngine.BoldFont;
        }

        /// <summary>
        /// A key is being pressed so check what it is
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void InfoScreen_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                    _scroll.scrollDown();
                    break;

                case Keys.Up:
                    _scroll.scrollUp();
                    break;

                default:
                    base.InfoScreen_KeyDown(sender, e);
                    break;
            }
        }


        /// <summary>
        /// Called when the screen is scrollable... i.e. more information than can fit on
        /// this bit of the player screen 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scroll_onScrollable(object sender, EventArgs e)
        {
            if (DisplayButtons != null)
                DisplayButtons(true);
        }

        /// <summary>
        /// Called when this screen is not scrollable (i.e. all information fits
        /// on to this bit of the player screen)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scroll_offScrollable(object sender, EventArgs e)
        {
            if (DisplayButtons != null)
            {
                DisplayButtons(false);
            }
        }

        /// <summary>
        /// Called when this screen is actually scrolling... so check scroll buttons aren't already 
        /// pressed down and that they actually need to be enabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scroll_onScrolling(object sender, EventArgs e)
        {
            if (EnableUpButton != null)
                EnableUpButton(true);
            if (EnableDownButton != null)
                EnableDownButton(true);
            // This assumes VScrollValue runs from 0 to 100 and treats those exact values as the
            // two ends.
            if (_scroll.VScrollValue == 0)
            {
                if (EnableUpButton != null)
                {
                    EnableUpButton(false);
                }
            }
            // Intermediate values leave both buttons enabled.
            if (_scroll.VScrollValue == 100)
            {
                if (EnableDownButton != null)
                {
                    EnableDownButton(false);
                }
            }
        }

        //resize controls to fit on the screen
        protected override void OnResize(EventArgs e)
        {
            _scroll.Width = Width;
            _scroll.Height = Height;

            label1.Width = Width - 20;
            label2.Width = Width - 20;
            // Label3 was created with width minus 25 but is resized to width minus 20 here.
            label3.Width = Width - 20;
            label4.Width = Width - 20;
            base.OnResize(e);
        }

        /// <summary>
        /// This returns the same value as Scrolling.
        /// </summary>
        public bool Scolling
        {
            get { return _scroll.Scrollable; }
        }

        public override bool Scrolling
        {
            get { return _scroll.Scrollable; }
        }
    }
}
