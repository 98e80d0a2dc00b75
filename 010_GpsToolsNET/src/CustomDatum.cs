namespace GpsToolsNET;

public partial class CustomDatum
{
    /// <summary>
    /// Each property calls m_check_error after the get or set, so an error from the inner object
    /// surfaces straight away as an exception.
    /// </summary>
    private gtCustomDatum m_pCustomDatum;

    /// <summary>
    /// Wraps an existing inner datum without copying it. Changes made through this wrapper show up
    /// in the grid that owns the datum.
    /// </summary>
    internal CustomDatum(gtCustomDatum customDatum)
    {
        m_pCustomDatum = customDatum;
    }

    /// <summary>
    /// Creates a standalone datum. Assign it to CustomGrid.CustomDatum to make a grid use it.
    /// </summary>
    public CustomDatum()
    {
        m_pCustomDatum = new gtCustomDatum();
    }

    public double SemiMajorAxis
    {
        get
        {
            var result = m_pCustomDatum.GetSemiMajorAxis();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetSemiMajorAxis(value);
            m_check_error();
        }
    }

    public double E2
    {
        get
        {
            var result = m_pCustomDatum.GetE2();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetE2(value);
            m_check_error();
        }
    }

    public double DeltaX
    {
        get
        {
            var result = m_pCustomDatum.GetDeltaX();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetDeltaX(value);
            m_check_error();
        }
    }

    public double DeltaY
    {
        get
        {
            var result = m_pCustomDatum.GetDeltaY();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetDeltaY(value);
            m_check_error();
        }
    }

    public double DeltaZ
    {
        get
        {
            var result = m_pCustomDatum.GetDeltaZ();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetDeltaZ(value);
            m_check_error();
        }
    }

    /// <summary>
    /// The value is passed straight to the inner object's Seconds accessors, so RotX, RotY and RotZ
    /// are in seconds and no conversion happens here.
    /// </summary>
    public double RotX
    {
        get
        {
            var result = m_pCustomDatum.GetRotXSeconds();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetRotXSeconds(value);
            m_check_error();
        }
    }

    public double RotY
    {
        get
        {
            var result = m_pCustomDatum.GetRotYSeconds();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetRotYSeconds(value);
            m_check_error();
        }
    }

    public double RotZ
    {
        get
        {
            var result = m_pCustomDatum.GetRotZSeconds();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetRotZSeconds(value);
            m_check_error();
        }
    }

    public double ScaleFactor
    {
        get
        {
            var result = m_pCustomDatum.GetScaleFactor();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomDatum.SetScaleFactor(value);
            m_check_error();
        }
    }

    internal gtCustomDatum GetGtCustomDatum() => m_pCustomDatum;
}
