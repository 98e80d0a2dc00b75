using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// The window behind MessageBoxEx: a gradient dialog with a title, an image, the text and an
	/// OK button that hides it (the one window is shown again by the next message).
	/// </summary>
	public class MessageBoxExInt : GradientForm
	{
		private PictureBox _uiImage;
		private Label _uiText;
		private Button _uiOK;
		private MessageBoxEx.Images _image;

		public MessageBoxExInt()
		{
			_uiImage = new PictureBox();
			_uiText = new Label();
			_uiOK = new Button();
			SuspendLayout();
			_uiImage.Location = new Point(12, 12);
			_uiImage.Size = new Size(32, 32);
			_uiImage.BackColor = Color.Transparent;
			_uiText.Location = new Point(56, 12);
			_uiText.Size = new Size(316, 72);
			_uiText.BackColor = Color.Transparent;
			_uiText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_uiOK.Text = "OK";
			_uiOK.Size = new Size(86, 24);
			_uiOK.Location = new Point(286, 92);
			_uiOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_uiOK.Click += new EventHandler(Button_OK);
			ClientSize = new Size(384, 128);
			Controls.Add(_uiImage);
			Controls.Add(_uiText);
			Controls.Add(_uiOK);
			AcceptButton = _uiOK;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ResumeLayout(false);
		}

		/// <summary>
		/// The window's caption.
		/// </summary>
		public string Title
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		/// <summary>
		/// The message shown in the box (the caption is Title).
		/// </summary>
		public override string Text
		{
			get { return _uiText == null ? base.Text : _uiText.Text; }
			set
			{
				if (_uiText == null)
					base.Text = value;
				else
					_uiText.Text = value;
			}
		}

		public MessageBoxEx.Images Image
		{
			get { return _image; }
			set
			{
				_image = value;
				_uiImage.Image = IconFor(value).ToBitmap();
			}
		}

		private static Icon IconFor(MessageBoxEx.Images image)
		{
			switch (image)
			{
				case MessageBoxEx.Images.Cross:
				case MessageBoxEx.Images.Stop:
					return SystemIcons.Error;
				case MessageBoxEx.Images.Warning:
					return SystemIcons.Warning;
				case MessageBoxEx.Images.Info:
					return SystemIcons.Information;
				default:
					return SystemIcons.Application;
			}
		}

		/// <summary>
		/// Closing hides the shared window instead of disposing it.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		private void Button_OK(object sender, EventArgs e)
		{
			Hide();
		}
	}
}
