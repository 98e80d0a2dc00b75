using System.Collections;
using System.Reflection;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;

namespace GartaFen.Tools
{
    /// <summary>
    /// A node tag for the auto-logging tree. Corresponds to an <see cref="IScriptObject"/>, and holds a list of EventOrActions.
    /// </summary>
    class TreeNodeTag
    {
        IScriptObject _instance;
        ConfigureAutoLoggerFrom _parent;
        ArrayList _eventsAndActions = new ArrayList();

        /// <summary>
        /// Creates a new TreeNodeTag pointing at the given instance.
        /// </summary>
        public TreeNodeTag(IScriptObject instance, ConfigureAutoLoggerFrom form)
        {
            _instance = instance;
            _parent = form;

            // Methods and handlers are fetched before the logger check, so this runs even for the
            // logger itself.
            MethodInfo[] methods = TypeUtils.GetMethods(instance.GetType(), false);
            Handler[] events = TypeUtils.GetHandlers(instance, false);

            //Don't attach itself...

            if (instance.GetType() == typeof(Logger))
                return;

            foreach (MethodInfo method in methods)
            {
                EventOrAction action = new EventOrAction(method, instance);
                // Items whose key was saved earlier as chosen are marked again, restoring the
                // previous selection.
                if (_parent.CheckedList.ContainsKey(action.hashKey))
                {
                    action.Checked = true;
                }
                _eventsAndActions.Add(action);
            }

            // Events are appended after all actions, so the list holds actions first, then events.
            foreach (Handler eh in events)
            {
                EventOrAction eventItem = new EventOrAction(eh, instance);
                if (_parent.CheckedList.ContainsKey(eventItem.hashKey))
                {
                    eventItem.Checked = true;
                }
                _eventsAndActions.Add(eventItem);
            }
        }

        /// <summary>
        /// The instance this <see cref="TreeNodeTag"/> represents.
        /// </summary>
        public IScriptObject Instance { get { return _instance; } }

        /// <summary>
        /// All of the functions and events that this <see cref="TreeNodeTag"/> represents, in no particular order.
        /// </summary>
        public ArrayList EventsAndActions { get { return _eventsAndActions; } }
    }
}
