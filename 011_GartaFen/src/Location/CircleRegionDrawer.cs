/*
 * Draws and edits circular regions as a single map ellipse. DrawRegion and GetBounds both use
 * GetRadiusInPixels to turn the radius, stored in map units, into screen pixels at the current map
 * scale. Transform resizes the circle by dragging an edge, and Shift moves its center; both record
 * their changes as PropertyEdits in the given Transaction. Create builds a new circle at a default
 * pixel size.
 */
using GpsShapeNET;
using GpsViewNET;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Sections;
using GartaFen.Transactions;
using System;
using GpsToolsNET;

namespace GartaFen.Location
{
    public class CircleRegionDrawer : BaseRegionDrawer
    {
        public CircleRegionDrawer()
        {
        }

        public override Type PlaceObjectType
        {
            get
            {
                return typeof(CircleRegion);
            }
        }

        public override SelectionRectangleStyles SelectionRectangleStyle
        {
            get
            {
                // Only edge handles are offered, and Transform reacts only to the Left, Right, Top
                // and Bottom parts.
                return SelectionRectangleStyles.Edges;
            }
        }

        protected override void DrawRegion(BaseRegion region, PlaceObjectEditor editor, Map map, PlaceObjectEditor.DrawInfo info)
        {
            CircleRegion circle = region as CircleRegion;
            Ellipse ellipse = (Ellipse)editor.GetMapObject(map, info, PlaceObjectEditor.IDIndexes.Background1);
            // The ellipse is created once per region, with the DrawInfo fill brush and the shared
            // pen. Its ID goes into slot 1 of info.IDs so later draws reuse it.
            if (ellipse == null)
            {
                ellipse = map.NewEllipse();
                ellipse.Brush = info.FillBrush;
                ellipse.Pen = _penRegion;
                info.IDs[1] = ellipse.ID;
                editor.SetIdToPlaceObject(ellipse.ID, region);
            }

            Position p_center = LocationUtils.CoordinateToPosition(circle.Center, map);
            ellipse.Position = p_center;

            // Width and height are the diameter in pixels; for example, a radius of 40 pixels
            // gives an 80 by 80 ellipse positioned at the region's center.
            int RadiusInPixels = GetRadiusInPixels(circle, map);
            ellipse.Width = RadiusInPixels * 2;
            ellipse.Height = RadiusInPixels * 2;
        }

        public override ScreenBounds GetBounds(PlaceObject placeObject, Map map)
        {
            ScreenBounds bounds = new ScreenBounds();
            CircleRegion cr = (CircleRegion)placeObject;
            int RadiusInPixels = GetRadiusInPixels(cr, map);
            Point p_center = map.Position2Point(LocationUtils.CoordinateToPosition(cr.Center, map));
            // The bounds are the square enclosing the circle. A center at (200,150) with a radius
            // of 30 pixels gives BottomLeft (170,120) and TopRight (230,180).
            bounds.BottomLeft = new Point(p_center.X - RadiusInPixels, p_center.Y - RadiusInPixels);
            bounds.TopRight = new Point(p_center.X + RadiusInPixels, p_center.Y + RadiusInPixels);
            return bounds;
        }

        /// <summary>
        /// Measures the radius on screen by projecting the center and a point Radius map units
        /// along X from it (same Y). It returns the pixel distance between them, truncated to int;
        /// points 30 apart in X and 40 in Y give 50.
        /// </summary>
        private int GetRadiusInPixels(CircleRegion r, Map map)
        {
            Position p_radiusRef = LocationUtils.CoordinateToPosition(r.Center, map);
            Position p_radius = LocationUtils.CoordinateToPosition(new Coordinate(r.Center.X + r.Radius, r.Center.Y), map);
            Point p1 = map.Position2Point(p_radius);
            Point p2 = map.Position2Point(p_radiusRef);
            double pixelDist = Math.Sqrt(Math.Pow((double)(p1.X - p2.X), 2) + Math.Pow((double)(p1.Y - p2.Y), 2));
            return (int)pixelDist;
        }

        public override void Transform(Map map, PlaceObject ob, PlaceObjectEditor.SelectionRectangleParts part, Transaction t, Point startPoint, Point currentPoint)
        {
            CircleRegion cr = (CircleRegion)ob;
            Position p_center_pos = LocationUtils.CoordinateToPosition(cr.Center, map);
            Point p_center = map.Position2Point(p_center_pos);

            // The new radius is the absolute pixel distance from the center to the cursor along
            // one axis, converted back to map distance. Dragging either of two opposite edges
            // therefore has the same effect, and the result is never negative.
            int xChange = Math.Abs(currentPoint.X - p_center.X);
            int yChange = Math.Abs(currentPoint.Y - p_center.Y);

            double realChange_X = LocationUtils.PixelsToMapGridDistance(xChange, map);
            double realChange_Y = LocationUtils.PixelsToMapGridDistance(yChange, map);

            string propertyName = "Radius";
            // The Radius edit is created from the current radius only when the transaction has
            // none yet. Later calls during the same transaction reuse it and only update NewValue.
            PropertyEdit edit = t.GetPropertyEdit(propertyName);
            if (edit == null)
            {
                edit = new PropertyEdit(ob, propertyName, cr.Radius);
                t.AddEdit(edit);
            }

            switch (part)
            {
                // Corner and any other parts leave the radius unchanged, but NewValue is still
                // refreshed below.
                case PlaceObjectEditor.SelectionRectangleParts.Left:
                case PlaceObjectEditor.SelectionRectangleParts.Right:
                    cr.Radius = realChange_X;
                    break;
                case PlaceObjectEditor.SelectionRectangleParts.Top:
                case PlaceObjectEditor.SelectionRectangleParts.Bottom:
                    cr.Radius = realChange_Y;
                    break;
            }

            edit.NewValue = cr.Radius;
        }

        public override PlaceObject Create(Type type, Coordinate centerCoord, Map map)
        {
            double RadiusInMapDist = LocationUtils.PixelsToMapGridDistance(_defaultRegionSizePixels, map);
            // type must be CircleRegion or derive from it, or the casts throw. The new circle gets
            // the system control color and a radius worth _defaultRegionSizePixels at the current
            // scale.
            BaseRegion region = (BaseRegion)Activator.CreateInstance(type);
            region.Color = System.Drawing.SystemColors.Control;

            CircleRegion r = (CircleRegion)region;
            r.X = centerCoord.X;
            r.Y = centerCoord.Y;
            r.Radius = RadiusInMapDist;

            return region;
        }

        protected override void Shift(PlaceObject po, Coordinate shiftFromOriginal, Transaction t)
        {
            // The move is only recorded as X and Y PropertyEdits on the transaction; the region's
            // own X and Y are not changed here.
            CircleRegion r = (CircleRegion)po;
            double newCenterX = r.X + shiftFromOriginal.X;
            double newCenterY = r.Y + shiftFromOriginal.Y;
            t.AddEdit(new PropertyEdit(po, "X", newCenterX));
            t.AddEdit(new PropertyEdit(po, "Y", newCenterY));
        }
    }
}
