namespace GartaFen.Core
{
	/// <summary>
	/// Script processing is handled by the Editor's ScriptProcessor. 
	/// This class is used by the script processor to make easy retrieval 
	/// of scripts in the Editor. Unless you're writing an editor or tinkering 
	/// with the code, you probably won't use this.
	/// </summary>
	public class ScriptMessage
	{
		#region Enumerations
		/// <summary>Just what it says in the name - a bunch of constants that are used to classify what kind of message this is.</summary>
		public enum MessageTypes {Ok, Error, Warning};
		#endregion

		#region Fields
		private MessageTypes _type = MessageTypes.Error;
		private string _scriptObjectName = "";
		private string _handlerName = "";
		private string _message = "";
		/// <summary>
		/// -1 means no line number is known.
		/// </summary>
		private int _lineNumber = -1;

		private string _detailedMessage = "";
		private string _errorCodeLine = "";

		#endregion

		#region Constructors
		public ScriptMessage ()
		{
		}
		#endregion

		#region Public Properties

		/// <summary>Error, Ok or Warning</summary>
		public MessageTypes MessageType
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
			}
		}

		/// <summary>Name of the thing in the header</summary>
		public string ScriptObjectName
		{
			get
			{
				return this._scriptObjectName;
			}
			set
			{
				this._scriptObjectName = value;
			}
		}

		/// <summary>Name of the script/function/handler</summary>
		public string HandlerName
		{
			get
			{
				return this._handlerName;
			}
			set
			{
				this._handlerName = value;
			}
		}
		/// <summary>Where was the problem?</summary>
		public int LineNumber
		{
			get
			{
				return this._lineNumber;
			}
			set
			{
				this._lineNumber = value;
			}
		}
		/// <summary>What is it?</summary>
		public string Message
		{
			get
			{
				return this._message;
			}
			set
			{
				this._message = value;
			}
		}

		/// <summary>Optional extended message. If we're lucky, we can place in-depth (exception traces and stack dumps)</summary>
		public string DetailedMessage
		{
			get
			{
				return this._detailedMessage;
			}
			set
			{
				this._detailedMessage = value;
			}
		}

		/// <summary>If you're lucky, we can pull the references to you out of the script</summary>
		public string ErrorCodeLine
		{
			get
			{
				return this._errorCodeLine;
			}
			set
			{
				this._errorCodeLine = value;
			}
		}
		#endregion
	}
}
