/*
 * Each place mode type supplies a mouse cursor: GPS and edit modes return the default arrow, while
 * move mode returns the hand cursor.
 */
using System.Windows.Forms;

namespace GartaFen.Location
{
	public abstract class PlaceMode
	{
		public abstract Cursor Cursor { get; }
	}


	public class GpsMode :PlaceMode
	{
		public override Cursor Cursor
		{
			get{return Cursors.Default;}
		}
	}

	public class EditMode :PlaceMode
	{
		public override Cursor Cursor
		{
			get{return Cursors.Default;}
		}
	}

	public class MoveMode :PlaceMode
	{
		public override Cursor Cursor
		{
			get{return Cursors.Hand;}
		}
	}
}
