/*
 * Provides a reference-counted base object that carries an integer handle and a lock shared by all
 * instances, plus a string wrapper for text passed to and from the engine. A gtObject starts with
 * one reference, and AddReference and ReleaseObject change the count atomically through
 * gtInterlocked. The release that reaches zero calls the virtual Close. gtString builds its text
 * once from up to three parts, then offers parsing, slicing, byte copies and case-insensitive
 * comparison over it.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GpsToolsNET
{
	class gtObject : gtError
	{
		public gtObject()
		{
			// The creator owns this first reference, so one ReleaseObject with no AddReference
			// closes the object.
			m_refcnt = 1;
			Init();
		}
		
		private void Init()
		{
			// The lock is static, so EnterLock on any object also blocks StaticLock and EnterLock
			// on every other object.
			InitLock();
			m_handle = gtHandle.CreateNewHandle();
		}
		
		public virtual void Close()
		{
		}
		
		public void AddReference()
		{
			gtInterlocked.Increment(ref this.m_refcnt);
		}
		
		public int ReleaseObject()
		{
			int new_cnt;
			
			// Close runs, and the error text is freed, only on the call that takes the count to
			// exactly zero; further releases go negative and never close again.
			new_cnt = gtInterlocked.Decrement(ref this.m_refcnt);
			if (new_cnt == 0)
			{
				Close();
				m_clear_err0();
			}
		
			return new_cnt;
		}
		
		public int GetRefCnt()
		{
			return this.m_refcnt;
		}
		
		public static void InitLock()
		{
			if (m_cs == null)
				m_cs = new gtCriticalSection();
		}
		
		public void EnterLock()
		{
			m_cs.Lock();
		}
		
		public void ExitLock()
		{
			m_cs.Unlock();
		}
		
		public static void StaticLock()
		{
			m_cs.Lock();
		}
		
		public static void StaticUnlock()
		{
			m_cs.Unlock();
		}
	
		public int GetHandle()
		{
			return this.m_handle;
		}
		
		public void SetHandle(int v)
		{
			this.m_handle = v;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSame(gtObject obj)
		{
			bool ret;
			
			// Matches by handle, not by reference, so separate objects given the same handle
			// through SetHandle count as the same; a null argument gives false.
			if (obj != null)
				ret = (this.m_handle == obj.m_handle);
			else
				ret = false;
			
			return ret;
		}
		
		public virtual void Callback(gtObject caller, gtObject param)
		{
		}
		
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
		
		private int m_refcnt;
		private int m_handle;
		private static gtCriticalSection m_cs;
	}

	internal class gtHandle
	{
		public static int CreateNewHandle()
		{
			Module.cy = Module.cy + 1;
			return Module.cy;
		}
	}

	internal class gtCriticalSection
	{
		public gtCriticalSection()
		{
		}
		
		public void Lock()
		{
			// Monitor is re-entrant for one thread, and each Lock needs an Unlock on that same
			// thread.
			Monitor.Enter(this);
		}
		
		public void Unlock()
		{
			Monitor.Exit(this);
		}
		
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}

	internal class gtInterlocked
	{
		public static int Increment(ref int v)
		{
			return Interlocked.Increment(ref v);
		}
		
		public static int Decrement(ref int v)
		{
			return Interlocked.Decrement(ref v);
		}
	}
	
	////////////////////////////////////////////////////////

	internal partial class gtString : gtObject
	{
		public double ToDouble()
		{
			double ret = 0;
			
			if (this.m_pString.Length != 0)
			{
				try
				{
					// A fixed culture (LCID 1033) keeps '.' as the decimal point whatever the
					// machine's locale: "1.5e3" gives 1500, and unparsable text gives 0.
					NumberFormatInfo nfi = new CultureInfo(1033).NumberFormat;
					ret = double.Parse(m_pString, NumberStyles.Float, nfi);
				}
				catch (Exception)
				{
					ret = 0;
				}
			}
			
			return ret;
		}
		
		public short ToShort()
		{
			return (short)ToInt();
		}
		
		public int ToInt()
		{
			int i, ret = 0, chr, len;
			len = Len();
			if (len != 0)
				for (i = 0; i < len; ++i)
				{
					// Only leading ASCII digits count: "123,4" gives 123 and "-5" gives 0. Nothing
					// checks for overflow, so large values wrap.
					chr = (ushort)this.GetChar(i);
					if (chr >= 0x30 && chr <= 0x39)
					{
						ret = chr - 0x30 + (ret * 10);
						continue;
					}
					break;
				}
			return ret;
		}
		
		public short Len()
		{
			return (short)m_pString.Length;
		}
		
		public gtString Mid(short inx, short len)
		{
			gtString ret;

			try
			{
				int star_inx = inx;
				// A zero length means to the end: on "ABCDEFG", Mid(2, 3) gives "CDE" and Mid(2)
				// gives "CDEFG". Out-of-range arguments make Substring throw, and the method
				// returns null.
				if (len != 0)
					ret = new gtString(m_pString.Substring(star_inx, len));
				else
					ret = new gtString(m_pString.Substring(star_inx));
			}
			catch (Exception)
			{
				ret = null;
			}
			return ret;
		}
		
		public gtString Mid(short inx)
		{
			return Mid(inx, 0);
		}
		
		public sbyte GetChar(int inx)
		{
			sbyte ret = 0;
			if (inx < Len() && inx >= 0)
				ret = (sbyte)m_pString[inx];
			return ret;
		}
		
		unsafe public void CopyToArray(sbyte* dest, int len)
		{
			int i;
			int l = m_pString.Length;
			// Copies at most len - 1 characters so the 0 terminator always fits, e.g. "HELLO" with
			// len 4 becomes "HEL". len must be at least 1.
			if (l >= len)
				l = len - 1;
			dest[l] = 0;
			for (i = 0; i < l; i++)
				dest[i] = GetChar(i);
		}
		
		unsafe public sbyte* CharString()
		{
			// Built once and cached with room for a trailing 0, so later calls return the same
			// pointer.
			if (this.m_char_string == null)
			{
				int i, l = Len();
				m_char_string = (sbyte*)Module.@new((uint)l + 1);
				m_char_string[l] = 0;
				for (i = 0; i < l; i++)
					m_char_string[i] = (sbyte)m_pString[i];
			}
			return this.m_char_string;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public bool Compare(gtString v, int len)
		{
			// Case-insensitive over the first len characters only, so "GPGGA" and "gpg" match for
			// len 3.
			return string.Compare(m_pString, 0, v.m_pString, 0, len, true) == 0;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public bool Compare(gtString v)
		{
			return string.Compare(m_pString, v.m_pString, true) == 0;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public bool Compare(sbyte* v, int len)
		{
			return string.Compare(m_pString, 0, new string(v), 0, len, true) == 0;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public bool Compare(sbyte* v)
		{
			return string.Compare(m_pString, new string(v), true) == 0;
		}
		
		public string TString()
		{
			return m_pString;
		}
		
		public string NETGetString()
		{
			return m_pString;
		}
		
		private void m_create(gtString v1, gtString v2, gtString v3)
		{
			string s1, s2, s3;
			
			// A null part counts as empty text, so m_create(a, null, b) yields a's text followed
			// directly by b's.
			if (v1 != null)
				s1 = v1.NETGetString();
			else
				s1 = String.Empty;
			
			if (v2 != null)
				s2 = v2.NETGetString();
			else
				s2 = String.Empty;
			
			if (v3 != null)
				s3 = v3.NETGetString();
			else
				s3 = String.Empty;
			
			this.m_pString = s1 + s2 + s3;
		}
		
		unsafe private void m_create(sbyte* v1, sbyte* v2, sbyte* v3)
		{
			string s1, s2, s3;
			
			if (v1 != null)
				s1 = new string(v1);
			else
				s1 = String.Empty;
			
			if (v2 != null)
				s2 = new string(v2);
			else
				s2 = String.Empty;
			
			if (v3 != null)
				s3 = new string(v3);
			else
				s3 = String.Empty;
			
			this.m_pString = s1 + s2 + s3;
		}
		
		unsafe private void m_init()
		{
			this.m_char_string = (sbyte *)0;
		}
		
		public new void __dtor()
		{
			GC.SuppressFinalize(this);
		}
		
		private string m_pString;
		
		unsafe private sbyte* m_char_string;
	}
}
