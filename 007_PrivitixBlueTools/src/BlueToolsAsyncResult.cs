/*
 * Carries the state of one asynchronous operation as an IAsyncResult: public read-only views of
 * completion flags, the caller's state object, a wait handle and the data buffer, while internal
 * setters let library code fill in the buffer, offset, count and callback.
 */
using System;
using System.Threading;


namespace Privitix.BlueTools
{
	public class BlueToolsAsyncResult : IAsyncResult
	{
		
		private bool m_is_completed;
		private bool m_completed_synchronously;
		private object m_async_state;
		/// <summary>
		/// Created unsignaled; no member of this class signals it, and marking completion through
		/// SetIsCompleted leaves it unchanged.
		/// </summary>
		private ManualResetEvent m_wait_handle = new ManualResetEvent (false);
		private byte[] m_buffer;
		private int m_offset;
		private int m_count;
		private AsyncCallback m_async_callback;

		internal BlueToolsAsyncResult()
		{
			
		}



		public object AsyncState
		{
			get
			{
				return m_async_state;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				return m_completed_synchronously;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return m_wait_handle;
			}
		}

		public bool IsCompleted
		{
			get
			{
				return m_is_completed;
			}
		}

		/// <summary>
		/// Returns the same array that the internal buffer property sets, not a copy.
		/// </summary>
		public byte[] Buffer
		{
			get
			{
				return m_buffer;
			}
		}

		#region setter methods

		internal void SetIsCompleted (bool v) 
		{
			m_is_completed = v;
		}

		internal void SetCompletedSynchronously (bool v) 
		{
			m_completed_synchronously = v;
		}

		internal void SetAsyncState (object v) 
		{
			m_async_state = v;
		}

		#endregion

		#region accessors for internal values
		internal byte[] buffer 
		{ 
			get { 
				return m_buffer; 
			} set { 
				m_buffer = value; 
			}
		}

		internal int offset 
		{ 
			get { 
				return m_offset; 
			} set { 
				m_offset = value; 
			} 
		}

		internal int count 
		{ 
			get { 
				return m_count; 
			} set { 
				m_count = value; 
			} 
		}

		internal AsyncCallback AsyncCallback
		{
			get
			{
				return m_async_callback;
			}
			set
			{
				m_async_callback = value;
			}
		}
		#endregion
	}
}
