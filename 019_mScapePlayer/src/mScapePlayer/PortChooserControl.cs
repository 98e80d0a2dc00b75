/*
 * Provides a full-screen picker for the serial port a sensor uses, plus a static accessor that
 * creates one shared settings engine on first use. The control builds a list whose entry 0 is a
 * "Disabled" choice and whose later entries are the enumerated ports. It shows that list through a
 * fixed set of row slots laid out in OnResize. SelectedPortNumber maps the selection onto those
 * slots, scrolling through _topPort, and repaints what changed. Keys, bottom-bar buttons, the
 * player's soft keys and taps all lead to the same SoftOne/SoftTwo/SoftUp/SoftDown methods, which
 * move the selection, toggle a help page or raise OnOK.
 */
namespace mScapePlayer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using GartaFen.Core;
    using GartaFen.Player;
    
    /// <summary>
    /// Holds one SettingsAndConfigEngine for the whole process.
    /// </summary>
    public abstract class SettingsManager
    {
        private static SettingsAndConfigEngine _settingsAndConf;
        
        /// <summary>
        /// Creates the engine on the first call and returns that same instance on every later call.
        /// </summary>
        public static SettingsAndConfigEngine GetSettings()
        {
            if (_settingsAndConf == null)
            {
                _settingsAndConf = new SettingsAndConfigEngine();
            }
            return _settingsAndConf;
        }
    }

    /// <summary>
    /// Port chooser that draws its own list from two parts: _portsList holds the entries, and
    /// _portInfos holds the row slots on screen that show a window of them.
    /// </summary>
    public class PortChooserControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Entry 0 is always the "Disabled" item with port number 0, and entries from 1 on are the
        /// enumerated ports shifted up by one.
        /// </summary>
        private GartaFen.Player.PortInfo[] _portsList;
        private string _sensorName = "";
        /// <summary>
        /// One slot per visible row, rebuilt on each resize; a slot whose Port is -1 is blank and
        /// is neither drawn nor clickable.
        /// </summary>
        private List<PortListInfo> _portInfos = new List<PortListInfo>();
        /// <summary>
        /// Index into _portsList, not a COM number; SelectedPort turns it into the port number.
        /// </summary>
        private int _selectedPort = -1;
        private string _description = "";
        /// <summary>
        /// Starts true because the IgnoreInputs setter only acts on a change, so the constructor's
        /// assignment of false is what actually wires up the input handlers.
        /// </summary>
        private bool _ignoreInputs = true;
        private string _helpText = LanguageEngine.GetString("HelpText");
        private Bitmap _backGround;
        private Bitmap _selectedBar;
        private Rectangle _descRect;
        private Rectangle _descTextRect;
        private Rectangle _listRect;
        private BottomBar _bottomBar;
        private Font _selectedFont;
        private bool _helpMode = false;
        /// <summary>
        /// Index in _portsList of the entry shown in the first row slot, that is, how far the list
        /// is scrolled.
        /// </summary>
        private int _topPort;



        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PortChooserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "PortChooserControl";
            this.Size = new System.Drawing.Size(98, 77);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// While the constructor runs, no row slots exist yet, so UpdatePortNames leaves the
        /// selection at 0 until the first resize builds the rows.
        /// </summary>
        public PortChooserControl()
        {
            this.Font = SkinEngine.NormalFont;
            this._selectedFont = SkinEngine.BoldFont;
            this.BackColor = Color.Black;
            this._bottomBar = new BottomBar();
            base.Controls.Add(this._bottomBar);
            this._bottomBar.Dock = DockStyle.Bottom;
            this._bottomBar.BarState = BottomBar.BottomBarStates.OKAndHelp;
            // Subscribes the key, bottom-bar and player soft-key handlers (see IgnoreInputs).
            this.IgnoreInputs = false;
            this.UpdatePortNames();
            InitializeComponent();
            _topPort = 0;
        }

        /// <summary>
        /// Setting IgnoreInputs first removes this control's handlers from the player's soft-key
        /// events, so those events stop calling into a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.IgnoreInputs = true;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void _bottomBar_onOKButton(object sender, EventArgs e)
        {
            this.SoftOnePressed();
        }

        private void _bottomBar_onHelpButton(object sender, EventArgs e)
        {
            this.SoftTwoPressed();
        }

        private void _bottomBar_onUpButton(object sender, EventArgs e)
        {
            this.SoftUpPressed();
        }

        private void _bottomBar_onDownButton(object sender, EventArgs e)
        {
            this.SoftDownPressed();
        }

        /// <summary>
        /// Back is treated like OK: in help mode it closes the help page, otherwise it confirms the
        /// choice.
        /// </summary>
        private void _bottomBar_onBackButton(object sender, EventArgs e)
        {
            this.SoftOnePressed();
        }

        /// <summary>
        /// Attached to KeyDown of both this control and the bottom bar, so keys work whichever of
        /// them has focus.
        /// </summary>
        private void PortChooserControl_KeyPress(object sender, KeyEventArgs e)
        {
            
            bool handled = false;
            switch (e.KeyData)
            {
                // Escape is only logged and consumed; it changes nothing.
                case Keys.Escape:
                    Tracer.Information("Back button pressed", new object[0]);
                    handled = true;
                    break;

                case Keys.F1:
                    Tracer.Information("Soft 1 pressed", new object[0]);
                    handled = true;
                    this.SoftOnePressed();
                    break;

                case Keys.F2:
                    Tracer.Information("Soft 2 pressed", new object[0]);
                    handled = true;
                    this.SoftTwoPressed();
                    break;

                case Keys.Up:
                    Tracer.Information("Up pressed", new object[0]);
                    handled = true;
                    this.SoftUpPressed();
                    break;

                case Keys.Return:
                    Tracer.Information("Enter pressed", new object[0]);
                    handled = true;
                    this.SoftOnePressed();
                    break;

                case Keys.Down:
                    Tracer.Information("Down pressed", new object[0]);
                    handled = true;
                    this.SoftDownPressed();
                    break;
            }
            // Marking the key handled stops further processing of keys this chooser uses.
            if (handled)
            {
                e.Handled = true;
           
            }
        }

        /// <summary>
        /// Re-enumerates the ports and rebuilds _portsList, then clears every row slot to -1 so
        /// that slots beyond a shorter new list stay blank. The setter refills the rest.
        /// </summary>
        private void UpdatePortNames()
        {
            GartaFen.Player.PortInfo[] tempPorts = GartaFen.Player.ComPortEnum.EnumPortsByDriver();
            this._portsList = new GartaFen.Player.PortInfo[tempPorts.Length + 1];
            // The "Disabled" entry has port number 0, which is the value SelectedPort reports when
            // it is chosen.
            this._portsList[0] = new GartaFen.Player.PortInfo(0, LanguageEngine.GetString("Disabled"), LanguageEngine.GetString("Disabled"));
            for (int i = 1; i < this._portsList.Length; i++)
            {
                this._portsList[i] = tempPorts[i - 1];
            }
            this._bottomBar.TopLine = "";
            foreach (PortListInfo pli in this._portInfos)
            {
                pli.Port = -1;
            }
            // Keeps the old selection if it still exists, otherwise moves to the last entry; for
            // example, if index 4 was selected and now there are two ports (length 3), the
            // selection becomes 2. A starting -1 is raised to 0 by the setter.
            this.SelectedPortNumber = Math.Min(this._selectedPort, this._portsList.Length - 1);
            this.Invalidate(this._listRect);

            
        }

        /// <summary>
        /// The port list is re-read on every focus gain, so ports that appeared or vanished since
        /// the last visit show up correctly.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            FullScreenHelper.HideTaskBar(false);
            FullScreenHelper.ShowSIPButton(null, false);

            this.UpdatePortNames();
            mScapePlayer.DontHideTaskBar();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Taps only select in list mode, and only on row slots that hold an entry; in help mode
        /// they are ignored.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Point clicked = new Point(e.X, e.Y);
            if (!this._helpMode)
            {
                if (this._listRect.Contains(clicked))
                {
                    foreach (PortListInfo pli in this._portInfos)
                    {
                        if (pli.Space.Contains(clicked) && (pli.Port >= 0))
                        {
                            this.SelectedPortNumber = pli.Port;
                        }
                    }
                }
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Raised by SoftOnePressed outside help mode; it is called without a null check, so a
        /// handler must be attached before OK, Enter or F1 can be used.
        /// </summary>
        public event EventHandler OnOK;

        /// <summary>
        /// Lays out three bands from top to bottom: the wrapped description, the list area, and the
        /// bottom bar's height reserved at the foot.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // The description's height depends on how many lines it wraps to at the current width,
            // so the layout must be redone when the text or width changes.
            string[] descString = SkinEngine.SplitStringIntoLines(this._description, SkinEngine.NormalFont, this.Width - (SkinEngine.FixedScreenSizes.Leftborder * 2), base.CreateGraphics());
            this._descRect = new Rectangle(0, 0, this.Width, SkinEngine.FixedScreenSizes.FontHeight * descString.Length);
            this._descTextRect = new Rectangle(SkinEngine.FixedScreenSizes.Leftborder, 0, this.Width - (2 * SkinEngine.FixedScreenSizes.Leftborder), SkinEngine.FixedScreenSizes.FontHeight * descString.Length);
            this._listRect = new Rectangle(0, this._descRect.Bottom, this.Width, (this.Height - SkinEngine.FixedScreenSizes.BottomBar) - this._descRect.Bottom);
            // Rows are 1.2 font heights tall, truncated; with FontHeight 20 a row is 24 pixels.
            int fontHeight = (int)(SkinEngine.FixedScreenSizes.FontHeight * 1.2);
            int restOfListHeight = this._listRect.Height;
            // Row slots are rebuilt only when the list area is taller than one row, otherwise the
            // previous slots are kept.
            if (restOfListHeight > fontHeight)
            {
                this._portInfos.Clear();
                this._portInfos.Capacity = (restOfListHeight / SkinEngine.FixedScreenSizes.BottomBar) + 1;
                // A row is added while more than three quarters of a row still fits, so the last
                // row may be cut off at the bottom by up to a quarter. For example, with a
                // 100-pixel list and 24-pixel rows, the remaining heights are 100, 76, 52 and 28,
                // which gives four rows; the loop stops at 4.
                for (; restOfListHeight > (fontHeight * 0.75); restOfListHeight -= fontHeight)
                {
                    // The top of each row is the list top plus the height already used; the row is
                    // inset by Leftborder on the left only.
                    Rectangle rec = new Rectangle(SkinEngine.FixedScreenSizes.Leftborder, (this._descRect.Bottom + this._listRect.Height) - restOfListHeight, this.Width - SkinEngine.FixedScreenSizes.Leftborder, fontHeight);
                    PortListInfo pli = new PortListInfo(rec);
                    this._portInfos.Add(pli);
                }
                // Reapplies the selection so the new, empty slots get their entries and the scroll
                // offset fits the new row count.
                this.SelectedPortNumber = this._selectedPort;
            }
            base.OnResize(e);
        }

        /// <summary>
        /// Draws everything, background included, because OnPaintBackground does nothing.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            SolidBrush brush = new SolidBrush(Color.Black);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // The help page covers everything above the bottom bar. The wrapped help lines are
            // drawn one line height apart, starting two line heights below the bold heading's row.
            if (this._helpMode)
            {
                brush.Color = Color.FromArgb(0xcf, 0xdf, 0xe5);
                g.FillRectangle(brush, 0, 0, this.Width, this.Height - SkinEngine.FixedScreenSizes.BottomBar);
                brush.Color = Color.Black;
                string[] stringArray = SkinEngine.SplitStringIntoLines(this._helpText, this.Font, this.Width - (2 * SkinEngine.FixedScreenSizes.Leftborder), g);
                int lineHeight = (int)g.MeasureString(stringArray[0], this.Font).Height;
                g.DrawString(LanguageEngine.GetString("GPS Help:"), this._selectedFont, brush, (float)SkinEngine.FixedScreenSizes.Leftborder, (float)lineHeight);
                // yLocation grows before each draw, so the first help line is at Leftborder plus
                // two line heights.
                int yLocation = SkinEngine.FixedScreenSizes.Leftborder + lineHeight;
                for (int i = 0; i < stringArray.Length; i++)
                {
                    yLocation += lineHeight;
                    g.DrawString(stringArray[i], this.Font, brush, (float)SkinEngine.FixedScreenSizes.Leftborder, (float)yLocation);
                }
            }
            else
            {
                brush.Color = Color.White;
                g.FillRectangle(brush, this._descRect);


                // The skin bitmaps are fetched on first paint and then reused; the background is
                // stretched to fill the whole list area.
                if (this._backGround == null)
                {
                    this._backGround = SkinEngine.PortSelectBackGround;
                }
                g.DrawImage(this._backGround, this._listRect, 0, 0, this._backGround.Width, this._backGround.Height, GraphicsUnit.Pixel, new System.Drawing.Imaging.ImageAttributes());

                brush.Color = Color.Black;
                g.DrawString(this._description, base.Font, brush, this._descTextRect);

                for (int i = 0; i < this._portInfos.Count; i++)
                {
                    if (this._portInfos[i].Port >= 0)
                    {
                        if (this._portInfos[i].Selected)
                        {
                            if (this._selectedBar == null)
                            {
                                this._selectedBar = SkinEngine.PortSelectBar;
                            }
                            // A slot is Leftborder narrower than the control, so its copy is
                            // widened to let the highlight bar reach the right edge while the text
                            // stays inset.
                            Rectangle recToDraw = this._portInfos[i].Space;
                            recToDraw.Width = this.Width;
                            g.DrawImage(this._selectedBar, recToDraw, 0, 0, this._selectedBar.Width, this._selectedBar.Height, GraphicsUnit.Pixel, new System.Drawing.Imaging.ImageAttributes());
                            // The label shows the list index, not the COM number, followed by the
                            // friendly name, for example "0: Disabled".
                            g.DrawString(this._portInfos[i].Port + ": " + this._portsList[this._portInfos[i].Port].FriendlyName, this._selectedFont, brush, this._portInfos[i].Space);

                        }
                        else
                        {

                            g.DrawString(this._portInfos[i].Port + ": " + this._portsList[this._portInfos[i].Port].FriendlyName, this.Font, brush, this._portInfos[i].Space);
                        }
                    }
                }
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Left empty so the base class paints no background; OnPaint fills the areas itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        public string SensorName
        {
            get
            {
                return this._sensorName;
            }
            set
            {
                this._sensorName = value;
                // The localized format string gets the sensor name as its first argument. The text
                // is only measured for wrapping in OnResize, so the description band's height
                // follows the text present at the last resize.
                this._description = String.Format(LanguageEngine.GetString("port select"), value);
            }
        }

        /// <summary>
        /// The COM number of the selected entry (0 for "Disabled"); SelectedPortNumber is its
        /// place in the list.
        /// </summary>
        public int SelectedPort
        {
            get { return this._portsList[this._selectedPort].PortNumber; }
        }

        /// <summary>
        /// Setting this scrolls the list, assigns entries to the row slots and invalidates only
        /// what needs repainting. OnResize and UpdatePortNames also use it to refill slots when the
        /// index has not changed.
        /// </summary>
        public int SelectedPortNumber
        {
            get
            {
                return this._selectedPort;
            }
            set
            {
                // Before any rows exist, the selection is forced to 0 and nothing else is updated.
                if (this._portInfos.Count == 0)
                {
                    this._selectedPort = 0;
                    return;
                }
                if (value < 0)
                {
                    value = 0;
                }
                bool changed = false;
                // Both branches leave _topPort equal to max(0, value - rows + 1), so a selection
                // past the visible rows sits in the last row. For example, with 4 rows, selecting
                // 5 gives _topPort 2 (entries 2 to 5 shown), and selecting 3 afterwards gives 0.
                if ((value >= this._portInfos.Count) || (((this._portInfos.Count - value) <= this._topPort) && ((this._portInfos.Count - value) >= 0)))
                {
                    this._topPort = Math.Max(0, value - this._portInfos.Count + 1);
                    changed = true;
                }
                else
                {
                    if (this._topPort != 0)
                    {
                        changed = true;
                    }
                    this._topPort = 0;
                }
                
                // The partial repaint below never invalidates the last row slot for the old
                // selection. Moving up from index rows-1 is therefore flagged for a full list
                // repaint, so the old highlight is cleared.
                if ((this._selectedPort == (this._portInfos.Count - 1)) && (value == (this._selectedPort - 1)))
                {
                    changed = true; 
                }


                // Only slots with an entry behind them are assigned; slots past the end of the
                // list keep the -1 that UpdatePortNames or OnResize gave them.
                for (int i = 0; ((i + this._topPort) < this._portsList.Length) && (i < this._portInfos.Count); i++)
                {
                    this._portInfos[i].Port = i + this._topPort;
                    if ((i + this._topPort) == value)
                    {
                        this._portInfos[i].Selected = true;
                    }
                    else
                    {
                        this._portInfos[i].Selected = false;
                    }
                }
                // Up is enabled whenever some entry lies above the new selection.
                if (value > 0)
                {
                    this._bottomBar.UpEnabled = true;
                }
                else
                {
                    this._bottomBar.UpEnabled = false;
                }
                if (value < (this._portsList.Length))
                {
                    this._bottomBar.DownEnabled = true;
                }
                else
                {
                    this._bottomBar.DownEnabled = false;
                }
                // Without scrolling, _topPort is 0 in the branch after this one, so a list index
                // equals its row index. In that case only the new and old rows are invalidated
                // instead of the whole list.
                if (changed)
                {
                    this.Invalidate(this._listRect);
                }
                else if (this._portInfos.Count > (value + this._topPort) && (this._portInfos.Count > this._selectedPort + this._topPort))
                {

                    if ((this._topPort + value) >= 0 && ((this._topPort + value) < this._portInfos.Count))
                    {
                        this.Invalidate(this._portInfos[value + this._topPort].Space);
                    }
                    if ((this._selectedPort + this._topPort) >= 0 && ((this._selectedPort + this._topPort) < (this._portInfos.Count - 1)))
                    {
                        this.Invalidate(this._portInfos[this._selectedPort + this._topPort].Space);
                    }
                }
                // The old value is stored only now because the repaint checks above need both the
                // old and new selection.
                this._selectedPort = value;
            }
        }

        /// <summary>
        /// Turns all input wiring on or off: the bottom-bar buttons, KeyDown on this control and on
        /// the bar, and the player's two soft-key events. Nothing happens if the value is
        /// unchanged, so repeated sets never attach the same handlers twice.
        /// </summary>
        public bool IgnoreInputs
        {
            get
            {
                return this._ignoreInputs;
            }
            set
            {
                if (this._ignoreInputs != value)
                {
                    this._ignoreInputs = value;
                    //renable or disable keypress catch events
                    try
                    {
                        if (this._ignoreInputs)
                        {
                            this._bottomBar.onBackButton -= new EventHandler(this._bottomBar_onBackButton);
                            this._bottomBar.onUpButton -= new EventHandler(this._bottomBar_onUpButton);
                            this._bottomBar.onDownButton -= new EventHandler(this._bottomBar_onDownButton);
                            this._bottomBar.onHelpButton -= new EventHandler(this._bottomBar_onHelpButton);
                            this._bottomBar.onOKButton -= new EventHandler(this._bottomBar_onOKButton);
                            this.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.PortChooserControl_KeyPress);
                            this._bottomBar.KeyDown -= new KeyEventHandler(this.PortChooserControl_KeyPress);


                            // These handlers sit on the player object, which may outlive this
                            // control, so they must be removed before disposal.
                            mScapePlayer.ThePlayer.SoftOnePressed -= new KeyEventHandler(this.PortChooserControl_KeyPress);
                            mScapePlayer.ThePlayer.SoftTwoPressed -= new KeyEventHandler(this.PortChooserControl_KeyPress);
                        }
                        else
                        {
                            this._bottomBar.onBackButton += new EventHandler(this._bottomBar_onBackButton);
                            this._bottomBar.onUpButton += new EventHandler(this._bottomBar_onUpButton);
                            this._bottomBar.onDownButton += new EventHandler(this._bottomBar_onDownButton);
                            this._bottomBar.onHelpButton += new EventHandler(this._bottomBar_onHelpButton);
                            this._bottomBar.onOKButton += new EventHandler(this._bottomBar_onOKButton);
                            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PortChooserControl_KeyPress);
                            this._bottomBar.KeyDown += new KeyEventHandler(this.PortChooserControl_KeyPress);


                            mScapePlayer.ThePlayer.SoftOnePressed += new KeyEventHandler(this.PortChooserControl_KeyPress);
                            mScapePlayer.ThePlayer.SoftTwoPressed += new KeyEventHandler(this.PortChooserControl_KeyPress);
                        }
                    }

                    catch (Exception e)
                    {
                        // A failure while attaching or removing handlers is logged and not
                        // rethrown, so the flag may already hold the new value even if not all
                        // wiring changed.
                        Tracer.Error("Error in disabling the inputs in the port chooser:" + e, new object[0]);

                    }
                }
            }
        }

        /// <summary>
        /// One on-screen row: a fixed rectangle from layout, the index of the _portsList entry it
        /// shows (-1 when blank), and whether it is highlighted.
        /// </summary>
        private class PortListInfo
        {
            private bool _selected;
            private int _port = -1;
            private Rectangle _space = new Rectangle();

            public PortListInfo(Rectangle space)
            {
                this._space = space;
            }

            public Rectangle Space
            {
                get
                {
                    return this._space;
                }
            }

            public int Port
            {
                get
                {
                    return this._port;
                }
                set
                {
                    this._port = value;
                }
            }

            public bool Selected
            {
                get
                {
                    return this._selected;
                }
                set
                {
                    this._selected = value;
                }
            }
        }

        /// <summary>
        /// This is the OK/confirm action outside help mode and the "leave help" action inside it.
        /// </summary>
        public void SoftOnePressed()
        {
            if (!this._helpMode)
            {
                this.OnOK(this, EventArgs.Empty);
            }
            else
            {
                // Leaving help restores the OK/Help bar and re-reads the ports before the full
                // repaint.
                this._helpMode = false;
                this._bottomBar.BarState = BottomBar.BottomBarStates.OKAndHelp;
                this.UpdatePortNames();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Does nothing while help is already shown; the bar switches to Back only, and Back leads
        /// to SoftOnePressed, which closes help.
        /// </summary>
        public void SoftTwoPressed()
        {
            if (!this._helpMode)
            {
                this._helpMode = true;
                this._bottomBar.BarState = BottomBar.BottomBarStates.BackOnly;
                this._bottomBar.TopLine = "";

                this.Invalidate();
            }
        }

        /// <summary>
        /// Stops at entry 0. Focus is taken back so later key presses reach this control's KeyDown
        /// after a bottom-bar button was tapped.
        /// </summary>
        public void SoftUpPressed()
        {
            if (this._selectedPort > 0)
            {
                this.SelectedPortNumber--;
            }
            this.Focus();
        }

        /// <summary>
        /// Stops at the last entry of _portsList; focus is taken back for the same reason as in
        /// SoftUpPressed.
        /// </summary>
        public void SoftDownPressed()
        {
            if (this._selectedPort != (this._portsList.Length - 1))
            {
                this.SelectedPortNumber++;
            }
            this.Focus();
        }
    }
}
