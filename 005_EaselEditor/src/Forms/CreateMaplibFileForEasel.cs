/*
 * Builds a .maplib file from an image and edge values typed in degrees. The image's bytes are
 * stored in the file as base64, together with the left longitude, the top latitude and a
 * degrees-per-pixel scale. Create checks the inputs, asks where to save, writes one line and
 * closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GartaFen.EditorLib;

namespace MapAligner
{
	/// <summary>
	/// Makes a map library (.maplib, the GpsViewNET map control's file) from an image of an area:
	/// the image with the longitude of its left and right edges and the latitude of its top edge.
	/// The image is kept inside the library file, so the library alone is the map.
	/// </summary>
	public class CreateMaplibFileForEasel : Form
	{
		private readonly TextBox _uiImage = new TextBox();
		private readonly TextBox _uiWest = new TextBox();
		private readonly TextBox _uiNorth = new TextBox();
		private readonly TextBox _uiEast = new TextBox();

		public CreateMaplibFileForEasel()
		{
			Text = "Create a Map from an Image";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			ClientSize = new Size(400, 160);
			AddRow(0, "Image", _uiImage);
			AddRow(1, "Left edge (longitude)", _uiWest);
			AddRow(2, "Top edge (latitude)", _uiNorth);
			AddRow(3, "Right edge (longitude)", _uiEast);
			_uiImage.Width = 180;
			Button browse = new Button();
			browse.Text = "Browse...";
			browse.SetBounds(320, 8, 70, 23);
			browse.Click += delegate
			{
				OpenFileDialog open = new OpenFileDialog();
				open.Filter = "Images (*.jpg;*.png;*.gif;*.bmp)|*.jpg;*.png;*.gif;*.bmp";
				if (open.ShowDialog() == DialogResult.OK)
					_uiImage.Text = open.FileName;
			};
			Button create = new Button();
			create.Text = "Create...";
			create.SetBounds(234, 128, 75, 23);
			create.Click += delegate { Create(); };
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(315, 128, 75, 23);
			Controls.AddRange(new Control[] { browse, create, cancel });
			CancelButton = cancel;
		}

		private void AddRow(int row, string text, TextBox box)
		{
			Label label = new Label();
			label.Text = text;
			label.SetBounds(10, 12 + row * 28, 130, 18);
			box.SetBounds(140, 8 + row * 28, 250, 21);
			Controls.Add(label);
			Controls.Add(box);
		}

		private void Create()
		{
			double west, north, east;
			// The right edge must be strictly east of the left, so the scale is above zero; a
			// field that does not parse also stops here.
			if (!File.Exists(_uiImage.Text) || !Parse(_uiWest, out west) || !Parse(_uiNorth, out north) || !Parse(_uiEast, out east) || east <= west)
			{
				MessageBoxEx.Show("Can't Create the Map", "Choose an image and give its edges in degrees (the right edge east of the left)", MessageBoxEx.Images.Info, this);
				return;
			}

			SaveFileDialog save = new SaveFileDialog();
			save.Filter = "Map libraries (*.maplib)|*.maplib";
			// The suggested file sits next to the image under its name: an image park.png suggests
			// park.maplib in the same folder.
			save.InitialDirectory = Path.GetDirectoryName(_uiImage.Text);
			save.FileName = Path.GetFileNameWithoutExtension(_uiImage.Text) + ".maplib";
			if (save.ShowDialog() != DialogResult.OK)
				return;

			try
			{
				int width;
				// The image is opened only for its pixel width and is disposed before its bytes
				// are read; a file that is not an image lands in the catch.
				using (Image image = Image.FromFile(_uiImage.Text))
					width = image.Width;
				// Fields on the line are separated by spaces, so spaces in the name become
				// underscores: my map becomes my_map.
				string name = Path.GetFileNameWithoutExtension(save.FileName).Replace(' ', '_');
				// The last value is degrees of longitude per pixel: left -2.0, right -1.0 and an
				// image 1000 pixels wide give 0.001. The invariant culture keeps a dot as the
				// decimal mark whatever the user's locale.
				File.WriteAllText(save.FileName, string.Format(CultureInfo.InvariantCulture, "map {0} base64:{1} NO_GRID {2} {3} {4}\r\n",
					name, Convert.ToBase64String(File.ReadAllBytes(_uiImage.Text)), west, north, (east - west) / width));
				// Setting DialogResult closes the modal form with OK, and only after the file was
				// written.
				DialogResult = DialogResult.OK;
			}
			catch (Exception e)
			{
				MessageBoxEx.Show("Can't Create the Map", e.Message, MessageBoxEx.Images.Cross, this);
			}
		}

		private static bool Parse(TextBox box, out double value)
		{
			// Parsing is invariant too, so -1.5 reads the same on every locale.
			return double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
	}
}
