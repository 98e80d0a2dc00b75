using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools
{
	/// <summary>
	/// Wraps one native event; the finalizer destroys it. Source and EventObject query the native
	/// event on every access.
	/// </summary>
	internal class Event
	{
		[DllImport("BlueTools.dll")]
		static extern void Event_Destroy(IntPtr nativeEvent);
		[DllImport("BlueTools.dll")]
		static extern IntPtr Event_GetSource(IntPtr nativeEvent);
		[DllImport("BlueTools.dll")]
		static extern int Event_GetEventType(IntPtr nativeEvent);
		[DllImport("BlueTools.dll")]
		static extern IntPtr Event_GetEventObject(IntPtr nativeEvent);

		IntPtr nativeEvent;

		public Event(IntPtr nativeEvent)
		{
			this.nativeEvent = nativeEvent;
		}

		~Event()
		{
			Event_Destroy(nativeEvent);
		}

		public NativeObject Source
		{
			get
			{
				return new NativeObject(Event_GetSource(nativeEvent));
			}
		}

		public EventType Type
		{
			get
			{
				return (EventType) Event_GetEventType(nativeEvent);
			}
		}

		public IntPtr EventObject
		{
			get
			{
				return Event_GetEventObject(nativeEvent);
			}
		}
	}
}
