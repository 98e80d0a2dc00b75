using System.Xml.Serialization;
using GartaFen.Attributes.Type;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core
{
	/// <summary>
	/// General object than can be referenced in a script
	/// </summary>
	[ScriptTerm]
	public class BaseScriptObject : IScriptObject
	{
		/// <summary>
		/// The ParentCollection this object is a member of.
		/// </summary>
		private IScriptCollection _parent;

		/// <summary>
		/// Defaults to the runtime type name, so every unrenamed instance of a type shares one
		/// name, which clashes in the manager's name table.
		/// </summary>
		protected string _name;
		
		public BaseScriptObject() 
		{
			_name = GetType().Name;
		}

		#region ScriptTerm properties

		/// <summary>
		/// The name of the object. This name is used
		/// to refer to the object in the script.
		/// </summary>
		[System.ComponentModel.Category("Basic")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description(
			"The name of the object. This name is used " +
			"to refer to the object in the script")]
		public virtual string Name  //no setter is supposed to stop the user from accidently changing names of sections
		{
			// Read-only here; RenamableScriptCollection hides this with a settable Name, which a
			// BaseScriptObject reference will not see.
			get { return _name; }
		}
		

		#endregion

		#region Non-Script properties

		[System.ComponentModel.Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public IScriptCollection Parent
		{
			get{ return _parent; }
			set{ _parent = value; }
		}

		#endregion

		[System.ComponentModel.Browsable(false)]
		public override string ToString()
		{
			return $"{this.Name} ({this.GetType().Name})";
		}
	}
}
