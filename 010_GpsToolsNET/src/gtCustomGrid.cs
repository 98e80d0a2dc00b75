/*
 * Holds the parameters of a user-defined grid: a datum index or custom datum, an algorithm number,
 * false easting and northing, origin latitude and longitude, a scale factor and two further
 * latitudes, with angles stored in radians. Every accessor except the DecDeg ones first clears any
 * pending error through m_clear_err0; the DecDeg variants convert and delegate to the Rads
 * accessors. The custom datum is reference counted: GetCustomDatum hands out an added reference
 * that the caller releases, and SetCustomDatum swaps references and sets the datum index to 28,
 * which Compare treats as selecting the custom datum.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	internal partial class gtCustomGrid : gtObject
	{
		/// <summary>
		/// Defaults are datum index 1, algorithm 3 and scale factor 1.0; every other field stays
		/// zero, and no custom datum exists until one is requested.
		/// </summary>
		public gtCustomGrid ()
		{
			m_datum_inx = 1;
			m_algorithm = 3;
			m_scale_factor = 1.0;
		}

		public gtCustomGrid (gtCustomGrid v)
		{
			m_datum_inx = v.m_datum_inx;
			// The custom datum is duplicated through its copy constructor, so the copy and v do
			// not share one reference-counted object.
			m_custom_datum = v.m_custom_datum != null ? new gtCustomDatum (v.m_custom_datum) : null;
			m_algorithm = v.m_algorithm;
			m_false_easting = v.m_false_easting;
			m_false_northing = v.m_false_northing;
			m_longitude_of_origin = v.m_longitude_of_origin;
			m_latitude_of_origin = v.m_latitude_of_origin;
			m_scale_factor = v.m_scale_factor;
			m_latitude_sp1 = v.m_latitude_sp1;
			m_latitude_sp2 = v.m_latitude_sp2;
		}

		/// <summary>
		/// SetDatumInx enforces a range of 1 to 28; the value 28 selects m_custom_datum.
		/// </summary>
		short m_datum_inx;
		gtCustomDatum m_custom_datum;
		int m_algorithm;
	    double m_false_easting;
		double m_false_northing;
		double m_longitude_of_origin;
		double m_latitude_of_origin;
		double m_scale_factor;
		double m_latitude_sp1;
		double m_latitude_sp2;

		/// <summary>
		/// Marshals the result as a one-byte value for native callers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Compare (gtCustomGrid v)
		{
			if (m_err_num != 0)
				m_clear_err0 ();

			bool used = false;

			// Doubles are compared with ==, so values must match exactly, and a NaN field never
			// matches.
			if (v != null && 
				m_algorithm == v.m_algorithm && m_false_easting == v.m_false_easting && 
				m_false_northing == v.m_false_northing && m_longitude_of_origin == v.m_longitude_of_origin && 
				m_latitude_of_origin == v.m_latitude_of_origin && m_scale_factor == v.m_scale_factor && 
				m_latitude_sp1 == v.m_latitude_sp1 && m_latitude_sp2 == v.m_latitude_sp2)
            {
                // With index 28 the result depends only on the custom datums; if this grid has no
                // custom datum, the result stays false.
                if (m_datum_inx == 28)
                {
                    if (m_custom_datum != null)
                    {
                        gtCustomDatum other;

                        // GetCustomDatum creates a datum on v if it had none and adds a reference;
                        // that reference is dropped just below, and the datum is destroyed if the
                        // count reaches zero.
                        other = v.GetCustomDatum();
                        used = m_custom_datum.Compare(other);

                        if (other != null && other.ReleaseObject() == 0)
                            other.__dtor();
                    }
                }
                else
                {
                    used = (m_datum_inx == v.m_datum_inx);
                }
            }

            return used;
		}

		public short GetDatumInx ()        
		{                                         
			if (m_err_num != 0)                   
				m_clear_err0 ();                  
			return m_datum_inx;                   
		}

		public unsafe void SetDatumInx (short v)       
		{                                         
			if (m_err_num != 0)                   
				m_clear_err0 ();                  

			// Out-of-range values set error 10003 and leave the current index unchanged.
			if (v >= 1 && v <= 28)
				m_datum_inx = v;                  
			else                                  
				m_set_err (10003, Module.ERRMSG_UNKNOWN_DATUM);
		}

		public gtCustomDatum GetCustomDatum ()        
		{                                    
			if (m_err_num != 0)                   
				m_clear_err0 ();                     

			// The datum is created on first request, and each call adds a reference, so the caller
			// must release it as Compare does.
			if (m_custom_datum == null)
				m_custom_datum = new gtCustomDatum ();	

			if (m_custom_datum != null)
				m_custom_datum.AddReference ();                  

			return m_custom_datum;
		}

		public void SetCustomDatum (gtCustomDatum v)        
		{                                    
			if (m_err_num != 0)                  
				m_clear_err0 ();                  

			// The new datum gains its reference before the old one is released, so passing the
			// current object back does not drop its count to zero and destroy it.
			if (v != null)                 
				v.AddReference ();                  
			
			if (m_custom_datum != null)
			{
				if (m_custom_datum.ReleaseObject () == 0)
					m_custom_datum.__dtor ();
				
				m_custom_datum = null;
			}

			m_custom_datum = v; 

			// Index 28 is set even when v is null, which leaves no custom datum behind that index.
			m_datum_inx = 28;
		}

		public int GetAlgorithm ()        
		{                                    
			if (m_err_num != 0)                  
				m_clear_err0 ();                  
			return m_algorithm;
		}

		public void SetAlgorithm (int v)        
		{                                    
			if (m_err_num != 0)                   
				m_clear_err0 ();
			// Stored without validation, unlike the datum index.
			m_algorithm = v;                 
		}

		public double GetFalseEasting ()
		{
			if (m_err_num != 0)
				m_clear_err0 ();
			return m_false_easting;
		}

		public double GetFalseNorthing ()
		{
			if (m_err_num != 0)
				m_clear_err0 ();						  
			return m_false_northing;
		}
		public void SetFalseEasting (double v)
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			m_false_easting = v; 
		}
		public void SetFalseNorthing (double v)
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			m_false_northing = v;
		}

		public double GetLongitudeOfOriginRads ()
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			return m_longitude_of_origin;
		}

		public double GetLatitudeOfOriginRads ()
		{
			if (m_err_num != 0)
				m_clear_err0 ();						  
			return m_latitude_of_origin;
		}

		public void SetLongitudeOfOriginRads (double v)
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			
			m_longitude_of_origin = v;
		}
		
		public void SetLatitudeOfOriginRads (double v)
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			
			m_latitude_of_origin = v;
		}

		public double GetLatitudeSP1Rads ()
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			return m_latitude_sp1;
		}

		public double GetLatitudeSP2Rads ()
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			return m_latitude_sp2;
		}

		public void SetLatitudeSP1Rads (double v)
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			m_latitude_sp1 = v;
		}

		public void SetLatitudeSP2Rads (double v)
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			m_latitude_sp2 = v;
		}

		public double GetLongitudeOfOriginDecDeg ()
		{                                    
			// 57.29577951308232 is 180/π; the Rads getter clears any pending error.
			return GetLongitudeOfOriginRads () * 57.29577951308232;
		}

		public double GetLatitudeOfOriginDecDeg ()
		{                                    
			return GetLatitudeOfOriginRads() * 57.29577951308232;
		}

		public void SetLongitudeOfOriginDecDeg (double v)
		{                                    
			// 0.017453292519943295 is π/180, so 90 degrees becomes about 1.5708 radians.
			SetLongitudeOfOriginRads (v * 0.017453292519943295);
		}

		public void SetLatitudeOfOriginDecDeg (double v)
		{                                    
			SetLatitudeOfOriginRads (v * 0.017453292519943295);
		}

		public double GetLatitudeSP1DecDeg ()
		{                                    
			return GetLatitudeSP1Rads() * 57.29577951308232;
		}

		public double GetLatitudeSP2DecDeg ()
		{                                    
			return GetLatitudeSP2Rads () * 57.29577951308232;
		}

		public void SetLatitudeSP1DecDeg (double v)
		{                                    
			SetLatitudeSP1Rads (v * 0.017453292519943295);
		}

		public void SetLatitudeSP2DecDeg (double v)
		{                                    
			SetLatitudeSP2Rads(v * 0.017453292519943295);
		}

		public double GetScaleFactor()
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			return m_scale_factor;
		}

		public void SetScaleFactor (double v)
		{
			if (m_err_num != 0)
				m_clear_err0 (); 
			m_scale_factor = v;
		}

		/// <summary>
		/// Only suppresses finalization; callers invoke it once ReleaseObject returns zero.
		/// </summary>
		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}

}
