/*
 * Turns a click or left-button drag on a round dial into a compass angle and draws a red needle at
 * that angle. PointAt measures the pointer's direction from the centre, stores it through Angle,
 * and raises OrientationChanged with it. Setting Angle directly redraws but raises no event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.Location
{
    /// <summary>
    /// A compass dial for the GPS emulator: clicking or dragging on it points the needle there,
    /// and the angle (degrees clockwise from north) is reported through OrientationChanged.
    /// </summary>
    public class CompassEmulatorControl : Control
    {
        public delegate void OrientationControlChangedDelegate(int angle);
        public event OrientationControlChangedDelegate OrientationChanged;

        private int _angle;

        public CompassEmulatorControl()
        {
            DoubleBuffered = true;
        }

        public int Angle
        {
            get { return _angle; }
            // Keeps the angle in 0..359: -90 becomes 270 and 450 becomes 90.
            set { _angle = ((value % 360) + 360) % 360; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Two pixels are kept free so the circle's edge is not clipped.
            int r = Math.Min(Width, Height) / 2 - 2;
            Point c = new Point(Width / 2, Height / 2);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.DrawEllipse(Pens.Black, c.X - r, c.Y - r, 2 * r, 2 * r);
            e.Graphics.DrawString("N", Font, Brushes.Black, c.X - 4, c.Y - r + 1);
            double a = _angle * Math.PI / 180;
            using (Pen p = new Pen(Color.Red, 2))
                e.Graphics.DrawLine(p, c, new Point(c.X + (int)(r * Math.Sin(a)), c.Y - (int)(r * Math.Cos(a))));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            PointAt(e.X, e.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
                PointAt(e.X, e.Y);
        }

        private void PointAt(int x, int y)
        {
            // Screen y is flipped so north is up: a point right of centre gives Atan2(dx, 0) = 90,
            // and a point left of it gives -90, which Angle stores as 270.
            Angle = (int)Math.Round(Math.Atan2(x - Width / 2, Height / 2 - y) * 180 / Math.PI);
            // The event fires on every press or drag step, even when the angle has not changed.
            if (OrientationChanged != null)
                OrientationChanged(_angle);
        }
    }
}
