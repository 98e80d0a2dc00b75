/*
 * Thin managed wrapper over a native event sink handle, from which events are taken one at a time.
 * Consume returns null when the native side hands back a zero handle, and otherwise wraps it in an
 * Event. WaitForEvent, ReleaseEvent, Empty and Consumeable pass straight through to the native
 * functions with no checks of their own, and the finalizer destroys the native sink.
 */
using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools
{
	internal class EventSink
	{
		private IntPtr nativeEventSink;

		[DllImport("BlueTools.dll")]
		private static extern void EventSink_Destroy(IntPtr nativeEventSink);
		[DllImport("BlueTools.dll")]
		private static extern IntPtr EventSink_Consume(IntPtr nativeEventSink);
		[DllImport("BlueTools.dll")]
		private static extern bool EventSink_IsEmpty(IntPtr nativeEventSink);
		[DllImport("BlueTools.dll")]
		private static extern void EventSink_SetConsumeable(IntPtr nativeEventSink, bool consumeable);
		[DllImport("BlueTools.dll")]
		private static extern bool EventSink_IsConsumeable(IntPtr nativeEventSink);
		[DllImport("BlueTools.dll")]
		private static extern bool EventSink_WaitForEvent(IntPtr nativeEventSink);
		[DllImport("BlueTools.dll")]
		private static extern void EventSink_ReleaseEvent(IntPtr nativeEventSink);

		public EventSink(IntPtr nativeEventSink) {
			this.nativeEventSink = nativeEventSink;
		}

		~EventSink() {
			EventSink_Destroy(nativeEventSink);
		}

		public Event Consume() {
			IntPtr eventHandle = EventSink_Consume(nativeEventSink);

			// A zero handle is never wrapped; callers must test for null before using the result.
			if(eventHandle == IntPtr.Zero)
				return null;

			return new Event(eventHandle);
		}

		public bool WaitForEvent() {
			return EventSink_WaitForEvent(nativeEventSink);
		}

		public void ReleaseEvent() {
			EventSink_ReleaseEvent(nativeEventSink);
		}

		public bool Empty {
			get {
				return EventSink_IsEmpty(nativeEventSink);
			}
		}

		public bool Consumeable {
			get {
				return EventSink_IsConsumeable(nativeEventSink);
			}
			set {
				EventSink_SetConsumeable(nativeEventSink, value);
			}
		}
	}
}
