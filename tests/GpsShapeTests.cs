/*
 * Tests the shape library. Polygon builds a one-part shape by adding each node and then setting
 * its coordinates. The tests check the sign of the area, point-in-polygon, closest-node search,
 * node positions in a UTM template, and a shapefile written and read back with two parts, an empty
 * record and a bounding-box selection. Errors arrive as plain exceptions whose messages carry a
 * bracketed code.
 */
using System;
using System.IO;
using GpsShapeNET;
using GpsToolsNET;
using Xunit;

namespace Tests
{
    // GpsShapeNET (009) over the GpsLibCE stand-in (stubs/native/GpsLibCE).
    public class GpsShapeTests
    {
        /// <summary>
        /// Takes x, y pairs, so it expects an even number of values. Each NewNode makes the new
        /// node current, and X and Y then apply to it.
        /// </summary>
        static Shape Polygon(params double[] xy)
        {
            var s = new Shape();
            for (int i = 0; i < xy.Length; i += 2)
            {
                s.NewNode(-1);
                s.X = xy[i];
                s.Y = xy[i + 1];
            }
            return s;
        }

        [Fact]
        public void PolygonBuiltNodeByNode()
        {
            // Clockwise 4 x 3 ring with a clockwise-positive area; a counter-clockwise one is negative.
            var s = Polygon(0, 0, 0, 3, 4, 3, 4, 0, 0, 0);
            // A 4 by 3 ring has area 4 × 3 = 12.
            Assert.Equal(12, s.Area());
            Assert.True(s.IsCleanPolygon);
            Assert.True(s.IsInside(1, 1));
            Assert.False(s.IsInside(5, 1));
            // The nearest node to (3.9, 2.9) is (4, 3), at sqrt(0.1² + 0.1²) = sqrt(0.02). That
            // node becomes current, at index 2.
            Assert.Equal(Math.Sqrt(0.02), s.FindClosestNode(3.9, 2.9), 9);
            Assert.Equal(2, s.NodeIndex);
            Assert.Equal(-12, Polygon(0, 0, 4, 0, 4, 3, 0, 3, 0, 0).Area());

            // As the place editor does: nodes in a UTM template, moved and found through positions.
            var t = new Position { Latitude = -33.86, Longitude = 151.21, Grid = Grid.UTM_SOUTH };
            s.DatumGridTemplate = t;
            // Node 1 receives a position. The template's UTM grid decides how that position
            // becomes X and Y.
            s.NodeIndex = 1;
            // Setting Position stores the template's easting and northing as the node's X and Y,
            // and reading Position gives the latitude back.
            s.Position = t;
            Assert.Equal(t.Easting, s.X, 6);
            Assert.Equal(t.Northing, s.Y, 6);
            Assert.Equal(-33.86, s.Position.Latitude, 6);
            // The point lies just west of node 1, at longitude 151.2 instead of 151.21. The search
            // leaves node 0 current.
            s.FindClosestVector(new Position { Latitude = -33.86, Longitude = 151.2 });
            Assert.Equal(0, s.NodeIndex);
            // The ring has five nodes, indices 0 to 4, so 5 is rejected.
            Assert.Equal("[10004] Index out of bounds", Assert.Throws<Exception>(() => s.NodeIndex = 5).Message);
        }

        [Fact]
        public void ShapefileWrittenAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "gpsshape-test.shp");
            // The outer 10 by 10 ring has area 100. The hole added as a second part takes 2 off,
            // leaving 98.
            var ring = Polygon(0, 0, 0, 10, 10, 10, 10, 0, 0, 0);
            ring.NewPart(-1);
            double[] hole = { 2, 2, 4, 2, 4, 4, 2, 2 }; // counter-clockwise: a hole of area 2
            for (int i = 0; i < 8; i += 2)
            {
                ring.NewNode(-1);
                // The four hole nodes get Z values 5, 6, 7 and 8. These set the top of the file's
                // Z range.
                ring.SetNode(hole[i], hole[i + 1], 5 + i / 2, 0);
            }
            var far = Polygon(20, 20, 20, 21, 21, 21, 20, 20);

            var file = new ShapeFile { ShapeFileType = ShapeFileType.SHAPE_TYPE_POLYGONE_Z };
            file.Open(path, GpsShapeNET.FileMode.FILE_WRITE);
            file.Write(ring);
            // A null shape is written as an empty record, which reads back with zero nodes.
            file.Write(null);
            file.Write(far);
            file.GetBoundingBox(out double x0, out double x1, out double y0, out double y1, out double z0, out double z1, out _, out _);
            // The ring covers 0 to 10 and the far triangle 20 to 21, so x and y run from 0 to 21.
            // Z runs from the 0 of the ring's nodes up to 8.
            Assert.Equal(new[] { 0.0, 21, 0, 21, 0, 8 }, new[] { x0, x1, y0, y1, z0, z1 });
            file.Close();

            file.Open(path, GpsShapeNET.FileMode.FILE_READ);
            Assert.Equal(3, file.ShapeCount);
            Assert.Equal(ShapeFileType.SHAPE_TYPE_POLYGONE_Z, file.ShapeFileType);
            file.GetBoundingBox(out x0, out x1, out y0, out y1, out z0, out z1, out _, out _);
            Assert.Equal(new[] { 0.0, 21, 0, 21, 0, 8 }, new[] { x0, x1, y0, y1, z0, z1 });
            Shape back = file.Read();
            Assert.Equal(2, back.PartCount);
            Assert.Equal(100 - 2, back.Area());
            back.PartIndex = 1;
            back.NodeIndex = 2;
            // In part 1, node 2 is (4, 4) with Z 5 + 2 = 7.
            Assert.Equal(new[] { 4.0, 4, 7 }, new[] { back.X, back.Y, back.Z });
            Assert.Equal(0, file.Read().TotalNodeCount);
            Assert.Equal(4, file.Read().TotalNodeCount);
            Assert.Null(file.Read());

            // Positions select the shapes whose boxes meet theirs.
            file.SelectByBoundingBox(new Position { Longitude = 15, Latitude = 15 }, new Position { Longitude = 30, Latitude = 30 });
            // Only the far triangle's box meets 15 to 30, so the next read is shape 3 and the one
            // after that is null.
            Assert.Equal(3, file.Read().ShapeID);
            Assert.Null(file.Read());
            file.Close();
            // Reading after Close raises the file error.
            Assert.Equal("[10010] File error", Assert.Throws<Exception>(() => file.Read()).Message);
            File.Delete(path);
        }
    }
}
