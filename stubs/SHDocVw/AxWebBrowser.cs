// Plain stand-in for the Internet Explorer WebBrowser ActiveX control (AxSHDocVw.AxWebBrowser):
// Mono hosts no ActiveX and no browser engine is rebuilt. The control renders nothing: it shows
// the address it is at. Navigate and Navigate2 raise BeforeNavigate2 and the old
// DWebBrowserEvents.BeforeNavigate on a sink advised through GetOcx()'s connection point (either
// may cancel), then move to the address, raise TitleChange with the page's <title> when it is a
// local file, and end with NavigateComplete and DocumentComplete. Links and form posts inside a
// page never come, as nothing is rendered to click.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SHDocVw;

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object pDisp;
		public object uRL;
		public object flags;
		public object targetFrameName;
		public object postData;
		public object headers;
		public bool cancel;

		public DWebBrowserEvents2_BeforeNavigate2Event(object pDisp, object uRL, object flags, object targetFrameName, object postData, object headers, bool cancel)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
			this.flags = flags;
			this.targetFrameName = targetFrameName;
			this.postData = postData;
			this.headers = headers;
			this.cancel = cancel;
		}
	}

	public class DWebBrowserEvents2_TitleChangeEvent
	{
		public string text;

		public DWebBrowserEvents2_TitleChangeEvent(string text)
		{
			this.text = text;
		}
	}

	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);

	public class AxWebBrowser : Control, System.ComponentModel.ISupportInitialize
	{
		private string _url = "";
		private readonly Ocx _ocx;

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;

		public AxWebBrowser()
		{
			_ocx = new Ocx();
		}

		public AxHost.State OcxState { get; set; }

		public void BeginInit() { }

		public void EndInit() { }

		public void Navigate(string url)
		{
			object none = null;
			object target = "";
			object headers = "";
			object address = url;
			Navigate2(ref address, ref none, ref target, ref none, ref headers);
		}

		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			string url = Convert.ToString(URL);
			object postData = PostData is byte[] ? PostData : null;
			DWebBrowserEvents2_BeforeNavigate2Event before = new DWebBrowserEvents2_BeforeNavigate2Event(this, url, Flags, TargetFrameName, postData, Headers, false);
			if (BeforeNavigate2 != null)
				BeforeNavigate2(this, before);
			bool cancel = before.cancel;
			if (!cancel && _ocx.Sink != null)
				_ocx.Sink.BeforeNavigate(url, 0, Convert.ToString(TargetFrameName), ref postData, Convert.ToString(Headers), ref cancel);
			if (cancel)
				return;

			_url = url;
			Invalidate();
			string file = url.StartsWith("file:") ? new Uri(url).LocalPath : url;
			if (TitleChange != null && File.Exists(file))
			{
				Match title = Regex.Match(File.ReadAllText(file), "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				TitleChange(this, new DWebBrowserEvents2_TitleChangeEvent(title.Success ? title.Groups[1].Value : url));
			}
			if (_ocx.Sink != null)
				_ocx.Sink.NavigateComplete(url);
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(this, url));
		}

		public void Refresh2()
		{
			if (_url.Length > 0)
				Navigate(_url);
		}

		public object GetOcx()
		{
			return _ocx;
		}

		/// <summary>
		/// Does nothing in this stub and leaves pvaOut as it was, whereas the real control carries
		/// out the OLE command, such as printing or saving the page.
		/// </summary>
		public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawString(_url, Font, BackColor.GetBrightness() < 0.5f ? System.Drawing.Brushes.White : System.Drawing.Brushes.Black, 2, 2);
			base.OnPaint(e);
		}

		/// <summary>The control's COM side: one connection point, for the DWebBrowserEvents sink.</summary>
		private class Ocx : UCOMIConnectionPointContainer, UCOMIConnectionPoint
		{
			public DWebBrowserEvents Sink;

			/// <summary>
			/// Hands back its one connection point for whatever interface is asked for, whereas a
			/// real container fails with CONNECT_E_NOCONNECTION for an interface it does not
			/// source.
			/// </summary>
			public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
			{
				ppCP = this;
			}

			public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Keeps only one sink, replacing any earlier one, and gives cookie 1 every time,
			/// whereas a real connection point can hold several sinks at once.
			/// </summary>
			public void Advise(object pUnkSink, out int pdwCookie)
			{
				Sink = (DWebBrowserEvents)pUnkSink;
				pdwCookie = 1;
			}

			public void Unadvise(int dwCookie)
			{
				Sink = null;
			}

			public void GetConnectionInterface(out Guid pIID)
			{
				pIID = typeof(DWebBrowserEvents).GUID;
			}

			public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC)
			{
				ppCPC = this;
			}

			public void EnumConnections(out UCOMIEnumConnections ppEnum)
			{
				throw new NotSupportedException();
			}
		}
	}
}
