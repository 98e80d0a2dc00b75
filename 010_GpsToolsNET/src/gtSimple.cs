/*
 * Wraps a native device handle reached through the Module.Simple_* functions. Open starts
 * m_thread, whose Callback runs m_worker_func: it blocks in Simple_Read, turns each returned
 * string into a gtDataObject queued in m_read_list and signals m_owner_read_ev. When a read fails
 * it signals m_error_ev and waits for Close. Native errors are pulled from a separate error handle
 * by m_check_err.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
class gtSimple : gtObject
{
public gtSimple()
{
	m_read_list = new gtFifoList();
	m_owner_read_ev = new gtEvent();
	m_error_ev = new gtEvent();
	m_stop_ev = new gtEvent();
	m_thread = new gtThread();
	// Later calls skip the native functions while this handle is 0.
	m_simple_handle = Module.Simple_New();
	m_error_handle = Module.Simple_GetErrHandle(m_simple_handle);
}


   // Fields
	gtFifoList m_read_list;
	gtEvent m_owner_read_ev;
	gtEvent m_error_ev;
	gtThread m_thread;
	gtEvent m_stop_ev;
	bool m_is_opened;
	int m_simple_handle;
	int m_error_handle;
	bool m_multithreading;

   // Methods
public void Open( gtString Name )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if (Name != null && m_simple_handle != 0)
	{
		Module.Simple_Open(
		                   m_simple_handle, Name.TString());

		if (!m_check_err())
		{
				// Stale error and stop signals from an earlier session are cleared so they cannot
				// end the new thread; m_is_opened becomes true only after a successful native
				// open.
				m_error_ev.Reset();
				m_stop_ev.Reset();
				m_thread.Open(this);
				m_is_opened = true;
		}
	}
}
public unsafe void Open( sbyte* name )
{

	gtString str = new gtString(name);

	Open(str);

	if ( str != null && 0 == str.ReleaseObject() ) str.__dtor();
}

public override void Close(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_is_opened = false;

	/*
	 * Stop all threads.
	 */

	if (m_thread.IsOpened())
	{
		// The worker can be blocked inside Simple_Read with timeout -1, so the native side is
		// closed before the stop event is set and the thread is closed.
		Module.Simple_Close(m_simple_handle);

		m_stop_ev.Set();
		m_thread.Close();

		m_check_err();
	}
}


public bool GetMultiThreading(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_multithreading;
}
public void SetMultiThreading( bool v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_multithreading = v;
}


public void StartGpsGate(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if (m_simple_handle != 0)
	{
		Module.Simple_StartGpsGate(m_simple_handle);

		m_check_err();
	}
}


public unsafe void Write( gtDataObject data )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if (data != null && m_simple_handle != 0)
	{

		gtString str = new gtString((sbyte*)data.GetData(), data.GetLen());
		Module.Simple_Write(m_simple_handle, str.TString());
		if ( str != null && 0 == str.ReleaseObject() ) str.__dtor();
		
		m_check_err();
	}
}


public gtDataObject Read(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	EnterLock();

	gtDataObject result = (gtDataObject) m_read_list.Get();

	ExitLock();

	return result;
}


public gtEvent GetReadEvent(  )
{

	if (m_owner_read_ev != null)
		m_owner_read_ev.AddReference();

	return m_owner_read_ev;
}


public gtEvent GetErrorEvent(  )
{

	if (m_error_ev != null)
		m_error_ev.AddReference();

	return m_error_ev;
}


public bool IsOpened(  )
{

	/*
	 * Get opened status.
	 */
	return m_is_opened;
}


/*
 * Proceed callback from internal threads.
 */
public override void Callback( gtObject caller, gtObject param )
{

	if (m_thread.IsSame(caller))
	{
		m_worker_func();
	}
}



private void m_worker_func(  )
{

	gtDataObject data;
	gtString str;


	/*
  	 * Reading the first data.
 	 */
	IntPtr sz = new IntPtr();
	bool first_read = Module.Simple_Read(m_simple_handle, -1, ref sz );

	// The stop event is polled with a zero timeout after every read, so a stop requested during a
	// blocked read is seen as soon as that read returns.
	if (!m_stop_ev.WaitTimeout(0))
	{
		bool stopped = false;

		/*
		 * Read cycle.
		 */
		while(first_read)
		{
			/*
			* Get result
			*/
			str = new gtString( Marshal.PtrToStringUni(sz) ); 
			data = new gtDataObject(str);


			/*
			* Bufferize it.
			*/
			EnterLock();
			m_read_list.Insert( data );
			ExitLock();

			m_owner_read_ev.Set();

			// The local references are released once the object is queued and the read event set.
			if ( data != null && 0 == data.ReleaseObject() ) data.__dtor();
			if ( str != null && 0 == str.ReleaseObject() ) str.__dtor();
			

			/*
			* Waiting next data.
			*/
			first_read = Module.Simple_Read(
			               m_simple_handle, -1, ref sz );

			if (m_stop_ev.WaitTimeout(0))
			{
				stopped = true;
				break;
			}

        }

        /*
        * In this case, the device got reading error
        * Send error messages and stop.
        */ 
		if (!stopped)
		{
			// A failed read ends the loop without a stop, so the error is signalled and the thread
			// then blocks until Close sets the stop event.
			m_error_ev.Set();
			m_stop_ev.Wait();
		}
	}

	// The stop event is reset as the thread ends so it does not carry over.
	m_stop_ev.Reset();
}


/*
 * Check and set for error
 */
private unsafe bool m_check_err(  )
{
	/*
	 * Check to the internal error object.
	 */
	short num = Module.Error_ErrNum(
	                             m_error_handle);

	// A native error is copied into this object's error with its description, and the absence of
	// one clears any error left from before; the result is true only when the native side reported
	// an error.
	if (num != 0)
	{

		IntPtr ptr = new IntPtr(0);

		Module.Error_ErrDesc(m_error_handle, ref ptr);

		gtString desc = new gtString(Marshal.PtrToStringUni(ptr));

		m_set_err(num, desc.CharString());

		if ( desc != null && 0 == desc.ReleaseObject() ) desc.__dtor();
	}
	else if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return 0 != num;
} // m_check_err


public void __dtor()
{
	System.GC.SuppressFinalize(this);
}
}
}
