using System.ComponentModel;
using System.Xml.Serialization;

namespace GartaFen.Core
{
	/// <summary>
	/// A script object that can be renamed by a developer setting it's "name" attribute.
	/// </summary>
	public abstract class RenamableScriptObject : BaseScriptObject
	{
		/// <summary>
		/// Name becomes part of generated script method names, so it must be unique and a valid
		/// identifier.
		/// </summary>
		[Browsable(true), XmlAttribute()]
		public new virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
	}
}
