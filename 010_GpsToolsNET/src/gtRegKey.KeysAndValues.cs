/*
 * Wraps a registry key so callers see subkeys, values and name lists through the library's own
 * string, variant and list types. Most methods first clear any error left by an earlier call, so
 * the error state afterwards describes only the latest call. The subkey and delete methods catch
 * registry exceptions and record them with m_set_err, returning null where a key was expected.
 * GetValue, SetValue and the name lists call the registry directly.
 */
using Microsoft.Win32;

namespace GpsToolsNET
{
    partial class gtRegKey
    {
        public gtRegKey(RegistryKey hkey)
        {
            m_hkey = hkey;
        }

        /// <summary>
        /// Null, with the error set, when the subkey can't be opened; the caller releases the key.
        /// </summary>
        public gtRegKey OpenSubKey(gtString key_name, bool read_only)
        {
            if (m_err_num != 0)
                m_clear_err0();
            RegistryKey key = null;
            try
            {
                // The key is opened writable exactly when read_only is false; any exception leaves
                // key null, so it is reported below like a missing subkey.
                key = m_hkey.OpenSubKey(key_name.TString(), !read_only);
            }
            catch (System.Exception)
            {
            }
            if (key == null)
                m_set_err(GTERR_INVALID_ARGUMENT, Module.ERRMSG_INVALID_ARGUMENT);
            // The new wrapper holds the opened RegistryKey; a failed open gives null rather than a
            // wrapper around nothing.
            return key != null ? new gtRegKey(key) : null;
        }

        public gtRegKey CreateSubKey(gtString key_name)
        {
            if (m_err_num != 0)
                m_clear_err0();
            try
            {
                // CreateSubKey opens the subkey when it already exists, so calling this twice with
                // one name still returns a usable key.
                return new gtRegKey(m_hkey.CreateSubKey(key_name.TString()));
            }
            catch (System.Exception e)
            {
                m_set_err(GTERR_INVALID_ARGUMENT, e.Message);
                return null;
            }
        }

        public void DeleteSubKey(gtString key_name)
        {
            if (m_err_num != 0)
                m_clear_err0();
            try
            {
                m_hkey.DeleteSubKey(key_name.TString());
            }
            catch (System.Exception e)
            {
                m_set_err(GTERR_INVALID_ARGUMENT, e.Message);
            }
        }

        public void DeleteSubKeyTree(gtString key_name)
        {
            if (m_err_num != 0)
                m_clear_err0();
            try
            {
                m_hkey.DeleteSubKeyTree(key_name.TString());
            }
            catch (System.Exception e)
            {
                m_set_err(GTERR_INVALID_ARGUMENT, e.Message);
            }
        }

        public void DeleteValue(gtString value_name)
        {
            if (m_err_num != 0)
                m_clear_err0();
            try
            {
                m_hkey.DeleteValue(value_name.TString());
            }
            catch (System.Exception e)
            {
                m_set_err(GTERR_INVALID_ARGUMENT, e.Message);
            }
        }

        /// <summary>
        /// An int or a string value as a variant; null when there is no such value.
        /// </summary>
        public gtVariant GetValue(gtString value_name)
        {
            if (m_err_num != 0)
                m_clear_err0();
            object v = m_hkey.GetValue(value_name.TString());
            // Registry values of other kinds, such as binary, multi-string or 64-bit values, come
            // back as null, exactly like a missing value.
            return v is int || v is string ? Module.ToVariant(v) : null;
        }

        public void SetValue(gtString value_name, gtVariant value)
        {
            if (m_err_num != 0)
                m_clear_err0();
            if (value_name != null && value != null)
                m_hkey.SetValue(value_name.TString(), Module.FromVariant(value) ?? "");
            else
                m_set_err(GTERR_INVALID_ARGUMENT, Module.ERRMSG_INVALID_ARGUMENT);
        }

        public gtLinkedList GetValueNames()
        {
            return m_names(m_hkey.GetValueNames());
        }

        public gtLinkedList GetSubKeyNames()
        {
            return m_names(m_hkey.GetSubKeyNames());
        }

        /// <summary>
        /// Each name becomes a gtString in list order; the local reference is released after
        /// Insert, and the string is destroyed only if no reference is left.
        /// </summary>
        private static gtLinkedList m_names(string[] names)
        {
            gtLinkedList list = new gtLinkedList();
            foreach (string name in names)
            {
                gtString str = new gtString(name);
                list.Insert(str);
                if (str.ReleaseObject() == 0)
                    str.__dtor();
            }
            return list;
        }
    }
}
