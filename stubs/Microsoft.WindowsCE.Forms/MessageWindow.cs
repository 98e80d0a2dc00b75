// Stand-in for Microsoft.WindowsCE.Forms of the Windows Mobile device: a MessageWindow is a
// handle that messages can be posted or sent to; they reach its WndProc on the thread that
// created it (through its synchronization context), or on a pool thread where it has none.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		public IntPtr HWnd;
		public int Msg;
		public IntPtr WParam;
		public IntPtr LParam;
		public IntPtr Result;
	}

	public class MessageWindow : IDisposable
	{
		private static readonly Dictionary<IntPtr, MessageWindow> _windows = new Dictionary<IntPtr, MessageWindow>();
		private static int _lastHandle;
		private readonly IntPtr _hwnd;
		private readonly SynchronizationContext _context;

		public MessageWindow()
		{
			_hwnd = new IntPtr(Interlocked.Increment(ref _lastHandle));
			_context = SynchronizationContext.Current;
			lock (_windows)
				_windows[_hwnd] = this;
		}

		public IntPtr Hwnd
		{
			get { return _hwnd; }
		}

		protected virtual void WndProc(ref Message m)
		{
		}

		private static MessageWindow Find(IntPtr hwnd)
		{
			MessageWindow w;
			lock (_windows)
				_windows.TryGetValue(hwnd, out w);
			return w;
		}

		/// <summary>Queues the message for its window and returns at once.</summary>
		public static void PostMessage(ref Message m)
		{
			MessageWindow w = Find(m.HWnd);
			if (w == null)
				return;
			Message copy = m;
			SendOrPostCallback deliver = delegate { w.WndProc(ref copy); };
			if (w._context != null)
				w._context.Post(deliver, null);
			else
				ThreadPool.QueueUserWorkItem(delegate { deliver(null); });
		}

		public void Dispose()
		{
			lock (_windows)
				_windows.Remove(_hwnd);
		}
	}
}
