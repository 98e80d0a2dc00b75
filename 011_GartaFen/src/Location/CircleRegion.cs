/*
 * A circular map region that reports whether the latest position lies inside it. Its centre and
 * radius define a square bounding box that Refresh keeps current. UpdateLocation tests that box
 * first and then the exact circle, so each shape setter rebuilds the box before it re-tests the
 * last known position.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using GartaFen.Core;
using GartaFen.Attributes.Type;

namespace GartaFen.Location
{
    [ProjectIcon("circleregion.gif","circleregion32.gif"),Description("A circular region")]
    public class CircleRegion: BaseRegion, IRedrawOnZoom
    {
        private double _radius = 10;

        public CircleRegion():base()
        {
            _name = "CircleRegion01";
        }

        #region Public methods
        /// <summary>
        /// Most far-away points are rejected by the cheap box test. The circle test then compares
        /// squared distances, so no square root is needed, and a point exactly on the edge counts
        /// as inside. Example: with centre (0,0) and radius 10, the point (8,8) passes the box, but
        /// 64 + 64 = 128 &gt; 100, so it is outside.
        /// </summary>
        public override void UpdateLocation(Coordinate point)
        {
            // check bounding box
            bool inside = BoundingBoxObject.IsPointInside(point);

            // check actual shape if necessary
            if (inside)
            {
                double point2CenterDistanceSquared =
                    (Center.X - point.X) * (Center.X - point.X) + (Center.Y - point.Y) * (Center.Y - point.Y);

                double radiusSquared = _radius * _radius;

                if (point2CenterDistanceSquared > radiusSquared)
                {
                    // it is not inside
                    inside = false;
                }
            }

            base.UpdateLocation(point);

            // The status is set only after the base update, and it always comes from the box and
            // circle test above.
            this.Status = inside ? States.InsideRegion : States.OutsideRegion;
        }
        #endregion

        #region Publicproperties

        /// <summary>
        /// The centre is read-only here and hidden from the property grid; it is moved only through
        /// the X and Y setters.
        /// </summary>
        [Browsable(false)]
        public override Coordinate Center
        {
            get{ return _center;}
        }

        [Category("Shape"),Description("The X-coordinate of the center of the region")]
        [XmlAttribute]
        public double X
        {
            get { return _center.X; }
            // The box is rebuilt before the re-test, so the status matches the moved circle at
            // once.
            set { _center.X = value; Refresh(); UpdateLocation(_lastPosition); }
        }

        [Category("Shape"),Description("The Y-coordinate of the center of the region")]
        [XmlAttribute]
        public double Y
        {
            get { return _center.Y; }
            set { _center.Y = value; Refresh(); UpdateLocation(_lastPosition); }
        }

        [Category("Shape"),Description("The radius of the region")]
        [XmlAttribute]
        public double Radius
        {
            get { return _radius; }
            // A negative input is stored as its magnitude, so -5 gives a radius of 5 and the box
            // never inverts.
            set { _radius = Math.Abs(value); Refresh(); UpdateLocation(_lastPosition); }
        }
        #endregion
        #region Protected methods
        /// <summary>
        /// The box spans centre ± radius on both axes. UpdateLocation relies on this box, so it
        /// must be refreshed before any re-test.
        /// </summary>
        protected override void Refresh()
        {
            // for our current representation we need to keep our bounding box up to date
            this.BoundingBoxObject.BottomLeft.X = _center.X - _radius;
            this.BoundingBoxObject.BottomLeft.Y = _center.Y - _radius;

            this.BoundingBoxObject.TopRight.X = _center.X + _radius;
            this.BoundingBoxObject.TopRight.Y = _center.Y + _radius;

            base.Refresh();

        }
        #endregion
    }
}
