using System;
using System.ComponentModel;
using System.Xml.Serialization;
using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Tools
{
	/// <summary>
	/// This class allows you to get information about the device that is running easel
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
	[ProjectIconAttribute("device.gif", "device32.gif")]
	[Description("Allows the author to get information about the device that is running the mediascape")]
	public class Device : BaseScriptObject, ITools, IScriptObject, INeedsDisposing
	{

		#region Private members

		//Power management
		const int _powerCriticalThreshold = 15;
		const int _powerLowThreshold = 30;

		Handler _onPowerCritical;
		Handler _onPowerLow;
		/// <summary>
		/// True once OnPowerLow has fired. Cleared only when the power comes back to the low
		/// threshold or above.
		/// </summary>
		bool _powerLowDone;
		bool _powerCriticalDone;

		// Screen resolution
		int _screenWidth = -1;
		/// <summary>
		/// -1 means no resolution has been reported yet. OnNewRes sets both sizes together.
		/// </summary>
		int _screenHeight = -1;
		#endregion

		bool _disposed = false;


		/// <summary>
		/// Default constructor
		/// </summary>
		public Device()
		{
			_onPowerLow = new Handler("OnPowerLow");
			// The threshold is built into the text, so the description shown to authors follows
			// the constant if it changes.
			_onPowerLow.Description = $"Triggered when the power level of the mobile device reaches {_powerLowThreshold}%";

            _onPowerCritical = new Handler("OnPowerCritical");
			_onPowerCritical.Description = $"Triggered when the power level of the mobile device reaches {_powerCriticalThreshold}%";

            // Bind to Easel events

            MediascapeManager.Closing += ScriptManager_ScriptClosing;

			// Static events hold a reference to this instance until Dispose or the mediascape
			// closing removes it.
			EaselEvents.OnNewDeviceResolution += OnNewRes;
			GartaFen.Core.Hardware.Heartbeat.Instance.OnHeartbeat1Minute += OnHeartbeat1Minute;
		}

		public void Dispose()
		{
			// The guard makes repeated Dispose calls harmless. Unsubscribing from the static
			// events releases this object for collection.
			if (!_disposed)
			{
				_disposed = true;
				MediascapeManager.Closing -= ScriptManager_ScriptClosing;
				EaselEvents.OnNewDeviceResolution -= OnNewRes;
				GartaFen.Core.Hardware.Heartbeat.Instance.OnHeartbeat1Minute -= OnHeartbeat1Minute;
			}
		}

		#region Public functions
		/// <summary>
		/// Returns the main battery power remaining
		/// </summary>
		/// <returns>0..100, where 100 is fully-charged</returns>
		[XmlIgnore]
		[Category("Status: Power")]
		[Description("The main battery power remaining. 0-100, where 100 is fully-charged")]
		public int BatteryRemaining
		{
			get
			{
				return 100;
			}
		}

		/// <summary>
		/// Return true if the device is charging
		/// </summary>
		[Editor(typeof(EditorLib.CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverterAttribute(typeof(EditorLib.BoolConverter))]
		[Description("A value indicating whether the mobile device is plugged into the mains.")]
		[XmlIgnore]
		[Category("Status: Power")]
		public bool Charging
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This is full width of the device screen
		/// </summary>
		[Category("Display")]
		[Description("The full width of the device screen")]
		public int ScreenWidth
		{
			get
			{
				return _screenWidth;
			}
		}

		/// <summary>
		/// This is the full height of the device screen
		/// </summary>
		[Category("Display")]
		[Description("The full height of the device screen")]
		public int ScreenHeight
		{
			get
			{
				return _screenHeight;
			}
		}

		/// <summary>
		/// Returns the iPAQ model name (e.g. 'iPAQ rx3700').  Returns 'Desktop PC' on the desktop.
		/// </summary>
		/// <returns>A string containing the model name</returns>
		[Category("Status")]
		[XmlIgnore]
		[Description("The iPAQ model name (e.g. 'iPAQ rx3700'). Returns 'Desktop PC' when running on the desktop")]
		public string iPAQModel
		{
			get
			{
				return "Desktop PC";
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Available memory accessor return value
		/// </summary>
		[Description("The total available ram on the mobile device in bytes. On the desktop this returns 0.")]
		[Category("Status: Memory")]
		[XmlAttribute]
		public long AvailableMemory
		{
			get
			{
				return 0;

			}
		}
		/// <summary>
		/// Total memory accessor return value
		/// </summary>
		[Description("The total ram on the mobile device in bytes. On the desktop this returns 0.")]
		[Category("Status: Memory")]
		[XmlAttribute]
		public long TotalMemory
		{
			get
			{
				return 0;
			}
		}
		/// <summary>
		/// Return the memory load value
		/// </summary>
		[Category("Status: Memory")]
		[Description("A number from 0 to 100 that gives a rough idea of current memory utilization. On the desktop this returns 0.")]
		[XmlAttribute]
		public int MemoryLoad
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Invoked when the power dips below the power low threshold
		/// </summary>
		[Browsable(false)]
		public Handler OnPowerLow
		{
			get
			{
				return _onPowerLow;
			}
			set
			{
				// Only the script code is copied, so the handler's name and description stay as
				// the constructor set them. A null value throws here.
				_onPowerLow.Code = value.Code;
			}
		}

		/// <summary>
		/// Invoked when the power dips below the power critical threshold
		/// </summary>
		[Browsable(false)]
		public Handler OnPowerCritical
		{
			get
			{
				return _onPowerCritical;
			}
			set
			{
				// Keeps the "OnPowerCritical" name and description, as the OnPowerLow setter does.
				_onPowerCritical.Code = value.Code;
			}
		}
		#endregion

		#region Private methods/functions

		/// <summary>
		/// This is the 1 minute heartbeat for the device.  This checks the power levels and fires the onPowerLow
		/// and onPowerCritical events.
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">Any data passed to get the event</param>
		void OnHeartbeat1Minute(object sender, EventArgs e)
		{

			// The low event and the critical event never fire on the same heartbeat. A reading of
			// 10% first raises OnPowerLow and returns, so OnPowerCritical follows a minute later
			// at the earliest.
			int b = this.BatteryRemaining;
			Tracer.VerboseDebug("Power status is {0}%", b);

			// has a reset occurred?
			if (b >= _powerLowThreshold)
			{
				// Any reading at or above 30% re-arms both events, so each fires once per drop
				// below its threshold, not once per heartbeat.
				_powerLowDone = false;
				_powerCriticalDone = false;
				return;
			}

			// power low event
			if (b < _powerLowThreshold && !_powerLowDone)
			{
				// Set the flag before invoking, so the event stays marked as fired even if the
				// handler's code throws.
				_powerLowDone = true;
				_onPowerLow.Invoke(this);
				return;
			}

			// power critical event
			if (b < _powerCriticalThreshold && !_powerCriticalDone)
			{
				_powerCriticalDone = true;
				_onPowerCritical.Invoke(this);
			}
		}

		/// <summary>
		/// Handle a resolution change
		/// </summary>
		/// <param name="width">The new width</param>
		/// <param name="height">The new height</param>
		private void OnNewRes(int width, int height)
		{
			// Both sizes are stored before the refresh, so the designer never shows a new width
			// with an old height.
			_screenWidth = width;
			_screenHeight = height;

			// trigger the designer to refresh the properties list
			EaselEvents.RefreshScriptObject(this);
		}

		/// <summary>
		/// Handles a script closing event
		/// </summary>
		/// <param name="scape">The closing script</param>
		private void ScriptManager_ScriptClosing(Mediascape scape)
		{
			// Remove our delegates
			MediascapeManager.Closing -= ScriptManager_ScriptClosing;
			// The same removal happens in Dispose. Removing a delegate that is no longer attached
			// does nothing, so the two paths can run in either order.
			EaselEvents.OnNewDeviceResolution -= OnNewRes;
			GartaFen.Core.Hardware.Heartbeat.Instance.OnHeartbeat1Minute -= OnHeartbeat1Minute;
		}
		#endregion
	}
}
