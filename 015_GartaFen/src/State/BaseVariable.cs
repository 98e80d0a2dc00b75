/*
 * Base for script variables, holding the value boxed in _value; ValueObject reads and writes it
 * untyped and raises no refresh.
 */
namespace GartaFen.State
{
	using GartaFen.Core;
	using System.ComponentModel;
	using System.Xml.Serialization;

	public abstract class BaseVariable : RenamableScriptObject
	{
		protected object _value;

		[XmlIgnore]
		[Browsable(false)]
		public object ValueObject
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

	}
}
