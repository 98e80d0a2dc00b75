using System.Runtime.InteropServices;

namespace GpsToolsNET
{
#region NZMGStructs

	/// <summary>
	/// Pack=1 with sequential layout keeps the two doubles back to back, 16 bytes, matching a C
	/// complex struct.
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
		/// <summary>
		/// Helpers write into cr and return it, so calls can be nested; cr may be the same as c1 or
		/// c2, because each part is read before it is written.
		/// </summary>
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
	}
}
