/*
 * Represents an HTML file in a project as a script object that can be shown, previewed and can
 * pass browser events to script. Show and its variants climb the Parent chain to the nearest
 * WebPages collection and ask it to load this page, optionally with extra text appended to the
 * URL. The displayer then calls back into BeforeNavigate, NavigateComplete and FormPost, which
 * fire the script handlers built in the constructor. It also calls VisibilityStatusChanged, which
 * drives Visible.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml.Serialization;

using GartaFen.Attributes.Type;
using GartaFen.Core.Collections;
using GartaFen.EditorLib;
using GartaFen.Editor;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Library;
using GartaFen.Media.Controls;

namespace GartaFen.Media.Html
{
	/// <summary>
	/// WebPage class
	/// </summary>
	[ImportFile("Html","An HTML file used for displaying HTML-based content",new string[]{"htm","html"}, "page.gif"),
	ProjectIcon("webpage.gif","webpage32.gif"),
	Description("An actual HTML Page stored on the device")
	]
	public class WebPage : RenamableScriptObject, IFileBased, IShowable, IPlaylistItem
	{
		#region member fields

		// Only VisibilityStatusChanged changes this; showing the page does not set it here.
		private bool _visible = false;
		private RequiredFile _filename = "";

		private Handler _onLoaded;
		private Handler _onLinkClicked;
		private Handler _onFormPosted;

		#endregion
    
		#region constructors

		[Browsable(false)]
		public WebPage() 
		{
			_onLoaded = new Handler("OnLoaded");
			_onLoaded.Description = "Called when this page has finished loading.";

			_onLinkClicked = new Handler("OnLinkClicked");
			_onLinkClicked.Description = "Called when link of the form mediascape:// has been clicked on this page. If the origonal link is \"mediascape://SomeTextNoSpaces\" then you will get \"SomeTextNoSpaces\" as your link.";
			_onLinkClicked.Parameters = new Handler.Parameter[] {
			new Handler.Parameter("link",typeof(string),"The reference in the \"mediascape://\" that has been clicked")};

			_onFormPosted = new Handler("OnFormPosted");
			_onFormPosted.Description = "Called when a form is posted on a HTML page. See the help file for more info on how to get the data out of the FormPost parameter.";
			_onFormPosted.Parameters = new Handler.Parameter[] {
			new Handler.Parameter("HREF",typeof(string),"The reference in the link that the form is being posted to."),
			new Handler.Parameter("PostData",typeof(Dictionary),"The actual post data as a dictionary")
																 };

			// Preview resolves the data file to an absolute path, has WebRoot expand it to a full
			// path, and opens a preview window owned by the main form. DoubleClick runs this entry
			// because it is first in the array.
			_commands = new CommandEntry[] 
						{
							new CommandEntry("Preview", new EventHandler( 
								(object sender, EventArgs e) =>
								{
									string path = _filename.GetAbsolutePath(this);
									path = WebRoot.MakeFullPath(path);
									HtmlPreviewForm form = new HtmlPreviewForm(); 
									form.Owner = GuiUtils.MainForm;
									form.HtmlFile = path;
									form.Show();
								}
							), "Preview this html page", "webpage.gif", this)
						};
		}

		#endregion
		#region methods
		#region interface IShowable implementation

		/// <summary>
		/// Shows the webpage
		/// </summary>

		[Description("Shows this page in the HTML Displayer")]
		public void  Show()
		{
			Tracer.Debug("About to show Page: " + _name);
			WebPages root = WebRoot;
			if (null != root)
			{
				root.LoadPage(this);
			}
			else
			{
				Tracer.Error("Can't show image as parent is null" );
			}
		}

		/// <summary>
		/// Shows the webpage
		/// </summary>
		[Description("Shows this page in the HTML Displayer with extra text appended to the URL. Such as a query string like: \"?Text=hello\".")]
		public void  ShowWithText(string extraText)
		{
			Tracer.Debug("About to show Page: " + _name + extraText);
			actuallyShowWith(extraText);  
		}

		[Description("Shows this page in the HTML Displayer with extra information appended to the URL as a query string.")]
		public void  ShowWithStateGroup(GartaFen.State.StateGroup extraData)
		{
			// The question mark is prefixed here, so the loaded URL is the page followed by "?"
			// and whatever NetUtils builds from the group's variables.
			string extraText = "?" + NetUtils.StateVariablesToQueryString(extraData);

		Tracer.Debug("About to show Page: " + _name + extraText);
		actuallyShowWith(extraText);  
		}

		private void actuallyShowWith(string extraText)
		{
			// If loading with the extra text throws, the page is retried without it, and a second
			// failure is only logged, so callers never get an exception from this method.
			try
			{
				if (null != WebRoot)
				{
					WebRoot.LoadPage(this, extraText);
				}
				else
				{
					Tracer.Error("Can't show image as parent is null" );
				}
			}
			catch (Exception)
			{
				try 
				{
					WebRoot.LoadPage(this);
					Tracer.Error("Can't show web page: " + this.Name + " with state group. Showing the page anyway.");
				}
				catch (Exception)
				{
					Tracer.Error("Can't show web page: " + this.Name + " with state group. Not showing anything.");
				}
			}
		}


		#endregion

		// Called before the displayer navigates. Only URLs that start exactly with the prefix held
		// in anchor are handled; any other URL returns at once. After the prefix, trailing
		// slashes, backslashes and spaces are trimmed, and what remains must contain no colon or
		// slash. Example: the prefix followed by "Next/" becomes "Next" and fires OnLinkClicked
		// with "Next". The prefix followed by "a/b" still contains a slash after trimming, so no
		// handler runs.
		internal void BeforeNavigate(string url)
		{
			string anchor = "mediascape://";
			int index = url.IndexOf(anchor);
			if (index != 0)
			{
				return;
			}
			string link = url.Remove(0, anchor.Length);
			// chop off the trailing / for IE
			// while they are still there in FF.
			link = link.TrimEnd('/', ' ', '\\');
			if (link.IndexOfAny(new char[] { ':', '/', '\\' }) != -1)
			{
				return;
			}

			_onLinkClicked.Invoke(this, link);
		}

		internal void NavigateComplete()
		{
			_onLoaded.Invoke(this);
		}

		// Passes the post target and the form data dictionary to OnFormPosted in the order its
		// parameter list declares.
		[Browsable(false)]
		internal void FormPost(string url, Dictionary data)
		{
			_onFormPosted.Invoke(this, url, data);
		}

		#endregion
		#region properties

		// Walks up the Parent chain until it reaches a WebPages collection, and returns null if
		// the chain ends first. Every parent on the way must be an IScriptObject, or the cast
		// throws.
		[Browsable(false),XmlIgnore]
		public WebPages WebRoot
		{
		  get 
		  { 
			IScriptCollection parent = Parent;
			while ((parent is WebPages == false) && parent != null)
			{
			  parent = ((IScriptObject)parent).Parent;
			}
			return parent as WebPages;
		  }
	         }

		// Combines the content folder, this object's folder path relative to the project, and the
		// data file name, in that order.
		[Browsable(false)]
		public String FullRelativePath
		{
		  get 
		      {
			string fileName = Path.Combine(MediascapeManager.Header.ContentFolder, Path.Combine(Folder.GetPathTo_Relative(this), Datafile));
			return fileName;
		      }
		}

		/// <summary>
		/// True if the object has been loaded into a display
		/// </summary>
		[Category("Status"),
		Description("true if this page is currently visible"),
		Editor( typeof(CheckBoxBoolEditor), typeof(UITypeEditor) ),
		TypeConverter(typeof(BoolConverter)),
		XmlIgnore]
		public bool Visible
		{
			get { return _visible; }
		}

		[Browsable(false)]
		public Handler OnLoaded
		{
			get { return _onLoaded; }
			// Assigning copies only Code into the handler made in the constructor, so its name,
			// description and parameter list are kept; the same holds for the other two handler
			// properties.
			set { _onLoaded.Code = value.Code; }
		}

		[Browsable(false)]
		public Handler OnLinkClicked
		{
			get { return _onLinkClicked; }
			set { _onLinkClicked.Code = value.Code; }
		}

		[Browsable(false)]
		public Handler OnFormPosted
		{
			get { return _onFormPosted; }
			set { _onFormPosted.Code = value.Code; }
		}
		#endregion
      
		#region Interface IFileBased implementation
		#region properties

		private CommandEntry[] _commands;

		[XmlIgnore, Browsable(false)]
		public CommandEntry[] Commands
		{
			get { return _commands; }
		}

		[Browsable(false)]
		public void DoubleClick()
		{
			// Runs the first command, which is Preview.
			_commands[0].Action((object)this, System.EventArgs.Empty);
		}

		#endregion
		#region methods

		// The displayer reports visibility here; this is the only writer of _visible.
		[Browsable(false)]
		public void VisibilityStatusChanged(bool visible)
		{
			_visible = visible;
		}

		#endregion

		public RequiredFile Datafile
		{
			get { return _filename; }
			set { _filename = value; }
		}
		#endregion
	}
}
