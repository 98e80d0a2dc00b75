/*
 * Holds one value of a chosen kind (none, string, int, double, data object or bool), with m_type
 * naming which field is meaningful. Each setter first calls Close, which releases any held string
 * or data object and resets the other fields, then stores the new value and its type. Getters
 * return the matching field whatever the type, and the reference-counted ones add a reference that
 * the caller releases. Compare matches the type first and then the value.
 */
namespace GpsToolsNET
{
    class gtVariant : gtObject
    {
        public gtVariant()
        {
            m_init();
        }

        /// <summary>
        /// Each typed constructor runs this() first, so every field starts cleared before the
        /// setter runs.
        /// </summary>
        public gtVariant(int v) : this()
        {
            SetInt(v);
        }

        public gtVariant(gtString v) : this()
        {
            SetString(v);
        }

        public unsafe gtVariant(sbyte* v) : this()
        {
            SetString(v);
        }

        public gtVariant(gtDataObject v) : this()
        {
            SetDataObject(v);
        }

        /// <summary>
        /// Every setter calls this, so a variant that changes type never keeps an old string or
        /// data object. The type is left as none.
        /// </summary>
        public override void Close()
        {
            m_double = 0;
            m_int = 0;

            if (m_string != null)
            {
                if (m_string.ReleaseObject() == 0)
                    m_string.__dtor();

                m_string = null;
            }

            if (m_data != null)
            {
                if (m_data.ReleaseObject() == 0)
                    m_data.__dtor();

                m_data = null;
            }

            m_bool = false;

            m_type = GT_VAR_NONE;
        }

        public bool Compare(gtVariant var)
        {
            if (var != null)
            {
                // Different types never compare equal, not even an int 1 against a double 1.0.
                if (m_type == var.GetType())
                {
                    switch (m_type)
                    {
                        case GT_VAR_NONE:
                            return true;

                        case GT_VAR_STRING:
                            // Strings are compared with gtString.Compare. A null string held here
                            // makes the result false even if the other variant's string is null
                            // too.
                            if (m_string != null)
                                return m_string.Compare(var.m_string);
                            else
                                return false;

                        case GT_VAR_INT:
                            return m_int == var.m_int;

                        case GT_VAR_DOUBLE:
                            return m_double == var.m_double;

                        // Data objects always compare unequal, even when both variants hold the
                        // same object.
                        case GT_VAR_DATA:
                            return false;

                        case GT_VAR_BOOL:
                            return m_bool == var.m_bool;
                    }
                }
            }

            return false;
        }

        public int GetType()
        {
            return m_type;
        }

        public gtString GetString()
        {
            // Adds a reference for the caller, and returns null when no string is held.
            if (m_string != null) m_string.AddReference();
            return m_string;
        }

        public int GetInt()
        {
            // There is no type check: a string variant returns 0 here, the value Close leaves
            // behind.
            return m_int;
        }

        public double GetDouble()
        {
            return m_double;
        }

        public gtDataObject GetDataObject()
        {
            // As with GetString, the caller releases the returned reference.
            if (m_data != null) m_data.AddReference();
            return m_data;
        }

        public bool GetBool()
        {
            return m_bool;
        }


        public unsafe void SetString(sbyte* v)
        {
            this.Close();
            m_type = GT_VAR_STRING;

            if (m_string != null)
            {
                if (m_string.ReleaseObject() == 0)
                    m_string.__dtor();

                m_string = null;
            }

            // The new gtString belongs to this variant and is released by a later Close.
            m_string = new gtString(v);
        }

        public void SetString(gtString v)
        {
            // The new reference is taken before Close releases anything, so passing the string
            // already held does not free it early.
            if (v != null) v.AddReference();
            this.Close();
            m_type = GT_VAR_STRING;

            if (m_string != null)
            {
                if (m_string.ReleaseObject() == 0)
                    m_string.__dtor();

                m_string = null;
            }

            // The reference taken at the top is the one stored here.
            m_string = v;
        }

        public void SetInt(int v)
        {
            // Close runs first, so any previous string or data object is released.
            this.Close();
            m_type = GT_VAR_INT;

            m_int = v;
        }

        public void SetDouble(double v)
        {
            this.Close();
            m_type = GT_VAR_DOUBLE;

            m_double = v;
        }

        public void SetDataObject(gtDataObject v)
        {
            // Referenced before Close, as in SetString.
            if (v != null) v.AddReference();
            this.Close();
            m_type = GT_VAR_DATA;

            if (m_data != null)
            {
                if (m_data.ReleaseObject() == 0)
                    m_data.__dtor();

                m_data = null;
            }

            // Stored with the reference taken at the top, which a later Close releases.
            m_data = v;
        }

        public void SetBool(bool v)
        {
            this.Close();
            m_type = GT_VAR_BOOL;

            m_bool = v;
        }



        public bool IsString()
        {
            return (m_type == GT_VAR_STRING);
        }

        public bool IsInt()
        {
            return (m_type == GT_VAR_INT);
        }

        public bool IsDouble()
        {
            return (m_type == GT_VAR_DOUBLE);
        }

        public bool IsData()
        {
            return (m_type == GT_VAR_DATA);
        }

        public bool IsBool()
        {
            return (m_type == GT_VAR_BOOL);
        }



        /***********************
		*** PRIVATE FUNCTIONS ***
		***********************/

        private void m_init()
        {
            // Resets the fields without releasing anything, because it runs only from the
            // constructor, where nothing is held yet.
            m_string = null;
            m_data = null;

            m_double = 0;
            m_int = 0;
            m_bool = false;

            m_type = GT_VAR_NONE;
        }


        /********************
		*** MEMBER FIELDS ***
		********************/

        private const int GT_VAR_NONE = 0;
        /// <summary>
        /// Type tags kept in m_type.
        /// </summary>
        private const int GT_VAR_STRING = 1;
        private const int GT_VAR_INT = 2;
        private const int GT_VAR_DOUBLE = 3;
        private const int GT_VAR_DATA = 4;
        private const int GT_VAR_BOOL = 5;

        gtString m_string;
        double m_double;
        int m_int;
        gtDataObject m_data;
        bool m_bool;

        int m_type;
    }
}
