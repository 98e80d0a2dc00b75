/*
 * A bar control that paints a stretched background, an optional left image with caption text, a
 * right-hand button image on touch screens, and a bold title with an optional description. Presses
 * are tracked in two states: the logical state records the zone where a press began, and the
 * graphical state follows the pointer and chooses which bitmaps are drawn. OnMouseDown sets both
 * states, MouseHasMoved updates only the graphical one, and MouseIsUp raises OnNiceBarTapped only
 * when the release lands in the zone where the press began, then resets both states to Up.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
	/// <summary>
	/// Title bar with an optional left detail image, a right button (touch screens only),
	/// a title and a description. Reports taps on the main body or the right button.
	/// </summary>
	public class NiceBar : System.Windows.Forms.UserControl, IMenuBar
	{
		private System.Drawing.Bitmap _background;
		private System.Drawing.Bitmap _buttonDetailLeft;
		private System.Drawing.Bitmap _buttonDetailRight;
		private System.Drawing.Bitmap _backgroundDown;
		private System.Drawing.Bitmap _buttonDetailLeftDown;
		private System.Drawing.Bitmap _buttonDetailRightDown;
		private System.Drawing.Bitmap _buttonDetailRightUpBarDown;
		/// <summary>
		/// The drawn state, which follows the pointer during a press.
		/// </summary>
		private BarState _barStateGraphical;
		/// <summary>
		/// The zone in which the current press began; a release counts as a tap only if it lands in
		/// this same zone.
		/// </summary>
		private BarState _barStateLogical;
		/// <summary>
		/// Pen width of the outline around the left image; zero or less draws no outline. The same
		/// value also widens the gap between the image and the text.
		/// </summary>
		private int _leftDetailBorderWidth;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private string _buttonTextLeft = "";
		private string _title = "";
		private string _description = "";
		/// <summary>
		/// Fixed margins: the left inset of the left image and the text, plus the right and bottom
		/// gaps that anchor the right button to the bottom-right corner.
		/// </summary>
		private int _borderWidthLeft = 4;
		private int _borderWidthRight = 3;
		private int _borderHightRight = 2;
		private System.Drawing.Rectangle _leftButtonRect = new Rectangle();
		/// <summary>
		/// This is set only in OnPaint when a right button is drawn on a touch screen; while it is
		/// still empty, every press is treated as a press on the main body.
		/// </summary>
		private System.Drawing.Rectangle _rightButtonRect = new Rectangle();
		private System.Drawing.StringFormat _stringFormatButton = new StringFormat();
		private System.Drawing.StringFormat _stringFormatText = new StringFormat();
		/// <summary>
		/// Titles never wrap; only the description may span several lines.
		/// </summary>
		private System.Drawing.StringFormat _stringFormatTitle = new StringFormat(StringFormatFlags.NoWrap);

		public event NiceBarTappedEventHandler OnNiceBarTapped;

		public NiceBar()
		{
			// This call is required by the Win.Forms Designer.
			InitializeComponent();
			// The left image's caption is centred horizontally and may draw past its rectangle.
			_stringFormatButton.Alignment = StringAlignment.Center;
			_stringFormatButton.FormatFlags = StringFormatFlags.NoClip;
		}

		public BarState barStateGraphical
		{
			get{return _barStateGraphical;}
			// Setting this directly does not invalidate the control.
			set{_barStateGraphical = value;}
		}

		public string ButtonTextLeft
		{
			get{return _buttonTextLeft;}
			set
			{
				_buttonTextLeft = value;
				this.Invalidate();
			}
		}

		public System.Drawing.Bitmap ButtonDetailRight
		{
			get{return _buttonDetailRight;}
			set
			{
				_buttonDetailRight = value;
				this.Invalidate();
			}
		}

		public System.Drawing.Bitmap ButtonDetailLeft
		{
			get{return _buttonDetailLeft;}
			set
			{
				_buttonDetailLeft = value;
				this.Invalidate();
			}
		}

		public int leftDetailBorderWidth
		{
			get{return _leftDetailBorderWidth;}
			set{_leftDetailBorderWidth = value;}
		}

		public System.Drawing.Bitmap ButtonDetailRightDown
		{
			get{return _buttonDetailRightDown;}
			set
			{
				_buttonDetailRightDown = value;
				this.Invalidate();
			}
		}

		public System.Drawing.Bitmap ButtonDetailLeftDown
		{
			get{return _buttonDetailLeftDown;}
			set
			{
				_buttonDetailLeftDown = value;
				this.Invalidate();
			}
		}

		public System.Drawing.Bitmap ButtonDetailRightUpBarDown
		{
			get{return _buttonDetailRightUpBarDown;}
			set
			{
				_buttonDetailRightUpBarDown = value;
				this.Invalidate();
			}
		}

		public System.Drawing.Bitmap Background
		{
			get{return _background;}
			set
			{
				_background = value;
				if (_background != null)
				{
					// The bar takes the background's height; a null background leaves Height
					// unchanged and skips the redraw.
					this.Height = _background.Height;
					this.Invalidate();
				}
			}
		}

		public System.Drawing.Bitmap BackgroundDown
		{
			get{return _backgroundDown;}
			set{_backgroundDown = value;}
		}

		public string Description
		{
			get{return _description;}
			set
			{
				_description = value;
				this.Invalidate();
			}
		}

		public string Title
		{
			get{return _title;}
			set
			{
				_title = value;
				this.Invalidate();
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// A press on the right button redraws only that button; a press anywhere else repaints
			// the whole bar, because the background changes.
			if (_rightButtonRect.Contains(e.X, e.Y))
			{
				_barStateLogical = BarState.RightDown;
				_barStateGraphical = BarState.RightDown;
				this.Invalidate(_rightButtonRect);
			}
			else
			{
				_barStateLogical = BarState.MainDown;
				_barStateGraphical = BarState.MainDown;
				this.Invalidate();
			}
			base.OnMouseDown(e);
		}

		public void MouseHasMoved(System.Drawing.Point mouse)
		{
			// Leaving the bar restores the released look but keeps the logical state, so dragging
			// back in shows the pressed look again and a release there can still tap.
			if (!this.ClientRectangle.Contains(mouse))
			{
				switch (_barStateGraphical)
				{
					case BarState.RightDown:
						_barStateGraphical = BarState.Up;
						this.Invalidate(_rightButtonRect);
						break;
					case BarState.MainDown:
						_barStateGraphical = BarState.Up;
						this.Invalidate();
						break;
				}
				return;
			}

			// Moving from the main body onto the button needs a full repaint to bring back the
			// normal background; coming from Up, only the button area changes.
			if (_rightButtonRect.Contains(mouse))
			{
				switch (_barStateGraphical)
				{
					case BarState.MainDown:
						_barStateGraphical = BarState.RightDown;
						this.Invalidate();
						break;
					case BarState.Up:
						_barStateGraphical = BarState.RightDown;
						this.Invalidate(_rightButtonRect);
						break;
				}
				return;
			}

			// Over the main body the bar looks pressed even when the press began on the button.
			// Since the logical state is still RightDown, releasing here fires no tap.
			switch (_barStateGraphical)
			{
				case BarState.Up:
				case BarState.RightDown:
					_barStateGraphical = BarState.MainDown;
					this.Invalidate();
					break;
			}
		}

		public void MouseIsUp(System.Drawing.Point mouse)
		{
			// A release outside the bar never taps; it only resets the states.
			if (this.ClientRectangle.Contains(mouse))
			{
				if (_rightButtonRect.Contains(mouse))
				{
					if (_barStateLogical == BarState.RightDown && OnNiceBarTapped != null)
						OnNiceBarTapped(this, NiceBarTapZone.RightButton);
				}
				else if (_barStateLogical == BarState.MainDown && OnNiceBarTapped != null)
				{
					OnNiceBarTapped(this, NiceBarTapZone.MainBody);
				}
			}

			// The previous graphical state decides how much to repaint: the whole bar for
			// MainDown, only the button for RightDown, and nothing for Up.
			BarState previousState = _barStateGraphical;
			_barStateLogical = BarState.Up;
			_barStateGraphical = BarState.Up;
			switch (previousState)
			{
				case BarState.MainDown:
					this.Invalidate();
					break;
				case BarState.RightDown:
					this.Invalidate(_rightButtonRect);
					break;
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			bool hasLeftDetail = false;
			bool hasRightButton = false;
			Bitmap background = null;
			Bitmap rightDetail = null;
			Bitmap leftDetail = null;
			Bitmap enlarged = null;

			// MainDown swaps in the down background, the down left image and the right image for a
			// pressed bar. RightDown keeps the normal background and left image and swaps only the
			// right image.
			switch (_barStateGraphical)
			{
				case BarState.Up:
					background = _background;
					rightDetail = _buttonDetailRight;
					leftDetail = _buttonDetailLeft;
					break;
				case BarState.MainDown:
					background = _backgroundDown;
					rightDetail = _buttonDetailRightUpBarDown;
					leftDetail = _buttonDetailLeftDown;
					break;
				case BarState.RightDown:
					background = _background;
					rightDetail = _buttonDetailRightDown;
					leftDetail = _buttonDetailLeft;
					break;
			}

			// A bar with neither a title nor a description always shows the normal background,
			// even while pressed.
			if (_description == "" && _title == "")
			{
				background = _background;
			}

			if (background != null)
			{
				g.DrawImage(background, new Rectangle(0, 0, this.Width, this.Height), new Rectangle(0, 0, background.Width, background.Height), GraphicsUnit.Pixel);
				// On non-touch screens a pressed main body is also marked by a dashed rectangle
				// inset by EdgeWidth, drawn twice one pixel apart to make the line heavier.
				if (!ThePlayer.IsTouchScreen && _barStateGraphical == BarState.MainDown)
				{
					using (Pen goodDash = new Pen(Color.Black, 1))
					{
						goodDash.DashStyle = DashStyle.Dash;
						int edge = SkinEngine.FixedScreenSizes.EdgeWidth;
						g.DrawRectangle(goodDash, edge, edge, this.Width - 2 * edge, this.Height - 2 * edge);
						g.DrawRectangle(goodDash, edge - 1, edge - 1, this.Width - 2 * edge + 2, this.Height - 2 * edge);
					}
				}
			}

			using (Brush textBrush = new SolidBrush(Color.Black))
			{
				if (leftDetail != null)
				{
					// A small left image is doubled. In a 77-pixel bar, a 30-pixel image is below
					// 77 / 2 = 38, so it becomes 60 high and is centred at top = (77 - 60) / 2 =
					// 8. The enlarged copy is disposed after painting.
					if (leftDetail.Height < this.Height / 2)
					{
						enlarged = new Bitmap(leftDetail.Width * 2, leftDetail.Height * 2);
						using (Graphics enlargedG = Graphics.FromImage(enlarged))
						{
							enlargedG.DrawImage(leftDetail, new Rectangle(0, 0, enlarged.Width, enlarged.Height), new Rectangle(0, 0, leftDetail.Width, leftDetail.Height), GraphicsUnit.Pixel);
						}
						leftDetail = enlarged;
					}
					int top = (this.Height - leftDetail.Height) / 2;
					hasLeftDetail = true;
					_leftButtonRect = new Rectangle(_borderWidthLeft, top, leftDetail.Width, leftDetail.Height);
					if (_leftDetailBorderWidth > 0)
					{
						// The outline is pulled outward by half the pen width, with a minimum of
						// one pixel; a width of 3 gives an offset of 1.
						int halfBorder = _leftDetailBorderWidth / 2;
						if (halfBorder == 0)
						{
							halfBorder++;
						}
						Rectangle borderRect = new Rectangle(_leftButtonRect.X - halfBorder, _leftButtonRect.Y - halfBorder, leftDetail.Width + halfBorder, leftDetail.Height + halfBorder);
						using (Pen borderPen = new Pen(Color.Black))
						{
							borderPen.Width = _leftDetailBorderWidth;
							g.DrawRectangle(borderPen, borderRect);
						}
					}
					g.DrawImage(leftDetail, _leftButtonRect, new Rectangle(0, 0, leftDetail.Width, leftDetail.Height), GraphicsUnit.Pixel);
					if (_buttonTextLeft != "")
					{
						// The caption is inset 2 pixels from each side of the left image.
						Rectangle buttonTextRect = new Rectangle(_leftButtonRect.X + 2, _leftButtonRect.Y + 2, _leftButtonRect.Width - 4, _leftButtonRect.Height - 4);
						g.DrawString(_buttonTextLeft, this.Font, textBrush, buttonTextRect, _stringFormatButton);
					}
				}

				if (rightDetail != null && ThePlayer.IsTouchScreen)
				{
					hasRightButton = true;
					// The button is anchored 3 pixels from the right edge and 2 from the bottom.
					_rightButtonRect = new Rectangle(this.Width - rightDetail.Width - _borderWidthRight, this.Height - rightDetail.Height - _borderHightRight, rightDetail.Width, rightDetail.Height);
					g.DrawImage(rightDetail, _rightButtonRect, new Rectangle(0, 0, rightDetail.Width, rightDetail.Height), GraphicsUnit.Pixel);
				}

				if (_description != "" || _title != "")
				{
					int border = SkinEngine.FixedScreenSizes.Leftborder;
					Rectangle textRect;
					// With a left image, the text starts after the image, its outline width and a
					// 2-pixel gap; if a right button is also shown, room equal to the left image's
					// width is left on the right. With only a button, the button's width is left
					// on the right. With neither, a 248-wide bar gives x = 4 and width 248 - 8 =
					// 240.
					if (hasLeftDetail)
					{
						if (hasRightButton)
						{
							textRect = new Rectangle(_borderWidthLeft * 2 + leftDetail.Width + _leftDetailBorderWidth + 2, border, this.Width - _borderWidthLeft * 4 - leftDetail.Width * 2, this.Height - border * 2);
						}
						else
						{
							textRect = new Rectangle(_borderWidthLeft * 2 + leftDetail.Width + _leftDetailBorderWidth + 2, border, this.Width - _borderWidthLeft * 3 - leftDetail.Width, this.Height - border * 2);
						}
					}
					else if (hasRightButton)
					{
						textRect = new Rectangle(_borderWidthLeft, border, this.Width - _borderWidthLeft * 3 - _rightButtonRect.Width, this.Height - border * 2);
					}
					else
					{
						textRect = new Rectangle(_borderWidthLeft, border, this.Width - _borderWidthLeft * 2, this.Height - border * 2);
					}

					if (_description != "")
					{
						// With a description, the title sits at the top and the description fills
						// the remaining area, moved down by the title's measured height.
						_stringFormatTitle.LineAlignment = StringAlignment.Near;
						g.DrawString(_title, SkinEngine.BoldFont, textBrush, textRect, _stringFormatTitle);
						SizeF titleSize = g.MeasureString(_title, SkinEngine.BoldFont);
						textRect.Height = textRect.Height - (int)titleSize.Height;
						textRect.Location = new Point(textRect.Location.X, textRect.Location.Y + (int)titleSize.Height);
						g.DrawString(_description, SkinEngine.NormalFont, textBrush, textRect, _stringFormatText);
					}
					else
					{
						// A title with no description is centred vertically.
						_stringFormatTitle.LineAlignment = StringAlignment.Center;
						g.DrawString(_title, SkinEngine.BoldFont, textBrush, textRect, _stringFormatTitle);
					}
				}
			}
			if (enlarged != null)
			{
				enlarged.Dispose();
			}
			base.OnPaint(e);
		}

		/// <summary>
		/// This is left empty so the default background erase does not run; OnPaint covers the
		/// surface with the background bitmap when one is set.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "niceBar";
			this.Size = new System.Drawing.Size(248, 77);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
