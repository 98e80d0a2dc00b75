using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media;            // SolidColorBrush
using System.Windows.Media.Animation;  // Storyboard
using System.Windows.Input;

namespace ViewPoint.Client.BelmeLio
{
    public partial class SettingsPage : PageBase
    {
        /// <summary>
        /// Status codes arrive as strings in app.PostbackStatus. Any code without its own branch in
        /// MapStatusMsg, MissingData included, shows errServerITO.
        /// </summary>
        private const string PostStatusCode_Success          = "0";
        private const string PostStatusCode_InvalidParam     = "1";
        private const string PostStatusCode_MissingData      = "2";
        private const string PostStatusCode_InternalServerErr= "3";
        private const string PostStatusCode_Overflow         = "4";

        private const int MAX_INACT_TIMEOUT = 71582;
        /// <summary>
        /// Kept as a string because it is written straight into the text box.
        /// </summary>
        private const string DEFAULT_INACT_TIMEOUT = "20";  // 20 minutes

        public SettingsPage()
        {
            // Required to initialize variables
            InitializeComponent();

            // Handlers are skipped in design mode so the designer never runs page logic.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Register event listeners
                this.Loaded                         += new RoutedEventHandler(SettingsPage_Loaded);
                this.tbxInTO.KeyDown                += new KeyEventHandler( tbxInTO_KeyDown );
                this.tbxInTO.KeyUp                  += new KeyEventHandler( tbxInTO_KeyUp );
                this.butSave.Click                  += new RoutedEventHandler(butSave_Click);
                this.butDefault.Click               += new RoutedEventHandler(butDefault_Click);
            }
        }

        private void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Start-up state (user, timeout, last post result) comes from App. RootVisual must be
            // a MainPage.
            App app = Application.Current as App;
            MainPage main = (MainPage)app.RootVisual;
            main.UserName = app.User;

            // Set initial value for inactivity timeout
            bool isDisable = ( 0 == app.InactivityTO.CompareTo("0") );
            if ( isDisable )
            {
                chkTOEnable.IsChecked = false;
                tbxInTO.Text = "";
                tbxInTO.IsEnabled = false;
                chkTOEnable.Focus();
            }
            else
            {
                chkTOEnable.IsChecked = true;
                this.tbxInTO.IsEnabled = true;
                this.tbxInTO.Text = app.InactivityTO;
               tbxInTO.Focus();
            }

            // Save starts disabled. Editing the text or toggling the checkbox enables it again.
            this.butSave.IsEnabled = false;

            // Display post back status message
            if ( !String.IsNullOrEmpty(app.PostbackStatus) )
            {
                if (app.PostbackStatus.CompareTo(PostStatusCode_Success) == 0)
                {
                    tbkStatusMsg.Foreground = new SolidColorBrush(Colors.Black);
                }
                else
                { 
                    tbkStatusMsg.Foreground = new SolidColorBrush(Colors.Red);
                }

                tbkStatusMsg.Text       = MapStatusMsg(app.PostbackStatus, app.InactivityTO);
                tbkStatusMsg.Opacity    = 1.0;
            }

            // set event listener
            this.tbxInTO.TextChanged    += new TextChangedEventHandler(tbxInTO_TextChanged);
            // These handlers, and TextChanged above, are attached only after the initial values
            // are set. Otherwise loading would enable Save, and Checked would replace the server
            // value with 20.
            chkTOEnable.Checked         += new RoutedEventHandler(chkTOEnable_Checked);
            chkTOEnable.Unchecked       += new RoutedEventHandler(chkTOEnable_Unchecked);
        }

        /// <summary>
        /// Empty status gives empty text. Unknown codes fall back to errServerITO.
        /// </summary>
        private string MapStatusMsg(string strStatus, string strTO)
        {
            if ( String.IsNullOrEmpty(strStatus) )
            {
                return "";
            }
            else if ( strStatus.CompareTo(PostStatusCode_Success)== 0 )
            {
                return BuildSusscessMsg( strTO );
            }
            else if ( strStatus.CompareTo(PostStatusCode_InvalidParam)== 0 )
            {
                return Resource.errInvalidArg;
            }
            else if ( strStatus.CompareTo(PostStatusCode_InternalServerErr)== 0 )
            {
                return Resource.errServerITO;
            }
            else if ( strStatus.CompareTo(PostStatusCode_Overflow)== 0 )
            {
                return Resource.errOveflow;
            }
            return Resource.errServerITO;
        }

        /// <summary>
        /// strTO is the value echoed back by the server. "0" gives the disabled text, "1" the
        /// singular unit and "15" the plural. Unparsable text shows "???" with nITO forced to 2 so
        /// the plural is chosen.
        /// </summary>
        private static string BuildSusscessMsg(string strTO)
        {
            uint nITO = 0;
            string strMin = strTO;  // value of minute from server
            try
            {
                nITO = UInt32.Parse( strTO );
                if ( 0 == nITO )
                    return Resource.txtITOStatusMsg_Disabled;
            }
            catch
            {
                strMin = "???";
                nITO = 2;
            }
            return String.Format(Resource.txtITOStatusMsg, strMin, nITO > 1 ? Resource.txtMinutes : Resource.txtMinute);
        }

        /// <summary>
        /// Enter submits through SubmitValue directly. Only Save runs IsITOValueOK first.
        /// </summary>
        private void tbxInTO_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SubmitValue();
            }
            if (tbkStatusMsg.Text.Length > 0)
            {
                this.tbkStatusMsg.Opacity = 0;
            }
     
            // Digits, Tab and Backspace reach the TextBox; any other key is marked handled and
            // ignored.
            if (((e.Key >= Key.D0) && (e.Key <= Key.D9))  // First Row 0-9
             || ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9)) // Second row: Num0-Num9
             || (e.Key == Key.Tab) || (e.Key == Key.Back))          // Tab, Backspace
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Backspace also hides the old status message.
        /// </summary>
        private void tbxInTO_KeyUp(object sender, KeyEventArgs e)
        {
            if( e.Key == Key.Back  &&  tbkStatusMsg.Text.Length > 0 )
            {
                this.tbkStatusMsg.Opacity = 0;
            }
        }

        private void butSave_Click(object sender, RoutedEventArgs e)
        {
            string strMsg = "";
            if (!IsITOValueOK(tbxInTO.Text, ref strMsg))
            {
                tbkStatusMsg.Foreground = new SolidColorBrush(Colors.Red);
                tbkStatusMsg.Text = strMsg;                 
                tbkStatusMsg.Opacity = 1.0;
                return;
            }
            SubmitValue();     
        }

        // <summary>
        //    Valid ITO input data: 0 - MAX_INACT_TIMEOUT.  There's no +/- presign.
        // </summary>
        private bool IsITOValueOK(string strVal, ref string errMsg)
        {
            // Trimmed empty text is accepted and submitted as empty. Text too large for Int32
            // raises OverflowException, and so does anything above MAX_INACT_TIMEOUT; both show
            // errOveflow.
            try
            {
                string strTmp = strVal.Trim();
                if (strTmp.Length == 0)  // empty is valid input data
                {
                    return true;
                }
                // Non-digit text throws FormatException, which the general catch maps to
                // errInvalidArg.
                int nTO = System.Convert.ToInt32(strTmp, 10);
                if (nTO > MAX_INACT_TIMEOUT)
                {
                    throw new System.OverflowException();
                }
                else if (nTO < 0)
                {
                    throw new ArgumentException();
                }
                return true;
            }
            catch (OverflowException)
            {
                errMsg = Resource.errOveflow;
            }
            catch
            {
                errMsg = Resource.errInvalidArg; 
            }
            return false;
        }

        /// <summary>
        /// Checking always loads the default of 20, not the earlier value.
        /// </summary>
        private void chkTOEnable_Checked(object sender, RoutedEventArgs e)
        {
            this.tbxInTO.IsEnabled = true;
            this.tbxInTO.Text = DEFAULT_INACT_TIMEOUT;
            this.butSave.IsEnabled = true;
            this.tbkStatusMsg.Opacity = 0;

        }

        private void chkTOEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tbxInTO.Text = "";
            this.tbxInTO.IsEnabled = false;
            this.butSave.IsEnabled = true;
            this.tbkStatusMsg.Opacity = 0;
        }

        /// <summary>
        /// Checked fires only if the box was unchecked. If it was already checked and the text was
        /// already "20", nothing changes, so Save keeps its state.
        /// </summary>
        private void butDefault_Click(object sender, RoutedEventArgs e)
        {
            this.chkTOEnable.IsChecked = true;
            this.tbxInTO.Text = DEFAULT_INACT_TIMEOUT;
            this.tbkStatusMsg.Opacity = 0;
        }
    
        /// <summary>
        /// Both ids must exist in the hosting page. Submitting reloads the page, and the result
        /// returns through app.PostbackStatus.
        /// </summary>
        private void SubmitValue()
        {
             App app = Application.Current as App;
             string strVal = this.tbxInTO.Text.Trim(); 

            HtmlElement formElement = HtmlPage.Document.GetElementById("inputITO");
            formElement.SetAttribute("value", strVal );
            HtmlPage.Document.Submit("form1");
        }

        private void tbxInTO_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.butSave.IsEnabled = true;;
        }
    }
}
