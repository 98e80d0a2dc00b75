namespace Privitix.BlueTools.SDP
{
	/// <summary>
	/// Raised for SDP data errors, such as a .NET value DataElement.Value cannot convert.
	/// </summary>
	public class SdpException : BlueToolsException
	{
		public SdpException(ErrorCode errorCode, string message) : base(errorCode, message)
		{
		}
	}
}
