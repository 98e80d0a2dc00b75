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

    public void __dtor()
    {
        GC.SuppressFinalize(this);
    }
}
