// Stand-in for the ImageComboBox control: a combo box that draws each item's image of ImageList
// before its text, indented by Indent pixels a level.
using System.Drawing;
using System.Windows.Forms;

namespace ImageComboBox
{
	public class ImageComboBoxItem
	{
		public ImageComboBoxItem(int imageIndex, string text, int indentLevel)
		{
			ImageIndex = imageIndex;
			Text = text;
			IndentLevel = indentLevel;
		}

		public int ImageIndex { get; set; }
		public string Text { get; set; }
		public int IndentLevel { get; set; }
		/// <summary>The object the item stands for.</summary>
		public object Item { get; set; }

		public override string ToString() { return Text; }
	}

	public class ImageComboBox : ComboBox
	{
		public ImageComboBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
		}

		public ImageList ImageList { get; set; }
		public int Indent { get; set; }

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;
			ImageComboBoxItem item = Items[e.Index] as ImageComboBoxItem;
			int x = e.Bounds.X + (item == null ? 0 : item.IndentLevel * Indent);
			if (item != null && ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
			{
				ImageList.Draw(e.Graphics, x, e.Bounds.Y, item.ImageIndex);
				x += ImageList.ImageSize.Width + 2;
			}
			TextRenderer.DrawText(e.Graphics, Items[e.Index].ToString(), e.Font, new Point(x, e.Bounds.Y), e.ForeColor);
			e.DrawFocusRectangle();
		}
	}
}
