namespace GartaFen.Location {
  /// <summary>
  /// Draws pins on a map.
  /// </summary>
  public class PinDrawer : Sections.BasePlaceObjectDrawer {
    /// <summary>
    /// Initializes an instance of the PinDrawer class.
    /// </summary>
    public PinDrawer() {
    }
    /// <summary>
    /// Gets the rectangle style of this drawer.
    /// </summary>
    /// <remarks>
    /// This drawer does not require a rectangle to be drawn at all
    /// </remarks>
    public override SelectionRectangleStyles SelectionRectangleStyle {
      get { return SelectionRectangleStyles.None; }
    }

    /// <summary>
    /// The type of place object that this drawer is for
    /// </summary>
    public override System.Type PlaceObjectType {
      get { return typeof(Pin); }
    }
    private readonly string pinIconName = "pin.gif";

    /// <summary>
    /// Draws the shape on a map
    /// </summary>
    /// <param name="editor">Current editor being used</param>
    /// <param name="placeObject">Shape to be drawn</param>
    /// <param name="map">Map on which to draw the pin</param>
    public override void Draw(PlaceObjectEditor editor, PlaceObject placeObject, GpsViewNET.Map map) {
      Pin shape = placeObject as Pin;
      
      if ( shape == null ) { 
        return; 
      }
      
      // Draw info is created on first draw and cached in the editor so later draws reuse the same
      // map objects.
      PlaceObjectEditor.DrawInfo di = editor.GetDrawInfo(shape);

      if ( di == null ) {
        di = new PlaceObjectEditor.DrawInfo();
        di.Map = map;
        editor.SetPlaceObjectToDrawInfo(shape, di);
      }

      GpsViewNET.Icon pinIcon;
      
      pinIcon = editor.GetMapObject(map, di, PlaceObjectEditor.IDIndexes.Icon) as GpsViewNET.Icon;

      // The icon is created only once; afterwards only its position is updated.
      if ( pinIcon == null ) {
        try {
          pinIcon = map.NewIcon(pinIconName);
          Core.Tracer.VerboseDebug("Created Pin icon");

          // save ID for easier deletion
          di.IDs[(int)PlaceObjectEditor.IDIndexes.Icon] = pinIcon.ID;
          // Mapping the icon ID to the pin lets a click on the icon select this pin.
          editor.SetIdToPlaceObject(pinIcon.ID, shape);
        }
        catch(System.Exception) {
          Core.Tracer.VerboseDebug("Can't find pin icon: '{0}'", this.pinIconName);
        }
      }
      
      if ( pinIcon != null ) {
        pinIcon.Position = LocationUtils.CoordinateToPosition(new Core.Coordinate(shape.X,shape.Y),map);
      }

      GpsViewNET.Label label;
      
      label = editor.GetMapObject(map, di, PlaceObjectEditor.IDIndexes.Label1) as GpsViewNET.Label;
      
      // The label is created once and its text and position refreshed on every draw, so renames
      // show up.
      if ( label == null ) {
        label = editor.CreateLabel(map);
        
        // save ID for easier deletion
        di.IDs[(int)PlaceObjectEditor.IDIndexes.Label1] = label.ID;
        editor.SetIdToPlaceObject(label.ID, shape);
      }

      label.Text = shape.Name;
      label.Position = LocationUtils.CoordinateToPosition(new Core.Coordinate(shape.X,shape.Y),map);
      // The label is moved down by ten units so it does not cover the pin icon.
      label.OffsetY =10;     
    }

    /// <summary>
    /// Returns the bounding box for the supplied drawer
    /// </summary>
    public override ScreenBounds GetBounds(PlaceObject po, GpsViewNET.Map map){
      // An empty bounds means the pin has no selection area of its own.
      return new ScreenBounds();
    }

    /// <summary>
    /// Moves or resizes the supplied place object depending on the supplied part parameter
    /// </summary>
    /// <param name="map">Map on which to transform the shape</param>
    /// <param name="ob">Place object to be transformed</param>
    /// <param name="part">Part used to transform</param>
    /// <param name="t">Transaction used to transform the place object</param>
    /// <param name="startPoint">Point from when mouse down happened</param>
    /// <param name="currentPoint">Point where mouse up happened</param>
    public override void Transform(GpsViewNET.Map map, GartaFen.Location.PlaceObject ob, PlaceObjectEditor.SelectionRectangleParts part, Transactions.Transaction t, GpsViewNET.Point startPoint, GpsViewNET.Point currentPoint) {
    }

    /// <summary>
    /// Creates a place object of the specified type
    /// </summary>
    /// <param name="type">The type of place object to create</param>
    /// <param name="centerPosition">The center position of the place objects</param>
    /// <param name="map">The map used to get the position</param>
    /// <returns>The newly created place object</returns>
    public override PlaceObject Create(System.Type type, GartaFen.Core.Coordinate centerPosition, GpsViewNET.Map map) {
      var pin = new Pin();
      pin.X = centerPosition.X;
      pin.Y = centerPosition.Y;

      return pin;
    }

    /// <summary>
    /// Moves the supplied place object by the amount specified in shiftFromOriginal
    /// </summary>
    /// <param name="po">Place object to shift</param>
    /// <param name="shiftFromOriginal">Amount to shift in x and y coordinate space</param>
    /// <param name="t">Transaction to use for this shift</param>
    protected override void Shift(PlaceObject po, GartaFen.Core.Coordinate shiftFromOriginal, GartaFen.Transactions.Transaction t){
      // Positions are written as property edits in the transaction, so the move can be undone and
      // the pin is not changed directly here.
      Pin pin = (Pin)po;
      double x = pin.X + shiftFromOriginal.X;
      double y = pin.Y + shiftFromOriginal.Y;
      t.AddEdit(new GartaFen.Transactions.PropertyEdit(po, "X", x));
      t.AddEdit(new GartaFen.Transactions.PropertyEdit(po, "Y", y));
    }
  }
}
