/*
 * Adapts a native service provider handle to a read/write, non-seekable Stream. Each synchronous
 * call forwards to the provider and then calls Toolkit.PullExceptions on the same handle.
 * BeginRead and BeginWrite start the native operation, queue the data transfer on the thread pool
 * and return a BlueToolsAsyncResult whose ManualResetEvent is set when the transfer ends. EndRead
 * and EndWrite wait on that event and finish the native operation. Callbacks run through the
 * Manager's parent Control when it has one, using CallbackWrapper to reach DoEvent on that
 * control's thread, and otherwise run on the pool thread.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Privitix.BlueTools {

	public class ServiceStream : Stream {

		[DllImport("BlueTools.dll")]
		private static extern void Provider_Destroy(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern void Provider_Close(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern void Provider_StreamBeginRead(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern int Provider_StreamEndRead(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern int Provider_StreamRead(IntPtr nativeProvider, byte[] buffer, int offset, int length);
		[DllImport("BlueTools.dll")]
		private static extern int Provider_StreamReadByte(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern int Provider_GetStreamLength(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern bool Provider_GetStreamCanSeek(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern bool Provider_GetStreamCanRead(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern bool Provider_GetStreamCanWrite(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern void Provider_StreamBeginWrite(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern void Provider_StreamEndWrite(IntPtr nativeProvider);
		[DllImport("BlueTools.dll")]
		private static extern void Provider_StreamWrite(IntPtr nativeProvider, byte[] buffer, int offset, int length);
		[DllImport("BlueTools.dll")]
		private static extern void Provider_StreamWriteByte(IntPtr nativeProvider, byte data);

		private IntPtr nativeProvider = IntPtr.Zero;

		/// <summary>
		/// Captured once at construction; when non-null, async callbacks are marshalled to this
		/// control's thread.
		/// </summary>
		private Control	m_parent;

		internal ServiceStream(IntPtr nativeProvider) {
			this.nativeProvider = nativeProvider;
			Toolkit.PullExceptions(nativeProvider);
			m_parent = Manager.GetManager().Parent;
		}

		/// <summary>
		/// The stream owns the provider handle; the finalizer destroys it whether or not Close was
		/// called.
		/// </summary>
		~ServiceStream() {
			Provider_Destroy(nativeProvider);
		}

		public override bool CanRead {
			get {
				bool retval = Provider_GetStreamCanRead(nativeProvider);
				m_check_provider();

				return retval;
			}
		}

		public override bool CanSeek {
			get {
				bool retval = Provider_GetStreamCanSeek(nativeProvider);
				m_check_provider();

				return retval;
			}
		}

		public override bool CanWrite {
			get {
				bool retval = Provider_GetStreamCanWrite(nativeProvider);
				m_check_provider();

				return retval;
			}
		}

		public override long Length {
			get {
				// The native length is an int, widened to long.
				int retval = (int)Provider_GetStreamLength(nativeProvider);
				m_check_provider();

				return retval;
			}
		}

		public override long Position {
			get {
				// Position is not tracked; reads always give -1 and writes always throw.
				return -1;
			}
			set {
				throw new IOException ("Cannot position the stream");
			}
		}

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
			// The native read is begun on the caller's thread, so a provider error is raised here
			// before any work is queued.
			Provider_StreamBeginRead(nativeProvider);
			m_check_provider();

			BlueToolsAsyncResult result = new BlueToolsAsyncResult();
			result.SetAsyncState(state);
			result.buffer = buffer;
			result.offset = offset;
			result.count = count;
			result.AsyncCallback = callback;

			// The transfer runs on a pool thread and this method returns at once; EndRead is what
			// blocks.
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.m_thread_async_read), result);

			return result;
		}

		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
			Provider_StreamBeginWrite(nativeProvider);
			m_check_provider();

			BlueToolsAsyncResult result = new BlueToolsAsyncResult();

			result.SetAsyncState(state);
			result.buffer = buffer;
			result.offset = offset;
			result.count = count;
			result.AsyncCallback = callback;

			ThreadPool.QueueUserWorkItem(new WaitCallback(this.m_thread_async_write), result);

			return result;
		}

		public override int EndRead(IAsyncResult asyncResult) {
			// Waits for the pool thread to set the event, then resets it so the handle can signal
			// again.
			ManualResetEvent mre = (ManualResetEvent)asyncResult.AsyncWaitHandle;
			mre.WaitOne();
			mre.Reset();
			// The byte count comes from the provider here, not from the pool thread's read.
			int res = Provider_StreamEndRead(nativeProvider);
			Toolkit.PullExceptions(nativeProvider);
			return res;
		}

		public override void EndWrite(IAsyncResult asyncResult) {
			ManualResetEvent mre = (ManualResetEvent)asyncResult.AsyncWaitHandle;
			mre.WaitOne();
			mre.Reset();
			Provider_StreamEndWrite(nativeProvider);
			Toolkit.PullExceptions(nativeProvider);
		}

		public override void Close() {
			// Locking on the stream serialises concurrent closes, such as one from a pool thread
			// when the Manager is disposed.
			lock(this) {
				Provider_Close(nativeProvider);
				Toolkit.PullExceptions(nativeProvider);
			}
		}

		/// <summary>
		/// Writes go straight to the provider, so there is nothing buffered to flush.
		/// </summary>
		public override void Flush() {
		}

		public override int Read(byte[] buffer, int offset, int count) {
			int retval = m_read(buffer, offset, count);
			m_check_provider();

			return retval;
		}

		private int m_read(byte[] buffer, int offset, int count) {
			int retval = 0;

			// The buffer is pinned for the native call so the garbage collector cannot move it
			// meanwhile.
			GCHandle h1 = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			retval = Provider_StreamRead(nativeProvider, buffer, offset, count);
			h1.Free();

			return retval;
		}

		public override int ReadByte() {
			byte[] data = new byte[1];
			// A zero-byte read is taken to mean the peer closed the stream, so -1 is returned.
			if(Read(data, 0, 1) == 0)
				return -1;
			return data[0];
		}

		public override long Seek(long offset, SeekOrigin origin) {
			throw new IOException ("A bluetooth service stream cannot be seeked");
		}

		public override void SetLength(long value) {
			throw new IOException ("Cannot set the length of a bluetooth service stream");
		}

		public override void Write(byte[] buffer, int offset, int count) {
			m_write(buffer, offset, count);
			m_check_provider();
		}

		private void m_write(byte[] buffer, int offset, int count) {
			GCHandle h1 = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			Provider_StreamWrite(nativeProvider, buffer, offset, count);
			h1.Free();
		}

		public override void WriteByte(byte value) {
			// Single bytes go straight to a native function, without the one-byte array that
			// ReadByte uses.
			Provider_StreamWriteByte(nativeProvider, value);
			m_check_provider();
		}

		private void m_thread_async_read (object object_result) {
			BlueToolsAsyncResult result = (BlueToolsAsyncResult)object_result;

			// The byte count from this read is dropped; EndRead gets it from the provider instead.
			m_read(result.buffer, result.offset, result.count);
			result.SetIsCompleted(true);
			((ManualResetEvent)result.AsyncWaitHandle).Set();
			if(result.AsyncCallback != null) {
				// After the Manager is disposed the stream is closed and the callback is never
				// called, although the wait handle is already set.
				if(Manager.IsDisposed) {
					Close();
					return;
				}

				if(m_parent != null) {
					// The wrapper carries the result to the control's thread, where
					// ChangeToMainThread calls DoEvent.
					CallbackWrapper w1 = new CallbackWrapper(this);
					w1.result = result;

					try {
						// Control.Invoke blocks this pool thread until the callback has run on the
						// control's thread; any exception, from Invoke or the callback, is
						// swallowed.
						m_parent.Invoke(new EventHandler(w1.ChangeToMainThread));
					} catch (Exception) {
					}
				} else {
					// Without a parent control the callback runs on this pool thread.
					result.AsyncCallback(result);
				}
			}
		}

		private void m_thread_async_write(object object_result) {
			BlueToolsAsyncResult result = (BlueToolsAsyncResult)object_result;

			// Same completion path as the read worker, but there is no byte count to keep.
			m_write(result.buffer, result.offset, result.count);
			result.SetIsCompleted(true);
			((ManualResetEvent)result.AsyncWaitHandle).Set();
			if(result.AsyncCallback != null) {
				if(Manager.IsDisposed) {
					Close();
					return;
				}

				if(m_parent != null) {
					CallbackWrapper w1 = new CallbackWrapper(this);
					w1.result = result;

					try {
						m_parent.Invoke(new EventHandler(w1.ChangeToMainThread));
					} catch (Exception) {
					}
				} else {
					result.AsyncCallback(result);
				}
			}
		}

		/// <summary>
		/// Runs on the control's thread through CallbackWrapper and calls the stored callback if it
		/// is still set.
		/// </summary>
		internal void DoEvent(CallbackWrapper wrapper) {
			if(wrapper.result.AsyncCallback != null)
				wrapper.result.AsyncCallback(wrapper.result);
		}

		private void m_check_provider() {
			Toolkit.PullExceptions(nativeProvider);
		}
	}

	/// <summary>
	/// Holds one async result and its owning stream so the callback can be handed to Control.Invoke
	/// as an EventHandler.
	/// </summary>
	internal class CallbackWrapper {
		internal BlueToolsAsyncResult result;
		private ServiceStream m_owner;

		internal CallbackWrapper(ServiceStream owner) {
			m_owner = owner;
		}

		internal void ChangeToMainThread(Object o, EventArgs ea) {
			m_owner.DoEvent(this);
		}
	}
}
