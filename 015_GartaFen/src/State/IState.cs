namespace GartaFen.State
{
	/// <summary>
	/// Marks the objects that hold the state of a mediascape (variables, groups and lists): the
	/// items of the State section, of a StateGroup and of a StateList.
	/// </summary>
	public interface IState
	{
	}
}
