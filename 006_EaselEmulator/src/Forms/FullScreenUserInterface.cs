using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;

namespace EaselEmulator.Forms
{
    /// <summary>
    /// Shows the device screen on the whole display, with no frame. Escape closes it; the view
    /// is taken out of the window when it closes, so its owner can put it back.
    /// </summary>
    public class FullScreenUserInterface : Form
    {
        private GUIView _view;

        public FullScreenUserInterface()
        {
            FormBorderStyle = FormBorderStyle.None;
            // The screen's own bounds, so no window manager is needed to maximise it.
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            BackColor = Color.Black;
            Text = "mscape tester";
        }

        public void SetUserInterface(GUIView view)
        {
            _view = view;
            _view.Dock = DockStyle.Fill;
            Controls.Add(_view);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Closing disposes the children: the view, if still here, leaves first.
            if (_view != null && _view.Parent == this)
                Controls.Remove(_view);
        }
    }
}
