/*
 * Acts as the root visual: once loaded it swaps in header and logo images from the assembly's
 * embedded resources, when found, then initialises the About tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Imaging;

namespace ViewPoint.Client.Authentication
{
  public partial class LoginPage : UserControl
  {
    public LoginPage()
    {
      InitializeComponent();

      this.Loaded += LoginPage_Loaded;
    }
    private void LoginPage_Loaded( object sender, RoutedEventArgs e )
    {
      BitmapImage resource = GetImageResource( "images/Header.jpg" );
      if( resource != null )
        HeaderImage.Source = resource;

      resource = GetImageResource( "images/Logo.jpg" );
      if( resource != null )
        LogoImage.Source = resource;

      tabAbout.Init();
    }
    /// <summary>
    /// Example: "images/Logo.jpg" becomes
    /// "ViewPoint.Client.Authentication.Application;component/images/Logo.jpg"; null comes back
    /// when no such resource exists, so callers keep the current image.
    /// </summary>
    internal static BitmapImage GetImageResource( string imageLoc )
    {
      string uri = String.Format( System.Globalization.CultureInfo.InvariantCulture, "ViewPoint.Client.Authentication.Application;component/{0}", imageLoc );
      System.Windows.Resources.StreamResourceInfo sri = Application.GetResourceStream( new Uri( uri, UriKind.Relative ) );
      if( sri != null )
      {
        BitmapImage bitmap = new BitmapImage();
        bitmap.SetSource( sri.Stream );

        return bitmap;
      }
      return null;
    }
  }
}
