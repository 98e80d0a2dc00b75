/*
 * Declares two event delegate types, one passing PropertyEventArgs and one passing
 * OptionEventArgs.
 */
namespace GartaFen.Basic
{
	public delegate void ObjectSelected(object sender, PropertyEventArgs e);
	public delegate void OptionChanged(object sender, OptionEventArgs e);
}
