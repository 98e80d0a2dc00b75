using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;
using GartaFen.EditorLib.Properties;

namespace GartaFen.EditorLib.ActiveSync
{
	/// <summary>
	/// Waits for the device to connect through Rapi: closes with OK once it is connected, or with
	/// Cancel when the user gives up.
	/// </summary>
	public class ConnectingForm : GradientForm
	{
		private RAPI _rapi;
		private Label _uiText;
		private Button _uiCancel;
		private Timer _timer;

		public ConnectingForm()
		{
			_uiText = new Label();
			_uiCancel = new Button();
			_timer = new Timer();
			_uiText.Text = Strings.Connecting;
			_uiText.BackColor = Color.Transparent;
			_uiText.Location = new Point(12, 12);
			_uiText.Size = new Size(260, 24);
			_uiCancel.Text = Strings.Cancel;
			_uiCancel.DialogResult = DialogResult.Cancel;
			_uiCancel.Size = new Size(86, 24);
			_uiCancel.Location = new Point(186, 44);
			_timer.Interval = 500;
			_timer.Tick += new EventHandler(Timer_Tick);
			ClientSize = new Size(284, 80);
			Controls.Add(_uiText);
			Controls.Add(_uiCancel);
			CancelButton = _uiCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
		}

		public RAPI Rapi
		{
			get { return _rapi; }
			set { _rapi = value; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_timer.Start();
			Timer_Tick(this, EventArgs.Empty);
		}

		/// <summary>
		/// Asks for the connection again each tick, until the device answers.
		/// </summary>
		private void Timer_Tick(object sender, EventArgs e)
		{
			if (!_rapi.Connected)
			{
				_rapi.Connect(false, -1);
			}
			if (_rapi.Connected)
			{
				_timer.Stop();
				DialogResult = DialogResult.OK;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_timer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
