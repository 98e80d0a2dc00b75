namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// We've got a location to display
	/// </summary>
	public interface ILocationConsumer : IScriptObject
	{
		/// <summary>
		/// Called when it's time to update the location
		/// x is the latitude, y the longitude
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		void UpdateLocation(double x, double y);
	}
}
