/*
 * Keeps a list of gtEvent objects and blocks until any one of them is signaled, returning that
 * event; returns null on timeout or when the list is empty.
 */
using System.Threading;

namespace GpsToolsNET
{
	unsafe class gtEventList : gtObject
	{
		public gtEventList()
		{
			m_events = new gtLinkedList();
		}

		private gtLinkedList m_events;

		public override void Close()
		{
			this.m_events.Close();
		}

		public void AddEvent(gtEvent v)
		{
			this.m_events.Insert(v, -1);
		}

		public void RemoveEvent(gtEvent v)
		{
			if (v!=null)
			{
				this.m_events.Remove(v.GetHandle());
			}
		}

		public gtEvent Wait()
		{
			return this.WaitTimeout(-1);
		}

		/// <summary>
		/// Copies the events' wait handles into an array in list order (list indexes start at 1,
		/// array indexes at 0), so WaitAny's result i maps back to list item i+1; a timeout of -1
		/// waits forever.
		/// </summary>
		public gtEvent WaitTimeout(int timeout)
		{
			gtEvent pEvt;
			int i,j;

			int count = this.m_events.Count();
			if (count==0) { return null; }
			WaitHandle[] handles = new WaitHandle[count];
			j = 1;
			if (1<=count)
			{
				do
				{
					pEvt = ((gtEvent)this.m_events.GetByIndex(j));
					handles[j-1]=pEvt.GetNETObject();
					if (pEvt!=null&&pEvt.ReleaseObject()==0) { pEvt.__dtor(); }
					j = j+1;
				}
				while (j<=count);
			}

			if (timeout==-1)
			{ i = WaitHandle.WaitAny(handles); }
			else
			{ i = WaitHandle.WaitAny(handles, timeout, false); }

			if (i==WaitHandle.WaitTimeout) { pEvt = null; }
			else { pEvt = ((gtEvent)m_events.GetByIndex(i+1)); }

			return pEvt;
		}
	} // gtEventList
} // GpsToolsNET
