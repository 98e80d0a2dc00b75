/*
 * Before the form shows, it makes sure the device link is connected. It then fills the destination
 * box with the device's storage card and My Documents folders and shows the current destination;
 * the user may type another. If no connection can be made, it warns and closes itself with Cancel.
 * Only OK updates DestinationDirectory, which the caller reads after the dialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.EditorLib;
using GartaFen.EditorLib.ActiveSync;
using OpenNETCF.Desktop.Communication;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Asks where on the connected mobile device the mediascape goes: My Documents or a storage
	/// card (a folder below one may be typed). With no device connected it says so and cancels.
	/// </summary>
	public class DeviceDestinationDirectoryForm : Form
	{
		private readonly RAPI _rapi;
		private readonly ComboBox _uiDestination = new ComboBox();
		/// <summary>
		/// Used as the destination until the caller sets one or the user confirms another.
		/// </summary>
		private string _destination = @"\My Documents";

		public DeviceDestinationDirectoryForm(RAPI rapi)
		{
			_rapi = rapi;
			Text = "Copy to Mobile Device";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 90);
			Label label = new Label();
			label.Text = "Copy the mediascape to this folder on the device:";
			label.SetBounds(10, 8, 340, 18);
			_uiDestination.SetBounds(10, 28, 340, 21);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(194, 58, 75, 23);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(275, 58, 75, 23);
			Controls.AddRange(new Control[] { label, _uiDestination, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Load += new EventHandler(Form_Load);
		}

		public string DestinationDirectory
		{
			get { return _destination; }
			// Null or empty falls back to the My Documents default.
			set { _destination = string.IsNullOrEmpty(value) ? @"\My Documents" : value; }
		}

		private void Form_Load(object sender, EventArgs e)
		{
			try
			{
				if (!_rapi.Connected)
				{
					// Connection errors are swallowed; the Connected check below decides what
					// happens.
					_rapi.Connect(true, 5);
				}
			}
			catch (Exception)
			{
			}
			if (!_rapi.Connected)
			{
				MessageBoxEx.Show("No Mobile Device", "No mobile device is connected. Connect it through ActiveSync (Mobile Device Center) and try again.", MessageBoxEx.Images.Warning, Owner);
				// Posted rather than set at once, so the Cancel result takes effect after Load has
				// returned.
				BeginInvoke(new MethodInvoker(delegate { DialogResult = DialogResult.Cancel; }));
				return;
			}
			_uiDestination.Items.AddRange(ActiveSyncUtils.FindStorageCardsAndMyDocuments(_rapi));
			_uiDestination.Text = _destination;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				// Read only on OK, trimmed; on Cancel the earlier value stays.
				_destination = _uiDestination.Text.Trim();
			}
			base.OnClosing(e);
		}
	}
}
