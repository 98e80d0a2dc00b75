namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// Marks the values that can be sent in a message: the items of a StateList.
	/// </summary>
	public interface IMessageContent
	{
	}
}
