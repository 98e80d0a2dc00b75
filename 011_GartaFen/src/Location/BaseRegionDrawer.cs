/*
 * Shared drawing logic for map regions. Draw looks up or creates the per-region DrawInfo held by
 * the PlaceObjectEditor and keeps its fill brush in step with the region's color. It then calls
 * the DrawRegion hook, which subclasses override to build their background shape. Last, it places
 * a name label at the region's center and refreshes the selection rectangle when the region is
 * selected.
 */
using GpsShapeNET;
using GpsViewNET;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Sections;
using GartaFen.Transactions;
using GpsToolsNET;

namespace GartaFen.Location
{
    public abstract class BaseRegionDrawer : BasePlaceObjectDrawer
    {
        /// <summary>
        /// Default on-screen size in pixels, which subclasses convert to map distance when they
        /// create a new region.
        /// </summary>
        protected const int _defaultRegionSizePixels = 50;
        protected BaseRegion.BoundingBox _polyBoundingBox = null;

        /// <summary>
        /// Outline pen shared by the shapes that subclasses draw; the constructor makes it gray
        /// (100,100,100) and 2 wide.
        /// </summary>
        protected Pen _penRegion = null;

        public BaseRegionDrawer()
        {
            _penRegion = new Pen();
            _penRegion.Red = 100;
            _penRegion.Blue = 100;
            _penRegion.Green = 100;
            _penRegion.Width = 2;
        }

        public override SelectionRectangleStyles SelectionRectangleStyle
        {
            get
            {
                return SelectionRectangleStyles.EdgesAndCorners;
            }
        }

        /// <summary>
        /// Hook called by Draw after the fill brush is updated and before the label is placed; the
        /// base version draws nothing.
        /// </summary>
        protected virtual void DrawRegion(BaseRegion region, PlaceObjectEditor editor, Map map, PlaceObjectEditor.DrawInfo info)
        {
        }

        /// <summary>
        /// child classes must populate the info.IDs array with any object (such as MapShapes and Ellipses)
        ///  so that the editor class knows which objects to remember.  
        ///  This is managed via the editor.SetIdToPlaceObject() method.
        ///The background MapShape or Ellipse should use the Indexes.background1.
        /// </summary>
        public override void Draw(PlaceObjectEditor editor, PlaceObject placeObject, Map map)
        {
            // Objects that are not a BaseRegion are ignored without drawing anything.
            BaseRegion region = placeObject as BaseRegion;
            if (region == null)
            {
                return;
            }

            //retrieve the objects from the data holder of the Editor class
            PlaceObjectEditor.DrawInfo info = editor.GetDrawInfo(region);
            // On the first draw of a region, the new DrawInfo gets an opaque brush in the region's
            // color and is registered with the editor, so later draws reuse the same brush and map
            // objects.
            if (info == null)
            {
                info = new PlaceObjectEditor.DrawInfo();
                info.FillBrush = new Brush();
                info.FillBrush.Red = (short)region.Color.R;
                info.FillBrush.Green = (short)region.Color.G;
                info.FillBrush.Blue = (short)region.Color.B;

                info.FillBrush.Transparent = false;

                info.Map = map;
                editor.SetPlaceObjectToDrawInfo(region, info);
            }

            // A Transparent color only sets the brush's Transparent flag. Any other color is
            // copied channel by channel into the existing brush on every draw, so color changes
            // show without recreating the brush.
            if (region.Color == System.Drawing.Color.Transparent)
                info.FillBrush.Transparent = true;
            else
            {
                info.FillBrush.Blue = (short)region.Color.B;
                info.FillBrush.Red = (short)region.Color.R;
                info.FillBrush.Green = (short)region.Color.G;
            }

            DrawRegion(region, editor, map, info); //children class visualize

            // The label is created once and its ID is stored in slot 3 of info.IDs, so later draws
            // find it again and only update its text and position.
            Label label = editor.GetMapObject(map, info, PlaceObjectEditor.IDIndexes.Label1) as Label;
            if (label == null)
            {
                label = editor.CreateLabel(map);
                info.IDs[3] = label.ID;
                editor.SetIdToPlaceObject(label.ID, region);
            }

            label.Text = region.Name;
            label.Position = LocationUtils.CoordinateToPosition(region.Center, map);

            if (editor.IsSelected(region) == true)
            {
                editor.UpdateSelectionRectange(map, editor.GetSelectionInfo(region), region);
            }
        }
    }
}
