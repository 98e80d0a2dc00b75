using System.Xml.Serialization;

namespace GartaFen.Core.Hardware
{
	/// <summary>
	/// Serialized as XML attributes and matched to a port user by class name rather than by type,
	/// so a config can load before that class exists.
	/// </summary>
	public class PortConfig
	{
		public PortConfig()
		{
		}

		private int _number;
		[System.Xml.Serialization.XmlAttribute]
		public int Number
		{
			get { return _number; }
			set { _number = value; }
		}

		
		/// <summary>
		/// The user-class ID of the port's user if this is a user-class port
		/// We use a user-class ID instead of a type because the user class
		/// may not yet be defined when we are loading the config file and/or
		/// the type might be set to something undefined.
		/// </summary>
		private string _portUserClassName;
		[System.Xml.Serialization.XmlAttribute]
		public string PortUserClassName
		{
			get { return _portUserClassName; }
			set { _portUserClassName = value; }
		}


	}
}
