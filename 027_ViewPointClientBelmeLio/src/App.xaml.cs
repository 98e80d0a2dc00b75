using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Collections.Generic;

namespace ViewPoint.Client.BelmeLio
{
    public partial class App : Application
    {
        #region Member Fields
        /// <summary>
        /// Null until Startup runs; Startup always sets all three to "" first, so the properties
        /// below return "" rather than null for any parameter the host omits.
        /// </summary>
        private string m_strInactivityTO = null;
        private string m_strStatus = null;
        private string m_strUser = null;
        #endregion

        public App()
        {
            this.Startup += new StartupEventHandler(this.Application_Startup);
            this.Exit += new EventHandler(this.Application_Exit);
            this.UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(this.Application_UnhandledException);
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Host parameters come from the hosting page's initParams; any key may be absent.
            IDictionary<string, string> initParam = e.InitParams;

            m_strInactivityTO = "";
            if (initParam.ContainsKey("inactTO"))
            {
                m_strInactivityTO = initParam["inactTO"];
            }

            m_strStatus = "";
            if (initParam.ContainsKey("status"))
            {
                m_strStatus = initParam["status"];
            }

            // Without an "application" parameter IsMEPlatform keeps its default of false. The
            // comparison ignores case but otherwise needs an exact match.
            if (initParam.ContainsKey("application"))
            {
                IsMEPlatform = (string.Compare(initParam["application"], "TORDERIAViewPoint", StringComparison.OrdinalIgnoreCase) == 0);
            }
            
            m_strUser = "";
            if (initParam.ContainsKey("User"))
            {
                m_strUser = initParam["User"];
            }
            
            // Created last, so MainPage and its children see the parameters already read.
            this.RootVisual = new MainPage(); 
        }

        public bool IsMEPlatform { get; set; }
        
        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!System.Diagnostics.Debugger.IsAttached)
            {

                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                e.Handled = true;

                // Eval needs the browser bridge and can itself throw; any failure here is
                // swallowed so the handler never raises a second exception.
                try
                {
                    string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                    // The text goes inside a double-quoted script literal, so double quotes become
                    // single quotes and CRLF becomes a literal \n to keep the script on one line.
                    errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", "\\n");

                    // Throwing from script hands the message to the browser's own error reporting.
                    System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
                }
                catch (Exception)
                {
                }
            }
        }

        public string InactivityTO
        {
            get
            {
                return m_strInactivityTO;
            }
        }

        public string User
        {
            get
            {
                return m_strUser;
            }
        }

        public string PostbackStatus
        {
            get
            {
                return m_strStatus;
            }
        }
    }
}
