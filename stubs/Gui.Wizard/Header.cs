// Stand-in for Gui.Wizard's Header and InfoContainer (Gui.Wizard): a page's title strip (title,
// description, image on the right) and a welcome page's body (image on the left, page title
// beside it); only the members PlayerInstaller (022) uses.
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
	public class Header : UserControl
	{
		private readonly Label _title = new Label();
		private readonly Label _description = new Label();
		private readonly PictureBox _image = new PictureBox();

		public Header()
		{
			_image.Dock = DockStyle.Right;
			_image.Width = 64;
			_image.SizeMode = PictureBoxSizeMode.CenterImage;
			_title.Location = new Point(8, 8);
			_title.AutoSize = true;
			_title.Font = new Font(Font, FontStyle.Bold);
			_description.Location = new Point(24, 28);
			_description.Size = new Size(400, 30);
			Controls.AddRange(new Control[] { _title, _description, _image });
		}

		public string Title { get { return _title.Text; } set { _title.Text = value; } }
		public string Description { get { return _description.Text; } set { _description.Text = value; } }
		public Image Image { get { return _image.Image; } set { _image.Image = value; } }

		protected override void OnFontChanged(System.EventArgs e)
		{
			base.OnFontChanged(e);
			_title.Font = new Font(Font, FontStyle.Bold);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.DrawBorder3D(e.Graphics, 0, Height - 2, Width, 2, Border3DStyle.Etched, Border3DSide.Top);
		}
	}

	public class InfoContainer : UserControl
	{
		private readonly Label _pageTitle = new Label();
		private readonly PictureBox _image = new PictureBox();

		public InfoContainer()
		{
			_image.Dock = DockStyle.Left;
			_image.Width = 164;
			_pageTitle.Location = new Point(172, 8);
			_pageTitle.Size = new Size(330, 50);
			_pageTitle.Font = new Font("Tahoma", 12F, FontStyle.Bold);
			Controls.AddRange(new Control[] { _pageTitle, _image });
		}

		public string PageTitle { get { return _pageTitle.Text; } set { _pageTitle.Text = value; } }
		public Image Image { get { return _image.Image; } set { _image.Image = value; } }
	}
}
