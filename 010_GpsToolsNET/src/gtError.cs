using System;

namespace GpsToolsNET;

internal partial class gtError
{
    protected int m_err_num;

    /// <summary>
    /// Owned by this object, and it must have come from Module.new, because m_clear_err0 frees it
    /// with Module.delete.
    /// </summary>
    protected unsafe sbyte* m_err_desc;

    public unsafe gtError()
    {
        m_err_desc = null;
        m_err_num = 0;
    }

    public unsafe gtError(int err_num, sbyte* err_desc)
    {
        m_err_desc = null;
        m_err_num = 0;
        m_set_err(err_num, err_desc);
    }

    public int GetErrNum()
    {
        return m_err_num;
    }

    public unsafe sbyte* GetErrDesc()
    {
        return m_err_desc;
    }

    /// <summary>
    /// Sets the pointer back to null after freeing it, so that clearing twice does not delete the
    /// same buffer twice.
    /// </summary>
    protected unsafe void m_clear_err0()
    {
        m_err_num = 0;
        if (m_err_desc != null)
        {
            Module.delete(m_err_desc);
            m_err_desc = null;
        }
    }

    /// <summary>
    /// Replaces any earlier error with err_num and a copy of err_desc.
    /// </summary>
    protected unsafe void m_set_err(int err_num, sbyte* err_desc)
    {
        m_clear_err0();
        m_err_num = err_num;
        if (err_desc != null)
        {
            int len = 0;
            while (err_desc[len] != 0)
                len++;
            m_err_desc = (sbyte*)Module.@new((uint)len + 1);
            for (int i = 0; i <= len; i++)
                m_err_desc[i] = err_desc[i];
        }
    }

    protected unsafe void m_set_err(int err_num, string err_desc)
    {
        IntPtr text = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(err_desc);
        m_set_err(err_num, (sbyte*)text);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(text);
    }

    /// <summary>
    /// Takes over the error of another object, if it has one, and returns its error number.
    /// </summary>
    protected unsafe int m_copy_err(gtError from)
    {
        if (from != null && from.m_err_num != 0)
            m_set_err(from.m_err_num, from.m_err_desc);
        return from != null ? from.m_err_num : 0;
    }

    public void __dtor()
    {
        GC.SuppressFinalize(this);
    }
}
