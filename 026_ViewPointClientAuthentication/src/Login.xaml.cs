/*
 * Fills the login tab from the App's startup settings and sends the credentials through the host
 * HTML form. On load it picks and may lock the scope, shows any postback message, hides the
 * remember box on the ME platform and prefills the user name. Enter in the password box and the
 * login button both call SubmitLogin, which passes name and password through ViewPointHelper,
 * writes them with scope and remember flag into page elements, then submits "form1".
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using ViewPoint.Util;

namespace ViewPoint.Client.Authentication
{
  public partial class LoginTab : PageBase
  {
    public LoginTab()
    {
      InitializeComponent();

      // Items and handlers are added only at run time, since Loaded relies on Application.Current
      // being an App.
      if( !System.ComponentModel.DesignerProperties.GetIsInDesignMode( this ) )
      {
        // Order matters: Loaded selects index 0 for Network and index 1 for Local.
        cbScope.Items.Add( "Network" );
        cbScope.Items.Add( "Local" );

        this.Loaded += LoginTab_Loaded;
        this.txp.KeyDown += txp_KeyDown;

        this.butLogin.Click += butLogin_Click;
      }
    }

    private void LoginTab_Loaded( object sender, RoutedEventArgs e )
    {
      App app = Application.Current as App;
      // The scope test below is a case-sensitive substring match, so a scope of "LocalMachine"
      // also picks Local.
      LogonTypeTxt.Text = app.IsRuntime ? "Application" : "Administration";

      // Select the appropriate (Network or Local) scope
      if( app.IsMEPlatform || app.StrScope.Contains( "Local" ) )
        this.cbScope.SelectedIndex = 1;
      else
        this.cbScope.SelectedIndex = 0;

      // Disable the scope if application is Runtime or the platform is an MEPlatform
      if( app.IsMEPlatform || app.IsRuntime )
        this.cbScope.IsEnabled = false;

      // Display the error message sent over from the server during a round-trip back to the client (postback)
      if( !String.IsNullOrEmpty( app.PostbackMessage ) )
      {
        loginMsg.Text = app.PostbackMessage;
        loginMsg.Opacity = 1;
      }

      txu.Focus();

      // Show the "Remember me on this computer" checkbox only when the platform is not MEPlatform.
      this.cbRemember.Visibility = app.IsMEPlatform ? Visibility.Collapsed : Visibility.Visible;

      // Display the "user" name if it has been sent via the InitParams
      try
      {
        // Indexing a missing "User" key throws, and the empty catch turns that into leaving the
        // box unchanged.
        if( !String.IsNullOrEmpty( app.InitParams[ "User" ] ) )
          this.txu.Text = app.InitParams[ "User" ];
      }
      catch( Exception ) { }

    }
    private void txp_KeyDown( object sender, System.Windows.Input.KeyEventArgs e )
    {
      if( e.Key == System.Windows.Input.Key.Enter )
        SubmitLogin();
    }
    private void butLogin_Click( object sender, RoutedEventArgs e )
    {
      SubmitLogin();
    }
    private void SubmitLogin()
    {
      // Encrypt the user name
      byte[] rKey = ViewPointHelper.GetIt( "Fenlevio" );
      string sUn = this.txu.Text.Trim();
      // The same rKey from GetIt is used for both the name and the password.
      string sEunn = ViewPointHelper.DoIt( rKey, sUn );
      HtmlPage.Document.GetElementById( "etxu" ).SetAttribute( "value", sEunn );

      // Encrypt the user password
      string sPass = this.txp.Password.Trim();
      string sEpass = ViewPointHelper.DoIt( rKey, sPass );
      HtmlPage.Document.GetElementById( "etxp" ).SetAttribute( "value", sEpass );

      // Set the logon scope
      string sScope = this.cbScope.SelectedItem.ToString();
      // Item text is "Network" or "Local", as added in the constructor.
      HtmlPage.Document.GetElementById( "etdr" ).SetAttribute( "value", sScope );

      // Set the remember client computer field
      string sRemember = ( bool )this.cbRemember.IsChecked ? "true" : "false";
      HtmlPage.Document.GetElementById( "etrm" ).SetAttribute( "value", sRemember );

      // Submit the entire form (which contains all the input fields) in one go.
      HtmlPage.Document.Submit( "form1" );
    }
  }
}
