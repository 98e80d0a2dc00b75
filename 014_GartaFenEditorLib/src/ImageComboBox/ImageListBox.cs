using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace ImageComboBox
{
    ///<summary>Selects an image specifying a unique string value in a List Box.</summary>
    [ToolboxItem(false)]
    public sealed class ImageListBox : ListBox
    {
        #region Globals

        private ImageList imageList;
        private Icon oIcon;

        #endregion
        #region Instance

        /// <summary>
        /// Builds a 16x16 placeholder icon with a black outline. It is drawn for the "(none)" entry
        /// and for every row when there are no images.
        /// </summary>
        public ImageListBox()
        {
            int iBitmapSize = 16;
            Bitmap b = new Bitmap(iBitmapSize, iBitmapSize);
            Graphics g = Graphics.FromImage(b);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle r = new Rectangle(0, 0, b.Width - 1, b.Height - 1);
            g.DrawRectangle(new Pen(new SolidBrush(Color.Black)), r);
            g.FillRectangle(new SolidBrush(Color.Transparent), r);
            oIcon = Icon.FromHandle(b.GetHicon());
            g.Dispose();
            b.Dispose();

            ListBoxIcon = oIcon;
            // 9 pixels of padding around the 16 pixel icon gives 25 pixel rows.
            ItemHeight = iBitmapSize + 9;
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        #endregion
        #region Object Model

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Icon ListBoxIcon { get { return oIcon; } set { oIcon = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                // Items are the image indices 0 to Count-1 followed by a final "(none)". For
                // example, 3 images give 0, 1, 2, "(none)". A null or empty list gives only
                // "(none)".
                imageList = value;

                if (imageList == null || imageList.Images.Count == 0)
                {
                    Items.Clear();
                    Items.Add("(none)");
                }

                if (imageList != null && imageList.Images.Count > 0)
                {
                    Items.Clear();
                    // Rows are 10 pixels taller than the images, so 16 pixel images give 26 pixel
                    // rows.
                    ItemHeight = imageList.ImageSize.Height + 10;
                    for (int i = 0; i < imageList.Images.Count; i++)
                    { Items.Add(i); }
                    Items.Add("(none)");
                }
            }
        }
        #endregion
        #region Event Handlers

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);

            if (e.Index >= 0 && Items.Count > 0 && e.Index < Items.Count)
            {
                e.DrawBackground();
                e.DrawFocusRectangle();

                // The last item is always "(none)", so it is drawn with the placeholder icon.
                if (ImageList == null || ImageList.Images.Count == 0 || e.Index == Items.Count - 1)
                {
                    e.Graphics.DrawIcon(oIcon, new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 5, oIcon.Width, oIcon.Height));
                    // The text is placed 3 pixels after a 16 pixel wide icon.
                    e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, new SolidBrush(e.ForeColor), e.Bounds.X + 16 + 3, e.Bounds.Y + 5);
                }
                else
                {
                    if (e.Index < Items.Count - 1)
                        e.Graphics.DrawImage(ImageList.Images[e.Index], new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 5, ImageList.ImageSize.Width, ImageList.ImageSize.Height));
                    else
                        e.Graphics.DrawIcon(oIcon, new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 5, oIcon.Width, oIcon.Height));
                    // e.Index is a valid image index here because the last item went to the branch
                    // above.
                    e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, new SolidBrush(e.ForeColor), e.Bounds.X + ImageList.Images[e.Index].Width + 3, e.Bounds.Y + 5);
                }
            }
        }

        #endregion
    }
}
