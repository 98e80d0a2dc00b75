/*
 * Draws a speaker on the map as a range circle, an icon and a name label, and handles editing it
 * in the place editor. Draw keeps the IDs of the map objects it creates in the editor's DrawInfo,
 * so each redraw moves and resizes the same objects instead of adding new ones. GetBounds and
 * Transform both treat Range as a radius in grid units, converted to or from screen pixels at the
 * current map scale. Transform records range changes, and Shift records position changes, as
 * property edits in the given transaction.
 */
using System;

using GpsViewNET;
using GpsToolsNET;

using GartaFen.Core;
using GartaFen.Sections;
using GartaFen.Transactions;

namespace GartaFen.Location
{
	/// <summary>
	/// Summary description for SpeakerDrawer.
	/// </summary>
	public class SpeakerDrawer : BasePlaceObjectDrawer
	{
		public SpeakerDrawer() : base()
		{
			_penSpeaker = new Pen();
			_penSpeaker.Width = 2;
			_penSpeaker.Blue = 150;
		}
		
		private Pen _penSpeaker;
		private readonly string _speakerIconName = "Speaker.gif";
		/// <summary>
		/// Create turns this pixel size into grid units and doubles it for the range, so a new
		/// speaker's circle has a radius of 100 pixels at the zoom it was made at.
		/// </summary>
		int _newSpeakerSizePixels = 50;

		public override BasePlaceObjectDrawer.SelectionRectangleStyles SelectionRectangleStyle
		{
			get
			{
				return SelectionRectangleStyles.Edges;
			}
		}

		public override Type PlaceObjectType
		{
			get
			{
				return typeof(Speaker);
			}
		}

		public override void Draw(PlaceObjectEditor editor, PlaceObject placeObject, Map map)
		{
			Speaker speaker = placeObject as Speaker;
			if (speaker == null)
				return;

			// get drawinfo
			PlaceObjectEditor.DrawInfo di = editor.GetDrawInfo(speaker);
			// On the first draw there is no DrawInfo yet, so one is registered here, and the
			// object IDs stored in it below let later draws find their map objects again.
			if (di == null)
			{
				di = new PlaceObjectEditor.DrawInfo();
				di.Map = map;
				editor.SetPlaceObjectToDrawInfo(speaker, di);
			}

			// draw circle
			Ellipse circle = (Ellipse) editor.GetMapObject(map, di, PlaceObjectEditor.IDIndexes.Background1);
			if (circle == null)
			{
				circle = map.NewEllipse();
				Tracer.VerboseDebug("Created ellipse");
				di.IDs[(int) PlaceObjectEditor.IDIndexes.Background1] = circle.ID;
			}
			Position pos = LocationUtils.CoordinateToPosition(new Coordinate(speaker.X, speaker.Y), map);
			circle.Position = pos;
			// Range is a radius, so the ellipse is twice that size across. For example, a range
			// worth 30 pixels gives a 60 by 60 ellipse.
			int scale = LocationUtils.MapGridDistanceToPixels(speaker.Range, map);
			circle.Width = scale * 2;
			circle.Height = scale * 2;
			circle.Pen = _penSpeaker;

			// draw icon if one is specified
			Icon icon = editor.GetMapObject(map, di, PlaceObjectEditor.IDIndexes.Icon) as Icon;
			if (icon == null)
			{
				// If the icon cannot be made, the speaker is drawn without it. No ID is stored in
				// that case, so the next Draw tries again.
				try
				{
					icon = map.NewIcon(_speakerIconName);
					Tracer.VerboseDebug("Created speaker icon");
					di.IDs[(int) PlaceObjectEditor.IDIndexes.Icon] = icon.ID;
					editor.SetIdToPlaceObject(icon.ID, speaker);
				}
				catch (Exception)
				{
					Tracer.VerboseDebug("Can't find speaker icon: '{0}'", _speakerIconName);
				}
			}

			if (icon != null)
			{
				icon.Position = LocationUtils.CoordinateToPosition(new Coordinate(speaker.X, speaker.Y), map);
			}

			// draw label
			GpsViewNET.Label label = editor.GetMapObject(map, di, PlaceObjectEditor.IDIndexes.Label1) as GpsViewNET.Label;
			if (label == null)
			{
				label = editor.CreateLabel(map);
				di.IDs[(int) PlaceObjectEditor.IDIndexes.Label1] = label.ID;
				editor.SetIdToPlaceObject(label.ID, speaker);
			}

			label.Text = speaker.Name;
			label.Position = LocationUtils.CoordinateToPosition(new Coordinate(speaker.X, speaker.Y), map);
			label.OffsetY = 16;

			// update selection rectangle
			if (editor.IsSelected(speaker))
			{
				editor.UpdateSelectionRectange(map, editor.GetSelectionInfo(speaker), speaker);
			}
		}

		/// <summary>
		/// Return a rectangle containing this speaker's range circle
		/// </summary>
		public override BasePlaceObjectDrawer.ScreenBounds GetBounds(PlaceObject placeObject, Map map)
		{
			BasePlaceObjectDrawer.ScreenBounds b = new BasePlaceObjectDrawer.ScreenBounds();

			Speaker speaker = (Speaker) placeObject;
			int scale = LocationUtils.MapGridDistanceToPixels(speaker.Range, map);

			Point p = map.Position2Point(LocationUtils.CoordinateToPosition(new Coordinate(speaker.X, speaker.Y), map));

			// This is a square of side twice the radius around the centre. For example, a centre
			// at (200,150) with scale 40 gives (160,110) and (240,190).
			b.BottomLeft = new Point(p.X - scale, p.Y - scale);
			b.TopRight = new Point(p.X + scale, p.Y + scale);

			return b;
		}

		public override void Transform(Map map, PlaceObject ob, PlaceObjectEditor.SelectionRectangleParts part, Transaction t, Point startPoint, Point currentPoint)
		{
			Speaker speaker = (Speaker) ob;

			Position pos = LocationUtils.CoordinateToPosition(new Coordinate(speaker.X, speaker.Y), map);
			Point p = map.Position2Point(pos);

			// get where we are now
			int deltaXPixels = Math.Abs(currentPoint.X - p.X);
			int deltaYPixels = Math.Abs(currentPoint.Y - p.Y);

			// convert to grid distance
			double deltaX = LocationUtils.PixelsToMapGridDistance(deltaXPixels, map);
			double deltaY = LocationUtils.PixelsToMapGridDistance(deltaYPixels, map);

			// The edit is looked up by property name and reused, so repeated Transform calls
			// during one drag add only one Range edit to the transaction.
			PropertyEdit pe = t.GetPropertyEdit("Range");
			if (pe == null)
			{
				pe = new PropertyEdit(speaker, "Range", speaker.Range);
				t.AddEdit(pe);
			}

			// change selection rectangle size based on which portion was being dragged and how far
			switch (part)
			{
				case PlaceObjectEditor.SelectionRectangleParts.Left:
				case PlaceObjectEditor.SelectionRectangleParts.Right:
					speaker.Range = deltaX;
					break;
				case PlaceObjectEditor.SelectionRectangleParts.Top:
				case PlaceObjectEditor.SelectionRectangleParts.Bottom:
					speaker.Range = deltaY;
					break;
			}

			pe.NewValue = speaker.Range;
		}

		public override PlaceObject Create(Type type, Coordinate centerPosition, Map map)
		{
			double piece = LocationUtils.PixelsToMapGridDistance(_newSpeakerSizePixels, map);
			Speaker newSpeaker = (Speaker) Activator.CreateInstance(type);
			newSpeaker.X = centerPosition.X;
			newSpeaker.Y = centerPosition.Y;
			newSpeaker.Range = piece * 2;
			return newSpeaker;
		}

		protected override void Shift(PlaceObject po, Coordinate shiftFromOriginal, GartaFen.Transactions.Transaction t)
		{
			Speaker s = (Speaker) po;
			// The shift is added to the current position, and X and Y are recorded as two separate
			// edits in the transaction instead of being assigned here.
			double newX = s.X + shiftFromOriginal.X;
			double newY = s.Y + shiftFromOriginal.Y;
			t.AddEdit(new PropertyEdit(po, "X", newX));
			t.AddEdit(new PropertyEdit(po, "Y", newY));
		}
	}
}
