/*
 * A script variable holding a string, kept in the base value field.
 */
namespace GartaFen.State
{
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using GartaFen.Attributes.Type;

	[Description("A variable of type 'string', e.g. text")]
	[ProjectIcon("text.gif", "text32.gif")]
	public class Text : BaseVariable, IState, IMessageContent
	{
		public Text()
		{
			this._value = "";
		}

		[Category("Basic")]
		[Description("The value of this object")]
		[XmlAttribute]
		public string Value
		{
			get
			{
				// A null stored through ValueObject comes back as null here, and any non-string
				// value makes this cast throw.
				return (string)this._value;
			}
			set
			{
				this._value = value;
				EaselEvents.RefreshScriptObject( this );
			}
		}
	}
}
