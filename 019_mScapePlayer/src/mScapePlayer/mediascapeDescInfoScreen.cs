/*
 * Shows a mediascape's header as an icon, a centred title, a play button and the description text,
 * all inside a scroller. The constructor picks the play button image from the header's platform
 * version, loads an icon from the content folder next to the file, and then builds the layout. The
 * description is wrapped into lines and drawn into a bitmap by paint, which first sizes that
 * bitmap through calcTextImageSize. OnResize repeats the layout and repaints the description for
 * the new width. Choosing play, by touching the button or pressing Enter or F2, raises the static
 * LoadMscapeEvent with the stored filename.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using GartaFen.ClientLib;
using mScapePlayer;
using GartaFen.Core;

using static GartaFen.Core.Mediascape;
using GartaFen.Core.Utils;

#endregion Using Directives

namespace mScapePlayer
{
	/// <summary>
	/// Info screen for displaying a .mscape description
	/// </summary>
	public class mediascapeDescInfoScreen : BaseInfoScreen
	{
		#region Events
		/// <summary>
		/// Static, so a single subscription receives play requests from every instance of this
		/// screen.
		/// </summary>
		public static event LoadMscapeEventHandler LoadMscapeEvent;
		#endregion Events

		#region Member Variables
		private bool _inUse;
		/// <summary>
		/// Supplies the title, description, platform version and content folder.
		/// </summary>
		private ScriptHeader _header;
		/// <summary>
		/// Size of the description bitmap, recomputed by calcTextImageSize on every paint.
		/// </summary>
		private Rectangle _descriptionRect = new Rectangle();
		private ScrollerControl _scroll = new ScrollerControl();
		private string _filename;
		private LabelControl _labelIconRect = new LabelControl();
		private LabelControl _labelPlayButtonRect = new LabelControl();
		private LabelControl _labelTitleRect = new LabelControl();
		private LabelControl _labelDescriptionRect = new LabelControl();
		private Bitmap _icon;
		private Bitmap _playButton;
		private StringFormat _titleFormat;
		private StringFormat _multiLineFormat;
		private int _border = 5;

		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Constructor, keeps the passed header to draw later.
		/// </summary>
		/// <param name="header">The .mscape header holding title and description</param>
		/// <param name="filename">The .mscape file to load when play is chosen</param>
		public mediascapeDescInfoScreen(ScriptHeader header, string filename)
		{
			_header = header;
			_filename = filename;
			// With no header the screen builds no controls and leaves _icon null, which makes
			// OnResize stop after sizing the scroller.
			if (_header == null)
				return;

			//For right play button
			GartaFen.Core.Utils.TypeUtils.VersionComparison engineCompare = GartaFen.Core.Utils.TypeUtils.DetmineVersionComparison(header.PlatformVersion);
			// A header from the same or a younger toolkit gets the normal play button; any other
			// comparison result shows the warning button instead.
			if (engineCompare == GartaFen.Core.Utils.TypeUtils.VersionComparison.MuchYoungerToolkit  ||
				engineCompare == GartaFen.Core.Utils.TypeUtils.VersionComparison.SlightlyYoungerToolkit  ||
				engineCompare == GartaFen.Core.Utils.TypeUtils.VersionComparison.Same)
				_playButton = SkinEngine.PlayButtonFlat;
			else
				_playButton = SkinEngine.WarningButton;

			BackColor = Color.FromArgb (207,223,229);

			// Path.GetDirectoryName returns null for a null or root path; the icon lookup is then
			// skipped and the default icon is used.
			string folder = Path.GetDirectoryName(filename);
			if (folder != null)
			{
				folder = Path.Combine(folder, header.ContentFolder);
				// The icon is looked for as _icon.jpg in the header's content folder beside the
				// file. For example, C:\Scapes\tour.mscape with content folder "tour" gives
				// C:\Scapes\tour\_icon.jpg.
				_icon = SkinEngine.GetImageCalled(Path.Combine(folder,"_icon.jpg"), false);
			}

			if (_icon == null)
				_icon = SkinEngine.DefaultIcon;

			_titleFormat = new StringFormat();
			_titleFormat.LineAlignment = StringAlignment.Center;
			_titleFormat.Alignment = StringAlignment.Center;
			_multiLineFormat = new StringFormat();
			_multiLineFormat.Alignment = StringAlignment.Center;
			loadControls();

			// Without a touch screen the play button is hidden, and Enter or F2 starts playback
			// instead.
			if (!mScapePlayer.ThePlayer.IsTouchScreen)
				_labelPlayButtonRect.Visible = false;
		}//constructor

		private void loadControls()
		{
			this.Controls.Add(_scroll);
			_scroll.Location = new Point(0, 0);
			_scroll.BackColor = this.BackColor;
			_scroll.Width = this.Width;
			_scroll.Height = this.Height;
			_scroll.onScrollable += new EventHandler(scroll_onScrollable);
			_scroll.offScrollable += new EventHandler(scroll_offScrollable);
			_scroll.onScrolling += new EventHandler(scroll_onScrolling);

			_scroll.AddControls(_labelPlayButtonRect);
			// The button sits at the top right. For example, Width 240 with a 48-pixel button
			// gives x = 240 - 5 - 48 = 187.
			_labelPlayButtonRect.Location = new Point(this.Width - _border - _playButton.Width, _border);
			_labelPlayButtonRect.Width = _playButton.Width;
			_labelPlayButtonRect.Height = _playButton.Height;
			_labelPlayButtonRect.TabStop = true;
			_labelPlayButtonRect.imageType = true;
			_labelPlayButtonRect.image = _playButton;
			_labelPlayButtonRect.BackColour = this.BackColor;
			_labelPlayButtonRect.onMouseDown_Label += new EventHandler(_labelPlayButtonRect_onMouseDown_Label);
				
			_scroll.AddControls(_labelIconRect);
			_labelIconRect.Location = new Point(_border, _border);
			// The icon box takes the play button's size, so both top corners match whatever the
			// icon image measures.
			_labelIconRect.Width = _playButton.Width;
			_labelIconRect.Height =_playButton.Height;
			_labelIconRect.TabStop = false;
			_labelIconRect.imageType = true;
			_labelIconRect.image = _icon;
			_labelIconRect.BackColour = this.BackColor;
			
			_scroll.AddControls(_labelTitleRect);
			_labelTitleRect.Location = new Point(_labelIconRect.Right + _border, _labelIconRect.Top);
			// The title fills the gap between the icon and the play button less two borders. For
			// example, 187 - 10 - 53 = 124.
			_labelTitleRect.Width = _labelPlayButtonRect.Left - 2*_border - _labelIconRect.Right;
			_labelTitleRect.Height = _labelIconRect.Height;
			_labelTitleRect.AutoHeight = true;
			_labelTitleRect.TabStop = false;
			_labelTitleRect.Font = SkinEngine.TitleFont;
			_labelTitleRect.bold = true;
			_labelTitleRect._strFrt.Alignment = StringAlignment.Center;
			_labelTitleRect.Text = _header.Title;
			_labelTitleRect.BackColour = this.BackColor;

			_scroll.AddControls(_labelDescriptionRect);
			// The title uses AutoHeight and may grow past the icon, so the description starts one
			// border below whichever of the two ends lower.
			_labelDescriptionRect.Location = new Point(_border, (_labelTitleRect.Bottom > _labelIconRect.Bottom? 
				_labelTitleRect.Bottom:_labelIconRect.Bottom)	+ _border);
			_labelDescriptionRect.Width = this.Width -2* _border;
			// This height is replaced by calcTextImageSize when paint runs on the last line of
			// this method.
			_labelDescriptionRect.Height = this.Height - 2*_border - _labelIconRect.Bottom ;
			_labelDescriptionRect.TabStop = false;
			_labelDescriptionRect.BackColour = this.BackColor;

			_labelDescriptionRect.imageType = true;
			// The description is shown as a pre-rendered bitmap, not as text on the label.
			_labelDescriptionRect.image = paint();
		}

		void scroll_onScrollable(object sender, EventArgs e)
		{
			// Notify the mScapePlayer that the content is scrollable.
			if (DisplayButtons != null)
				DisplayButtons(true);
		}
		
		void scroll_offScrollable(object sender, EventArgs e)
		{
			// Notify the mScapePlayer to hide scroll UI
			if (DisplayButtons != null)
				DisplayButtons(false);
		}

		void scroll_onScrolling(object sender, EventArgs e)
		{
			// Write a code to enable both scroll bar buttons. mscapePlayer will disable what is at now.
			if (EnableUpButton != null)
				EnableUpButton(true);
			if (EnableDownButton != null)
				EnableDownButton(true);	
			// VScrollValue runs from 0 at the top to 100 at the bottom. After both buttons are
			// enabled, the one pointing past the current end is disabled.
			if (_scroll.VScrollValue == 0 && EnableUpButton != null)
				EnableUpButton(false);
			if (_scroll.VScrollValue == 100 && EnableDownButton != null)
				EnableDownButton(false);
		}


		/// <summary>
		/// Plays the chosen mscape
		/// </summary>
		protected void _labelPlayButtonRect_onMouseDown_Label(object sender, EventArgs e)
		{
			// Passes the file chosen at construction to whoever handles loading.
			if (LoadMscapeEvent != null)
				LoadMscapeEvent(_filename);
		}
		#endregion Constructor

		#region Overrides
		protected override void OnResize(EventArgs e)
		{
			_scroll.Width = this.Width;
			_scroll.Height = this.Height;

			// _icon is null only when the constructor returned early on a null header; in that
			// case no other control was set up, so only the scroller is resized.
			if (_icon == null)
				return;
			this.Font = SkinEngine.BoldFont;
			_labelIconRect.Location = new Point(_border, _border);
			
			// While the content is scrollable, the play button and the description are kept 10
			// pixels further from the right edge.
			if(_scroll.Scrollable)
				_labelPlayButtonRect.Location = new Point(this.Width - _border - _playButton.Width - 10, _border);
			else
				_labelPlayButtonRect.Location = new Point(this.Width - _border - _playButton.Width, _border);
			_labelTitleRect.Location = new Point(_labelIconRect.Right + _border, _labelIconRect.Top);
			_labelTitleRect.Width = _labelPlayButtonRect.Left - 2*_border - _labelIconRect.Right;

			_labelDescriptionRect.Location = new Point(_border, (_labelTitleRect.Bottom > _labelIconRect.Bottom? 
				_labelTitleRect.Bottom:_labelIconRect.Bottom)	+ _border);
			if(_scroll.Scrollable)
				_labelDescriptionRect.Width = this.Width -2* _border - 10;
			else
				_labelDescriptionRect.Width = this.Width -2* _border;
			// Line wrapping depends on the label width, so the description bitmap is rebuilt after
			// every resize.
			_labelDescriptionRect.image = paint();
			
			base.OnResize (e);
		}//OnResize

		public override bool InUse
		{
			set{_inUse = value;}
			get{return _inUse;}
		}
		public override bool Scrolling
		{
			get{return _scroll.Scrollable;}
		}

		/// <summary>
		/// Wraps the description to the label's width and draws each line in its own band of the
		/// height of "Text" in BoldFont. For example, 5 lines with 16-pixel spacing give an
		/// 80-pixel bitmap with lines at y = 0, 16, 32, 48 and 64.
		/// </summary>
		protected Bitmap paint()
		{
			Graphics g;
			Bitmap image;
			Font font = SkinEngine.BoldFont;

			// Must run first: it sets both the bitmap size and the label height from the current
			// label width.
			calcTextImageSize();
			image = new Bitmap(_descriptionRect.Width, _descriptionRect.Height);
			g = Graphics.FromImage(image);
			g.Clear(this.BackColor);

			int startY = _descriptionRect.Y;

			SolidBrush textBrush = new SolidBrush(Color.Black);
			Rectangle stringBounds;
			
			int lineSpacing = (int)g.MeasureString("Text",font).Height;

			string[] lines = SkinEngine.SplitStringIntoLines(_header.Description, font, _descriptionRect.Width, g);
			
			for(int lineNumber = 0; lineNumber < lines.Length; lineNumber++)
			{
				stringBounds = new Rectangle(0, startY, _descriptionRect.Width, lineSpacing);
				// Each line gets a rectangle exactly one line high, so a line the splitter could
				// not wrap is clipped rather than spilling over.
				g.DrawString(lines[lineNumber], font, textBrush, stringBounds, new StringFormat());
				startY+=lineSpacing;
			}
			return image;
		}

		private void calcTextImageSize()
		{
			// Computed with the same font, width and "Text" measurement that paint uses, so the
			// bitmap height equals the lines drawn multiplied by the spacing.
			int descriptionHeight;
			Font font = SkinEngine.BoldFont;
			using(Graphics g = this.CreateGraphics())
			{
				descriptionHeight = SkinEngine.SplitStringIntoLines(_header.Description, font, 
					_labelDescriptionRect.Width, g).Length * (int)g.MeasureString("Text", font).Height;
			}
			_descriptionRect = new Rectangle(0, 0, _labelDescriptionRect.Width, descriptionHeight);
			// The label is resized to the full text height, which can make the scroller
			// scrollable.
			_labelDescriptionRect.Height = descriptionHeight;
		}
#endregion Overrides

		public override void InfoScreen_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Up and Down always scroll here, unlike the device settings screen, which moves the
			// selection on non-touch screens.
			switch(e.KeyCode)
			{
				case Keys.Up:
					_scroll.scrollUp();
					break;
				case Keys.Down:
					_scroll.scrollDown();
					break;
				case Keys.Enter:
				case Keys.F2:
					// Enter and F2 start playback directly, which stands in for the play button
					// hidden on non-touch screens.
					LoadMscapeEvent(_filename);
					break;
				// Right is listed only to join the default case, so the base handler receives it.
				case Keys.Right :
				default:
					base.InfoScreen_KeyDown(sender, e);
					break;
			}//switch e.KeyCode;
		}//InfoScreen_KeyDown
	}//mediascapeDescriptionInfoScreen

}//end namespace mScapePlayer
