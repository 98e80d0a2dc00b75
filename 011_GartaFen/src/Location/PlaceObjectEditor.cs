/*
 * Keeps the map-side drawing of PlaceObjects in step with the objects themselves: it creates new
 * objects, selects them, drags them and edits polygon points. Drawing and shape-specific
 * transforms go to a BasePlaceObjectDrawer looked up by the object's exact runtime type in a
 * static table shared by every editor. Lookup tables link each PlaceObject to the map object IDs
 * that draw it (DrawInfo) and to the IDs of its selection rectangle (SelectionInfo), and link
 * those IDs back again so a click on a map object can be turned into the object or handle that was
 * hit. A drag runs PrepareForDragging, then TempShiftPlaceObject on each mouse move, then
 * ShiftPlaceObject to commit. Polygon point editing runs EditPoints_PrepareForEditing(true), then
 * the move, add and delete calls, then EditPoints_FinalizeEdit and
 * EditPoints_PrepareForEditing(false).
 */
using System;
using System.Collections;
using GartaFen.Core;
using GartaFen.Transactions;
using GartaFen.Sections;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GpsViewNET;
using GpsShapeNET;
using GpsToolsNET;
using GartaFen.ScriptUtils;

namespace GartaFen.Location
{
    /// <summary>
    /// This class handles creating and selecting PlaceObjects.
    /// That is, it is used to create every new kind of PlaceObject and also
    /// to draw indiciators around objects on a Place map.
    /// </summary>
    public class PlaceObjectEditor
    {
        /// <summary>
        /// Slot numbers into DrawInfo.IDs, one per map object a drawer may create for a
        /// PlaceObject; a slot holding 0 means that part was never drawn.
        /// </summary>
        public enum IDIndexes
        {
            /// <summary>
            /// Only TempShiftPlaceObject and the point-editing methods treat slots by meaning, and
            /// they use Background1 as the polygon shape; Outline is left in place while dragging.
            /// </summary>
            Outline = 0,
            Background1 = 1,
            Background2,
            Label1,
            Label2,
            Icon,
        }

        /// <summary>
        /// Slot numbers into SelectionInfo.IDs; FindSelectionRectanglePart casts the slot where an
        /// ID is found straight back to this enum, so the order here is the storage order.
        /// </summary>
        public enum SelectionRectangleParts
        {
            Left = 0,
            Right,
            Top,
            Bottom,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            RotationHandle,
            
            /// <summary>
            /// Not a handle: its value, 9, is the length of SelectionInfo.IDs and the loop bound
            /// when handle IDs are registered.
            /// </summary>
            NumberOfHandles
        }

        /// <summary>
        /// Pixels added on each side of an edge line in UpdateEdge, so each edge bar is about 4
        /// pixels thick.
        /// </summary>
        private const int _selectionEdgeWidth = 2;
        /// <summary>
        /// Width and height in pixels of each corner ellipse drawn by UpdateCorner.
        /// </summary>
        private int _selectionCornerSize = 9;

        private Pen _penRegion;
        private Pen _penSpeaker;
        private Pen _penLabelFont;
        private Pen _penLabelOutline;
        private Brush _brushSelectionEdge;
        private Brush _brushSelectionCorner;
        private Brush _brushLabel;
        private Brush _brushLabelSelected;
        private TextFont _font = new TextFont();
        private bool _disposed = false;
        /// <summary>
        /// Static, so every editor instance shares one Type-to-drawer table; each constructor call
        /// refills it with new drawer instances, replacing earlier entries, including ones added
        /// through RegisterPlaceObjectDrawer.
        /// </summary>
        private static Hashtable _placeObjectTypeToDrawer = new Hashtable();
        /// <summary> holds PlaceObject->DrawInfo </summary>
        private Hashtable _placeObjectToDrawInfo = new Hashtable();
        /// <summary> holds id->PlaceObject </summary>
        private Hashtable _idToPlaceObject = new Hashtable();
        /// <summary> holds PlaceObject->SelectionInfo </summary>
        private Hashtable _placeObjectToSelectionInfo = new Hashtable();
        /// <summary> holds DrawObject ID -> SelectionInfo </summary>
        private Hashtable _idToSelectionInfo = new Hashtable();
        
        /// <summary> used during dragging to cache GPS objects original offsets </summary>
        private Hashtable _idToOffset = new Hashtable();

        /// <summary>
        /// IDs of the per-node ellipses shown while editing polygon points; the position in this
        /// list equals the node index, which EditPoints_GetNodeIndexFromID relies on.
        /// </summary>
        private ArrayList _editPoints_HandleIDs = new ArrayList(); // used for region "Edit Points"
        /// <summary>
        /// Icon file handed to Map.NewIcon for the rotation handle; if the map cannot load it,
        /// UpdateRotateHandle logs a warning and the handle is left out.
        /// </summary>
        private readonly string _rotateIconName = "rotate.gif";

        //==============================================================================


        public PlaceObjectEditor()
        {
            // Builds the shared pens, brushes and font once; CreateLabel, the selection parts and
            // the point handles all reuse these same instances rather than making their own.
            _penLabelOutline = new Pen();
            _penLabelOutline.Blue = 100;
            _penLabelOutline.Red = 100;
            _penLabelOutline.Green = 100;

            _brushLabel = new Brush();
            _brushLabel.Red = 150;
            _brushLabel.Blue = 150;
            _brushLabel.Green = 150;
            _brushLabel.Transparent = false;

            _brushLabelSelected = new Brush();
            _brushLabelSelected.Red = 0;
            _brushLabelSelected.Green = 0;
            _brushLabelSelected.Blue = 255;
            _brushLabelSelected.Transparent = false;

            _penRegion = new Pen();
            _penRegion.Red = 100;
            _penRegion.Blue = 100;
            _penRegion.Green = 100;
            _penRegion.Width = 2;

            _penSpeaker = new Pen();
            _penSpeaker.Width = 2;
            _penSpeaker.Blue = 150;

            _penLabelFont = new Pen();
            _penLabelFont.Blue = 255;
            _penLabelFont.Green = 255;
            _penLabelFont.Red = 255;

            _font.Color=_penLabelFont;
            _font.Bold = true;
            _font.Face = "Arial";
            _font.Size = 8;

            _brushSelectionEdge = new Brush();
            _brushSelectionEdge.Blue = 255;
            _brushSelectionEdge.Green = 0;
            _brushSelectionEdge.Red = 0;
            _brushSelectionEdge.Transparent = false;

            _brushSelectionCorner = new Brush();
            _brushSelectionCorner.Red = 0;
            _brushSelectionCorner.Green = 255;
            _brushSelectionCorner.Blue = 0;
            _brushSelectionCorner.Transparent = false;


            // Create an instance of each PlaceObjectDrawer
            Type[] typeList = TypeUtils.GetTypesOfClass(typeof(BasePlaceObjectDrawer), false);
            // Each BasePlaceObjectDrawer subclass is created through its parameterless constructor
            // and keyed by the PlaceObjectType it reports; if two drawers report the same type,
            // the one found later wins.
            foreach(Type type in typeList)
            {
                BasePlaceObjectDrawer drawer = Activator.CreateInstance(type) as BasePlaceObjectDrawer;
                _placeObjectTypeToDrawer[drawer.PlaceObjectType] = drawer;
            }
        }


        /// <summary>
        /// Only the lookup tables are cleared and set to null, and map objects stay on the map; a
        /// second call does nothing because of _disposed, but any other table-using method called
        /// afterwards would dereference null.
        /// </summary>
        public void Dispose()
        {
            if(!_disposed)
            {
                _disposed = true;
                _idToPlaceObject.Clear();
                _idToPlaceObject = null;
                _idToSelectionInfo.Clear();
                _idToSelectionInfo = null;
                _idToOffset.Clear();
                _idToOffset = null;
                _placeObjectToDrawInfo.Clear();
                _placeObjectToDrawInfo = null;
                _placeObjectToSelectionInfo.Clear();
                _placeObjectToSelectionInfo = null;
            }
        }
        

#region Creating PlaceObjects


        /// Create a new PlaceObject of the passed type and add it to the passed parent.
        /// The object will be centered at the passed position and added in a transaction.
        public PlaceObject CreatePlaceObject(Type type, Coordinate centerPosition, IScriptCollection parent, 
            float scale, Map map)
        {
            // Returns null, without creating or sending anything, when no drawer is registered for
            // exactly this type.
            BasePlaceObjectDrawer drawer = GetPlaceObjectDrawer(type);

            if (drawer != null)
            {
                // create and position new object
                PlaceObject ob = drawer.Create(type, centerPosition, map);

			    // rename to be unique
                try
                {
                    // If the rename throws ArgumentException, the object keeps the name its drawer
                    // gave it and is still added.
                    NameUtils.RenameObject(ob, MediascapeManager.Mediascape.GetValidUniqueName(ob.Name));
                }
                catch (ArgumentException )
                {
                    Tracer.Debug("CreatePlaceObject: Can't rename new object");
                }

                // create the transaction
			    Transaction createObj
				    = new Transaction("Add " + ob.GetType().Name);
			    // The add runs as a sent Transaction (AddRemoveEdit with true), so it goes through
			    // the transaction system rather than straight into parent; the object is returned
			    // whether or not the parent accepts it.
			    createObj.AddEdit(new AddRemoveEdit(ob, parent, true));
                createObj.Send();
                return ob;
            }
            return null;
        }


        /// <summary>
        /// Passes the dragged selection part and the start and current pixel points to the type's
        /// drawer, which records its edits on t; objects with no drawer are left unchanged.
        /// </summary>
        public void TransformPlaceObject(Map map, PlaceObject ob, SelectionRectangleParts part, Transaction t,
            Point startPoint, Point currentPoint)
        {
            BasePlaceObjectDrawer drawer = GetPlaceObjectDrawer(ob.GetType());
            if (drawer != null)
            {
                drawer.Transform(map, ob, part, t, startPoint, currentPoint);
            }
		}


        /// Returns the BasePlaceObjectDrawer for the passed type or null if one is not found.
        public BasePlaceObjectDrawer GetPlaceObjectDrawer(Type t)
        {
            // The Hashtable is keyed by exact Type, so a subclass of a registered PlaceObject type
            // gets null unless it has its own entry.
            return (_placeObjectTypeToDrawer[t] as BasePlaceObjectDrawer);
        }


        /// Registers <code>placeObjectDrawer</code> to be used when editing objects of <code>placeObjectType</code>
		public static void RegisterPlaceObjectDrawer(Type placeObjectType, BasePlaceObjectDrawer placeObjectDrawer)
		{
			// Overrides or adds an entry in the shared static table, so it affects every editor; a
			// later PlaceObjectEditor constructor replaces it again if a reflected drawer reports
			// the same type.
			_placeObjectTypeToDrawer[placeObjectType] = placeObjectDrawer;
		}


#endregion
#region FranSys Property Accessors

        /// <summary>
        /// Only Ellipse, Rectangle, Label, MapShape and Icon are recognised; any other IDrawObject
        /// gives 0, the same value the ID arrays use for an empty slot.
        /// </summary>
        public int GetIDFromIDrawObject(IDrawObject ob)
        {
            int id = 0;

            if(ob is Ellipse)
            {
                id = (ob as Ellipse).ID;
            }
            else if(ob is Rectangle)
            {
                id = (ob as Rectangle).ID;
            }
            else if(ob is GpsViewNET.Label)
            {
                id = (ob as GpsViewNET.Label).ID;
            }
            else if(ob is MapShape)
            {
                id = (ob as MapShape).ID;
            }
            else if(ob is Icon)
            {
                id = (ob as Icon).ID;
            }
            return id;
        }

        /// <summary> Return the placeobject associated with a given GPS id</summary>
        public PlaceObject FindPlaceObjectFromID(int id)
        {
            // Reads _idToPlaceObject, which this class fills only through SetIdToPlaceObject; an
            // unknown ID returns null and writes a debug trace.
            PlaceObject po = _idToPlaceObject[id] as PlaceObject;
            if(po == null)
            {
                Tracer.Debug("No placeobject with id {0} found", id);
            }
            return (po);
        }

        /// <summary> Removes associated map objects for a given PlaceObject. </summary> 
        public void RemovePlaceObject(Map map, PlaceObject o)
        {
            // Deletes the object's drawn parts and then its selection parts from map, and removes
            // every ID from the reverse lookup tables; with a null map the tables are still
            // cleaned but the map objects stay.
            DrawInfo info = GetDrawInfo(o);
            if(info != null)
            {
                foreach(int id in info.IDs)
                {
                    if(map != null)
                    {
                        IDrawObject ob = map.GetByID(id);
                        if(ob != null)
                        {
                            map.Delete(ob);
                        }
                    }
                    _idToPlaceObject.Remove(id);
                }
            }
            _placeObjectToDrawInfo.Remove(o);

            // Do the same things for the selection info if it exists
            SelectionInfo selectionInfo = (_placeObjectToSelectionInfo[o] as SelectionInfo);
            if(selectionInfo != null)
            {
                foreach(int id in selectionInfo.IDs)
                {
                    if(map != null)
                    {
                        IDrawObject ob = map.GetByID(id);
                        if(ob != null)
                        {
                            map.Delete(ob);
                        }
                    }
                    _idToSelectionInfo.Remove(id);
                }
                _placeObjectToSelectionInfo.Remove(o);
            }
        }

        /// <summary>
        /// Null when the object has not been drawn through this editor or has been removed.
        /// </summary>
        public DrawInfo GetDrawInfo(PlaceObject placeObject)
        {
            return _placeObjectToDrawInfo[placeObject] as DrawInfo;
        }

        /// <summary>
        /// Together with SetIdToPlaceObject, the only way the draw tables are filled; the DrawInfo
        /// stored here is what later selection, drag and z-order calls read.
        /// </summary>
        public void SetPlaceObjectToDrawInfo(PlaceObject po, DrawInfo info)
        {
            _placeObjectToDrawInfo[po] = info;
        }
        public void SetIdToPlaceObject(int id, PlaceObject po)
        {
            _idToPlaceObject[id] = po;
        }

        public SelectionInfo GetSelectionInfo(PlaceObject placeObject)
        {
            return _placeObjectToSelectionInfo[placeObject] as SelectionInfo;
        }

        /// <summary>
        /// Index by IDIndexes slot; an empty slot passes ID 0 to Map.GetByID.
        /// </summary>
        public IDrawObject GetMapObject(Map map, DrawInfo info, IDIndexes mapObjectType)
        {
            int id = info.IDs[(int)mapObjectType];
            return map.GetByID(id);
        }

#endregion

        /// <summary> Show or hide the selection rectangle and handles around a placeobject </summary>
        public void DisplaySelectionRectangle(PlaceObject placeObject, bool show)
        {
            // Hiding deletes the selection objects from the map stored in the SelectionInfo, not
            // from any map the caller holds; showing creates or refreshes them through
            // CreateSelectionRectangle.
            if(!show)
            {
                // hide it
                SelectionInfo info = _placeObjectToSelectionInfo[placeObject] as SelectionInfo;
                if(info != null)
                {
                    Map map = info.Map;
                    foreach(int id in info.IDs)
                    {
                        if(map != null)
                        {
                            IDrawObject ob = map.GetByID(id);
                            if(ob != null)
                            {
                                map.Delete(ob);
                            }
                        }
                        _idToSelectionInfo.Remove(id);
                    }
                    _placeObjectToSelectionInfo.Remove(placeObject);
                }
            }
            else
            {
                CreateSelectionRectangle(placeObject);
            }

        }

        public bool IsSelected(PlaceObject ob)
        {
            // An object counts as selected exactly while it has a SelectionInfo, so objects with
            // no map or no DrawInfo never count as selected.
            return !(ob == null || _placeObjectToSelectionInfo[ob] == null);
        }


        //==============================================================================
        
        /// <summary>
        /// In your FranSysObjectManager constructor, call this.
        /// </summary>
        public void PrepareForDragging()
        {
            // Labels and icons cache their offset from before the drag on the first shift, so this
            // must run before every drag. Otherwise, for a label whose offset was (5,3) and then
            // dragged by (10,0), a later drag of (20,0) would start from the cached (5,3) and give
            // (25,3) rather than (35,3).
            _idToOffset.Clear();
        }

        /// <summary>
        /// In your MouseMove implementation, call this BEFORE calling Map.Refresh to
        /// shift the VisiblObject from its current location by the given amount
        /// to make it appear to be dragged with the mouse.
        /// </summary>
        public void TempShiftPlaceObject(Map map, PlaceObject po, Point pixelShift, Coordinate coordinateShift)
        {
            // Moves only the map objects by pixel offsets, leaving the PlaceObject itself
            // unchanged; any exception is logged and swallowed so a failed preview does not end
            // the mouse handling.
            try
            {
                // Move visible objects
                DrawInfo info = _placeObjectToDrawInfo[po] as DrawInfo;
                if(info != null)
                {
                    for(int i = 0; i < info.IDs.Length; i++)
                    {
                        int id = info.IDs[i];
                        // Empty slots hold 0 and are skipped.
                        if(id != 0)
                        {
                            ShiftPrivitixObject(map, id, pixelShift);
                        }
                    }
                }
                SelectionInfo selectionInfo = _placeObjectToSelectionInfo[po] as SelectionInfo;
                if(selectionInfo != null)
                {
                    // move selection rectangle if any
                    foreach(int id in selectionInfo.IDs)
                    {
                        if(id != 0)
                        {
                            ShiftPrivitixObject(map, id, pixelShift);
                        }
                    }
                }
                // MapShape parts are skipped by ShiftPrivitixObject, so a polygon's Background1
                // shape is moved here instead, by rewriting every node from the region's stored
                // Points plus coordinateShift. For example, a point (100,200) with shift (5,-3)
                // puts the node at (105,197); because the nodes start from the stored points each
                // time, repeated calls do not add up.
                if(po is PolygonRegion && info != null)
                {
					PolygonRegion region = po as PolygonRegion;
                    MapShape shape = GetMapObject(map, info, IDIndexes.Background1) as MapShape;
                    if(shape != null)
                    {
                        GpsShapeNET.Shape gpsShape = shape.Shape;
                        // Loops over the shape's node count and reads region.Points at the same
                        // index, so the two must hold the same number of points.
                        for(int nodeIndex = 0; nodeIndex < gpsShape.NodeCount; nodeIndex++)
                        {
                            gpsShape.NodeIndex = nodeIndex;
                            gpsShape.X = region.Points[nodeIndex].X + coordinateShift.X;
                            gpsShape.Y = region.Points[nodeIndex].Y + coordinateShift.Y;
                            // don't move outline since it is for clicking only
                        }
                    }
                }
            }
            catch(Exception err)
            {
                Tracer.Error("TempShiftPlaceObject {0} {1}", 
                    err.GetType().Name, err.Message);
            }
        }


        /// <summary>
        /// In your Move implementation, call this AFTER calling Map.Refresh to reflect a final position.
        /// </summary>
        public void ShiftPlaceObject(Map map, PlaceObject po, Coordinate shiftFromOriginal)
        {
            // The final move is left to the drawer, which receives this editor as well as the map.
            BasePlaceObjectDrawer drawer = GetPlaceObjectDrawer(po.GetType());
            if (drawer != null)
            {
                drawer.ShiftPlaceObject(this, map, po, shiftFromOriginal);
            }
        }

        /// <summary>
        /// Call this from Selection when a selection happens to turn on refresh.
        /// </summary>
        public void SelectionChanged(Place currentPlace, IScriptObject[] newSelection)
        {
            // With no place or no map library, the selection tables are emptied without deleting
            // any map objects and no new selection is drawn.
            if(currentPlace == null || currentPlace.MapLib == null)
            {
                _placeObjectToSelectionInfo.Clear();
                _idToSelectionInfo.Clear();
                return;
            }
            // remove old selection rectangles
            foreach(DictionaryEntry entry in _placeObjectToSelectionInfo)
            {
                // Before its selection parts are deleted, each previously selected object's Label1
                // gets back the normal label brush, undoing the highlight set in
                // CreateSelectionRectangle.
                SelectionInfo selectionInfo = (SelectionInfo)entry.Value;
                Map map = selectionInfo.Map;
                if(map != null)
                {
                    // reset label brush
                    DrawInfo didsInfo = _placeObjectToDrawInfo[selectionInfo.PlaceObject] as DrawInfo;
                    if (didsInfo != null)
                    {
                        // Reads the label from the selection's map, not from the map library of
                        // currentPlace.
                        GpsViewNET.Label label = (map.GetByID(didsInfo.IDs[(int)IDIndexes.Label1]) as GpsViewNET.Label);
                        if (label != null)
                        {
                            label.Brush = _brushLabel;
                        }
                    }

                    foreach(int id in selectionInfo.IDs)
                    {
                        IDrawObject ob = map.GetByID(id);
                        if(ob != null)
                        {
                            map.Delete(ob);
                        }
                    }
                }
            }
            // The tables are cleared only after the loop, because removing entries from a
            // Hashtable while enumerating it is not allowed.
            _placeObjectToSelectionInfo.Clear();
            _idToSelectionInfo.Clear();

            // create selection rectangles for new selection
            foreach(IScriptObject so in newSelection)
            {
                // Entries that are not PlaceObjects become null here, and CreateSelectionRectangle
                // ignores null.
                PlaceObject ob = so as PlaceObject;
                CreateSelectionRectangle(ob);
            }
        }

        //=======================================================================================

        private void CreateSelectionRectangle(PlaceObject placeObject)
        {
            // Draw selection rectangle
            if(placeObject != null)
            {
                // A selection rectangle can only be built for an object already drawn, because the
                // map comes from its DrawInfo.
                DrawInfo drawInfo = GetDrawInfo(placeObject);
                if(drawInfo != null)
                {
                    Map map = drawInfo.Map;
                    if(map != null)
                    {
                        // see if selection info exists for this placeobject
                        SelectionInfo selectionInfo = _placeObjectToSelectionInfo[placeObject] as SelectionInfo;
                        // An existing SelectionInfo is reused so its handle IDs carry over, and
                        // UpdateSelectionRectange then moves those map objects instead of creating
                        // new ones.
                        if(selectionInfo == null)
                        {
                            // create selection info
                            selectionInfo = new SelectionInfo();
                            selectionInfo.Map = map;
                            selectionInfo.PlaceObject = placeObject;
                            _placeObjectToSelectionInfo.Add(placeObject, selectionInfo);
                        }
                        UpdateSelectionRectange(map, selectionInfo, placeObject);
                    }
                    else
                    {
                        Tracer.VerboseDebug("No Map for object {0}", placeObject.Name);
                    }

                    // Make label standout
                    GpsViewNET.Label label = (map == null ? null : map.GetByID(drawInfo.IDs[(int)IDIndexes.Label1]) as GpsViewNET.Label);
                    // The selected-label brush highlights the label; SelectionChanged puts the
                    // normal brush back on the next change, whereas
                    // DisplaySelectionRectangle(false) leaves the highlight in place.
                    if (label != null)
                    {
                        label.Brush = _brushLabelSelected;
                    }
                }
                else
                {
                    Tracer.VerboseDebug("No DrawObjectInfo for object {0}", placeObject.Name);
                }
            }
        }

        //=====================================================================================


        public void UpdateSelectionRectange(Map map, SelectionInfo si, PlaceObject placeObject)
        {
            // Builds or repositions the selection parts for the drawer's SelectionRectangleStyle:
            // edges always, corners for EdgesAndCorners and above, and the rotate icon only for
            // EdgesCornersAndRotateHandle; with no drawer or style None nothing is drawn.
            BasePlaceObjectDrawer drawer = GetPlaceObjectDrawer(placeObject.GetType());
            if(drawer == null)
            {
                return;
            }

            // see if selection rectangle style is enabled for this object
            if(drawer.SelectionRectangleStyle == BasePlaceObjectDrawer.SelectionRectangleStyles.None)
            {
                return;
            }
            
            // Get the rough rectangle the object occupies
		    BasePlaceObjectDrawer.ScreenBounds bounds = drawer.GetBounds(placeObject, map);

            // Compute the position of all the corners and edges
            Position topRight = map.Point2Position( new Point(bounds.BottomLeft.X, bounds.TopRight.Y) );
            // The four corners come from the drawer's pixel bounds. Variable topRight holds
            // (BottomLeft.X, TopRight.Y) and topLeft holds bounds.TopRight itself. With BottomLeft
            // (10,50) and TopRight (40,20), topRight comes from (10,20), bottomLeft from (10,50),
            // topLeft from (40,20) and bottomRight from (40,50).
            Position bottomLeft = map.Point2Position( bounds.BottomLeft );
            Position topLeft = map.Point2Position( bounds.TopRight );
            Position bottomRight = map.Point2Position( new Point(bounds.TopRight.X, bounds.BottomLeft.Y) );
            Position center = map.Point2Position( new Point( (bounds.TopRight.X+bounds.BottomLeft.X)/2, bounds.BottomLeft.Y) );

            // Create seleciton edges
            UpdateEdge( topRight, bottomLeft, ref si.IDs[(int)SelectionRectangleParts.Left], map, true);
            // Each call fills the slot by ref, so the ID of a newly created map object lands
            // directly in si.IDs; in the example above the Left edge runs at x=10 and the Right
            // edge at x=40.
            UpdateEdge( topLeft, bottomRight, ref si.IDs[(int)SelectionRectangleParts.Right], map, true);
            UpdateEdge( topRight, topLeft, ref si.IDs[(int)SelectionRectangleParts.Top], map, false);
            UpdateEdge( bottomLeft, bottomRight, ref si.IDs[(int)SelectionRectangleParts.Bottom], map, false);

            if(drawer.SelectionRectangleStyle == BasePlaceObjectDrawer.SelectionRectangleStyles.EdgesAndCorners ||
                drawer.SelectionRectangleStyle == BasePlaceObjectDrawer.SelectionRectangleStyles.EdgesCornersAndRotateHandle)
            {
                // Create corners
                UpdateCorner(map, topLeft, ref si.IDs[(int)SelectionRectangleParts.TopRight]);
                // The slot names follow the bounds: the TopRight slot gets the handle at
                // bounds.TopRight, and the TopLeft slot gets the one at (BottomLeft.X,
                // TopRight.Y).
                UpdateCorner(map, topRight, ref si.IDs[(int)SelectionRectangleParts.TopLeft]);
                UpdateCorner(map, bottomLeft, ref si.IDs[(int)SelectionRectangleParts.BottomLeft]);
                UpdateCorner(map, bottomRight, ref si.IDs[(int)SelectionRectangleParts.BottomRight]);
            }

            if(drawer.SelectionRectangleStyle == BasePlaceObjectDrawer.SelectionRectangleStyles.EdgesCornersAndRotateHandle)
            {
                // The rotate icon is placed at the bottomLeft position; if the icon file cannot be
                // loaded, its slot keeps its previous value.
                UpdateRotateHandle(map, bottomLeft, ref si.IDs[(int)SelectionRectangleParts.RotationHandle]);
            }

            // Registers every slot, drawn or not, so that a click on any handle can be traced back
            // through FindSelectionRectanglePart.
            for(int i=0; i<(int)SelectionRectangleParts.NumberOfHandles;i++)
            {
                _idToSelectionInfo[si.IDs[i]] = si;
            }
        }

        //---------------------------------------------------------------------------------------------

        // Helper for making the corners around a selected object
        private void UpdateCorner(Map map, Position topRight, ref int id)
        {
            // An ID that no longer resolves to an Ellipse, including 0, makes a new corner, and
            // its ID is written back through ref; in every case the position is then updated.
            Ellipse corner = map.GetByID(id) as Ellipse;
            if(corner == null)
            {
                corner = map.NewEllipse();
                corner.Brush = _brushSelectionCorner;
                corner.Width = _selectionCornerSize;
                corner.Height = _selectionCornerSize;
                id = corner.ID;
            }
            corner.Position = topRight;
        }


        // Helper for making the rotation handle above a selected object
        private void UpdateRotateHandle(Map map, Position center, ref int id)
        {
            // The icon is created once and reused on later updates; only its position and offsets
            // are set on each call.
            Icon rotateIcon = map.GetByID(id) as Icon;
            if(rotateIcon == null)
            {
                try
                {
                    // NewIcon failing for any reason is treated as a missing icon file: a warning
                    // is logged and the method returns with id unchanged.
                    rotateIcon = map.NewIcon(_rotateIconName);
                }
                catch(Exception)
                {
                    Tracer.Warning("Can't find rotate icon ({0})", _rotateIconName);
                    return;
                }
                id = rotateIcon.ID;
            }
            rotateIcon.Position = center;
            // The offsets are fixed pixel values, so the handle keeps the same screen distance
            // from its anchor at any zoom.
            rotateIcon.OffsetX = -12;
            rotateIcon.OffsetY = -12; // 12 pixels above center
        }


        // Helper for making the edges of a selected object
        private void UpdateEdge(Position bottomOrLeft, Position topOrRight,
            ref int edgeID, Map map, bool vertical)
        {
            // The geographic ends are turned into pixels, widened by _selectionEdgeWidth and
            // turned back, so the bar has a constant pixel thickness at any zoom.
            Position p1 = bottomOrLeft.Copy();
            Position p2 = topOrRight.Copy();

            GpsViewNET.Rectangle r = map.GetByID(edgeID) as GpsViewNET.Rectangle;
            if(r == null)
            {
                r = map.NewRectangle();
                r.Brush = _brushSelectionEdge;
                edgeID = r.ID;
            }

            // Vertical edges widen along X and horizontal edges along Y. A left edge from pixel
            // (10,20) to (10,50) becomes a rectangle from (8,20) to (12,50).
            if(vertical)
            {
				Point bl, tr;
				bl = map.Position2Point(p1);
				tr = map.Position2Point(p2);
				bl.X -= _selectionEdgeWidth;
				tr.X += _selectionEdgeWidth;
				p1 = map.Point2Position(bl);
				p2 = map.Point2Position(tr);
            }
            else
            {
				Point bl, tr;
				bl = map.Position2Point(p1);
				tr = map.Position2Point(p2);
				bl.Y -= _selectionEdgeWidth;
				tr.Y += _selectionEdgeWidth;
				p1 = map.Point2Position(bl);
				p2 = map.Point2Position(tr);
            }
            // The rectangle is repositioned on every call, whether it is new or reused.
            r.Position1 = p1;
            r.Position2 = p2;
        }

        //---------------------------------------------------------------------

		public PlaceObject FindSelectionRectanglePart(int id, out SelectionRectangleParts selectedPart)
		{
			// Resolves an ID from a map click to its owning PlaceObject and the part hit; an ID
			// that is not a selection part returns null.
			SelectionInfo info = _idToSelectionInfo[id] as SelectionInfo;
			// Default part, reported when the ID is not found in the info's slots.
			selectedPart = SelectionRectangleParts.Bottom;

			if(info != null)
			{
				// Got several identical looking selection parts.  We can determine exactly which one was hit.
				for(int i=0; i<info.IDs.Length; i++)
				{
					// The slot index is the SelectionRectangleParts value, because
					// UpdateSelectionRectange stores each part at its enum slot.
					if(info.IDs[i] == id)
					{
						selectedPart = (SelectionRectangleParts)i;
						break;
					}
				}
				return info.PlaceObject;
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// New labels share this editor's font, brush and outline pen objects with every other
		/// label it creates.
		/// </summary>
		public GpsViewNET.Label CreateLabel(Map map)
        {
            GpsViewNET.Label label = map.NewLabel();
            label.TextFont = _font;
            label.Brush = _brushLabel;
            label.Pen = _penLabelOutline;
            return label;
        }

        // Whether this is ellipse or label, we track offsets since we move
        // Fransys objects from their origin.
        private void ShiftPrivitixObject(Map map, int id, Point shift)
        {
            // Applies a drag offset to one map object by type: ellipses and rectangles get the
            // shift as their whole offset, labels and icons get the shift added to the offset
            // cached at the start of the drag, and MapShapes are left for the polygon code in
            // TempShiftPlaceObject.
            Point original = _idToOffset[id] as Point;
            IDrawObject ob = map.GetByID(id);
            if(ob != null)
            {
                // Ellipse offsets are overwritten, not added to, so these objects are assumed to
                // rest at offset 0 outside a drag.
                if(ob is Ellipse)
                {
                    Ellipse e = (Ellipse)ob;
                    e.OffsetX = shift.X;
                    e.OffsetY = shift.Y;
                }
                else if(ob is GpsViewNET.Label)
                {
                    GpsViewNET.Label l = (GpsViewNET.Label)ob;
                    // The first shift in a drag caches the label's existing offset, so it is not
                    // lost; later shifts are added to that cached offset. With a cached offset of
                    // (5,3) and a shift of (10,-2), the result is (15,1).
                    if(original == null)
                    {
                        original = new Point(l.OffsetX, l.OffsetY);
                        _idToOffset[id] = original;
                    }
                    l.OffsetX = original.X + shift.X;
                    l.OffsetY = original.Y + shift.Y;
                }
                else if(ob is GpsViewNET.Rectangle)
                {
                    // Like ellipses, rectangle offsets are replaced by the shift.
                    GpsViewNET.Rectangle r = (GpsViewNET.Rectangle)ob;
                    r.OffsetX = shift.X;
                    r.OffsetY = shift.Y;
                }
                else if(ob is MapShape)
                {
                    // will be updated by the actual polygon region
                }
                else if(ob is Icon)
                {
                    // Icons keep their own offsets, such as the -12,-12 of the rotate handle, so
                    // they are cached and added to like labels.
                    Icon r = (Icon)ob;
                    if(original == null)
                    {
                        original = new Point(r.OffsetX, r.OffsetY);
                        _idToOffset[id] = original;
                    }
                    r.OffsetX = original.X + shift.X;
                    r.OffsetY = original.Y + shift.Y;
                }
                else
                {
                    // Any other type is only logged and not moved.
                    Tracer.Error("ShiftPrivitixObject: object type not found {0}", ob.ObjectType);
                }
            }
        }

        /// <summary> Puts a place object at the top of the 'z' histogram. </summary>
        public void BringToFront(Map lib, PlaceObject po)
		{
			// Slots are visited from Outline to Icon, calling SetIndex(ob, -1) on each part that
			// exists; empty slots and IDs missing from the map are skipped.
			DrawInfo info = _placeObjectToDrawInfo[po] as DrawInfo;

			if(info != null)
			{
				for(int i=0; i<info.IDs.Length; i++)
				{
					int id = info.IDs[i];
					if(id != 0)
					{
						IDrawObject ob = lib.GetByID(id);
						if(ob != null)
						{
							// The -1 index is passed to GpsViewNET's Map.SetIndex; each later slot
							// is placed after the earlier ones.
							lib.SetIndex(ob, -1);
						}
					}
				}
			}
		}

		/// <summary> Puts a place object at the bottom of the 'z' histogram. </summary>
        public void SendToBack(Map lib, PlaceObject po)
		{
			DrawInfo info = _placeObjectToDrawInfo[po] as DrawInfo;

			if(info != null)
			{
				// Runs from the last slot to the first, the reverse of BringToFront, setting index
				// 1 on each part that exists.
				for(int i=info.IDs.Length-1; i>=0; i--)
				{
					int id = info.IDs[i];
					if(id != 0)
					{
						IDrawObject ob = lib.GetByID(id);
						if(ob != null)
						{
							lib.SetIndex(ob, 1);
						}
					}
				}
			}
		}



        /// <summary> Removes all the visible parts of every PlaceObject in a place </summary>
		public void Place_Remove(Place place)
		{
            // Both the drawn parts and any selection parts of each object are deleted from the
            // place's map library, and their IDs are removed from the tables.
            foreach(PlaceObject po in place.GetAllPlaceObjects())
            {
                RemovePlaceObject(place.MapLib, po);
            }
		}


        #region Edit Points


        /// <summary>
        /// This stores the IDs of the map objects that draw a PlaceObject.
        /// </summary>
        public class DrawInfo
        {
            /// <summary>
            /// The map the IDs belong to; the point-editing methods do nothing when it is null.
            /// </summary>
            private Map _map;
            /// <summary>
            /// Six slots, one per IDIndexes value up to Icon; a slot holding 0 means no map object.
            /// </summary>
            private int[] _ids = new int[(int)IDIndexes.Icon + 1]; // number of GPS objects per polygon
            private Brush _fillBrush;


            /// <summary>
            /// Set by whoever fills the DrawInfo; CreateSelectionRectangle draws selection parts
            /// onto this map.
            /// </summary>
            public Map Map
            {
                set
                {
                    _map = value;
                }
                get
                {
                    return _map;
                }
            }
            public int[] IDs
            {
                get
                {
                    return _ids;
                }
            }
            public Brush FillBrush
            {
                get
                {
                    return _fillBrush;
                }
                set
                {
                    _fillBrush = value;
                }
            }
        }

        #endregion

        #region Selection

        /// <summary>
        /// IDs of the map objects forming one object's selection rectangle, with the map they live
        /// on, so they can be deleted later without the caller supplying the map.
        /// </summary>
        public class SelectionInfo
        {
            /// <summary>
            /// Read back by FindSelectionRectanglePart to report which object a clicked handle
            /// belongs to.
            /// </summary>
            private PlaceObject _placeObject;
            private Map _map;
            private int[] _ids = new int[(int)SelectionRectangleParts.NumberOfHandles];

            public PlaceObject PlaceObject
            {
                set
                {
                    _placeObject = value;
                }
                get
                {
                    return _placeObject;
                }
            }
            public Map Map
            {
                get
                {
                    return _map;
                }
                set
                {
                    _map = value;
                }
            }
            public int[] IDs
            {
                get
                {
                    return _ids;
                }
            }
        }

        #endregion
        #region PolygonRegion


        /// <summary>
        /// One array for the whole editor, so only one polygon's point edit can be undone at a
        /// time; it holds the z index of each DrawInfo slot, or 0 for slots with no map object.
        /// </summary>
        private int[] _editPoint_OriginalZOrder = new int[0];

        /// <summary>
        /// With editing true, this saves each part's z index, brings the region to front, hides its
        /// selection rectangle, deletes its Label1 and builds a handle per node. With editing
        /// false, it deletes the handles, shows the selection again, redraws the region through its
        /// drawer and puts the saved z indexes back.
        /// </summary>
        public void EditPoints_PrepareForEditing(PolygonRegion region, bool editing)
        {
            DrawInfo info = _placeObjectToDrawInfo[region] as DrawInfo;
            if (info != null && info.Map != null)
            {
                Map lib = info.Map;
                // If the DrawInfo or its map is missing, the call does nothing in either mode.
                if (editing)
                {
                    // Stuff we want to hide
                    _editPoint_OriginalZOrder = new int[info.IDs.Length];
                    for (int i = 0; i < info.IDs.Length; i++)
                    {
                        IDrawObject idob = lib.GetByID(info.IDs[i]);
                        if (idob != null)
                        {
                            _editPoint_OriginalZOrder[i] = lib.GetIndex(idob);
                        }
                    }

                    // Stuff we want to display
                    BringToFront(lib, region);
                    // The selection rectangle is hidden so its handles do not overlap the node
                    // handles, which are drawn with the same corner brush.
                    DisplaySelectionRectangle(region, false);

                    // Hide outline and text since there are hard to see sometimes
                    GpsViewNET.Label l = GetMapObject(lib, info, PlaceObjectEditor.IDIndexes.Label1) as GpsViewNET.Label;
                    if (l != null)
                    {
                        // The label is deleted rather than hidden, so its slot in info.IDs then
                        // refers to an ID that no longer resolves.
                        lib.Delete(l);
                    }

                    // Create the handles
                    if (lib != null)
                    {
                        // This check is always true here, because info.Map was already checked for
                        // null above.
                        EditPoints_RebuildHandles(lib, info);
                    }
                }
                else
                {
                    // Delete old points
                    foreach (int id in _editPoints_HandleIDs)
                    {
                        // Each handle created by EditPoints_RebuildHandles is deleted before the
                        // list is cleared.
                        IDrawObject ob = lib.GetByID(id);
                        lib.Delete(ob);
                    }

                    _editPoints_HandleIDs.Clear();

                    // Stuff we want to display
                    DisplaySelectionRectangle(region, true);

                    // Redraw region in case edit was canceled
                    DrawPlaceObject(region, lib);

                    // Stuff we want to hide
                    for (int i = 0; i < _editPoint_OriginalZOrder.Length; i++)
                    {
                        // The z indexes are restored by slot using the IDs in info, read before
                        // DrawPlaceObject ran; each slot's ID is looked up again and skipped if it
                        // no longer resolves.
                        IDrawObject idob = lib.GetByID(info.IDs[i]);
                        if (idob != null)
                        {
                            lib.SetIndex(idob, _editPoint_OriginalZOrder[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the handles from scratch after any node count change, because handle positions
        /// in the list must match node indexes.
        /// </summary>
        private void EditPoints_RebuildHandles(Map map, DrawInfo info)
        {
            // Delete old points
            foreach (int id in _editPoints_HandleIDs)
            {
                IDrawObject ob = map.GetByID(id);
                map.Delete(ob);
            }

            _editPoints_HandleIDs.Clear();

            // Create handles for each node

            MapShape mapShape = (GetMapObject(map, info, IDIndexes.Background1) as MapShape);
            if (mapShape != null)
            {
                // Shape.NodeIndex is a cursor: setting it selects which node Shape.Position reads,
                // so the order of these two steps matters.
                for (int i = 0; i < mapShape.Shape.NodeCount; i++)
                {
                    mapShape.Shape.NodeIndex = i;
                    GpsViewNET.Ellipse ellipse = map.NewEllipse();
                    // Handles are 8 pixels, one smaller than selection corners, and reuse the
                    // corner brush.
                    ellipse.Position = mapShape.Shape.Position.Copy();
                    ellipse.Width = 8;
                    ellipse.Height = 8;
                    ellipse.Brush = _brushSelectionCorner;
                    _editPoints_HandleIDs.Add(ellipse.ID);
                }
            }
        }

        /// <summary>
        /// Maps a clicked handle ID back to its polygon node through its position in
        /// _editPoints_HandleIDs.
        /// </summary>
        public int EditPoints_GetNodeIndexFromID(int id)
        {
            if (_editPoints_HandleIDs != null)
            {
                for (int i = 0; i < _editPoints_HandleIDs.Count; i++)
                {
                    if ((int)_editPoints_HandleIDs[i] == id)
                    {
                        return i;
                    }
                }

            }
            // -1 means the ID is not a node handle; EditPoints_MovePolygonPoint ignores -1.
            return -1;
        }

        /// <summary>
        /// Moves only the drawn shape and its handle; the region's stored Points stay unchanged
        /// until EditPoints_FinalizeEdit records them.
        /// </summary>
        public void EditPoints_MovePolygonPoint(int selected, PolygonRegion region, Position newPosition)
        {
            // A -1 from EditPoints_GetNodeIndexFromID or a null region means no change is made.
            if (selected != -1 && region != null)
            {
                DrawInfo info = _placeObjectToDrawInfo[region] as DrawInfo;
                if (info != null && info.Map != null)
                {
                    Map lib = info.Map;
                    if (lib != null)
                    {
                        MapShape shape = GetMapObject(lib, info, PlaceObjectEditor.IDIndexes.Background1) as MapShape;
                        // Setting the cursor first makes the following Position write move that
                        // node.
                        shape.Shape.NodeIndex = selected;
                        shape.Shape.Position = newPosition;

                        // Move handle too
                        Ellipse e = lib.GetByID((int)_editPoints_HandleIDs[selected]) as Ellipse;
                        if (e != null)
                        {
                            e.Position = newPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the shape's current nodes as Coordinates and adds a PropertyEdit on "Points" to
        /// the caller's transaction; sending it is left to the caller.
        /// </summary>
        public void EditPoints_FinalizeEdit(PolygonRegion polygonRegion, Transaction t)
        {
            DrawInfo info = _placeObjectToDrawInfo[polygonRegion] as DrawInfo;
            if (info != null && info.Map != null)
            {
                Map lib = info.Map;
                if (lib != null)
                {
                    // Nodes are read in shape order, so the new Points keep the order they had on
                    // the map.
                    CoordinateCollection col = new CoordinateCollection();
                    MapShape shape = GetMapObject(lib, info, PlaceObjectEditor.IDIndexes.Background1) as MapShape;
                    if (shape != null)
                    {
                        for (int i = 0; i < shape.Shape.NodeCount; i++)
                        {
                            shape.Shape.NodeIndex = i;
                            col.Add(LocationUtils.PositionToCoordinate(shape.Shape.Position));
                        }

                        // Nothing is added when the shape is missing, so the region's Points then
                        // stay as they were.
                        t.AddEdit(new PropertyEdit(polygonRegion, "Points", col));

                    }
                }
            }
        }

        /// <summary>
        /// Deletes one node from the drawn shape only; the change is stored only once
        /// EditPoints_FinalizeEdit runs.
        /// </summary>
        public void EditPoints_DeleteNode(PolygonRegion region, int node)
        {
            DrawInfo info = _placeObjectToDrawInfo[region] as DrawInfo;
            if (info != null && info.Map != null)
            {
                Map lib = info.Map;
                if (lib != null)
                {
                    MapShape shape = GetMapObject(lib, info, PlaceObjectEditor.IDIndexes.Background1) as MapShape;
                    if (shape != null)
                    {
                        // Keeps at least three nodes: a triangle refuses the delete and logs an
                        // error, while a square drops to three.
                        if (shape.Shape.NodeCount > 3)
                        {
                            shape.Shape.NodeIndex = node;
                            shape.Shape.DeleteNode();

                            // Node indexes after the deleted one move down by one, so the handles
                            // are rebuilt to keep list position equal to node index.
                            EditPoints_RebuildHandles(lib, info);
                        }
                        else
                        {
                            Tracer.Error("Can't delete node. Polygons must have at least three nodes");
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Finds the edge nearest pos, including the closing edge from the last node back to the
        /// first, and returns the node index from FindClosestVector, or -1 when there is no shape
        /// or map.
        /// </summary>
        public int EditPoints_GetVectorClickedOn(PolygonRegion region, Position pos)
        {
            DrawInfo info = _placeObjectToDrawInfo[region] as DrawInfo;
            if (info != null && info.Map != null)
            {
                Map lib = info.Map;
                if (lib != null)
                {
                    MapShape shape = GetMapObject(lib, info, IDIndexes.Background1) as MapShape;
                    if (shape != null)
                    {
                        GpsShapeNET.Shape gps = shape.Shape;
                        // A copy of node 0's position is taken before the temporary node is added.
                        gps.NodeIndex = 0;
                        Position origPosition = shape.Shape.Position.Copy();
                        // Adds a node, which NodeIndex then points at, and gives it node 0's
                        // position so the loop closes. For a triangle 0,1,2 the temporary node 3
                        // lies on node 0, so segment 2–3 stands for the closing edge.
                        gps.NewNode(-1);
                        gps.Position = origPosition;

                        // Saved before FindClosestVector moves the cursor, so the temporary node
                        // can be found again to delete it.
                        int nodeAddedAt = gps.NodeIndex; // this is index of newly added looped node
                        gps.FindClosestVector(pos);
                        int vectorClickedOn = gps.NodeIndex;

                        // Deleting the temporary node leaves the shape with the same nodes it had
                        // before the call.
                        gps.NodeIndex = nodeAddedAt;
                        gps.DeleteNode();

                        // Meant to be passed as insertAfterNode to EditPoints_AddNode.
                        return vectorClickedOn;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Inserts a node right after insertAfterNode, on the drawn shape only.
        /// </summary>
        public void EditPoints_AddNode(PolygonRegion region, Position pos, int insertAfterNode)
        {
            DrawInfo info = _placeObjectToDrawInfo[region] as DrawInfo;
            if (info != null && info.Map != null)
            {
                Map lib = info.Map;
                if (lib != null)
                {
                    MapShape shape = GetMapObject(lib, info, IDIndexes.Background1) as MapShape;
                    if (shape != null)
                    {
                        shape.Shape.NodeIndex = insertAfterNode;
                        // The new node goes at insertAfterNode + 1: after node 2 it becomes node
                        // 3, and the old node 3 onward move up by one.
                        shape.Shape.NewNode(insertAfterNode + 1);
                        // Depends on NewNode leaving the cursor on the new node, so this write
                        // places the new node rather than moving a neighbour.
                        shape.Shape.Position = pos; // node at new position

                        // Handles are rebuilt because node indexes after the insert have moved.
                        EditPoints_RebuildHandles(lib, info);
                    }
                }
            }
        }
        #endregion 







#region Putting PlaceObjects on map
		/// <summary> Adds a visual representation of the place object onto the given map. 
		/// When PlaceObjects are redrawn, the DrawInfo is used to find the objects.</summary> 
        public void DrawPlaceObject(PlaceObject o, Map map)
        {
            // Looks up the drawer by the object's exact type, as GetPlaceObjectDrawer does;
            // objects with no drawer are not drawn.
            BasePlaceObjectDrawer drawer 
                = (_placeObjectTypeToDrawer[o.GetType()] as BasePlaceObjectDrawer);
            if(drawer != null)
            {
                // The editor passes itself to the drawer along with the object and map.
                drawer.Draw(this, o, map);
            }
        }
#endregion
    }
}
