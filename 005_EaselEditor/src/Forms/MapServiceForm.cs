using System;
using System.Text;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.EditorLib;
using EaselEditor.Code;
using System.ComponentModel;
using System.IO;
using System.Net;
using AxSHDocVw;
using System.Threading;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Dialog that hosts a web browser on the map service and downloads the map file when the
	/// service page posts a form, instead of letting the browser submit it.
	/// </summary>
	public class MapServiceForm : System.Windows.Forms.Form
	{
		#region Constructors

		public MapServiceForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion

		#region Method - InitializeComponent(...)

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapServiceForm));
			this.axWebBrowser = new AxSHDocVw.AxWebBrowser();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser
			// 
			this.axWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser.Enabled = true;
			this.axWebBrowser.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
			this.axWebBrowser.Size = new System.Drawing.Size(708, 563);
			this.axWebBrowser.TabIndex = 0;
			this.axWebBrowser.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axWebBrowser_BeforeNavigate2);
			this.axWebBrowser.TitleChange += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(this.axWebBrowser_TitleChange);
			// 
			// MapServiceForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(708, 563);
			this.Controls.Add(this.axWebBrowser);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = System.Windows.Forms.ImeMode.On;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MapServiceForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import map from web service";
			this.Load += new System.EventHandler(this.MapServiceForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MapServiceForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region Method - MapServiceForm_Load(...)

		/// <summary>
		/// ServiceAvailable must run before the form is shown, because it fetches the controls
		/// address this handler navigates to.
		/// </summary>
		private void MapServiceForm_Load(object sender, EventArgs e)
		{
			Application.DoEvents();
			axWebBrowser.Navigate(_mapControlsURL);
		}

		#endregion

		#region Method - axWebBrowser_BeforeNavigate2(...)

		/// <summary>
		/// Only navigations carrying post data are intercepted. Plain link navigations carry on
		/// inside the browser.
		/// </summary>
		private void axWebBrowser_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			try
			{
				if (e.postData != null)
				{
					// The post body is raw bytes and may carry trailing NULs, which must not end
					// up in the query string.
					StringBuilder postData = new StringBuilder(Encoding.ASCII.GetString((byte[])e.postData));

					// remove NULLs...
					postData.Replace("\0", "");

					// change output query to extension we expect...
					postData.Replace("output=image", "output=maplib");

					try
					{
						WebClient c = new WebClient();
						// TickCount makes repeated imports into the same folder get distinct
						// names, e.g. map5342187.maplib. MapFolder must be set first.
						_mapFilePath = Path.Combine(_mapFolder, "map" + Environment.TickCount + ".maplib");
						// The form's post body is resent as a GET query string to MapMaker.aspx.
						c.DownloadFile(EaselEditorForm.ConfigFiles.EditorSettings.MapServiceURL + "MapMaker.aspx?" + postData, _mapFilePath);
						this.DialogResult = DialogResult.OK;
					}
					catch (Exception ex)
					{
                        MessageBoxEx.Show("Error importing map", "Could not download maplib file. " + ex.Message, MessageBoxEx.Images.Cross, this);
                        this.DialogResult = DialogResult.Cancel;
					}
					// The navigation is cancelled after success and after failure alike, so the
					// browser never submits the post itself.
					e.cancel = true;
				}
			}
			catch(Exception err)
			{
				e.cancel = true;
				Tracer.Error("MapServiceForm: " + err.Message);
				ShowError(2, "Problem preparing map service request");
			}
		}
		#endregion

		#region Method - axWebBrowser_TitleChange(...)

		private void axWebBrowser_TitleChange(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
		{
			if (e.text != null)
			{
				this.Text = e.text;
			}
		}

		#endregion

		#region Method - ServiceAvailable()

		/// <summary>
		/// Returns false on any exception or on an empty reply. The busy form is removed in every
		/// case.
		/// </summary>
		public bool ServiceAvailable()
		{
			BusyForm b = new BusyForm();
			b.Owner = GartaFen.Core.Utils.GuiUtils.MainForm;
			b.Text = "Connecting...";
			b.Show();
            Application.DoEvents();
            try
            {
                WebClient c = new WebClient();
                _mapControlsURL = c.DownloadString(_mapServiceURL + "GetMapControlsURL.aspx");
				if(!string.IsNullOrEmpty(_mapControlsURL))
				{
					return true;
				}
				return false;
			}
            catch (Exception)
            {
                return false;
            }
			finally
			{
				b.Hide();
				b.Dispose();
                Application.DoEvents();
            }
		}


		#endregion

		#region Member Variables

		private readonly string _mapServiceToken = "YOUR_MAP_SERVICE_TOKEN";

		private string _mapControlsURL;
		private string _mapFolder;
		private string _proxy;
		private string _error;
		private object _mapServiceURL;
		private bool _success;
		private BusyForm _busyForm = new BusyForm();

		private AxSHDocVw.AxWebBrowser axWebBrowser;
		private System.ComponentModel.IContainer components;
		private string _mapFilePath = "map.maplib";
		private System.Windows.Forms.Timer timer1;

		#endregion

		#region Method - HideBusyForm()

		private void HideBusyForm()
		{
			if(_busyForm.InvokeRequired == true)
			{
				HideBusyFormCallback d = new HideBusyFormCallback(HideBusyForm);
				this.Invoke(d);
			}
			else
			{
				_busyForm.Hide();
			}
		}

		#endregion

		#region Method - ShowError(...)

		/// <summary>
		/// Stores the message for the Error property. Setting Abort closes a modal dialog.
		/// </summary>
		private void ShowError(int i, string message)
		{
			_error = message;
			DialogResult = DialogResult.Abort;
		}


		#endregion

		#region Properties

		public string MapFolder
		{
			get
			{
				return _mapFolder; 
			}
			set
			{ 
				_mapFolder = value; 
			}
		}

		/// <summary>
		/// Holds the downloaded file path once the dialog returns OK.
		/// </summary>
		public string MapFile
		{
			get
			{
				return this._mapFilePath; 
			}
			set
			{ 
				_mapFilePath = value; 
			}
		}

		public string Error
		{
			get
			{
				return _error; 
			}
			set
			{ 
				_error = value; 
			}
		}

		public object MapServiceURL
		{
			get
			{
				return _mapServiceURL; 
			}
			set
			{ 
				_mapServiceURL = value;
			}
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void MapServiceForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			_busyForm.Hide();
		}

		private delegate void HideBusyFormCallback();
	}
}
