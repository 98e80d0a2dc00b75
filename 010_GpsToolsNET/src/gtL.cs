namespace GpsToolsNET
{
	/// <summary>
	/// Passes the licence email, key and day count to the native registration call. A null string
	/// is passed through as null.
	/// </summary>
	internal class gtL : gtObject
	{
		int m_l_handle;
		int m_error_handle;
		public void SetLicense(gtString email, gtString key, int days)
		{
			string key_t = key != null ? key.TString() : null;
			string email_t = email != null ? email.TString() : null;
			Module.L_Reg(m_l_handle, email_t, key_t, days);
			m_check_err();
		}
	}
};
