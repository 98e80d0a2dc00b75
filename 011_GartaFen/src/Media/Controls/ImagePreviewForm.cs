using System.IO;
using System.Windows.Forms;
using GartaFen.EditorLib;

namespace GartaFen.Media.Controls
{
    /// <summary>
    /// Shows an Image's picture, scaled to the window, titled with the file's name.
    /// </summary>
    public class ImagePreviewForm : GradientForm
    {
        private Image _image;
        private PictureBox _uiPicture;

        public ImagePreviewForm()
        {
            _uiPicture = new PictureBox();
            _uiPicture.Dock = DockStyle.Fill;
            _uiPicture.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(_uiPicture);
            ClientSize = new System.Drawing.Size(320, 240);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
        }

        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                string file = _image.Datafile.GetAbsolutePath(_image);
                Text = Path.GetFileName(file);
                // A copy of the bytes, as GDI+ reads the stream for as long as the image lives.
                _uiPicture.Image = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
            }
        }
    }
}
