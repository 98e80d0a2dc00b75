using System;

using GartaFen.Core;
using GartaFen.Location;
using GartaFen.Transactions;

namespace GartaFen.Sections
{
  /// <summary>
  /// Base class for the classes that know how to draw and operate on a particular kind of <see cref="PlaceObject"/>
  /// </summary>
  public abstract class BasePlaceObjectDrawer
  {
    /// <summary>
    /// The style of selection rectangle shown around a selected place object
    /// </summary>
    public abstract SelectionRectangleStyles SelectionRectangleStyle
    {
      get;
    }

    /// <summary>
    /// The type of place object this drawer can draw, edit and manipulate
    /// </summary>
    public abstract Type PlaceObjectType
    {
      get;
    }

    public abstract void Draw(PlaceObjectEditor editor, PlaceObject placeObject, GpsViewNET.Map map);

    public abstract ScreenBounds GetBounds(PlaceObject po, GpsViewNET.Map map);

    public abstract void Transform(GpsViewNET.Map map, PlaceObject ob, PlaceObjectEditor.SelectionRectangleParts part, Transaction t, GpsViewNET.Point startPoint, GpsViewNET.Point currentPoint);

    public abstract PlaceObject Create(Type type, Coordinate centerPosition, GpsViewNET.Map map);

    /// <summary>
    /// Implementations add their edits to t. The caller sends it.
    /// </summary>
    protected abstract void Shift(PlaceObject po, Coordinate shiftFromOriginal, Transaction t);

    /// <summary>
    /// Clears any temporary shift of the place object and records the shift as one transaction
    /// </summary>
    public void ShiftPlaceObject(PlaceObjectEditor editor, GpsViewNET.Map map, PlaceObject po, Coordinate shiftFromOriginal)
    {
      Transaction t = new Transaction("Move place object(s)");
      editor.TempShiftPlaceObject(map, po, new GpsViewNET.Point(0, 0), new Coordinate(0, 0));
      Shift(po, shiftFromOriginal, t);
      t.Send();
    }

    /// <summary>
    /// The on-screen bounding rectangle of a place object
    /// </summary>
    public class ScreenBounds
    {
      private GpsViewNET.Point _bottomLeft;
      private GpsViewNET.Point _topRight;

      public GpsViewNET.Point BottomLeft
      {
        get { return _bottomLeft; }
        set { _bottomLeft = value; }
      }

      public GpsViewNET.Point TopRight
      {
        get { return _topRight; }
        set { _topRight = value; }
      }
    }

    /// <summary>
    /// Each style adds handles to the previous one.
    /// </summary>
    public enum SelectionRectangleStyles
    {
      None = 0,
      Edges = 1,
      EdgesAndCorners = 2,
      EdgesCornersAndRotateHandle = 3,
    }
  }
}
