namespace Privitix.BlueTools
{
	using System;
	using System.Runtime.InteropServices;


	/// <summary>
	/// This class containes shared logic for the toolkit.
	/// </summary>
	class Toolkit
	{
		[DllImport("BlueTools.dll", EntryPoint = "Object_GetErrorNumber")]
		internal static extern int GetErrorNumber(IntPtr objectPtr);

		[DllImport("BlueTools.dll", EntryPoint = "Object_GetErrorMessage")]
		internal static extern IntPtr GetErrorMessage(IntPtr objectPtr);

		[DllImport("BlueTools.dll")]
		internal static extern int UseUnicodeStrings();

		[DllImport("oleaut32.dll")]
		private static extern int SysFreeString(IntPtr bstr);

		/// <summary>
		/// Reads a BSTR as UTF-16 and frees it, so the pointer must not be used afterwards; a zero
		/// pointer yields null.
		/// </summary>
		internal static string BstrToString(IntPtr bz)
		{
			string result = null;
			
			if (bz != IntPtr.Zero)
				result = Marshal.PtrToStringUni(bz);
			
			if (bz != IntPtr.Zero) 
				SysFreeString(bz);

			return result;
		}


		/// <summary>
		/// Pulls the latest error message from the underlying native library.
		/// </summary>
		/// <param name="obj">The handle to the native object to query. TYpically, all classes that has a NativeObject instance field as their parent, or the Event class.</param>
		internal static void PullExceptions(IntPtr obj)
		{
			int  errorCode = 0;

			// A zero handle has no error state to query, so nothing is thrown for it.
			if (obj != IntPtr.Zero)
			{
				errorCode = Toolkit.GetErrorNumber(obj);
				if (errorCode != (int) ErrorCode.Success)
				{
					IntPtr messagePtr = Toolkit.GetErrorMessage(obj);
					string message = BstrToString(messagePtr);

					// The message is read before throwing because the native error state lives on
					// the object.
					throw CreateException(errorCode, message);
				}
			}
		}

		/// <summary>
		/// Maps a native error number to an exception; codes outside the enum still become a
		/// BlueToolsException.
		/// </summary>
		internal static Exception CreateException(int errorCode, string message)
		{
			switch ((ErrorCode) errorCode)
			{
				case ErrorCode.StackException:
				case ErrorCode.InvalidSdpType:
				case ErrorCode.SdpRecordLocked:
				case ErrorCode.PeerTimeout:
				case ErrorCode.DeviceError:
				case ErrorCode.ServiceNotAdvertised:
				case ErrorCode.LookupPending:
				case ErrorCode.LookupTimedOut:
				case ErrorCode.ConnectionRejected:
				case ErrorCode.NotAuthorized:
				case ErrorCode.AlreadyAcquired:
				case ErrorCode.AlreadyOpened:
				case ErrorCode.LineError:
				case ErrorCode.AddressFormatException:
				case ErrorCode.NotDiscovered:
				case ErrorCode.NotOpened:
				case ErrorCode.ConnectionFailed:
					return new BlueToolsException((ErrorCode) errorCode, message);
				default:
					break;
			}

			// Optimize for BlueTools generated exceptions by assuming that the vast
			// majority of errors return a valid ErrorCode enumeration
			switch (errorCode)
			{
				case (int) ErrorCode.ConnectionFailed:
				case (int) ErrorCode.ConnectionRejected:
				case (int) ErrorCode.LineError:
				case (int) ErrorCode.InstanceCreationFailed:
				case (int) ErrorCode.NotDiscovered:
				case (int) ErrorCode.NotOpened:
				case (int) ErrorCode.PeerTimeout:
				case (int) ErrorCode.EventDispatchFailure:
				case (int) ErrorCode.StackException:
					return new BlueToolsException((ErrorCode) errorCode, message);

				// Argument exception types
				case (int) ErrorCode.InvalidArgument:
				case (int) ErrorCode.NullReference:
					return new ArgumentException(message);

				// Index exception types
				case (int) ErrorCode.ArrayRangeException:
					return new IndexOutOfRangeException(message);

				case (int) ErrorCode.ConnectTimeout:
				case (int) ErrorCode.ConnectionPending:
					return new BlueToolsException((ErrorCode) errorCode, message);

				// ObjectDisposedException
				case (int) ErrorCode.NotOpen :
					// A stream that is not open surfaces as ObjectDisposedException named after
					// ServiceStream.
					return new System.ObjectDisposedException("ServiceStream", message);

			}

			return new BlueToolsException((ErrorCode) errorCode, message);
		}


		internal static Exception CreateException(ErrorCode errorCode, string errorMessage)
		{
			return CreateException((int) errorCode, errorMessage);
		}

	}
}
