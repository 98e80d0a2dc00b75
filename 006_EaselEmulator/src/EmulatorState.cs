/*
 * Holds the emulator's settings as plain get/set properties with defaults: trace level, a 240 by
 * 320 screen, divider width, output window size and window state. Attributes mark the trace level
 * as an XML attribute, describe it, and hide the window state from property browsing.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using CodeVendor.Controls;
using ControlVault.MenuSuite;
using GartaFen.EditorLib;

namespace EaselEmulator
{
	public class EmulatorState
	{
		/// <summary>
		/// Defaults to VerboseDebug (all messages), although the description advises Warning for normal use.
		/// </summary>
		Tracer.Levels _traceLevel = Tracer.Levels.VerboseDebug;
		/// <summary>
		/// Left empty because XML serialization needs a public parameterless constructor.
		/// </summary>
		public EmulatorState()
		{}

        [System.Xml.Serialization.XmlAttribute(), Description("The detail of messages shown in the output window. For debug use only. Should normally be 'Warning'")]
		public Tracer.Levels TraceLevel
		{
			get
			{
				return _traceLevel;
			}
			set
			{
				_traceLevel = value;
			}
		}
		int _screenWidth = 240;
		public int ScreenWidth
		{
			get
			{
				return _screenWidth;
			}
			set
			{
				_screenWidth = value;
			}
		}

		int _screenHeight = 320;
		public int ScreenHeight
		{
			get
			{
				return _screenHeight;
			}
			set
			{
				_screenHeight = value;
			}
		}

		int _dividerWidth = 260;
		public int DividerWidth
		{
			get
			{
				return _dividerWidth;
			}
			set
			{
				_dividerWidth = value;
			}
		}
		
		WindowState _windowState = new WindowState();
		int _outputWindowSize = 150;

		public int OutputWindowSize
		{
			get
			{
				return _outputWindowSize;
			}
			set
			{
				_outputWindowSize = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public WindowState WindowState
		{
			get
			{
				return _windowState;
			}
			set
			{
				// Null becomes a fresh WindowState, so with the field initializer the getter never
				// returns null.
				if (value == null)
					_windowState = new WindowState();
				else
					_windowState = value;
			}
		}
	}
}
