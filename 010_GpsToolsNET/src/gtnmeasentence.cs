/*
 * Holds one NMEA sentence as reference-counted strings. SetSentence clears old state through
 * Close, keeps a reference to the text, cuts out the command substrings and counts fields by
 * commas. SetField stores replacement fields in a linked list keyed by field index and marks the
 * sentence dirty. Every owned gtString follows the same rule: ReleaseObject returning 0 means the
 * last reference is gone, so __dtor runs.
 */
using System;

namespace GpsToolsNET
{
	internal partial class gtNmeaSentence:gtObject
	{
		private gtString m_sentence;
		private gtString m_sentence_crlf;
		private gtLinkedList m_fields;
		private int m_fields_count;
		private bool m_sentence_dirty;
		private gtString m_cmd_str;
		private gtString m_full_cmd_str;
		private bool m_fields_populated;

		//Overrides
		public override void Close()
		{
			if (m_err_num != 0)
				m_clear_err0();

			// Each owned string is released and its field set to null, so a later Close does not
			// release it again.
			if (m_sentence != null)
			{
		        if (m_sentence.ReleaseObject() == 0)
                    m_sentence.__dtor();
				m_sentence = null;
			}
			
			if (m_sentence_crlf != null)
			{
		        if (m_sentence_crlf.ReleaseObject() == 0)
                    m_sentence_crlf.__dtor();
				m_sentence_crlf = null;
			}

			if (m_cmd_str != null)
			{
		        if (m_cmd_str.ReleaseObject() == 0)
                    m_cmd_str.__dtor();
				m_cmd_str = null;
			}

			if (m_full_cmd_str != null)
			{
		        if (m_full_cmd_str.ReleaseObject() == 0)
                    m_full_cmd_str.__dtor();
				m_full_cmd_str = null;
			}

			m_fields_count = 0;
			m_sentence_dirty = false;
			m_fields_populated = true;
	
			m_fields.Close();
		}

		/// <summary>
		/// Returns a string representing the NMEA sentence.
		/// </summary>
		public gtString GetSentence()
		{
			return GetSentence(false);
		}

		/// <summary>
		/// Sets a string which represents the NMEA sentence.
		/// </summary>
		unsafe public void SetSentence (sbyte* sentence)
		{
			if (m_err_num != 0)
				m_clear_err0();

			// SetSentence takes its own reference when it keeps the string, so this temporary
			// reference is dropped here to balance the count.
			gtString __unnamed000 = new gtString(sentence);
			SetSentence(__unnamed000);
		    if (__unnamed000 != null)
		    {
                if (__unnamed000.ReleaseObject() == 0)
                    __unnamed000.__dtor();
		    }
		}

		public void SetSentence (gtString sentence)
		{
			if (m_err_num != 0)
				m_clear_err0();

			// Prior state is cleared first, so a null or too-short sentence leaves the object
			// empty.
			Close();

			// At least six characters keep Mid(3,3) and Mid(1,5) in range. With zero-based
			// positions, "$GPGGA,..." gives the command "GGA" and the full command "GPGGA".
			if (sentence != null && sentence.Len() >=6)
			{
				sentence.AddReference();

				//Release the currernt internal sentence if it's has already been used.
				if (m_sentence != null)
				{
			        if (m_sentence.ReleaseObject() == 0)
                        m_sentence.__dtor();
					m_sentence = null;
				}

				m_sentence = sentence;

				//Search for the _CMD sub string
				//Announcement _CMD sub string will appear on the 3th position.
				m_cmd_str = m_sentence.Mid(3,3);
				m_full_cmd_str = m_sentence.Mid(1,5);

				//Initialize the field count.

				int len = m_sentence.Len();
				int pos;
					// The field count equals the number of commas; for example, "$GPGLL,a,b"
					// counts 2, and the leading command is not counted.
					for (pos=0; pos < len; pos++)
					{
						if (m_sentence.GetChar(pos) == ',')
							m_fields_count++;
					}

				m_fields.Close();

				m_fields_populated = false;
			}
			
		}

		/// <summary>
		/// Sets the value of a certain NMEA field.
		/// </summary>
		public void SetField (int inx, double v, int decimals)
		{
			// Each SetField overload wraps its value in a temporary gtString, delegates, and
			// releases its own reference, because Insert adds the list's reference.
			gtString __unnamed000 = new gtString(v, decimals);
			SetField(inx, __unnamed000);
		    if (__unnamed000 != null)
		    {
                if (__unnamed000.ReleaseObject() == 0)
                    __unnamed000.__dtor();
		    }
		}

		public void SetField (int inx, int v)
		{
			gtString __unnamed000 = new gtString(v);
			SetField(inx, __unnamed000);
		    if (__unnamed000 != null)
		    {
                if (__unnamed000.ReleaseObject() == 0)
                    __unnamed000.__dtor();
		    }
		}

		unsafe public void SetField (int inx, sbyte* field)
		{
			gtString __unnamed000 = new gtString(field);
			SetField(inx, __unnamed000);
		    if (__unnamed000 != null)
		    {
                if (__unnamed000.ReleaseObject() == 0)
                    __unnamed000.__dtor();
		    }
		}

		public void SetField (int inx, gtString field)
		{
			if (m_err_num != 0)
				m_clear_err0();

			m_populate_fields();

			// The field's handle becomes its index, so Exists and Remove by inx replace an
			// existing entry. Insert appends at the end, so list order follows call order, not
			// index.
			field.SetHandle(inx);

			if (m_fields.Exists(inx))
				m_fields.Remove(inx);

			m_fields.Insert(field);

			// The count grows to the highest index set; for example, a count of 5 followed by
			// SetField(8, ...) gives 8.
			m_fields_count = (m_fields_count<inx)?inx:m_fields_count;
			m_sentence_dirty = true;
		}

		/// <summary>
		/// Gets how many fields the NMEA sentence object has.
		/// </summary>
		public short GetCount()
		{
			if (m_err_num != 0)
				m_clear_err0();

			return (short)m_fields_count;
		}

		/// <summary>
		/// Gets the sentece's command short string $GPGGA, $GPGSA, etc.
		/// </summary>
		public gtString GetCmdStr()
		{
			if (m_err_num != 0)
				m_clear_err0();

			// The reference is added before returning, so the caller owns one reference and must
			// release it.
			if (m_cmd_str != null)
				m_cmd_str.AddReference();

			return m_cmd_str;
		}

		/// <summary>
		/// Sets the sentence's command.
		/// </summary>
		unsafe public void SetCmdStr (sbyte* cmd)
		{
			gtString __unnamed000 = new gtString(cmd);
			SetCmdStr(__unnamed000);
		    if (__unnamed000 != null)
		    {
                if (__unnamed000.ReleaseObject() == 0)
                    __unnamed000.__dtor();
		    }
		}

		/// <summary>
		/// Gets the sentence's full command, includes the talker's ID $GPGGA.
		/// </summary>
		public gtString GetFullCmdStr()
		{
			if (m_err_num != 0)
				m_clear_err0();

			if (m_full_cmd_str != null)
				m_full_cmd_str.AddReference();

			return m_full_cmd_str;
		}

		//Helper methods.
		public static void ParseDDMM (gtString nmea_str, ref short degrees, ref short minutes, ref double seconds)
		{
			int degrees_minutes;
			short _minutes = 0;
			short _degrees = 0;
			double _seconds = 0;

			if (nmea_str != null)
			{
				// Converts NMEA ddmm.mmmm to degrees, whole minutes and seconds. For example,
				// 4807.038 gives 48 degrees, 7 minutes and 0.038*60 = 2.28 seconds; a null string
				// gives zeros.
				double v = nmea_str.ToDouble();
				degrees_minutes = (int) v;

				_minutes = (short) (degrees_minutes%100);
				_degrees = (short) ((degrees_minutes - _minutes)/100);

				_seconds = (v - degrees_minutes)*60;
			}

			degrees = _degrees;
			minutes = _minutes;
			seconds = _seconds;
		}

		private void m_init()
		{
			// The starting state matches the state after Close, except that a fresh field list is
			// created here.
			m_sentence = null;
			m_sentence_crlf = null;
			m_fields = new gtLinkedList();
			m_cmd_str = null;
			m_full_cmd_str = null;
			m_fields_count = 0;
			m_sentence_dirty = false;
			m_fields_populated = true;
		}

		//Destructor
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
