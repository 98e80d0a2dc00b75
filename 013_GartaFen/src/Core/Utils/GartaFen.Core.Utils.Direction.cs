using System.ComponentModel;

namespace GartaFen.Core.Utils
{
	/// <summary>
	/// Compass direction of travel
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Not enough information to calculate the direction
		/// </summary>
		[Description("The system does not have enough infomation to calculate the direction")]
		undefined,

		/// <summary>
		/// Heading north
		/// </summary>
		[Description("Heading north")]
		north,

		/// <summary>
		/// Heading northeast
		/// </summary>
		[Description("Heading northeast")]
		northeast,

		/// <summary>
		/// Heading east
		/// </summary>
		[Description("Heading east")]
		east,

		/// <summary>
		/// Heading southeast
		/// </summary>
		[Description("Heading southeast")]
		southeast,

		/// <summary>
		/// Heading south
		/// </summary>
		[Description("Heading south")]
		south,

		/// <summary>
		/// Heading southwest
		/// </summary>
		[Description("Heading southwest")]
		southwest,

		/// <summary>
		/// Heading west
		/// </summary>
		[Description("Heading west")]
		west,

		/// <summary>
		/// Heading northwest
		/// </summary>
		[Description("Heading northwest")]
		northwest
	}
}
