/*
 * Holds one speed, heading and magnetic variation reading, filled from a parsed NMEA sentence or
 * through its setters. The constructor copies values from an RMC or VTG helper object and then
 * releases it. Every accessor clears any earlier error first, so the error state reflects only the
 * latest call.
 */
using System;

namespace GpsToolsNET
{
class gtMovement : gtObject
{
/// <summary>
/// Speed in knots, heading and variation from an RMC or VTG sentence; any other sentence leaves the
/// movement invalid.
/// </summary>
public gtMovement( gtNmeaSentence sentence )
{
	// Defaults are set before the command check, so a null or unsupported sentence yields zeros
	// and m_valid false.
	m_init();
	if (sentence != null && sentence.GetCmd() == 1)
	{
		gtNmeaRMC rmc = new gtNmeaRMC(sentence, 1);
		m_ground_speed = rmc.GetGroundSpeed(0);
		m_heading = rmc.GetHeading();
		m_magnetic_variation = rmc.GetMagneticVariation();
		m_valid = rmc.GetValid();
		// The helper is destroyed only when its reference count drops to zero.
		if (rmc.ReleaseObject() == 0) rmc.__dtor();
	}
	else if (sentence != null && sentence.GetCmd() == 6)
	{
		gtNmeaVTG vtg = new gtNmeaVTG(sentence);
		m_ground_speed = vtg.GetGroundSpeed(0);
		m_heading = vtg.GetHeading();
		m_magnetic_variation = vtg.GetMagneticVariation();
		m_valid = vtg.GetValid();
		if (vtg.ReleaseObject() == 0) vtg.__dtor();
	}
}


   // Fields
	double	m_ground_speed;
	double	m_heading;
	double	m_magnetic_variation;
	bool	m_valid;

   // Methods
public double GetGroundSpeed( short frm )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	/*
	 * Convert speed to own unit from `frm'.
	 */
	double speed = 0.0;
	// For a stored speed of 10: frm 0 returns 10, frm 1 returns 5.1444341959472, frm 2 returns
	// 18.5199631054099 and frm 3 returns 11.507771555.
	switch (frm)
	{
		case 0:
			speed = m_ground_speed;
			break;

		case 1:
			speed = m_ground_speed * 0.51444341959472;
			break;

		case 2:
			speed = m_ground_speed * 1.85199631054099;
			break;

		case 3:
			speed = m_ground_speed * 1.1507771555;
			break;

		// An unknown unit leaves speed at 0.0, so callers must check the error rather than the
		// value.
		default:
			m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
			break;
	}

	return speed;
}


public double GetHeading(  )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_heading;
}



public double GetMagneticVariation(  )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_magnetic_variation;
}
public bool GetValid(  )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	return m_valid;
}



public void SetVelocity( double east, double north, double up )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}

}
public void SetGroundSpeed( double v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_ground_speed = v;
}


public void SetHeading( double v )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}
	m_heading = v;
}



public void SetMagneticVariation( double v )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	m_magnetic_variation = v;
}
public void SetValid( bool v )
{

	if (m_err_num != 0)
	{
		m_clear_err0();
	}
	m_valid = v;
}


public void GetSentence( gtNmeaSentence sentence )
{
	if (m_err_num != 0)
	{
		m_clear_err0();
	}

	if (sentence != null)
	{
		switch(sentence.GetCmd())
		{
			case 1:
				break;
			default:
				break;
		}
	}
}


private void m_init(  )
{

	m_heading = 0.0;
	m_magnetic_variation = 0.0;
	m_valid = false;
	m_ground_speed = 0.0;
}


/// <summary>
/// Only suppresses finalization; the fields hold plain values with nothing to release.
/// </summary>
public void __dtor()
{
	System.GC.SuppressFinalize(this);
}
}
}
