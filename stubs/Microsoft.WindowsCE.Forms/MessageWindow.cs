// Stand-in for Microsoft.WindowsCE.Forms of the Windows Mobile device: a MessageWindow is a
// handle that messages can be posted or sent to; they reach its WndProc on the thread that
// created it (through its synchronization context), or on a pool thread where it has none.
// Messages the device sends (a hotkey's WM_HOTKEY from the coredll stand-in) come the same way.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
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

		private delegate void MessageSink(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
		private static readonly MessageSink _sink = Send;

		[DllImport("coredll.dll")]
		private static extern void SetMessageSink(MessageSink sink);

		static MessageWindow()
		{
			try
			{
				SetMessageSink(_sink);
			}
			catch (DllNotFoundException)
			{
				// Without the coredll stand-in beside it, no device message comes.
			}
		}

		private static void Send(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			Message m = new Message { HWnd = hwnd, Msg = msg, WParam = wParam, LParam = lParam };
			PostMessage(ref m);
		}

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
