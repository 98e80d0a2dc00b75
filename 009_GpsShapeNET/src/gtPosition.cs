/*
 * Wraps a GpsToolsNET Position so that coordinates, datum, grid, zone and altitude can be read and
 * changed through the gtObject-based API. Each public method forwards to the held Position inside
 * a try block. Any exception is passed to m_to_gt_err, which records it as an error through
 * m_set_err, and the method then returns a fallback value of 0, false or null. Methods that take
 * another gtPosition first unwrap it to its Position through GetNetPosition. Results that are
 * objects, such as copies and strings, are wrapped again before they are returned.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using GpsToolsNET;

namespace GpsShapeNET
{
    internal partial class gtPosition : gtObject
    {
        /// <summary>
        /// Every method here works on this one instance, and GetNetPosition hands out the same
        /// instance, so anything that changes it changes what this wrapper reports.
        /// </summary>
        private Position m_pPosition;

        /// <summary>
        /// Returns an independent wrapper around a copy of the position. It returns null both when
        /// the copy comes back null and when copying throws, so callers check the recorded error to
        /// tell the two cases apart.
        /// </summary>
        public gtPosition Copy()
        {
            try
            {
                Position tmp = m_pPosition.Copy();
                return (tmp != null) ? new gtPosition(tmp) : null;
            } 
            catch (Exception e) 
            {
                m_to_gt_err(e);
            }
            return null;
        }   

        // Info: Count of changes        
        public int GetModifiedCount()
        {
            // This call has no try/catch, unlike the other accessors, so an exception here reaches
            // the caller instead of becoming a recorded error.
            return m_pPosition.ModifiedCount;
        }

        // Easting and Northing in the same grid?
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSameGrid(gtPosition pos)
        {
            try
            {
                // A null argument is passed on as a null Position rather than rejected, so the
                // Position method decides what a missing position means.
                Position tmp = (pos != null) ? pos.GetNetPosition() : null;
                return m_pPosition.IsSameGrid(tmp);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            // A false result can mean that the grids differ or that the comparison threw. Only the
            // recorded error tells these apart.
            return false;
        }

        // Latitude and Longitude in the same datum?
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSameDatum(gtPosition pos)
        {
            try
            {
                Position tmp = (pos != null) ? pos.GetNetPosition() : null;
                return m_pPosition.IsSameDatum(tmp);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            // As with IsSameGrid, false covers both a datum mismatch and a failed comparison.
            return false;
        }

        // Sets grid of this to system of input position.
        public void MakeSameGrid (gtPosition pos)
        {
            try 
            {
                Position tmp = (pos != null) ? pos.GetNetPosition() : null;
                // Changes this position, not pos; pos only supplies the target grid.
                m_pPosition.MakeSameGrid(tmp);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        // Sets datum of this to datum of pos.
        public void MakeSameDatum (gtPosition pos)
        {
            try {
                Position tmp = (pos != null) ? pos.GetNetPosition() : null;
                // Only this position's datum changes; pos is read to find the target datum.
                m_pPosition.MakeSameDatum(tmp);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        // Computes distance between this and given position.
        public double Distance(gtPosition pos2, int method)
        {
            try
            {
                Position tmp = (pos2 != null) ? pos2.GetNetPosition() : null;
                return m_pPosition.Distance(tmp, method);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            // A failure returns 0.0, which cannot be told apart from the distance between two
            // identical points without checking the recorded error.
            return 0.0;
        }

        // Computes bearing between this and given position.
        public double BearingDeg(gtPosition pos2, int method)
        {
            // The argument is unwrapped before the try block; GetNetPosition only returns a field,
            // so only the Bearing call needs the handler.
            Position tmp = (pos2 != null) ? pos2.GetNetPosition() : null;
            double rv = 0;

            try
            {
                rv = m_pPosition.Bearing(tmp, method);
            }
            catch (Exception e) 
            {
                m_to_gt_err(e);
            }
            return rv;
        }

        // Moves in direction specified from current location
        public void MoveDeg(double distance, double bearing, int method)
        {
            try
            {
                // Moves this position itself; no new position is returned. Call Copy first if the
                // starting point must be kept.
                m_pPosition.Move(distance, bearing, method);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }
        

        // Reads altitude value in various formats.
        public double GetAltitude (short frm)
        {
            // Starting rv at 0 makes a failed read return 0, which is also a valid altitude.
            double rv = 0;
            try
            {
                rv = m_pPosition.Altitude(frm);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public gtString GetLatitudeString (short frm)
        {
            string rv = null;
            try
            {
                rv = m_pPosition.LatitudeString(frm);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            // A new gtString is built only when the Position returned text. A failure leaves rv
            // null, so the caller gets null.
            return (rv != null) ? new gtString(rv) : null; ;
        }

        public gtString GetLongitudeString (short frm)
        {
            string rv = null;
            try
            {
                rv = m_pPosition.LongitudeString(frm);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return (rv != null) ? new gtString(rv) : null; ;
        }

        public double GetLatitudeRads()
        {
            double rv = 0;
            try
            {
                // Radians and decimal degrees are two views of the same stored latitude. Setting
                // either one through the setters below changes both readings.
                rv = m_pPosition.LatitudeRads;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public double GetLongitudeRads()
        {
            double rv = 0;
            try
            {
                rv = m_pPosition.LongitudeRads;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public void SetLatitudeRads(double v)
        {
            try
            {
                m_pPosition.LatitudeRads = v;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public void SetLongitudeRads(double v)
        {
            try {
                m_pPosition.LongitudeRads = v;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public double GetLatitudeDecDeg()
        {
            double rv = 0;
            try
            {
                rv = m_pPosition.Latitude;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public double GetLongitudeDecDeg()
        {
            double rv = 0;
            try
            {
                rv = m_pPosition.Longitude;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public void SetLatitudeDecDeg(double v)
        {
            try
            {
                m_pPosition.Latitude = v;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public void SetLongitudeDecDeg(double v)
        {
            try
            {
                m_pPosition.Longitude = v;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public void SetLatitudeDMS(double degrees, double minutes, double seconds, gtString hemi)
        {
            // The hemisphere text is unwrapped outside the try block, so only the Position call is
            // covered by the error handler. A null hemi is passed on as null.
            string str = (hemi != null) ? hemi.NETGetString() : null;
            try
            {
                m_pPosition.SetLatitudeDMS(degrees, minutes, seconds, str);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }   
        }

        public void SetLongitudeDMS(double degrees, double minutes, double seconds, gtString hemi)
        {
            string str = (hemi != null) ? hemi.NETGetString() : null;
            try
            {
                m_pPosition.SetLongitudeDMS(degrees, minutes, seconds, str);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public void SetAltitude(double alt, short frm)
        {
            try
            {
                // frm is passed through as it is. Its meaning, like the format codes of
                // GetAltitude, belongs to Position.
                m_pPosition.SetAltitude(alt, frm);
            }
            catch (Exception e){
                m_to_gt_err(e);
            }   
        }

        public void SetDatum(short datum_inx)
        {
            try
            {
                // A C# cast from short to an enum does not check the range, so any short value
                // reaches the Datum setter, and only that setter can reject it.
                m_pPosition.Datum = (Datum)datum_inx;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public short GetDatum()
        {
            short rv = 0;
            try
            {
                // A failed read returns 0, which is also a value the Datum cast can produce, so
                // check the recorded error.
                rv = (short)m_pPosition.Datum;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public double GetEasting()
        {
            double rv = 0;
            try
            {
                rv = m_pPosition.Easting;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public double GetNorthing()
        {
            double rv = 0;
            try
            {
                rv = m_pPosition.Northing;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        public void SetEasting(double v)
        {
            try
            {
                m_pPosition.Easting = v;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public void SetNorthing(double v)
        {
            try
            {
                m_pPosition.Northing = v;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }     

        public void SetZoneStr(gtString zone_str)
        {
            string str = (zone_str != null) ? zone_str.NETGetString() : null;
            try
            {
                // A null zone_str is passed on as a null zone. Validation is left to the Zone
                // setter.
                m_pPosition.Zone = str;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public gtString GetZoneStr()
        {
            string rv = null;
            try
            {
                rv = m_pPosition.Zone;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            // Null is returned both when the zone is null and when reading it throws.
            return (rv != null) ? new gtString(rv) : null;
        }

        public void SetGrid(Int16 grid_inx)
        {
            try
            {
                // Like SetDatum, the cast to Grid does not validate the index, so out-of-range
                // values reach the setter unchanged.
                m_pPosition.Grid = (Grid)grid_inx;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
        }

        public Int16 GetGrid()
        {
            Int16 rv = 0;
            try
            {
                // A failed read returns 0, which is also a value the Grid cast can produce.
                rv = (Int16)m_pPosition.Grid;
            }
            catch (Exception e){
                m_to_gt_err(e);
            }
            return rv;
        }

        /// <summary>
        /// Returns the wrapped instance itself. The comparison, distance and bearing methods use
        /// this to reach the other position's Position.
        /// </summary>
        public Position GetNetPosition()
        {
            return m_pPosition;
        }

        /// <summary>
        /// Every catch block in this class routes here, so all failures share error code 10005 and
        /// differ only in the message text taken from the exception.
        /// </summary>
        private unsafe void m_to_gt_err(Exception ex)
        {
            gtString msg = new gtString(ex.Message);
            m_set_err(10005, msg.CharString());
        }
    };

   // end of gtPosition
}
