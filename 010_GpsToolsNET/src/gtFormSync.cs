/*
 * Marshals callbacks onto the thread that owns a Windows Forms control. Post queues a callback,
 * caller and parameter under the object lock, then asks the control set by SetSyncControl to run
 * m_main_thread through BeginInvoke. m_main_thread later takes one queued entry, releases the lock
 * and invokes the callback on that thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GpsToolsNET
{
	unsafe class gtFormSync : gtObject
	{
		public gtFormSync()
		{
			m_sync_list = new gtLinkedList();
			m_dummy_caller = new gtObject();
			m_dummy_param = new gtObject();
		}

		private gtLinkedList m_sync_list;
		private gtObject m_dummy_caller;
		/// <summary>
		/// Placeholder stored in place of a null param; it is turned back into null before the
		/// callback runs.
		/// </summary>
		private gtObject m_dummy_param;
		private bool m_is_opened;
		private Control m_sync_control;

		public override void Close()
		{
			if (this.m_err_num!=0) { this.m_clear_err0(); }
			this.EnterLock();
			this.m_sync_list.Close();
			this.ExitLock(); this.m_is_opened = false;
		}

		public void Open() { this.m_is_opened = true; }

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOpened() { return this.m_is_opened; }

		public void Post(gtObject callback, gtObject caller, gtObject param)
		{
			// Nothing is queued when caller is null or no sync control has been set.
			if (caller!=null&&this.m_sync_control!=null)
			{
				this.EnterLock();
				gtLinkedList p_linkedlist = new gtLinkedList();
				p_linkedlist.Insert(callback);
				p_linkedlist.Insert(caller);
				gtObject v;
				if (param!=null) { v = param; } else { v = this.m_dummy_param; }
				p_linkedlist.Insert(v);
				this.m_sync_list.Insert(p_linkedlist);
				this.m_sync_control.BeginInvoke(new EventHandler(this.m_main_thread));
				// Drops Post's own reference to the entry once it has been queued.
				if (p_linkedlist!=null&&p_linkedlist.ReleaseObject()==0) { p_linkedlist.__dtor(); }
				this.ExitLock();
			}
		}

		public void SetSyncControl(Control sync_control)
		{ this.m_sync_control = sync_control; }

		/// <summary>
		/// Handles one queued entry per BeginInvoke call. The lock is released before the callback
		/// runs, so the callback does not execute while holding it.
		/// </summary>
		private void m_main_thread(object sender, EventArgs ea)
		{
			gtObject caller, param;
			this.EnterLock();
			if (this.m_sync_list!=null)
			{
				gtLinkedList gtlinkedlist = (gtLinkedList)this.m_sync_list.First();
				if (gtlinkedlist!=null)
				{
					gtObject gtobject = ((gtObject)gtlinkedlist.GetByIndex(1));
					caller = ((gtObject)gtlinkedlist.GetByIndex(2)); param = ((gtObject)gtlinkedlist.GetByIndex(3));
					this.m_sync_list.Remove(gtlinkedlist); if (gtlinkedlist.ReleaseObject()==0) { gtlinkedlist.__dtor(); }
					this.ExitLock();
					if (this.m_dummy_caller.IsSame(caller)&&caller!=null)
					{
						if (caller.ReleaseObject()==0) { caller.__dtor(); }
						caller = null;
					}
					if (this.m_dummy_param.IsSame(param)&&param!=null)
					{
						if (param.ReleaseObject()==0) { param.__dtor(); }
						param = null;
					}
					if (gtobject!=null)
					{
						gtobject.Callback(caller, param);
						if (gtobject.ReleaseObject()==0) { gtobject.__dtor(); }
					}
					if (caller!=null&&caller.ReleaseObject()==0) { caller.__dtor(); }
					if (param!=null&&param.ReleaseObject()==0) { param.__dtor(); }
					return;
				}
			}
			this.ExitLock();
		}
	} // gtFormSync
} // GpsToolsNET
