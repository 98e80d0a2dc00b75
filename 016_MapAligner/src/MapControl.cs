using System;
using System.Drawing;
using System.Windows.Forms;
using GpsToolsNET;

namespace MapAligner
{
	/// <summary>
	/// A control to show the ops map for the user to click on to align it.
	/// </summary>
	public class MapControl : Control
	{
		/// <summary>
		/// Width in pixels reserved for each scrollbar along the map edge.
		/// </summary>
		private static int _zoom_sliderwidth = 20;

		private Bitmap _fullMap;
		private Bitmap _zoomedImage;

		/// <summary>
		/// Viewport size in pixels, showing the slice of the full map that starts at
		/// (_pixelSpace_Zoomed_Xmin, _pixelSpace_Zoomed_Ymin).
		/// </summary>
		private int _pixelSpace_Zoomed_Width=1;
		private int _pixelSpace_Zoomed_Height=1;
		private int _pixelSpace_Full_Xmax=1;
		private int _pixelSpace_Full_Ymax=1;

		private int _pixelSpace_Zoomed_Xmin;
		private int _pixelSpace_Zoomed_Ymin;

		private System.Windows.Forms.HScrollBar _zoom_hScroll;
		private System.Windows.Forms.VScrollBar _zoom_vScroll;

		private PointFWithErrors _currentLocation;
		private MapAligner _parent;
		private bool _editable;

		bool _firstTime = true;

		/// <summary>
		/// Outer ring diameter; the inner rings are 2/3 and 1/3 of it, so 18 gives 18, 12 and 6
		/// pixels.
		/// </summary>
		private int _biggestCircle = 18;

		public MapControl(Bitmap fullMap, MapAligner parent)
		{
			_fullMap = fullMap;
			_pixelSpace_Full_Xmax = _fullMap.Width;
			_pixelSpace_Full_Ymax = _fullMap.Height;
			_parent = parent;

			_zoom_hScroll = new System.Windows.Forms.HScrollBar();
			_zoom_hScroll.Location = new System.Drawing.Point(0, 160);
			_zoom_hScroll.Maximum = 91;
			_zoom_hScroll.Size = new System.Drawing.Size(216, 16);
			_zoom_hScroll.Visible = false;
			_zoom_hScroll.ValueChanged += new EventHandler(_zoom_hScroll_ValueChanged);

			_zoom_vScroll = new System.Windows.Forms.VScrollBar();
			_zoom_vScroll.Location = new System.Drawing.Point(224, 0);
			_zoom_vScroll.Maximum = 91;
			_zoom_vScroll.Size = new System.Drawing.Size(16, 160);
			_zoom_vScroll.Visible = false;
			_zoom_vScroll.ValueChanged += new EventHandler(_zoom_vScroll_ValueChanged);

			this.Controls.Add(_zoom_vScroll);
			this.Controls.Add(_zoom_hScroll);
		}

		/// <summary>
		/// From the second call on the background is never painted; OnPaint covers the viewport
		/// with the zoomed bitmap, which avoids flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// ignore the first paint, as it is larger than the form.
			// after we have a proper resize, (event  resize) then we 
			// we can do it properly
			if (_firstTime)
			{
				_firstTime = false;
				base.OnPaintBackground (e);
			}
		}

		/// <summary>
		/// is this control editable with the mouse.  defaults to false, 
		/// so it is not editable.
		/// set to true to make it editable
		/// </summary>
		public bool Editable
		{
			get
			{
				return _editable;
			}
			set
			{
				_editable = value;
			}
		}

		/// <summary>
		/// draw the image.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// draw the zoomed image
			if (_zoomedImage != null)
			{
				g.DrawImage(_zoomedImage,0,0);
			}

			// the current point
			Pen circlePen = new Pen(Color.White);

			// current location
			if (_currentLocation != null)
			{
				circlePen.Color = Color.Yellow;
				// GPS accuracy ellipse: radius is one standard deviation per axis, shifted from
				// full-map pixels into viewport pixels by subtracting the scroll origin.
				g.DrawEllipse(circlePen,
					(int)_currentLocation.X-_pixelSpace_Zoomed_Xmin - (int)_currentLocation.SDevX,
					(int)_currentLocation.Y-_pixelSpace_Zoomed_Ymin - (int)_currentLocation.SDevY,
					(int)_currentLocation.SDevX*2,
					(int)_currentLocation.SDevY*2);
				circlePen.Color = Color.GreenYellow;
				// Second ring one pixel outside the first, so the outline stays visible on both
				// light and dark map areas.
				g.DrawEllipse(circlePen,
					(int)_currentLocation.X-_pixelSpace_Zoomed_Xmin - (int)_currentLocation.SDevX -1,
					(int)_currentLocation.Y-_pixelSpace_Zoomed_Ymin - (int)_currentLocation.SDevY -1,
					(int)_currentLocation.SDevX*2 +2,
					(int)_currentLocation.SDevY*2 +2);
			}

			circlePen.Color = Color.Red;

			// the red
			if (_parent.CurrentPoint != null)
			{
				// Strict bounds, so a point exactly on the viewport edge is not drawn.
				if (_parent.CurrentPoint.PixelSpace_point.X > _pixelSpace_Zoomed_Xmin && 
					_parent.CurrentPoint.PixelSpace_point.X < _pixelSpace_Zoomed_Xmin + _pixelSpace_Zoomed_Width
					&&
					_parent.CurrentPoint.PixelSpace_point.Y > _pixelSpace_Zoomed_Ymin && 
					_parent.CurrentPoint.PixelSpace_point.Y < _pixelSpace_Zoomed_Ymin + _pixelSpace_Zoomed_Height
					)
				{
					DrawCircles(g, circlePen,
						(Point)_parent.CurrentPoint.PixelSpace_point);
				}
			}

			circlePen.Color = Color.Blue;
			
			// Points already stored in the transform are blue; the point being placed is red.
			foreach(AlignPoint p in _parent.CoordTran.DataPoints)
			{
				if (p.PixelSpace_point.X > _pixelSpace_Zoomed_Xmin && 
					p.PixelSpace_point.X < _pixelSpace_Zoomed_Xmin + _pixelSpace_Zoomed_Width
					&&
					p.PixelSpace_point.Y > _pixelSpace_Zoomed_Ymin && 
					p.PixelSpace_point.Y < _pixelSpace_Zoomed_Ymin + _pixelSpace_Zoomed_Height
					)
				{
					DrawCircles(g, circlePen,
						(Point)p.PixelSpace_point );
				}
			}
			
			base.OnPaint (e);
		}

		private void DrawCircles(Graphics g, Pen circlePen, Point Centre)
		{
			// condentric circles, 3 sizes.

			g.DrawEllipse(circlePen,
				Centre.X - _pixelSpace_Zoomed_Xmin - _biggestCircle/2,
				Centre.Y - _pixelSpace_Zoomed_Ymin - _biggestCircle/2,
				_biggestCircle,
				_biggestCircle);
			g.DrawEllipse(circlePen,
				Centre.X - _pixelSpace_Zoomed_Xmin - _biggestCircle/3,
				Centre.Y - _pixelSpace_Zoomed_Ymin - _biggestCircle/3,
				_biggestCircle*2/3,
				_biggestCircle*2/3);
			g.DrawEllipse(circlePen,
				Centre.X - _pixelSpace_Zoomed_Xmin - _biggestCircle/6,
				Centre.Y - _pixelSpace_Zoomed_Ymin - _biggestCircle/6,
				_biggestCircle/3,
				_biggestCircle/3);
		}

		/// <summary>
		/// Allow mouse click on the map to pick the new Align point.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown (MouseEventArgs e)
		{
			if (!_editable)
				return;

			NewCurrentPoint(e);
			base.OnMouseDown (e);
		}

		/// <summary>
		/// Allow mouse click on the map to pick the new Align point.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!_editable || e.Button == MouseButtons.None)
				return;

			NewCurrentPoint(e);
			base.OnMouseMove (e);
		}

		private void NewCurrentPoint(MouseEventArgs e)
		{
			// Clicks on the scrollbars lie outside the viewport and are ignored; the point is
			// stored in full-map pixels by adding the scroll origin.
			if (e.X <= _pixelSpace_Zoomed_Width &&
				e.Y <= _pixelSpace_Zoomed_Height)
			{
				_parent.CurrentPoint = new AlignPoint();
				_parent.CurrentPoint.PixelSpace_point = new PointI(e.X + _pixelSpace_Zoomed_Xmin, e.Y + _pixelSpace_Zoomed_Ymin);
				Invalidate(new Rectangle(0,0,_pixelSpace_Zoomed_Width, _pixelSpace_Zoomed_Height));
			}
			
		}

		/// <summary>
		/// Reacting to the map being resized re the space.  If the map
		/// is smaller t=than the space, then reposition so the image appear in
		/// the top left corner, with no scrollbars.
		/// If map is bigger than space, adjust the size of the display space, add
		/// the scrollbars, then take their size away from the display space.
		/// Make a new zoomedImage at the new size.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			InitialiseMaps();
			base.OnResize (e);
		}

		private void InitialiseMaps()
		{
			// show scroll controls?
			bool showVbar = false;
			bool showHbar = false;

			// Compares map size with control size to decide which scrollbars are needed; a
			// vertical bar narrows the room left for the width check.
			if (_fullMap.Height > this.Height)
			{
				if (_fullMap.Width <= this.Width - _zoom_sliderwidth)
				{
					showVbar = true;
					showHbar = false;
					// only the display changes
					_pixelSpace_Zoomed_Height = this.Height;
					_pixelSpace_Zoomed_Width = _fullMap.Width;
				}
				else
				{
					// need both scroll bars
					showVbar = true;
					showHbar = true;

					// window is reduced
					_pixelSpace_Zoomed_Height = this.Height - _zoom_sliderwidth;
					_pixelSpace_Zoomed_Width = this.Width - _zoom_sliderwidth;
				}
			}
			else 
			{
				if (_fullMap.Width <= this.Width)
				{
					// all fits fine, no bars, no resizing
					showVbar = false;
					showHbar = false;
					_pixelSpace_Zoomed_Height = _fullMap.Height;
					_pixelSpace_Zoomed_Width = _fullMap.Width;
				}
				else
				{
					// no vert bar, vert size OK
					showVbar = false;
					showHbar = true;
					
					_pixelSpace_Zoomed_Height = _fullMap.Height;
					_pixelSpace_Zoomed_Width = this.Width;
				}
			}

			// A control smaller than its scroll bars still gets a viewport of one pixel.
			_pixelSpace_Zoomed_Width = Math.Max(1, _pixelSpace_Zoomed_Width);
			_pixelSpace_Zoomed_Height = Math.Max(1, _pixelSpace_Zoomed_Height);

			// alter the scrollbars if needed
			if (showHbar)
			{
				_zoom_hScroll.Location = new Point(0,_pixelSpace_Zoomed_Height);
				_zoom_hScroll.Size = new Size(_pixelSpace_Zoomed_Width,_zoom_sliderwidth);
				_zoom_hScroll.LargeChange = _pixelSpace_Full_Xmax/10;
				// Maximum includes LargeChange because a scrollbar only reaches Maximum -
				// LargeChange + 1. For a 1000-pixel map in a 220-pixel viewport: LargeChange 100,
				// Maximum 880, top Value 781.
				_zoom_hScroll.Maximum = _pixelSpace_Full_Xmax - _pixelSpace_Zoomed_Width + _pixelSpace_Full_Xmax/10;
				_zoom_hScroll.Minimum = 0;
				// Resetting Value to 0 can fire ValueChanged, which calls MoveZoomedImage on the
				// old zoomed bitmap before the new one is made below.
				_zoom_hScroll.Value = 0;
				_zoom_hScroll.Visible = true;
			}
			if (showVbar)
			{
				_zoom_vScroll.Location = new Point(_pixelSpace_Zoomed_Width,0);
				_zoom_vScroll.Size = new Size(_zoom_sliderwidth,_pixelSpace_Zoomed_Height);
				_zoom_vScroll.LargeChange = _pixelSpace_Full_Ymax/10;
				_zoom_vScroll.Maximum = _pixelSpace_Full_Ymax - _pixelSpace_Zoomed_Height + _pixelSpace_Full_Ymax/10;
				_zoom_vScroll.Minimum = 0;
				_zoom_vScroll.Value = 0;
				_zoom_vScroll.Visible = true;
			}

			// the new zommed image;
			if (_zoomedImage != null)
				_zoomedImage.Dispose();
			// Bitmap is rebuilt at viewport size on each resize, and the view scrolls back to the
			// top left corner.
			_zoomedImage = new Bitmap(_pixelSpace_Zoomed_Width, _pixelSpace_Zoomed_Height);
			// and move the image to the correct position
			MoveZoomedImage(0,0);
		}

		/// <summary>
		/// move the zoomed image to the new position
		/// </summary>
		private void MoveZoomedImage(int xMin, int yMin)
		{
			// copy the full image to the zoomed image
			Graphics zoomedG = System.Drawing.Graphics.FromImage(_zoomedImage);

			// ensure in range.
			if (xMin < 0)
				xMin = 0;
			// Clamp keeps the source rectangle inside the full map; when the map is narrower than
			// the viewport xMin can become negative.
			if (xMin+_pixelSpace_Zoomed_Width > _fullMap.Width)
				xMin = _fullMap.Width - _pixelSpace_Zoomed_Width;
			if (yMin < 0)
				yMin = 0;
			if (yMin+_pixelSpace_Zoomed_Height > _fullMap.Height)
				yMin = _fullMap.Height - _pixelSpace_Zoomed_Height;

			Rectangle to = new Rectangle(0,0,_pixelSpace_Zoomed_Width,_pixelSpace_Zoomed_Height);
			Rectangle from = new Rectangle(xMin,yMin, _pixelSpace_Zoomed_Width, _pixelSpace_Zoomed_Height);
			zoomedG.DrawImage(_fullMap, to, from, GraphicsUnit.Pixel);

			_pixelSpace_Zoomed_Xmin = xMin;
			_pixelSpace_Zoomed_Ymin = yMin;

			// draw red circle in new position
			Invalidate(new Rectangle(0,0,_pixelSpace_Zoomed_Width,_pixelSpace_Zoomed_Height));
		}

		private void _zoom_vScroll_ValueChanged(object sender, System.EventArgs e)
		{
			MoveZoomedImage(_pixelSpace_Zoomed_Xmin, _zoom_vScroll.Value);
		}

		private void _zoom_hScroll_ValueChanged(object sender, System.EventArgs e)
		{
			MoveZoomedImage(_zoom_hScroll.Value, _pixelSpace_Zoomed_Ymin);
		}

		public void OnGpsFix(GpsFix objGpsFix)
		{
			// Fewer than three reference points are too few for the pixel transform, so the GPS
			// marker is hidden until then.
			if (_parent.CoordTran.DataPoints.Count < 3)
			{
				// no point, not enough data
				_currentLocation = null;
				return;
			}

			// build a Position in the map's grid
			Position newPosition = objGpsFix.Position.Copy();
			newPosition.Grid = _parent.MapGrid;

			// determine the new location, set it, and redraw it
			_currentLocation = _parent.CoordTran.GridToPixels(newPosition.Easting, newPosition.Northing);
			this.Invalidate();
		}
	}
}
