using System;

namespace Privitix.BlueTools
{
	public class BlueToolsException : Exception
	{
        private ErrorCode errorCode;

        public BlueToolsException(ErrorCode errorCode, string message) : base(message)
        {
			this.errorCode = errorCode;
		}

		public ErrorCode ErrorCode
		{
			get
			{
				return errorCode;
			}
		}

        /// <summary>
        /// Prefixes the enum name of the error code, e.g. "[InvalidSdpType] " followed by the base
        /// text.
        /// </summary>
        public override string ToString()
        {
            return "[" + errorCode + "] " + base.ToString();
        }

    }
}
