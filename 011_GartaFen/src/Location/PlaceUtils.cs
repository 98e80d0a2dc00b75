using System;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

using GartaFen.Location;
using GpsViewNET;
using GartaFen.Sections;
using GartaFen.Location.Controls;
using GartaFen.ScriptUtils;
using GartaFen.Transactions;

namespace GartaFen.Location
{
  /// <summary>
  /// Moves every located object in a project so that their centre of mass lands on a chosen point,
  /// as one undoable transaction.
  /// </summary>
  public class PlaceUtils
  {
    public static void RecenterRegions(IScriptCollection root)
    {
      RecenterRegionsForm form = new RecenterRegionsForm();
      // Nothing is read or changed unless the dialog returns OK.
      if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        Coordinate newCenter = form.NewCenter;
        int totalPoints = 0;
        double totalX = 0;
        double totalY = 0;
        // iterate all points, finding the current center of mass
        IScriptObject[] items = ScriptObjectUtils.GetChildObjectsRecursive(root);
        foreach (IScriptObject item in items)
        {
          System.Type type = item.GetType();
          // Matched by simple type name, so any class named Pin, CircleRegion or Speaker in any
          // namespace qualifies. Each needs a double X and Y property, since the unboxing cast
          // fails for any other type.
          if (type.Name == "Pin" || type.Name == "CircleRegion" || type.Name == "Speaker")
          {
            System.Reflection.PropertyInfo xinfo = type.GetProperty("X");
            totalX += (double)xinfo.GetValue(item, null);
            System.Reflection.PropertyInfo yinfo = type.GetProperty("Y");
            totalY += (double)yinfo.GetValue(item, null);
            totalPoints++;
          }
          else if (type.Name == "PolygonRegion")
          {
            PolygonRegion region = (PolygonRegion)item;
            // Each polygon vertex counts as one point while a pin counts as one, so polygons with
            // many vertices pull the centre towards them.
            foreach (Coordinate p in region.Points)
            {
              totalX += p.X;
              totalY += p.Y;
              totalPoints++;
            }
          }
        }

        // Example: a pin at (0,0) and polygon vertices (10,0), (12,0), (10,2), (12,2) give totals
        // 44 and 4 over 5 points, so the centre is (8.8, 0.8). A new centre of (100,100) then
        // gives a shift of (91.2, 99.2).
        Coordinate center = new Coordinate(totalX / totalPoints, totalY / totalPoints);
        double dx = newCenter.X - center.X;
        double dy = newCenter.Y - center.Y;
        // All edits go into one transaction so the whole move is a single undo step. Nothing
        // changes until Send.
        Transaction trans = new Transaction("Recenter/Move Regions");
        foreach (IScriptObject item in items)
        {
          System.Type type = item.GetType();
          if (type.Name == "Pin" || type.Name == "CircleRegion" || type.Name == "Speaker")
          {
            System.Reflection.PropertyInfo xinfo = type.GetProperty("X");
            double x = (double)xinfo.GetValue(item, null);
            System.Reflection.PropertyInfo yinfo = type.GetProperty("Y");
            double y = (double)yinfo.GetValue(item, null);
            trans.AddEdit(new PropertyEdit(item, "X", x + dx));
            trans.AddEdit(new PropertyEdit(item, "Y", y + dy));
          }
          else if (type.Name == "PolygonRegion")
          {
            PolygonRegion region = (PolygonRegion)item;
            // A fresh collection is built so the region's current Points object is not modified
            // before the edit is applied.
            CoordinateCollection newPoints = new CoordinateCollection();
            for (int p = 0; p < region.Points.Count; p++)
              newPoints.Add(new Coordinate(region.Points[p].X + dx, region.Points[p].Y + dy));
            trans.AddEdit(new PropertyEdit(item, "Points", newPoints));
          }
        }
        trans.Send();
      }
    }
  }
}
