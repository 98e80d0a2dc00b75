namespace GpsToolsNET;

public partial class CustomGrid
{
    /// <summary>
    /// Each property is a thin pass-through followed by m_check_error. Enum values are converted to
    /// and from the inner integer indexes by a plain cast.
    /// </summary>
    private gtCustomGrid m_pCustomGrid;

    internal CustomGrid(gtCustomGrid customGrid)
    {
        m_pCustomGrid = customGrid;
    }

    public CustomGrid()
    {
        m_pCustomGrid = new gtCustomGrid();
    }

    public Datum Datum
    {
        get
        {
            var result = m_pCustomGrid.GetDatumInx();
            m_check_error();
            return (Datum)result;
        }
        set
        {
            // Narrowed to short, so a Datum value outside the short range would wrap around.
            m_pCustomGrid.SetDatumInx((short)value);
            m_check_error();
        }
    }

    public CustomDatum? CustomDatum
    {
        get
        {
            var temp = m_pCustomGrid.GetCustomDatum();
            m_check_error();
            // A new wrapper is made on every get. Two reads give objects that are different
            // references but share the same inner datum.
            var result = temp is not null ? new CustomDatum(temp) : null;
            return result;
        }
        set
        {
            // Null is passed through as null, which clears the grid's custom datum.
            var temp = value?.GetGtCustomDatum();
            m_pCustomGrid.SetCustomDatum(temp);
            m_check_error();
        }
    }

    public Algorithm Algorithm
    {
        get
        {
            var result = m_pCustomGrid.GetAlgorithm();
            m_check_error();
            return (Algorithm)result;
        }
        set
        {
            m_pCustomGrid.SetAlgorithm((int)value);
            m_check_error();
        }
    }

    public double FalseEasting
    {
        get
        {
            var result = m_pCustomGrid.GetFalseEasting();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomGrid.SetFalseEasting(value);
            m_check_error();
        }
    }

    public double FalseNorthing
    {
        get
        {
            var result = m_pCustomGrid.GetFalseNorthing();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomGrid.SetFalseNorthing(value);
            m_check_error();
        }
    }

    /// <summary>
    /// Angles are in decimal degrees, as the names of the inner accessors say.
    /// </summary>
    public double LongitudeOfOrigin
    {
        get
        {
            var result = m_pCustomGrid.GetLongitudeOfOriginDecDeg();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomGrid.SetLongitudeOfOriginDecDeg(value);
            m_check_error();
        }
    }

    public double LatitudeOfOrigin
    {
        get
        {
            var result = m_pCustomGrid.GetLatitudeOfOriginDecDeg();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomGrid.SetLatitudeOfOriginDecDeg(value);
            m_check_error();
        }
    }

    public double ScaleFactor
    {
        get
        {
            var result = m_pCustomGrid.GetScaleFactor();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomGrid.SetScaleFactor(value);
            m_check_error();
        }
    }

    public double LatitudeSP1
    {
        get
        {
            var result = m_pCustomGrid.GetLatitudeSP1DecDeg();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomGrid.SetLatitudeSP1DecDeg(value);
            m_check_error();
        }
    }

    public double LatitudeSP2
    {
        get
        {
            var result = m_pCustomGrid.GetLatitudeSP2DecDeg();
            m_check_error();
            return result;
        }
        set
        {
            m_pCustomGrid.SetLatitudeSP2DecDeg(value);
            m_check_error();
        }
    }

    internal gtCustomGrid GetGtCustomGrid() => m_pCustomGrid;
}
