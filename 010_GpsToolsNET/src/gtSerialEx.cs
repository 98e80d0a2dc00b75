/*
 * Owns one Windows serial port handle opened for overlapped I/O, plus the line settings applied to
 * it. Setters store a value and, while the handle is open, reapply it through m_init_dcb, so
 * settings may change before or after Open. Open configures the port step by step and starts
 * m_thread, whose Callback runs m_worker_thread; callers exchange data through FIFO lists guarded
 * by EnterLock/ExitLock and wait on the events from the Get*Event methods.
 */
using System;

namespace GpsToolsNET
{
partial class gtSerialEx : gtObject
{

   // Fields
	int	m_port_handle;
	int	m_baud_rate;
	int	m_port;
	int	m_parity;
	int	m_stop_bits;
	int	m_byte_size;
	int	m_handshake;
	bool	m_dsr;
	bool	m_cts;
	bool	m_ri;
	bool	m_dcd;
	bool	m_rts;
	bool	m_dtr;
	gtThread	m_thread;
	gtEvent	m_stop_ev;
	gtEvent	m_owner_read_ev;
	gtEvent	m_written_ev;
	gtEvent	m_error_ev;
	gtEvent	m_owner_write_ev;
	gtEvent	m_status_ev;
	gtFifoList	m_read_fifo;
	gtFifoList	m_write_fifo;
	gtFifoList	m_written_fifo;
	gtFifoList	m_status_fifo;
	bool	m_read_enabled;
	bool	m_written_enabled;
	bool	m_status_enabled;
	int	m_timing_mode;
	int	m_write_timeout;

   // Methods
public void Open(  )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}
	if (!IsOpened())
	{
		gtString port_name = 
		     gtSerial.PortName( m_port, true );

		// Share mode 0 takes the port exclusively, and the overlapped flag lets the handle be used
		// with OVERLAPPED structures.
		m_port_handle = Module.CreateFile(
			port_name.TString(),
			Module.GENERIC_READ|Module.GENERIC_WRITE,
			0, 
			0,
			Module.OPEN_EXISTING,
			Module.FILE_FLAG_OVERLAPPED|Module.FILE_ATTRIBUTE_NORMAL,
			0);

		if ( port_name != null && 0 == port_name.ReleaseObject() ) port_name.__dtor();

		if(m_port_handle == Module.INVALID_HANDLE_VALUE)
		{
			// If GetLastError reports 0 the code falls back to 10007, so a failed open never
			// records error 0; code 2 is the Win32 file-not-found error.
			int code =
			
				( Module.GetLastError() != 0 )
				? Module.GetLastError() 
				: 10007 ;

			// IsOpened tests for 0, not INVALID_HANDLE_VALUE, so the handle is reset before any
			// error is stored.
			m_port_handle = 0;

			if(code == 2)
			{
				m_set_err(
	                       2,
	                       Module.ERRMSG_COM_PORT_DOES_NOT_EXIST
				);
			}
			else if(code == Module.ERROR_ACCESS_DENIED)
			{
				
				m_set_err(
	                       Module.ERROR_ACCESS_DENIED,
	                       Module.ERRMSG_COM_PORT_IN_USE
				);
			}
			else
			{
				m_set_err(
	                       code,
	                       Module.ERRMSG_COULD_NOT_OPEN_COM_PORT
				);
			}
		}

		
		// Each setup step runs only while no error is set, and any failure closes the handle below
		// so the port is not left half-configured.
		if(m_err_num == 0) m_init_dcb();

		if(m_err_num == 0) m_init_timeouts();


		// purge
		if(m_err_num == 0)
			Purge( true, true );

		if (m_err_num == 0 && m_handshake == 0)
			SetDTR( m_dtr );

		// Requests 2048-byte driver queues for input and output; the mask of 0 below turns off
		// comm event notification.
		if (m_err_num == 0)
			Module.SetupComm( m_port_handle, 2048, 2048 );

		if (m_err_num == 0)
			Module.SetCommMask( m_port_handle, 0 );

		if (m_err_num != 0)
		{
			Module.CloseHandle( m_port_handle );
			m_port_handle = 0;
		}
		else
		{
			// The thread starts last, only after every step succeeded.
			m_thread.Open( this, null );
		}
	}
}

public override void Close(  )
{

	// actions
	if (m_err_num != 0)
	{
		m_clear_err0();
	}
	if (m_thread.IsOpened())
	{
		// Stop is signalled before the thread is closed, and the handle is closed only after the
		// thread.
		m_stop_ev.Set();
		m_thread.Close();
	}
	if (m_port_handle != 0)
	{
		Module.CloseHandle(m_port_handle);
		m_port_handle = 0;
	}
	m_owner_read_ev.Reset();
	m_written_ev.Reset();
	m_error_ev.Reset();
	m_owner_write_ev.Reset();
	// The queues are emptied under the same lock that Read, Write, WrittenResults and StatusCode
	// use.
	EnterLock();
	m_read_fifo.Close();
	m_write_fifo.Close();
	m_written_fifo.Close();
	m_status_fifo.Close();
	ExitLock();
}
public bool IsOpened(  )
{

	/*
	 * Get opened status.
	 */
	int opened;
	opened = ( m_port_handle == 0 ) ? 0 : 1 ;
	return opened != 0;
}


public void SetBaudRate( int baud_rate )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_baud_rate = baud_rate;

	if (m_port_handle != 0)
		m_init_dcb();
}
public int GetBaudRate(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_baud_rate;
}


public void SetPort( int port )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	// The port number changes only when m_check_port_closed returns true; otherwise the call is
	// ignored.
	if (m_check_port_closed())
		m_port = port;
}
public int GetPort(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_port;
}


public void SetParity( int v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_parity = v;

	if (m_port_handle != 0)
		m_init_dcb();
}
public int GetParity(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_parity;
}

public int GetStopBits(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_stop_bits;
}
public void SetStopBits( int v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_stop_bits = v;

	if (m_port_handle != 0)
		m_init_dcb();
}
public int GetByteSize(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_byte_size;
}
public void SetByteSize( int v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_byte_size = v;

	if (m_port_handle != 0)
		m_init_dcb();
}


public int GetHandshake(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_handshake;
}
public void SetHandshake( int v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_handshake = v;

	if (m_port_handle != 0)
		m_init_dcb();
}

public bool GetRTS(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_rts;
}
public bool GetDTR(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_dtr;
}


public void SetInfraRed( bool v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}
}


public void SetWriteTimeout( int v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_write_timeout = v;

	m_init_timeouts();
}


/// <summary>
/// Returns what m_read_fifo.Get gives, cast to gtDataObject, under the lock that guards every
/// queue.
/// </summary>
public gtDataObject Read(  )
{

	EnterLock();
	gtObject obj = m_read_fifo.Get();
	ExitLock();

	return (gtDataObject) obj;
}


public void Write( gtDataObject data )
{

	// The data is queued under the lock before m_owner_write_ev is set, so whatever wakes on the
	// event finds it in the list.
	EnterLock();
	m_write_fifo.Insert(data);
	ExitLock();

	m_owner_write_ev.Set();
}

public gtVariant WrittenResults(  )
{

	EnterLock();
	gtObject obj = m_written_fifo.Get();
	ExitLock();

	return (gtVariant) obj;
}
public gtVariant StatusCode(  )
{

	EnterLock();
	gtObject obj = m_status_fifo.Get();
	ExitLock();

	return (gtVariant) obj;
}


public gtEvent GetReadEvent(  )
{

	if (m_owner_read_ev != null)
		m_owner_read_ev.AddReference();

	return m_owner_read_ev;
}


public gtEvent GetWrittenEvent(  )
{

	if (m_written_ev != null)
		m_written_ev.AddReference();

	return m_written_ev;
}
public gtEvent GetErrorEvent(  )
{

	if (m_error_ev != null)
		m_error_ev.AddReference();

	return m_error_ev;
}
public gtEvent GetStatusEvent(  )
{

	if (m_status_ev != null)
		m_status_ev.AddReference();

	return m_status_ev;
}


/*
 * Setting out of the internal events.
 */

public void SetWrittenEnabled( bool v )
{

	EnterLock();

	m_written_enabled = v;

	// Turning a queue off also drops whatever it holds.
	if (!m_written_enabled)
		m_written_fifo.Close();

	ExitLock();
}
public void SetStatusEnabled( bool v )
{

	EnterLock();

	m_status_enabled = v;

	if (!m_status_enabled)
		m_status_fifo.Close();

	ExitLock();
}


/*
 * Setting of the behaviour of internal Read function.
 */

public void SetReadEnabled( bool v )
{

	EnterLock();

	m_read_enabled = v;

	if (!m_read_enabled)
		m_read_fifo.Close();

	ExitLock();

}


/// <summary>
/// Queued objects are dropped first, then the driver buffers are purged; mask 8 clears the receive
/// side and 4 the transmit side.
/// </summary>
public void Purge( bool purge_read, bool purge_write )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if (m_port_handle != 0)
	{

		EnterLock();

		if (purge_read) m_read_fifo.Close();

		if (purge_write) m_write_fifo.Close();

		ExitLock();

		// For example, both flags true pass 8 | 4 = 12.
		Module.PurgeComm(
	                   m_port_handle, 
	           (purge_read ? 8 : 0) |
	           (purge_write ? 4 : 0)
	                            	);
	}
}


public void SetTimingMode( int mode )
{

	m_timing_mode = mode;
}



public override void Callback( gtObject caller, gtObject param )
{

	if (m_thread.IsSame(caller))
	{
		m_worker_thread();
	}
}


/// <summary>
/// Zeroes only the first four 32-bit words of the structure; any later fields keep their values.
/// </summary>
private unsafe void m_init_overlapped( OVERLAPPED* overlapped )
{

	((int*)overlapped)[0] = 0;
	((int*)overlapped)[1] = 0;
	((int*)overlapped)[2] = 0;
	((int*)overlapped)[3] = 0;
	
}


public void __dtor()
{
	System.GC.SuppressFinalize(this);
}
}
}
