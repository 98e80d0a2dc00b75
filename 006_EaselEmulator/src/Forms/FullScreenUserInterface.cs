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
            WindowState = FormWindowState.Maximized;
            BackColor = Color.Black;
            KeyPreview = true;
            Text = "mscape tester";
        }

        public void SetUserInterface(GUIView view)
        {
            _view = view;
            _view.Dock = DockStyle.Fill;
            Controls.Add(_view);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
                Close();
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
