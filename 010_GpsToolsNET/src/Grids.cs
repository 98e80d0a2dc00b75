/*
 * Converts latitude and longitude in radians to New Zealand Map Grid northing and easting and
 * back, using complex polynomials. The arithmetic helpers each write into their result pointer and
 * return it, so calls can nest inside one expression. Forward evaluates one series directly.
 * Inverse seeds an estimate from a second series and refines it with two Newton steps on the
 * first.
 */
using System.Runtime.InteropServices;

namespace GpsToolsNET
{
#region NZMGStructs

	/// <summary>
	/// Sequential layout with Pack=1 makes the struct two adjacent doubles, which lets a pinned
	/// double array be read as an array of these pairs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Ansi,Pack=1)]
	public unsafe struct nz_complex
	{
		public double x;         /* Real Portion of Complex Number */
		public double y;         /* Imaginary Portion of Complex Number */
	};

#endregion

	internal class gtNzmg
	{
		private static unsafe nz_complex* cadd (nz_complex *cr, nz_complex *c1, nz_complex *c2)
		{
			cr->x = c1->x + c2->x;
			cr->y = c1->y + c2->y;
			return(cr);
		}

		private static unsafe nz_complex* csub (nz_complex *cr, nz_complex *c1, nz_complex *c2)
		{
			cr->x = c1->x - c2->x;
			cr->y = c1->y - c2->y;
			return(cr);
		}

		private static unsafe nz_complex* cscale (nz_complex *cr, nz_complex *c1, double sc) 
		{
			cr->x = c1->x * sc;
			cr->y = c1->y * sc;
			return(cr);
		}

		private static unsafe nz_complex* cmult (nz_complex *cr, nz_complex *c1, nz_complex *c2)
		{
			// The real part is held in a local so cr may be the same struct as c1 or c2, as the
			// Horner loops pass it, without the imaginary part reading an overwritten value.
			double x = c1->x * c2->x - c1->y * c2->y;
			cr->y = c1->y * c2->x + c1->x * c2->y;
			cr->x = x;
			return(cr);
		}

		private static unsafe nz_complex* cdiv (nz_complex *cr, nz_complex *c1, nz_complex *c2)
		{
			double d = c2->x * c2->x + c2->y * c2->y;
			double x = (c1->x * c2->x + c1->y * c2->y) / d;
			cr->y = (c1->y * c2->x - c1->x * c2->y) / d;
			cr->x = x;
			return(cr);
		}

		// The New Zealand Map Grid: a complex polynomial on NZGD 49 (International 1924), with the
		// published LINZ coefficients.
		const double A = 6378388.0, N0 = 6023150.0, E0 = 2510000.0, LAT0 = -41.0, LON0 = 173.0, RAD2DEG = 180.0 / System.Math.PI;
		static readonly double[] cfi = { 0.6399175073, -0.1358797613, 0.063294409, -0.02526853, 0.0117879, -0.0055161, 0.0026906, -0.001333, 0.00067, -0.00034 };
		static readonly double[] cfl = { 1.5627014243, 0.5185406398, -0.03333098, -0.1052906, -0.0368594, 0.007317, 0.01220, 0.00394, -0.0013 };
		/// <summary>
		/// Twelve doubles each, read through the pointer cast as six complex coefficients with
		/// index 0 to 5.
		/// </summary>
		static readonly double[] cfb1 = { 0.7557853228, 0.0, 0.249204646, 0.003371507, -0.001541739, 0.041058560, -0.10162907, 0.01727609, -0.26623489, -0.36249218, -0.6870983, -1.1651967 };
		static readonly double[] cfb2 = { 1.3231270439, 0.0, -0.577245789, -0.007809598, 0.508307513, -0.112208952, -0.15094762, 0.18200602, 1.01418179, 1.64497696, 1.9660549, 2.5127645 };

		/// <summary>
		/// Latitude and longitude in radians to northing and easting.
		/// </summary>
		public static unsafe void Forward (double lat, double lon, out double n, out double e)
		{
			fixed (double* b1 = cfb1)
			{
				nz_complex* cf = (nz_complex*) b1;
				nz_complex z0, z1;
				double sum, l = (lat * RAD2DEG - LAT0) * 3600.0e-5;
				int i;
				// Horner form over cfi[9] down to cfi[0]; the final multiply by l leaves no
				// constant term, so a latitude of -41 degrees gives z1.x = 0.
				sum = cfi[9];
				for (i = 9; i-- > 0;)
					sum = sum * l + cfi[i];
				z1.x = sum * l;
				z1.y = lon - LON0 / RAD2DEG;
				z0 = cf[5];
				// Complex Horner over cf[5] to cf[0] plus a last multiply by z1 evaluates the sum
				// of cf[k]·z1^(k+1); its real part scales to northing and its imaginary part to
				// easting.
				for (i = 5; i-- > 0;)
					cadd (&z0, cmult (&z0, &z0, &z1), cf + i);
				cmult (&z0, &z0, &z1);
				n = N0 + z0.x * A;
				e = E0 + z0.y * A;
			}
		}

		/// <summary>
		/// Northing and easting to latitude and longitude in radians.
		/// </summary>
		public static unsafe void Inverse (double n, double e, out double lat, out double lon)
		{
			fixed (double* b1 = cfb1, b2 = cfb2)
			{
				nz_complex* f1 = (nz_complex*) b1, f2 = (nz_complex*) b2;
				nz_complex z0, z1, zn, zd, tmp1, tmp2;
				int i, it;
				z0.x = (n - N0) / A;
				z0.y = (e - E0) / A;
				z1 = f2[5];
				for (i = 5; i-- > 0;)
					cadd (&z1, cmult (&z1, &z1, &z0), f2 + i);
				cmult (&z1, &z1, &z0);
				// Each pass is a Newton step on that same series equal to z0: zn becomes z0 + sum
				// k·f1[k]·z^(k+1) and zd the derivative sum (k+1)·f1[k]·z^k, so zn/zd equals z
				// minus f/f'.
				for (it = 2; it-- > 0;)
				{
					cscale (&zn, f1 + 5, 5.0);
					cscale (&zd, f1 + 5, 6.0);
					for (i = 4; i > 0; i--)
					{
						cadd (&zn, cmult (&tmp1, &zn, &z1), cscale (&tmp2, f1 + i, i));
						cadd (&zd, cmult (&tmp1, &zd, &z1), cscale (&tmp2, f1 + i, i + 1));
					}
					cadd (&zn, &z0, cmult (&zn, cmult (&zn, &zn, &z1), &z1));
					cadd (&zd, f1, cmult (&zd, &zd, &z1));
					cdiv (&z1, &zn, &zd);
				}
				lon = LON0 / RAD2DEG + z1.y;
				double sum = cfl[8];
				for (i = 8; i-- > 0;)
					sum = sum * z1.x + cfl[i];
				// Dividing by 3600e-5 undoes the forward scaling and gives a degree offset from
				// LAT0.
				sum *= z1.x / 3600.0e-5;
				lat = (LAT0 + sum) / RAD2DEG;
			}
		}
	}
}
