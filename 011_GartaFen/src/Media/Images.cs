using System;
using System.ComponentModel;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;

using GartaFen;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Collections;
using GartaFen.EditorLib;
using GartaFen.Attributes.Type;
using BoolConverter = GartaFen.EditorLib.BoolConverter;

namespace GartaFen.Media
{
	/// <summary>
	/// Puts up a continuous image on the user interface screen
	/// </summary>
	[Description("Allows your script to display images to the user")]
	[ProjectIcon("images.gif", "images32.gif")]
	public class Images : BaseScriptCollection, IGroupCollection, IUserInterface, IMedia, IShowable, IPlaylistItem, INeedsDisposing
	{
		// Internal data
		private Image _currentImage = null;
		/// <summary>
		/// Most recently shown image sits at index 0; an image appears at most once, because a
		/// repeat show moves it to the top.
		/// </summary>
		private ArrayList _imageStack = new ArrayList();
		private bool _visible = false;
		private ImageDisplayControl _theControl = null;
		private Handler _onImageTapped = null;
		private bool _disposed = false;
		
		// Events 
		/// <summary>
		/// Occurs when the image displayer is activated.
		/// </summary>
		public event EventHandler Activate;

		/// <summary>
		/// Occurs when the image displayer is deactivated. 
		/// </summary>
		public event EventHandler Deactivate;


		// Serialized attributes
		bool _shrinkToFit = true;
		bool _stretchToFit = true;
		bool _maintainAspectRatio = true;

		/// <summary>
		/// Constructor
		/// </summary>
		[Browsable(false)]
		public Images() : base()
		{
			// Registers this instance as the single player that images report to; Dispose clears
			// it again so images stop calling a released player.
			Image.Player = this;
			_onImageTapped = new Handler();
			_onImageTapped.Name = "OnImageTapped";
			_onImageTapped.Description = "Called when the image currently being displayed is tapped by the user.";
			_onImageTapped.Parameters = new Handler.Parameter[] { new Handler.Parameter("Image",typeof(Image),"The Image that has been tapped")};
		}

		/// <summary>
		/// Releases all the resources that this player is using (file handles, system web styles etc).
		/// This function is safe to call mutliple times.
		/// </summary>
		public void Dispose()
		{
			// The flag makes repeated calls do nothing, so the control is disposed only once.
			if (!_disposed)
			{
				_disposed = true;

				Image.Player = null;
				if (_theControl != null)
				{
					_theControl.Dispose();
					_theControl = null;
				}
			}
		}

		
		#region Image Stack Manipulation

		/// <summary>
		/// Shows a new image by simply telling the iamge display player to handle the file.
		/// </summary>
		/// <param name="toShow"></param>
		internal void ShowNewImage(Image toShow)
		{
			if (toShow == null)
				return;

			// if the new image is the same as the one we are currenlty viewing, then only tell it that it got shown again.
			if (toShow != _currentImage)
			{
				Tracer.Debug("About to switch to new image: "+toShow.Name);
				// tell old image it is no longer being shown
				if (_currentImage != null)
					_currentImage.VisibilityStatusChanged(false);
				
				// Without a control nothing is displayed and the stack and current image stay
				// unchanged, though the old image has already been told it is hidden.
				if (_theControl == null)
					return;

				// The path is resolved before the current image changes, so a failure here leaves
				// the previous image as current.
				string filename = toShow.Datafile.GetAbsolutePath(toShow);

				_currentImage = toShow;
				_theControl.DisplayImage(filename);
				_theControl.Focus();

				Tracer.Information("Image: Showing '{0}'", toShow.Name);

				// add to our stack of images, we only keep a list of the most recent individually
				// however.  If that image is shown again, we move it to the top.
				if (_imageStack.Contains(toShow))
					_imageStack.Remove(toShow);
				// Example: stack A,B,C and B shown again gives B,A,C.
				_imageStack.Insert(0,toShow);

				// tell new image it has been shown
				toShow.VisibilityStatusChanged(true);
			
				// Show runs before the hotspot reset, so Activate handlers still see the image's
				// previous hotspot index. An image flagged DontShow comes back without Activate.
				if (!toShow.DontShow)
					Show();
				toShow.CurrentHotspotIndex = -1;
			}
			else
			{
				// tell new image it has been shown
				toShow.VisibilityStatusChanged(true);
				// DontShow lets a re-shown image refresh its status without raising Activate.
				if (!toShow.DontShow)
					Show();
			}
		}
		
		/// <summary>
		///  Handles requests to remove an image from the stack
		/// </summary>
		/// <param name="toHide"></param>
		[System.ComponentModel.Browsable(false)]
		public void HideThisImage(Image toHide)
		{
			// An empty stack means nothing is on screen, so there is nothing to hide or replace.
			if (_imageStack.Count ==0)
				return;

			// if it's the one currently on screen, we'll need to change to the next image in the stack if 
			// there is one.
			if (_imageStack[0] == toHide)
			{
				// The next image is flagged DontShow so that bringing it back does not raise
				// Activate; it is then moved to the top, ahead of the image being hidden.
				if (_imageStack.Count > 1)
				{
					Image nextImage = _imageStack[1] as Image;
					nextImage.DontShow = true;
					ShowNewImage(nextImage);
					Tracer.Information("Image: Hiding '{0}'", toHide.Name);
				}
				else
				{
					// no other image, so hide everything
					_currentImage = null;
					// Reached only when the hidden image was the last one, so the display is
					// cleared and the player deactivated.
					_theControl.CurrentFile = "";
					toHide.VisibilityStatusChanged(false);
					Hide();
					Tracer.Information("Image: Hiding '{0}'", toHide.Name);
				}
			}

			// take out hidden image
			if (_imageStack.Contains(toHide))
				_imageStack.Remove(toHide);
		}
		#endregion


		#region IImage Members

		/// <summary>
		/// Not Used
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="height"></param>
		/// <param name="width"></param>
		[System.ComponentModel.Browsable(false)]
		public void ClearRegion(int x, int y, int height, int width)
		{
		}

		/// <summary>
		/// Redraws a given region
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="height"></param>
		/// <param name="width"></param>
		[System.ComponentModel.Browsable(false)]
		public void DrawRegion(int x, int y, int height, int width)
		{
			// Needs CreateUserInterface to have run first, since the control is created there.
			_theControl.DrawRegion(x,y,height,width);
		}

		/// <summary>
		/// This function handles showing this image player.
		/// </summary>
		[Description("Shows this image displayer")]
		public void Show()
		{
			_visible = true;

			if (Activate != null)
				Activate(this,EventArgs.Empty);
		}

		/// <summary>
		/// This function handles hiding this image player
		/// </summary>
		[Description("Hides this image displayer")]
		public void Hide()
		{
			_visible = false;

			if (Deactivate != null)
				Deactivate(this,EventArgs.Empty);
		}
		
		/// <summary>
		/// Called by script actions when the visibility status of something changes
		/// </summary>
		[Browsable(false)]
		public void VisibilityStatusChanged(bool visible)
		{
			// Only the flag and the current image change; Activate and Deactivate are not raised
			// from here.
			_visible = visible;
			if (_currentImage != null)
				_currentImage.VisibilityStatusChanged(visible);
		}

		/// <summary>
		/// Called by the player when the user taps on an image.  This allows the script to respond to the touch by executing a handler
		/// </summary>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		[System.ComponentModel.Browsable(false)]
		public void ImageTapped(int X, int Y)
		{
			if (_currentImage != null)
			{
				// The script handler runs before the image's own tap handling, and only while an
				// image is current.
				OnImageTapped.Invoke(this, new object[]{_currentImage});
				_currentImage.Tapped(X,Y);
			}
		}

		/// <summary>
		/// Called by the player when an image is loaded.
		/// </summary>
		[Browsable(false)]
		public void LoadCompleted()
		{
			if(_currentImage != null)
			{
				// Display waits for loading to finish when the image was not flagged DontShow.
				if (!_currentImage.DontShow)
					Show();
				
				_currentImage.ImageLoaded();
			}
		}

		#endregion

		#region IScriptCollection Members

		/// <summary>
		/// Our item type (containership
		/// </summary>
		[Browsable(false)]
		public override System.Type ItemType
		{
			get { return typeof(Image); }
		}
		#endregion

		#region IUserInterface Members

		/// <summary>
		/// asks for the UI
		/// </summary>
		[XmlIgnore, Browsable(false)]
		public Control UserInterface
		{
			get { return _theControl; }
		}
		
		/// <summary>
		/// This function creates the User Interface for this player.
		/// </summary>
		[Browsable(false)]
		public void CreateUserInterface()
		{
			if (_theControl == null)
				_theControl = new ImageDisplayControl(this);
		}
		#endregion

		#region parameter editable properties

		/// <summary>
		/// Is the Images currently visible in the user interface screen?
		/// </summary>
		[Category("Status"), Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor)), TypeConverter(typeof(BoolConverter)),
		Description("Is the Images currently visible in the user interface screen?")]
		public bool Visible
		{
			get { return _visible; }
		}

		/// <summary>
		/// Determines if images will shrunk to fit the screen if they are too big
		/// </summary>
		[Category("Settings"), Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor)), TypeConverter(typeof(BoolConverter)), XmlAttribute,
		Description("Determines if images will shrunk to fit the screen if they are too big")]
		public bool ShrinkToFit
		{
			get { return _shrinkToFit; }
			set { _shrinkToFit = value; }
		}

		/// <summary>
		/// Determines if images will be stretched to fill the screen if they are too small
		/// </summary>
		[Category("Settings"), Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor)), TypeConverter(typeof(BoolConverter)), XmlAttribute,
		Description("Determines if images will be stretched to fill the screen if they are too small")]
		public bool StretchToFit
		{
			get { return _stretchToFit; }
			set { _stretchToFit = value; }
		}

		/// <summary>
		/// Determines if the aspect ratio of the images will be maintained if they are resized
		/// </summary>
		[Category("Settings"), Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor)), TypeConverter(typeof(BoolConverter)), XmlAttribute,
		Description("Determines if the aspect ratio of the images will be maintained if they are resized")]
		public bool MaintainAspectRatio
		{
			get { return _maintainAspectRatio; }
			set { _maintainAspectRatio = value; }
		}

		/// <summary>
		/// The name of the image that is currently in the view.
		/// </summary>
		[Category("Status"),Description("The name of the image that is currently in the view.")]
		public string CurrentImageName
		{
			get 
			{
				// Shown when nothing is current, including after the last image is hidden.
				string name = "No Image Selected";
				if (_currentImage != null)

					name = _currentImage.Name;
				
				return name;
			}
		}

		/// <summary>
		/// called when the Images is tapped in DisplayBasic
		/// </summary>
		[Browsable(false)]
		public Handler OnImageTapped
		{
			get { return _onImageTapped; }
			// Only the script code is copied, so the handler's name, description and parameters
			// stay as set in the constructor.
			set { _onImageTapped.Code = value.Code; }
		}

		#endregion

		#region IGroupCollection Members

		/// <summary>
		///  returns ImageFolder know which kind of folder to create
		/// </summary>
		/// <value></value>
		[Browsable(false)]
		public System.Type GroupType
		{
			get { return typeof(ImageFolder); }
		}

		#endregion
		#region IBaseScriptCollection members
		/// <summary>
		/// The element name is kept as "ImageObjects" so saved projects serialize the same way;
		/// ImageFolder uses the same name.
		/// </summary>
		[XmlElement("ImageObjects")]
		[Browsable(false)]
		public override NotifyArrayList Items
		{
			get
			{
				return base.Items;
			}
			set
			{
				base.Items = value;
			}
		}
		#endregion
	}
}
