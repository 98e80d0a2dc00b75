using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EaselEmulator.Scripting
{
    /// <summary>
    /// Shows the PaxScript code made from the loaded mediascape. Closing only hides the window, so
    /// the one viewer can be shown again with new code.
    /// </summary>
    public class CodeViewer : Form
    {
        private readonly TextBox _uiCode;

        public CodeViewer()
        {
            _uiCode = new TextBox();
            _uiCode.Multiline = true;
            _uiCode.ReadOnly = true;
            _uiCode.WordWrap = false;
            _uiCode.ScrollBars = ScrollBars.Both;
            _uiCode.BackColor = SystemColors.Window;
            _uiCode.Font = new Font(FontFamily.GenericMonospace, 9F);
            _uiCode.Dock = DockStyle.Fill;
            Controls.Add(_uiCode);
            Text = "PaxScript Code";
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
        }

        public string Code
        {
            get { return _uiCode.Text; }
            // The code's own line ends become the text box's.
            set { _uiCode.Text = (value ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"); }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
