using System;
using System.Collections;

namespace MapAligner
{
	/// <summary>
	/// The map's pixel-to-grid transform, an affine one (scale, rotation, shear and offset) fitted
	/// by least squares to the aligned points. It needs three points not in a line. Its errors
	/// per axis join the fit's residuals and the points' own GPS deviations.
	/// </summary>
	public class coordtransform
	{
		private ArrayList _dataPoints = new ArrayList();

		/// <summary>
		/// Easting = A*x + B*y + C, northing = D*x + E*y + F, with the errors in grid units.
		/// </summary>
		private class Transform
		{
			public double A, B, C, D, E, F, ErrX, ErrY;

			public PointFWithErrors ToGrid(double x, double y)
			{
				return new PointFWithErrors(A * x + B * y + C, D * x + E * y + F, ErrX, ErrY);
			}

			/// <summary>
			/// Grid units per pixel (the square root of the area one pixel covers).
			/// </summary>
			public double PixelSize
			{
				get { return Math.Sqrt(Math.Abs(A * E - B * D)); }
			}
		}

		public ArrayList DataPoints
		{
			get { return _dataPoints; }
		}

		public void addAlignPoint(AlignPoint point)
		{
			_dataPoints.Add(point);
		}

		/// <summary>
		/// Removes the last point added.
		/// </summary>
		public void removeAlignPoint()
		{
			if (_dataPoints.Count > 0)
			{
				_dataPoints.RemoveAt(_dataPoints.Count - 1);
			}
		}

		public bool enoughPoints
		{
			get { return Fit(_dataPoints) != null; }
		}

		/// <summary>
		/// The grid position of a pixel, or null without enough points.
		/// </summary>
		public PointFWithErrors PixelsToGrid(PointI pixel)
		{
			Transform t = Fit(_dataPoints);
			return t == null ? null : t.ToGrid(pixel.X, pixel.Y);
		}

		/// <summary>
		/// The pixel of a grid position, its deviations in pixels; null without enough points.
		/// </summary>
		public PointFWithErrors GridToPixels(double easting, double northing)
		{
			Transform t = Fit(_dataPoints);
			if (t == null)
			{
				return null;
			}
			double det = t.A * t.E - t.B * t.D;
			double dx = easting - t.C, dy = northing - t.F;
			return new PointFWithErrors((t.E * dx - t.B * dy) / det, (t.A * dy - t.D * dx) / det,
				Math.Sqrt(Math.Pow(t.E * t.ErrX, 2) + Math.Pow(t.B * t.ErrY, 2)) / Math.Abs(det),
				Math.Sqrt(Math.Pow(t.D * t.ErrX, 2) + Math.Pow(t.A * t.ErrY, 2)) / Math.Abs(det));
		}

		/// <summary>
		/// With more than three points, drops the one that fits worst: each point is compared with
		/// where the others' transform puts it, and the one furthest beyond three standard errors
		/// (the transform's, its own readings' and one pixel's marking) goes. Points within that
		/// stay.
		/// </summary>
		public void RemoveWorstPoint()
		{
			if (_dataPoints.Count <= 3)
			{
				return;
			}
			AlignPoint worst = null;
			double worstRatio = 1;
			foreach (AlignPoint p in _dataPoints)
			{
				ArrayList others = new ArrayList(_dataPoints);
				others.Remove(p);
				Transform t = Fit(others);
				if (t == null)
				{
					continue;
				}
				PointFWithErrors g = t.ToGrid(p.PixelSpace_point.X, p.PixelSpace_point.Y);
				double allowed = 3 * Math.Sqrt(g.SDevX * g.SDevX + g.SDevY * g.SDevY + p.GridSpace_point.SDevX * p.GridSpace_point.SDevX
					+ p.GridSpace_point.SDevY * p.GridSpace_point.SDevY + t.PixelSize * t.PixelSize);
				double ratio = Math.Sqrt(Math.Pow(g.X - p.GridSpace_point.X, 2) + Math.Pow(g.Y - p.GridSpace_point.Y, 2)) / allowed;
				if (ratio > worstRatio)
				{
					worstRatio = ratio;
					worst = p;
				}
			}
			if (worst != null)
			{
				_dataPoints.Remove(worst);
			}
		}

		/// <summary>
		/// Least squares about the points' centre (which splits it into two 2x2 systems); null for
		/// fewer than three points or points in a line.
		/// </summary>
		private static Transform Fit(ArrayList points)
		{
			int n = points.Count;
			if (n < 3)
			{
				return null;
			}
			double mx = 0, my = 0, mE = 0, mN = 0;
			foreach (AlignPoint p in points)
			{
				mx += p.PixelSpace_point.X; my += p.PixelSpace_point.Y; mE += p.GridSpace_point.X; mN += p.GridSpace_point.Y;
			}
			mx /= n; my /= n; mE /= n; mN /= n;
			double sxx = 0, sxy = 0, syy = 0, sxE = 0, syE = 0, sxN = 0, syN = 0, gpsX = 0, gpsY = 0;
			foreach (AlignPoint p in points)
			{
				double x = p.PixelSpace_point.X - mx, y = p.PixelSpace_point.Y - my;
				double e = p.GridSpace_point.X - mE, no = p.GridSpace_point.Y - mN;
				sxx += x * x; sxy += x * y; syy += y * y;
				sxE += x * e; syE += y * e; sxN += x * no; syN += y * no;
				gpsX += p.GridSpace_point.SDevX * p.GridSpace_point.SDevX;
				gpsY += p.GridSpace_point.SDevY * p.GridSpace_point.SDevY;
			}
			double det = sxx * syy - sxy * sxy;
			if (det <= 1e-9 * sxx * syy)
			{
				return null;
			}
			Transform t = new Transform();
			t.A = (sxE * syy - syE * sxy) / det;
			t.B = (syE * sxx - sxE * sxy) / det;
			t.C = mE - t.A * mx - t.B * my;
			t.D = (sxN * syy - syN * sxy) / det;
			t.E = (syN * sxx - sxN * sxy) / det;
			t.F = mN - t.D * mx - t.E * my;
			double resX = 0, resY = 0;
			foreach (AlignPoint p in points)
			{
				PointFWithErrors g = t.ToGrid(p.PixelSpace_point.X, p.PixelSpace_point.Y);
				resX += Math.Pow(g.X - p.GridSpace_point.X, 2);
				resY += Math.Pow(g.Y - p.GridSpace_point.Y, 2);
			}
			t.ErrX = Math.Sqrt((resX + gpsX) / n);
			t.ErrY = Math.Sqrt((resY + gpsY) / n);
			return t;
		}
	}
}
