/*
 * Wraps a native licence handle. The constructor creates the handle and fetches its error handle,
 * and SetLicense registers an email, key and day count, then copies any native error into this
 * object.
 */
namespace GpsToolsNET
{
	internal class gtL : gtObject
	{
		int m_l_handle;
		int m_error_handle;
		public gtL()
		{
			m_l_handle = Module.L_New();
			m_error_handle = Module.L_GetErrHandle(m_l_handle);
		}
		/// <summary>
		/// Copies the native error, if any, into this object.
		/// </summary>
		private unsafe bool m_check_err()
		{
			// Zero means success. Otherwise the Unicode description pointer is read and stored
			// with the number, and true is returned.
			short num = Module.Error_ErrNum(m_error_handle);
			if (num != 0)
			{
				System.IntPtr ptr = System.IntPtr.Zero;
				Module.Error_ErrDesc(m_error_handle, ref ptr);
				m_set_err(num, new gtString(System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr)).CharString());
			}
			return num != 0;
		}
		public void SetLicense(gtString email, gtString key, int days)
		{
			string key_t = key != null ? key.TString() : null;
			string email_t = email != null ? email.TString() : null;
			Module.L_Reg(m_l_handle, email_t, key_t, days);
			m_check_err();
		}
	}
};
