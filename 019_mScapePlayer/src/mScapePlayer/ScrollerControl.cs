/*
 * Hosts a list of ICustomControl items and paints each visible one into an off-screen bitmap,
 * forwards mouse and key input to them, and scrolls them by moving their Location. OnResize drives
 * the layout cycle: the items resize, CheckAutoScrollable measures the content height and decides
 * whether a slider strip _sliderWidth pixels wide is needed on the right, and MoveSlider then
 * places the slider thumb and shifts every item. The scroll position is a percentage from 0 to
 * 100, set through VScrollValue by mouse on the strip, the scroll methods, or tab navigation that
 * brings a newly focused item into view. Items must be registered with AddControls so their focus
 * and repaint events reach this control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace mScapePlayer
{
    /// <summary>
    /// A basic UserControl which will automatically add the scroll bar on the right hand side whenever it is resized and
    /// there is more than one uiLine of text
    /// </summary>
    public class ScrollerControl : System.Windows.Forms.UserControl
    {
        #region Variables
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set to true by CheckAutoScrollable when the content is taller than the control; OnResize
        /// clears it before each recomputation.
        /// </summary>
        bool _scrollable;
        
        /// <summary>
        /// onScrollable or offScrollable is raised on every CheckAutoScrollable call, matching the
        /// current _scrollable state.
        /// </summary>
        public event System.EventHandler onScrollable;
        public event EventHandler offScrollable;
        
        /// <summary>
        /// Raised by every MoveSlider call while scrollable, including repeats of the same value.
        /// </summary>
        public event System.EventHandler onScrolling;
        
        /// <summary>
        /// Thumb rectangle; its Y is an offset within the strip, and OnPaint adds
        /// _MainRectangle.Top to it when drawing into the strip buffer.
        /// </summary>
        Rectangle _sliderRect;
        /// <summary>
        /// Strip background in strip-local coordinates (X is 0), which is why the mouse handlers
        /// subtract _MainRectangle.Right from e.X before testing it.
        /// </summary>
        Rectangle _sliderBackRect;
        /// <summary>
        /// Content area: the full client size, narrowed by _sliderWidth on the right when
        /// scrollable.
        /// </summary>
        Rectangle _MainRectangle;
        /// <summary>
        /// Where the strip buffer is copied onto the control, directly to the right of the content
        /// area.
        /// </summary>
        Rectangle _SliderBufferRect;

        /// <summary>
        /// Strip width in pixels, chosen from the DPI scale in the constructor.
        /// </summary>
        int _sliderWidth;        
        /// <summary>
        /// Thumb height, shrunk in proportion to how far the content exceeds the visible height.
        /// </summary>
        int _sliderSize;
        /// <summary>
        /// Half the thumb height, kept off both ends of the strip so the thumb centre follows the
        /// pointer.
        /// </summary>
        int _border;
        int _sideBorder;
        /// <summary>
        /// Current scroll percentage, always clamped to 0..100 by VScrollValue.
        /// </summary>
        int _preVScrollVal;
        /// <summary>
        /// Step used by scrollUp and scrollDown, as a percentage.
        /// </summary>
        int ScrollValue = 0;
        /// <summary>
        /// Tab index range that SelectUpControl and SelectDownControl walk; UpdateTabIndex only
        /// ever widens it.
        /// </summary>
        int MaxTabIndex = 0;
        int MinTabIndex = 0;
        /// <summary>
        /// Bottom edge of the lowest item, i.e. the total content height.
        /// </summary>
        int FullScreenSize;
        /// <summary>
        /// Pixels hidden below the view; a scroll value of 100 shifts the items up by this amount.
        /// </summary>
        int ScreenScrollerDiff;
        /// <summary>
        /// Y of the first child control when the layout was measured, taken as the item position at
        /// scroll 0.
        /// </summary>
        int referenceY;      

        /// <summary>
        /// Off-screen content bitmap, created lazily at the control size and dropped on resize so
        /// it is rebuilt at the new size.
        /// </summary>
        Bitmap FullScreen;
        Bitmap slider;
        Bitmap sliderBack;
        Bitmap SliderBuffer;
        
        private ICustomControl _controlOnFocus = null;

        #endregion        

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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }

        public ICustomControl ControlOnFocus
        {
            get{ return this._controlOnFocus;}
            set
            {
                // Only a different item loses focus; assigning the current item again leaves its
                // Focused flag as it is.
                if (this._controlOnFocus != null && this._controlOnFocus != value)
                {
                    this._controlOnFocus.Focused = false;
                }
                this._controlOnFocus = value;
            }
        }

        /// <summary>
        /// Sets scroller to the right position. Scroller position = 100 * DisplayPage / ScreenHeight
        /// </summary>
        public int VScrollValue
        {
            get { return this._preVScrollVal; }
            // Out-of-range values are clamped before moving, e.g. 130 becomes 100 and -10 becomes
            // 0. The value is stored even when not scrollable, but MoveSlider then does nothing.
            set
            {
                if (value > 100)
                {
                    value = 100;
                }
                if (value < 0)
                {
                    value = 0;
                }
                this._preVScrollVal = value;
                MoveSlider(value);
            }
        }

        public bool Scrollable
        {
            get { return this._scrollable; }
        }

        /// <summary>
        /// Cleared while the mouse is pressed on the strip so dragging moves only the thumb;
        /// OnMouseUp sets it again and reapplies the value so the items catch up.
        /// </summary>
        bool updateControls = true;

        System.Collections.ArrayList ControlCollections = new System.Collections.ArrayList();
        /// <summary>
        /// Tab index of the focused item; at -1, SelectDownControl starts its search from index 0.
        /// </summary>
        public int tabOrder = -1;
        public System.Collections.ArrayList LabelString1 = new System.Collections.ArrayList();

        public ScrollerControl()
        {
            
            #region DPI Scaling

            // Large DPI gets a 15-pixel strip, and every other scale gets 10.
            switch (SkinEngine.ScreenDetails.Scale)
            {
                case SkinEngine.DpiScaleFactor.Large:
                    this._sliderWidth = 15;                   
                    break;
                case SkinEngine.DpiScaleFactor.Medium:
                    this._sliderWidth = 10;                    
                    break;
                case SkinEngine.DpiScaleFactor.Small:
                    this._sliderWidth = 10;                   
                    break;
                default:
                    this._sliderWidth = 10;                    
                    break;

            }
            #endregion
        }

        /// <summary>
        /// When the content is more than twice the height, the step is the share of the content one
        /// screen shows, e.g. height 200 and content 800 give 25; shorter content gets a 50 step.
        /// </summary>
        void determineScrollValue()
        {
            if (FullScreenSize / 2 > Height)
            {
                ScrollValue = 100 * this.Height / FullScreenSize;
            }
            else
            {
                ScrollValue = 50;
            }
        }
       
        /// <summary>
        /// Rebuilds scroll geometry from the items. Worked example: height 200 and content 500 give
        /// ScreenScrollerDiff 300, transDiff 100*300/500 = 60, thumb 200 - 200*60/100 = 80, and
        /// _border 40.
        /// </summary>
        public void CheckAutoScrollable()
        {
            this._sliderSize = this.Height;

            int LargestCeilingYLocation = 0;
            int LastCeilingYHeight = 0;

            foreach (ICustomControl c in ControlCollections)
            {
                // Picks the item with the largest top Y, breaking ties by the taller height; its
                // bottom edge becomes FullScreenSize.
                if (c.Location.Y > LargestCeilingYLocation || (c.Location.Y == LargestCeilingYLocation && c.Height > LastCeilingYHeight))
                {
                    LargestCeilingYLocation = c.Location.Y;
                    LastCeilingYHeight = c.Height;
                }
            }
            this.FullScreenSize = LargestCeilingYLocation + LastCeilingYHeight;

            if (this.Controls.Count > 0)
            {
                // referenceY comes from this.Controls, not from ControlCollections, and keeps its
                // old value when there are no child controls.
                this.referenceY = this.Controls[0].Location.Y;
            }
            _MainRectangle = new Rectangle(0, 0, this.Width, this.Height);
            if (this.FullScreenSize > this.Height)
            {
                determineScrollValue();
                this.ScreenScrollerDiff = this.FullScreenSize - this.Height;
                int transDiff = 100 * (this.ScreenScrollerDiff) / FullScreenSize;

                this._sliderSize -= (this._sliderSize * transDiff) / 100;
                this._scrollable = true;
                this._border = this._sliderSize / 2;
                this._sideBorder = this._border + 10;
            }
            if (this._scrollable)
            {
                // Raised on every call while scrollable, not only on a change from non-scrollable.
                if (this.onScrollable!= null)this.onScrollable(this, EventArgs.Empty);

                // these get the images from the current skin
                this.slider = SkinEngine.ScrollerImage;
                this.sliderBack = SkinEngine.ScrollerBack;
                
                this._MainRectangle = new Rectangle(0, 0, this.Width - _sliderWidth, this.Height);
                this._sliderBackRect = new Rectangle(0, this._MainRectangle.Top, _sliderWidth, this._MainRectangle.Height);
                this._SliderBufferRect = new Rectangle(this._MainRectangle.Right, this._MainRectangle.Top, this._sliderWidth, this._MainRectangle.Height);
                
                // Resets only the stored value; the items are not moved here, and OnResize's
                // following MoveSlider realigns them to referenceY.
                _preVScrollVal = 0;
            }
            else
            {
                if (this.offScrollable != null) this.offScrollable(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Shifts every item vertically by diffToAdd pixels.
        /// </summary>
        void moveControlsBack(int diffToAdd)
        {
            foreach (ICustomControl c in ControlCollections)
            {
                c.Location = new Point(c.Location.X, c.Location.Y + diffToAdd);
            }
        }

        /// <summary>
        /// Thumb Y is (height - 2*border) * value / 100, e.g. 200, 40 and 50 give 60. The items are
        /// shifted together by the gap between the first item's target Y (referenceY minus the
        /// scrolled pixels) and its current Y, which keeps their relative layout.
        /// ControlCollections must hold at least one item when updateControls is true.
        /// </summary>
        void MoveSlider(int newValue)
        {
            if (this._scrollable)
            {
                this._sliderRect = new Rectangle(this._MainRectangle.Right, (this._MainRectangle.Height - 2 * _border) * newValue / 100, _sliderWidth, _sliderSize);
                if (this.updateControls)
                {                  
                    int moveDiff = ScreenScrollerDiff * newValue / 100;  
                    ICustomControl firstc = this.ControlCollections[0] as ICustomControl;
                    // Example: ScreenScrollerDiff 300 at value 50 gives moveDiff 150; with
                    // referenceY 0 and the first item at -30, every item moves by -120.
                    int totalDiff = referenceY - moveDiff - firstc.Location.Y;                    
                    foreach (ICustomControl c in ControlCollections)
                    {
                        c.Location = new Point(c.Location.X, c.Location.Y + totalDiff);                       
                    }
                }

                if (this.onScrolling != null) this.onScrolling(this, EventArgs.Empty);

                // Both the content and the strip are repainted, because the thumb and the items
                // may both have moved.
                this.Invalidate(this._MainRectangle);
                this.Invalidate(this._SliderBufferRect);
            }
        }

        /// <summary>
        /// Focuses the first visible tab-stop item with the given index that can be brought into
        /// view; false tells the caller to try the next index.
        /// </summary>
        protected bool TabIndexChanged(int taborder)
        {
            foreach (ICustomControl c in ControlCollections)
            {
               if (taborder == c.TabIndex && c.TabStop && c.Visible)
                {
                    if (MoveControlToDisplayArea(c))
                    {
                        c.Focused = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true without scrolling when the item's top and bottom pixels both lie inside the
        /// content area; otherwise it scrolls so the item is at an edge.
        /// </summary>
        bool MoveControlToDisplayArea(ICustomControl c)
        {

            if (this._MainRectangle.Contains(c.Location.X, c.Location.Y))
            {
                if (this._MainRectangle.Contains(c.Location.X, c.Location.Y + c.Height - 1))
                {
                    return true;
                }
            }
            
                // A zero ScreenScrollerDiff means there is nothing to scroll, and it also guards
                // the divisions below.
                if (this.ScreenScrollerDiff == 0)
                {
                    return true;
                }
                ICustomControl firstc = this.ControlCollections[0] as ICustomControl;

                // Item above the view: the new offset is the current offset minus the hidden part.
                // Example: referenceY 0, first item at -150, target at -20 and diff 300 give 130,
                // i.e. 43%; MoveSlider then puts the target at 1.
                if (c.Location.Y < 0)
                {
                    int moveDiff = -c.Location.Y;
                    int totalDiff = referenceY - moveDiff - firstc.Location.Y;
                    int totalTrans = totalDiff * 100 / this.ScreenScrollerDiff;
                   
                    this.VScrollValue = totalTrans;
                    return true;
                }
                else if (c.Location.Y + c.Height > this._MainRectangle.Bottom)
                {
                    // Item below the view: the overflow is added to the current offset, e.g. first
                    // item at -150 and 20 pixels of overflow give 170 of 300, which integer
                    // division makes 56%.
                    int moveDiff = -(c.Location.Y + c.Height - this._MainRectangle.Bottom);
                    int totalDiff = referenceY - moveDiff - firstc.Location.Y;
                    int totalTrans = totalDiff * 100 / this.ScreenScrollerDiff;
                    this.VScrollValue = totalTrans;
                    return true;
                }
            
            return false;
        }

        /// <summary>
        /// Max and Min start at 0 and only widen, so MinTabIndex stays 0 unless an item has a
        /// negative index.
        /// </summary>
        void UpdateTabIndex()
        {
            foreach (ICustomControl c in ControlCollections)
            {
                if (MaxTabIndex < c.TabIndex)
                {
                    MaxTabIndex = c.TabIndex;
                }
                if (MinTabIndex > c.TabIndex)
                {
                    MinTabIndex = c.TabIndex;
                }
            }
        }

        #region Events
        private void _invalidate(object sender, EventArgs e)
        {
            this.Invalidate( this.ClientRectangle);  
        }

        /// <summary>
        /// Keys go only to the focused item; the host must wire this handler up itself.
        /// </summary>
        public void ScrollerControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (ControlOnFocus != null) ControlOnFocus.Control_KeyDown(sender, e);
        }

        /// <summary>
        /// Raised through onFocusUpdate; recording the tab index lets SelectUpControl and
        /// SelectDownControl continue from the item that is focused now.
        /// </summary>
        public void Onfocus_Update(object sender, EventArgs e)
        {
           //Very Important: changes the tab index 
           
            ICustomControl c = sender as ICustomControl;
            this.tabOrder = c.TabIndex;
            this.ControlOnFocus = c;
        }

        /// <summary>
        /// Paints in stages: the background and each visible item go into FullScreen, and the strip
        /// is drawn into SliderBuffer (background image, outline, thumb, outline). The strip is
        /// copied to the control, and FullScreen is copied last into the content area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {           
            if (FullScreen == null)
            {
                FullScreen = new System.Drawing.Bitmap(this.Width, this.Height);
            } Brush b = new SolidBrush(this.BackColor);
            Pen p = new Pen(Color.Black);           
            ImageAttributes ia = new ImageAttributes();
           
            Graphics FullScreenG = Graphics.FromImage(FullScreen);
            FullScreenG.FillRectangle(b, this._MainRectangle);

            foreach (ICustomControl c in ControlCollections)
            {
                if (c.Visible)
                {
                    c.OnPaint(FullScreen);
                }

            }
           
            
            Graphics g = e.Graphics;

            if (this._scrollable)
            {
                // The buffer is recreated only after OnResize has dropped it, so it always matches
                // the current strip size.
                if (this.SliderBuffer == null)
                {
                    this.SliderBuffer = new Bitmap(this._SliderBufferRect.Width, this._SliderBufferRect.Height);
                }


                Graphics SliderBufferG = Graphics.FromImage(SliderBuffer);
                SliderBufferG.Clear(this.BackColor);
                
                // Draw slider background
                
                SliderBufferG.DrawImage(sliderBack, _sliderBackRect, 0, 0, _sliderBackRect.Width, _sliderBackRect.Height
                                        , GraphicsUnit.Pixel, ia);
                SliderBufferG.DrawRectangle(p, _sliderBackRect);
                // Draw slide
                Rectangle nR = new Rectangle(0, this._MainRectangle.Top + this._sliderRect.Y, this._sliderRect.Width, this._sliderRect.Height);
                
                // The thumb is drawn at X 0 because the strip buffer has its own coordinates.
                SliderBufferG.DrawImage(slider, nR, 0, 0, nR.Width, nR.Height
                                          , GraphicsUnit.Pixel, ia);               
                
                SliderBufferG.DrawRectangle(p, nR);
                SliderBufferG.Dispose();

                g.DrawImage(SliderBuffer, this._SliderBufferRect, 0, 0, this._SliderBufferRect.Width, this._SliderBufferRect.Height
                                          , GraphicsUnit.Pixel, ia);

                
            }
            g.DrawImage(FullScreen, this._MainRectangle, 0, 0, _MainRectangle.Width, this._MainRectangle.Height                           
                         , GraphicsUnit.Pixel, ia);
            FullScreenG.Dispose();
            b.Dispose();
            p.Dispose();
            ia.Dispose();
            base.OnPaint(e);

        }

        /// <summary>
        /// Left empty so the background is not erased before OnPaint, which covers the whole area
        /// from its buffers; this avoids flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
         
        }

        /// <summary>
        /// Maps the pointer Y to a percentage, with the border removed at both ends, e.g. height
        /// 200, border 40 and Y 100 give 100*60/120 = 50. Only a jump of more than 5 points moves
        /// the thumb. The height guard prevents a zero or negative divisor. Afterwards, visible
        /// tab-stop items under the point receive the press in control coordinates.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {           
            if (this._scrollable)
            {
                this.updateControls = false;                
                if (this._sliderBackRect.Contains(e.X - _MainRectangle.Right, e.Y) && this._MainRectangle.Height > 2 * _border)
                {
                    int newValue = (int)(100f * ((float)(e.Y - _MainRectangle.Top) - (float)this._border) / ((float)(this._MainRectangle.Height) - (float)(2 * _border)));

                    if (Math.Abs(newValue - this._preVScrollVal) > 5)
                    {
                        this.VScrollValue = newValue;
                    }
                    else
                    {
                        this.Invalidate(this._sliderRect);
                    }
                }
            }
            foreach (ICustomControl c in this.ControlCollections)
            {
                if (c.Visible && c.TabStop)
                {
                    if (c.ClientRectangle.Contains(e.X, e.Y))
                    {                       
                        c.OnMouseDown(e);
                    }
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Uses the same mapping as OnMouseDown on every move over the strip, pressed or not; the
        /// items follow only while updateControls is true.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
          
            if (this._scrollable)
            {
                if (this._sliderBackRect.Contains(e.X - _MainRectangle.Right, e.Y) && this._MainRectangle.Height > 2 * _border)
                {
                    int newValue = (int)(100f * ((float)(e.Y - _MainRectangle.Top) - (float)this._border) / ((float)(this._MainRectangle.Height) - (float)(2 * _border)));
                    if (Math.Abs(newValue - this._preVScrollVal) > 5)
                    {
                        this.VScrollValue = newValue;
                    }                    
                }
            }

            foreach (ICustomControl c in this.ControlCollections)
            {
                if (c.Visible && c.TabStop)
                {
                    if (c.ClientRectangle.Contains(e.X, e.Y))
                    {
                        c.OnMouseMove(e);
                    }
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Reapplying the current value moves the items to match where the drag left the thumb.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {            
            if (this._scrollable)
            {
                this.updateControls = true;
                this.MoveSlider((int)(this._preVScrollVal));
            }

            foreach (ICustomControl c in this.ControlCollections)
            {
                if (c.Visible && c.TabStop)
                {
                    if (c.ClientRectangle.Contains(e.X, e.Y))
                    {
                        c.OnMouseUp(e);
                    }
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Order matters: the items resize first so their new sizes feed CheckAutoScrollable, then
        /// the tab range is widened and the strip buffer is dropped. MoveSlider then applies
        /// _preVScrollVal, which CheckAutoScrollable has reset to 0 when scrollable.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {          
            #region Recursive Resize
            this._scrollable = false;
            this.FullScreen = null;

            foreach (ICustomControl c in this.ControlCollections)
            {
                if (c.Visible)
                {
                    c.OnResize(this);
                }
            }
            this.CheckAutoScrollable();
            this.UpdateTabIndex();
            this.SliderBuffer = null;

            if (this._scrollable)
            {
                this.MoveSlider((int)(this._preVScrollVal));
            }
            #endregion

            base.OnResize(e);
        }

        #endregion

        /// <summary>
        /// Nothing checks for duplicates, so adding the same item twice lists it twice and
        /// subscribes its events twice.
        /// </summary>
        public void AddControls(ICustomControl c)
        {
            c.onFocusUpdate +=new EventHandler(Onfocus_Update);
            c.OnInvalidate +=new EventHandler(_invalidate);
            ControlCollections.Add(c);
        }
        #region Functions for various keyboard navigation       
        

        /// <summary>
        /// Scroll Up should be used for keyboard navigation during triggering.
        /// </summary>
        public void scrollUp()
        {
            // Moves one step; VScrollValue clamps the result, so repeated calls stop at 0.
            this.VScrollValue = this.VScrollValue - this.ScrollValue;
        }

        /// <summary>
        /// Scroll Down should be used for keyboard navigation during triggering.
        /// </summary>
        public void scrollDown()
        {
            this.VScrollValue = this.VScrollValue + this.ScrollValue;
        }

        /// <summary>
        /// Scroll to the top of the display.
        /// </summary>
        public void scrollToTop()
        {
            this.VScrollValue = 0;
        }

        /// <summary>
        /// Scroll to the bottom of the display.
        /// </summary>
        public void scrollToBottom()
        {
            this.VScrollValue = 100;
        }

        /// <summary>
        /// Select the next control above the current control if that is selectable.
        /// 
        /// This function uses the Taborder to select the next possible option.
        /// </summary>
        public void SelectUpControl()
        {

            // Walks downward from the index below the current one and stops at the first item
            // TabIndexChanged accepts; if none does, focus stays where it is.
            for (int i = (this.tabOrder - 1); i >= this.MinTabIndex; i--)
            {
                if (TabIndexChanged(i))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Select the next control below the current control if that is selectable.
        /// 
        /// This function uses the Taborder to select the next possible option.
        /// </summary>
       
        public void SelectDownControl()
        {
            // Walks upward to MaxTabIndex in the same way.
            for (int i = (this.tabOrder + 1); i <= this.MaxTabIndex; i++)
            {
                if (this.TabIndexChanged(i))
                {
                    return;
                }
            }
        }

        #endregion
    }
}
