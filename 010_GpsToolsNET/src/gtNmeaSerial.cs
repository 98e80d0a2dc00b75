/*
 * Reads NMEA sentences from a gtSimple device when the port is -1 or 0, or from a gtSerialEx port
 * when it is positive, and queues them for callers. Open creates the device and parser and starts
 * m_thread, whose Callback runs m_worker_thread; that loop calls m_read_sentence, which feeds raw
 * data to the parser, inserts sentences into m_read_list and signals the read, connected and
 * timeout events. Callers wait on those events and drain the list with ReadSentence, both sides
 * locking around it. Close must stop the thread before releasing the device and parser.
 */
using System;

namespace GpsToolsNET
{
partial class gtNmeaSerial : gtObject
{

   // Fields
	gtSimple	m_simple;
	gtSerialEx	m_serial_ex;
	int	m_port;
	int	m_baud_rate;
	bool	m_valid_nmea;
	gtNmeaParser	m_nmea_parser;
	gtEvent	m_timeout_ev;
	gtEvent	m_connected_ev;
	gtEvent	m_read_ev;
	gtEvent	m_stop_ev;
	gtThread	m_thread;
	gtFifoList	m_read_list;
	bool	m_checksum_mandatory;

   // Methods
public override void Close(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if (m_thread.IsOpened())
	{
		// Stop is set before waiting on the thread so the worker's wait returns it,
		// m_read_sentence returns 1 and m_worker_thread exits; releasing the device first would
		// pull it from under a running loop.
		m_stop_ev.Set();
		m_thread.Close();
	}

	m_connected_ev.Reset();
	m_timeout_ev.Reset();
	m_read_ev.Reset();

	m_read_list.Close();

	if (m_nmea_parser != null)
	{
		if ( 0 == m_nmea_parser.ReleaseObject() ) m_nmea_parser.__dtor();
		m_nmea_parser = null;
	}

	if (m_serial_ex != null)
	{
		if ( 0 == m_serial_ex.ReleaseObject() ) m_serial_ex.__dtor();
		m_serial_ex = null;
	}

	if (m_simple != null)
	{
		if ( 0 == m_simple.ReleaseObject() ) m_simple.__dtor();
		m_simple = null;
	}

	m_valid_nmea = false;
}
static gtString m_gate_email = null;
static gtString m_gate_key = null;
/// <summary>
/// Keeps the licence strings in static fields until the next Open that starts gtSimple without
/// error passes them on and releases them. The new value is referenced before the old one is
/// released, so passing the same object again does not destroy it.
/// </summary>
public static void GateLicense( gtString email, gtString key )
{
	if (email != null)
		email.AddReference();
	if (m_gate_email != null)
	{
		if ( 0 == m_gate_email.ReleaseObject() ) m_gate_email.__dtor();
	}
	m_gate_email = email;

	if (key != null)
		key.AddReference();
	if (m_gate_key != null)
	{
		if ( 0 == m_gate_key.ReleaseObject() ) m_gate_key.__dtor();
	}
	m_gate_key = key;
}


public void SetBaudRate( int v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if (m_serial_ex != null)
	{
		Flush();
		m_serial_ex.SetBaudRate(v);
	}

	m_baud_rate = v;
}
public void SetPort( int v )
{

	m_port = v;
}
public void SetChecksumMandatory( bool v )
{

	m_checksum_mandatory = v;

	if (m_nmea_parser != null)
	{
		m_nmea_parser.SetChecksumMandatory( v );
	}
}
public int GetBaudRate(  )
{

	int baud;

	EnterLock();

	if (m_serial_ex != null)
	{
		baud = m_serial_ex.GetBaudRate();
	}
	else baud = 0;

	ExitLock();

	return baud;
}
public int GetPort(  )
{

	int port;

	// Returns -1 whenever the gtSimple device is in use, whatever m_port holds, and 0 when no
	// serial port is open.
	if (m_simple != null)
	{
		port = -1;
	}
	else
	{
		EnterLock();

		if (m_serial_ex != null)
		{
			port = m_serial_ex.GetPort();
		}
		else port = 0;

		ExitLock();
	}

	return port;
}
public void Open(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if(!IsOpened())
	{
		// Open the gtSimple device object.
		if (m_port == -1 || m_port == 0)
		{
			m_simple = new gtSimple();

			if (m_simple.GetErrNum() == 0)
			{
				m_simple.SetMultiThreading( true );
				m_simple.StartGpsGate();
			}

			if (m_simple.GetErrNum() != 0)
			{
				// Only port -1 reports the gtSimple failure. With port 0 the error is dropped,
				// m_err_num stays 0, the serial branch is skipped because it needs a positive
				// port, and the thread still starts with neither device, so m_worker_thread takes
				// its m_autodetect_serial branch.
				if (m_port == -1)
				{
					m_copy_err(m_simple);
				}

				if (m_simple != null)
				{
					if ( 0 == m_simple.ReleaseObject() ) m_simple.__dtor();
					m_simple = null;
				}
			}
			else
			{
				if (m_gate_email != null && m_gate_key != null)
				{
					// The licence strings are passed to gtL once and then released and cleared, so
					// a later Open does not pass them again.
					gtL l = new GpsToolsNET.gtL();

					l.SetLicense(m_gate_email, m_gate_key, 30);

					if ( l != null && 0 == l.ReleaseObject() ) l.__dtor();

					if (m_gate_email != null)
					{
						if ( 0 == m_gate_email.ReleaseObject() ) m_gate_email.__dtor();
						m_gate_email = null;
					}
					if (m_gate_key != null)
					{
						if ( 0 == m_gate_key.ReleaseObject() ) m_gate_key.__dtor();
						m_gate_key = null;
					}
				}

				m_nmea_parser = new gtNmeaParser();

				m_nmea_parser.SetChecksumMandatory( m_checksum_mandatory );
			}
		}


		// Open the gtSerialEx device object.
		if(m_err_num == 0 && m_port > 0 && m_baud_rate != 0)
		{
			m_serial_ex = new gtSerialEx();

			m_serial_ex.SetPort(m_port);
			m_serial_ex.SetBaudRate(m_baud_rate);
			// The written-result and status queues are switched off; nothing here reads
			// WrittenResults or StatusCode.
			m_serial_ex.SetWrittenEnabled(false);
			m_serial_ex.SetStatusEnabled(false);
			m_serial_ex.SetTimingMode( 2 );
			
			m_serial_ex.Open();

			if (m_copy_err(m_serial_ex) == 0)
			{
				m_nmea_parser = new gtNmeaParser();

				m_nmea_parser.SetChecksumMandatory( m_checksum_mandatory );
			}
		}


		// IsOpened depends only on m_thread, so on any error both devices are released and the
		// object stays closed for a later retry.
		if (m_err_num == 0)
		{
			m_thread.Open(this);
		}
		else
		{
			if (m_simple != null)
			{
				if ( 0 == m_simple.ReleaseObject() ) m_simple.__dtor();
				m_simple = null;
			}
			if (m_serial_ex != null)
			{
				if ( 0 == m_serial_ex.ReleaseObject() ) m_serial_ex.__dtor();
				m_serial_ex = null;
			}
		}
	}
}
public bool IsOpened(  )
{

	return m_thread.IsOpened();
}
public bool ValidNmea(  )
{

	return m_valid_nmea;
}

public unsafe void Write( gtString str )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	int ix;

	// write to _CHAR_T buffer

	int len = str.Len();
	sbyte *buf = (sbyte*) Module.@new( (uint)len );

	for( ix = 0; ix < len; ix++)
		buf[ix] = str.GetChar(ix);

	Write(buf, len);

	Module.delete( buf );
}

public unsafe void Write( sbyte* buf, int len )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	// Data goes only to the serial port; while only gtSimple is active the bytes are not sent.
	if (m_serial_ex != null)
	{
		gtDataObject data = new gtDataObject( buf, len );

		m_serial_ex.Write(data);

		if ( data != null && 0 == data.ReleaseObject() ) data.__dtor();
	}
}


public void Flush(  )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}
}
public gtEvent GetTimeoutEvent(  )
{

	// Each call adds a reference to the returned event, which the caller must release.
	if (m_timeout_ev != null)
		m_timeout_ev.AddReference();

	return m_timeout_ev;
}
public gtEvent GetConnectedEvent(  )
{

	if (m_connected_ev != null)
		m_connected_ev.AddReference();

	return m_connected_ev;
}
public gtEvent GetReadEvent(  )
{

	if (m_read_ev != null)
		m_read_ev.AddReference();

	return m_read_ev;
}


public gtNmeaSentence ReadSentence(  )
{

	EnterLock();

	gtNmeaSentence result = (gtNmeaSentence) m_read_list.Get();

	ExitLock();

	return result;
}



public override void Callback(
						 gtObject caller, gtObject param )
{
	if (m_thread.IsSame(caller))
	{
		m_worker_thread();
	}
}


private unsafe int m_read_sentence(  )
{

	gtDataObject data;
	gtEvent ev;

	gtEventList event_list = new gtEventList();

	gtEvent read_ev, error_ev;

	if (m_serial_ex != null)
	{
		read_ev = m_serial_ex.GetReadEvent();
		error_ev = m_serial_ex.GetErrorEvent();
	}
	else
	{
		read_ev = m_simple.GetReadEvent();
		error_ev = m_simple.GetErrorEvent();
	}

	event_list.AddEvent(m_stop_ev);
	event_list.AddEvent(read_ev);
	event_list.AddEvent(error_ev);

	gtNmeaSentence str;

	int err_end = 0;
	bool all;

	all = true;
	while( all )
	{
		


		if(m_nmea_parser.Parse())
		{
			do
			{
				str = m_nmea_parser.ReadSentence();

				EnterLock();

				m_read_list.Insert(str);

				ExitLock();

				if ( str != null && 0 == str.ReleaseObject() ) str.__dtor();
			}
			while(m_nmea_parser.Parse());
			
			// The connected event fires only on the first sentence after Open or after a timeout,
			// since the timeout branch clears m_valid_nmea again.
			if (!m_valid_nmea)
			{
				m_valid_nmea = true;
				m_connected_ev.Set();
			}

			m_read_ev.Set();
		}

		// Waits up to 4000 ms; a null result means nothing was signalled, which the branch below
		// treats like a device error.
		ev = event_list.WaitTimeout(
		                4000);

		if (ev != null) ev.Reset();

		if (m_stop_ev.IsSame(ev))	// device shutdown
		{
			all = false;
			err_end = 1;
		}
		else if(read_ev.IsSame(ev))
		{
			/*
			 * Read data from serial port
			 */
			if (m_serial_ex != null)
			{
				data = m_serial_ex.Read();
			}
			else
			{
				data = m_simple.Read();
			}

			/*
			 * Parse according to the NMEA-0183
			 * protocol from the data.
			 */
			if (data != null)
			{
				do
				{
					m_nmea_parser.Write((sbyte*)data.GetData(), data.GetLen());

					if ( data != null && 0 == data.ReleaseObject() ) data.__dtor();

					if (m_serial_ex != null)
					{
						data = m_serial_ex.Read();
					}
					else
					{
						data = m_simple.Read();
					}
				}
				while(data != null);
			}

		}
		else if(ev == null || error_ev.IsSame(ev))
		{
			/*
			 * Device shutdown or timeout.
			 */
			if(ev != null && m_serial_ex != null)
			{
				m_serial_ex.Close();
			}

			// Closing gtSimple makes its IsOpened false, so after this returns 2 m_worker_thread
			// goes to m_autodetect_gpsgate. A serial port with a positive port and nonzero rate
			// keeps this loop running instead.
			if(m_simple != null)
			{
				m_simple.Close();
				err_end = 2;
				all = false;
			}
			else if(m_port <= 0 || m_baud_rate == 0)
			{
				EnterLock();
				// The field is cleared under the lock so GetBaudRate and GetPort never see an
				// object being released.
				gtSerialEx serial = m_serial_ex;
				m_serial_ex = null;
				ExitLock();

				if (serial != null)
				{
					if ( 0 == serial.ReleaseObject() ) serial.__dtor();
				}

				all = false;
				err_end = 2;
			}
			if (m_valid_nmea)
			{
				m_valid_nmea = false;

				m_timeout_ev.Set();
			}
		}

		if ( ev != null ) { if ( 0 == ev.ReleaseObject() ) ev.__dtor(); }
	}

	if ( event_list != null && 0 == event_list.ReleaseObject() ) event_list.__dtor();
	if ( read_ev != null && 0 == read_ev.ReleaseObject() ) read_ev.__dtor();
	if ( error_ev != null && 0 == error_ev.ReleaseObject() ) error_ev.__dtor();

	m_valid_nmea = false;

	return err_end;
}

private void m_worker_thread()
{


	// Loops until a detection step fails or m_read_sentence reports the stop event; a result of 2
	// goes round again to the matching detection step.
	while (true)
	{
		if (m_simple != null && !m_simple.IsOpened())
		{
			if (!m_autodetect_gpsgate())
			{
				break;
			}
		}
		else if(m_serial_ex == null && m_simple == null)
		{
			if (!m_autodetect_serial())
			{
				break;
			}
		}
		else
		{
			if (m_read_sentence() == 1) break;
		}
	}
}



public void __dtor()
{
	System.GC.SuppressFinalize(this);
}
}
}
