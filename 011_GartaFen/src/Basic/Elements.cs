/*
 * Drawable shapes are each kept as the box from X, Y to X1, Y1 and painted with GDI+ in Draw. Rect
 * supplies the shared bounds, pen, fill and text drawing, and each subclass overrides Draw to
 * paint its own figure. Copy builds a new shape of the same type from the corners and then takes
 * the shared style through CopyStandardProperties. SelRect draws the dashed selection frame and
 * hit-tests its eight handles, keeping only the two end handles for a line.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GartaFen.Basic
{
    /// <summary>
    /// A rectangle, with an optional text, and the object it stands for in Tag (a Hotspot).
    /// </summary>
    public class Rect : Element
    {
        public string Text = "";
        public Font Font;
        public object Tag;

        public Rect(int x, int y, int x1, int y1, Font font)
        {
            // The start fields receive the same corners, so the shape begins with its current box
            // equal to its starting box.
            X = startX = x; Y = startY = y; X1 = startX1 = x1; Y1 = startY1 = y1;
            Font = font;
        }

        protected Rectangle Bounds()
        {
            // Width and height come from X1 - X and Y1 - Y, so this expects X1 >= X and Y1 >= Y;
            // corners 10, 20, 50, 80 give a 40 by 60 rectangle.
            return new Rectangle(X, Y, X1 - X, Y1 - Y);
        }

        protected Pen MakePen()
        {
            Pen p = new Pen(Trasparency(PenColor, Alpha), PenWidth);
            p.DashStyle = dashstyle;
            return p;
        }

        public override void Draw(Graphics g)
        {
            if (Filled)
                using (Brush b = new SolidBrush(Trasparency(FillColor, Alpha)))
                    g.FillRectangle(b, Bounds());
            // A filled rectangle gets its border only when ShowBorder is set; an unfilled one
            // always gets it.
            if (!Filled || ShowBorder)
                using (Pen p = MakePen())
                    g.DrawRectangle(p, Bounds());
            // Text uses PenColor without Alpha and is wrapped inside the box.
            if (!string.IsNullOrEmpty(Text) && Font != null)
                using (Brush b = new SolidBrush(PenColor))
                    g.DrawString(Text, Font, b, Bounds());
        }

        public override Element Copy()
        {
            Rect r = new Rect(X, Y, X1, Y1, Font);
            CopyStandardProperties(this, r);
            r.Text = Text;
            r.Tag = Tag;
            return r;
        }

        /// <summary>
        /// Unlike Copy, this copies Text and Font only when the source is a Rect, and never copies
        /// Tag.
        /// </summary>
        public override void CopyFrom(Element element)
        {
            CopyStandardProperties(element, this);
            Rect r = element as Rect;
            if (r != null)
            {
                Text = r.Text;
                Font = r.Font;
            }
        }
    }

    /// <summary>The dashed frame round the selection, with a handle on each corner and side.</summary>
    public class SelRect : Rect
    {
        public const int HandleSize = 6;

        public SelRect(int x, int y, int x1, int y1) : base(x, y, x1, y1, null)
        {
            dashstyle = DashStyle.Dash;
        }

        private Point Handle(Corners c)
        {
            // Integer division rounds the midpoints down: X = 10 and X1 = 51 give mx = 30.
            int mx = (X + X1) / 2, my = (Y + Y1) / 2;
            switch (c)
            {
                case Corners.NW: return new Point(X, Y);
                case Corners.N: return new Point(mx, Y);
                case Corners.NE: return new Point(X1, Y);
                case Corners.E: return new Point(X1, my);
                case Corners.SE: return new Point(X1, Y1);
                case Corners.S: return new Point(mx, Y1);
                case Corners.SW: return new Point(X, Y1);
                default: return new Point(X, my);
            }
        }

        /// <summary>The handle at x, y, Body inside the frame, else None.</summary>
        public Corners HitTest(int x, int y)
        {
            // A line is selected by its ends, so only the NW and SE handles can be hit.
            Corners[] corners = sonoUnaLinea ? new Corners[] { Corners.NW, Corners.SE }
                : new Corners[] { Corners.NW, Corners.N, Corners.NE, Corners.E, Corners.SE, Corners.S, Corners.SW, Corners.W };
            foreach (Corners c in corners)
            {
                Point p = Handle(c);
                // A point counts as a hit within HandleSize pixels on each axis, a square about 13
                // pixels wide; the first handle in list order wins where squares overlap.
                if (System.Math.Abs(p.X - x) <= HandleSize && System.Math.Abs(p.Y - y) <= HandleSize)
                    return c;
            }
            return Contains(x, y) ? Corners.Body : Corners.None;
        }

        public override void Draw(Graphics g)
        {
            using (Pen p = new Pen(Color.Black))
            {
                p.DashStyle = dashstyle;
                g.DrawRectangle(p, Bounds());
            }
            // All eight handles are drawn here, whether or not the element is a line.
            foreach (Corners c in new Corners[] { Corners.NW, Corners.N, Corners.NE, Corners.E, Corners.SE, Corners.S, Corners.SW, Corners.W })
            {
                Point h = Handle(c);
                // Subtracting HandleSize / 2 (3) centres each 6-pixel handle on its point.
                g.FillRectangle(Brushes.White, h.X - HandleSize / 2, h.Y - HandleSize / 2, HandleSize, HandleSize);
                g.DrawRectangle(Pens.Black, h.X - HandleSize / 2, h.Y - HandleSize / 2, HandleSize, HandleSize);
            }
        }
    }

    public class RRect : Rect
    {
        public RRect(int x, int y, int x1, int y1) : base(x, y, x1, y1, null) { }

        public override void Draw(Graphics g)
        {
            // The corner diameter is 10, or the shorter side when that is smaller; a 100 by 6 box
            // gives d = 6.
            int d = System.Math.Min(10, System.Math.Min(X1 - X, Y1 - Y));
            using (GraphicsPath path = new GraphicsPath())
            {
                // The arcs run clockwise from the top-left corner, and CloseFigure joins the last
                // arc back to the first.
                path.AddArc(X, Y, d, d, 180, 90);
                path.AddArc(X1 - d, Y, d, d, 270, 90);
                path.AddArc(X1 - d, Y1 - d, d, d, 0, 90);
                path.AddArc(X, Y1 - d, d, d, 90, 90);
                path.CloseFigure();
                if (Filled)
                    using (Brush b = new SolidBrush(Trasparency(FillColor, Alpha))) g.FillPath(b, path);
                // The rounded outline is always drawn, filled or not.
                using (Pen p = MakePen()) g.DrawPath(p, path);
            }
        }

        public override Element Copy()
        {
            RRect r = new RRect(X, Y, X1, Y1);
            CopyStandardProperties(this, r);
            return r;
        }
    }

    public class Ell : Rect
    {
        public Ell(int x, int y, int x1, int y1) : base(x, y, x1, y1, null) { }

        public override void Draw(Graphics g)
        {
            if (Filled)
                using (Brush b = new SolidBrush(Trasparency(FillColor, Alpha))) g.FillEllipse(b, Bounds());
            using (Pen p = MakePen()) g.DrawEllipse(p, Bounds());
        }

        public override Element Copy()
        {
            Ell r = new Ell(X, Y, X1, Y1);
            CopyStandardProperties(this, r);
            return r;
        }
    }

    /// <summary>The upper half of an ellipse.</summary>
    public class Arc : Rect
    {
        public Arc(int x, int y, int x1, int y1) : base(x, y, x1, y1, null) { }

        public override void Draw(Graphics g)
        {
            // Starting at 180 degrees and sweeping 180 clockwise draws from the left point over
            // the top to the right point.
            using (Pen p = MakePen()) g.DrawArc(p, Bounds(), 180, 180);
        }

        public override Element Copy()
        {
            Arc r = new Arc(X, Y, X1, Y1);
            CopyStandardProperties(this, r);
            return r;
        }
    }

    public class Linea : Rect
    {
        public Linea(int x, int y, int x1, int y1) : base(x, y, x1, y1, null)
        {
            // SelRect.HitTest reads this flag to offer only the end handles.
            sonoUnaLinea = true;
        }

        public override void Draw(Graphics g)
        {
            // The line joins the two corners directly, so unlike Bounds it works with them in any
            // order.
            using (Pen p = MakePen()) g.DrawLine(p, X, Y, X1, Y1);
        }

        public override Element Copy()
        {
            Linea r = new Linea(X, Y, X1, Y1);
            CopyStandardProperties(this, r);
            return r;
        }
    }

    /// <summary>A picture stretched over the box.</summary>
    public class ImgBox : Rect
    {
        public Bitmap img;

        public ImgBox(int x, int y, int x1, int y1) : base(x, y, x1, y1, null) { }

        public override void Draw(Graphics g)
        {
            if (img != null)
                g.DrawImage(img, Bounds());
            using (Pen p = MakePen()) g.DrawRectangle(p, Bounds());
        }

        public override Element Copy()
        {
            ImgBox r = new ImgBox(X, Y, X1, Y1);
            CopyStandardProperties(this, r);
            // The copy shares the same Bitmap object instead of a new one.
            r.img = img;
            return r;
        }
    }
}
