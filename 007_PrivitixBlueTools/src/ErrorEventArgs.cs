using System;

namespace Privitix.BlueTools
{

	public class ErrorEventArgs : BlueToolsEventArgs
	{
		private ErrorCode errorCode;
		private string description;
	
		public ErrorEventArgs(ErrorCode errorCode, string description)
			: base(EventType.Error)
		{
			this.errorCode = errorCode;
			this.description = description;
		}

		public ErrorCode ErrorCode
		{
			get
			{
				return errorCode;
			}
		}

		public string Message
		{
			get
			{
				return description;
			}
		}

		/// <summary>
		/// Builds a new exception from ErrorCode and Message on every access; nothing here throws
		/// it.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return Toolkit.CreateException(ErrorCode, Message);
			}
		}
	}
}
