namespace GartaFen.Media.Html
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Security;
	using System.Reflection;
	using SHDocVw;
	using GartaFen.Core;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Hosts the WebBrowser ActiveX control and also sinks the older DWebBrowserEvents through a
	/// connection point. BeforeNavigate then supplies the post data and can cancel the navigation.
	/// </summary>
	public class HtmlDisplayControl : HtmlDisplayControlClass, DWebBrowserEvents
	{

		#region Declarations
		private int _zoomLevel=0;
		
		private AxSHDocVw.AxWebBrowser _browser;
		private WebPages _theEaselObject;
		private Object _oOcx;
		private UCOMIConnectionPoint _icp;
		/// <summary>
		/// A value of -1 means no Advise is active.
		/// </summary>
		private int _cookie=-1;

		#endregion

		#region internal Methods
		public HtmlDisplayControl(WebPages theOwner)
		{
			_theEaselObject = theOwner;
			BackColor=Color.Black;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);


			_browser = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(_browser)).BeginInit();
			this.SuspendLayout();

			_browser.Enabled = true;
			_browser.Location = new System.Drawing.Point(0, 0);
			_browser.Size = new System.Drawing.Size(240, 264);
			_browser.Text = "webBrowser";
			_browser.Visible = true;
			_browser.DocumentComplete+= new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(_browser_DocumentComplete);
			((System.ComponentModel.ISupportInitialize)(_browser)).EndInit();
			this.Controls.Add(this._browser);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(-1!=_cookie)
				{
					// Unadvised before the browser is disposed, so the COM object stops calling
					// into this control.
					_icp.Unadvise(_cookie);
				}

				_cookie=-1;

				if(null!=_browser)
				{
					_browser.Dispose();

				}
			}

			base.Dispose(disposing);
		}


		#endregion

		#region Implementation of abstract methods
		public override void DisplayPage(string filename)
		{
			// Attached on the first page rather than in the constructor, once the ActiveX object
			// exists.
			AttachBrowserEvents();

			// The name is URL-decoded first, so "%20" becomes a space.
			filename=HttpUtility.UrlDecode(filename);

			if(_browser.Size!=this.Size)
			{
				this.ClientSize=this.Size;
				_browser.Size=this.Size;
				_browser.Invalidate();
				
			}
			if(_theEaselObject!=null)
			{
				if(!_theEaselObject.AllowCaching)
				{
					// The same empty value fills the flags, target frame and post data slots. Only
					// the no-cache header differs from Navigate.
					object flags="";
					object url=filename;
					object header="Pragma: no-cache";
					_browser.Navigate2(ref url, ref flags, ref flags, ref flags, ref header);
				}
				else
				{
					_browser.Navigate(filename);
				}

               EaselEvents.RefreshScriptObject(_theEaselObject);
			}
		}

		public override void RefreshPage()
		{
			_browser.Refresh2();
		}


		#endregion

		#region Implementation of DWebBrowserEvents
		public void BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
		{
			if(_theEaselObject!=null)
			{
				// Null post data means a link click. Anything else is a form post.
				if(PostData==null)
				{
					if(!_theEaselObject.LinkClicked(URL))
					{
						// Returning false from the owner cancels the navigation.
						Cancel=true;
					}
				}
				else
				{
					byte[] b=((byte[])PostData);
					string pd="";
					// Each byte becomes one char and zero bytes are dropped, so "a=1\0" gives
					// "a=1". Multi-byte characters are split into separate chars.
					foreach(byte c in b)
					{
						if(c!=0)
							pd+=(char)c;
					}

					if(!_theEaselObject.FormPost(URL,pd))
					{
						Cancel=true;
					}
				}
			}
		}

		public void NavigateComplete(string URL)
		{
			// Exceptions are logged here so they do not propagate into the COM caller.
			try
			{
				if(_theEaselObject!=null)
				{
					_theEaselObject.NavigateComplete(URL);
				}
			}
			catch(Exception x)
			{
				Tracer.Error("HTMLDisplayerControl Error: "+x.Message);
			}
		}

		public void FrameNavigateComplete(string URL)
		{
		}

		public void PropertyChange(string Property)
		{
		}

		public void WindowActivate()
		{
		}

		public void FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
		{
		}

		public void NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
		{
		}

		public void FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
		{
		}

		public void TitleChange(string Text)
		{
		}

		public void DownloadBegin()
		{
		}

		public void DownloadComplete()
		{
		}

		public void WindowMove()
		{
		}

		public void WindowResize()
		{
		}

		public void Quit(ref bool Cancel)
		{
		}

		public void ProgressChange(int Progress, int ProgressMax)
		{
		}

		public void StatusTextChange(string Text)
		{
		}

		public void CommandStateChange(int Command, bool Enable)
		{
		}

		#endregion

		private void  _browser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			string URL=(string)e.uRL;

			Tracer.Debug("Document complete: "+URL);
			AttachBrowserEvents();

			try
			{
				if(_theEaselObject!=null)
				{
					// The owner can receive NavigateComplete both from the event sink and from
					// this handler.
					_theEaselObject.NavigateComplete(URL);
				}
			}
			catch(Exception x)
			{
				Tracer.Error("HTMLDisplayerControl Error: "+x.Message);
			}
		}
		private void  AttachBrowserEvents()
		{
			// _oOcx is set only once, so Advise happens once per control.
			if(_oOcx==null)
			{
				_oOcx = _browser.GetOcx();
				UCOMIConnectionPointContainer icpc = (UCOMIConnectionPointContainer) _oOcx;
				Guid IID_DWebBrowserEvents = typeof(SHDocVw.DWebBrowserEvents).GUID;
				icpc.FindConnectionPoint(ref IID_DWebBrowserEvents, out _icp);
				_icp.Advise(this, out _cookie);

                try
                {
                    // Reapplies the stored zoom when attaching. Failures are ignored.
                    object amt = zoomLevel;
                    object opt = System.Reflection.Missing.Value;

                    _browser.ExecWB(SHDocVw.OLECMDID.OLECMDID_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref amt, ref opt);
                }
                catch (Exception)
                {
                }

			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Keeps the browser filling the control.
			this.ClientSize=this.Size;
			_browser.Size=this.Size;
			_browser.Invalidate();
			_browser.Update();

			base.OnResize (e);
			this.Invalidate();
		}

		public override int zoomLevel
		{
			get
			{
				return _zoomLevel;
			}
			set
			{
				if(_zoomLevel!=value)
				{
					try
					{
						object amt=value;
						object opt=System.Reflection.Missing.Value;

						_browser.ExecWB(SHDocVw.OLECMDID.OLECMDID_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref amt, ref opt);
					}
					catch(Exception e)
					{
						Tracer.Error("HtmlDisplayControl:ZoomLevel:Set, can't set the zoom level. "+e.Message);
					}

					// The level is stored even when ExecWB throws.
					_zoomLevel=value;
				}
			}
		}
	}
}
