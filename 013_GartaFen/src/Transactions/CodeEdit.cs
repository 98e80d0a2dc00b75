using System;
using System.Windows.Forms;
using System.Reflection;

using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Transactions
{
	/// <summary>
	/// Changing the code for a handler on a script object.
	/// </summary>
	public class CodeEdit : BaseEdit
	{
		public delegate void EditingCodeEventHandler(IScriptObject item, Handler handler, string newCode);
		/// <summary>
		/// Static, so subscribers see code edits on every object.
		/// </summary>
		public static event EditingCodeEventHandler EditingCode;
		public static event EditingCodeEventHandler EditedCode;


		Handler _handler;
		readonly string _oldCode;
		string _newCode;

		public string NewCode
		{
			get {return _newCode;}
			set {_newCode = value;}
		}
		public string OldCode
		{
			get {return _oldCode;}
		}

		/// <summary>
		/// The handler's current code is kept as the undo value. The handler must be, by reference,
		/// one of item's Handler properties, or ArgumentException is thrown.
		/// </summary>
		public CodeEdit(IScriptObject item, Handler handler, string newCode)
		{
			Item = item;
			_handler = handler;
			_oldCode = handler.Code;
			_newCode = newCode;
			// make sure that we actually have the event.
			Type scriptType = item.GetType();
			PropertyInfo[] properties = scriptType.GetProperties();
			bool found = false;
			foreach(PropertyInfo info in properties)
			{
				if (info.PropertyType == typeof(Handler))
				{
					// A property getter that throws is skipped rather than ending the check.
					try
					{
						Handler h = info.GetValue(item, null) as Handler;
						if (h != null)
						{
							if (h ==  _handler)
							{
								found = true;
								break;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			if (!found)
			{
				throw new ArgumentException(string.Format("The handler given ({0}) is not part of the object {1}", handler.Name, item.Name));
			}
		}

		/// <summary>
		/// EditingCode fires before the change and EditedCode after, both with the code being
		/// applied. Reverse does the same with the old code. NewCode may change before Execute
		/// runs.
		/// </summary>
		public override void Execute()
		{
			if (EditingCode != null)
			{
				EditingCode(Item, _handler, _newCode);
			}
			_handler.Code = _newCode;
			if (EditedCode != null)
			{
				EditedCode(Item, _handler, _newCode);
			}

		}

		public override void Reverse()
		{
			if (EditingCode != null)
			{
				EditingCode(Item, _handler, _oldCode);
			}
			_handler.Code = _oldCode;
			if (EditedCode != null)
			{
				EditedCode(Item, _handler, _oldCode);
			}
		}

		public override string ToString()
		{
			return string.Format("Change code of {0} event on {1}", _handler.Name, Item.Name);
		}
	}

}
