using System;
using System.Text;

namespace GpsToolsNET
{
	internal partial class gtNmeaSentence
	{
		// Command codes as the engine dispatches them.
		static readonly string[] s_cmds = { "RMC", "GLL", "GGA", "GSV", "GSA", "VTG" };

		public gtNmeaSentence()
		{
			m_init();
		}

		public gtNmeaSentence(gtString sentence) : this()
		{
			SetSentence(sentence);
		}

		/// <summary>
		/// The command as a number: 1 RMC, 2 GLL, 3 GGA, 4 GSV, 5 GSA, 6 VTG, 0 any other.
		/// </summary>
		public int GetCmd()
		{
			string cmd = m_cmd_str != null ? m_cmd_str.TString() : null;
			return Array.IndexOf(s_cmds, cmd) + 1;
		}

		/// <summary>
		/// Field inx (1 is the one after the command), or null when it is empty. An index past the
		/// last field is an error. The caller releases the result.
		/// </summary>
		public unsafe gtString GetField(int inx)
		{
			if (m_err_num != 0)
				m_clear_err0();

			if (inx < 0 || inx > m_fields_count)
			{
				m_set_err(10004, Module.ERRMSG_OUT_OF_BOUNDS);
				return null;
			}
			m_populate_fields();
			gtString field = (gtString)m_fields.GetByHandle(inx);
			if (field != null && field.Len() == 0)
			{
				if (field.ReleaseObject() == 0)
					field.__dtor();
				field = null;
			}
			return field;
		}

		/// <summary>
		/// The sentence text, rebuilt with a fresh checksum after fields or the command changed;
		/// crlf adds the line end. The caller releases the result.
		/// </summary>
		public gtString GetSentence(bool crlf)
		{
			if (m_err_num != 0)
				m_clear_err0();

			if (m_sentence_dirty)
			{
				StringBuilder b = new StringBuilder(m_full_cmd_str != null ? m_full_cmd_str.TString() : "");
				for (int i = 1; i <= m_fields_count; i++)
				{
					gtString f = (gtString)m_fields.GetByHandle(i);
					b.Append(',').Append(f != null ? f.TString() : "");
					if (f != null && f.ReleaseObject() == 0)
						f.__dtor();
				}
				int sum = 0;
				foreach (char c in b.ToString())
					sum ^= c;
				if (m_sentence != null && m_sentence.ReleaseObject() == 0)
					m_sentence.__dtor();
				m_sentence = new gtString("$" + b + "*" + sum.ToString("X2"));
				if (m_sentence_crlf != null && m_sentence_crlf.ReleaseObject() == 0)
					m_sentence_crlf.__dtor();
				m_sentence_crlf = null;
				m_sentence_dirty = false;
			}
			if (m_sentence == null)
				return null;
			if (crlf && m_sentence_crlf == null)
				m_sentence_crlf = new gtString(m_sentence.TString() + "\r\n");
			gtString ret = crlf ? m_sentence_crlf : m_sentence;
			ret.AddReference();
			return ret;
		}

		/// <summary>
		/// Sets the command, either with its talker ("GPGGA") or without it ("GGA", talker GP).
		/// </summary>
		public void SetCmdStr(gtString cmd)
		{
			if (m_err_num != 0)
				m_clear_err0();

			m_populate_fields();
			string s = cmd.TString();
			string full = s.Length >= 5 ? s : "GP" + s;
			if (m_cmd_str != null && m_cmd_str.ReleaseObject() == 0)
				m_cmd_str.__dtor();
			if (m_full_cmd_str != null && m_full_cmd_str.ReleaseObject() == 0)
				m_full_cmd_str.__dtor();
			m_full_cmd_str = new gtString(full);
			m_cmd_str = new gtString(full.Substring(2));
			m_sentence_dirty = true;
		}

		/// <summary>
		/// Splits the sentence into its fields, handle = field number, once per sentence; the
		/// checksum after '*' is not part of the last field.
		/// </summary>
		private void m_populate_fields()
		{
			if (m_fields_populated)
				return;
			m_fields_populated = true;
			string s = m_sentence.TString().TrimEnd('\r', '\n');
			int star = s.LastIndexOf('*');
			if (star > 0)
				s = s.Substring(0, star);
			string[] parts = s.Split(',');
			for (int i = 1; i < parts.Length; i++)
			{
				gtString field = new gtString(parts[i]);
				field.SetHandle(i);
				m_fields.Insert(field);
				if (field.ReleaseObject() == 0)
					field.__dtor();
			}
		}
	}
}
