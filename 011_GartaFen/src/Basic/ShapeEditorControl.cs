/*
 * Lets the user edit the Shapes with the mouse in a three-step cycle. OnMouseDown picks a status
 * from the current Option and what lies under the pointer. OnMouseMove updates the pointer
 * position and moves or resizes the selection. OnMouseUp turns the gesture into a CreateHotspot
 * request, a multi-selection or an ElementsMovedResized report, then returns to Dormant. The press
 * point (_startX, _startY) and the latest point (_x, _y) are shared by all three handlers and by
 * OnPaint, which draws the dotted rubber band from them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.Basic
{
    /// <summary>
    /// Draws the Shapes on a background image and edits them with the mouse: in Select mode a
    /// click selects, a drag moves the selection or one of its handles resizes it, and a drag on
    /// empty space selects all it crosses; in DrawRectangle mode a drag asks for a new hotspot.
    /// </summary>
    public class ShapeEditorControl : UserControl
    {
        public delegate void CreateHotspotEventHandler(int x, int y, int width, int height);
        public delegate void ElementsMovedResizedEventHandler(Element[] elements);

        public event OptionChanged OptionChanged;
        public event CreateHotspotEventHandler CreateHotspot;
        public event ElementsMovedResizedEventHandler ElementsMovedResized;

        private Shapes _shapes = new Shapes();
        private ShapeOptions _option = ShapeOptions.Select;
        private StatusOptions _status = StatusOptions.Dormant;
        private Corners _redim = Corners.None;
        private int _startX, _startY, _x, _y;

        public ShapeEditorControl()
        {
            DoubleBuffered = true;
        }

        public bool CreationFilled { get; set; }
        public Color CreationFillColor { get; set; }
        public Color CreationPenColor { get; set; }
        public float CreationPenWidth { get; set; }

        public ShapeOptions Option
        {
            get { return _option; }
            set
            {
                if (_option == value)
                    return;
                _option = value;
                if (OptionChanged != null)
                    OptionChanged(this, new OptionEventArgs(value));
            }
        }

        public Element[] SelectedItems
        {
            get { return _shapes.getSelectedArray(); }
        }

        public Shapes Shapes
        {
            get { return _shapes; }
        }

        /// <summary>Shows a rectangle for the object tag (a Hotspot), named name.</summary>
        public void AddHotspot(int x, int y, int width, int height, string name, object tag)
        {
            // Width and height become the right and bottom corners, as AddRect takes two corners.
            Rect r = _shapes.AddRect(x, y, x + width, y + height, CreationPenColor, CreationFillColor,
                CreationPenWidth, CreationFilled, name, Font);
            r.Tag = tag;
            _shapes.deSelect();
            Invalidate();
        }

        public void DeleteHotspot(object tag)
        {
            // Iterates over a copy, so deleting from the list inside the loop is allowed; every
            // Rect whose Tag is the same object is removed.
            foreach (Element e in _shapes.List.ToArray())
            {
                Rect r = e as Rect;
                if (r != null && r.Tag == tag)
                {
                    if (r.Selected)
                        _shapes.deSelect();
                    _shapes.DeleteElement(r);
                }
            }
            Invalidate();
        }

        public void redraw(bool now)
        {
            Invalidate();
            // Update paints at once instead of waiting for the queued paint.
            if (now)
                Update();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _shapes.Draw(e.Graphics);
            if (_status == StatusOptions.DrawRect || _status == StatusOptions.SelectionRect)
                using (Pen p = new Pen(Color.Black) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                    e.Graphics.DrawRectangle(p, Rubber());
        }

        private Rectangle Rubber()
        {
            // Normalises the drag so any direction gives a positive size: press (50,40), pointer
            // (20,60) gives left 20, top 40, right 50, bottom 60, so 30 by 20.
            return Rectangle.FromLTRB(Math.Min(_startX, _x), Math.Min(_startY, _y), Math.Max(_startX, _x), Math.Max(_startY, _y));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            // Anchor and pointer are reset on every press; a non-left press stops here and leaves
            // the status as it was.
            _startX = _x = e.X;
            _startY = _y = e.Y;
            if (e.Button != MouseButtons.Left)
                return;
            if (_option == ShapeOptions.DrawRectangle)
            {
                _status = StatusOptions.DrawRect;
                return;
            }
            // A handle or the body of the current selection is tested first, so dragging it
            // resizes or moves instead of selecting anew.
            _redim = _shapes._selectionRect == null ? Corners.None : _shapes._selectionRect.HitTest(e.X, e.Y);
            if (_redim == Corners.None)
            {
                _shapes.click(e.X, e.Y, null);
                // A click that hits an element makes the drag a move of that element.
                _redim = _shapes._selectedElement != null ? Corners.Body : Corners.None;
            }
            // Press on empty space: nothing selected, _redim is None, so the drag draws a
            // selection rectangle.
            _status = _redim == Corners.None ? StatusOptions.SelectionRect : StatusOptions.Redim;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_status == StatusOptions.Dormant)
                return;
            _x = e.X;
            _y = e.Y;
            if (_status == StatusOptions.Redim)
            {
                // The offset is always measured from the press point, not from the previous move.
                if (_redim == Corners.Body)
                    _shapes.move(_startX - _x, _startY - _y);
                else if (_shapes._selectedElement != null)
                    _shapes._selectedElement.Resize(_x, _y, _redim);
                Element s = _shapes._selectedElement;
                if (s != null)
                    _shapes._selectionRect = new SelRect(s.getX(), s.getY(), s.getX1(), s.getY1());
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Status is reset before the work below, so the next paint no longer draws the rubber
            // band.
            StatusOptions status = _status;
            _status = StatusOptions.Dormant;
            Rectangle r = Rubber();
            if (status == StatusOptions.DrawRect)
            {
                // A drag smaller than minDim on either side asks for no hotspot, but Option still
                // returns to Select and raises OptionChanged.
                if (r.Width >= _shapes.minDim && r.Height >= _shapes.minDim && CreateHotspot != null)
                    CreateHotspot(r.X, r.Y, r.Width, r.Height);
                Option = ShapeOptions.Select;
            }
            else if (status == StatusOptions.SelectionRect && (r.Width > 0 || r.Height > 0))
                _shapes.multiSelect(r.Left, r.Top, r.Right, r.Bottom, null);
            else if (status == StatusOptions.Redim && (_x != _startX || _y != _startY))
            {
                _shapes.EndMove();
                if (ElementsMovedResized != null)
                    ElementsMovedResized(_shapes.getSelectedArray());
            }
            Invalidate();
        }
    }
}
