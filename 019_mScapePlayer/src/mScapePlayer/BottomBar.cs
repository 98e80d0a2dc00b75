/*
 * A skinned strip of buttons drawn from SkinEngine bitmaps: back or OK on the left, up/down arrows
 * and a help or custom button on the right, plus a language-screen OK button. It raises events as
 * these buttons are pressed. BarState is the main entry point: it maps a preset onto private
 * enable flags, whose setters swap the left and right bitmaps and labels, then calls OnResize to
 * recompute the button rectangles and repaints. OnPaint reads those rectangles and the two
 * press-state fields. The mouse handlers keep the press state and fire an event for back, up or
 * down only when the release lands on the same button where the press began.
 */
namespace mScapePlayer
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Imaging;
	using GartaFen.Core;

	public class BottomBar : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Presets for which buttons are shown; the BarState setter assigns all six enable flags
		/// for each value.
		/// </summary>
		public enum BottomBarStates { Empty, BackOnly, BackAndArrows, BackAndCustom, BackAndCustomAndArrows, ArrowsOnly, OKAndHelp, BackAndLangOk, BackArrowsAndLangOk };
		/// <summary>
		/// Up means no button is held; each other value names the button that is highlighted or was
		/// pressed.
		/// </summary>
		private enum ButtonsPressed { Up, backDown, upDown, downDown };

		string _leftText;
		private	string _rightText;
		string _custom;

		/// <summary>
		/// The left pair is replaced by BackEnabled or OKEnabled and the right pair by HelpEnabled
		/// or CustomEnabled, so these hold whichever skin the last enabling setter chose.
		/// </summary>
		Bitmap _leftButton;
		Bitmap _leftButtonDown;
		Bitmap _rightButton;
		Bitmap _rightButtonDown;
		Bitmap _buttonImage;
		Bitmap _upArrow;
		Bitmap _upArrowDown;
		Bitmap _upArrowDisabled;
		Bitmap _downArrow;
		Bitmap _downArrowDown;
		Bitmap _downArrowDisabled;
		/// <summary>
		/// Source rectangle taken from the up-arrow bitmap; its width and height also size every
		/// destination button rectangle built in OnResize.
		/// </summary>
		Rectangle _buttonImageRect;
		Rectangle _leftButtonRect;
		Rectangle _upButtonRect;
		Rectangle _downButtonRect;
		Rectangle _rightButtonRect;
		Rectangle _textRect;

		private BottomBarStates _barState;
		private bool _upEnabled, _downEnabled, _backEnabled, _OKEnabled, _helpEnabled, _customEnabled, _showArrows, _LangScreenOkEnabled;
		/// <summary>
		/// Colour key that makes SkinEngine.transparentColour pixels transparent when button
		/// bitmaps are drawn.
		/// </summary>
		ImageAttributes _drawTransparent;

		string _topLine;
		/// <summary>
		/// Set by the Height setter; true makes OnPaint draw labels as white text instead of
		/// bitmaps.
		/// </summary>
		bool _textOnly;
		Rectangle _OKButtonRect;
		StringFormat _leftAlign;
		StringFormat _rightAlign;
		StringFormat _centreAlign;
		StringFormat _centreCentreAlign;
		/// <summary>
		/// Follows the pointer during a drag and decides which bitmap shows as pressed.
		/// </summary>
		ButtonsPressed _barPressedGraphical;
		/// <summary>
		/// Set only in OnMouseDown; OnMouseUp fires back, up or down only when this matches the
		/// button under the release point.
		/// </summary>
		ButtonsPressed _barPressedLogical;
		bool _disposed;

		private System.ComponentModel.IContainer components;

		public event EventHandler onUpButton;
		public event EventHandler onDownButton;
		public event EventHandler onBackButton;
		public event EventHandler onOKButton;
		public event EventHandler onHelpButton;
		/// <summary>
		/// Raised from OnMouseDown over the language-screen OK button, unlike onOKButton, which is
		/// raised on release over the left button.
		/// </summary>
		public event EventHandler onOkButton;
		public event EventHandler onCustomButton;

		/// <summary>
		/// Subscribes to mScapePlayer.ThePlayer.Resize, so that player instance must already exist
		/// when a bar is constructed.
		/// </summary>
		public BottomBar()
		{
			_drawTransparent = new ImageAttributes();
			_drawTransparent.SetColorKey(SkinEngine.transparentColour, SkinEngine.transparentColour);

			InitializeComponent();
			_leftText = "";
			_rightText = "";
			_custom = "";
			_buttonImageRect = new Rectangle(0,0,1,1);
			_leftButtonRect = new Rectangle(0,0,1,1);
			_upButtonRect = new Rectangle(0,0,1,1);
			_downButtonRect = new Rectangle(0,0,1,1);
			_rightButtonRect = new Rectangle(0,0,1,1);
			_textRect = new Rectangle(0, 0, 1, 1);
			_OKButtonRect = new Rectangle(0,0,1,1);

			mScapePlayer.ThePlayer.Resize += new EventHandler( _thePlayer_Resize);

			_leftButton = SkinEngine.BackArrow;
			_leftButtonDown = SkinEngine.BackArrowDown;
			_upArrow = SkinEngine.UpArrow;
			_upArrowDown = SkinEngine.UpArrowDown;
			_upArrowDisabled = SkinEngine.UpArrowDisabled;
			_downArrow = SkinEngine.DownArrow;
			_downArrowDown = SkinEngine.DownArrowDown;
			_downArrowDisabled = SkinEngine.DownArrowDisabled;
			// Every button is drawn with this source size, whatever the size of the bitmap it
			// comes from.
			_buttonImageRect = new Rectangle(0, 0, _upArrow.Width, _upArrow.Height);
			_buttonImage = SkinEngine.OKButtonUp;
			

			_leftAlign = new StringFormat(StringFormatFlags.NoWrap);
			_leftAlign.Alignment = StringAlignment.Near;
			_leftAlign.LineAlignment = StringAlignment.Center;
			// LineAlignment is left at its default (Near), so the top line sits at the top of
			// _textRect instead of being centred vertically.
			_centreAlign = new StringFormat(StringFormatFlags.NoWrap);
			_centreAlign.Alignment = StringAlignment.Center;
			_rightAlign = new StringFormat(StringFormatFlags.NoWrap);
			_rightAlign.Alignment = StringAlignment.Far;
			_rightAlign.LineAlignment = StringAlignment.Center;
			_centreCentreAlign = new StringFormat(StringFormatFlags.NoWrap);
			_centreCentreAlign.Alignment = StringAlignment.Center;
			_centreCentreAlign.LineAlignment = StringAlignment.Center;

			// Goes through the hiding Height property below, so _textOnly is computed for the
			// initial height.
			this.Height = SkinEngine.FixedScreenSizes.BottomBar;
			this.Font = SkinEngine.NormalFont;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Lets _thePlayer_Resize ignore player resizes after disposal, because the
				// subscription to ThePlayer.Resize stays in place.
				_disposed = true;
			}
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Reapplies the fixed skin height whenever the player window resizes, and repaints.
		/// </summary>
		private void _thePlayer_Resize(object sender, System.EventArgs e)
		{
			if (mScapePlayer.ThePlayer != null && !_disposed)
			{
				this.Height = SkinEngine.FixedScreenSizes.BottomBar;
				Invalidate();
			}
		}

		/// <summary>
		/// Lays out button rectangles centred vertically. Example: Height 40 and button height 32
		/// give offset 4. If Height is 30, offset is -1 and is forced to 1, and the button height
		/// shrinks to 28 so it fits with a one-pixel margin.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			int offset = (this.Height - _buttonImageRect.Height) / 2;
			if( offset <= 0 )
			{
				offset = 1;
			}
			if(_buttonImageRect.Height > this.Height)
			{
				_buttonImageRect.Height = this.Height-2;
			}
			_leftButtonRect = new Rectangle(SkinEngine.FixedScreenSizes.Leftborder, offset, _buttonImageRect.Width, _buttonImageRect.Height);
			// A help or custom button takes the rightmost slot and pushes the arrows left. With
			// Width 240, button width 32 and Leftborder 4, right is at 204, down at 168 and up at
			// 132; without it, down is at 204 and up at 168.
			if( _helpEnabled || _customEnabled )
			{
				_rightButtonRect = new Rectangle(Width - _buttonImageRect.Width - SkinEngine.FixedScreenSizes.Leftborder, offset, _buttonImageRect.Width, _buttonImageRect.Height);
				_downButtonRect = new Rectangle(Width - 2 * _buttonImageRect.Width - 2 * SkinEngine.FixedScreenSizes.Leftborder, offset, _buttonImageRect.Width, _buttonImageRect.Height);
				_upButtonRect = new Rectangle(Width - 3 * _buttonImageRect.Width - 3 * SkinEngine.FixedScreenSizes.Leftborder, offset, _buttonImageRect.Width, _buttonImageRect.Height);
			}
			else
			{
				_downButtonRect = new Rectangle(Width - _buttonImageRect.Width - SkinEngine.FixedScreenSizes.Leftborder, offset, _buttonImageRect.Width, _buttonImageRect.Height);
				_upButtonRect = new Rectangle(Width - 2 * _buttonImageRect.Width - SkinEngine.FixedScreenSizes.Leftborder - SkinEngine.FixedScreenSizes.Leftborder, offset, _buttonImageRect.Width, _buttonImageRect.Height);
			}
			// Without a touch screen, the language OK uses the rightmost slot. Otherwise it sits
			// just right of the left button at x = left width + 3 (35 for a 32-pixel button).
			if( _LangScreenOkEnabled && !mScapePlayer.ThePlayer.IsTouchScreen )
			{
				_OKButtonRect = new Rectangle(Width - _buttonImageRect.Width - SkinEngine.FixedScreenSizes.Leftborder, offset, _buttonImageRect.Width, _buttonImageRect.Height);
			}
			else
			{
				_OKButtonRect = new Rectangle(_leftButtonRect.Width+3, offset, _buttonImageRect.Width, _buttonImageRect.Height);
			}
			_textRect = new Rectangle(0, offset, Width, _buttonImageRect.Height);
			base.OnResize (e);
		}

		/// <summary>
		/// The white line along the top edge is always drawn. Arrows appear only on touch screens
		/// with ShowArrows set, and a disabled arrow is skipped when its disabled bitmap is null.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			
			Pen whitePen = new Pen(Color.White);
			g.DrawLine(whitePen, 0, 0, Width, 0);

			if( mScapePlayer.ThePlayer.IsTouchScreen && _showArrows)
			{
				//Draw the down button
				if(_downEnabled)
				{
					if(_barPressedGraphical == ButtonsPressed.downDown)
					{
						g.DrawImage(_downArrowDown, _downButtonRect, 
							_buttonImageRect.X, _buttonImageRect.Y, 
							_buttonImageRect.Width, _buttonImageRect.Height, 
							GraphicsUnit.Pixel, _drawTransparent);
					}
					else
					{
						g.DrawImage(_downArrow, _downButtonRect, 
							_buttonImageRect.X, _buttonImageRect.Y, 
							_buttonImageRect.Width, _buttonImageRect.Height, 
							GraphicsUnit.Pixel, _drawTransparent);
					}
				}
				else if(_downArrowDisabled != null)
				{
					g.DrawImage(_downArrowDisabled, _downButtonRect, 
						_buttonImageRect.X, _buttonImageRect.Y, 
						_buttonImageRect.Width, _buttonImageRect.Height, 
						GraphicsUnit.Pixel, _drawTransparent);
				}
				//Draw the up button
				if(_upEnabled)
				{
					if(_barPressedGraphical == ButtonsPressed.upDown)
					{
						g.DrawImage(_upArrowDown, _upButtonRect, 
							_buttonImageRect.X, _buttonImageRect.Y, 
							_buttonImageRect.Width, _buttonImageRect.Height, 
							GraphicsUnit.Pixel, _drawTransparent);

					}
					else
					{
						g.DrawImage(_upArrow, _upButtonRect, 
							_buttonImageRect.X, _buttonImageRect.Y, 
							_buttonImageRect.Width, _buttonImageRect.Height, 
							GraphicsUnit.Pixel, _drawTransparent);
					}
				}
				else if(_upArrowDisabled != null)
				{
					g.DrawImage(_upArrowDisabled, _upButtonRect, 
						_buttonImageRect.X, _buttonImageRect.Y, 
						_buttonImageRect.Width, _buttonImageRect.Height, 
						GraphicsUnit.Pixel, _drawTransparent);
				}
			}
			// In text-only mode there are no button bitmaps behind the labels, so text is white on
			// the black background; otherwise it is black to show over the bitmaps.
			Color textColour;
			if(_textOnly) 
			{
				textColour = Color.White;
			}
			else 
			{
				textColour = Color.Black;
			}
			using (Brush textBrush = new SolidBrush(textColour))
			{
				// The top line is always white, so in bitmap mode it gets its own white brush
				// instead of the black textBrush.
				if( _topLine != "")
				{
					if (textColour == Color.White)
					{
						g.DrawString(_topLine, this.Font, textBrush, _textRect, _centreAlign);
					}
					else
					{
						using (Brush whiteBrush = new SolidBrush(Color.White))
						{
							g.DrawString(_topLine, this.Font, whiteBrush, _textRect, _centreAlign);
						}
					}
				}

				//Draw the custom button
				if( _helpEnabled || _customEnabled )
				{
					if( _textOnly )
					{
						g.DrawString(_rightText, SkinEngine.BoldFont, textBrush, _rightButtonRect, _rightAlign);
					}
					else
					{
						if( _barPressedGraphical == ButtonsPressed.downDown )
						{
							g.DrawImage(_rightButtonDown, _rightButtonRect, 
								_buttonImageRect.X, _buttonImageRect.Y, 
								_buttonImageRect.Width, _buttonImageRect.Height, 
								GraphicsUnit.Pixel, _drawTransparent);
						}
						else
						{
							g.DrawImage(_rightButton, _rightButtonRect, 
								_buttonImageRect.X, _buttonImageRect.Y, 
								_buttonImageRect.Width, _buttonImageRect.Height, 
								GraphicsUnit.Pixel, _drawTransparent);
						}
						// The help label is written over its bitmap; the custom button shows its
						// bitmap alone.
						if( _helpEnabled )
						{
							g.DrawString(_rightText, SkinEngine.BoldFont, textBrush, 
								new Rectangle(_rightButtonRect.X, _rightButtonRect.Y, _rightButton.Width, _rightButton.Height), 
								_centreCentreAlign);
						}
					}
				}

				//Draw the back button
				if( _backEnabled || _OKEnabled)
				{
					if( _textOnly )
					{
						g.DrawString(_leftText, SkinEngine.BoldFont, textBrush, _leftButtonRect, _leftAlign);
					}
					else
					{
						if( _barPressedGraphical == ButtonsPressed.backDown )
						{
							g.DrawImage(_leftButtonDown, _leftButtonRect, 
								_buttonImageRect.X, _buttonImageRect.Y, 
								_buttonImageRect.Width, _buttonImageRect.Height, 
								GraphicsUnit.Pixel, _drawTransparent);
						}
						else
						{
							g.DrawImage(_leftButton, _leftButtonRect, 
								_buttonImageRect.X, _buttonImageRect.Y, 
								_buttonImageRect.Width, _buttonImageRect.Height, 
								GraphicsUnit.Pixel, _drawTransparent);
						}
						// OK reuses the left slot, so its label is centred over the OK bitmap
						// chosen by OKEnabled.
						if( _OKEnabled == true )
						{
							g.DrawString(LanguageEngine.GetString("OK"), SkinEngine.BoldFont, textBrush, 
								new Rectangle(_leftButtonRect.X, _leftButtonRect.Y, _leftButton.Width, _leftButton.Height), 
								_centreCentreAlign);
						}
					}
				}
			}
			// Drawn outside the text-only branch, so it appears as a bitmap even on a short bar.
			// On touch screens the whole bitmap is scaled into the rectangle without the colour
			// key.
			if( _LangScreenOkEnabled == true )
			{
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				SolidBrush textBrush2 = new SolidBrush(Color.Black);
				if( mScapePlayer.ThePlayer.IsTouchScreen == true )
				{
					g.DrawImage(_buttonImage, _OKButtonRect, new Rectangle(0,0,_buttonImage.Width, _buttonImage.Height), GraphicsUnit.Pixel);
					g.DrawString(LanguageEngine.GetString("OK"), this.Font, textBrush2, _OKButtonRect, format);
				}
				else
				{
					g.DrawImage(_buttonImage, _OKButtonRect, 
						_buttonImageRect.X, _buttonImageRect.Y, 
						_buttonImageRect.Width, _buttonImageRect.Height, 
						GraphicsUnit.Pixel, _drawTransparent);
					g.DrawString(LanguageEngine.GetString("OK"), SkinEngine.BoldFont, textBrush2, 
						new Rectangle(_OKButtonRect.X, _OKButtonRect.Y, _buttonImage.Width, _buttonImage.Height), 
						format);
				}
			}
			base.OnPaint (e);
		}

		/// <summary>
		/// The language OK acts at once on press: it raises onOkButton, signals the language change
		/// and pops the player state. The left, up and down buttons only record the press here, and
		/// a press outside them leaves both press fields unchanged.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			if( _OKButtonRect.Contains(point) && _LangScreenOkEnabled == true )
			{
				onOkButton(this, EventArgs.Empty);
				EaselEvents.LanguageChanged();
				mScapePlayer.ThePlayer.PopLastState();
			}
			if( _leftButtonRect.Contains(point) && ( _backEnabled || _OKEnabled ) )
			{
				_barPressedGraphical = ButtonsPressed.backDown;
				_barPressedLogical = ButtonsPressed.backDown;
				Invalidate(_leftButtonRect);
			}
			else if( _upButtonRect.Contains(point) && _upEnabled )
			{
				_barPressedGraphical = ButtonsPressed.upDown;
				_barPressedLogical = ButtonsPressed.upDown;
				Invalidate(_upButtonRect);
			}
			else if( _downButtonRect.Contains(point) && _downEnabled )
			{
				_barPressedGraphical = ButtonsPressed.downDown;
				_barPressedLogical = ButtonsPressed.downDown;
				Invalidate(_downButtonRect);
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			// Both the OK and back events can fire for one release if both flags are set, with OK
			// first; the BarState presets never set both.
			if( _leftButtonRect.Contains(point))
			{
				if( _barPressedLogical == ButtonsPressed.backDown)
				{
					if( _OKEnabled == true && onOKButton != null)
					{
						onOKButton(this,EventArgs.Empty);
					}
					if( _backEnabled == true && onBackButton != null)
					{
						onBackButton(this,EventArgs.Empty);
					}
				}
			}
			else if( _upButtonRect.Contains(point) )
			{
				if((_barPressedLogical == ButtonsPressed.upDown) && (onUpButton != null) && _upEnabled)
				{
					onUpButton(this,EventArgs.Empty);
				}
			}
			else if( _downButtonRect.Contains(point) )
			{
				if((_barPressedLogical == ButtonsPressed.downDown) && (onDownButton != null) && _downEnabled)
				{
					onDownButton(this,EventArgs.Empty);
				}
			} 
			else if( _rightButtonRect.Contains(point) )
			{
				// Help (or the custom button) fires on any release over the right slot, with no
				// matching press.
				if( (onHelpButton != null) && (_helpEnabled) )
				{
					onHelpButton(this,EventArgs.Empty);
				}
				else if( (onCustomButton != null) && (_customEnabled) )
				{
					onCustomButton(this,EventArgs.Empty);
				}
			}

			// The highlight is cleared on every release, and only the rectangle that was
			// highlighted is repainted.
			ButtonsPressed PreviousButtonPressed = _barPressedGraphical;
			_barPressedGraphical = ButtonsPressed.Up;

			switch(PreviousButtonPressed)
			{
				case ButtonsPressed.backDown:
					Invalidate(_leftButtonRect);
					break;
				case ButtonsPressed.downDown:
					Invalidate(_downButtonRect);
					break;
				case ButtonsPressed.upDown:
					Invalidate(_upButtonRect);
					break;
				default:
					break;
			}
			base.OnMouseUp (e);
		}

		/// <summary>
		/// Moves the highlight to whichever of left, up or down lies under the pointer, whether or
		/// not a mouse button is held. This changes only drawing, since events depend on
		/// _barPressedLogical. Each move invalidates both the old and the new rectangle.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			if( _leftButtonRect.Contains(point))
			{
				switch(_barPressedGraphical)
				{
					case ButtonsPressed.Up:
						_barPressedGraphical = ButtonsPressed.backDown;
						Invalidate(_leftButtonRect);
						break;
					case ButtonsPressed.downDown:
						_barPressedGraphical = ButtonsPressed.backDown;
						Invalidate(_downButtonRect);
						Invalidate(_leftButtonRect);
						break;
					case ButtonsPressed.upDown:
						_barPressedGraphical = ButtonsPressed.backDown;
						Invalidate(_upButtonRect);
						Invalidate(_leftButtonRect);
						break;
					default:
						break;
				}
			}
			else if( _upButtonRect.Contains(point) )
			{
				switch(_barPressedGraphical)
				{
					case ButtonsPressed.Up:
						_barPressedGraphical = ButtonsPressed.upDown;
						Invalidate(_upButtonRect);
						break;
					case ButtonsPressed.backDown:
						_barPressedGraphical = ButtonsPressed.upDown;
						Invalidate(_upButtonRect);
						Invalidate(_leftButtonRect);
						break;
					case ButtonsPressed.downDown:
						_barPressedGraphical = ButtonsPressed.upDown;
						Invalidate(_upButtonRect);
						Invalidate(_downButtonRect);
						break;
					default:
						break;
				}
			}
			else if( _downButtonRect.Contains(point) )
			{
				switch(_barPressedGraphical)
				{
					case ButtonsPressed.downDown:
						break;
					case ButtonsPressed.Up:
						_barPressedGraphical = ButtonsPressed.downDown;
						Invalidate(_downButtonRect);
						break;
					case ButtonsPressed.backDown:
						_barPressedGraphical = ButtonsPressed.downDown;
						Invalidate(_downButtonRect);
						Invalidate(_leftButtonRect);
						break;
					case ButtonsPressed.upDown:
						_barPressedGraphical = ButtonsPressed.downDown;
						Invalidate(_upButtonRect);
						Invalidate(_downButtonRect);
						break;
					default:
						break;
				}
			}
			else
			{
				// Leaving the three tracked buttons clears the highlight, so releasing elsewhere
				// draws nothing as pressed.
				ButtonsPressed PreviousButtonPressed = _barPressedGraphical;
				_barPressedGraphical = ButtonsPressed.Up;

				switch(PreviousButtonPressed)
				{
					case ButtonsPressed.downDown:
						Invalidate(_downButtonRect);
						break;
					case ButtonsPressed.backDown:
						Invalidate(_leftButtonRect);
						break;
					case ButtonsPressed.upDown:
						Invalidate(_upButtonRect);
						break;
					default:
						break;
				}
			}
			base.OnMouseMove (e);
		}

		/// <summary>
		/// Hides Control.Height, so _textOnly is updated only when the height is set through a
		/// BottomBar-typed reference. Example: ButtonSize 32 and height 24 switch to text-only
		/// drawing.
		/// </summary>
		public new int Height
		{
			get
			{
				return base.Height;
			}

			set
			{
				base.Height = value;
				if( base.Height < SkinEngine.FixedScreenSizes.ButtonSize )
				{
					_textOnly = true;
				}
				else
				{
					_textOnly = false;
				}
			}
		}

		/// <summary>
		/// Repaints only the text band, and only when the value changes.
		/// </summary>
		public string TopLine
		{
			get
			{
				return _topLine;
			}

			set
			{
				if( _topLine != value)
				{
					_topLine = value;
					Invalidate(_textRect);
				}
			}
		}

		/// <summary>
		/// Copied into _rightText only when CustomEnabled turns true, so a later change does not
		/// reach the label until custom is re-enabled.
		/// </summary>
		public string Custom
		{
			get
			{
				return _custom;
			}
			set
			{
				_custom = value;
			}
		}

		/// <summary>
		/// Repaints only the down arrow's rectangle when the value changes.
		/// </summary>
		public bool DownEnabled
		{
			get
			{
				return _downEnabled;
			}
			set
			{
				if(_downEnabled != value)
				{
					_downEnabled = value;
					Invalidate(_downButtonRect);
				}
			}
		}

		public bool UpEnabled
		{
			get
			{
				return _upEnabled;
			}
			set
			{
				if(_upEnabled != value)
				{
					_upEnabled = value;
					Invalidate(_upButtonRect);
				}
			}
		}

		/// <summary>
		/// Does nothing if the state is unchanged. Otherwise it calls OnResize directly because
		/// turning help or custom on or off moves the arrow slots, then repaints the whole bar.
		/// </summary>
		public BottomBarStates BarState
		{
			get
			{
				return _barState;
			}

			set
			{
				if(_barState != value)
				{
					_barState = value;
					switch(_barState)
					{
						case BottomBarStates.Empty:
							// Order matters: BackEnabled is set before OKEnabled, so in OKAndHelp
							// the OK bitmaps, set last, win the shared left slot.
							this.ShowArrows=false;
							this.BackEnabled = false;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = false;
							this.LangScreenOkEnabled = false;
							break;
						case BottomBarStates.ArrowsOnly:
							this.ShowArrows = true;
							this.BackEnabled = false;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = false;
							this.LangScreenOkEnabled = false;
							break;
						case BottomBarStates.BackAndArrows:
							this.ShowArrows = true;
							this.BackEnabled = true;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = false;
							this.LangScreenOkEnabled = false;
							break;
						case BottomBarStates.BackAndCustom:
							this.ShowArrows = false;
							this.BackEnabled = true;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = true;
							this.LangScreenOkEnabled = false;
							break;
						case BottomBarStates.BackAndCustomAndArrows:
							this.ShowArrows = true;
							this.BackEnabled = true;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = true;
							this.LangScreenOkEnabled = false;
							break;
						case BottomBarStates.BackOnly:
							this.ShowArrows = false;
							this.BackEnabled = true;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = false;
							this.LangScreenOkEnabled = false;
							break;
						case BottomBarStates.OKAndHelp:
							this.ShowArrows = true;
							this.BackEnabled = false;
							this.OKEnabled = true;
							this.HelpEnabled = true;
							this.CustomEnabled = false;
							this.LangScreenOkEnabled = false;
							break;
						case BottomBarStates.BackAndLangOk:
							this.ShowArrows = false;
							this.BackEnabled = true;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = false;
							this.LangScreenOkEnabled = true;
							break;
						case BottomBarStates.BackArrowsAndLangOk:
							this.ShowArrows = true;
							this.BackEnabled = true;
							this.OKEnabled = false;
							this.HelpEnabled = false;
							this.CustomEnabled = false;
							this.LangScreenOkEnabled = true;
							break;
					}
					this.OnResize(EventArgs.Empty);
					this.Invalidate();
				}
			}
		}


		/// <summary>
		/// Write-only. Turning it off leaves the OK bitmaps and text in place until BackEnabled
		/// next turns true and replaces them.
		/// </summary>
		bool OKEnabled
		{
			set
			{
				if(_OKEnabled != value)
				{
					_OKEnabled = value;
					if(_OKEnabled)
					{
						_leftButton = SkinEngine.OKButtonUp;
						_leftButtonDown = SkinEngine.OKButtonDown;
						_leftText = LanguageEngine.GetString(LanguageEngine.GetString("OK"));
					}
				}
			}
		}

		/// <summary>
		/// Unlike BarState, this setter neither recomputes the layout nor repaints, so the button
		/// moves or appears only after a later resize or paint.
		/// </summary>
		public bool LangScreenOkEnabled
		{
			get
			{
				return _LangScreenOkEnabled;
			}
			set
			{
				if(_LangScreenOkEnabled != value)
				{
					_LangScreenOkEnabled = value;
				}
			}
		}

		/// <summary>
		/// Shares the right slot with the custom button; the same bitmap is used for the up and
		/// pressed states.
		/// </summary>
		bool HelpEnabled
		{
			set
			{
				if(_helpEnabled != value)
				{
					_helpEnabled = value;
					if(_helpEnabled)
					{
						_rightButton = SkinEngine.HelpButton;
						_rightButtonDown = SkinEngine.HelpButton;
						_rightText = LanguageEngine.GetString("Help");
					}
				}
			}
		}

		/// <summary>
		/// Takes the play bitmaps and the current Custom text for the right slot; HelpEnabled is
		/// assigned first in BarState, and OnMouseUp checks help before custom.
		/// </summary>
		bool CustomEnabled
		{
			set
			{
				if(_customEnabled != value)
				{
					_customEnabled = value;
					if(_customEnabled)
					{
						_rightButton = SkinEngine.PlayButton;
						_rightButtonDown = SkinEngine.PlayButtonDown;
						_rightText = _custom;
					}
				}
			}
		}

		bool BackEnabled
		{
			set
			{
				if(_backEnabled != value)
				{
					_backEnabled = value;
					if(_backEnabled)
					{
						_leftButton = SkinEngine.BackArrow;
						_leftButtonDown = SkinEngine.BackArrowDown;
						_leftText = LanguageEngine.GetString("Back");
					}
				}
			}
		}

		/// <summary>
		/// Only stores the flag; BarState's Invalidate makes the arrows appear or vanish.
		/// </summary>
		bool ShowArrows
		{
			set
			{
				if(_showArrows != value)
				{
					_showArrows = value;
				}
			}
		}

		/// <summary>
		/// The black background is what the white text-only labels and the top white line are drawn
		/// against.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96*1F, 96 *1F);
			this.AutoScaleMode = AutoScaleMode.Dpi;

			this.BackColor = System.Drawing.Color.Black;

			this.Name = "BottomBar";
			this.ResumeLayout(false);

		}
	}
}
