/*
 * A label that the host paints into a shared screen bitmap. It shows either wrapped text over an
 * optional stretched image, or, when imageType is set, a single image on a filled background.
 * SkinEngine.SplitStringIntoLines splits the text into lines, which are centred vertically when
 * they fit and can also be centred horizontally line by line. OnResize recomputes the bounds and,
 * when AutoHeight is on, sets Height to fit the wrapped text. Setting Text or gaining focus raises
 * OnInvalidate, and a mouse press or the Return key raises onMouseDown_Label.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace mScapePlayer
{
	/// <summary>
	/// Summary description for LabelControl.
	/// </summary>
	public class LabelControl : AbstractCustomControl, ICustomControl
	{
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public event EventHandler onMouseDown_Label;

		private bool _focused;


		public event EventHandler onFocusUpdate;
			
		/// <summary>
		/// Defines if this control has the focus or not.
		/// </summary>
		public bool Focused
		{
			get{return _focused;}
			set{
				// True goes through OnGotFocus, which raises onFocusUpdate and then OnInvalidate;
				// false calls an empty handler, so no repaint is requested.
				_focused = value;
				if (value) 
					this.OnGotFocus();
				else 
					this.OnLostFocus();
			}
		}

		public System.Drawing.Rectangle ClientRectangle
		{
			get
			{
				return _thisRect;
			}
		}

		private string _fullText="";
		public System.Drawing.Rectangle _thisRect = new Rectangle();

		public System.Drawing.Color BackColour;
		private System.Drawing.Font _font;
		public int size;

		public bool imageType;
		private System.Drawing.Bitmap _image;
		public System.Drawing.Color colour;
		public bool bold;
		public System.Drawing.StringFormat _strFrt = new StringFormat();

		public System.Drawing.Bitmap image
		{
			get{return _image;}
			set{_image = value;}
		}

		private bool _centerText;

		public bool CenterText
		{
			get{return _centerText;}
			set{_centerText = value;}
		}

		public System.Drawing.Font Font
		{
			get{return _font;}
			set{_font = value;}
		}
		public string Text
		{
			get{return _fullText;}
			set
			{ _fullText = value;
				if (this.OnInvalidate != null)
				{
					OnInvalidate(this, System.EventArgs.Empty);
				}
			}
		}

				
		private System.Drawing.Bitmap TextBuffer;
		public LabelControl()
		{
			size = 8; 
			imageType = false;
			bold = false;
			colour = Color.Black;
		}


		public void OnPaint(Bitmap fullScreen)
		{
			Graphics offScreen = Graphics.FromImage(fullScreen);

			_thisRect = new Rectangle(this.Location.X,
				this.Location.Y, this.Width, this.Height);
			
			if (!this.imageType)
			{
				if (this.TextBuffer == null)
				{
					TextBuffer = new Bitmap(this.Width, this.Height);
				}
				Graphics TextG = Graphics.FromImage(TextBuffer);
				TextG.Clear(BackColour);

				int offsetV = 0;
				SolidBrush bgBrush = new SolidBrush(BackColour);
				if (this.image != null)
					offScreen.DrawImage(_image, _thisRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, new ImageAttributes());
				// Line height comes from measuring the sample word "Text" in the label's font, so
				// every line gets the same height whatever it contains.
				SizeF txtSize = offScreen.MeasureString("Text", this._font);
				int txtHeight = (int)txtSize.Height;
				string[] txtLines = SkinEngine.SplitStringIntoLines(this.Text, this._font, this.Width, offScreen);
				bgBrush.Color = colour;
				// Vertical centring applies only when all lines fit: Height 60 with two 15-pixel
				// lines gives offsetV = (60 - 30) / 2 = 15. If they do not fit, drawing starts at
				// the top and runs past the bottom.
				if (txtLines.Length*txtHeight < this.Height)
				{
					offsetV = (this.Height - txtLines.Length * txtHeight) / 2;
				}
				for (int i = 0; i < txtLines.Length; i++)
				{
					int offsetH = 0;
					if(_centerText){
						// Each line is centred on its own measured width, so lines of different
						// lengths share the same middle.
						offsetH = (this.Width - (int)offScreen.MeasureString(txtLines[i], this._font).Width) /  2;
					}
					Rectangle r = new Rectangle(this.Location.X+offsetH, this.Location.Y + offsetV ,this.Width,txtHeight);
					offScreen.DrawString(txtLines[i],this._font, bgBrush,r,this._strFrt);
					offsetV += txtHeight;

				}
				TextG.Dispose();
			}
			else
			{
				
				SolidBrush _bgBrush = new SolidBrush(BackColour);
				// In image mode the area is filled first, so a null image still clears the label;
				// a non-null image is stretched over the whole rectangle.
				offScreen.FillRectangle(_bgBrush, _thisRect);
				if (this.image != null)
					offScreen.DrawImage(_image, _thisRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, new ImageAttributes());
			}

			if (_focused){
				Pen goodDash = new Pen(Color.Black, 1);
				goodDash.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				// The dashed outline lies one pixel outside the bounds and is drawn last, so it
				// sits over the text or image.
				offScreen.DrawRectangle (goodDash, this._thisRect.X-1, this._thisRect.Y-1, this._thisRect.Width+1, this._thisRect.Height+1);
			}
			offScreen.Dispose();
		}

		public void Control_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch ((Keys)e.KeyValue)
			{
				// Return acts like a tap and raises the same onMouseDown_Label event as
				// OnMouseDown, but it does not set focus.
				case Keys.Return:
					if (this.onMouseDown_Label != null)
						this.onMouseDown_Label(this, System.EventArgs.Empty);
					break;
			}
		}

		public void OnResize(System.Windows.Forms.Control e)
		{
			_thisRect = new Rectangle(this.Location.X,
				this.Location.Y, this.Width, this.Height);
			ReSizeControl(e);
		}

		private bool _autoHeight = false;

		public bool AutoHeight
		{
			get {return _autoHeight;}
			set {_autoHeight = value;}
		}

		public void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			this.Focused = true;
			if (this.onMouseDown_Label != null)
				this.onMouseDown_Label(this, System.EventArgs.Empty);
		}




		private void ReSizeControl(Control e)
		{
			// Only text labels are measured. A null font falls back to SkinEngine.NormalFont here,
			// and because OnPaint reads the same field, it then uses that font too.
			if(!this.imageType){
				if (_font == null){
					_font = SkinEngine.NormalFont;
				}

				int height;
				using(Graphics g = e.CreateGraphics())
				{
					string[] txtLines = SkinEngine.SplitStringIntoLines(this.Text, this._font, this.Width, g);
					// Height is the wrapped line count times the sample line height; three lines
					// of 13 pixels give 39. The result is applied only when AutoHeight is on.
					height = txtLines.Length * (int)g.MeasureString("Text", this._font).Height ;
				}
			
				if (this.AutoHeight)
				{
					this.Height = height;
				}
				// The text buffer is dropped so that OnPaint reallocates it at the current size.
				this.TextBuffer = null;
			}
		}





		//methods to handle and forward on gotFocus events / lostFocus events
		public void OnGotFocus()
		{
			if (this.onFocusUpdate != null)
				this.onFocusUpdate(this, System.EventArgs.Empty);
			//Make thise component redraw with the focus indicator
			if (this.OnInvalidate != null)
				OnInvalidate(this, System.EventArgs.Empty);

		}

		public event EventHandler OnInvalidate;

		public void OnLostFocus()
		{
		}



		public void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			//do nothing
		}

		//not used

		public void OnMouseMove(System.Windows.Forms.MouseEventArgs e){}



            
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
	}
}
