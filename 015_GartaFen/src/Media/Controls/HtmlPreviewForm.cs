using System;
using System.Windows.Forms;

namespace GartaFen.Media.Controls
{
	/// <summary>
	/// Previews an HTML page or a Flash movie (HtmlFile) in a browser window; the "Preview"
	/// command of WebPage and FlashMovie.
	/// </summary>
	public class HtmlPreviewForm : Form
	{
		private readonly AxSHDocVw.AxWebBrowser _browser = new AxSHDocVw.AxWebBrowser();
		private string _htmlFile = "";

		public HtmlPreviewForm()
		{
			Text = "Preview";
			Size = new System.Drawing.Size(480, 400);
			_browser.Dock = DockStyle.Fill;
			Controls.Add(_browser);
		}

		public string HtmlFile
		{
			get { return _htmlFile; }
			set { _htmlFile = value; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Text = "Preview - " + System.IO.Path.GetFileName(_htmlFile);
			_browser.Navigate(_htmlFile);
		}
	}
}
