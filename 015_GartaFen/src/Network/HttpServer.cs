using System;
using System.ComponentModel;
using System.Text;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.State;

namespace GartaFen.Network
{
	/// <summary>
	/// Script object that answers GET and POST requests to /mediascape/&lt;name&gt; on the HTTP
	/// object's port: its OnGet or OnPost handler runs, and what the handler set with one of the
	/// Reply methods is sent back.
	/// </summary>
	[Attributes.Type.ProjectIcon("server.png")]
	public class HttpServer : IHttpServer, INeedsAdditionalTypes
	{
		private Handler _onGet;
		private Handler _onPost;
		private string _reply = "";
		private string _replyFormat = "text/plain";

		public HttpServer()
		{
			_onGet = new Handler("OnGet");
			_onGet.Description = "Triggered when a GET request arrives. Set the answer with one of the Reply actions.";
			_onGet.Parameters = new Handler.Parameter[] {
				new Handler.Parameter("QueryArgs", typeof(QueryString), "The arguments after the '?'"),
				new Handler.Parameter("HostName", typeof(string), "The address of the sender") };

			_onPost = new Handler("OnPost");
			_onPost.Description = "Triggered when a POST request arrives. Set the answer with one of the Reply actions.";
			_onPost.Parameters = new Handler.Parameter[] {
				new Handler.Parameter("IncomingData", typeof(InData), "The data posted"),
				new Handler.Parameter("QueryArgs", typeof(QueryString), "The arguments after the '?'"),
				new Handler.Parameter("HostName", typeof(string), "The address of the sender") };
		}

		[Browsable(false)]
		public Handler OnGet
		{
			get { return _onGet; }
			set { _onGet.Code = value.Code; }
		}

		[Browsable(false)]
		public Handler OnPost
		{
			get { return _onPost; }
			set { _onPost.Code = value.Code; }
		}

		[Description("Sets this text as the answer to the request being handled.")]
		public void Reply(string text)
		{
			_reply = text;
			_replyFormat = "text/plain";
		}

		[Description("Sets this StateGroup, encoded using this format, as the answer to the request being handled.")]
		public void ReplyStateGroup(StateGroup payload, SendFormat format)
		{
			ReplyReal(payload, format);
		}

		[Description("Sets this StateList, encoded using this format, as the answer to the request being handled.")]
		public void ReplyStateList(StateList payload, SendFormat format)
		{
			ReplyReal(payload, format);
		}

		private void ReplyReal(RenamableScriptCollection payload, SendFormat format)
		{
			if (format == SendFormat.json)
				_reply = HTTP.SerializeToJson(payload);
			else if (format == SendFormat.FormData)
				_reply = HTTP.SerialiseToFormData(payload);
			else
				_reply = HTTP.SerializeToXml(payload);
			_replyFormat = HttpRequestObject.FormatToContentPostType(format == SendFormat.Unknown ? SendFormat.xml : format);
		}

		public override Response processGet(QueryString queryArgs, string hostName)
		{
			_reply = "";
			_onGet.Invoke(this, queryArgs, hostName);
			return new Response(Encoding.UTF8.GetBytes(_reply), _replyFormat);
		}

		public override Response processPost(string payload, string contentType, string hostName, QueryString queryArgs)
		{
			_reply = "";
			InData data = HTTP.stringToData(payload, contentType, ReceiveFormat.FormData);
			_onPost.Invoke(this, data, queryArgs, hostName);
			return new Response(Encoding.UTF8.GetBytes(_reply), _replyFormat);
		}

		[Browsable(false)]
		public Type[] GetAdditionalTypes()
		{
			return new Type[] { typeof(InData), typeof(QueryString), typeof(SendFormat) };
		}
	}
}
