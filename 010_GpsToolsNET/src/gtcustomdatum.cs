/*
 * Holds the nine values of a user-defined datum: ellipsoid size and shape, a shift, a rotation
 * kept in radians, and a scale. Every accessor first calls m_clear_err0 when m_err_num is nonzero.
 * The seconds accessors convert to and from the stored radians with one shared factor.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
	internal class gtCustomDatum : gtObject
	{
		/// <summary>
		/// Starts as WGS 84 with no shift.
		/// </summary>
		public gtCustomDatum()
		{
			// The shifts, rotations and scale keep their default of 0.
			m_semi_major_axis = 6378137.0;
			m_e2 = 0.0066943799901413165;
		}

		/// <summary>
		/// The base constructor still runs, so the copy gets a new handle of its own and a
		/// reference count of one. Only the nine datum values are copied.
		/// </summary>
		public gtCustomDatum(gtCustomDatum v)
		{
			m_semi_major_axis = v.m_semi_major_axis;
			m_e2 = v.m_e2;
			m_delta_x = v.m_delta_x;
			m_delta_y = v.m_delta_y;
			m_delta_z = v.m_delta_z;
			m_rot_x = v.m_rot_x;
			m_rot_y = v.m_rot_y;
			m_rot_z = v.m_rot_z;
			m_scale = v.m_scale;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Compare(gtCustomDatum v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			// Every value must match exactly as a double, so values from different computations
			// that differ in the last bit compare unequal. A null argument gives false.
			if (v != null &&
				m_semi_major_axis == v.m_semi_major_axis &&
				m_e2 == v.m_e2 &&
				m_delta_x == v.m_delta_x &&
				m_delta_y == v.m_delta_y &&
				m_delta_z == v.m_delta_z &&
				m_rot_x == v.m_rot_x &&
				m_rot_y == v.m_rot_y &&
				m_rot_z == v.m_rot_z &&
				m_scale == v.m_scale)
			{
				return true;
			}
			
			return false;
		}

		public double GetSemiMajorAxis()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_semi_major_axis;
		}
		
		public void SetSemiMajorAxis(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_semi_major_axis = v;
		}
		
		public double GetE2()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_e2;
		}
		
		public void SetE2(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			// The sign is dropped, so SetE2(-0.0067) stores 0.0067.
			m_e2 = v < 0 ? -v : v;
		}
		
		public double GetDeltaX()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_delta_x;
		}
		
		public double GetDeltaY()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_delta_y;
		}
		
		public double GetDeltaZ()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_delta_z;
		}
		
		public void SetDeltaX(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_delta_x = v;
		}
		
		public void SetDeltaY(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_delta_y = v;
		}
		
		public void SetDeltaZ(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_delta_z = v;
		}
		
		public double GetRotXRads()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_rot_x;
		}
		
		public double GetRotYRads()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_rot_y;
		}
		
		public double GetRotZRads()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_rot_z;
		}
		
		public void SetRotXRads(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_rot_x = v;
		}
		
		public void SetRotYRads(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_rot_y = v;
		}
		
		public void SetRotZRads(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_rot_z = v;
		}
		
		public double GetRotXSeconds()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			// Divides by the same factor that SetRotXSeconds multiplies by, so setting 2 seconds
			// and reading back gives 2 again, up to rounding.
			return m_rot_x * (1 / 4.84813681109536E-06);
		}
		
		public double GetRotYSeconds()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_rot_y * (1 / 4.84813681109536E-06);
		}
		
		public double GetRotZSeconds()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_rot_z * (1 / 4.84813681109536E-06);
		}
		
		public void SetRotXSeconds(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			// This writes the same field as SetRotXRads, so whichever call comes last wins.
			m_rot_x = v * 4.84813681109536E-06;
		}
		
		public void SetRotYSeconds(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();

			m_rot_y = v * 4.84813681109536E-06;
		}

		public void SetRotZSeconds(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();

			m_rot_z = v * 4.84813681109536E-06;
		}
		
		public double GetScaleFactor()
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			return m_scale;
		}
		
		public void SetScaleFactor(double v)
		{
			if (m_err_num != 0)
				m_clear_err0();
			
			m_scale = v;
		}
		
		public new void __dtor()
		{
			GC.SuppressFinalize(this);
		}
		
		private double m_semi_major_axis;
		private double m_e2;
		private double m_delta_x;
		private double m_delta_y;
		private double m_delta_z;
		private double m_rot_x;
		private double m_rot_y;
		private double m_rot_z;
		private double m_scale;
	}
}
