/*
 * A script variable holding a bool, edited in the property grid through a checkbox editor and a
 * bool converter.
 */
namespace GartaFen.State
{
	using System.Drawing.Design;
	using GartaFen.Core;
	using GartaFen.Core.Interfaces;
	using System.ComponentModel;
	using GartaFen.EditorLib;
	using System.Xml.Serialization;
	using GartaFen.Attributes.Type;

	[Description( "A variable of type bool. e.g. true / false" )]
	[ProjectIcon( "truefalse.gif", "truefalse32.gif" )]
	public class TrueFalse : BaseVariable, IState, IMessageContent
	{
		public TrueFalse()
		{
			// Seeds a boxed bool so that the getter's cast succeeds before any value is set.
			this._value = false;
		}

		[Category("Basic")]
		[Description("The value of this object")]
		[XmlAttribute]
		[Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(BoolConverter))]
		public bool Value
		{
			get
			{
				return (bool)this._value;
			}
			set
			{
				// Each set raises a refresh of this object through EaselEvents, the same as Number
				// and Text do.
				this._value = value;
				EaselEvents.RefreshScriptObject( this );
			}
		}
	}
}
