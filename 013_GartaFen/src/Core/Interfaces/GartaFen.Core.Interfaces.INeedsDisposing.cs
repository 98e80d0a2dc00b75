namespace GartaFen.Core.Interfaces
{
	/// <summary>
	/// Something that needs disposing - so that queries can be carried out to the user
	/// about taking the action
	/// </summary>
	public interface INeedsDisposing
	{
		/// <summary>
		/// Does what it says.
		/// </summary>
		void Dispose();
	}
}
