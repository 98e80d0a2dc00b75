/*
 * The converter sets ImageFile, LeftOS, BottomOS and WidthMetres, shows the dialog and then reads
 * MapGrid. Each setter refreshes the text under the image, so they can be set in any order, and
 * values not yet set show as 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Asks, while a mediascape is converted, which grid a map image's corner and width are given
	/// in. The image and the values the converter found are shown.
	/// </summary>
	public class MapLibForm : Form
	{
		private readonly PictureBox _uiImage = new PictureBox();
		private readonly Label _uiValues = new Label();
		private readonly ComboBox _uiGrid = new ComboBox();
		private double _left, _bottom, _width;

		public MapLibForm()
		{
			Text = "Map Grid";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 300);
			_uiImage.SetBounds(10, 10, 340, 180);
			_uiImage.SizeMode = PictureBoxSizeMode.Zoom;
			_uiValues.SetBounds(10, 196, 340, 34);
			_uiGrid.SetBounds(10, 234, 340, 21);
			_uiGrid.DropDownStyle = ComboBoxStyle.DropDownList;
			// Every value of Converter.GridTypes is listed in enum order and the first is
			// selected, so MapGrid always has a value.
			foreach (Converter.GridTypes grid in Enum.GetValues(typeof(Converter.GridTypes)))
			{
				_uiGrid.Items.Add(grid);
			}
			_uiGrid.SelectedIndex = 0;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(194, 268, 75, 23);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(275, 268, 75, 23);
			Controls.AddRange(new Control[] { _uiImage, _uiValues, _uiGrid, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public string ImageFile
		{
			set
			{
				try
				{
					// A picture that can't be loaded is only traced; the picture box keeps what it
					// had and the values are still shown.
					_uiImage.Image = Image.FromFile(value);
				}
				catch (Exception e)
				{
					Tracer.Warning("Can't show the map image {0}. {1}", value, e.Message);
				}
				ShowValues();
			}
		}

		public double LeftOS
		{
			set { _left = value; ShowValues(); }
		}

		public double BottomOS
		{
			set { _bottom = value; ShowValues(); }
		}

		public double WidthMetres
		{
			set { _width = value; ShowValues(); }
		}

		public Converter.GridTypes MapGrid
		{
			// The list is drop-down only, so the selected item is always one of the enum values
			// added above and the cast holds.
			get { return (Converter.GridTypes)_uiGrid.SelectedItem; }
		}

		private void ShowValues()
		{
			// Numbers are formatted in the current culture, as the user reads them.
			_uiValues.Text = string.Format("Left {0}, bottom {1}, {2} metres wide.\r\nWhich grid are these in?", _left, _bottom, _width);
		}
	}
}
