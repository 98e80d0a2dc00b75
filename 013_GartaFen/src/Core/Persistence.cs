using System;
using System.Xml;

namespace GartaFen.Core
{
	/// <summary>
	/// Loads and saves objects as XML files through the core's XmlSerializer.
	/// </summary>
	public class Persistence
	{
		private static XmlSerializer.XmlError[] _errors = new XmlSerializer.XmlError[0];

		/// <summary>
		/// The errors of the last Load or Save.
		/// </summary>
		public static XmlSerializer.XmlError[] Errors
		{
			get { return _errors; }
		}

		/// <summary>
		/// Reads an object of the given type from a file or URL; null if the file holds none.
		/// </summary>
		public static object Load(string url, Type type)
		{
			XmlSerializer serializer = new XmlSerializer(type);
			object ob;
			using (XmlTextReader reader = new XmlTextReader(url))
				ob = serializer.Deserialize(reader, type);
			_errors = serializer.Errors;
			return ob;
		}

		/// <summary>
		/// Reads a mediascape file.
		/// </summary>
		public static Mediascape Load(string filename)
		{
			return Load(filename, typeof(Mediascape)) as Mediascape;
		}

		public static void Save(string filename, object ob)
		{
			XmlSerializer serializer = new XmlSerializer(ob.GetType());
			serializer.Serialize(filename, ob);
			_errors = serializer.Errors;
		}
	}
}
