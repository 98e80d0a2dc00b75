/*
 * A borderless modal message box that draws its own wrapped text and one or two skinned buttons,
 * then reports which button was chosen. Callers set Info and, if wanted, Button1 and Button2
 * before showing it. ShowDialog calls OnActivated, which runs ReCalcSizes. ReCalcSizes wraps the
 * text into lines, lays out the text and button rectangles, and on touch screens sizes and centres
 * the form. OnPaint draws from those rectangles. The mouse and key handlers set the down and
 * looks-down flags; a release or Enter on a pressed button stores the choice in popUpResult and
 * closes the form. The form subscribes to the player's Resize event when constructed and
 * unsubscribes in OnClosing.
 */
using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using GartaFen.Core;
using GartaFen.ClientLib;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace mScapePlayer
{
	/// <summary>
	/// Summary description for PopUpBox.
	/// </summary>
	public class PopUpBox : System.Windows.Forms.Form
	{
		/// <summary>Result of popup request</summary>
		public enum PopUpResult : int 
		{
			/// <summary>Button 1 was pressed</summary>
			Button1 = 0,
			/// <summary>Button 2 was pressed</summary>
			Button2 = 1,
			/// <summary>pop up is still running</summary>
			Running = 2
		};
		// using internationalized button names
		string _button1 = "";
		/// <summary>
		/// An empty caption here selects the single-button layout, because ReCalcSizes and OnPaint
		/// test Button2 against "".
		/// </summary>
		string _button2 = "";
		/// <summary>
		/// Stays null until ReCalcSizes runs, and OnPaint uses that null to trigger a layout before
		/// drawing.
		/// </summary>
		private string[] _lines;
		private string _fullInfo;
		/// <summary>
		/// The constructor replaces this with the screen height minus MinPubBorder; ReCalcSizes
		/// uses it to cap the height of the text area.
		/// </summary>
		private int _maxBoxHeight = 200;
		/// <summary>
		/// Stays Running unless a button press closes the form, so a box closed any other way still
		/// reports Running.
		/// </summary>
		private PopUpResult _popUpResult = PopUpResult.Running;
		private mScapePlayer _player;
		/// <summary>
		/// These are client coordinates filled in by ReCalcSizes. Button 2's rectangle keeps its
		/// empty size until a two-button layout assigns it, so Contains never matches it in the
		/// mouse handlers.
		/// </summary>
		private System.Drawing.Rectangle _textRect = new Rectangle(0, 0, 0, 0);
		private System.Drawing.Rectangle _button1Rect = new Rectangle(0, 0, 0, 0);
		private System.Drawing.Rectangle _button2Rect = new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// This is the source rectangle inside the button bitmap, clipped to the text width when
		/// the art is wider than that.
		/// </summary>
		private System.Drawing.Rectangle _backGroundButtonRect = new Rectangle(0, 0, 0, 0);


		
		// StringFormat to force centering of text
		private StringFormat _stringformat = new StringFormat();

		/// <summary>
		/// Button captions are centred both horizontally and vertically, whereas the body text is
		/// centred only horizontally.
		/// </summary>
		private StringFormat _stringFormatButtons = new StringFormat();
		private Font _buttonFont;
		private Bitmap _buttonBackground;
		private Bitmap _buttonBackGroundDown;

		/// <summary>
		/// A Down flag means a press started on that button, or the keyboard selected it. A
		/// LooksDown flag only decides whether the pressed image is drawn, and it follows the
		/// pointer as it leaves or returns.
		/// </summary>
		private bool _button1Down;
		private bool _button1LooksDown;
		private bool _button2Down;
		private bool _button2LooksDown;

		/// <summary>
		/// Chooses between the grey or blue button images and the matching border colour.
		/// </summary>
		private bool _grey;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Construct a new pop up window
		/// </summary>
		/// <param name="grey">Whether to use the grey (for moscapes) or blue border (for main player) skin</param>
		public PopUpBox(bool grey)
		{
			_grey = grey;

			// Kept so that OnClosing can remove the Resize handler from the same player object.
			_player = mScapePlayer.ThePlayer;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			FormBorderStyle = FormBorderStyle.None;
			Font = SkinEngine.NormalFont;

			_stringformat.Alignment = StringAlignment.Center;
			_stringFormatButtons.Alignment = StringAlignment.Center;
			_stringFormatButtons.LineAlignment = StringAlignment.Center;

			// Re-runs the layout whenever the player resizes; OnClosing removes this handler.
			_player.Resize += new EventHandler(_player_Resize);

			SplashManager.ForceHideSplash();

			// now recalculate the maximum height button stays away from 
			// bottom of screen by FixedScreenSizes.MinPubBorder
			_maxBoxHeight = Screen.PrimaryScreen.Bounds.Height - SkinEngine.FixedScreenSizes.MinPubBorder ;

			// Key presses are handled by translating KeyDown into the KeyPress handler.
			this.KeyDown += new KeyEventHandler(PopUpBox_KeyDown);

			// Without a touch screen, button 1 starts selected so Enter picks it at once, and the
			// form fills the screen. On a touch screen the window state is Normal, so the Size and
			// Location set in ReCalcSizes take effect.
			if( !mScapePlayer.ThePlayer.IsTouchScreen )
			{
				_button1Down = true;
				_button1LooksDown = true;
				WindowState = FormWindowState.Maximized;
			}
			else
			{
				WindowState = FormWindowState.Normal;
			}
		}

		/// <summary>
		/// Up selects button 1 and Down selects button 2, each repainting both buttons; Enter picks
		/// whichever is selected. Right and any other key are not marked handled. On a touch screen
		/// neither button starts selected, so Enter does nothing until Up or Down is pressed.
		/// </summary>
		private void PopUpBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			switch ((Keys)e.KeyChar)
			{
				case Keys.Up:
				{
					_button1Down = true;
					_button1LooksDown = true;
					Invalidate(_button1Rect);
					_button2Down = false;
					_button2LooksDown = false;
					Invalidate(_button2Rect);
					e.Handled = true;
				}
					break;
				case Keys.Down:
				{
					_button1Down = false;
					_button1LooksDown = false;
					Invalidate(_button1Rect);
					_button2Down = true;
					_button2LooksDown = true;
					Invalidate(_button2Rect);
					e.Handled = true;
				}
					break;
				case Keys.Enter:
				{
					if( _button1Down )
					{
						// The choice is passed back through popUpResult, not through the value
						// ShowDialog returns.
						this.DialogResult = DialogResult.None;
						_popUpResult = PopUpResult.Button1;
						this.Close();
					}
					if( _button2Down )
					{
						this.DialogResult = DialogResult.None;
						_popUpResult = PopUpResult.Button2;
						this.Close();
					}
					e.Handled = true;
				} break; 
				case Keys.Right:
					break;
			}
 
		}

		private void PopUpBox_KeyDown(object sender, KeyEventArgs e)
		{
			// The char cast keeps only the low 16 bits of KeyData, which drops modifier bits such
			// as Shift (0x10000). So Shift+Up arrives as plain Up.
			PopUpBox_KeyPress(this, new KeyPressEventArgs((char)e.KeyData));
		}

		private void _player_Resize(object sender, EventArgs e)
		{
			ReCalcSizes();
		}

		/// <summary>
		/// Recalculcate the size of the window (for when new strings are added
		/// after this pop up box is constructed)
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			// Layout runs before the base call, so captions or text set after construction are
			// measured.
			ReCalcSizes();
			base.OnActivated (e);
		}

		/// <summary>
		/// Resolves the default caption and the skin images, picks the text width and the minimum
		/// height for the screen type, wraps the text, clamps its height, stacks the buttons under
		/// it, and centres the content vertically.
		/// </summary>
		private void ReCalcSizes()
		{
			// An empty first caption gets the localized OK text, so every layout has at least one
			// button.
			if(Button1=="")
			{
				// translated
				_button1=LanguageEngine.GetString(LanguageEngine.GetString("OK"));
			}

			if( !_grey )
			{
				_buttonBackground = SkinEngine.PopUpButton;
				_buttonBackGroundDown = SkinEngine.PopUpButtonDown;
			}
			else
			{
				_buttonBackground = SkinEngine.PopUpButtonGrey;
				_buttonBackGroundDown = SkinEngine.PopUpButtonDownGrey;
			}

			// changed to a more reliable test for these situations
			if(_buttonBackground == null)
			{
				// Both checks throw from OnActivated, so Info must be set before ShowDialog is
				// called.
				throw new NullReferenceException("The button background image is null");
			}
            if (_fullInfo == null)
			{
				throw new NullReferenceException("There is no text in this message box");
			}

			_buttonFont = SkinEngine.BoldFont;
			int neededHeight;
			int maxWidth;
			Graphics g;
			int neededFilledHeight;
			int widthOfLargestButton;

			// leave 2 * SkinEngine.FixedScreenSizes.Leftborder pixels to edge border of screen
			if (mScapePlayer.ThePlayer.IsTouchScreen)
			{
				// configure popup size for large screens(> 320x240)
				if (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height)
					maxWidth = (Screen.PrimaryScreen.Bounds.Width/2) + (2 * SkinEngine.FixedScreenSizes.MinPubBorder);
				else
					maxWidth = Screen.PrimaryScreen.Bounds.Width - (2 * SkinEngine.FixedScreenSizes.MinPubBorder) - (2 * SkinEngine.FixedScreenSizes.Leftborder);
				// On a touch screen, a landscape screen gets a width of half the screen plus two
				// MinPubBorder. A portrait screen gets a height of half the screen plus two
				// MinPubBorder; for example, a 480x640 screen with a border of 10 gives
				// 320+20=340.
				if (Screen.PrimaryScreen.Bounds.Height > Screen.PrimaryScreen.Bounds.Width)
					neededFilledHeight = Screen.PrimaryScreen.Bounds.Height/2 + 2 * SkinEngine.FixedScreenSizes.MinPubBorder;
				else
					neededFilledHeight = Screen.PrimaryScreen.Bounds.Height - (2 * SkinEngine.FixedScreenSizes.MinPubBorder) - (2 * SkinEngine.FixedScreenSizes.Leftborder);
			}
			else
			{
				// As before for Phones.
				maxWidth = Screen.PrimaryScreen.Bounds.Width - (2 * SkinEngine.FixedScreenSizes.Leftborder);
				// On phones, both the width and the minimum height are the full screen minus two
				// Leftborder.
				neededFilledHeight = Screen.PrimaryScreen.Bounds.Height - (2 * SkinEngine.FixedScreenSizes.Leftborder);
			}

			// certain button art fits inside the maxWidth change for now
			// configuration changed to maintain consistent button sizes
			if (_buttonBackground.Width >= maxWidth)
			{
				// Art wider than maxWidth is cut to maxWidth in the source rectangle, so
				// widthOfLargestButton never exceeds maxWidth and left never goes negative.
				_backGroundButtonRect = new System.Drawing.Rectangle(0, 0, maxWidth, _buttonBackground.Height);
			}
			else
			{
				_backGroundButtonRect = new System.Drawing.Rectangle(0, 0, _buttonBackground.Width, _buttonBackground.Height);
			}
            
			widthOfLargestButton = _backGroundButtonRect.Width;
			// This centres the buttons within the text width; for example, a maxWidth of 300 and a
			// button of 200 give left = 50.
			int left = (maxWidth -widthOfLargestButton)/2;
			
			// The Graphics object is needed only to measure text while wrapping, and the finally
			// block disposes of it even if wrapping throws.
			g = CreateGraphics();
			try
			{
				_lines = SkinEngine.SplitStringIntoLines(_fullInfo, Font, maxWidth, g);

				// Each line takes FontHeight, so 5 lines at 16 px give a text area 80 px tall.
				_textRect = new Rectangle(SkinEngine.FixedScreenSizes.Leftborder, SkinEngine.FixedScreenSizes.Leftborder, maxWidth, _lines.Length * SkinEngine.FixedScreenSizes.FontHeight);
				if( Button2 == "" )
				{

					// Shrinks the text so that text, one button and three edges fit in
					// _maxBoxHeight; for example, 300 - 3*4 - 40 leaves at most 248 px of text.
					if (_textRect.Height > _maxBoxHeight-3*SkinEngine.FixedScreenSizes.EdgeWidth-_buttonBackground.Height)
						_textRect.Height = _maxBoxHeight-3*SkinEngine.FixedScreenSizes.EdgeWidth-_buttonBackground.Height;
					
					_button1Rect = new Rectangle(left, _textRect.Bottom + SkinEngine.FixedScreenSizes.EdgeWidth, _buttonBackground.Width, _buttonBackground.Height);

					neededHeight = _button1Rect.Bottom + SkinEngine.FixedScreenSizes.EdgeWidth;
				}
				else
				{
					// The two-button case reserves four edges and two button heights in the same
					// way.
					if (_textRect.Height > _maxBoxHeight-4*SkinEngine.FixedScreenSizes.EdgeWidth-2*_buttonBackground.Height)
						_textRect.Height = _maxBoxHeight-4*SkinEngine.FixedScreenSizes.EdgeWidth-2*_buttonBackground.Height;

					_button1Rect = new Rectangle( left, _textRect.Bottom + SkinEngine.FixedScreenSizes.EdgeWidth, _buttonBackground.Width, _buttonBackground.Height );
					// Button 2 sits one edge width below button 1, at the same left position.
					_button2Rect = new Rectangle( left, _button1Rect.Bottom + SkinEngine.FixedScreenSizes.EdgeWidth, _buttonBackground.Width, _buttonBackground.Height );

					neededHeight = _button2Rect.Bottom + SkinEngine.FixedScreenSizes.EdgeWidth;
				}
                
				int heightToUse = neededFilledHeight;

				// tweak to configure popup size for large screens according to a skin
				if (mScapePlayer.ThePlayer.IsTouchScreen)
				{
					// On touch screens the box is never shorter than half the screen.
					if (heightToUse < Screen.PrimaryScreen.Bounds.Height/2)
						heightToUse = Screen.PrimaryScreen.Bounds.Height/2;                
				}

				// Shorter content is moved down by half the spare height to centre it; for
				// example, a target of 240 and a need of 180 shift everything by 30 and make the
				// form 240 tall.
				if (neededHeight < heightToUse)
				{
					int diff = (heightToUse-neededHeight)/2;
					_textRect.Y+=diff;
					_button1Rect.Y+=diff;
					_button2Rect.Y+=diff;
					neededHeight = heightToUse;
				}
			}
			finally
			{
				if( g != null )
				{
					g.Dispose();
				}
			}
			ControlBox = false;

			// Only touch screens set Size and Location here; other screens stay maximized from the
			// constructor.
			if (mScapePlayer.ThePlayer.IsTouchScreen)
			{
				// configure position popup for large screens
				Size = new Size(maxWidth + 2 * SkinEngine.FixedScreenSizes.Leftborder, neededHeight);
				Location = new Point((Screen.PrimaryScreen.Bounds.Width-maxWidth)/2 , (Screen.PrimaryScreen.Bounds.Height-neededHeight)/2);
			}
		}
		/// <summary>
		/// Paint The Pop up box
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// A paint that arrives before activation still gets a layout first.
			if( _lines == null)
			{
				ReCalcSizes();
			}

			Graphics g = e.Graphics;
			SolidBrush black = new SolidBrush(Color.Black);
			Pen blackPen = new Pen(Color.Black);

			if( _grey )
			{
				// The thick border uses a light grey or a light blue, followed by a one-pixel dark
				// grey shadow along the bottom and right edges.
				blackPen.Color = Color.FromArgb( 201, 201, 201 );
			}
			else
			{
				blackPen.Color = Color.FromArgb( 153, 185, 201 );
			}

			blackPen.Width = SkinEngine.FixedScreenSizes.EdgeWidth;
			g.DrawRectangle(blackPen, 1, 1, Width - 3, Height - 3);

			blackPen.Color = Color.DarkGray;
			blackPen.Width = 1;
			g.DrawLines(blackPen, new Point[]
				{
					new Point(0, Height - 1),
					new Point(Width - 1, Height - 1),
					new Point(Width - 1, 0)
				}
				);


			// Each line is drawn below the last one, moving down by that line's measured height
			// while the rectangle shrinks by the same amount.
			Rectangle lineRect = _textRect;

			foreach( string line in _lines )
			{
				g.DrawString(line, Font, black, lineRect, _stringformat);
				int h = (int)g.MeasureString(line, Font).Height;
				lineRect = new Rectangle(lineRect.X, lineRect.Y + h, lineRect.Width, lineRect.Height - h);
			}
			blackPen.Color = Color.Black;
			blackPen.DashStyle = DashStyle.Solid;
			blackPen.Width = 1;

			{
				int halfEdge = SkinEngine.FixedScreenSizes.EdgeWidth/2;

				if( _buttonBackground != null )
				{
					// When exactly one caption is set, a single button is drawn at button 1's
					// rectangle with whichever caption is non-empty.
					if( (Button1 == "" && Button2 != "") || (Button1 != "" && Button2 == "") )
					{
						if( _button1LooksDown )
						{
							g.DrawImage(_buttonBackGroundDown, _button1Rect, _backGroundButtonRect, GraphicsUnit.Pixel);

							// Without a touch screen, a pressed button also gets two offset black
							// outlines as a focus marker.
							if( !mScapePlayer.ThePlayer.IsTouchScreen )
							{
								g.DrawRectangle(blackPen, _button1Rect.Left + 2*halfEdge, _button1Rect.Top + halfEdge, _button1Rect.Width - SkinEngine.FixedScreenSizes.EdgeWidth - halfEdge, _button1Rect.Height - SkinEngine.FixedScreenSizes.EdgeWidth);
								g.DrawRectangle(blackPen, _button1Rect.Left + halfEdge, _button1Rect.Top + halfEdge - 1, _button1Rect.Width - SkinEngine.FixedScreenSizes.EdgeWidth - halfEdge, _button1Rect.Height - SkinEngine.FixedScreenSizes.EdgeWidth);
							}
						}
						else
						{
							g.DrawImage(_buttonBackground, _button1Rect, _backGroundButtonRect, GraphicsUnit.Pixel);
						}
						if( Button1 != "" )
						{
							g.DrawString(Button1, _buttonFont, black, _button1Rect, _stringFormatButtons);
						}
						else
						{
							g.DrawString(Button2, _buttonFont, black, _button1Rect, _stringFormatButtons);
						}

					}
					// When both captions are set, each button is drawn from its own pressed or
					// normal image and its own rectangle.
					if( Button1 != "" && Button2 != "" )
					{
						if( _button1LooksDown )
						{
							g.DrawImage(_buttonBackGroundDown, _button1Rect, _backGroundButtonRect, GraphicsUnit.Pixel);

							if( !mScapePlayer.ThePlayer.IsTouchScreen )
							{
								g.DrawRectangle(blackPen, _button1Rect.Left + 2*halfEdge, _button1Rect.Top + halfEdge, _button1Rect.Width - SkinEngine.FixedScreenSizes.EdgeWidth - halfEdge, _button1Rect.Height - SkinEngine.FixedScreenSizes.EdgeWidth);
								g.DrawRectangle(blackPen, _button1Rect.Left + halfEdge, _button1Rect.Top + halfEdge - 1, _button1Rect.Width - SkinEngine.FixedScreenSizes.EdgeWidth - halfEdge, _button1Rect.Height - SkinEngine.FixedScreenSizes.EdgeWidth);
							}
						}
						else
						{
							g.DrawImage(_buttonBackground, _button1Rect, _backGroundButtonRect, GraphicsUnit.Pixel);
						}
						if( _button2LooksDown )
						{
							g.DrawImage(_buttonBackGroundDown, _button2Rect, _backGroundButtonRect, GraphicsUnit.Pixel);

							if( !mScapePlayer.ThePlayer.IsTouchScreen )
							{
								g.DrawRectangle(blackPen, _button2Rect.Left + 2*halfEdge, _button2Rect.Top + halfEdge, _button2Rect.Width - SkinEngine.FixedScreenSizes.EdgeWidth - halfEdge, _button2Rect.Height - SkinEngine.FixedScreenSizes.EdgeWidth);
								g.DrawRectangle(blackPen, _button2Rect.Left + halfEdge, _button2Rect.Top + halfEdge - 1, _button2Rect.Width - SkinEngine.FixedScreenSizes.EdgeWidth - halfEdge, _button2Rect.Height - SkinEngine.FixedScreenSizes.EdgeWidth);
							}
						}
						else
						{
							g.DrawImage(_buttonBackground, _button2Rect, _backGroundButtonRect, GraphicsUnit.Pixel);
						}
						g.DrawString(Button1, _buttonFont, black, _button1Rect, _stringFormatButtons);
						g.DrawString(Button2, _buttonFont, black, _button2Rect, _stringFormatButtons);
					}
				}
				else
				{
					// With no background image there is nothing to draw, so the box closes.
					this.Close();
				}
				base.OnPaint (e);
			}
		}

		/// <summary>
		/// Show The dialog
		/// </summary>
		/// <returns>The result of the dialog</returns>
		new public DialogResult ShowDialog()
		{
			// Calls DontHideTaskBar and runs the layout through OnActivated before the modal loop
			// starts.
			mScapePlayer.DontHideTaskBar();
			OnActivated(EventArgs.Empty);
			return base.ShowDialog ();
		}


		/// <summary>
		/// Set/Get the text on the second button
		/// </summary>
		public string Button2
		{
			get
			{
				return _button2;
			}
			set
			{
				// changed to a more reliable test for these situations
				if(this.Visible)
				{
					// Captions are locked while the box is shown, because the layout is computed
					// only on activation or resize.
					throw new MemberAccessException("You can not set this text while the pop up is visible");
				}
				_button2 = value;
			}
		}

		/// <summary>
		/// Set/Get the text on the first button
		/// </summary>
		public string Button1
		{
			get
			{
				return _button1;
			}
			set
			{
				// changed to a more reliable test for these situations
				if(this.Visible)
				{
					throw new MemberAccessException("You can not set this text while the pop up is visible");
				}
				_button1 = value;
			}
		}

		/// <summary>
		/// Set the text of the Info field in the pop up box
		/// </summary>
		public string Info
		{
			set
			{
				// Only stores the text; it is wrapped at the next ReCalcSizes.
				_fullInfo = value;
			}
		}

		/// <summary>
		/// Mouse down event handling - needed for buttons
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Each button is tested separately, so a press inside a rectangle marks that button
			// pressed.
			if( _button1Rect.Contains(e.X, e.Y) )
			{
				_button1Down = true;
				_button1LooksDown = true;
				Invalidate(_button1Rect);
			}
			if( _button2Rect.Contains(e.X, e.Y) )
			{
				_button2Down = true;
				_button2LooksDown = true;
				Invalidate(_button2Rect);
			}
			base.OnMouseDown (e);
		}

		/// <summary>
		/// Mouse up event handling - need for buttons
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// A release chooses a button only if it is over that button and the button is marked
			// down. Without a touch screen, button 1 starts marked down, so a release over it also
			// counts.
			if( _button1Rect.Contains(e.X, e.Y) && _button1Down )
			{
				this.DialogResult = DialogResult.None;
				_popUpResult = PopUpResult.Button1;
				this.Close();
			}
			if( _button2Rect.Contains(e.X, e.Y) && _button2Down )
			{
				this.DialogResult = DialogResult.None;
				_popUpResult = PopUpResult.Button2;
				this.Close();
			}
			// Every release clears all press state and repaints both buttons, which cancels a
			// press released outside its button.
			_button1Down = false;
			_button1LooksDown = false;
			_button2Down = false;
			_button2LooksDown = false;
			Invalidate(_button1Rect);
			Invalidate(_button2Rect);

			base.OnMouseUp (e);
		}

		/// <summary>
		/// Mouse move event handling - needed for buttons
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// If the mouse is over a button that was pressed down, make it look down
			if (_button1Rect.Contains(e.X, e.Y) && _button1Down && !_button1LooksDown)
			{
				// Dragging back over a pressed button shows it pressed again.
				_button1LooksDown = true;
				Invalidate(_button1Rect);
			}
			// if the mouse is not over it then make it look up
			if (!_button1Rect.Contains(e.X, e.Y) && _button1LooksDown)
			{
				// Moving off the button shows it raised, but the Down flag is kept, so returning
				// and releasing still chooses it.
				_button1LooksDown = false;
				Invalidate(_button1Rect);
			}
			if (_button2Rect.Contains(e.X, e.Y) && _button2Down && !_button2LooksDown)
			{
				_button2LooksDown = true;
				Invalidate(_button2Rect);
			}
			if (!_button2Rect.Contains(e.X, e.Y) && _button2LooksDown)
			{
				_button2LooksDown = false;
				Invalidate(_button2Rect);
			}
			base.OnMouseMove (e);
		}

		/// <summary>
		/// The result of the pop up box
		/// </summary>
		public PopUpResult popUpResult
		{
			get
			{
				// Read this after ShowDialog returns to learn which button closed the box.
				return _popUpResult;
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Removes the handler added in the constructor; a new delegate for the same method and
			// target matches it.
			_player.Resize -= new EventHandler(_player_Resize);
			base.OnClosing(e);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopUpBox";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
		#endregion

	}
}
