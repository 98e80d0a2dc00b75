namespace Privitix.BlueTools
{
	using System;

	/// <summary>
	/// The base of the arguments of every BlueTools event: the type of the radio event.
	/// </summary>
	public class BlueToolsEventArgs : EventArgs
	{
		private EventType eventType;

		public BlueToolsEventArgs(EventType eventType)
		{
			this.eventType = eventType;
		}

		public EventType EventType
		{
			get
			{
				return eventType;
			}
		}
	}
}
