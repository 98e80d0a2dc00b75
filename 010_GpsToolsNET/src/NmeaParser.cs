/*
 * Wraps a gtEngine behind a disposable .NET API. Each public call checks that the parser is not
 * disposed, forwards to the engine, then runs m_check_err. The engine reports parsed data through
 * the delegates set in the constructor. Each Callback method turns the engine object into its
 * public wrapper and raises the matching event, but only when a handler is attached and
 * m_shutting_down is false. The raise_ methods are synchronized on the parser, so handlers for one
 * parser never run at the same time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GpsToolsNET
{
	public partial class NmeaParser : IDisposable
	{
		public unsafe NmeaParser()
		{
			Generic = null;
			GGA = null;
			GLL = null;
			RMC = null;
			OnGpsFix = null;
			OnSatellites = null;
			OnMovement = null;
			OnQuality = null;
			OnComStatus = null;

			m_shutting_down = false;

			m_pEngine = new gtEngine();
			// The engine holds these delegates, which keeps them reachable for as long as it can
			// call back into this parser.
			m_pEngine.CallbackGeneric = new fpGeneric(CallbackGeneric);
			m_pEngine.CallbackGGA = new fpGGA(CallbackGGA);
			m_pEngine.CallbackGLL = new fpGLL(CallbackGLL);
			m_pEngine.CallbackRMC = new fpRMC(CallbackRMC);
			m_pEngine.CallbackGpsFix = new fpGpsFix(CallbackGpsFix);
			m_pEngine.CallbackSatellites = new fpSatellites(CallbackSatellites);
			m_pEngine.CallbackMovement = new fpMovement(CallbackMovement);
			m_pEngine.CallbackQuality = new fpQuality(CallbackQuality);
			m_pEngine.CallbackComStatus = new fpComStatus(CallbackComStatus);
		}

		public void Parse(string Sentence)
		{
			m_check_disposed();

			// Feeding a sentence by hand clears the flag, so events flow again even after
			// PortEnabled was set to false.
			m_shutting_down = false;	// reset

			m_pEngine.Parse(new gtString(Sentence));
			m_check_err();
		}

		public GpsFix GetGpsFix(int Timeout, short FixType)
		{
			gtGpsFix p;

			m_check_disposed();

			p = m_pEngine.GetGpsFix(Timeout, FixType);
			m_check_err();

			// A null engine result is passed on as null rather than wrapped.
			return p != null ? new GpsFix(p) : null;
		}

		public Satellites GetSatellites(int Timeout)
		{
			gtSatellites p;

			m_check_disposed();

			p = m_pEngine.GetSatellites(Timeout);
			m_check_err();

			return p != null ? new Satellites(p) : null;
		}

		public Movement GetMovement(int Timeout)
		{
			gtMovement p;

			m_check_disposed();

			p = m_pEngine.GetMovement(Timeout);
			m_check_err();

			return p != null ? new Movement(p) : null;
		}

		public Quality GetQuality(int Timeout)
		{
			gtQuality p;

			m_check_disposed();

			p = m_pEngine.GetQuality(Timeout);
			m_check_err();

			return p != null ? new Quality(p) : null;
		}

		public ComStatus GetComStatus()
		{
			gtComStatus p;

			m_check_disposed();

			p = m_pEngine.GetComStatus();
			m_check_err();

			// Unlike the other getters, this wraps the engine result even when it is null.
			return new ComStatus(p);
		}

		public bool PortEnabled
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_check_disposed();

				// The flag is set before the engine call, so callbacks fired while the port closes
				// are already dropped. Enabling clears the flag before the port opens.
				m_shutting_down = !value;

				m_pEngine.SetPortEnabled(value);
				m_check_err();
			}
		}

		public int BaudRate
		{
			set
			{
				m_check_disposed();

				m_pEngine.SetBaudRate(value);
				m_check_err();
			}
		}

		public short ComPort
		{
			set
			{
				m_check_disposed();

				m_pEngine.SetComPort(value);
				m_check_err();
			}
		}

		public Datum GpsDatum
		{
			set
			{
				m_check_disposed();

				// The Datum enum reaches the engine as its short number.
				m_pEngine.SetGpsDatum((short)value);
				m_check_err();
			}
		}

		public bool AllEventsGeneric
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_check_disposed();

				m_pEngine.SetAllEventsGeneric(value);
				m_check_err();
			}
		}

		public bool NoEvents
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_check_disposed();

				m_pEngine.SetNoEvents(value);
				m_check_err();
			}
		}

		public Control Parent
		{
			set
			{
				gtFormSync p;

				m_check_disposed();

				// This setter owns the reference that GetFormSync returns and releases it right
				// after setting the control. A null control switches the engine to
				// multi-threading; any other control switches it off.
				p = m_pEngine.GetFormSync();
				p.SetSyncControl(value);

				if (p != null && p.ReleaseObject() == 0)
					p.__dtor();

				m_pEngine.SetMultiThreading(value == null ? true : false);
				m_check_err();
			}
		}

		public bool ChecksumMandatory
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_pEngine.SetChecksumMandatory(value);
				m_check_err();
			}
		}

		public void EventInterval(int Interval, int EventType)
		{
			m_pEngine.EventInterval(Interval, EventType);
			m_check_err();
		}

		public void WriteData(string Data)
		{
			m_check_disposed();

			m_pEngine.WriteData(new gtString(Data));
			m_check_err();
		}

		unsafe internal void CallbackGeneric(void* dummy, gtNmeaSentence sentence)
		{
			if (Generic != null && !m_shutting_down)
				raise_Generic(new NmeaSentence(sentence));
		}
	
		unsafe internal void CallbackGGA(void* dummy, gtNmeaSentence sentence)
		{
			if (GGA != null && !m_shutting_down)
				raise_GGA(new NmeaGGA(new gtNmeaGGA(sentence, (int)m_pEngine.GetGpsDatum())));
		}

		unsafe internal void CallbackGLL(void* dummy, gtNmeaSentence sentence)
		{
			if (GLL != null && !m_shutting_down)
				raise_GLL(new NmeaGLL(new gtNmeaGLL(sentence, (int)m_pEngine.GetGpsDatum())));
		}

		unsafe internal void CallbackRMC(void* dummy, gtNmeaSentence sentence)
		{
			if (RMC != null && !m_shutting_down)
				raise_RMC(new NmeaRMC(new gtNmeaRMC(sentence, m_pEngine.GetGpsDatum())));
		}

		unsafe internal void CallbackGpsFix(void* dummy, gtGpsFix first)
		{
			if (OnGpsFix != null && !m_shutting_down)
				raise_OnGpsFix(new GpsFix(first));
		}

		unsafe internal void CallbackSatellites(void* dummy, gtSatellites sats)
		{
			if (OnSatellites != null && !m_shutting_down)
				raise_OnSatellites(new Satellites(sats));
		}

		unsafe internal void CallbackMovement(void* dummy, gtMovement movement)
		{
			if (OnMovement != null && !m_shutting_down)
				raise_OnMovement(new Movement(movement));
		}

		unsafe internal void CallbackQuality(void* dummy, gtQuality quality)
		{
			if (OnQuality != null && !m_shutting_down)
				raise_OnQuality(new Quality(quality));
		}

		unsafe internal void CallbackComStatus(void* dummy, gtComStatus com_status)
		{
			if (OnComStatus != null && !m_shutting_down)
				raise_OnComStatus(new ComStatus(com_status));
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The engine is closed and its reference released only on the first call. After that,
			// m_disposed turns later calls into no-ops.
			if (!m_disposed)
			{
				m_pEngine.Close();
				if (m_pEngine != null)
				{
					if (m_pEngine.ReleaseObject() == 0)
						m_pEngine.__dtor();
					m_pEngine = null;
				}
			}
			m_disposed = true;
		}

		public virtual void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public event Generic Generic;
		/// <summary>
		/// Synchronized locks this parser instance, so handlers of all its events run one at a time
		/// across threads. A handler that blocks holds up every other event from this parser.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_Generic(NmeaSentence i1)
			{
			if (Generic!=null) { Generic(i1);}
			}
		public event GGA GGA;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_GGA(NmeaGGA i1)
			{
			if (GGA!=null) { GGA(i1);}
			}
		public event GLL GLL;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_GLL(NmeaGLL i1)
			{
			if (GLL!=null) { GLL(i1);}
			}
		public event RMC RMC;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_RMC(NmeaRMC i1)
			{
			if (RMC!=null) { RMC(i1);}
			}
		public event OnGpsFix OnGpsFix;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_OnGpsFix(GpsFix i1)
			{
			if (OnGpsFix!=null) { OnGpsFix(i1);}
			}
		public event OnSatellites OnSatellites;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_OnSatellites(Satellites i1)
			{
			if (OnSatellites!=null) { OnSatellites(i1);}
			}
		public event OnMovement OnMovement;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_OnMovement(Movement i1)
			{
			if (OnMovement!=null) { OnMovement(i1);}
			}
		public event OnQuality OnQuality;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_OnQuality(Quality i1)
			{
			if (OnQuality!=null) { OnQuality(i1);}
			}
		public event OnComStatus OnComStatus;
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_OnComStatus(ComStatus i1)
			{
			if (OnComStatus!=null) { OnComStatus(i1);}
			}
		
		gtEngine m_pEngine;

		bool m_shutting_down;	// if user calls PortEnabled = false, we safely shut off callback processing
		bool m_disposed;
	}
}
