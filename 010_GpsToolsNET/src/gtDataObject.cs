/*
 * Holds a private heap copy of a byte block, given either as a raw pointer with a length or as a
 * gtString, and offers byte access with index checks plus a gtString view of the bytes. Both
 * constructors go through m_init_data, which resets every field and then copies the bytes.
 * GetString returns the gtString the object was built from when there is one. Otherwise it builds
 * a copy from the bytes on the first call and caches it. In both cases it adds a reference that
 * the caller must release.
 */
namespace GpsToolsNET
{
    class gtDataObject : gtObject
    {
        public unsafe gtDataObject(sbyte* data, int len)
        {
            // Always copies, so the caller keeps ownership of data and may free it once this
            // returns.
            m_init_data(data, len, true);
        }

        /// <summary>
        /// The bytes of str, which GetString hands back as it is.
        /// </summary>
        public unsafe gtDataObject(gtString str)
        {
            m_init_data(str.CharString(), str.Len(), true);
            // The reference taken here keeps str alive for as long as m_org_str points to it.
            str.AddReference();
            m_org_str = str;
        }

        public unsafe void* GetData()
        {
            return m_data;
        }


        /// <summary>
        /// An index outside 0 to m_len - 1 reads as 0 instead of failing. Bytes come back unsigned,
        /// so a stored -1 reads as 255.
        /// </summary>
        public unsafe int GetByte(int index)
        {
            if ((index >= 0) && (index < m_len))
                return ((byte*)m_data)[index];
            else
                return 0;
        }

        /// <summary>
        /// Writes out of range are ignored, and only the low 8 bits of data are stored.
        /// </summary>
        public unsafe void SetByte(int index, int data)
        {
            if ((index >= 0) && (index < m_len))
                ((sbyte*)m_data)[index] = (sbyte)data;
        }

        public int GetLen()
        {
            return m_len;
        }

        public int GetLength()
        {
            return m_len;
        }

        public unsafe gtString GetString()
        {
            if (m_org_str != null)
            {
                if (m_org_str != null) m_org_str.AddReference();
                return m_org_str;
            }

            // The copy is built once and reused, so changes made later with SetByte do not show in
            // a string already cached.
            if (m_copy_str == null)
                m_copy_str = new gtString((sbyte*)m_data, m_len);

            if (m_copy_str != null) m_copy_str.AddReference();
            return m_copy_str;
        }



        /***********************
		*** PRIVATE FUNCTIONS ***
		***********************/

        private unsafe void m_init()
        {
            this.m_data = null;
            this.m_len = 0;

            this.m_org_str = null;
            this.m_copy_str = null;
        }

        private unsafe void m_init_data(void* data, int len, bool copy_data)
        {
            this.m_init();

            // A null pointer or a length of 0 or less leaves the object empty, with m_data null
            // and m_len 0.
            if ((data != null) && (len > 0))
            {
                int i;

                this.m_len = len;
                if (copy_data)
                {
                    sbyte* buf, org_buf;

                    org_buf = (sbyte*)Module.@new((uint)(len));
                    this.m_data = org_buf;
                        
                    buf = (sbyte*)this.m_data;
                    for (i = 0; i < this.m_len; i++)
                    {
                        *buf = ((sbyte*)data)[i];
                        buf++;
                    }
                }
                else
                {
                    this.m_data = data;
                }
            }
        }


        /********************
		*** MEMBER FIELDS ***
		********************/

        private unsafe void* m_data;
        private int m_len;

        private gtString m_org_str;
        private gtString m_copy_str;
    }
}
