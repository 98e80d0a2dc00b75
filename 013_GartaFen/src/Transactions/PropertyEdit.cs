/*
 * The constructor finds a writable property by reflection and reads its current value, then
 * Execute writes the new value and Reverse writes the old one. Each write raises the static
 * PropertyChanged event with the values before and after, then asks EaselEvents to refresh the
 * object, so views update on undo as on redo.
 */
using System;
using System.Reflection;

using GartaFen.Core.Interfaces;

namespace GartaFen.Transactions
{
	/// <summary>
	/// Sets a property of a script object, keeping the value it had when the edit was made.
	/// </summary>
	public class PropertyEdit : BaseEdit
	{
		public delegate void PropertyChangingEventHandler(IScriptObject item, string propertyName, object oldValue, object newValue);

		public static event PropertyChangingEventHandler PropertyChanged;

		private readonly PropertyInfo _property;
		private readonly object _oldValue;
		private object _newValue;

		public PropertyEdit(IScriptObject item, string propertyName, object newValue)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			Item = item;
			_property = FindProperty(item.GetType(), propertyName);
			if (_property == null)
			{
				throw new ArgumentException(string.Format("{0} has no property {1} that can be set", item.Name, propertyName));
			}
			// The old value is captured at construction, so Reverse restores what the property
			// held then.
			_oldValue = _property.GetValue(item, null);
			_newValue = newValue;
		}

		/// <summary>
		/// The most derived settable property of that name (a property hidden with new leaves two).
		/// </summary>
		internal static PropertyInfo FindProperty(Type type, string propertyName)
		{
			// Searching each type with DeclaredOnly avoids the ambiguity a hidden property would
			// cause, and lets a settable base property win over a read-only derived one.
			for (Type t = type; t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite)
					return p;
			}
			return null;
		}

		public string PropertyName
		{
			get { return _property.Name; }
		}

		public object OldValue
		{
			get { return _oldValue; }
		}

		public object NewValue
		{
			get { return _newValue; }
			set { _newValue = value; }
		}

		public override void Execute()
		{
			SetValue(_oldValue, _newValue);
		}

		public override void Reverse()
		{
			SetValue(_newValue, _oldValue);
		}

		private void SetValue(object from, object to)
		{
			try
			{
				_property.SetValue(Item, to, null);
			}
			catch (TargetInvocationException e)
			{
				// Reflection wraps setter exceptions, and rethrowing the inner message as
				// TransactionCancelledException cancels the edit, so the event and refresh below
				// are skipped.
				throw new TransactionCancelledException(e.InnerException.Message);
			}
			if (PropertyChanged != null)
			{
				PropertyChanged(Item, _property.Name, from, to);
			}
			Core.EaselEvents.RefreshScriptObject(Item);
		}

		public override string ToString()
		{
			return string.Format("Set {0} of {1}", _property.Name, Item.Name);
		}
	}
}
