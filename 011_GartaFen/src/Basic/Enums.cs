/*
 * Enumerations for shape tools, editing states, and the compass-point handles, body or none of a
 * shape.
 */
namespace GartaFen.Basic
{
	public enum ShapeOptions
	{
		Select,
		Line,
		DrawRectangle,
		Arc,
		RoundedRectangle,
		Ellipse,
		ImageBox
	}

	public enum StatusOptions
	{
		Dormant,
		DrawRect,
		SelectionRect,
		Redim
	}

	public enum Corners
	{
		NW,
		SE,
		N,
		S,
		SW,
		W,
		NE,
		E,
		Body,
		None
	}
}
