/*
 * Public geographic position that hands most reads and writes to a wrapped gtPosition and then
 * calls m_check_error. Coordinates can be read or set as decimal degrees, radians,
 * degrees-minutes-seconds, or northing and easting with a zone, alongside datum and grid
 * selectors. Distance, Bearing and Move accept the method as an enum or an int. Methods that take
 * a second Position unwrap its internal gtPosition through GetGtPosition and pass null when that
 * Position is null.
 */
using System.Runtime.InteropServices;


namespace GpsToolsNET
{
	public partial class Position
	{
		//Datas.
		private gtPosition m_gtPosition;
		

		//Constructors
		internal Position(gtPosition gtPosition)
		{
			m_gtPosition = gtPosition;
		}

		/// <summary>
		/// Deep copy: the source's internal gtPosition is copied, so later changes to either object
		/// do not reach the other. A null objPosition throws NullReferenceException.
		/// </summary>
		public Position(Position objPosition)
		{
			gtPosition gtNewPosition = (gtPosition) objPosition.GetGtPosition();		
			m_gtPosition = gtNewPosition.Copy();
		}

		public Position()
		{
			m_gtPosition = new gtPosition(false);
		}
		
		//Methods
		public void LatitudeDMS(out short Degrees, out short Minutes, out double Seconds, out string Hemisphere)
		{
			gtString tmpgtString = null;
			// Out parameters start unassigned, and C# requires ref arguments to be definitely
			// assigned, so they are zeroed before being passed by ref to GetLatitudeDMS.
			Degrees = 0;
			Minutes = 0;
			Seconds = 0;
			m_gtPosition.GetLatitudeDMS(ref Degrees, ref Minutes, ref Seconds, ref tmpgtString);
			Hemisphere = tmpgtString.NETGetString();
			m_check_error();
		}

		public void LongitudeDMS(out short Degrees, out short Minutes, out double Seconds, out string Hemisphere)
		{
			// Zeroed for the same reason as in LatitudeDMS.
			gtString tmpgtString = null;
			Degrees = 0;
			Minutes = 0;
			Seconds = 0;
			m_gtPosition.GetLongitudeDMS(ref Degrees, ref Minutes, ref Seconds, ref tmpgtString);
			Hemisphere = tmpgtString.NETGetString();
			m_check_error();
		}

		public string LatitudeString(short frm)
		{
			// frm is passed through unchanged to gtPosition, and the returned gtString is turned
			// into a .NET string after the error check.
			gtString tmpgtString = m_gtPosition.GetLatitudeString(frm);
			m_check_error();
			return tmpgtString.NETGetString();
		}

		public string LongitudeString(short frm)
		{
			gtString tmpgtString = m_gtPosition.GetLongitudeString(frm);
			m_check_error();
			return tmpgtString.NETGetString();
		}

		public double Altitude(short frm)
		{
			// frm is passed straight to gtPosition; gtGpsFix copies altitude by reading and
			// writing it with frm 0 and then frm 1.
			double dblAlt = m_gtPosition.GetAltitude(frm);
			m_check_error();
			return dblAlt;
		}

		public void SetLatitudeDMS(double Degrees, double Minutes, double Seconds, string Hemisphere)
		{
			// Degrees and minutes are doubles here, although LatitudeDMS returns them as shorts;
			// the hemisphere is wrapped in a new gtString on each call.
			m_gtPosition.SetLatitudeDMS(Degrees,Minutes,Seconds, new gtString(Hemisphere));
			m_check_error();
		}

		public void SetLongitudeDMS(double Degrees, double Minutes, double Seconds, string Hemisphere)
		{
			m_gtPosition.SetLongitudeDMS(Degrees,Minutes,Seconds, new gtString(Hemisphere));
			m_check_error();
		}

		public void SetAltitude(double Alt, short frm)
		{
			m_gtPosition.SetAltitude(Alt, frm);
			m_check_error();
		}
		
		//Properties
		public double LatitudeRads
		{
			get 
			{
				double dblLatitudeRads = m_gtPosition.GetLatitudeRads();
				m_check_error();
				return dblLatitudeRads;
			}
			set 
			{
				m_gtPosition.SetLatitudeRads(value);
				m_check_error();
			}
		}

		public double LongitudeRads
		{
			get
			{
				double dblLongitudeRads = m_gtPosition.GetLongitudeRads();
				m_check_error();
				return dblLongitudeRads;
			}
			set
			{
				m_gtPosition.SetLongitudeRads(value);
				m_check_error();				
			}
		}

		public double Northing
		{
			get
			{
				double dblNorthing = m_gtPosition.GetNorthing();
				m_check_error();
				return dblNorthing;				
			}
			set
			{
				m_gtPosition.SetNorthing(value);
				m_check_error();				
			}
		}

		public double Easting
		{
			get
			{
				double dblEasting = m_gtPosition.GetEasting();
				m_check_error();
				return dblEasting;				
			}
			set 
			{
				m_gtPosition.SetEasting(value);
				m_check_error();				
			}
		}

		public string Zone
		{
			get 
			{
				gtString tmpgtString = m_gtPosition.GetZoneStr();
				m_check_error();
				return tmpgtString.NETGetString();
			}

			set 
			{
				gtString tmpgtString = new gtString((string) value);
				m_gtPosition.SetZoneStr(tmpgtString);
				m_check_error();				
			}
		}

		public Datum Datum
		{
			get 
			{
				// The short is cast without validation, so a number with no matching Datum member
				// still becomes a Datum value; the setter casts back to short.
				short eDatum = m_gtPosition.GetDatum();
				m_check_error();
				return (Datum) eDatum;
			}
			set 
			{
				m_gtPosition.SetDatum((short) value);
				m_check_error();				
			}
		}

		public Grid Grid
		{
			get 
			{
				// This is the same unchecked short-to-enum cast as in Datum.
				short eGrid = m_gtPosition.GetGrid();
				m_check_error();
				return (Grid) eGrid;				
			}
			set 
			{
				m_gtPosition.SetGrid((short) value);
				m_check_error();				
			}
		}

		public double Latitude
		{
			get 
			{
				double dblLatitude = m_gtPosition.GetLatitudeDecDeg();
				m_check_error();
				return dblLatitude;				
			}
			set 
			{
				m_gtPosition.SetLatitudeDecDeg(value);
				m_check_error();				
			}
		}

		public double Longitude
		{
			get 
			{
				double dblLongitude = m_gtPosition.GetLongitudeDecDeg();
				m_check_error();
				return dblLongitude;				
			}
			set 
			{
				m_gtPosition.SetLongitudeDecDeg(value);
				m_check_error();				
			}
		}

		public Position Copy()
		{
			// A null result from the internal copy gives a null Position rather than a Position
			// that wraps null.
			gtPosition gtReturnedPosition = (gtPosition) m_gtPosition.Copy();
			m_check_error();
			
			Position ReturnPosition;
			
			if (gtReturnedPosition!=null)
				ReturnPosition = new Position(gtReturnedPosition);
			else
				ReturnPosition = null;
				
			return ReturnPosition;
		}

		public double Distance(Position Position2, DistanceMethod Method)
		{
			// The enum is cast to int and handled by the int overload, so both overloads share one
			// path.
			return Distance(Position2, (int) Method);
		}

		public double Distance(Position Position2, int Method)
		{
			gtPosition gtPosition2;

			// A null Position2 becomes a null gtPosition argument instead of throwing here.
			// Bearing, IsSameGrid, IsSameDatum, MakeSameGrid and MakeSameDatum repeat the same
			// unwrapping.
			if (Position2 != null)
				gtPosition2 = Position2.GetGtPosition();
			else
				gtPosition2 = null;

			double dblDistance = m_gtPosition.Distance(gtPosition2, Method);
			m_check_error();
			return dblDistance;
		}

		public double Bearing(Position Position2, int Method)
		{
			gtPosition gtPosition2;

			if (Position2 !=null)
				gtPosition2 = Position2.GetGtPosition();
			else
				gtPosition2 = null;

			double dblBearingDeg = m_gtPosition.BearingDeg(gtPosition2, Method);
			m_check_error();
			return dblBearingDeg;
		}

		public double Bearing(Position Position2, DistanceMethod Method)
		{
			return Bearing(Position2, (int) Method);
		}

		public void Move(double Distance, double Bearing, DistanceMethod Method)
		{
			Move(Distance, Bearing, (int) Method);
		}

		public void Move(double Distance, double Bearing, int Method)
		{
			// Changes this position in place; nothing is returned and no copy is made.
			m_gtPosition.MoveDeg(Distance, Bearing, Method);
			m_check_error();
		}

		public int ModifiedCount
		{
			get 
			{
				return m_gtPosition.GetModifiedCount();
			}
		}

		/// <summary>
		/// MarshalAs U1 marshals the bool as a single byte when the method is called through
		/// interop.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool IsSameGrid(Position Position2)
		{
			gtPosition gtPosition2;

			if (Position2 != null)
				gtPosition2 = Position2.GetGtPosition();
			else
				gtPosition2 = null;

			bool blnReturn = m_gtPosition.IsSameGrid(gtPosition2);
			m_check_error();
			return blnReturn;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool IsSameDatum(Position Position2)
		{		
			gtPosition gtPosition2;

			if (Position2 !=null)
				gtPosition2 = Position2.GetGtPosition();
			else
				gtPosition2 = null;           

			bool blnReturn = m_gtPosition.IsSameDatum(gtPosition2);
			m_check_error();
			return blnReturn;
		}

		public void MakeSameGrid(Position Position2)
		{
			gtPosition gtPosition2;

			if (Position2 !=null)
				gtPosition2 = Position2.GetGtPosition();
			else
				gtPosition2 = null;

			m_gtPosition.MakeSameGrid(gtPosition2);
			m_check_error();
		}

		public void MakeSameDatum(Position Position2)
		{
			gtPosition gtPosition2;
			
			if (Position2 !=null)
				gtPosition2 = Position2.GetGtPosition();
			else
				gtPosition2 = null;
			
			m_gtPosition.MakeSameDatum(gtPosition2);
			m_check_error();
		}

		public CustomDatum CustomDatum
		{
			// Set-only: a null value is forwarded as a null gtCustomDatum, and no getter reads it
			// back.
			set 
			{
				gtCustomDatum gtDatum;
				
				if (value != null)
					gtDatum = value.GetGtCustomDatum();
				else
					gtDatum = null;

				m_gtPosition.SetCustomDatum(gtDatum);
				m_check_error();
			}
		}

		public CustomGrid CustomGrid
		{
			set 
			{
				gtCustomGrid gtGrid;

				if (value != null)
					gtGrid = value.GetGtCustomGrid();
				else
					gtGrid = null;

				m_gtPosition.SetCustomGrid(gtGrid);
				m_check_error();
			}
		}

		/// <summary>
		/// Returns the wrapped instance itself, not a copy, so another Position's Distance or
		/// comparison methods read this object's live state.
		/// </summary>
		internal gtPosition GetGtPosition()
		{
			return m_gtPosition;
		}
	}
}
