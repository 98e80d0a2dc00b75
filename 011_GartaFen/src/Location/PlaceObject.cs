using System.ComponentModel;
using GartaFen.Core;

namespace GartaFen.Location
{
	/// <summary>
	/// An object put on the map of a Place (pin, region, speaker). The Place hands it every new
	/// user location, in grid coordinates.
	/// </summary>
	public abstract class PlaceObject : RenamableScriptObject
	{
		/// <summary>
		/// Called with the user's location whenever the Place gets a new one.
		/// </summary>
		public virtual void UpdateLocation(Coordinate point)
		{
		}

		/// <summary>
		/// The Place the object is in, through any MapGroups; null once it is removed.
		/// </summary>
		[Browsable(false)]
		public Place Place
		{
			get { return Parent is MapGroup ? ((MapGroup)Parent).Place : Parent as Place; }
		}

		/// <summary>
		/// False when the MapGroup the object is in is hidden.
		/// </summary>
		[Browsable(false)]
		public bool Visible
		{
			get { return !(Parent is MapGroup) || ((MapGroup)Parent).Visible; }
		}

		/// <summary>
		/// Tells the views that the object has changed, so its drawing is redone.
		/// </summary>
		protected virtual void Refresh()
		{
			EaselEvents.RefreshScriptObject(this);
		}
	}
}
