/*
 * Holds licence validation state and character helpers. LicenseKey clears any earlier error; while
 * the static m_license_key_valid flag is false, it records error 10001 and returns false. The
 * private helpers shift characters within a 62-symbol alphabet and combine digit arrays into
 * shorts.
 */
using System;

namespace GpsToolsNET
{
	internal class gtLicense:gtObject
	{
		//Data members.
		private static gtLicense m_unload_stopper;
		private static bool m_license_key_valid;

		//Constructor
		public gtLicense()
		{
		}

		/// <summary>
		/// The toolkit licence check. This build holds no licence key and decodes none, so it
		/// refuses, with the library's licence error, whatever key is given.
		/// </summary>
		public unsafe bool LicenseKey(gtString key)
		{
			if (m_err_num != 0)
				m_clear_err0();

			if (!m_license_key_valid)
				m_set_err(10001, Module.ERRMSG_INVALID_LICENSE);

			return m_license_key_valid;
		}

		/// <summary>
		/// Maps '0'-'9' to 0-9, 'A'-'Z' to 10-35 and 'a'-'z' to 36-61, and any other byte to 0. It
		/// then adds chiffer modulo 62 and maps back, so 'A' with chiffer 5 gives 'F'. A negative
		/// remainder matches no range and returns 0.
		/// </summary>
		private sbyte m_de_char (sbyte encoded, sbyte chiffer)
		{
			sbyte index;

			if (encoded >= 48 && encoded <= 57)
				index = unchecked((sbyte) (encoded - 48));
			else
				if (encoded >= 65 && encoded <= 90)
					index = unchecked((sbyte) (encoded - 55));
				else
					if (encoded >= 97 && encoded <= 122)
						index = unchecked((sbyte) (encoded - 61));
					else
						index = 0;

			index = unchecked((sbyte) ((index + chiffer) % 62));

			sbyte _decoded=0;

			if (index >= 0 && index <= 9)
				_decoded = unchecked((sbyte) (index + 48));
			else
				if (index >= 10 && index <= 35)
					_decoded = unchecked((sbyte) (index + 55));
				else
					if (index >= 36 && index <= 61)
						_decoded = unchecked((sbyte) (index + 61));

			return _decoded;
		}

		/// <summary>
		/// Inverse of m_de_char: it subtracts chiffer and adds 62 to keep the remainder
		/// non-negative when chiffer is between 0 and 62. For example, 'F' with chiffer 5 gives
		/// 'A'.
		/// </summary>
		private sbyte m_en_char (sbyte plain, sbyte chiffer)
		{
			sbyte index;

			if (plain >= 48 && plain <= 57)
				index = unchecked((sbyte) (plain - 48));
			else
				if (plain >= 65 && plain <= 90)
					index = unchecked((sbyte) (plain - 55));					
				else
					if (plain >= 97 && plain <= 122)
						index = unchecked((sbyte) (plain - 61));
					else
						index = 0;

			index = unchecked((sbyte) ((index - chiffer + 62) % 62));

			sbyte _encoded=0;

			if (index >= 0 && index <= 9)
				_encoded = unchecked((sbyte) (index + 48));
			else
				if (index >= 10 && index <= 35)
					_encoded = unchecked((sbyte) (index + 55));
				else
					if (index >= 36 && index <= 61)
						_encoded = unchecked((sbyte) (index + 61));

			return _encoded;
		}

		/// <summary>
		/// With len 4, the four entries from start are read as decimal digits, most significant
		/// first, and 12208 is added, so 1,2,3,4 gives 13442. With len 2, two entries are read the
		/// same way and 528 is subtracted; any other len gives 0.
		/// </summary>
		private short m_array_to_short (sbyte[] arr, short start, short len)
		{
			short i = 0;

			if (len == 4)
			{
				i += (short) (
                          (
                             (
                                (arr[start+1] + arr[start] * 10) * 10 + 
                                (arr[start+2])
                             ) * 10 + 
                             (arr[start+3])
                          ) + 12208);
			}
			else if (len == 2)
			{
				i = (short) ((arr[start] * 10 + arr[start + 1]) - 528);
			}

			return i;
		}
		
		//Destructor
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
