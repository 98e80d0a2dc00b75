using System;
using System.Reflection;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;

namespace GartaFen.Tools
{
    /// <summary>
    /// Represents an incidence of a function or an event and stores it in a pair with the IScriptObject containing it.
    /// An event is just a function that takes a particular type of parameter, so use EventParameters to tell them apart.
    /// </summary>
    class EventOrAction
    {
        /// <summary>
        /// Name and hash key stay empty until a constructor sets them; both constructors always
        /// fill them from the wrapped method or handler.
        /// </summary>
        string _name = "";
        MethodInfo _action;
        Handler _event;
        /// <summary>
        /// Key is the instance's full type name plus the member name, so two overloads of one
        /// method, or an action and an event with the same name on one type, share a key.
        /// </summary>
        string _hashKey = "";
        bool _checked;

        /// <summary>
        /// The action this <see cref="EventOrAction"/> represents. Either this or <see cref="Event"/> will be <b>null</b>.
        /// </summary>
        public MethodInfo Action { get { return _action; } }

        /// <summary>
        /// The handler this <see cref="EventOrAction"/> represents. Either this or <see cref="Action"/> will be <b>null</b>.
        /// </summary>
        public Handler Event { get { return _event; } }

        /// <summary>
        /// The name of the method this <see cref="EventOrAction"/> represents.
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// A unique hash key representing this item in a map.
        /// </summary>
        public string hashKey { get { return _hashKey; } }

        /// <summary>
        /// Determines whether or not this item is intended for logging. 
        /// </summary>
        public bool Checked { get { return _checked; } set { _checked = value; } }

        /// <summary>
        /// The index of the project icon representing this EventOrAction: the event icon for events,
        /// the action icon otherwise.
        /// </summary>
        public int IconIndex
        {
            get
            {
                // Events are tested first; an item built from a method always has a null event and
                // gets the action icon.
                if (_event != null)
                    return ProjectIcons.Instance.GetImageIndexFromFilename("event.gif");
                return ProjectIcons.Instance.GetImageIndexFromFilename("action.gif");
            }
        }

        /// <summary>
        /// The description of this item as its declared.
        /// </summary>
        public string Description
        {
            // Falls back to the event's description whenever no action is set, so exactly one of
            // the two must be non-null for this to work.
            get { if (_action != null) return _name + ": " + TypeUtils.GetMethodDescription(_action); return _name + ": " + _event.Description; }
        }

        /// <summary>
        /// Creates a new EventOrAction, essentially just wrapping the given method.
        /// </summary>
        public EventOrAction(MethodInfo action, IScriptObject instance)
        {
            _action = action;
            _name = action.Name;
            // The key comes from the instance's runtime type, not the method's declaring type, so
            // an inherited method gets a separate key on each derived type.
            _hashKey = instance.GetType().FullName + "." + action.Name;
        }

        /// <summary>
        /// Creates a new EventOrAction, representing the given event handler.
        /// </summary>
        public EventOrAction(Handler Event, IScriptObject instance)
        {
            _event = Event;
            _name = Event.Name;
            _hashKey = instance.GetType().FullName + "." + Event.Name;
        }
    }
}
