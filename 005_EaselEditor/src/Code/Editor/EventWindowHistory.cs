using System;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace EaselEditor.Code.Editor
{
	/// <summary>
	/// Class to represent one history entry.
	/// </summary>
	public class HistoryEntry
	{
		private IScriptObject _selectedObject;
		private int _lineNumber;
		private string _handlerName = "";

		/// <summary>
		/// Construct
		/// </summary>
		/// <param name="_selectedObject"></param>
		/// <param name="_handlerName"></param>
		/// <param name="_lineNumber"></param>
		public HistoryEntry(IScriptObject _selectedObject, string _handlerName, int _lineNumber)
		{
			this._selectedObject = _selectedObject;
			this._handlerName = _handlerName;
			this._lineNumber = _lineNumber;
		}

		/// <summary>
		/// Gets or sets the selected object
		/// </summary>
		public IScriptObject SelectedObject
		{
			get { return _selectedObject; }
			set { _selectedObject = value; }
		}

		/// <summary>
		/// Gets or sets the handler name
		/// </summary>
		public string HandlerName
		{
			get { return _handlerName; }
			set { _handlerName = value; }
		}

		/// <summary>
		/// Gets or sets the line number
		/// </summary>
		public int LineNumber
		{
			get { return _lineNumber; }
			set { _lineNumber = value; }
		}
	}

	/// <summary>
	/// Class to keep back & forwards history.
	/// </summary>
	public class EventWindowHistory
	{
		/// <summary>
		/// If true an the selection change because of history
		/// </summary>
		private bool _ignoreEvent;

		/// <summary>
		/// Gets Value indicating whether to ignore or not
		/// </summary>
		public bool IgnoreEvent
		{
			get { return _ignoreEvent; }
		}

		/// <summary>
		/// Equalivant to URL backwards
		/// </summary>
		private System.Collections.ArrayList _past = new System.Collections.ArrayList();

		/// <summary>
		/// Equalivant to URL forwards
		/// </summary>
		private System.Collections.ArrayList _future = new System.Collections.ArrayList();

		/// <summary>
		/// Holds the current entry
		/// </summary>
		private HistoryEntry _current = null;

		/// <summary>
		/// Construct.
		/// </summary>
		public EventWindowHistory()
		{
		}

		/// <summary>
		///  Clears the history.
		/// </summary>
		public void ClearHistory()
		{
			Tracer.Debug("HistoryEntry: Clearing history");
			_current = null;
			_past.Clear();
			_future.Clear();
			FireChangedEvent();
		}

		/// <summary>
		/// Add a new HistoryEntry.
		/// </summary>
		/// <param name="entry"></param>
		public void Add(HistoryEntry entry)
		{
			// An entry equal to the current one in handler, line and object (compared by
			// reference) is dropped, so repeated selection of the same place adds no history.
			if (_current != null && entry.HandlerName == _current.HandlerName && entry.LineNumber == _current.LineNumber && entry.SelectedObject == _current.SelectedObject)
			{
				Tracer.Debug("Not adding history as its the same");
				return;
			}
			Tracer.Debug("HistoryEntry: Adding " + entry.SelectedObject.Name + "." + entry.HandlerName);
			// The first entry only becomes current; nothing is pushed to the past until a second
			// distinct entry arrives.
			if (_current != null)
			{
				// A new navigation discards the forward history, as a browser does.
				_future.Clear();
				_past.Add(_current);
				// When the past reaches 51 entries the oldest 10 are dropped, leaving 41, so
				// trimming happens in batches rather than on every add.
				if (_past.Count > 50)
				{
					// Don't keep too much history.
					_past.RemoveRange(0, 10);
				}
				FireChangedEvent();
			}
			_current = entry;
		}

		/// <summary>
		/// Go back.
		/// </summary>
		public void Back()
		{
			if (_past.Count > 0)
			{
				// Move last past entry to current.
				HistoryEntry ent = (HistoryEntry)_past[_past.Count - 1];
				// Back moves the newest past entry to current and pushes the old current onto the
				// future, so Forwards can reverse it exactly.
				_past.RemoveAt(_past.Count - 1);
				// Put current into front
				if (_current != null)
				{
					_future.Add(_current);
				}
				_current = ent;
				Select(ent);
				FireChangedEvent();
			}
		}

		/// <summary>
		/// Go forwards.
		/// </summary>
		public void Forwards()
		{
			if (_future.Count > 0)
			{
				// Move last future entry to current.
				HistoryEntry ent = (HistoryEntry)_future[_future.Count - 1];
				// Forwards takes the newest future entry, which is the one Back pushed most
				// recently.
				_future.RemoveAt(_future.Count - 1);

				// Put current into _past
				if (_current != null)
				{
					_past.Add(_current);
				}
				_current = ent;
				Select(ent);
				FireChangedEvent();
			}
		}

		/// <summary>
		/// Holds a callback for changing the selection
		/// </summary>
		/// <param name="ent"></param>
		private void Select(HistoryEntry ent)
		{
			// This reads ent.SelectedObject.Name before the null check below, so a null entry or
			// object throws here.
			Tracer.Debug("HistoryEntry: Selecting " + ent.SelectedObject.Name + "." + ent.HandlerName);
			// Selecting raises selection events that would otherwise call Add; callers check
			// IgnoreEvent to skip recording while this flag is set.
			_ignoreEvent = true; // Don't want to save this entry in the history buffer
			if (ent != null && ent.SelectedObject != null)
			{
				var ob = ent.SelectedObject;
				bool FoundMasterObject = false;
				// Check that selected object is still part of script and can be found.
				while (ob != null)
				{
					if (ob == MediascapeManager.Mediascape)
					{
						FoundMasterObject = true;
						break;
					}
					ob = ob.Parent;
				}
				if (FoundMasterObject)
				{
					EaselEvents.SelectScriptObjects(ent.SelectedObject);
					EaselEvents.SelectEventInEventWindow(ent.HandlerName, ent.LineNumber);
				}
				else
				{
					Tracer.Warning("EventWindowHistory: Object {0} no longer part of script", ent.SelectedObject.Name);
				}
			}
			// The flag is not reset if a selection call throws, leaving later events ignored.
			_ignoreEvent = false;

		}

		/// <summary>
		/// Gets a value indicating whether the user can go back.
		/// </summary>
		public bool CanBack
		{
			get { return (_past.Count > 0); }
		}

		/// <summary>
		/// Gets a value indicating whether the user can go forwards.
		/// </summary>
		public bool CanForwards
		{
			get { return (_future.Count > 0); }
		}

		/// <summary>
		/// Changed event handler
		/// </summary>
		public event EventHandler HistoryStatusChanged = null;

		/// <summary>
		/// Holds the callback for the event
		/// </summary>
		private void FireChangedEvent()
		{
			// Listeners are notified only when either list holds at most one entry, which is when
			// CanBack or CanForwards may have just changed.
			if (!(_past.Count <= 1 || _future.Count <= 1))
			{
				return;
			}
			if (HistoryStatusChanged != null)
			{
				HistoryStatusChanged(this, EventArgs.Empty);
			}
		}
	}
}
