using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// The picture that follows the cursor while an item is dragged: an icon from Imagelist with
	/// a text beside it, in a small window without border that DragDrop moves to the cursor.
	/// </summary>
	public class ImageListDrag
	{
		private Control _owner;
		private ImageList _imageList;
		private Form _window;

		/// <summary>
		/// Offset of the picture from the cursor's hot spot, so it doesn't cover the drop target.
		/// </summary>
		private static readonly Size _offset = new Size(12, 12);

		public Control Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		public ImageList Imagelist
		{
			get { return _imageList; }
			set { _imageList = value; }
		}

		/// <summary>
		/// Builds the picture of icon iconIndex (none when it is outside Imagelist) and text.
		/// </summary>
		public void StartDragWithText(int iconIndex, string text, Font font)
		{
			CompleteDrag();
			Image icon = null;
			if (_imageList != null && iconIndex >= 0 && iconIndex < _imageList.Images.Count)
			{
				icon = _imageList.Images[iconIndex];
			}
			Size textSize = TextRenderer.MeasureText(text, font);
			int iconWidth = icon == null ? 0 : icon.Width + 2;
			Bitmap picture = new Bitmap(iconWidth + textSize.Width, Math.Max(textSize.Height, icon == null ? 0 : icon.Height));
			using (Graphics g = Graphics.FromImage(picture))
			{
				g.Clear(SystemColors.Window);
				if (icon != null)
				{
					g.DrawImage(icon, 0, (picture.Height - icon.Height) / 2, icon.Width, icon.Height);
				}
				TextRenderer.DrawText(g, text, font, new Point(iconWidth, (picture.Height - textSize.Height) / 2), SystemColors.WindowText);
			}

			_window = new Form();
			_window.FormBorderStyle = FormBorderStyle.None;
			_window.ShowInTaskbar = false;
			_window.StartPosition = FormStartPosition.Manual;
			_window.TopMost = true;
			_window.Opacity = 0.7;
			_window.BackgroundImage = picture;
			_window.ClientSize = picture.Size;
			_window.Location = Cursor.Position + _offset;
			_window.Owner = _owner as Form;
			_window.Show();
		}

		/// <summary>
		/// Moves the picture to the cursor; does nothing when no drag was started.
		/// </summary>
		public void DragDrop()
		{
			if (_window != null)
			{
				_window.Location = Cursor.Position + _offset;
			}
		}

		public void CompleteDrag()
		{
			if (_window != null)
			{
				Image picture = _window.BackgroundImage;
				_window.Close();
				_window.Dispose();
				picture.Dispose();
				_window = null;
			}
		}
	}
}
