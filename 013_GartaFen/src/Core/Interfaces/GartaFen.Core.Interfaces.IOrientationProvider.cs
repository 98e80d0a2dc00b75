using GartaFen.Core.Utils;

namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// Method that is called when we get our orientation
	/// </summary>
	public interface IOrientationProvider : IScriptObject
	{
		/// <summary>
		/// The current orientation angle (in compass angles, 0 - 360, 0 = north)
		/// </summary>
		int Angle { get; }

		/// <summary>
		/// The bearing corresponding to angle
		/// </summary>
		GartaFen.Core.Utils.Direction Bearing { get; }

		/// <summary>
		/// Are we heading generally northwards (north, north-west, north-east)?
		/// </summary>
		bool Northerly { get; }

		/// <summary>
		/// Are we heading generally eastwards (east, north-east, south-east)?
		/// </summary>
		bool Easterly { get; }

		/// <summary>
		/// Are we heading generally southwards (south, south-west, south-east)?
		/// </summary>
		bool Southerly { get; }

		/// <summary>
		/// Are we heading generally westwards (west, north-west, south-west)?
		/// </summary>
		bool Westerly { get; }

		/// <summary>
		/// Raised when the orientation changes
		/// </summary>
		event OrientationUtils.OrientationChangedDelegate OrientationChanged;
	}
}
