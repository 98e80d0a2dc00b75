/*
 * Public view of a gtNmeaSentence. The public constructor makes an empty engine sentence, and the
 * internal one wraps an existing one. Getters turn a null engine string into null, and every call
 * ends with m_check_error.
 */
using System;

namespace GpsToolsNET
{
	public partial class NmeaSentence
	{
		 public NmeaSentence()
		{
			this.m_pNmeaSentence = new gtNmeaSentence();
		}

		internal NmeaSentence(gtNmeaSentence v)
		{
			this.m_pNmeaSentence = v;
		}
		
		public string Fields(short Index)
		{
			gtString p = m_pNmeaSentence.GetField(Index);
			m_check_error();
			return p == null ? null : p.TString();
		}

		public void SetField(short Index, string Value)
		{
			gtString p = new gtString(Value);
			m_pNmeaSentence.SetField(Index, p);
			m_check_error();
		}

		public short FieldsCount
		{
			get
			{
				short ret = m_pNmeaSentence.GetCount();
				m_check_error();
				return ret;
			}
		}
		
		public string Command
		{
			get
			{
				gtString p = m_pNmeaSentence.GetCmdStr();
				m_check_error();
				return p == null ? null : p.TString();
			}
			set
			{
				gtString p = new gtString(value);
				m_pNmeaSentence.SetCmdStr(p);
				m_check_error();
			}
		}
		
		public string Sentence
		{
			get
			{
				gtString p = m_pNmeaSentence.GetSentence();
				m_check_error();
				return p == null ? null : p.TString();
			}
			set
			{
				gtString p = new gtString(value);
				m_pNmeaSentence.SetSentence(p);
				m_check_error();
			}
		}
		
		public string FullCommand
		{
			set
			{
				// The setter writes through SetCmdStr, the same call as Command's setter, while
				// the getter reads GetFullCmdStr. Writing and reading therefore use different
				// engine calls.
				gtString p = new gtString(value);
				m_pNmeaSentence.SetCmdStr(p);
				m_check_error();
			}
			get
			{
				gtString p = m_pNmeaSentence.GetFullCmdStr();
				m_check_error();
				return p == null ? null : p.TString();
			}
		}
		
		gtNmeaSentence m_pNmeaSentence;
	}
}
