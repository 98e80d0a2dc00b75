namespace GartaFen.Location
{
	/// <summary>
	/// A place object whose drawing depends on the zoom, so the place editor redraws it on every zoom.
	/// </summary>
	public interface IRedrawOnZoom
	{
	}
}
