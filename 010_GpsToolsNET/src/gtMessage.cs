/*
 * Holds a message ID plus reference-counted source and parameter objects. Getters add a reference
 * that the caller must release; setters take a reference to the new object and release the old
 * one; Close releases both.
 */
namespace GpsToolsNET
{
	unsafe class gtMessage : gtObject
	{
		private gtObject m_source;
		private gtObject m_param;
		private int m_message_id;

		public override void Close()
		{
			if (this.m_source!=null) { if (this.m_source.ReleaseObject()==0) { this.m_source.__dtor(); } this.m_source = null; }
			if (this.m_param!=null) { if (this.m_param.ReleaseObject()==0) { this.m_param.__dtor(); } this.m_param = null; }
		}

		public gtObject GetSource()
		{
			if (this.m_source!=null) { this.m_source.AddReference(); } return this.m_source;
		}

		public void SetSource(gtObject v)
		{
			if (v!=null) { v.AddReference(); }
			// Adding the new reference before releasing the old one keeps the object alive when v
			// is already the current source.
			if (this.m_source!=null) { if (this.m_source.ReleaseObject()==0) { this.m_source.__dtor(); } this.m_source = null; } this.m_source = v;
		}

		public gtObject GetParam()
		{
			if (this.m_param!=null) { this.m_param.AddReference(); } return this.m_param;
		}

		public void SetParam(gtObject v)
		{
			if (v!=null) { v.AddReference(); }
			if (this.m_param!=null) { if (this.m_param.ReleaseObject()==0) { this.m_param.__dtor(); } this.m_param = null; } this.m_param = v;
		}

		public int GetMessageID() { return this.m_message_id; }

		public void SetMessageID(int v) { this.m_message_id = v; }
	} // gtMessage
} // GpsToolsNET
