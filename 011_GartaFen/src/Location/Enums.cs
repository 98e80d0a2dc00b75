/*
 * Enumerations for GPS settings: the unit in which speed is reported and the filter applied before
 * bearing changes are raised. The Description attributes carry the user-facing text for each type
 * and value.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace GartaFen.Location
{
	/// <summary>
	/// No explicit values are assigned, so MetersPerSecond is 0, KilometersPerHour 1 and
	/// MilesPerHour 2; reordering members changes these underlying integers.
	/// </summary>
	[Description("The units used for the Speed property of the GPS object")]
	public enum SpeedUnits
	{
		[Description("The property is measured in number of meters per second")]
		MetersPerSecond,

		[Description("The property is measured in number of kilometers per hour")]
		KilometersPerHour,

		[Description("The property is measured in number of miles per hour")]
		MilesPerHour,

	}

	/// <summary>
	/// NotFiltered is the first member, so it is the default value of an unset field of this type.
	/// </summary>
	[Description("The possible types of filter used reduce the number of incorrect OnNewAngle events. Use the value that is appropriate for the user of your project")]
	public enum BearingFilterMode
	{
		[Description("No filtering applied.  This means that the OnNewAngle event will be fired regularly, and the direction will constantly change even when the user is standing still")]
		NotFiltered,

		[Description("Use a filter optimized for walking.")]
		Walking,

		[Description("Use a filter optimized for driving.")]
		Driving

	}
}
