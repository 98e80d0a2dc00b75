namespace Privitix.BlueTools
{
	/// <summary>
	/// Discovery is untyped, and what it holds depends on the event type, so callers must cast it.
	/// </summary>
	public class DiscoveryEventArgs : BlueToolsEventArgs
	{
		private object discovery;

		internal DiscoveryEventArgs(EventType eventType, object discovery)
			: base(eventType)
		{
			this.discovery = discovery;
		}

		public object Discovery
		{
			get
			{
				return discovery;
			}
		}
	}
}
