namespace GartaFen.Network
{
	/// <summary>
	/// Marks the items of the HTTP object: requesters and servers.
	/// </summary>
	public interface IHttp
	{
	}
}
