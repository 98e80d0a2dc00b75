using System.ComponentModel;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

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
		/// Tells the views that the object has changed, so its drawing is redone.
		/// </summary>
		protected virtual void Refresh()
		{
			EaselEvents.RefreshScriptObject(this);
		}
	}
}
