using System;
using System.Text;
using GartaFen.Core.Utils;
using System.Drawing;
using System.IO;
using GartaFen.Core;

namespace mScapePlayer
{
	/// <summary>
	/// Data for one menu bar row: texts, the left and right detail images in up and down states,
	/// the bar skin, and the click handler the row calls.
	/// </summary>
	public abstract class MenuBarInfo
	{


        private string _leftText = "";
		private string _title = "";
		private string _description = "";

		/// <summary>
		/// The little round picture that goes on the far left of the button (if LeftDetail == null, then LeftText will be displayed )
		/// </summary>
		private Bitmap _leftDetail = null;
		/// <summary>
		/// This is the one with the right arrow that doesn't depress
		/// </summary>
		private Bitmap _rightDetail = null;
		/// <summary>
		/// This is used for the little required button on the left (the one with the round picture, not the one with the right arrow )
		/// </summary>
		private Bitmap _leftDetailDown = null;
		/// <summary>
		/// IF this is the right arrow button, what is the little thing on hte right (same graphic for up and down though).
		/// </summary>
		private Bitmap _rightDetailDown = null;
		private Bitmap _rightDetailUpBarDown = null;

		/// <summary>
		/// for the bar (in the grey bar skin, the grey bar )
		/// </summary>
		protected Bitmap _bar;
		/// <summary>
		/// For the bar (in the grey bar skin, the grey bar )
		/// </summary>
		protected Bitmap _barDown;


        // 'Tag' is the object that we can use to distinguish which menuitem is which. 
        private object _tag;

		protected int _borderWidth;

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}


        /// <summary>
        /// 'Tag' is the object that we can use to give context to a menu item.. 
        /// </summary>
	    public object Tag
	    {
	        get { return _tag; }
	        set { _tag = value; }
	    }

        public Bitmap RightDetail
		{
			get
			{
				return _rightDetail;
			}
			set
			{
				_rightDetail = value;
			}
		}

        /// <summary>
        /// This is the text displayed on the left side of the button, as opposed to an icon. 
        /// </summary>
        public string LeftText
        {
            get
            {
                return _leftText;
            }
            set
            {
                _leftText = value;
            }
        }

		public Bitmap LeftDetail
		{
			get
			{
				return _leftDetail;
			}
			set
			{
				_leftDetail = value;
			}
		}

		public Bitmap RightDetailUpBarDown
		{
			get
			{
				return _rightDetailUpBarDown;
			}
			set
			{
				_rightDetailUpBarDown = value;
			}
		}

		public Bitmap RightDetailDown
		{
			get
			{
				return _rightDetailDown;
			}
			set
			{
				_rightDetailDown = value;
			}
		}

		public Bitmap LeftDetailDown
		{
			get
			{
				return _leftDetailDown;
			}
			set
			{
				_leftDetailDown = value;
			}
		}

		public Bitmap BarDown
		{
			get
			{
				return _barDown;
			}
			set
			{
				_barDown = value;
			}
		}

		public Bitmap Bar
		{
			get
			{
				return _bar;
			}
		}

		public int BorderWidth
		{
			get
			{
				return _borderWidth;
			}
		}

		/// <summary>
		/// Called when the row is tapped; tapZone tells whether the right button or the rest of the
		/// bar was hit.
		/// </summary>
		internal abstract void barClicked( object sender, NiceBarTapZone tapZone );
	}


	/// <summary>
	/// This lets a user change a port mapping.
	/// </summary>
	public class MenuBarChangePortSettings : MenuBarInfo
	{
		/// <summary>
		/// A value of 0 or less means the sensor has no port and is shown with the warning icon.
		/// </summary>
		private int _port = 0;  // the port, if it's 0 thats special.
        private string _name;

		public MenuBarChangePortSettings(string name, int port )
		{
			_name = name;
			_port = port;
			
			Title = _name;
            
			if(_port > 0 )
			{
                // The localized format string receives the port number as argument {0}.
                Description =  string.Format( LanguageEngine.GetString("Currently assigned to"), _port );
				LeftDetail = SkinEngine.SensorIcon;
				LeftDetailDown = SkinEngine.SensorIcon;
			}
			else
			{
                Description = LanguageEngine.GetString("Not assigned to a port");
				LeftDetail = SkinEngine.WarningButton;
				LeftDetailDown = SkinEngine.WarningButtonDown;
			}


			_bar = SkinEngine.GreyBarUp;
			_barDown = SkinEngine.GreyBarDown;

			_borderWidth = 2;
		}

		/// <summary>
		/// Static, so one handler receives clicks from every port row.
		/// </summary>
		public static event ChangeThisPortEventDelegate ChangePort;


		internal override void barClicked(object sender, NiceBarTapZone tapZone)
		{
            // The handler gets the sensor name and current port; with no subscriber the tap does
            // nothing.
            if (ChangePort != null)
                ChangePort(_name, _port);

		}
	} // class MenuBarChangePortSettings



	/// <summary>
	/// This kind of menu bar will display the "download mediascape" button (with the >) and some text to describe it.
	/// </summary>
	public class MenuBarInfoDownloadMediascape : MenuBarInfo
	{
		public MenuBarInfoDownloadMediascape(string url, string title, string desc, mScapePlayer player )
		{
			_URL = url;
			Description = desc;
			Title = title;
			LeftDetail = SkinEngine.DefaultIcon;
			LeftDetailDown = SkinEngine.DefaultIcon;
			RightDetail = SkinEngine.PlayButton;
			RightDetailDown = SkinEngine.PlayButtonDown;

			RightDetailUpBarDown = SkinEngine.PlayButtonUpBarDown;

			_bar = SkinEngine.GreyBarUp;
			_barDown = SkinEngine.GreyBarDown;

			_borderWidth = 2;

		}

		public static event DownloadMediascapeEventHandler DownloadEvent;

		private string _URL;
		public string URL
		{
			get
			{
				return _URL;
			}
		}

		internal override void barClicked(object sender, NiceBarTapZone tapZone)
		{
			// The right play button starts the download; any other tap opens a description screen
			// built from this row's title and text.
			if(tapZone == NiceBarTapZone.RightButton )
			{
				// With no subscriber, tapping the play button does nothing.
				if (DownloadEvent != null)
					DownloadEvent(this);
			}
			else
			{
				GartaFen.Core.Mediascape.ScriptHeader header = new GartaFen.Core.Mediascape.ScriptHeader();
				header.Description = Description;
				header.Title = Title;
				// An empty content folder is given because nothing is on the local disk yet.
				header.ContentFolder = "";

				mediascapeDescInfoScreen descInfoScreen = new mediascapeDescInfoScreen(header, _URL);

				// The URL is passed in place of a file name, so the description screen refers back
				// to the remote experience.
				mScapePlayer.ThePlayer.ShowDescScreen(descInfoScreen);
			}
		}
	} // class MenuBarInfoDownloadMediascape

	/// <summary>
	/// This kind of MenuBar is used for mScapes on the local disk. It will include the right arrow button.
	/// </summary>
	public class MenuBarInfoLoadmScape : MenuBarInfo
	{
		public MenuBarInfoLoadmScape(string filename, GartaFen.Core.Mediascape.ScriptHeader header)
		{
			// Tag carries the script file path; barClicked casts it back to string, so it must
			// stay a string.
			Tag = filename;

			GartaFen.Core.Utils.TypeUtils.VersionComparison versComparison = TypeUtils.DetmineVersionComparison(header.PlatformVersion);
			// Only a current or newer platform version gets the play button; older scripts get the
			// warning button but can still be loaded.
			if (versComparison == TypeUtils.VersionComparison.Same ||
				versComparison == TypeUtils.VersionComparison.MuchOlderToolkit ||
				versComparison == TypeUtils.VersionComparison.SlightlyOlderToolkit)
			{
				RightDetail = SkinEngine.PlayButton;
				RightDetailDown = SkinEngine.PlayButtonDown;
				RightDetailUpBarDown = SkinEngine.PlayButtonUpBarDown;
			}
			else
			{
				RightDetail = SkinEngine.WarningButton;
				RightDetailDown = SkinEngine.WarningButtonDown;
				RightDetailUpBarDown = SkinEngine.WarningButtonUpBarDown;
			}

			Description = header.Description;
			Title = header.Title;

			// The icon is looked up at <script folder>/<ContentFolder>/_icon.jpg, and the default
			// icon is used when that fails.
			string file = Path.GetDirectoryName(filename);
			file = Path.Combine(file, header.ContentFolder);
			LeftDetail = SkinEngine.GetImageCalled(Path.Combine(file, "_icon.jpg"), false);
			LeftDetailDown = LeftDetail;

			if (LeftDetail == null)
			{
				LeftDetail = SkinEngine.DefaultIcon;
				LeftDetailDown = SkinEngine.DefaultIcon;
			}

			_bar = SkinEngine.MenuBase;
			_barDown = SkinEngine.MenuBaseDown;

			_borderWidth = 2;

			_header = header;


		} // constructor (MenuBarInfoLoadmScape)

		private string _warningReason = "";

		/// <summary>
		/// This is the raw mediascape header
		/// </summary>
		private GartaFen.Core.Mediascape.ScriptHeader _header;

		private bool _warning;
		
		
		
		private bool _unplayable;


		public static event LoadMscapeEventHandler LoadMscapeEvent;

		internal override void barClicked(object sender, NiceBarTapZone tapZone)
		{
			if (tapZone == NiceBarTapZone.RightButton)
			{
				// Both the load event and the description screen take the script path from Tag.
				if (LoadMscapeEvent != null)
					LoadMscapeEvent((string)Tag );
			}
			else
			{
				//
				// Set the appropriate description
				//
				GartaFen.Core.Mediascape.ScriptHeader header = _header;

				mediascapeDescInfoScreen descInfoScreen = new mediascapeDescInfoScreen(header, (string)Tag);

				mScapePlayer.ThePlayer.ShowDescScreen(descInfoScreen);

			}

				
		}
	} // class MenuBarInfoLoadmScape

	/// <summary>
	///  This is a normal top-level menu item.
	/// </summary>
	public class MenuBarInfoMainMenu : MenuBarInfo
	{
		/// <summary>
		/// An instance event, unlike the static events of the other rows, so each main menu entry
		/// is wired up on its own.
		/// </summary>
		public event EventHandler clicked;

		public MenuBarInfoMainMenu(string title, string description, Bitmap icon)
		{
			Description = description;
			Title = title;
			LeftDetail = icon;
			LeftDetailDown = icon;

			_bar = SkinEngine.GreyBarUp;
			_barDown = SkinEngine.GreyBarDown;

			// This row uses a thinner border than the other rows.
			_borderWidth = 1;

		}

		internal override void barClicked(object sender, NiceBarTapZone tapZone)
		{
			if( clicked != null )
				clicked(this, EventArgs.Empty );
		}
	} // class MenuBarInfoMainMenu
}
