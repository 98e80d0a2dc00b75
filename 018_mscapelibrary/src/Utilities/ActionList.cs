using System.Collections.Generic;
using System.Threading;
using GartaFen.Core;

namespace mscapelibrary.Utilities
{
	class ActionList
	{
		#region private member data

		List<Item> _actionList = new List<Item>();

		#endregion

		#region ctor

		public ActionList()
		{
		}

		#endregion

		#region public methods

		/// <summary>
		/// adds an action to be executed in the execute method
		/// </summary>
		/// <param name="action">delegate to be executed</param>
		/// <param name="parameter">object to use as a parameter</param>
		public void Add(WaitCallback action, object parameter)
		{
			// Reading action.Method throws if action is null, so a null delegate is rejected here
			// before being queued.
			Tracer.Information(string.Format("ActionList.Add. Queued a {0} action", action.Method.Name));
			_actionList.Add(new Item(action, parameter));
		}

		/// <summary>
		/// Executes the list of actions that were queued up
		/// </summary>
		public void Execute()
		{
			Tracer.Information(string.Format("ActionList.Execute"));
			// Actions run synchronously on the calling thread in the order added; adding to the
			// list from inside a callback would break the enumeration.
			foreach (Item action in _actionList)
			{
				Tracer.Information(string.Format("Actionlist. Executing a {0} action", action.Callback.Method.Name));
				// An exception from a callback stops the loop before Clear, leaving every action,
				// including those already run, queued for the next Execute.
				action.Callback.Invoke(action.Parameter);
			}
			// Clearing means each queued action runs at most once per successful Execute.
			_actionList.Clear();
		}

		#endregion

		#region Helper Classes


		/// <summary>
		/// Class used to pass around the callback along with the parameters in a nice compact datatype
		/// </summary>
		internal class Item
		{
			#region private data

			WaitCallback _callback;
			object _parameter;

			#endregion

			#region ctors

			/// <summary>
			/// Object ctor
			/// </summary>
			/// <param name="callback"></param>
			/// <param name="parameter"></param>
			public Item(WaitCallback callback, object parameter)
			{
				_callback = callback;
				_parameter = parameter;
			}

			#endregion

			#region public properties

			public WaitCallback Callback
			{
				get { return _callback; }
			}

			public object Parameter
			{
				get { return _parameter; }
			}

			#endregion
		}

		#endregion
	}
}
