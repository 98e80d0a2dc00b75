namespace GpsToolsNET
{
partial class gtNmeaSerial
{
public gtNmeaSerial()
{
	m_thread = new gtThread();
	m_read_list = new gtFifoList();
	m_stop_ev = new gtEvent();
	m_read_ev = new gtEvent();
	m_connected_ev = new gtEvent();
	m_timeout_ev = new gtEvent();
}

static readonly int[] s_baud_rates = { 4800, 9600, 19200, 38400, 57600, 115200 };

/// <summary>
/// Tries each free port (or the one set) at each rate (or the one set) until NMEA comes in, and
/// keeps that port open. Returns false once stopped; true with no port found means try again.
/// </summary>
private unsafe bool m_autodetect_serial()
{
	gtLinkedList ports = gtSerial.GetPorts(false);
	bool found = false;

	for (gtObject name = ports.First(); name != null && !found; name = ports.Next())
	{
		int port = name.GetHandle();
		if (name.ReleaseObject() == 0) name.__dtor();
		if (m_port > 0 && port != m_port)
			continue;

		foreach (int baud in s_baud_rates)
		{
			if (m_stop_ev.WaitTimeout(0) || found)
				break;
			if (m_baud_rate != 0 && baud != m_baud_rate)
				continue;

			gtSerialEx serial = new gtSerialEx();
			serial.SetPort(port);
			serial.SetBaudRate(baud);
			serial.SetWrittenEnabled(false);
			serial.SetStatusEnabled(false);
			serial.Open();

			gtNmeaParser parser = new gtNmeaParser();
			parser.SetChecksumMandatory(m_checksum_mandatory);
			gtEvent read_ev = serial.GetReadEvent();
			uint start = gtDateTime.Ticks();

			// Listens for up to 2.5 seconds for one whole sentence.
			while (serial.GetErrNum() == 0 && !found && gtDateTime.Ticks() - start < 2500 && !m_stop_ev.WaitTimeout(0))
			{
				read_ev.WaitTimeout(100);
				read_ev.Reset();
				for (gtDataObject data = serial.Read(); data != null; data = serial.Read())
				{
					parser.Write((sbyte*)data.GetData(), data.GetLen());
					if (data.ReleaseObject() == 0) data.__dtor();
				}
				found = parser.Parse();
			}
			if (read_ev.ReleaseObject() == 0) read_ev.__dtor();

			if (found)
			{
				EnterLock();
				m_serial_ex = serial;
				m_nmea_parser = parser;
				ExitLock();
			}
			else
			{
				serial.Close();
				if (serial.ReleaseObject() == 0) serial.__dtor();
				if (parser.ReleaseObject() == 0) parser.__dtor();
			}
		}
	}
	if (ports.ReleaseObject() == 0) ports.__dtor();

	return found || !m_stopped(1000);
}

/// <summary>
/// Opens the GpsGate connection, retrying each second; false once stopped.
/// </summary>
private bool m_autodetect_gpsgate()
{
	m_simple.Open(new gtString("GpsToolsNET"));
	if (m_simple.IsOpened())
	{
		m_nmea_parser = new gtNmeaParser();
		m_nmea_parser.SetChecksumMandatory(m_checksum_mandatory);
		return true;
	}
	return !m_stopped(1000);
}

/// <summary>
/// Waits up to timeout ms for the stop request and takes it, as m_read_sentence does.
/// </summary>
private bool m_stopped(int timeout)
{
	if (!m_stop_ev.WaitTimeout(timeout))
		return false;
	m_stop_ev.Reset();
	return true;
}
}
}
