/*
 * Compresses a folder into a .msz file on a thread-pool thread while this small dialog shows
 * progress. Loading the form queues Zip. The zipper's per-file events and the final close are sent
 * back to the UI thread with BeginInvoke. Error keeps the failure message for the caller after the
 * dialog closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using EaselEditor.Utils;
using GartaFen.Core;
using GartaFen.EditorLib;
using ICSharpCode.SharpZipLib.Core;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Zips a folder (the mediascape and its content) into a .msz file, showing each file as it
	/// is added, and closes when done.
	/// </summary>
	public class ZippingProjectForm : Form
	{
		private readonly string _mszFile;
		private readonly string _sourceFolder;
		private readonly Label _uiStatus = new Label();

		public ZippingProjectForm(string mszFile, string sourceFolder)
		{
			_mszFile = mszFile;
			_sourceFolder = sourceFolder;
			Text = "Saving for the Web";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 60);
			_uiStatus.Dock = DockStyle.Fill;
			_uiStatus.TextAlign = ContentAlignment.MiddleCenter;
			_uiStatus.Text = "Compressing " + Path.GetFileName(mszFile);
			Controls.Add(_uiStatus);
			// Queued on Load rather than in the constructor because BeginInvoke in Zip needs the
			// form's window handle, which exists by then.
			Load += delegate { ThreadPool.QueueUserWorkItem(Zip); };
		}

		/// <summary>
		/// The error that stopped the zip, or null.
		/// </summary>
		public string Error { get; private set; }

		private void Zip(object state)
		{
			try
			{
				FolderZipper zipper = new FolderZipper();
				zipper.FileProcessed += delegate(object sender, EventArgs e)
				{
					string name = Path.GetFileName(((ScanEventArgs)e).Name);
					// This runs on the pool thread, so the label is changed only through
					// BeginInvoke on the UI thread.
					BeginInvoke(new MethodInvoker(delegate { _uiStatus.Text = "Adding " + name; }));
				};
				zipper.Zip(_sourceFolder, _mszFile);
			}
			catch (Exception e)
			{
				Error = e.Message;
				Tracer.Error("Zipping {0} failed. {1}", _mszFile, e.Message);
			}
			// Reached after success or failure, so the dialog always closes; a failure is shown
			// first, owned by this form.
			BeginInvoke(new MethodInvoker(delegate
			{
				if (Error != null)
				{
					MessageBoxEx.Show("Save for Web Failed", Error, MessageBoxEx.Images.Cross, this);
				}
				Close();
			}));
		}
	}
}
