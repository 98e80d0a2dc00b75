using System.Drawing;
using System.Windows.Forms;
using GartaFen.EditorLib.Properties;

namespace GartaFen.EditorLib.UserControls
{
	/// <summary>
	/// The About dialog of the desktop programs: the main window's icon and its name and version
	/// (CopyrightText), closed with its button or Escape.
	/// </summary>
	public class AboutBox : GradientForm
	{
		private readonly Label _uiCopyright = new Label();
		private readonly Button _uiClose = new Button();

		public AboutBox()
		{
			Text = "About";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 120);
			PictureBox icon = new PictureBox { Location = new Point(16, 16), Size = new Size(32, 32), BackColor = Color.Transparent };
			if (Application.OpenForms.Count > 0 && Application.OpenForms[0].Icon != null)
				icon.Image = Application.OpenForms[0].Icon.ToBitmap();
			_uiCopyright.Location = new Point(64, 16);
			_uiCopyright.Size = new Size(280, 56);
			_uiCopyright.BackColor = Color.Transparent;
			_uiClose.Text = Strings.Close;
			_uiClose.Location = new Point(269, 85);
			_uiClose.DialogResult = DialogResult.OK;
			AcceptButton = CancelButton = _uiClose;
			Controls.AddRange(new Control[] { icon, _uiCopyright, _uiClose });
		}

		/// <summary>The program's name, version and copyright.</summary>
		public string CopyrightText
		{
			get { return _uiCopyright.Text; }
			set { _uiCopyright.Text = value; }
		}
	}
}
