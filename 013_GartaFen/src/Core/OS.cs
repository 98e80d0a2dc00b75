using System.Xml.Serialization;

namespace GartaFen.Core
{
	public class OS
	{
		#region Private Fields (1) 

		private string _name;

		#endregion Private Fields 

		#region Public Properties (1) 

		/// <summary>
		/// A null Name writes no attribute.
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}

		#endregion Public Properties 

		#region Public Constructors (2) 

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to deserialize.
		/// </summary>
		public OS()
		{
		}

		public OS(string name)
		{
			this._name = name;
		}

		#endregion Public Constructors 
	}
}
