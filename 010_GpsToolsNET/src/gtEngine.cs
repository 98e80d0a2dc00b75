/*
 * Turns NMEA text from a serial GPS receiver, or text handed to Parse, into delegate callbacks,
 * queued fetch-mode events or polled snapshots. A worker thread started in the constructor runs
 * m_serial_func, which waits on open, close, end, read, connect and timeout events; SetPortEnabled
 * drives it through m_open_serial_ev and m_close_serial_ev and blocks on m_confirm_serial_ev until
 * the worker answers. Each sentence travels as a message with ID 1 (ID 2 for port status) through
 * m_thread_dispatch and m_data_dispatch to handlers picked by the sentence's command number.
 * Handlers either store the newest object under EnterLock for the Get methods (no-events mode),
 * queue it for GetEventData (fetch mode), or call the matching delegate with Parent, throttled by
 * per-type intervals. Shared objects are reference counted: each holder adds a reference and calls
 * __dtor when ReleaseObject returns 0.
 */
namespace GpsToolsNET
{
	using System;
	
	/// <summary>
	/// Most public methods call m_clear_err0 first when m_err_num is non-zero, and report failures
	/// through m_set_err or m_copy_err instead of throwing, so callers must check the error state
	/// after each call.
	/// </summary>
	class gtEngine : gtObject
	{
		/// <summary>
		/// Starts the serial worker, which waits for the port to be enabled. Events run on the engine's
		/// threads until a parent control is set; the GPS datum is WGS 84.
		/// </summary>
		public gtEngine()
		{
			m_nmea_serial = new gtNmeaSerial();
			m_nmea_parser = new gtNmeaParser();
			m_com_status = new gtComStatus();
			m_form_sync = new gtFormSync();
			m_end_serial_ev = new gtEvent();
			m_open_serial_ev = new gtEvent();
			m_close_serial_ev = new gtEvent();
			m_confirm_serial_ev = new gtEvent();
			m_datum_inx = (short)Datum.WGS_84;
			// The port stays 0 here, so unless SetComPort is called, SetPortEnabled does not open
			// the port itself and leaves the opening to the serial worker.
			m_baud_rate = 4800;
			m_multi_enabled = true;
			// The thread is opened last because m_serial_func reads the serial events and
			// m_open_serial_ev, m_close_serial_ev, m_end_serial_ev and m_confirm_serial_ev as soon
			// as it starts, so they must already exist.
			m_serial_thread = new gtThread();
			m_serial_thread.Open(this);
		}

		/// <summary>
		/// The least time in milliseconds between two events of a type (5 fix, 6 satellites, 7
		/// movement, 8 quality, as in fetch mode); 0 sends every one and a negative interval none.
		/// </summary>
		public unsafe void EventInterval(int interval, int event_type)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			switch(event_type)
			{
			// The handlers compare whole seconds using interval / 1000, so 2500 becomes 2 and any
			// value from 1 to 999 becomes 0, which lets every event through just like 0.
			case 5: m_gpsfix_interval = interval; break;
			case 6: m_satellites_interval = interval; break;
			case 7: m_movement_interval = interval; break;
			case 8: m_quality_interval = interval; break;
			default: m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT); break;
			}
		}


		/// <summary>
		/// Each delegate gets Parent as its first argument and is called either on the serial
		/// thread or, when multithreading is off, on the thread that gtFormSync posts to.
		/// </summary>
		public fpGeneric				CallbackGeneric;
		public fpGGA					CallbackGGA;
		public fpGLL					CallbackGLL;
		public fpRMC					CallbackRMC;
		public fpGpsFix					CallbackGpsFix;
		public fpMovement				CallbackMovement;
		public fpSatellites				CallbackSatellites;
		public fpQuality				CallbackQuality;
		public fpComStatus				CallbackComStatus;
		public unsafe void*				Parent;

		/// <summary>
		/// Fetch-mode state: a FIFO of messages, a stop event, a new-data event and a list that
		/// waits on both; all four are created together the first time SetEventFetchMode(true) is
		/// called.
		/// </summary>
		private bool					m_ef_mode;
		private gtFifoList				m_ef_msg_list;
		private gtEvent					m_ef_stop_ev;
		private gtEvent					m_ef_new_ev;
		private gtEventList				m_ef_event_list;
		
		private gtNmeaSerial			m_nmea_serial;
		private gtNmeaParser			m_nmea_parser;
		
		private bool					m_license_valid;
		private bool					m_all_events_generic;
		private short					m_datum_inx;
		/// <summary>
		/// Holds 0 or 1 and is changed only after the serial worker confirms the open or close.
		/// </summary>
		private short					m_port_enabled;
		/// <summary>
		/// A port or baud rate of 0 means SetPortEnabled does not open the port itself, and
		/// WriteData and SetBaudRate then refuse with ERRMSG_AUTODETECT_MODE_NOT_ALLOWED; a port of
		/// -1 is opened directly.
		/// </summary>
		private short					m_com_port;
		private int						m_baud_rate;
		/// <summary>
		/// Least fix type a waiting GetGpsFix accepts; fixes below it are not stored while a getter
		/// is waiting.
		/// </summary>
		private short					m_expected_fix_type;
		private bool					m_no_events;
		
		private gtThread				m_serial_thread;
		private gtEvent					m_end_serial_ev;
		private gtEvent					m_open_serial_ev;
		private gtEvent					m_close_serial_ev;
		private gtEvent					m_confirm_serial_ev;
		private bool					m_multi_enabled;
		
		private gtFormSync				m_form_sync;

		/// <summary>
		/// Satellite object being filled across several sentences; it is kept until Build reports
		/// it complete, then released and reset to null.
		/// </summary>
		private gtSatellites			m_build_satellites;
		
		/// <summary>
		/// Newest objects for the polling getters, read and replaced only under EnterLock.
		/// </summary>
		private gtSatellites			m_last_satellites;
		private gtGpsFix				m_last_gpsfix;
		private gtMovement				m_last_movement;
		private gtQuality				m_last_quality;
		private gtComStatus				m_com_status;

		/// <summary>
		/// Non-null only while a getter with a positive timeout is waiting; the handler sets it
		/// once it has stored a new object.
		/// </summary>
		private gtEvent					m_gps_fix_event;
		private gtEvent					m_movement_event;
		private gtEvent					m_satellites_event;
		private gtEvent					m_quality_event;
		private gtPosition				m_last_position;
		private gtDateTime				m_last_utc;
		/// <summary>
		/// Tick count of the last fix with a non-zero type; 0 means no fix is being tracked, and
		/// the serial worker marks the fix invalid when 5000 ticks pass without a new one.
		/// </summary>
		private uint					m_last_fix_ticks;
		private int						m_gpsfix_interval;
		private int						m_movement_interval;
		private int						m_quality_interval;
		private int						m_satellites_interval;
		/// <summary>
		/// UTC of the last delivered event of each type; the interval throttles measure from these.
		/// </summary>
		private gtDateTime				m_last_gpsfix_utc;
		private gtDateTime				m_last_movement_utc;
		private gtDateTime				m_last_quality_utc;
		private gtDateTime				m_last_satellite_utc;

		public override void Close()
		{
			// This must come before the worker is ended, because SetPortEnabled(false) waits for
			// the worker to set m_confirm_serial_ev and a stopped worker would never answer.
			SetPortEnabled(false);
			
			if(m_serial_thread.IsOpened())
			{
				m_end_serial_ev.Set();
				m_serial_thread.Close();
			}
			
			if(m_ef_stop_ev != null)
			{
				// Setting the stop event makes any GetEventData call that is blocked or made later
				// return null.
				m_ef_stop_ev.Set();
			}
			
			m_form_sync.Close();
		}
		
		/// <summary>
		/// Feeds text to the parser on the caller's thread and dispatches each complete sentence at
		/// once. It is allowed only while the port is disabled. It returns false only for an
		/// enabled port or a failed license check; if Write or Parse fails, it still returns true.
		/// </summary>
		public unsafe bool Parse(gtString str)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
		
			if(m_port_enabled != 0)
			{
				m_set_err(10006, Module.ERRMSG_PORT_CANNOT_BE_ENABLED);
				return false;
			}
			
			if(!m_check_license())
			{
				return false;
			}

			if(m_nmea_parser.Write(str))
			{
				if(m_nmea_parser.Parse())
				{
					// Parse returns true while a complete sentence is ready, so this loop reads
					// and dispatches one sentence per pass until the buffered text is used up.
					do
					{
						gtNmeaSentence sentence = m_nmea_parser.ReadSentence();

						gtMessage msg = new gtMessage();
						msg.SetParam(sentence);
						msg.SetMessageID(1);
						m_data_dispatch(msg);
						
						// Both the sentence and the message drop the references held by this
						// method; other holders that m_data_dispatch or the handlers added
						// survive.
						if(sentence != null && sentence.ReleaseObject() == 0) sentence.__dtor();
						if(msg != null && msg.ReleaseObject() == 0) msg.__dtor();
					}
					while(m_nmea_parser.Parse());
				}
			}
			
			return true;
		}
		
		public void SetAllEventsGeneric(bool b)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			m_all_events_generic = b;
		}
		
		public unsafe void SetComPort(short c)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			// The port number is only passed to the serial object when the port is enabled, so a
			// change while it is open is refused instead of being ignored.
			if(m_port_enabled != 0)
			{
				m_set_err(10006, Module.ERRMSG_PORT_CANNOT_BE_ENABLED);
			}
			else
			{
				m_com_port = c;
			}
		}
		
		public unsafe void SetBaudRate(int b)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			// The check reads the current settings, so a port opened with port or baud 0 cannot
			// get a baud rate until it is disabled.
			if((m_com_port == 0 || m_baud_rate == 0) && m_port_enabled != 0)
			{
				m_set_err(10006, Module.ERRMSG_AUTODETECT_MODE_NOT_ALLOWED);
				return;
			}

			m_baud_rate = b;
		
			// While the port is open the new rate is applied at once; otherwise it is only stored
			// and applied in SetPortEnabled.
			if(m_port_enabled != 0)
			{
				m_nmea_serial.SetBaudRate(b);
			}
		}
		
		public unsafe void SetGpsDatum(short d)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			// Only indices 1 to 28 are accepted; the value is passed to each gtGpsFix built
			// afterwards and does not change fixes already stored.
			if(d >= 1 && d <= 28)
				m_datum_inx = d;
			else
				m_set_err(10003, Module.ERRMSG_UNKNOWN_DATUM);
		}
		
		public unsafe void SetNoEvents(bool b)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
			
			// The mode decides whether handlers store snapshots or raise events, so it can only
			// change while the serial worker is not delivering data.
			if(m_port_enabled != 0)
			{
				m_set_err(10006, Module.ERRMSG_PORT_CANNOT_BE_ENABLED);
			}
			else
			{
				m_no_events = b;
			}
		}
		
		/// <summary>
		/// Does nothing if the license check fails or the port is already in the requested state.
		/// Opening first opens the serial object on the caller's thread when a port and baud are
		/// both set (or the port is -1), so open errors reach the caller and stop the enable. Then
		/// it hands over to the worker and blocks until the worker confirms.
		/// </summary>
		public void SetPortEnabled(bool b)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
		
			if(m_check_license())
			{
				if(b)
				{
					if(m_port_enabled == 0)
					{
						m_nmea_serial.SetPort(m_com_port);
						m_nmea_serial.SetBaudRate(m_baud_rate);
						
						if((m_com_port != 0 && m_baud_rate != 0) || m_com_port == -1)
						{
							m_nmea_serial.Open();
							
							if(m_copy_err(m_nmea_serial) != 0)
							{
								return;
							}
						}
						
						// The worker opens the port itself if it is still closed, then sets the
						// confirm event; the reset makes the next open or close wait for a new
						// answer.
						m_open_serial_ev.Set();
						m_confirm_serial_ev.Wait();
						m_confirm_serial_ev.Reset();

						m_port_enabled = 1;
					}
				}
				else
				{
					if(m_port_enabled != 0)
					{
						// The worker leaves its read loop, clears buffered objects, closes the
						// serial port and then confirms.
						m_close_serial_ev.Set();
						m_confirm_serial_ev.Wait();
						m_confirm_serial_ev.Reset();
						m_port_enabled = 0;
					}
				}
			}
		}
		
		public void SetMultiThreading(bool b)
		{
			// With false, and outside no-events mode, messages are posted through gtFormSync
			// rather than handled on the serial thread.
			m_multi_enabled = b;
		}
		
		public void SetChecksumMandatory(bool v)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
		
			// Both the Parse path and the serial path get the setting, since each has its own
			// parser.
			m_nmea_parser.SetChecksumMandatory(v);
			m_nmea_serial.SetChecksumMandatory(v);
		}
		
		public short GetGpsDatum()
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			return m_datum_inx;
		}
		
		/// <summary>
		/// Polling call for no-events mode. With a positive timeout it installs m_gps_fix_event and
		/// waits up to that time for a fix whose type is at least fix_type; on timeout it returns
		/// null. With zero or a negative timeout it returns the current snapshot at once, which may
		/// be null. A non-null result carries an added reference that the caller must release.
		/// </summary>
		public unsafe gtGpsFix GetGpsFix(int timeout, short fix_type)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
		
			if(!m_no_events)
			{
				m_set_err(10006, Module.ERRMSG_NOEVENT_NOT_SET);
				return null;
			}

			gtGpsFix		fix;
			bool			has_event;
			
			fix = null;
			// Stored even when not waiting, but m_GpsFix only compares against it while
			// m_gps_fix_event is set; for example, with fix_type 2 a fix of type 1 leaves the
			// event unset and the wait goes on.
			m_expected_fix_type = fix_type;
			
			if(timeout > 0)
			{
				EnterLock();
				// The event is created under the lock so m_GpsFix sees either no waiter or a
				// complete one.
				m_gps_fix_event = new gtEvent();
				ExitLock();
				
				has_event = m_gps_fix_event.WaitTimeout(timeout);
				
				EnterLock();
				if(has_event)
				{
					if(m_last_gpsfix != null)
						m_last_gpsfix.AddReference();
					fix = m_last_gpsfix;
				}
				
				// Dropping the event under the lock tells m_GpsFix that nobody is waiting any
				// more, so later fixes only update the snapshot.
				if(m_gps_fix_event != null)
				{
					if(m_gps_fix_event.ReleaseObject() == 0)
						m_gps_fix_event.__dtor();
					m_gps_fix_event = null;
				}
				
				ExitLock();
			}
			else
			{
				EnterLock();
				
				if(m_last_gpsfix != null)
					m_last_gpsfix.AddReference();
				fix = m_last_gpsfix;
				
				ExitLock();
			}

			return fix;
		}
		
		/// <summary>
		/// Same wait-or-snapshot pattern as GetGpsFix, driven by m_Satellites; there is no extra
		/// filter, so any complete satellite set ends the wait.
		/// </summary>
		public unsafe gtSatellites GetSatellites(int time_out)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			if(!m_no_events)
			{
				m_set_err(10006, Module.ERRMSG_NOEVENT_NOT_SET);
				return null;
			}

			gtSatellites sats;
			bool has_event;
			
			sats = null;
			
			if(time_out > 0)
			{
				EnterLock();
				m_satellites_event = new gtEvent();
				ExitLock();
				
				has_event = m_satellites_event.WaitTimeout(time_out);
				
				EnterLock();
				if(has_event)
				{
					if(m_last_satellites != null)
						m_last_satellites.AddReference();
					sats = m_last_satellites;
				}
				
				if(m_satellites_event != null)
				{
					if(m_satellites_event.ReleaseObject() == 0)
						m_satellites_event.__dtor();
					m_satellites_event = null;
				}
				
				ExitLock();
			}
			else
			{
				EnterLock();
				
				if(m_last_satellites != null)
					m_last_satellites.AddReference();
				sats = m_last_satellites;
				
				ExitLock();
			}

			return sats;
		}
		
		/// <summary>
		/// Same pattern, driven by m_Movement; only movement objects that report GetValid are ever
		/// stored.
		/// </summary>
		public unsafe gtMovement GetMovement(int time_out)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
		
			if(!m_no_events)
			{
				m_set_err(10006, Module.ERRMSG_NOEVENT_NOT_SET);
				return null;
			}

			gtMovement move;
			bool has_event;
			
			move = null;
			
			if(time_out > 0)
			{
				EnterLock();
				m_movement_event = new gtEvent();
				ExitLock();
				
				has_event = m_movement_event.WaitTimeout(time_out);
				
				EnterLock();
				if(has_event)
				{
					if(m_last_movement != null)
						m_last_movement.AddReference();
					move = m_last_movement;
				}
				
				if(m_movement_event != null)
				{
					if(m_movement_event.ReleaseObject() == 0)
						m_movement_event.__dtor();
					m_movement_event = null;
				}
				
				ExitLock();
			}
			else
			{
				EnterLock();
				
				if(m_last_movement != null)
					m_last_movement.AddReference();
				move = m_last_movement;
				
				ExitLock();
			}
			
			return move;
		}
		
		/// <summary>
		/// Same pattern, driven by m_Quality, which stores every quality object it builds.
		/// </summary>
		public unsafe gtQuality GetQuality(int time_out)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}

			if(!m_no_events)
			{
				m_set_err(10006, Module.ERRMSG_NOEVENT_NOT_SET);
				return null;
			}

			gtQuality qual;
			bool has_event;
			
			qual = null;
			
			if(time_out > 0)
			{
				EnterLock();
				m_quality_event = new gtEvent();
				ExitLock();
				
				has_event = m_quality_event.WaitTimeout(time_out);
				
				EnterLock();
				if(has_event)
				{
					if(m_last_quality != null)
						m_last_quality.AddReference();
					qual = m_last_quality;
				}
				
				if(m_quality_event != null)
				{
					if(m_quality_event.ReleaseObject() == 0)
						m_quality_event.__dtor();
					m_quality_event = null;
				}
				
				ExitLock();
			}
			else
			{
				EnterLock();
				
				if(m_last_quality != null)
					m_last_quality.AddReference();
				qual = m_last_quality;
				
				ExitLock();
			}

			return qual;
		}
		
		public gtComStatus GetComStatus()
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
		
			EnterLock();
			// A copy is returned so the caller's object is not changed by the serial worker, which
			// updates m_com_status under the same lock.
			gtComStatus status =  new gtComStatus(m_com_status);
			ExitLock();
			return status;
		}
		
		public unsafe void WriteData(gtString str)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
		
			if(m_port_enabled == 0)
			{
				m_set_err(10006, Module.ERRMSG_PORT_MUST_BE_ENABLED);
			}
			else
			{
				// Writing needs a port and baud set explicitly; with either at 0 the data is
				// refused.
				if(m_com_port == 0 || m_baud_rate == 0)
				{
					m_set_err(10006, Module.ERRMSG_AUTODETECT_MODE_NOT_ALLOWED);					
				}
				else
				{
					m_nmea_serial.Write(str);
					m_copy_err(m_nmea_serial);
				}
			}
		}
		
		public gtFormSync GetFormSync()
		{
			if(m_form_sync != null)
			{
				// The caller gets its own reference and must release it.
				m_form_sync.AddReference();
			}
			
			return m_form_sync;
		}
		
		public void SetEventFetchMode(bool v)
		{
			if(m_err_num != 0)
			{
				m_clear_err0();
			}
			
			// Turning the mode off keeps the queue and events; only the first enable creates them.
			m_ef_mode = v;
			
			if(m_ef_msg_list == null && v)
			{
				m_ef_msg_list = new gtFifoList();
				
				m_ef_stop_ev = new gtEvent();
				m_ef_new_ev = new gtEvent();
				
				m_ef_event_list = new gtEventList();
				// The order of events in this list has to match what GetEventData expects: a
				// new-data event and a stop event.
				m_ef_event_list.AddEvent(m_ef_new_ev);
				m_ef_event_list.AddEvent(m_ef_stop_ev);
			}
		}
		
		/// <summary>
		/// Precondition: SetEventFetchMode(true) has run, since the stop event and queue are
		/// created there. Returns null at once after Close; otherwise takes one queued message,
		/// blocking until one arrives or the engine stops. The event type (1, 5 to 9) comes back
		/// through event_type, which is 0 when null is returned.
		/// </summary>
		public unsafe gtObject GetEventData(int* event_type)
		{
			*event_type = 0;
			
			if(m_ef_stop_ev.WaitTimeout(0))
				return null;
				
			EnterLock();
			gtMessage msg = (gtMessage)m_ef_msg_list.Get();
			ExitLock();
			
			if(msg == null)
			{
				bool stopped = false;
				
				do
				{
					gtEvent ev = m_ef_event_list.Wait();
					
					if(m_ef_stop_ev.IsSame(ev))
						stopped = true;
					else if(m_ef_new_ev.IsSame(ev))
					{
						// The new-data event is reset before reading, so a message inserted after
						// this point sets it again; messages still queued are found by the next
						// call's first Get without waiting.
						m_ef_new_ev.Reset();
					
						EnterLock();
						msg = (gtMessage)m_ef_msg_list.Get();
						ExitLock();					
					}
					
					if(ev != null && ev.ReleaseObject() == 0)
						ev.__dtor();
				}
				while(msg == null && stopped == false);
				
				if(msg == null)
					return null;
			}
			
			*event_type = (int)msg.GetMessageID();
			gtObject ret = msg.GetParam();
			
			if(msg != null && msg.ReleaseObject() == 0)
				msg.__dtor();
			
			return ret;
		}

		public override void Callback(gtObject caller, gtObject param)
		{
			// The serial thread calls this once and stays in m_serial_func for the engine's
			// lifetime; gtFormSync calls it for each posted message, running dispatch on the
			// form's thread.
			if(m_serial_thread.IsSame(caller))
			{
				m_serial_func();
			}
			else if(m_form_sync.IsSame(caller))
			{
				m_data_dispatch((gtMessage)param);
			}
		}

		private void m_ef_insert(gtObject event_data, int event_type)
		{
			// Outside fetch mode the data is dropped here, so callers need no separate check.
			if(m_ef_mode)
			{
				gtMessage msg = new gtMessage();
				msg.SetMessageID(event_type);
				msg.SetParam(event_data);
				
				EnterLock();
				m_ef_msg_list.Insert(msg);
				ExitLock();
				
				m_ef_new_ev.Set();
				
				// The queue now holds its own reference to the message, so the local one is
				// dropped.
				if(msg != null && msg.ReleaseObject() == 0)
					msg.__dtor();
			}
		}
		
		private bool m_check_license()
		{
			// A successful check is cached; a failed one is retried on every call and copies the
			// license error.
			if(!m_license_valid)
			{
				gtLicense lm = new gtLicense();
				m_license_valid = lm.LicenseKey(null);
				
				if(!m_license_valid)
					m_copy_err(lm);
				
				if(lm != null && lm.ReleaseObject() == 0)
					lm.__dtor();
			}		
			return m_license_valid;
		}
		
		private unsafe void m_GGA(gtNmeaSentence sentence)
		{
			// The raw per-command delegates fire only when events are on, and not in fetch mode,
			// which receives these sentences as generic events.
			if(!m_no_events)
			{
				if(CallbackGGA != null)
					CallbackGGA(Parent, sentence);
			}
		}
		
		private unsafe void m_GLL(gtNmeaSentence sentence)
		{
			if(!m_no_events)
			{
				if(CallbackGLL != null)
					CallbackGLL(Parent, sentence);
			}
		}
		
		private unsafe void m_RMC(gtNmeaSentence sentence)
		{
			if(!m_no_events)
			{
				if(CallbackRMC != null)
					CallbackRMC(Parent, sentence);
			}
		}
		
		private unsafe void m_Satellites(gtNmeaSentence sentence)
		{
			// Runs when a result has somewhere to go: polling, a callback, or the fetch queue. A
			// negative interval disables the event only outside polling.
			if(m_no_events || CallbackSatellites != null || m_ef_mode)
			{
				if(m_no_events || m_satellites_interval >= 0)
				{
					gtSatellites	sats;
					
					sats = m_build_satellites;
					if(sats == null)
						sats = m_build_satellites = new gtSatellites();
					
					// Build returns false while the set is still incomplete; the partial object
					// stays in m_build_satellites for the next sentence.
					if(sats.Build(sentence))
					{
						// In polling mode the snapshot is always replaced; the event is set only
						// when a getter is waiting.
						if(m_no_events)
						{
							EnterLock();
							if(m_satellites_event != null)
							{
								if(sats != null)
									sats.AddReference();
								if(m_last_satellites != null)
								{
									if(m_last_satellites.ReleaseObject() == 0)
										m_last_satellites.__dtor();
									m_last_satellites = null;
								}
								m_last_satellites = sats;
								
								m_satellites_event.Set();
								ExitLock();
							}
							else
							{
								if(sats != null)
									sats.AddReference();
								if(m_last_satellites != null)
								{
									if(m_last_satellites.ReleaseObject() == 0)
										m_last_satellites.__dtor();
									m_last_satellites = null;
								}
								m_last_satellites = sats;
								
								ExitLock();
							}
						}
						else
						{
							if(m_satellites_interval != 0 && m_last_utc != null && m_last_satellite_utc != null)
							{
								int diff = gtDateTime.DiffSeconds(m_last_satellite_utc, m_last_utc);
								
								// Example: interval 2000 gives 2; if the last delivery was at
								// 12:00:00 and the newest fix says 12:00:01, diff is 1 and the set
								// is dropped, while at 12:00:02 it is delivered. A negative diff
								// is always delivered.
								if(diff >= 0 && diff < m_satellites_interval / 1000)
								{									
									if(sats != null && sats.ReleaseObject() == 0)
										sats.__dtor();
									m_build_satellites = null;
									return;
								}
							}
							
							if(m_ef_mode)
							{
								m_ef_insert(sats, 6);
							}
							else
							{
								// Non-null here, because reaching this branch outside fetch and
								// polling modes needs the callback check at the top.
								CallbackSatellites(Parent, sats);
							}
							
							// The time of this delivery becomes the new throttle start and gets
							// its own reference.
							if(m_last_utc != null)
								m_last_utc.AddReference();
							if(m_last_satellite_utc != null)
							{
								if(m_last_satellite_utc.ReleaseObject() == 0)
									m_last_satellite_utc.__dtor();
								m_last_satellite_utc = null;
							}
							m_last_satellite_utc = m_last_utc;
						}
						
						if(sats != null && sats.ReleaseObject() == 0)
							sats.__dtor();
						m_build_satellites = null;
					}
				}
			}
		}
		
		private unsafe void m_GpsFix(gtNmeaSentence sentence)
		{
			if(m_no_events || CallbackGpsFix != null || m_ef_mode)
			{
				gtGpsFix		fix;
				gtComStatus		copy;
				int				diff_secs;
				
				// Every fix is built from the sentence plus the last stored position and UTC,
				// converted with the current datum.
				fix = new gtGpsFix(sentence, m_datum_inx, m_last_position, m_last_utc);

				int fix_type = fix.GetFixType();
				
				if(m_last_utc != null)
				{
					if(m_last_utc.ReleaseObject() == 0)
						m_last_utc.__dtor();
					m_last_utc = null;
				}
				
				// The UTC is updated before the interval check, so the other throttles keep seeing
				// current time even when fix events are disabled.
				m_last_utc = fix.GetUTC();

				// A negative interval skips delivery, status changes and the position update for
				// this sentence.
				if(!m_no_events && m_gpsfix_interval < 0)
				{
					if(fix != null && fix.ReleaseObject() == 0)
						fix.__dtor();
					return;
				}

				if(fix_type != 0)
				{
					EnterLock();
					
					// This tick is what the serial worker measures the 5000-tick stale-fix timeout
					// against.
					m_last_fix_ticks = gtDateTime.Ticks();
					
					// Status is reported only when validity changes; the copy is made under the
					// lock and delivered after leaving it, so callbacks never run while the lock
					// is held.
					if(!m_com_status.GetValidFix())
					{
						m_com_status.SetValidFix(true);
						copy = new gtComStatus(m_com_status);
						ExitLock();
						m_ComStatus(copy);
						if(copy != null && copy.ReleaseObject() == 0)
							copy.__dtor();
					}
					else
					{
						ExitLock();
					}
				
					// A waiting getter only accepts fixes at or above the requested type; without
					// a waiter every valid fix replaces the snapshot.
					if(m_no_events)
					{
						EnterLock();
						
						if(m_gps_fix_event != null)
						{
							if(fix_type >= m_expected_fix_type)
							{
								if(fix != null)
									fix.AddReference();
								if(m_last_gpsfix != null)
								{
									if(m_last_gpsfix.ReleaseObject() == 0)
										m_last_gpsfix.__dtor();
									m_last_gpsfix = null;
								}
								m_last_gpsfix = fix;
								
								m_gps_fix_event.Set();
								ExitLock();
							}
							else
							{
								ExitLock();
							}
						}
						else
						{
							if(fix != null)
								fix.AddReference();
							if(m_last_gpsfix != null)
							{
								if(m_last_gpsfix.ReleaseObject() == 0)
									m_last_gpsfix.__dtor();
								m_last_gpsfix = null;
							}
							m_last_gpsfix = fix;
							
							ExitLock();
						}
					}
					else
					{
						bool skip = false;

						if(m_gpsfix_interval != 0 && m_last_utc != null && m_last_gpsfix_utc != null)
						{
							diff_secs = gtDateTime.DiffSeconds(m_last_gpsfix_utc, m_last_utc);
							if(diff_secs >= 0 && diff_secs < m_gpsfix_interval / 1000)
							{
								skip = true;
							}
						}
					
						if(!skip)
						{
							if(m_ef_mode)
							{
								m_ef_insert(fix, 5);
							}
							else
							{
								CallbackGpsFix(Parent, fix);
							}
							
							if(m_last_utc != null)
								m_last_utc.AddReference();
							if(m_last_gpsfix_utc != null)
							{
								if(m_last_gpsfix_utc.ReleaseObject() == 0)
									m_last_gpsfix_utc.__dtor();
								m_last_gpsfix_utc = null;
							}
							m_last_gpsfix_utc = m_last_utc;
						}
					}
				}
				else
				{
					EnterLock();
					
					if(m_com_status.GetValidFix())
					{
						m_com_status.SetValidFix(false);
						copy = new gtComStatus(m_com_status);
						ExitLock();
						m_ComStatus(copy);
						if(copy != null && copy.ReleaseObject() == 0)
							copy.__dtor();
					}
					else
					{
						ExitLock();
					}
				}

				// Only command 3 sentences (the ones routed to m_GGA) store their position for use
				// by later fixes.
				if(sentence.GetCmd() == 3)
				{
					if(m_last_position != null)
					{
						if(m_last_position.ReleaseObject() == 0)
							m_last_position.__dtor();
						m_last_position = null;
					}
				
					m_last_position	= fix.GetPositionNoCopy();
				}
			
				if(fix != null && fix.ReleaseObject() == 0)
					fix.__dtor();
			}
		}
		
		private unsafe void m_Movement(gtNmeaSentence sentence)
		{
			if(m_no_events || CallbackMovement != null || m_ef_mode)
			{
				if(m_no_events || m_movement_interval >= 0)
				{
					gtMovement	mv;
					
					mv = new gtMovement(sentence);
					
					// Invalid movement objects are dropped in all modes and never replace the
					// snapshot.
					if(mv.GetValid())
					{
						if(m_no_events)
						{
							EnterLock();
							if(m_movement_event != null)
							{
								if(mv != null)
									mv.AddReference();
								if(m_last_movement != null)
								{
									if(m_last_movement.ReleaseObject() == 0)
										m_last_movement.__dtor();
									m_last_movement = null;
								}
								m_last_movement = mv;
								
								m_movement_event.Set();
								ExitLock();
							}
							else
							{
								if(mv != null)
									mv.AddReference();
								if(m_last_movement != null)
								{
									if(m_last_movement.ReleaseObject() == 0)
										m_last_movement.__dtor();
									m_last_movement = null;
								}
								m_last_movement = mv;
								
								ExitLock();
							}
						}
						else
						{
							if(m_movement_interval != 0 && m_last_utc != null && m_last_movement_utc != null)
							{
								int diff = gtDateTime.DiffSeconds(m_last_movement_utc, m_last_utc);
								if(diff >= 0 && diff < m_movement_interval / 1000)
								{
									if(mv != null && mv.ReleaseObject() == 0)
										mv.__dtor();
									return;
								}
							}
							
							if(m_ef_mode)
							{
								m_ef_insert(mv, 7);
							}
							else
							{
								CallbackMovement(Parent, mv);
							}
							
							if(m_last_utc != null)
								m_last_utc.AddReference();
							if(m_last_movement_utc != null)
							{
								if(m_last_movement_utc.ReleaseObject() == 0)
									m_last_movement_utc.__dtor();
								m_last_movement_utc = null;
							}
							m_last_movement_utc = m_last_utc;
						}
					}
					
					if(mv != null && mv.ReleaseObject() == 0)
						mv.__dtor();
				}
			}
		}
		
		private unsafe void m_Quality(gtNmeaSentence sentence)
		{
			if(m_no_events || CallbackQuality != null || m_ef_mode)
			{
				// Quality has no validity check, so every sentence routed here replaces the
				// snapshot or is delivered, subject to the interval.
				if(m_no_events || m_quality_interval >= 0)
				{
					gtQuality	qual;
					
					qual = new gtQuality(sentence);
					
					if(m_no_events)
					{
						EnterLock();
						if(m_quality_event != null)
						{
							if(qual != null)
								qual.AddReference();
							if(m_last_quality != null)
							{
								if(m_last_quality.ReleaseObject() == 0)
									m_last_quality.__dtor();
								m_last_quality = null;
							}
							m_last_quality = qual;
							
							m_quality_event.Set();
							ExitLock();
						}
						else
						{
							if(qual != null)
								qual.AddReference();
							if(m_last_quality != null)
							{
								if(m_last_quality.ReleaseObject() == 0)
									m_last_quality.__dtor();
								m_last_quality = null;
							}
							m_last_quality = qual;
							
							ExitLock();
						}
					}
					else
					{
						if(m_quality_interval != 0 && m_last_utc != null && m_last_quality_utc != null)
						{
							int diff = gtDateTime.DiffSeconds(m_last_quality_utc, m_last_utc);
							if(diff >= 0 && diff < m_quality_interval / 1000)
							{
								if(qual != null && qual.ReleaseObject() == 0)
									qual.__dtor();
								return;
							}
						}
							
						if(m_ef_mode)
						{
							m_ef_insert(qual, 8);
						}
						else
						{
							CallbackQuality(Parent, qual);
						}
						
						if(m_last_utc != null)
							m_last_utc.AddReference();
						if(m_last_quality_utc != null)
						{
							if(m_last_quality_utc.ReleaseObject() == 0)
								m_last_quality_utc.__dtor();
							m_last_quality_utc = null;
						}
						m_last_quality_utc = m_last_utc;
					}
					
					if(qual != null && qual.ReleaseObject() == 0)
						qual.__dtor();
				}
			}
		}
		
		private unsafe void m_ComStatus(gtComStatus obj)
		{
			// Status changes reach the fetch queue as type 9 or the callback, and are not stored
			// for polling; GetComStatus reads m_com_status directly instead.
			if(!m_no_events)
			{
				if(m_ef_mode)
				{
					m_ef_insert(obj, 9);
				}
				else if(CallbackComStatus != null)
				{
					CallbackComStatus(Parent, obj);
				}
			}
		}
		
		private unsafe void m_Sentence(gtNmeaSentence sentence)
		{
			// Every sentence reaches this point, including those already handled by the
			// per-command methods, so fetch mode and the generic callback see all traffic.
			if(!m_no_events)
			{
				if(m_ef_mode)
				{
					m_ef_insert(sentence, 1);
				}
				else if(CallbackGeneric != null)
				{
					CallbackGeneric(Parent, sentence);
				}
			}
		}	
		
		/// <summary>
		/// Loops between two phases until m_end_serial_ev fires. The first phase ignores everything
		/// but open and end; after an open it confirms and moves to the second phase, which handles
		/// read, connect and timeout events until close or end. After either, buffered objects are
		/// cleared and the port closed, but only a close is confirmed.
		/// </summary>
		private void m_serial_func()
		{
			gtEventList		event_list;
			gtEvent 		back;
			gtNmeaSentence	sentence;
			bool			notquit;
			gtEvent			ev1, ev2;

			gtEvent	con_ev = m_nmea_serial.GetConnectedEvent();
			ev1 = m_nmea_serial.GetReadEvent();
			gtEvent	to_ev = m_nmea_serial.GetTimeoutEvent();
			
			event_list = new gtEventList();
			event_list.AddEvent(m_end_serial_ev);
			event_list.AddEvent(con_ev);
			event_list.AddEvent(ev1);
			event_list.AddEvent(to_ev);
			event_list.AddEvent(m_close_serial_ev);
			event_list.AddEvent(m_open_serial_ev);
			
			notquit = true;

			do
			{
				bool con = true;
			
				while(notquit)
				{
					// Each returned event is reset before handling and its returned reference
					// released afterwards.
					back = event_list.Wait();
					if(back != null)
						back.Reset();
					
					if(m_open_serial_ev.IsSame(back))
					{
						// SetPortEnabled may already have opened the port on its own thread, so it
						// is only opened here if still closed.
						if(!m_nmea_serial.IsOpened())
						{
							m_nmea_serial.Open();
						}
						
						con = false;
						m_confirm_serial_ev.Set();
					}
					else if(m_end_serial_ev.IsSame(back))
					{
						notquit = false;
					}
					
					if(back != null && back.ReleaseObject() == 0)
						back.__dtor();
					
					// con turns false only after an open, which moves the loop to the second
					// phase.
					if(!con)
						break;
				}
				
				bool not_close = true;
				
				while(notquit)
				{
					back = event_list.Wait();
					if(back != null)
						back.Reset();
					
					// An end ends both loops: the while condition fails, the port is closed below,
					// and no confirmation is sent.
					if(m_end_serial_ev.IsSame(back))
					{
						notquit = false;
					}
					
					if(m_close_serial_ev.IsSame(back))
					{
						not_close = false;
					}
					else if(to_ev.IsSame(back))
					{
						// A timeout drops all stored data and resets status before reporting the
						// port and baud again.
						m_release_buffered_objects();
					
						EnterLock();
						m_com_status.SetComPort((short)m_nmea_serial.GetPort());
						m_com_status.SetBaudRate(m_nmea_serial.GetBaudRate());
						ExitLock();
						
						if(!m_no_events)
						{
							EnterLock();
							gtComStatus ncopy = new gtComStatus(m_com_status);
							ExitLock();
							m_thread_dispatch(ncopy, 2);
							
							if(ncopy != null && ncopy.ReleaseObject() == 0)
								ncopy.__dtor();
						}
					}
					else if(ev1.IsSame(back))
					{
						sentence = m_nmea_serial.ReadSentence();
						if(sentence != null)
						{
							// All sentences buffered by one read event are drained in this loop,
							// each dispatched as message 1.
							do
							{
								m_thread_dispatch(sentence, 1);
								
								if(sentence != null && sentence.ReleaseObject() == 0)
									sentence.__dtor();
									
								sentence = m_nmea_serial.ReadSentence();
							}
							while(sentence != null);
						}
						
						uint ticks = gtDateTime.Ticks();
						// If a fix had been seen and 5000 or more ticks passed since, the fix is
						// marked invalid and reported once; clearing the tick stops repeats until
						// the next valid fix.
						if(m_last_fix_ticks != 0 && ticks - m_last_fix_ticks >= 5000 )
						{
							EnterLock();
							
							m_com_status.SetValidFix(false);
							
							gtComStatus ncopy = new gtComStatus(m_com_status);
							ExitLock();
							m_thread_dispatch(ncopy, 2);
							
							if(ncopy != null && ncopy.ReleaseObject() == 0)
								ncopy.__dtor();
								
							m_last_fix_ticks = 0;
						}
					}
					else if(con_ev.IsSame(back))
					{
						// A connect event marks the stream as valid NMEA and reports the port and
						// baud that were found.
						EnterLock();
						m_com_status.SetComPort((short)m_nmea_serial.GetPort());
						m_com_status.SetBaudRate(m_nmea_serial.GetBaudRate());
						m_com_status.SetValidNmea(true);
						ExitLock();
						if(!m_no_events)
						{
							EnterLock();
							gtComStatus ncopy = new gtComStatus(m_com_status);
							ExitLock();
							m_thread_dispatch(ncopy, 2);
							
							if(ncopy != null && ncopy.ReleaseObject() == 0)
								ncopy.__dtor();
						}
					}
					
					if(back != null && back.ReleaseObject() == 0)
						back.__dtor();
					
					if(!not_close)
						break;
				}

				// Stored data and throttle times are cleared, so after a reopen nothing old is
				// returned and no event is throttled by old times.
				m_release_buffered_objects();
				m_nmea_serial.Close();
				
				if(!not_close)
				{
					m_confirm_serial_ev.Set();
				}
			}
			while(notquit);

			if(event_list != null && event_list.ReleaseObject() == 0)
				event_list.__dtor();
			
			// These three events are released here because the getters at the top of this method
			// returned references to them.
			if(con_ev != null && con_ev.ReleaseObject() == 0) con_ev.__dtor();
			if(ev1 != null && ev1.ReleaseObject() == 0) ev1.__dtor();
			if(to_ev != null && to_ev.ReleaseObject() == 0) to_ev.__dtor();
		}
		
		private void m_thread_dispatch(gtObject obj, int message_id)
		{
			gtMessage msg = new gtMessage();
			msg.SetParam(obj);
			msg.SetMessageID(message_id);
			m_thread_dispatch(msg);
			if(msg != null && msg.ReleaseObject() == 0)
				msg.__dtor();
		}
		
		private void m_thread_dispatch(gtMessage msg)
		{
			// Polling and multithreading both handle the message at once on the serial thread;
			// otherwise it is posted to gtFormSync and dispatched later through Callback.
			if(m_no_events) 
			{
				m_data_dispatch(msg);
			}
			else if(m_multi_enabled)
			{
				m_data_dispatch(msg);
			}
			else
			{
				if(m_form_sync != null)
					m_form_sync.Post(this, m_form_sync, msg);
			}
		}
		
		/// <summary>
		/// Message 1 runs the per-command handlers (skipped when all events are generic) and then
		/// the generic handler; message 2 reports a status copy; any other ID is ignored. For
		/// command 1 the order is RMC callback, fix, then movement, so the fix has already updated
		/// m_last_utc when movement is throttled.
		/// </summary>
		private void m_data_dispatch(gtMessage msg)
		{
			if(msg != null)
			{
				int msg_id = msg.GetMessageID();
				if(msg_id == 1)
				{
					gtNmeaSentence sentence = (gtNmeaSentence)msg.GetParam();
					if(sentence != null)
					{
						if(!m_all_events_generic)
						{
							switch(sentence.GetCmd())
							{
							case 1:
								m_RMC(sentence);
								m_GpsFix(sentence);
								m_Movement(sentence);
								break;
							case 2:
								m_GLL(sentence);
								m_GpsFix(sentence);
								break;
							case 3:
								m_GGA(sentence);
								m_GpsFix(sentence);
								break;
							case 4:
								m_Satellites(sentence);
								break;
							case 5:
								m_Quality(sentence);
								m_Satellites(sentence);
								break;
							case 6:
								m_Movement(sentence);
								break;
							}
						}
						
						m_Sentence(sentence);

						if(sentence.ReleaseObject() == 0)
							sentence.__dtor();
					}
				}
				else if(msg_id == 2)
				{
					gtComStatus copy = (gtComStatus)msg.GetParam();
					if(copy != null)
					{
						m_ComStatus(copy);
						if(copy.ReleaseObject() == 0)
							copy.__dtor();
					}
				}
			}
		}
		
		/// <summary>
		/// Clears every snapshot, the status, the stale-fix tick, the stored position, the pending
		/// fetch queue and all throttle times under one lock, so getters never see a half-cleared
		/// state.
		/// </summary>
		private void m_release_buffered_objects()
		{
			EnterLock();
			if(m_last_gpsfix != null)
			{
				if(m_last_gpsfix.ReleaseObject() == 0)
					m_last_gpsfix.__dtor();
				m_last_gpsfix = null;
			}
			if(m_last_movement != null)
			{
				if(m_last_movement.ReleaseObject() == 0)
					m_last_movement.__dtor();
				m_last_movement = null;
			}
			if(m_last_satellites != null)
			{
				if(m_last_satellites.ReleaseObject() == 0)
					m_last_satellites.__dtor();
				m_last_satellites = null;
			}
			if(m_last_quality != null)
			{
				if(m_last_quality.ReleaseObject() == 0)
					m_last_quality.__dtor();
				m_last_quality = null;
			}	
			m_com_status.Close();
			m_last_fix_ticks = 0;
			
			if(m_last_utc != null)
			{
				if(m_last_utc.ReleaseObject() == 0)
					m_last_utc.__dtor();
				m_last_utc = null;
			}	
			if(m_last_position != null)
			{
				if(m_last_position.ReleaseObject() == 0)
					m_last_position.__dtor();
				m_last_position = null;
			}	
			
			if(m_ef_msg_list != null)
			{
				m_ef_msg_list.Close();
			}
			
			if(m_last_gpsfix_utc != null)
			{
				if(m_last_gpsfix_utc.ReleaseObject() == 0)
					m_last_gpsfix_utc.__dtor();
				m_last_gpsfix_utc = null;
			}	
			if(m_last_movement_utc != null)
			{
				if(m_last_movement_utc.ReleaseObject() == 0)
					m_last_movement_utc.__dtor();
				m_last_movement_utc = null;
			}	
			if(m_last_satellite_utc != null)
			{
				if(m_last_satellite_utc.ReleaseObject() == 0)
					m_last_satellite_utc.__dtor();
				m_last_satellite_utc = null;
			}	
			if(m_last_quality_utc != null)
			{
				if(m_last_quality_utc.ReleaseObject() == 0)
					m_last_quality_utc.__dtor();
				m_last_quality_utc = null;
			}	
			ExitLock();
		}
		
		/// <summary>
		/// Suppresses finalization only; no resources are released here.
		/// </summary>
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
