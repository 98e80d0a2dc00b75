using System.Text;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;
using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
    /// <summary>
    /// Displays what 'buttons' are present on the current mediascape
    /// </summary>
    public class ButtonsInfoScreen : BaseInfoScreen
    {
        private bool _inUse;
        public override bool InUse
        {
            get { return _inUse; }
            set { _inUse = value; }
        }
        public override bool Scrolling
        {
            get{ return false;}
        }

        /// <summary>
        /// Checks whether 'buttons' are present... if they are puts them onto the screen
        /// otherwise says it has no 'buttons'
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            SolidBrush brush = new SolidBrush(Color.Black);

            // If the font height for the buttons is larger than the font height
            // for the rest of the screen then we need to use that value to work out
            // our offsets for the message.
            int fontHeight = (int)g.MeasureString(LanguageEngine.GetString("Button Help"), Font).Height + 2;

            // Start the descriptions one line down from the top of the screen
            Rectangle rect = ClientRectangle;
            // The first line is left empty, and the button rows start one line down.
            rect.Y += fontHeight;
            rect.Height -= fontHeight;

            string butName = null;
            // Check whether we actually have 'Buttons' associated with the current mediascape
            if (PlayerObjectAccess.ButtonsRegistered)
            {
                // Draw each button Description
                foreach (PlayerObjectAccess.ButtonDescription button in ThePlayer.ButtonDescriptions)
                {

                    if (ThePlayer.IsTouchScreen == false)
                    {
                        // On keypad devices each position is labelled with its numeric key: 2, 8,
                        // 4, 6 and 5.
                        switch ((PlayerObjectAccess.ButtonPosition)button.Position)
                        {
                            case PlayerObjectAccess.ButtonPosition.Up:
                                butName = "2 (" + LanguageEngine.GetString("Up") + ")";
                                break;
                            case PlayerObjectAccess.ButtonPosition.Down:
                                butName = "8 (" + LanguageEngine.GetString("Down") + ")";
                                break;

                            case PlayerObjectAccess.ButtonPosition.Left:
                                butName = "4 (" + LanguageEngine.GetString("Left") + ")";
                                break;

                            case PlayerObjectAccess.ButtonPosition.Right:
                                butName = "6 (" + LanguageEngine.GetString("Right") + ")";
                                break;

                            case PlayerObjectAccess.ButtonPosition.Centre:
                                butName = "5 (" + LanguageEngine.GetString("Centre") + ")";
                                break;
                        }
                    }
                    else
                    {
                        // On touch screens the name of the enum value is used as the lookup key
                        // for the language engine.
                        butName = LanguageEngine.GetString(((PlayerObjectAccess.ButtonPosition)button.Position).ToString());
                    }

                    if (button.Description == "")
                    {
                        g.DrawString(string.Format("  {0}: {1}",
                                                    butName,
                                                    LanguageEngine.GetString("No Description")),
                                                    this.Font,
                                                    brush,
                                                    rect);
                    }
                    else
                    {
                        g.DrawString(string.Format("  {0}: {1}",
                                                    butName,
                                                    button.Description),
                                                    this.Font,
                                                    brush,
                                                    rect);
                    }

                    // Each row narrows the remaining rectangle, so rows that overflow are clipped
                    // at the bottom.
                    rect.Y += fontHeight;
                    rect.Height -= fontHeight;

                }
            }
            else //otherwise tell the user
            {                
                g.DrawString(LanguageEngine.GetString("This mediascape does not use buttons"), Font, brush, rect);                
            }           

            base.OnPaint(e);
        }
    }
}
