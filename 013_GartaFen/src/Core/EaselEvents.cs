/*
 * Each raise method passes its arguments to the matching static event only after checking that a
 * handler is attached, so raising with no subscribers does nothing. Senders and listeners share
 * only this class and never hold references to each other. Because the events are static, a
 * subscriber stays reachable until it removes its own handler. FatalErrorOccurred is the one
 * raiser with extra work: it logs through Tracer before raising.
 */
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	/// <summary>
	/// The static event hub through which the editor, emulator, player and script objects tell
	/// each other about selections, refreshes, language changes and errors.
	/// </summary>
	public class EaselEvents
	{
		public delegate void ScriptObjectEventHandler(IScriptObject ob);
		public delegate void ScriptObjectsEventHandler(IScriptObject[] obs);
		public delegate void FatalErrorEventHandler(string title, string message);
		public delegate void LanguageChangeEventHandler();
		public delegate void SelectEventEventHandler(string eventName, int lineNumber);
		public delegate void StartWizardEventHandler(IScriptObject mediaItem, IScriptObject item);
		public delegate void NewDeviceResolutionEventHandler(int width, int height);

		public static event ScriptObjectsEventHandler OnSelectionChanged;
		public static event ScriptObjectEventHandler OnRefreshObject;
		public static event ScriptObjectEventHandler OnScriptObjectChildrenChanged;
		public static event FatalErrorEventHandler FatalError;
		public static event LanguageChangeEventHandler LanguageChange;
		public static event SelectEventEventHandler OnSelectEvent;
		public static event StartWizardEventHandler OnStartWizard;
		public static event NewDeviceResolutionEventHandler OnNewDeviceResolution;

		/// <summary>
		/// Because of params, callers can pass one object, several or none, and with none the
		/// handlers receive an empty array.
		/// </summary>
		public static void SelectScriptObjects(params IScriptObject[] obs)
		{
			if (OnSelectionChanged != null)
				OnSelectionChanged(obs);
		}

		public static void RefreshScriptObject(IScriptObject ob)
		{
			if (OnRefreshObject != null)
				OnRefreshObject(ob);
		}

		public static void FatalErrorOccurred(string title, string message)
		{
			// The error is logged before the event is raised, so it is recorded even when no
			// handler is attached.
			Tracer.Error("{0}: {1}", title, message);
			if (FatalError != null)
				FatalError(title, message);
		}

		public static void LanguageChanged()
		{
			if (LanguageChange != null)
				LanguageChange();
		}

		public static void SelectEventInEventWindow(string eventName)
		{
			SelectEventInEventWindow(eventName, 0);
		}

		public static void SelectEventInEventWindow(string eventName, int lineNumber)
		{
			if (OnSelectEvent != null)
				OnSelectEvent(eventName, lineNumber);
		}

		public static void StartWizard(IScriptObject mediaItem, IScriptObject item)
		{
			if (OnStartWizard != null)
				OnStartWizard(mediaItem, item);
		}

		public static void NewDeviceResolution(int width, int height)
		{
			if (OnNewDeviceResolution != null)
				OnNewDeviceResolution(width, height);
		}

		/// <summary>
		/// Closes the trace and log files as the application ends.
		/// </summary>
		public static void ApplicationExit()
		{
			Tracer.Close();
		}
	}
}
