using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace ViewPoint.Client.BelmeLio 
{
    public partial class MainPage : UserControl
    {
        #region MainPage()
        public MainPage()
        {
            InitializeComponent();
            // Images and About text are filled on Loaded, after the named elements from
            // InitializeComponent exist.
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }
        #endregion //MainPage()

        #region MainPage_Loaded()
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
                BitmapImage imgsrc = GetImageResource("images/HeaderAdmin.jpg");
                // A missing image leaves the Image without a source instead of failing the load.
                if (imgsrc != null)
                    this.HeaderImage.Source = imgsrc;
                BitmapImage logosrc = GetImageResource("images/Logo.jpg");
                if (logosrc != null)
                    this.LogoImage.Source = logosrc;
                tabAbout.Init();
        }
        #endregion //MainPage_Loaded()

        /// <summary>
        /// Builds a component URI in this assembly, e.g. "images/Logo.jpg" becomes
        /// "ViewPoint.Client.BelmeLio.Application;component/images/Logo.jpg". Returns null when no
        /// such resource exists.
        /// </summary>
        internal static BitmapImage GetImageResource(string imageLoc)
        {
            string imageLocation = string.Format(CultureInfo.InvariantCulture, "ViewPoint.Client.BelmeLio.Application;component/{0}", imageLoc);
            StreamResourceInfo sri = Application.GetResourceStream(new Uri(imageLocation, UriKind.Relative));
            if (sri != null)
            {
                BitmapImage src = new BitmapImage();
                src.SetSource(sri.Stream);
                return src;
            }
            return null;
        }

        #region UserName
        /// <summary>
        /// Write-only. Null or empty clears the label; otherwise it shows the tbUserLabel resource,
        /// a space, then the name.
        /// </summary>
        public string UserName
        {
            set
            {
                tbUser.Text = string.IsNullOrEmpty(value) ? "" : Resource.tbUserLabel + " " + value;
            }
        }
        #endregion
    }
}
