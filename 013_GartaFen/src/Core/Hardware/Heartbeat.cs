/*
 * Turns one 500 ms Windows Forms timer into a cascade of periodic events, from every half second
 * up to every 24 hours, through one shared instance. The private constructor ties the timer to
 * MediascapeManager, enabling it on Loaded and disabling it on Closing. Each tick raises the
 * half-second event, then every second tick advances _seconds, and each counter rolls over into
 * the next. Early returns keep the coarser checks from running until the finer counter wraps.
 */
using System;
using System.Windows.Forms;


namespace GartaFen.Core.Hardware
{
	/// <summary>
	/// Summary description for Heartbeat.
	/// </summary>
	public sealed class Heartbeat
	{
		private static Timer _timer = null;
		/// <summary>
		/// The static initializer creates the one instance, so the constructor's subscriptions and
		/// timer setup happen once.
		/// </summary>
		private static readonly Heartbeat _instance = new Heartbeat();

		/// <summary>
		/// Heartbeat events
		/// </summary>
		public event EventHandler OnHeartbeatHalfSecond;
		public event EventHandler OnHeartbeat1Second;
		public event EventHandler OnHeartbeat30Seconds;
		public event EventHandler OnHeartbeat1Minute;
		public event EventHandler OnHeartbeat30Minutes;
		public event EventHandler OnHeartbeat1Hour;
		public event EventHandler OnHeartbeat24Hours;

		/// <summary>
		/// Counters
		/// </summary>
		private int _seconds;
		private int _minutes;
		private int _hours;
		private bool _halfSecond;

		/// <summary>
		/// Private constructor
		/// </summary>
		private Heartbeat()
		{
			MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);
			MediascapeManager.Closing += new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptClosing);

			_timer = new Timer();
			_timer.Interval = 500;
			_timer.Tick += new EventHandler(_timer_Tick);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~Heartbeat()
		{
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}

		/// <summary>
		/// Singleton
		/// </summary>
		public static Heartbeat Instance
		{
			get
			{
				return _instance;
			}
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			// Fireup heartbeat half second event
			if (OnHeartbeatHalfSecond != null)
				OnHeartbeatHalfSecond( sender, e);

			// The flag alternates, so the rest of the method runs on every second tick. Starting
			// from false, the 1-second event fires on ticks 1, 3, 5 and so on.
			if (_halfSecond)
			{
				_halfSecond = false;
				return;
			}
			else
			{
				_halfSecond = true;
			}

			// Fireup heartbeat 1 second events
			if (OnHeartbeat1Second != null)
				OnHeartbeat1Second( sender, e);

			_seconds++;

			// Fireup heartbeat 30-seconds events
			if (_seconds % 30 == 0)
			{
				// True at _seconds 30 and 60. At 60 this event fires before the minute event,
				// because the reset comes below.
				if (OnHeartbeat30Seconds != null)
					OnHeartbeat30Seconds( sender, e);
			}

			// Fireup heartbeat 1-minute events
			if (_seconds == 60)
			{
				_minutes++;
				_seconds = 0;

				if (OnHeartbeat1Minute != null)
					OnHeartbeat1Minute( sender, e);
			}
			else
			{
				// From here on, code runs only when _seconds has just wrapped. So the 30-minute
				// test sees each new _minutes value once, firing at 30 and 60.
				return;
			}

			// Fireup heartbeat 30-minutes events
			if (_minutes % 30 == 0)
			{
				if (OnHeartbeat30Minutes != null)
					OnHeartbeat30Minutes( sender, e);
			}

			// Fireup heartbeat 1-hour events
			if (_minutes == 60)
			{
				_minutes = 0;
				_hours++;

				if (OnHeartbeat1Hour != null)
					OnHeartbeat1Hour( sender, e);
			}
			else
			{
				return;
			}

			// Fireup heartbeat 24-hours events
			if (_hours == 24)
			{
				_hours = 0;

				if (OnHeartbeat24Hours != null)
					OnHeartbeat24Hours( sender, e);
			}
		}

		private void ScriptManager_ScriptLoaded(Mediascape scape)
		{
			_timer.Enabled = true;
		}

		private void ScriptManager_ScriptClosing(Mediascape scape)
		{
			_timer.Enabled = false;
		}
	}
}
