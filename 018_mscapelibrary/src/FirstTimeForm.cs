/*
 * Builds in code the welcome dialog: a title, a short guide to the library, a "Show this at start"
 * box and a Close button. ShowFirstTimeForm reports the box's state, which means something only
 * once the user has closed the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using GartaFen.EditorLib;

namespace mscapelibrary
{
    /// <summary>
    /// The welcome shown at the start until the user unticks "Show this at start".
    /// </summary>
    public class FirstTimeForm : GradientForm
    {
        /// <summary>
        /// Kept as a field, unlike the other controls, because ShowFirstTimeForm reads its state
        /// after the constructor has returned.
        /// </summary>
        private CheckBox _uiShowAtStart = new CheckBox();

        public FirstTimeForm()
        {
            Label title = new Label();
            title.Text = "Welcome to " + Properties.Strings.AppName;
            title.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
            title.SetBounds(12, 12, 376, 24);
            Label text = new Label();
            text.Text = "Your library lists the mediascapes on this computer. Tick mediascapes to copy them to a " +
                "removable drive or to your connected device, or to delete them. Select one to read its description, " +
                "export it, edit it or test it. Import a mediascape (.msz) from the File menu.";
            text.SetBounds(12, 44, 376, 80);
            // Transparent backgrounds let the form's own background show behind the two labels and
            // the check box.
            title.BackColor = text.BackColor = _uiShowAtStart.BackColor = Color.Transparent;
            _uiShowAtStart.Text = "Show this at start";
            // Ticked by default, so the welcome keeps showing at each start until the user unticks
            // it.
            _uiShowAtStart.Checked = true;
            _uiShowAtStart.SetBounds(12, 130, 200, 24);
            Button close = new Button();
            close.Text = Properties.Strings.Close;
            close.SetBounds(313, 130, 75, 24);
            close.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { title, text, _uiShowAtStart, close });
            Text = Properties.Strings.AppName;
            ClientSize = new Size(400, 166);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
        }

        public bool ShowFirstTimeForm
        {
            get { return _uiShowAtStart.Checked; }
        }
    }
}
