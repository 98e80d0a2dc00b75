/*
 * Reads the host page's startup parameters into fields that LoginTab reads through read-only
 * properties, then makes a LoginPage the root visual. Those values are only set in Startup, so
 * nothing should read them before it runs. Without cookies the same LoginPage is switched to an
 * error view. Unhandled exceptions outside the debugger are marked handled and passed to the
 * browser as a script error.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ViewPoint.Client.Authentication
{
  public partial class App : Application
  {
    private string m_strPostbackMessage;

    public App()
    {
      this.Startup += this.Application_Startup;
      this.Exit += this.Application_Exit;
      this.UnhandledException += this.Application_UnhandledException;

      this.InitializeComponent();
    }
    #region Properties

    private IDictionary<string, string> m_initParams;
    public IDictionary<string, string> InitParams
    {
      get { return m_initParams; }
    }
    #endregion
    private bool m_isRuntime;
    /// <summary>
    /// Starts empty rather than null, so LoginTab can call Contains on it when no "scope" parameter
    /// was given.
    /// </summary>
    private string m_strScope = String.Empty;

    private void Application_Startup( object sender, StartupEventArgs e )
    {
      // Kept for later lookups as well, such as the "User" entry read by LoginTab.
      m_initParams = e.InitParams;

      // Set the post-back message only if there's a msg in the InitParams
      if( m_initParams.ContainsKey( "msg" ) )
        m_strPostbackMessage = m_initParams[ "msg" ];

      // True only when "application" matches the expected name, ignoring case; a missing key
      // leaves it false.
      if( m_initParams.ContainsKey( "application" ) )
        IsMEPlatform = String.Compare( m_initParams[ "application" ], "TORDERIAViewPoint", StringComparison.OrdinalIgnoreCase ) == 0;

      if( m_initParams.ContainsKey( "SetUrlString" ) )
        m_isRuntime = String.Compare( m_initParams[ "SetUrlString" ], "Runtime", StringComparison.OrdinalIgnoreCase ) == 0;

      if( m_initParams.ContainsKey( "scope" ) )
        m_strScope = m_initParams[ "scope" ];

      // The root visual has to exist first, because DisplayCookiesDisabledPageContent reads it
      // back as a LoginPage.
      this.RootVisual = new LoginPage();
      if( !ViewPoint.Util.CommonUtilities.CookiesEnabled() )
        DisplayCookiesDisabledPageContent();
    }
    public Boolean IsMEPlatform { get; set; }

    private void Application_Exit( object sender, EventArgs e )
    {
    }

    private void Application_UnhandledException( object sender, ApplicationUnhandledExceptionEventArgs e )
    {
      // If the app is running outside of the debugger then report the exception using
      // the browser's exception mechanism. On IE this will display it a yellow alert 
      // icon in the status bar and Firefox will display a script error.
      if( !System.Diagnostics.Debugger.IsAttached )
      {
        // NOTE: This will allow the application to continue running after an exception has been thrown
        // but not handled. 
        e.Handled = true;

        try
        {
          string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
          // Turning double quotes into single ones and CRLF into a literal \n stops the text from
          // ending the JavaScript string early or breaking its line.
          errorMsg = errorMsg.Replace( '"', '\'' ).Replace( "\r\n", @"\n" );

          System.Windows.Browser.HtmlPage.Window.Eval( "throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");" );
        }
        catch( Exception )
        {
        }
      }
    }
    void DisplayCookiesDisabledPageContent()
    {
      LoginPage mainPage = this.RootVisual as LoginPage;

      // Shows the error panel and collapses the tab control, so the login form cannot be reached
      // without cookies.
      mainPage._ErrorPageHeading.Text = Resource.CookiesDisabledPageHeading;
      mainPage._ErrorPageMessage.Text = Resource.CookiesDisabledPageContents;

      mainPage.ErrorPageContent.Visibility = System.Windows.Visibility.Visible;
      mainPage.tabCntrl.Visibility = System.Windows.Visibility.Collapsed;
    }
    public String PostbackMessage
    {
      get { return m_strPostbackMessage; }
    }
    public string StrScope
    {
      get { return m_strScope; }
    }
    public bool IsRuntime
    {
      get { return m_isRuntime; }
    }
  }
}
