/*
 * A toggle control that the host paints into a shared screen bitmap instead of Windows Forms
 * painting it. Keyboard input (non-touch screens only) and mouse input flip Checked and raise
 * CheckBoxValChange, while changing Checked or gaining focus raises OnInvalidate so the host
 * repaints. OnPaint draws the tick or cross image into a private buffer and copies that buffer to
 * the host bitmap at ControlRect, adding a dashed outline when focused. OnResize drops the buffer
 * so the next paint rebuilds it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
	/// <summary>
	/// Summary description for CheckBoxControl.
	/// </summary>
	public class CheckBoxControl : AbstractCustomControl, ICustomControl
	{

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		public const bool Editable = true;
		public void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	
		public event EventHandler CheckBoxValChange;

		public event EventHandler onFocusUpdate;

		private bool _focused;

		public System.Drawing.Color BackColour;

		/// <summary>
		///Returns true iffcontrol is in Focus
		///sets true iff has focus
		/// </summary>
		public bool Focused{
	   		get{return _focused;}
			// Setting true goes through OnGotFocus, which raises onFocusUpdate and then
			// OnInvalidate; setting false calls OnLostFocus, which is empty, so losing focus by
			// itself asks for no repaint.
			set{
				_focused = value;
				if (value) 
					this.OnGotFocus();
				else 
					this.OnLostFocus();
			}
		}
		public System.Drawing.Rectangle ClientRectangle
		{
			get{return ControlRect;}
		} 


		public void  Control_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (!ThePlayer.IsTouchScreen)
			{
				// Up is ignored; Left, Right and Enter each toggle Checked and raise
				// CheckBoxValChange, so any of the three flips the box.
				switch ((Keys)e.KeyValue)
				{
					case Keys.Up:
						break;
					case Keys.Left:
						this.Checked = !this.Checked;
						if (CheckBoxValChange != null)
							CheckBoxValChange(this, System.EventArgs.Empty);
						break;
					case Keys.Right:
						this.Checked = !this.Checked;
						if (CheckBoxValChange != null)
							CheckBoxValChange(this, System.EventArgs.Empty);
						break;
					case Keys.Enter:
						this.Checked = !this.Checked;
						if (CheckBoxValChange != null)
							CheckBoxValChange(this, System.EventArgs.Empty);
						break;
				}
			}
		}




		//methods to handle and forward on gotFocus events / lostFocus events
		public void OnGotFocus()
		{
			if (this.onFocusUpdate != null)
				this.onFocusUpdate(this, System.EventArgs.Empty);

			//Make thise component redraw with the focus indicator
			if (this.OnInvalidate != null)
				this.OnInvalidate(this, System.EventArgs.Empty);

		}

		public event EventHandler OnInvalidate;

       
		public void OnLostFocus(){
		}
		private Rectangle _checkBoxRect = new Rectangle();
		private System.Drawing.Rectangle ControlRect = new Rectangle();
		public CheckBoxControl()
		{
			// The control is the check image plus 10 pixels in each direction, leaving a 5-pixel
			// margin on every side; a 20x20 tick gives a 30x30 control.
			Height = this.CheckedImage.Height +10;
			Width = this.CheckedImage.Width +10;
			ControlRect = new Rectangle(this.Location.X,
				this.Location.Y, Width, Height);
			_checkBoxRect = new Rectangle(Location.X + 5, Location.Y + 5, CheckedImage.Width, CheckedImage.Height);    
		}
		
		public void OnPaint(Bitmap fullScreen)
		{
			SolidBrush bgBrush = new SolidBrush(BackColour);
			ImageAttributes imageAttr = new ImageAttributes();
			
			Graphics offScreen =  Graphics.FromImage(fullScreen);

			// The buffer is sized from ControlRect as it stands before the refresh two lines
			// below, and it is kept between paints until OnResize clears it.
			if(_offScreen == null)
			{
				_offScreen = new Bitmap(ControlRect.Width, ControlRect.Height);
			}
			ControlRect = new Rectangle(Location.X, Location.Y, this.Width, this.Height);
			Graphics TextG =  Graphics.FromImage(_offScreen);
			TextG.Clear(BackColour);
			
			
			Pen goodDash = new Pen(Color.Black);
			if (_checked)
			{
				TextG.DrawImage(CheckedImage, _checkBoxRect, 0, 0, CheckedImage.Width, CheckedImage.Height, GraphicsUnit.Pixel, imageAttr);
			}
			else
			{
				TextG.DrawImage(UnCheckedImage, _checkBoxRect, 0, 0, UnCheckedImage.Width, UnCheckedImage.Height, GraphicsUnit.Pixel, imageAttr);
			}


			if (_focused){
				goodDash.Dispose();
				goodDash = new Pen(Color.Black, 1);
				goodDash.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				// The outline runs from one pixel above and left of the control to one pixel past
				// its right and bottom edges, so the later copy of the buffer into ControlRect
				// does not paint over it.
				offScreen.DrawRectangle (goodDash, ControlRect.X-1, ControlRect.Y-1, ControlRect.Width+1, ControlRect.Height+1);
			}
			offScreen.DrawImage(_offScreen, ControlRect, 0, 0, Width, Height, GraphicsUnit.Pixel, imageAttr);
			imageAttr.Dispose();
			goodDash.Dispose();
			TextG.Dispose();
			offScreen.Dispose();
			bgBrush.Dispose();
		}

		public void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			// A mouse release toggles without any position check; OnMouseDown only sets focus.
			this.Checked = !this.Checked;
			if (CheckBoxValChange != null)
				CheckBoxValChange(this, System.EventArgs.Empty);

		}

		public System.Drawing.Bitmap CheckedImage = SkinEngine.Tick;
		public System.Drawing.Bitmap UnCheckedImage = SkinEngine.Cross;
		private bool _checked;
		private Bitmap _offScreen;
		
		public bool Checked
		{
			get{return _checked;}
			set
			{
				// Every set raises OnInvalidate, even one to the same value; CheckBoxValChange is
				// raised only by the input handlers, so setting Checked from code reports no
				// change.
				_checked = value;
				if (OnInvalidate != null)
				{
					OnInvalidate(this, System.EventArgs.Empty);
				}
			}
		}

		public void OnResize(Control e)
		{
			ControlRect = new Rectangle(this.Location.X,
				this.Location.Y, Width, Height);
			// With the buffer cleared, OnPaint allocates a new one at the current size.
			this._offScreen = null;
		}

		public void OnMouseDown(MouseEventArgs e)
		{
			this.Focused = true;
		}
		public void OnMouseMove(System.Windows.Forms.MouseEventArgs e){}
	}
}
