/*
 * Shows the WebPage objects of a script, and arbitrary URLs, in a lazily created HTML display
 * control, and relays the control's navigation callbacks to script handlers and to the page object
 * that matches the URL. When a script loads, a table from normalized URL to WebPage is built so
 * that later callbacks can find the page in use. RenderUrl marks each navigation it starts, so
 * that LinkClicked and FormPost can tell the control's echo of that load apart from a user action
 * and skip the script handlers for it. NavigateComplete records visited URLs on the _past stack,
 * and Back and Forward move entries between _past and _future.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Design;

using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;
using GartaFen.ScriptUtils ;
using GartaFen.Library;
using GartaFen.Attributes.Type;

namespace GartaFen.Media.Html
{
	/// <summary>
	/// A collection of web pages that can be put in a playlist.
	/// </summary>
	/// 
	[ProjectIcon("webpages.gif", "webpages32.gif")]
	[Description("Adds the abilty to display local HTML web pages and remote urls in your script.")]
	public class WebPages : ExternalFilesFolder , IGroupCollection , IScriptCollection , IMedia , IUserInterface, INeedsAdditionalTypes
	{
		WebPage _currentPage;
		bool _visible;
		string _currentUrl = "";
		HtmlDisplayControlClass _theControl;
		/// <summary>
		/// Script-visible handlers, built once in the constructor. The property setters below copy
		/// only Code into them, so the name, description and parameter list stay the same.
		/// </summary>
		Handler _onUrlLoaded, _onLinkClicked, _onFormPosted;
		/// <summary>
		/// Set together with _loadingUrl by RenderUrl. Every LinkClicked, FormPost and
		/// NavigateComplete call clears both, so only the first callback after a load can match it.
		/// </summary>
		bool _explicitLoading;
		bool _disposed;
		DisplaySettings _displaySettings = DisplaySettings.WhenLoaded;
		bool _allowCaching = true;
		string _loadingUrl = "";
		/// <summary>
		/// _past has the current URL on top, with earlier URLs below it. _future holds the URLs
		/// that Back left behind.
		/// </summary>
		StackWithClear _past = new StackWithClear(), _future = new StackWithClear();
		TextSize _zoomLevel = TextSize.Medium;
		/// <summary>
		/// Keys are in MakeComparable form, so lookups must normalize the same way.
		/// </summary>
		Hashtable _urlToPage = new Hashtable();

		[Browsable(false)]
		public WebPages() : base()
		{
			_onUrlLoaded = new Handler("OnPageLoaded");
			_onUrlLoaded.Description = "Called when a page has finished loading.";
			_onUrlLoaded.Parameters = new Handler.Parameter[]
				{new Handler.Parameter("Url", typeof(String), "The Url that has just finished loading")};

			_onLinkClicked = new Handler("OnLinkClicked");
			_onLinkClicked.Description = "Called when link has been clicked on a HTML page.";
			_onLinkClicked.Parameters = new Handler.Parameter[]
				{new Handler.Parameter("HREF", typeof(String), "The reference in the link that has been clicked")};

			_onFormPosted = new Handler("OnFormPostedInPage");
			_onFormPosted.Description = "Called when a form is posted on a HTML page. This is also our chance to override the \"AutoFollowLinks\" property of this displayer";
			_onFormPosted.Parameters = new Handler.Parameter[]
				{
					new Handler.Parameter("HREF", typeof(String), "The reference in the link that the form is being posted to."),
					new Handler.Parameter("PostData", typeof(Library.Dictionary), "The actual post data as a structured text list")
				};

			// These static subscriptions are removed in ScriptManager_ScriptClosing.
			MediascapeManager.Loaded += new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);
			MediascapeManager.Closing += new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptClosing);

			_name = nameof(WebPages);
		}

		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				if (_theControl != null)
				{
					_theControl.Dispose();
					_theControl = null;
				}
			}
		}

		internal void LoadPage(WebPage toShow)
		{
			LoadPage(toShow, "");
		}

		/// <summary>
		/// Joins the names of the page's ancestors in front of its Datafile and stops at this
		/// collection, the script root or a null parent. For example, "index.html" inside a folder
		/// "docs" gives "docs" joined with "index.html" by the platform separator. A null page
		/// gives an empty string.
		/// </summary>
		private string MakeRelativePathToWebpage(WebPage page)
		{
			if (page == null)
				return string.Empty;

			string rval = page.Datafile;
			for (IScriptObject tmp = page.Parent; tmp != this && 
				tmp != MediascapeManager.Mediascape && tmp != null; tmp = tmp.Parent)
			{
				rval = System.IO.Path.Combine(tmp.Name, rval);
			}
			return rval;
		}


		internal void LoadPage(WebPage toShow, string extraText)
		{
			if (toShow == null)
				return;

			Tracer.Information("WebPages: Showing '{0}'", toShow.Name);

			Tracer.Debug("({0}) Load page {1}{2}", this.Name , toShow.FullRelativePath, extraText);
			string url = this.MakeRelativePathToWebpage(toShow);
			// The outgoing page is told it is hidden before the switch. The new page is told it is
			// visible only if the displayer is already showing.
			if (_currentPage != null)
				_currentPage.VisibilityStatusChanged(false);
			_currentPage = toShow;
			RenderUrl(url, extraText);

			if (Visible && _currentPage != null)
				_currentPage.VisibilityStatusChanged(true);

			// Immediate shows the view on an explicit load; WhenLoaded shows it when any
			// navigation completes.
			if (this._displaySettings == DisplaySettings.Immediate)
				Show();
		}

		[Description("Navigates to the URL given. Use this to navigate to pages on the web e.g. http://www.sample.example")]
		public void LoadUrl(
			[Description("The URL to navigate to. To load a remote web page use a url of the format <b>http://www.sample.example</b>. To load a local page on your mobile device that is not part of your script, use a url of the format <b>/My Documents/htmlPage.html</b> ")] string url)
		{
			WebPage page = FindPageFromUrl(url);

			if (_currentPage != null)
				_currentPage.VisibilityStatusChanged(false);
			_currentPage = page;
			if (page != null && Visible)
				_currentPage.VisibilityStatusChanged(true);

			// If the URL is already loaded, nothing is rendered again, but the completion path
			// still runs so that history, the OnPageLoaded handler and WhenLoaded display behave
			// as if the load happened.
			if (_currentUrl != url)
				RenderUrl(url, "");
			else
				NavigateComplete(_currentUrl);

			if (this._displaySettings == DisplaySettings.Immediate)
				Show();
		}

		[Description("Reloads the current page. Equivalent to hitting the 'Refresh' button on your browser.")]
		public void Refresh()
		{
			if (_theControl != null)
				_theControl.RefreshPage();
		}

		[Description("If the HTML Displayer is hidden, this action will make it visible")]
		public void Show()
		{
			VisibilityStatusChanged(true);
			if (Activate != null)
				Activate(this, new EventArgs());
		}

		[Description("If the HTML Displayer is visible, this action will hide it from the user")]
		public void Hide()
		{
			VisibilityStatusChanged(false);
			if (Deactivate != null)
				Deactivate(this, new EventArgs());
		}

		[Description("Navigates back one page in the history.")]
		public void Back()
		{
			// The top of _past is the current page, so going back needs at least one more entry
			// below it.
			if (_past.Count < 2)
				return;
			string toRemove = (string)_past.Pop();
			if (_future.Count > 0)
			{
				// The URL is not pushed onto _future if it is already on top there, so repeated
				// Back and Forward do not stack duplicates.
				if (!_future.Peek().ToString().Equals(toRemove))
					_future.Push(toRemove);
			}
			else
				_future.Push(toRemove);
			// The earlier URL is popped too, because NavigateComplete pushes it back once it
			// loads. For example, _past a,b,c goes to future c, loads b, and ends as a,b.
			string url = (string)_past.Pop();
			LoadUrl(url) ;
		}

		[Description("Navigates forward one page in the history.")]
		public void Forward()
		{
			if (_future.Count == 0)
				return;
			// The new load makes NavigateComplete push this URL back onto _past.
			string url = (string)_future.Pop();
			LoadUrl(url) ;
		}

		[Browsable(false)]
		public void VisibilityStatusChanged(bool visible)
		{
			this._visible = visible;
			if (_currentPage != null)
				_currentPage.VisibilityStatusChanged(visible);
		}

		[Browsable(false)]
		public Type[] GetAdditionalTypes()
		{
			return new Type[] { typeof(DisplaySettings), typeof(Library.Dictionary), typeof(TextSize) };
		}

		[Browsable(false)]
		internal bool LinkClicked(string url)
		{
			Tracer.Information("WebPages: Navigating to '{0}'", url);
			// Matching the URL RenderUrl just started, with any query string ignored, means this
			// is the control reporting our own load. It returns true without calling the script
			// handler.
			if (CompareUrls(this._loadingUrl, url) && _explicitLoading)
			{
				_explicitLoading = false;
				_loadingUrl = "";
				return true;
			}
			this._explicitLoading = false;
			_loadingUrl = "";
			_onLinkClicked.Invoke(this, url);
			// In-page links, meaning any "javascript:" text or a leading '#', are reported to the
			// script but do not change the current page or URL.
			if (isNotANewPageLink(url))
				return true; 
			if (isMediascapeLink(url))
			{
				if (_currentPage != null)
					_currentPage.BeforeNavigate(url);
				return false;
			}
			Tracer.Debug(this.Name + ", About to navigate to: " + url);
			if (_currentPage != null)
				_currentPage.VisibilityStatusChanged(false);
			// The URL and page are recorded before loading finishes. Unknown URLs set _currentPage
			// to null.
			_currentUrl = url;
			_currentPage = this.FindPageFromUrl(url);
			return true;
		}

		private bool isNotANewPageLink(string url)
		{
			if (url.ToLower().IndexOf("javascript:") != -1)
				return true;
			if (url.IndexOf('#') == 0)
				return true;
			return false;
		}

		[Browsable(false)]
		internal void NavigateComplete(string url)
		{
			Tracer.Debug(this.Name + ", Navigate Complete on " + url);
			_explicitLoading = false;
			this._loadingUrl = "";
			WebPage current = FindPageFromUrl(url);
			_currentPage = current;
			// A URL equal to the top of _past is not pushed again, so reloads and the LoadUrl
			// shortcut leave history unchanged.
			if (_past.Count > 0)
			{
				if (!_past.Peek().ToString().Equals(url))
					_past.Push(url);
			}
			else
				_past.Push(url);
			_onUrlLoaded.Invoke(this, url);
			if (current != null)
				current.NavigateComplete();
			if (this._displaySettings == DisplaySettings.WhenLoaded)
				this.Show();
		}
		
		[Browsable(false)]
		internal bool FormPost(string Url, string FormData)
		{
			Tracer.Information("WebPages: Form Posted");
			if (CompareUrls(this._loadingUrl, Url) && _explicitLoading)
			{
				_explicitLoading = false;
				_loadingUrl = "";
				return true;
			}
			this._explicitLoading = false;
			_loadingUrl = "";

			Library.Dictionary formData = new Library.Dictionary() ;
			// Splits "name=value&..." into a dictionary. Any piece without exactly one '=' is
			// dropped, so "a=1&b&c=x=y" yields only a → 1. Values are stored as received, without
			// decoding.
			string[] elements = FormData.Split(new Char[] { '&' });
			foreach (string item in elements)
			{
				string[] subitems = item.Split(new Char[] { '=' });
				if (subitems.Length == 2)
					formData.AddEntry(subitems[0], subitems[1]);
			}

			_onFormPosted.Invoke(this, Url, formData);
			if (_currentPage != null)
				_currentPage.FormPost(Url, formData);
			if (isMediascapeLink(Url))
				return false;
			return true;
		}

		[Browsable(false)]
		public override Type ItemType
		{
			get
			{
				return typeof(WebPage);
			}
		}

		[XmlElement("WebPageObjects")]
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

		[Browsable(false)]
		public System.Windows.Forms.Control UserInterface
		{
			get
			{
				return _theControl;
			}
		}

		[Browsable(false)]
		public void CreateUserInterface()
		{
			if (_theControl == null)
			{
				_theControl = new HtmlDisplayControl(this);
				// Lets pending window messages be handled before the caller uses the new control.
				System.Windows.Forms.Application.DoEvents();
			}
		}

		[Description("This is true if this view is currently visible.")]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
		[Category("Status")]
		public bool Visible
		{
			get
			{
				return this._visible;
			}
		}

		[Category("Settings")]
		[XmlAttribute]
		[Description("Used to set the display behaviour when the view is not visible and you load something")]
		public DisplaySettings DisplaySettings
		{
			get
			{
				return _displaySettings ;
			}
			set
			{
				_displaySettings = value;
			}
		}

		[Category("Settings")]
		[XmlAttribute]
		[Description("Set this to false to prevent the view from caching files. Does not effect links clicked on, only LoadPage and LoadUrl calls.")]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(CheckBoxBoolEditor), typeof(UITypeEditor))]
		public bool AllowCaching
		{
			get
			{
				return this._allowCaching;
			}
			set
			{
				_allowCaching = value;
			}
		}

		[Description("The name of the current page object. If no page is loaded or a url intead of a page object is loaded then this will be \"No Page Object\".")]
		[Category("Status")]
		public string CurrentPageName
		{
			get
			{
				string rval = "No Page Object";
				if (_currentPage != null)
					rval = _currentPage.Name;
				return rval;
			}
		}

		[Description("Url of the currently-loaded page. This can be a remote url or the full path of a local file. Will be empty (i.e. \"\") if no page is loaded.")]
		[Category("Status")]
		public string CurrentUrl
		{
			get
			{
				return _currentUrl;
			}
		}

		[Browsable(false)]
		public Handler OnUrlLoaded
		{
			get
			{
				return _onUrlLoaded;
			}
			set
			{
				_onUrlLoaded.Code = value.Code;
			}
		}

		[Browsable(false)]
		public Handler OnLinkClicked
		{
			get
			{
				return _onLinkClicked;
			}
			set
			{
				_onLinkClicked.Code = value.Code;
			}
		}

		[Browsable(false)]
		public Handler OnFormPosted
		{
			get
			{
				return _onFormPosted;
			}
			set
			{
				_onFormPosted.Code = value.Code;
			}
		}

		[Category("Settings")]
		[XmlAttribute]
		[Description("Use this to set the text size of the text in the displayer.")]
		public TextSize TextSize
		{
			get
			{
				return this._zoomLevel;
			}
			set
			{
				this._zoomLevel = value;
				// Before the control exists, the value is only stored. RenderUrl applies it when
				// it creates the control.
				if (this._theControl != null)
					this._theControl.zoomLevel = (int)this._zoomLevel;
			}
		}

		[Browsable(false)]
		public Type GroupType
		{
			get
			{
				return typeof(WebFolder);
			}
		}

		public event EventHandler Activate;
		public event EventHandler Deactivate;

		private void RenderUrl(string url, string extraText)
		{
			// The control is created on the first render if CreateUserInterface has not already
			// been called.
			if (this._theControl == null)
			{
				this._theControl = new HtmlDisplayControl(this);
				this._theControl.zoomLevel = (int)this._zoomLevel;
			}


			url = MakeFullPath(url);
			url += UrlEncodeSpaces(extraText);

			Tracer.Debug("Telling control to display new page: " + url);
			// _loadingUrl holds the full URL with extra text, so the echo check in LinkClicked and
			// FormPost compares against what the control was actually given.
			this._explicitLoading = true;
			this._loadingUrl = url;
			this._currentUrl = url;
			_theControl.DisplayPage(url);
		}

		/// <summary>
		/// Only spaces are encoded, for example "?q=a b" becomes "?q=a%20b". Null, or a string with
		/// no spaces, is returned as it is.
		/// </summary>
		internal static string UrlEncodeSpaces(string str)
		{
			if (str != null && str.IndexOf(' ') >= 0)
			{
				str = str.Replace(" ", "%20");
			}
			return str;
		}

		private bool isMediascapeLink(string url)
		{
		
			string s = url.ToLower();
			if (s.StartsWith("mediascape://"))
				return true;
			return false;
		}

		internal string MakeFullPath(string url)
		{
			if (!System.IO.Path.IsPathRooted(url) && url.IndexOf("://") == -1)
				url = System.IO.Path.Combine(this.AbsolutePath, url);
			if (url.IndexOf("://") == -1)
				url = "file://" + url;
			return url;
		}

		private bool CompareUrls(string Url1, string Url2)
		{
			if (Url1 == null || Url2 == null)
				return false;
			string s1 = this.MakeComparable(Url1);
			string s2 = this.MakeComparable(Url2);
			if (s1 == s2)
				return true;
			return false;
		}

		/// <summary>
		/// Cuts everything from the first '?' and then round-trips through Uri, so a URL with and
		/// without its query string gives the same key. A string that Uri cannot parse makes its
		/// constructor throw.
		/// </summary>
		private string MakeComparable(string url)
		{
			string s = MakeFullPath(url);
			int i = s.IndexOf('?');
			if (i != -1)
				s = s.Remove(i, s.Length - i);
			System.Uri uri = new Uri(s);
			string outstr = uri.ToString();
			return outstr;
		}

		private WebPage FindPageFromUrl(string url)
		{
			url = this.MakeComparable(url);
			// Hashtable gives null for a missing key, so remote URLs and local files outside the
			// script map to no page.
			return (WebPage)_urlToPage[url];
		}

		private void ScriptManager_ScriptLoaded(Mediascape scape)
		{
			// Walks every descendant, including pages inside WebFolder groups, and keys each page
			// by its relative path in the same comparable form that FindPageFromUrl uses.
			IScriptObject[] tmp = ScriptObjectUtils.GetChildObjectsRecursive(this);
			foreach (IScriptObject obj in tmp)
			{
				if (obj is WebPage)
				{
					WebPage page = (WebPage)obj;
					string idx = this.MakeComparable(this.MakeRelativePathToWebpage(page));
					_urlToPage[idx] = page;
				}
			}
		}

		private void ScriptManager_ScriptClosing(Mediascape scape)
		{
			// Unsubscribes from both static events and empties the URL table, so that a closed
			// script's pages are no longer found.
			MediascapeManager.Closing -= new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptClosing);
			MediascapeManager.Loaded -= new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);
			_urlToPage.Clear();
		}
	}
}
