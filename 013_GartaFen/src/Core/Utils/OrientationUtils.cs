namespace GartaFen.Core.Utils
{
	/// <summary>
	/// Compass directions of a heading in degrees.
	/// </summary>
	public class OrientationUtils
	{
		public delegate void OrientationChangedDelegate(int angle);

		/// <summary>
		/// The nearest of the eight directions, e.g. 0 and 350 give north and 100 gives east; a
		/// negative angle (no heading) gives undefined.
		/// </summary>
		public static Direction angleToDirection(int angle)
		{
			if (angle < 0)
				return Direction.undefined;
			int sector = ((angle % 360) * 2 + 45) / 90 % 8;
			return (Direction)(sector + (int)Direction.north);
		}

		public static bool IsNortherly(Direction d)
		{
			return d == Direction.northwest || d == Direction.north || d == Direction.northeast;
		}

		public static bool IsEasterly(Direction d)
		{
			return d == Direction.northeast || d == Direction.east || d == Direction.southeast;
		}

		public static bool IsSoutherly(Direction d)
		{
			return d == Direction.southeast || d == Direction.south || d == Direction.southwest;
		}

		public static bool IsWesterly(Direction d)
		{
			return d == Direction.southwest || d == Direction.west || d == Direction.northwest;
		}
	}
}
