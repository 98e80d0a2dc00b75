using System.Collections;
using System.ComponentModel;

namespace GartaFen.Network
{
	/// <summary>
	/// The arguments after the '?' of a request to an HttpServer, as text and by name.
	/// </summary>
	public class QueryString
	{
		private readonly Hashtable _args;
		private readonly string _text;

		public QueryString(Hashtable args, string text)
		{
			_args = args;
			_text = text;
		}

		[Description("Returns the value of the named argument, or an empty string if there is none.")]
		public string GetValue(string name)
		{
			object value = _args[name];
			return value == null ? "" : value.ToString();
		}

		[Description("The query string as it was sent, without the '?'.")]
		public string Text
		{
			get { return _text; }
		}
	}
}
