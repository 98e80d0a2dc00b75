/*
 * A script variable holding a double, stored boxed in the base value field.
 */
namespace GartaFen.State
{
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using GartaFen.Attributes.Type;

	[ProjectIcon("number.gif", "number32.gif")]
	[Description("A variable of type float (a floating-point number). e.g. 1.3")]
	public class Number : BaseVariable, IState, IMessageContent
	{
		public Number()
		{
			// Stores a boxed double rather than the int 0, because the getter unboxes with a
			// double cast, which would throw on a boxed int.
			this._value = 0.0;
		}

		[Category("Basic")]
		[Description("The value of this object")]
		[XmlAttribute]
		public double Value
		{
			get
			{
				return (double)this._value;
			}
			set
			{
				this._value = value;
				EaselEvents.RefreshScriptObject( this );
			}
		}
	}
}
