using System;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;

using GartaFen.ClientLib;
using GartaFen.Core;
using GartaFen.Core.Utils;
using static mScapePlayer.mScapePlayer;

namespace mScapePlayer
{
	public class SliderControl:AbstractCustomControl, ICustomControl
	{
		public const bool Editable = true;

		private Rectangle _sliderRect   = new Rectangle();
		private Rectangle ControlRect = new Rectangle();

		public Color BackColour;

		public Bitmap _sliderImage = SkinEngine.SettingsSlider;
		private int _sliderSize ;
		private int _border;
		private int _sideBorder ;
		private Bitmap _offScreen ;
		private int preValue ;

		StreamedAudioUtils audio = new StreamedAudioUtils();

		private bool _soundeffect;

		public event EventHandler SliderValChange;

		private IContainer components = null;

		public SliderControl()
		{
			_sliderSize = _sliderImage.Width;
			// The track is inset by half the knob plus 5, so the knob stays inside the control at
			// 0 and 100. For example, a 20px knob gives a border of 15.
			_border = (_sliderSize / 2) + 5;

			_sideBorder = _border;

			// The knob image height plus 5px above and 5px below, matching the knob's Y offset of
			// 5 in MoveSlider.
			Height = _sliderImage.Height + 10; // 10 is preset in SkinEngine folder's height

			// Width has not been set yet at this point, so this rectangle is rebuilt in OnResize
			// and OnPaint.
			ControlRect     = new Rectangle(this.Location.X,this.Location.Y,Width,Height);
		}

		protected void Dispose(bool disposing)
		{
			if(disposing)
				if(components != null)
					components.Dispose();
		}

		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
		}

		private bool _focused;

		public event EventHandler onFocusUpdate;		

		public bool Focused{
			get {  return _focused;  }
			set {  _focused=value; if(value) this.OnGotFocus(); else this.OnLostFocus(); }
		}

		
		// tells the user it has got the focus on the slider
		public void OnGotFocus()
		{
			// Tell the parent that the focused control has changed
			if (this.onFocusUpdate!=null)
				this.onFocusUpdate(this,EventArgs.Empty);

			// This redraws the knob at the unchanged value. Since newValue equals preValue,
			// MoveSlider plays no sound here.
			MoveSlider(preValue);
		}

		//tells the user it has lost the focus on the slider
		public void OnLostFocus()
		{
			MoveSlider(preValue);
		}

		public event EventHandler OnInvalidate;
		public void Control_KeyDown(object sender, KeyEventArgs e)
		{
			//Only check for these key events if has been alerted to right button by client
			//= "you are on this menu option now"
			if(!ThePlayer.IsTouchScreen)
			{
				switch(e.KeyValue)
				{
					// up arrow
					case 38:
						break;
						// left arrow
					case 37:
						audio.stop();
						// The SliderValue setter clamps the result to 0..100, so repeated presses
						// stop at the ends.
						SliderValue -=6;
						if (SliderValChange!=null)
							SliderValChange(this,EventArgs.Empty);
						break;

						// right arrow
					case 39:
						audio.stop();
						SliderValue +=6;
						if (SliderValChange!=null)
							SliderValChange(this,EventArgs.Empty);
						break;
					default:
						break;
				}
			}
		}

		public bool SoundEffects
		{
			get { return _soundeffect; }
			set { 
				_soundeffect = value;
				if (value)  // true
				{
					System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
					String name = myAssembly.GetName().Name.ToString();
					// The sound is an embedded resource named after the assembly, with ".ding.wav"
					// appended.
					Stream stream = myAssembly.GetManifestResourceStream(name+".ding.wav");
					if(stream!=null)
					{
						if(!audio.AudioInitialize(stream))
						{
							Tracer.Debug("Audio object could not be initialised.");
							return;
						}
					}
					else
						Tracer.Debug(" Stream is empty.");
				}
			}
		}

		public int SliderValue
		{

			get {  return preValue;   }
			set{
				if ( value > 100)
					value=100;
				if ( value < 0)
					value=0;

				MoveSlider(value);

				// This is stored after MoveSlider, which compares the new value against the old
				// one to decide whether to play a sound.
				preValue =  value;
			}
		}

		public Rectangle ClientRectangle
		{
			get { return ControlRect; }
		}

		// need to overwrite OnPaint of TouchControl and do all the drawing in this class
		// paint is called one time only and need to loop through all the layers and paint
		// each and every one of them on the full screen bitmap before throwing it onto the
		// screen
		public void OnPaint(Bitmap fullScreen)
		{
			SolidBrush brush = new SolidBrush(BackColour);
			Graphics gfx     = System.Drawing.Graphics.FromImage( fullScreen );
			// The buffer is only created when missing. OnResize clears it so it is recreated at
			// the new size.
			if(_offScreen == null)
				_offScreen = new Bitmap(ControlRect.Width, ControlRect.Height);

			ControlRect = new Rectangle(this.Location.X,this.Location.Y, Width, Height);
			Graphics g       = System.Drawing.Graphics.FromImage(_offScreen);
			g.Clear(BackColour);

			Pen myPen = new Pen(Color.Black);
			myPen = new Pen(Color.Black, 3);

			myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

			brush.Color =  Color.Black;

			
			g.DrawLine(myPen, _sideBorder + 1, _sliderSize / 2 + 4, Width - _sideBorder-1, _sliderSize / 2 + 4);
			g.DrawLine(myPen, _sideBorder, _sliderSize / 2 + 5, Width - _sideBorder, _sliderSize / 2 + 5);
			g.DrawLine(myPen, _sideBorder + 1, _sliderSize / 2 + 6, Width - _sideBorder-1, _sliderSize / 2 + 6);

			Rectangle destRect = new System.Drawing.Rectangle(_sliderRect.X, _sliderRect.Y, _sliderRect.Width, _sliderRect.Height);
			
			g.DrawImage(_sliderImage, destRect, 0+0, 0+0, _sliderImage.Width, _sliderImage.Height, System.Drawing.GraphicsUnit.Pixel, new ImageAttributes() );

			if(_focused) 
			{
				myPen = new Pen(Color.Black, 1);
				myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				// The dotted focus frame goes on the full-screen bitmap, 1px outside the control,
				// so the offscreen copy does not cover it.
				gfx.DrawRectangle(myPen, ControlRect.X-1, ControlRect.Y-1, ControlRect.Width+1, ControlRect.Height+1);
			}
			gfx.DrawImage(_offScreen,ControlRect, 0+0, 0+0, Width, Height, System.Drawing.GraphicsUnit.Pixel, new ImageAttributes() );
			g.Dispose();
			gfx.Dispose();
		}

		public void OnMouseDown(MouseEventArgs e)
		{
			Focused = true;

			// Maps the touch X onto 0..100 across the track between the side borders. For example,
			// with Width=200 and border 15, control-relative x=15 gives 0 and x=185 gives 100.
			// Outside values are clamped by the setter.
			int newValue = (int)(100*(e.X-ControlRect.X-(float)_sideBorder)/(Width-(float)2*_sideBorder));

			// Changes of 5 or less are ignored to filter touch jitter. This means a tap near the
			// current value does not move the knob.
			if((Math.Abs(newValue - SliderValue)) <= 5)
				return; // not enough movement


			// change has occured so inform our parent control of our new state
			if(_soundeffect)
				audio.stop();
				
				
			SliderValue = newValue;
			if(SliderValChange!=null)SliderValChange(this, EventArgs.Empty);
		}

		public void OnMouseUp	(MouseEventArgs e)
		{
			// The feedback sound for the final value plays when the finger lifts.
			if(_soundeffect)
				audio.play(preValue);
		}
		public void OnMouseMove(MouseEventArgs e)
		{
			int newValue = (int)(100*(e.X-ControlRect.X-(float)_sideBorder)/(Width-(float)2*_sideBorder));

			if((Math.Abs(newValue - SliderValue)) <= 5)
				return; // not enough movement

			// move was considerable 5 is just used to avoid noise

			if(Math.Abs(newValue - SliderValue) > 10)
				if(_soundeffect)
					audio.stop();

			// change has occured so inform our parent control of our new state
			SliderValue = newValue;
			if(SliderValChange!=null)
				SliderValChange(this, EventArgs.Empty);
		}

		public void OnResize(Control e)
		{
			ControlRect     = new Rectangle(this.Location.X,this.Location.Y,Width,Height);
			_offScreen		= null;
			MoveSlider(this.SliderValue);
		}

		private void MoveSlider(int newValue)
		{
			// The knob's left edge centres it on the value. For example, Width=200, border 15,
			// value 50 and knob 20 give 170*50/100+15-10=90.
			_sliderRect = new Rectangle((Width-2*_sideBorder)*newValue/100+_sideBorder-(_sliderSize/2),5,_sliderSize,_sliderSize);
			// only play it if the change is higher than 5
			if((Math.Abs(newValue - preValue)) > 5)
			{
				if(_soundeffect)
					audio.play(newValue);
			}
		
			if(OnInvalidate!=null)
				OnInvalidate(this, EventArgs.Empty);

		}

	}

}
