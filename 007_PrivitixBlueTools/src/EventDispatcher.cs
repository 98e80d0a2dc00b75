using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace Privitix.BlueTools
{
	/// <summary>
	/// A dedicated thread drains the native global event sink and raises OnNativeEvent. Handlers
	/// run on that thread, or on the UI thread of Parent when it is set.
	/// </summary>
	internal class EventDispatcher : IDisposable
    {
        Thread dispatchThread;
		IntPtr nativeEventDispatcher;
		const uint INFINITE = 0xFFFFFFFF;
		NativeEventDelegate g;
		Control invoker;
		ArrayList eventQueue;
		EventSink eventSink;

		[DllImport("BlueTools.dll")]
		static extern void EventDispatcher_Destroy(IntPtr nativeDispatcher);
		[DllImport("BlueTools.dll")]
		static extern IntPtr EventDispatcher_GetGlobalEventSink(IntPtr nativeDispatcher);
		[DllImport("BlueTools.dll")]
		static extern bool EventDispatcher_IsOpened(IntPtr nativeDispatcher);

        public event NativeEventDelegate OnNativeEvent
        {
            // Synchronized add/remove lock this instance, so handlers may subscribe from any
            // thread while dispatch runs.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                g += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                g -= value;
            }
        }

        /// <summary>
        /// Set once when the thread has created eventSink and again when the thread leaves its
        /// loop. The constructor and Dispose each wait for one of these signals.
        /// </summary>
        AutoResetEvent m_thread_ready_ev = new AutoResetEvent(false);

        /// <summary>
        /// Set when Dispose begins, so the thread stops waiting for the UI thread.
        /// </summary>
        ManualResetEvent m_dispose_ev = new ManualResetEvent(false);

        public EventDispatcher(IntPtr nativeEventDispatcher)
        {
            this.nativeEventDispatcher = nativeEventDispatcher;
            
            // Start our dispatch thread
            dispatchThread = new Thread(DispatchEvents);
            dispatchThread.Start();
            // Blocks until eventSink exists, because Dispose dereferences it.
            m_thread_ready_ev.WaitOne();
        }

        ~EventDispatcher()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        bool m_disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
                m_dispose_ev.Set();
                // Releasing the sink wakes WaitForEvent so the loop sees m_disposed. The wait then
                // lets the thread exit before the native dispatcher it reads from is destroyed.
                eventSink.ReleaseEvent();

                m_thread_ready_ev.WaitOne();

                EventDispatcher_Destroy(nativeEventDispatcher);
            }
        }

		public Control Parent
		{
			get
			{
				return invoker;
			}
			set
			{
				Control prev = invoker;
				// The queue is created only when the first control is assigned, so later
				// reassignment keeps pending events.
				if (prev == null)
				{
					eventQueue = new ArrayList();
				}
				invoker = value;
			}
		}
		
		private void DispatchEvents()
		{
			IntPtr nativeSink = EventDispatcher_GetGlobalEventSink(nativeEventDispatcher);
			eventSink = new EventSink(nativeSink);
			eventSink.Consumeable = true;
			m_thread_ready_ev.Set();

			Event e = null;

			while (!m_disposed)
			{
				while (!eventSink.Empty)
				{
					e = eventSink.Consume();
					if (g != null)
					{
						if (invoker != null)
						{
							eventQueue.Add(e);
							if (!m_disposed)
            		        {
								try
								{
									// This thread waits until DispatchAsync on the UI
									// thread has drained the whole queue, or Dispose begins.
									IAsyncResult ar = invoker.BeginInvoke(new EventHandler(DispatchAsync));
									WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, m_dispose_ev });
								}
								catch (Exception) { } // if the object is disposed, will throw an exception
							}
						}
						else
						{
							try
							{
								g.Invoke(e);
							}
							catch (Exception) {} // Catch this because errors in the user's code shouldn't break this thread
						}
						
						if (m_disposed)
							break;
					}
				}
				eventSink.WaitForEvent();
			}

            m_thread_ready_ev.Set();
		}

		/// <summary>
		/// Runs on the UI thread and raises queued events oldest first.
		/// </summary>
		private void DispatchAsync(object sender, EventArgs args)
		{
			while (eventQueue.Count > 0)
			{
				Event e = eventQueue[0] as Event;
				eventQueue.RemoveAt(0);
				if (g != null)
				{
					try
					{
						g.Invoke(e);
					}
					catch(Exception ex) // Catch this because errors in the user's code shouldn't break the thread
					{
						Console.WriteLine(ex);
					}
				}
			}
		}
	}
}
