namespace Privitix.BlueTools
{
	/// <summary>
	/// Event arguments for a service advertised or deadvertised by a local server.
	/// </summary>
	public class AdvertiseEventArgs : BlueToolsEventArgs
	{
		private Server server;

		internal AdvertiseEventArgs(EventType eventType, Server server) : base(eventType)
		{
			this.server = server;
		}

		public Server Server
		{
			get
			{
				return server;
			}
		}
	}
}
