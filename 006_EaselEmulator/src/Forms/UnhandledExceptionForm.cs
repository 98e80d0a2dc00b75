/*
 * Shows an exception's message in a label and its full text in a scrolling box, with Continue and
 * Quit buttons. Exception and AppName may be set in any order; each setter calls UpdateText, which
 * rebuilds the title, message and details from both.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EaselEmulator.Forms
{
    /// <summary>
    /// Tells of an exception that nothing caught: its message, and the details (type, message and
    /// call stack) below. Continue goes on with the program; Quit ends it.
    /// </summary>
    public class UnhandledExceptionForm : Form
    {
        private readonly Label _uiMessage;
        private readonly TextBox _uiDetails;
        private Exception _exception;
        private string _appName = "";

        public UnhandledExceptionForm()
        {
            _uiMessage = new Label();
            _uiMessage.Dock = DockStyle.Top;
            _uiMessage.Height = 48;
            _uiMessage.Padding = new Padding(8);
            _uiDetails = new TextBox();
            _uiDetails.Multiline = true;
            _uiDetails.ReadOnly = true;
            _uiDetails.ScrollBars = ScrollBars.Both;
            _uiDetails.WordWrap = false;
            _uiDetails.Dock = DockStyle.Fill;
            Button continueButton = new Button();
            continueButton.Text = "Continue";
            continueButton.DialogResult = DialogResult.OK;
            Button quitButton = new Button();
            quitButton.Text = "Quit";
            // Quit also returns Abort to whoever showed the form.
            quitButton.DialogResult = DialogResult.Abort;
            // Posted: the error may come from inside the main form's Load, where Mono can't close it.
            quitButton.Click += delegate { System.Threading.SynchronizationContext.Current.Post(x => Application.Exit(), null); };
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            // Right to left, so Quit, added first, ends up at the far right.
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            buttons.Controls.Add(quitButton);
            buttons.Controls.Add(continueButton);
            // The details box is added first so it docks last and fills the space between the
            // message and the buttons.
            Controls.Add(_uiDetails);
            Controls.Add(_uiMessage);
            Controls.Add(buttons);
            // Enter chooses Continue.
            AcceptButton = continueButton;
            ClientSize = new Size(480, 300);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            // Run once here so the title and message read sensibly before anything is set.
            UpdateText();
        }

        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; UpdateText(); }
        }

        public string AppName
        {
            get { return _appName; }
            // Null is stored as empty, so the title never shows a null.
            set { _appName = value ?? ""; UpdateText(); }
        }

        private void UpdateText()
        {
            Text = _appName + " - Error";
            _uiMessage.Text = string.Format("{0} has met an error it did not expect: {1}", _appName,
                _exception == null ? "" : _exception.Message);
            // ToString gives the type, message and stack. Line ends are first all made \n, then
            // all made \r\n, so a TextBox breaks every line without doubling: a\nb\r\nc becomes
            // a\r\nb\r\nc.
            _uiDetails.Text = _exception == null ? "" : _exception.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
        }
    }
}
