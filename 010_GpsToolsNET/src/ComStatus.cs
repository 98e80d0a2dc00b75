using System.Runtime.InteropServices;

namespace GpsToolsNET;

public partial class ComStatus
{
    private gtComStatus m_pComStatus;

    /// <summary>
    /// Every getter reads the value first and then runs m_check_err, so an error that is pending is
    /// raised before the value is returned.
    /// </summary>
    public bool ValidNmea
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            var result = m_pComStatus.GetValidNmea();
            m_check_err();
            return result;
        }
    }

    public short ComPort
    {
        get
        {
            var result = m_pComStatus.GetComPort();
            m_check_err();
            return result;
        }
    }

    public int BaudRate
    {
        get
        {
            var result = m_pComStatus.GetBaudRate();
            m_check_err();
            return result;
        }
    }

    public bool ValidFix
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            var result = m_pComStatus.GetValidFix();
            m_check_err();
            return result;
        }
    }

    internal ComStatus(gtComStatus comStatus)
    {
        m_pComStatus = comStatus;
    }
}
