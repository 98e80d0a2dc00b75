namespace GpsToolsNET
{
partial class gtSerialEx
{
public gtSerialEx()
{
	m_thread = new gtThread();
	m_stop_ev = new gtEvent();
	m_owner_read_ev = new gtEvent();
	m_written_ev = new gtEvent();
	m_error_ev = new gtEvent();
	m_owner_write_ev = new gtEvent();
	m_status_ev = new gtEvent();
	m_read_fifo = new gtFifoList();
	m_write_fifo = new gtFifoList();
	m_written_fifo = new gtFifoList();
	m_status_fifo = new gtFifoList();
	m_baud_rate = 4800;
	m_byte_size = 8;
	m_dtr = true;
	m_rts = true;
	m_read_enabled = true;
	m_written_enabled = true;
	m_status_enabled = true;
	m_write_timeout = 1000;
}

public void SetDTR( bool v )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_dtr = v;

	// 5 is SETDTR and 6 CLRDTR.
	if (m_port_handle != 0)
		Module.EscapeCommFunction(m_port_handle, v ? 5 : 6);
}

private bool m_check_port_closed(  )
{
	if (IsOpened())
	{
		m_set_err(10006, Module.ERRMSG_PORT_CANNOT_BE_ENABLED);
		return false;
	}
	return true;
}

/// <summary>
/// Writes rate, byte size, parity, stop bits and handshake (0 none, 1 RTS/CTS, 2 XON/XOFF) into
/// the port's DCB.
/// </summary>
private unsafe void m_init_dcb(  )
{
	DCB dcb = new DCB();
	dcb.DCBlength = (uint)sizeof(DCB);

	if (Module.GetCommState(m_port_handle, &dcb))
	{
		dcb.BaudRate = (uint)m_baud_rate;
		dcb.ByteSize = (byte)m_byte_size;
		dcb.Parity = (byte)m_parity;
		dcb.StopBits = (byte)m_stop_bits;
		// fBinary, fDtrControl (bits 4-5), fOutxCtsFlow (bit 2), fRtsControl (bits 12-13),
		// fOutX and fInX (bits 8 and 9).
		dcb.Flags = 1u | (m_dtr ? 0x10u : 0u);
		if (m_handshake == 1)
			dcb.Flags |= 0x4u | 0x2000u;
		else if (m_rts)
			dcb.Flags |= 0x1000u;
		if (m_handshake == 2)
			dcb.Flags |= 0x300u;

		if (Module.SetCommState(m_port_handle, &dcb))
			return;
	}
	m_set_err(Module.GetLastError(), Module.ERRMSG_INVALID_ARGUMENT);
}

/// <summary>
/// A read returns what has come in, waiting at most 100 ms for the first byte; a write may take
/// m_write_timeout ms.
/// </summary>
private unsafe void m_init_timeouts(  )
{
	if (m_port_handle == 0)
		return;

	COMMTIMEOUTS timeouts = new COMMTIMEOUTS();
	timeouts.ReadIntervalTimeout = 0xFFFFFFFF;
	timeouts.ReadTotalTimeoutMultiplier = 0xFFFFFFFF;
	timeouts.ReadTotalTimeoutConstant = 100;
	timeouts.WriteTotalTimeoutConstant = (uint)m_write_timeout;

	if (!Module.SetCommTimeouts(m_port_handle, &timeouts))
		m_set_err(Module.GetLastError(), Module.ERRMSG_COULD_NOT_OPEN_COM_PORT);
}

/// <summary>
/// Until stopped: sends what Write queued, then reads what has come in into the read FIFO. A failed
/// read signals the error event and waits for the stop.
/// </summary>
private unsafe void m_worker_thread(  )
{
	sbyte* buf = stackalloc sbyte[512];
	OVERLAPPED ov;
	uint n;

	while (!m_stop_ev.WaitTimeout(0))
	{
		m_owner_write_ev.Reset();
		EnterLock();
		gtDataObject data = (gtDataObject) m_write_fifo.Get();
		ExitLock();
		for (; data != null; data = (gtDataObject) m_write_fifo.Get())
		{
			n = 0;
			m_init_overlapped(&ov);
			if (Module.WriteFile(m_port_handle, data.GetData(), (uint)data.GetLen(), &n, &ov) == 0 && Module.GetLastError() == 997)
				Module.GetOverlappedResult(m_port_handle, &ov, &n, 1);
			if (m_written_enabled)
			{
				gtVariant written = new gtVariant((int)n);
				EnterLock();
				m_written_fifo.Insert(written);
				ExitLock();
				m_written_ev.Set();
				if ( 0 == written.ReleaseObject() ) written.__dtor();
			}
			if ( 0 == data.ReleaseObject() ) data.__dtor();
		}

		n = 0;
		m_init_overlapped(&ov);
		bool ok = Module.ReadFile(m_port_handle, buf, 512, &n, &ov) != 0;
		if (!ok && Module.GetLastError() == 997)		// ERROR_IO_PENDING
			ok = Module.GetOverlappedResult(m_port_handle, &ov, &n, 1);

		if (!ok)
		{
			m_error_ev.Set();
			m_stop_ev.Wait();
			break;
		}

		if (n > 0 && m_read_enabled)
		{
			gtDataObject read = new gtDataObject(buf, (int)n);
			EnterLock();
			m_read_fifo.Insert(read);
			ExitLock();
			m_owner_read_ev.Set();
			if ( 0 == read.ReleaseObject() ) read.__dtor();
		}
	}

	m_stop_ev.Reset();
}
}
}
