/*
 * Draws and edits polygon regions as a map shape built from the region's coordinate list.
 * DrawRegion rebuilds the shape's nodes from the coordinates on every draw. GetBounds and
 * Transform use GetPixelBoundsFromCoordinates to get the screen-space bounding box. Transform
 * either rotates the points around the center of that box or stretches them to follow a dragged
 * edge or corner, starting each time from the point list held in the transaction's edit. Create
 * makes a square of about 50 by 50 pixels, and Shift and Transform record their results as
 * PropertyEdits on the transaction.
 */
using GpsShapeNET;
using GpsViewNET;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Sections;
using GartaFen.Transactions;
using System;
using GpsToolsNET;
using System.Drawing.Drawing2D;
using System.Drawing;
using Point = GpsViewNET.Point;

namespace GartaFen.Location
{
    public class PolygonRegionDrawer : BaseRegionDrawer
    {
        public PolygonRegionDrawer()
        {
        }

        public override SelectionRectangleStyles SelectionRectangleStyle
        {
            get
            {
                // Edges, corners and a rotate handle are offered, matching the part kinds
                // Transform handles.
                return SelectionRectangleStyles.EdgesCornersAndRotateHandle;
            }
        }

        public override Type PlaceObjectType
        {
            get
            {
                return typeof(PolygonRegion);
            }
        }

        protected override void DrawRegion(BaseRegion region, PlaceObjectEditor editor, Map map, PlaceObjectEditor.DrawInfo info)
        {
            PolygonRegion poly = (PolygonRegion)region;

            // the first object
            MapShape shape = editor.GetMapObject(map, info, PlaceObjectEditor.IDIndexes.Background1) as MapShape;
            // The shape is created once per region, with the shared pen as border and the DrawInfo
            // fill brush, and its ID is stored in slot 1 of info.IDs.
            if (shape == null)
            {
                shape = map.NewMapShape(new Shape());
                shape.Border = _penRegion;
                shape.Background = info.FillBrush;
                info.IDs[1] = shape.ID;
                editor.SetIdToPlaceObject(shape.ID, region);
            }

            // On each draw, DatumGridTemplate is set to the map position of screen pixel (0,0)
            // before any nodes are added.
            Position p_datumGridTemplate = map.Point2Position(new Point(0, 0));
            // Nodes are cleared and rebuilt from poly.Points on each draw, so changes to the point
            // list show on the next redraw. With no points the shape is left empty.
            shape.Shape.ClearShape();
            shape.Shape.DatumGridTemplate = p_datumGridTemplate;
            if (poly.Points.Count > 0)
            {
                foreach (Coordinate coord in poly.Points)
                {
                    // Each coordinate gets a new node through NewNode(-1), followed by setting X
                    // and Y on the shape.
                    shape.Shape.NewNode(-1);
                    shape.Shape.X = coord.X;
                    shape.Shape.Y = coord.Y;
                }
            }
        }

        public override ScreenBounds GetBounds(PlaceObject placeObject, Map map)
        {
            PolygonRegion polyReg = placeObject as PolygonRegion;
            if (polyReg != null)
            {
                // Objects of other types get an empty ScreenBounds.
                return GetPixelBoundsFromCoordinates(map, polyReg.Points);
            }
            return new ScreenBounds();
        }

        /// <summary>
        /// Projects every coordinate to a screen pixel and returns the minimum and maximum X and Y.
        /// Pixels (10,40), (30,20) and (50,60) give BottomLeft (10,20) and TopRight (50,60). With
        /// an empty collection nothing updates the extremes, so BottomLeft is (Int32.MaxValue,
        /// Int32.MaxValue) and TopRight is (Int32.MinValue, Int32.MinValue).
        /// </summary>
        public ScreenBounds GetPixelBoundsFromCoordinates(Map map, CoordinateCollection coords)
        {
            ScreenBounds bounds = new ScreenBounds();
            Point[] allpoints = new Point[coords.Count];
            for (int i = 0; i < coords.Count; i++)
            {
                allpoints[i] = map.Position2Point(LocationUtils.CoordinateToPosition(coords[i], map));
            }

            int minx = Int32.MaxValue;
            int maxx = Int32.MinValue;
            int miny = Int32.MaxValue;
            int maxy = Int32.MinValue;
            foreach (Point p in allpoints)
            {
                if (p.X > maxx)
                    maxx = p.X;
                if (p.X < minx)
                    minx = p.X;
                if (p.Y > maxy)
                    maxy = p.Y;
                if (p.Y < miny)
                    miny = p.Y;
            }
            bounds.BottomLeft = new Point(minx, miny);
            bounds.TopRight = new Point(maxx, maxy);
            return bounds;
        }

        public override void Transform(Map map, PlaceObject ob, PlaceObjectEditor.SelectionRectangleParts part, Transaction t, Point startPoint, Point currentPoint)
        {
            //the transaction stores this edit - it will not do it more than once, store and be able to undo it
            PolygonRegion polyReg = (PolygonRegion)ob;
            // The Points edit is created from the current collection only when the transaction has
            // none yet. Each call reads its starting points from edit.OldValue, and polyReg.Points
            // is later replaced by a new collection rather than changed in place. Repeated calls
            // during one drag therefore recompute from the same start instead of adding up.
            PropertyEdit edit = t.GetPropertyEdit("Points");
            if (edit == null)
            {
                edit = new PropertyEdit(ob, "Points", polyReg.Points);
                t.AddEdit(edit);
            }

            CoordinateCollection oldCoords = (CoordinateCollection)edit.OldValue;
            ScreenBounds origBounds = GetPixelBoundsFromCoordinates(map, oldCoords);
            int polyOriginalX = origBounds.BottomLeft.X;
            int polyOriginalY = origBounds.BottomLeft.Y;
            int polyOriginalWidth = origBounds.TopRight.X - origBounds.BottomLeft.X;
            int polyOriginalHeight = origBounds.TopRight.Y - origBounds.BottomLeft.Y;

            // The array is sized from the current count but filled from oldCoords; the counts
            // match because neither rotation nor scaling adds or removes points.
            Point[] allpoints = new Point[polyReg.Points.Count];
            for (int i = 0; i < polyReg.Points.Count; i++)
            {
                allpoints[i] = map.Position2Point(LocationUtils.CoordinateToPosition(oldCoords[i], map));
            }

            CoordinateCollection coordinates = new CoordinateCollection();

            // For rotation, the angle is the change in bearing, seen from the original box center,
            // between the box's BottomLeft corner and the cursor. Every original pixel point is
            // rotated by that angle around the box center.
            if (part == PlaceObjectEditor.SelectionRectangleParts.RotationHandle)
            {
                Point tempposPixel = new Point(polyOriginalX, polyOriginalY);
                Point tempcenterpos = new Point(polyOriginalX + polyOriginalWidth / 2, polyOriginalY + polyOriginalHeight / 2);
                Position tempposStart = map.Point2Position(tempposPixel);
                Position tempcenter = map.Point2Position(tempcenterpos);
                Position tempposEnd = map.Point2Position(currentPoint);

                double anglestart = tempcenter.Bearing(tempposStart, DistanceMethod.PYTHAGORAS);
                double angleend = tempcenter.Bearing(tempposEnd, DistanceMethod.PYTHAGORAS);

                Matrix matFinal = new Matrix();

                matFinal.RotateAt((float)(angleend - anglestart), new PointF((float)tempcenterpos.X, (float)tempcenterpos.Y));
                PointF[] polyPointsMapped = new PointF[allpoints.Length];
 
                for(int i=0;i<polyPointsMapped.Length;i++)
                {
                    polyPointsMapped[i] = new PointF((float)allpoints[i].X, (float)allpoints[i].Y);
                }

                // System.Drawing's Matrix rotates the points in place; the results are truncated
                // to int pixels before being converted back to coordinates.
                matFinal.TransformPoints(polyPointsMapped);
 
                foreach (PointF ptf in polyPointsMapped)
                {
                    coordinates.Add(LocationUtils.PositionToCoordinate(map.Point2Position(new Point((int)ptf.X, (int)ptf.Y))));
                }
            }
            else
            {
                // For resizing, the cursor's total movement since startPoint shifts only the
                // dragged edge or edges of the original box; parts not listed leave the box
                // unchanged.
                int xdiff = currentPoint.X - startPoint.X;
                int ydiff = currentPoint.Y - startPoint.Y;

                switch (part)
                {
                    case PlaceObjectEditor.SelectionRectangleParts.Right:
                        origBounds.TopRight.X += xdiff; 
                        break;
                    case PlaceObjectEditor.SelectionRectangleParts.Top:
                        origBounds.TopRight.Y += ydiff;
                        break;
                    case PlaceObjectEditor.SelectionRectangleParts.Left:
                        origBounds.BottomLeft.X += xdiff;
                        break;
                    case PlaceObjectEditor.SelectionRectangleParts.Bottom:
                        origBounds.BottomLeft.Y += ydiff;
                        break;
                    case PlaceObjectEditor.SelectionRectangleParts.BottomLeft:
                        origBounds.BottomLeft.Y += ydiff;
                        origBounds.BottomLeft.X += xdiff;
                        break;
                    case PlaceObjectEditor.SelectionRectangleParts.BottomRight:
                        origBounds.BottomLeft.Y += ydiff;
                        origBounds.TopRight.X += xdiff;
                        break;
                    case PlaceObjectEditor.SelectionRectangleParts.TopLeft:
                        origBounds.TopRight.Y += ydiff;
                        origBounds.BottomLeft.X += xdiff;
                        break;
                    case PlaceObjectEditor.SelectionRectangleParts.TopRight:
                        origBounds.TopRight.Y += ydiff;
                        origBounds.TopRight.X += xdiff;
                        break;
                }

                int polyNewX = origBounds.BottomLeft.X;
                int polyNewY = origBounds.BottomLeft.Y;
                int polyNewWidth = origBounds.TopRight.X - origBounds.BottomLeft.X;
                int polyNewHeight = origBounds.TopRight.Y - origBounds.BottomLeft.Y;

                // The new width and height are clamped to at least 10 pixels, so dragging an edge
                // past the opposite one gives a narrow box instead of a flipped one.
                if (polyNewWidth < 10)
                    polyNewWidth = 10;
                if (polyNewHeight < 10)
                    polyNewHeight = 10;

                // Each point keeps its relative place in the box: new = scale * (old - original
                // min) + new min. With an original X range of 100..200 dragged Right by 50, the
                // width becomes 150 and the scale 1.5, so X 140 becomes 1.5 * 40 + 100 = 160. An
                // original width or height of 0 gives a scale of 0, so every point lands on the
                // new min on that axis.
                for (int i = 0; i < polyReg.Points.Count; i++)
                {
                    Point origPoint = allpoints[i];
                    allpoints[i] = new Point((int)((polyOriginalWidth == 0 ? 0 : (double)polyNewWidth / polyOriginalWidth) * (origPoint.X - polyOriginalX) + polyNewX),
                        (int)((polyOriginalHeight == 0 ? 0 : (double)polyNewHeight / (double)polyOriginalHeight) * (origPoint.Y - polyOriginalY) + polyNewY));
                }

                for (int i = 0; i < polyReg.Points.Count; i++)
                {
                    Coordinate coord = new Core.Coordinate( LocationUtils.PositionToCoordinate(map.Point2Position(allpoints[i])));
                    coordinates.Add(coord);
                }
            }

            polyReg.Points = coordinates;
            //still have to add the edit here to the transaction, otherwise the after the fact grab of the point collection will not
            //get the right point collection/old point collection.
            edit.NewValue = coordinates;
        }

        /// <summary>
        /// type must be PolygonRegion or derive from it, or the casts throw. The new region is a
        /// DarkOliveGreen square whose corners lie 25 pixels from the center in both X and Y,
        /// converted to map coordinates at the current scale.
        /// </summary>
        public override PlaceObject Create(Type type, Coordinate centerPosition, Map map)
        {
            double RadiusInMapDist = LocationUtils.PixelsToMapGridDistance(_defaultRegionSizePixels, map);
            BaseRegion region = (BaseRegion)Activator.CreateInstance(type);
            region.Color = System.Drawing.Color.DarkOliveGreen;

            Coordinate coord_center = new Coordinate(centerPosition.X, centerPosition.Y);
            PolygonRegion pr = (PolygonRegion)region;
            CoordinateCollection points = new CoordinateCollection();

            Point p_center = map.Position2Point(LocationUtils.CoordinateToPosition(centerPosition, map));
            int PixelDistRad = 25;
            Point[] pts = new Point[]
            {
                new Point( p_center.X-PixelDistRad, p_center.Y- PixelDistRad),
                new Point( p_center.X-PixelDistRad, p_center.Y+PixelDistRad),
                new Point( p_center.X+PixelDistRad, p_center.Y+PixelDistRad),
                new Point( p_center.X+PixelDistRad, p_center.Y-PixelDistRad)
            };
            foreach (Point p in pts)
            {
                points.Add(LocationUtils.PositionToCoordinate(map.Point2Position(p)));
            }
            pr.Points = points;
            return region;
        }

        /// <summary>
        /// Builds a new point list with every coordinate offset by the shift and records it as one
        /// Points PropertyEdit; the region's own points are not changed here.
        /// </summary>
        protected override void Shift(PlaceObject po, Coordinate shiftFromOriginal, Transaction t)
        {
            PolygonRegion r = (PolygonRegion)po;
            CoordinateCollection coords = new CoordinateCollection();
            foreach (Coordinate c in r.Points)
            {
                coords.Add(new Coordinate(c.X + shiftFromOriginal.X, c.Y + shiftFromOriginal.Y));
            }
            t.AddEdit(new PropertyEdit(po, "Points", coords));
        }
    }
}
