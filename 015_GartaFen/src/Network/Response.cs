namespace GartaFen.Network
{
	/// <summary>
	/// The reply an HttpServer gives to a request: its bytes and their content type.
	/// </summary>
	public class Response
	{
		private readonly byte[] _reply;
		private readonly string _sendFormat;

		public Response(byte[] reply, string sendFormat)
		{
			_reply = reply;
			_sendFormat = sendFormat;
		}

		public byte[] Reply
		{
			get { return _reply; }
		}

		public string sendFormat
		{
			get { return _sendFormat; }
		}
	}
}
