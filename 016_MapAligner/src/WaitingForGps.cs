using System;
using System.Windows.Forms;
using GpsToolsNET;

namespace MapAligner
{
	/// <summary>
	/// Shown while the GPS port opens: it closes with OK once the GPS sends valid NMEA; "Settings"
	/// (Retry) goes back to choose another port and "Quit" (Cancel) ends the program.
	/// </summary>
	public class WaitingForGps : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label _UIInfo;
		private System.Windows.Forms.Button _UIRetry;
		private System.Windows.Forms.Button _UICancel;

		public WaitingForGps()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this._UIInfo = new System.Windows.Forms.Label();
			this._UIRetry = new System.Windows.Forms.Button();
			this._UICancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _UIInfo
			// 
			this._UIInfo.Location = new System.Drawing.Point(8, 8);
			this._UIInfo.Name = "_UIInfo";
			this._UIInfo.Size = new System.Drawing.Size(224, 120);
			this._UIInfo.Text = "Waiting for the GPS. Make sure it is switched on and connected to the port chosen in the settings.";
			// 
			// _UIRetry
			// 
			this._UIRetry.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this._UIRetry.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this._UIRetry.Location = new System.Drawing.Point(1, 269);
			this._UIRetry.Name = "_UIRetry";
			this._UIRetry.Size = new System.Drawing.Size(80, 24);
			this._UIRetry.Text = "Settings";
			// 
			// _UICancel
			// 
			this._UICancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this._UICancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._UICancel.Location = new System.Drawing.Point(159, 269);
			this._UICancel.Name = "_UICancel";
			this._UICancel.Size = new System.Drawing.Size(80, 24);
			this._UICancel.Text = "Quit";
			// 
			// WaitingForGps
			// 
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this._UIInfo);
			this.Controls.Add(this._UIRetry);
			this.Controls.Add(this._UICancel);
			this.Name = "WaitingForGps";
			this.Text = "Waiting for GPS";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The parser's status: valid NMEA closes the dialog with OK.
		/// </summary>
		public void _theGPS_OnComStatus(ComStatus objComStatus)
		{
			if (objComStatus.ValidNmea)
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				_UIInfo.Text = "No GPS data on this port yet. Check the GPS, or press \"Settings\" to choose another port.";
			}
		}
	}
}
