using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET;

/// <summary>
/// Holds a plain snapshot of port settings and fix flags. Close resets all fields to zero or false,
/// and it does not free anything.
/// </summary>
internal class gtComStatus : gtObject
{
    public gtComStatus()
    {
    }

    /// <summary>
    /// A copy of v's values; null gives all zero.
    /// </summary>
    public gtComStatus(gtComStatus v)
    {
        if (v != null)
        {
            m_baud_rate = v.m_baud_rate;
            m_com_port = v.m_com_port;
            m_rtcm = v.m_rtcm;
            m_valid_fix = v.m_valid_fix;
            m_valid_nmea = v.m_valid_nmea;
        }
    }

    private int m_baud_rate;

    private short m_com_port;

    private bool m_rtcm;

    private bool m_valid_fix;

    private bool m_valid_nmea;

    public override void Close()
    {
        m_baud_rate = 0;
        m_com_port = 0;
        m_rtcm = false;
        m_valid_fix = false;
        m_valid_nmea = false;
    }

    public int GetBaudRate() => m_baud_rate;

    public void SetBaudRate(int v) => m_baud_rate = v;

    public short GetComPort() => m_com_port;

    public void SetComPort(short v) => m_com_port = v;

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetValidRtcm() => m_rtcm;

    public void SetValidRtcm([MarshalAs(UnmanagedType.U1)] bool v) => m_rtcm = v;

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetValidNmea() => m_valid_nmea;

    public void SetValidNmea([MarshalAs(UnmanagedType.U1)] bool v) => m_valid_nmea = v;

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetValidFix() => m_valid_fix;

    public void SetValidFix([MarshalAs(UnmanagedType.U1)] bool v) => m_valid_fix = v;

    /// <summary>
    /// Only suppresses finalization. The fields need no cleanup.
    /// </summary>
    public void __dtor()
    {
        GC.SuppressFinalize(this);
    }
}
