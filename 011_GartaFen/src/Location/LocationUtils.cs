/*
 * Converts between the map library's Position objects, the program's X/Y Coordinate and pixel
 * points, using the given map for projection. A position without a grid carries latitude and
 * longitude, which become X and Y; a gridded position uses easting and northing. The distance and
 * control-point helpers all measure from the map's current centre position.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Core.Collections;

using GpsToolsNET;
using GpsViewNET;

namespace GartaFen.Location
{
    public class LocationUtils
    {
        #region Public static methods
        /// <summary>
        /// A null position yields 0. In the no-grid branch, X is taken from Latitude, which matches
        /// CoordinateToPosition writing X back into Latitude.
        /// </summary>
        public static double GetEasting(Position pos)
        {
            if (pos == null)
            {
                return 0;
            }
            else if (pos.Grid == Grid.NO_GRID)
            {
                return (pos.Latitude);
            }
            else
            {
                return (pos.Easting);
            }
        }

        public static double GetNorthing(Position pos)
        {
            if (pos == null)
            {
                return 0;
            }
            else if (pos.Grid == Grid.NO_GRID)
            {
                return (pos.Longitude);
            }
            else
            {
                return (pos.Northing);
            }
        }
        #region Coordinate2Position
        /// <summary>
        /// For null input it logs an error and returns a default Coordinate rather than throwing.
        /// </summary>
        public static Coordinate PositionToCoordinate(Position pos)
        {
            if (pos == null) 
            {
                Tracer.Error("Position2Coordinate used with a null position object");
                return new Coordinate();
            }
            return new Coordinate(GetEasting(pos), GetNorthing(pos));
        }


        public static Position CoordinateToPosition(Coordinate point, Map map)
        {
            // Pixel (0,0) is projected only to get a Position of the map's own grid type. That
            // position's fields are then overwritten with the coordinate.
            Position p = map.Point2Position(new Point(0, 0));
            if (p.Grid == Grid.NO_GRID)
            {
                p.Latitude = point.X;
                p.Longitude = point.Y;
            }
            else
            {
                p.Easting = point.X;
                p.Northing = point.Y;
            }

            return p;
        }
        #endregion

        #region Distance methods
        /// <summary>
        /// Converts a distance in pixels to grid units using the current map.
        /// </summary>
        /// <param name="pixels">distance in pixels</param>
        /// <param name="map">the Map onto which the distance is projected</param>
        /// <returns></returns>
        public static double PixelsToMapGridDistance(int pixels, Map map)
        {
            
            // Moves the pixel of the map centre right by the given count, projects it back, and
            // returns the Pythagorean distance in map units between the two positions.
            Point pos0 = map.Position2Point(map.Position);
            Point pos1 = new Point(pos0.X + pixels, pos0.Y);
            Position p1 = map.Point2Position(pos1);
            return p1.Distance(map.Position, DistanceMethod.PYTHAGORAS);
        }

        /// <summary>
        /// Converts distance in gps units to pixels using the current map.
        /// </summary>
        /// <param name="distance">distance in grid units</param>
        /// <param name="map">the Map onto which the distance is projected</param>
        /// <returns></returns>
        public static int MapGridDistanceToPixels(double distance, Map map)
        {
            // With no centre position there is nothing to measure from, so the method returns 0.
            if (map.Position != null)
            {
                // Initialize two Position objects that are "distance" apart
                Position p1 = map.Position.Copy();
                Position p2 = map.Position.Copy();
                // Only the easting is offset. Both positions are then projected, and the
                // straight-line pixel distance between them is returned, truncated to an int.
                p2.Easting += distance;

                // Initialize two Point objects; one for each of the above positions
                Point point1 = map.Position2Point(p1);
                Point point2 = map.Position2Point(p2);


                // Return the distance between the two
                return (int)Math.Sqrt( Math.Pow(point2.X - point1.X, 2) + 
                                       Math.Pow(point2.Y - point1.Y, 2));
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region Helper methods
        public static Point PositionToPointOnControl(Position  c, Map map)
        {
            if (map != null)
            {
                Point mapPoint = map.Position2Point(c);

                Point centerPoint = map.Position2Point(map.Position);
                // Shifts map pixel space so the map centre lands in the middle of the control.
                // Example: the centre projects to (500,400) on a 200x100 control, so the offset is
                // (400,350), and a position at map pixel (510,420) becomes (110,70).
                int offsetX = centerPoint.X - map.Width / 2;
                int offsetY = centerPoint.Y - map.Height / 2;

                return new Point(mapPoint.X - offsetX, mapPoint.Y - offsetY);
            }
            else
            {
                return new Point(0,0);
            }
        }

        public static Position PointOnControlToPosition(Point mapPoint, Map map)
        {
            Point centerPoint = map.Position2Point(map.Position);
            // Adds back the same offset that PositionToPointOnControl subtracts, so the two
            // methods invert each other.
            int offsetX = centerPoint.X - map.Width / 2;
            int offsetY = centerPoint.Y - map.Height / 2;
            return map.Point2Position(new Point(mapPoint.X + offsetX, mapPoint.Y + offsetY));
        }
        #endregion
        #endregion
    }
}
