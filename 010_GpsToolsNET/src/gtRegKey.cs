/*
 * Adds to gtRegKey, a wrapper over a .NET RegistryKey held in m_hkey, overloads that take a char
 * pointer, plus attach, detach and copy operations. Each pointer overload wraps the name in a
 * temporary gtString, calls the gtString overload of the same method, and then releases the
 * temporary. Close, the SetValue overloads and CopyKey first clear any earlier error through
 * m_clear_err0, and they record failures with m_set_err or m_copy_err. CopyKey reads the values,
 * and optionally the subkeys, of another gtRegKey and writes them here, recursing for nested keys.
 */
namespace GpsToolsNET
{
    partial class gtRegKey : gtObject
    {
        /// <summary>
        /// Closes the underlying key but keeps the reference in m_hkey. A key already taken with
        /// Detach is not closed.
        /// </summary>
        public override void Close()
        {
            if (m_err_num != 0)
                m_clear_err0();

            if (m_hkey != null)
                m_hkey.Close();
        }


        /// <summary>
        /// Hands the key to the caller without closing it. This wrapper then holds nothing, so its
        /// own Close no longer affects that key.
        /// </summary>
        public Microsoft.Win32.RegistryKey Detach()
        {
            Microsoft.Win32.RegistryKey key;

            key = m_hkey;

            m_hkey = null;

            return key;
        }

        public void Attach(Microsoft.Win32.RegistryKey hkey)
        {
            // Any key held before is closed first, so attaching a new one does not leave the old
            // one open.
            this.Close();

            this.m_hkey = hkey;
        }

        public unsafe gtRegKey CreateSubKey(sbyte* key_name)
        {
            gtString str = new gtString(key_name);

            gtRegKey key = CreateSubKey(str);

            // The temporary name is destroyed here if no other reference to it remains.
            if (str != null && str.ReleaseObject() == 0)
                str.__dtor();

            return key;
        }

        public unsafe void DeleteSubKey(sbyte* key_name)
        {
            gtString str = new gtString(key_name);

            DeleteSubKey(str);

            if (str != null && str.ReleaseObject() == 0)
                str.__dtor();
        }

        public unsafe void DeleteSubKeyTree(sbyte* key_name)
        {
            gtString str = new gtString(key_name);

            DeleteSubKeyTree(str);

            if (str != null && str.ReleaseObject() == 0)
                str.__dtor();
        }

        public unsafe void DeleteValue(sbyte* value_name)
        {
            gtString str = new gtString(value_name);

            DeleteValue(str);

            if (str != null && str.ReleaseObject() == 0)
                str.__dtor();
        }

        public unsafe gtVariant GetValue(sbyte* value_name)
        {
            gtString str = new gtString(value_name);

            gtVariant var = GetValue(str);

            if (str != null && str.ReleaseObject() == 0)
                str.__dtor();


            return var;
        }

        public gtRegKey OpenSubKey(gtString key_name)
        {
            // Without a flag, the key is opened with read_only set to false.
            return this.OpenSubKey(key_name, false);
        }

        public unsafe gtRegKey OpenSubKey(sbyte* key_name, bool read_only)
        {
            gtString str = new gtString(key_name);

            gtRegKey key = this.OpenSubKey(str, read_only);

            if (str != null && str.ReleaseObject() == 0)
                str.__dtor();

            return key;
        }

        public unsafe gtRegKey OpenSubKey(sbyte* key_name)
        {
            return this.OpenSubKey(key_name, false);
        }

        public unsafe void SetValue(sbyte* value_name, gtDataObject value)
        {
            if (m_err_num != 0)
                m_clear_err0();

            // A null name or value sets an invalid-argument error and writes nothing. The int
            // overload further down checks only the name.
            if ((value_name != null) && (value != null))
            {
                gtString str;
                gtVariant var;

                str = new gtString(value_name);
                // The variant takes its own reference to value, so releasing var here does not
                // free the caller's object.
                var = new gtVariant(value);
                this.SetValue(str, var);

                if (str != null && str.ReleaseObject() == 0)
                    str.__dtor();

                if (var != null && var.ReleaseObject() == 0)
                    var.__dtor();
            }
            else
                m_set_err(GTERR_INVALID_ARGUMENT, Module.ERRMSG_INVALID_ARGUMENT);
        }

        public unsafe void SetValue(sbyte* value_name, sbyte* value)
        {
            if (m_err_num != 0)
                m_clear_err0();

            if ((value_name != null) && (value != null))
            {
                gtString str;
                gtVariant var;

                str = new gtString(value_name);
                var = new gtVariant(value);
                this.SetValue(str, var);

                if (str != null && str.ReleaseObject() == 0)
                    str.__dtor();

                if (var != null && var.ReleaseObject() == 0)
                    var.__dtor();
            }
            else
                m_set_err(GTERR_INVALID_ARGUMENT, Module.ERRMSG_INVALID_ARGUMENT);
        }

        public unsafe void SetValue(sbyte* value_name, gtString value)
        {
            if (m_err_num != 0)
                m_clear_err0();

            if ((value_name != null) && (value != null))
            {
                gtString str;
                gtVariant var;

                str = new gtString(value_name);
                // As with the data object, the variant holds its own reference to value.
                var = new gtVariant(value);
                this.SetValue(str, var);

                if (str != null && str.ReleaseObject() == 0)
                    str.__dtor();

                if (var != null && var.ReleaseObject() == 0)
                    var.__dtor();
            }
            else
                m_set_err(GTERR_INVALID_ARGUMENT, Module.ERRMSG_INVALID_ARGUMENT);
        }

        public unsafe void SetValue(sbyte* value_name, int value)
        {
            if (m_err_num != 0)
                m_clear_err0();

            if (value_name != null)
            {
                gtString str = new gtString(value_name);
                gtVariant var = new gtVariant(value);
                this.SetValue(str, var);

                if (str != null && str.ReleaseObject() == 0)
                    str.__dtor();

                if (var != null && var.ReleaseObject() == 0)
                    var.__dtor();
            }
            else
                m_set_err(GTERR_INVALID_ARGUMENT, Module.ERRMSG_INVALID_ARGUMENT);
        }

        public void CopyKey(gtRegKey src_key, bool recursive)
        {
            if (m_err_num != 0)
                m_clear_err0();

            // A null source sets an invalid-argument error and copies nothing.
            if (src_key == null)
            {
                m_set_err(GTERR_INVALID_ARGUMENT, Module.ERRMSG_INVALID_ARGUMENT);
                return;
            }


            /* Copy values */
            gtLinkedList reg_names = src_key.GetValueNames();
            // A null name list means the source failed, and its error is copied here through
            // m_copy_err.
            if (reg_names != null)
            {
                gtString node;

                node = (gtString)reg_names.First();
                if (node != null)
                {
                    do
                    {
                        // Each value is read by name and written under the same name. Both the
                        // variant and the name are released before the loop moves on.
                        gtVariant reg_value = src_key.GetValue(node);
                        this.SetValue(node, reg_value);

                        if (reg_value != null && reg_value.ReleaseObject() == 0)
                            reg_value.__dtor();

                        if (node != null && node.ReleaseObject() == 0)
                            node.__dtor();

                        // The loop ends when Next returns null.
                        node = (gtString)reg_names.Next();

                    } while (node != null);
                }

                if (reg_names.ReleaseObject() == 0)
                    reg_names.__dtor();
                reg_names = null;
            }
            else
            {
                m_copy_err(src_key);
            }

            // Subkeys are copied only when asked for, and only if m_err_num is still 0 after the
            // value pass.
            if (m_err_num == 0 && recursive)
            {
                /* Copy recursibly subkeys */
                reg_names = src_key.GetSubKeyNames();
                if (reg_names != null)
                {
                    gtString node;

                    node = (gtString)reg_names.First();
                    if (node != null)
                    {
                        do
                        {
                            // If the source subkey cannot be opened it is null, and the nested
                            // CopyKey only records an invalid-argument error on dst_subkey.
                            gtRegKey src_subkey = src_key.OpenSubKey(node); 
                            gtRegKey dst_subkey = CreateSubKey(node);

                            // Passing recursive on makes the copy reach every level below.
                            if (dst_subkey != null)
                                dst_subkey.CopyKey(src_subkey, recursive);

                            if (src_subkey != null && src_subkey.ReleaseObject() == 0)
                                src_subkey.__dtor();

                            if (dst_subkey != null && dst_subkey.ReleaseObject() == 0)
                                dst_subkey.__dtor();

                            if (node != null && node.ReleaseObject() == 0)
                                node.__dtor();

                            node = (gtString)reg_names.Next();

                        } while (node != null);
                    }
                }
                else
                    m_copy_err(src_key);

                if (reg_names != null && reg_names.ReleaseObject() == 0)
                    reg_names.__dtor();
                reg_names = null;
            }
        }

        /// <summary>
        /// Copies the values only, without subkeys.
        /// </summary>
        public void CopyKey(gtRegKey src_key)
        {
            this.CopyKey(src_key, false);
        }


        /********************
		*** MEMBER FIELDS ***
		********************/

        private const short GTERR_INVALID_ARGUMENT = 10003;

        /// <summary>
        /// The wrapped key. It is null after Detach and stays null until Attach sets another.
        /// </summary>
        private Microsoft.Win32.RegistryKey m_hkey;
    }
}
