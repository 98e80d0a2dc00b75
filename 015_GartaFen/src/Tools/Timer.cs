/*
 * Provides script-visible alarms. Timer and TimerGroup are collections whose items are Alarm
 * objects, serialized under TimerObjects. Each Alarm wraps a Windows Forms timer: Start arms it,
 * and each tick runs the OnRing script handler and refreshes the object, disarming first unless
 * Repeat is set. Closing the application or disposing the alarm stops the timer and unhooks its
 * events.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Collections;
using GartaFen.Media;
using GartaFen.Library;
using GartaFen.EditorLib;
using GartaFen.Editor;
using GartaFen.Attributes.Type;
using GartaFen.Core.Utils;

namespace GartaFen.Tools
{
	[
	Description("Allows your script to run actions after a particular time intervals using Alarm objects."),
	ProjectIcon("timer.gif","timer32.gif")
	]	
	public class Timer : BaseScriptCollection, ITools 
	{
		#region class overrides
		[Browsable(false)]
		public override Type ItemType
		{
			get { return typeof(Alarm); }
		}
		[Browsable(false)]
		[XmlElement("TimerObjects")]
		public override NotifyArrayList Items
		{
			get { return base.Items; }
			set{ base.Items = value;}
		}
 
		[Browsable(false)]
		public Type GroupType
		{
			get { return typeof(TimerGroup); }
		}
 

		#endregion		
	}

	[
	Description("Allows your script to run actions after a particular time interval."),
	ProjectIcon("alarm.gif","alarm32.gif")
	]
	public class Alarm : RenamableScriptObject, INeedsDisposing
	{

		#region member fields

		private Handler _onRing;
		System.Windows.Forms.Timer _timer;

		private bool _repeat;
		#endregion

		#region constructors
		public Alarm()
		{
			// A Windows Forms timer raises Tick on the thread that runs the message loop, so
			// OnRing runs there. The 10 ms starting interval reads back as a Period of 0.
			_timer = new System.Windows.Forms.Timer();
			_timer.Interval = 10;
			_timer.Tick += new System.EventHandler(this.Timer_Tick);
			_onRing = new Handler("OnRing");
			_onRing.Description = "Once Start has been called the alarm will ring (trigger) after [period] seconds.";
			// This subscribes to a static event, so the alarm stays referenced until closing or
			// Dispose removes the handler.
			MediascapeManager.Closing += new MediascapeManager.MediascapeEventHandler(MediascapeManager_Closing);
		}

		#endregion

		#region methods
		/// <summary>
		/// Start (or restart) the timer.
		/// </summary>
		[Description("Starts the timer")]
		public void Start()
		{
			// Start does nothing while the alarm is running, so calling it again does not restart
			// the countdown.
			if (!_timer.Enabled)
			{
				_timer.Enabled = true;
			}
		}

		/// <summary>
		/// Stop the timer
		/// </summary>
		[Description("Stops the timer")]
		public void Stop()
		{
			_timer.Enabled = false;
		}
		#endregion

		#region properties

		/// <summary>
		/// The method that will be run when the alarm is triggered
		/// </summary>
		/// <example>
		/// The following code will show the text "Hello World!" in the status bar
		/// after a short delay.
		/// <code>
		/// <pre>
		/// function OnLoaded()
		/// {
		/// 	//assume that the timer object is named Timer1
		/// 	Timer1.Start();	
		/// }
		/// 
		/// function Timer1::OnRing()
		/// {
		/// 	XUI.SetStatusBarText("Hello World!");
		/// }
		/// </pre>
		/// </code>
		/// </example>
		[Browsable(false)]
		public Handler OnRing
		{
			get { return _onRing; }
			set { _onRing.Code = value.Code; }
		}

		/// <summary>
		/// The length of time (in whole seconds) before the alarm will go off
		/// </summary>
		/// <remarks>
		/// You can change this property on the fly (note that this will not
		/// actually restart the timer - to do this use the Start method)
		/// </remarks>
		[Category("Settings"),
		Description("The length of time (in whole seconds) before the alarm will go off"),
		XmlAttribute]
		public double Period
		{
			// Interval is an int, so the division drops any fraction: 2000 gives 2, and the
			// initial 10 gives 0.
			get { return _timer.Interval / 1000; }
			set 
			{ 
				// Positive values round to whole seconds, with a minimum of one: 2.4 gives 2000
				// ms, and 0.3 rounds to 0, which is raised to 1000 ms. Negative values are
				// ignored.
				if (value > 0)
				{
					_timer.Interval = Math.Max(1, (int)Math.Round(value)) * 1000; 
				}
				else if (value == 0)
				{
					// A new alarm's interval, read as Period 0: an undone edit puts it back.
					_timer.Interval = 10;
				}
			}
		}
	 
		/// <summary>
		/// Determines if the alarm will be triggered on a recurring basis
		/// </summary>
		/// <remarks>
		/// You can change this property on the fly.
		/// </remarks>
		[Category("Settings"),
		Description("Determines if the alarm will be triggered on a recurring basis"),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor)),	
		TypeConverter(typeof(BoolConverter)),
		XmlAttribute] 
		public bool Repeat
		{
			get { return _repeat; }
			set{_repeat = value;}
		}

		/// <summary>
		/// true if the timer is currently running.
		/// </summary>
		[Category("Status"),
		Description("true if the timer is currently running."),
		Editor(typeof(CheckBoxBoolEditor),typeof(UITypeEditor)),TypeConverter(typeof(BoolConverter)),
		XmlIgnore]
		public bool Running
		{
			get{return _timer.Enabled;}
		}

		#endregion

		#region event handling

		private bool _disposed = false;
		private bool _closed = false;

		/// <summary>
		/// After closing, _closed makes any tick already queued return without running script, and
		/// this handler removes itself from the static event.
		/// </summary>
		private void MediascapeManager_Closing(Mediascape scape)
		{
			_timer.Enabled = false;
			_timer.Tick -= new System.EventHandler(this.Timer_Tick);
			_closed = true;
			MediascapeManager.Closing -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_Closing);
		}

		private void Timer_Tick(object sender, System.EventArgs e)
		{
				if (_closed)
				{
					return;
				}
				// A one-shot alarm is disabled before OnRing runs, so the handler can call Start
				// to arm it again. A repeating alarm stays enabled and keeps counting toward its
				// next tick.
				if (_repeat)
				{
					_timer.Enabled = true;
				}
				else 
				{
					_timer.Enabled = false;
				}
				_onRing.Invoke(this);
				EaselEvents.RefreshScriptObject(this);
		}
		#endregion

		#region INeedsDisposing Members

		/// <summary>
		/// _disposed makes repeated calls do nothing. Removing a newly created delegate works
		/// because delegates for the same method and target compare equal.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				_timer.Enabled = false;
				_timer.Tick -= new System.EventHandler(this.Timer_Tick);
				_disposed = true;
				MediascapeManager.Closing -= new MediascapeManager.MediascapeEventHandler(MediascapeManager_Closing);
			}
		}

		#endregion
	}

	/// <summary>
	/// Uses the same item type and serialized element name as Timer.
	/// </summary>
	[Description("Holds a group of Alarms")]
	public class TimerGroup : Group
	{
		public override System.Type GroupType
		{
			get { return typeof(TimerGroup); }
		}
		[Browsable(false)]
		public override System.Type ItemType
		{
			get {  return typeof(Alarm);  }
		}
		[Browsable(false)]
		[XmlElement("TimerObjects")]
		public override NotifyArrayList Items
		{
			get { return base.Items; }
			set{ base.Items = value;}
		}
	}
}
